/*
 * Runs a console demo that creates a KNmRhcpr client, points it at the host and port in args[0]
 * and args[1], and logs in with the user and password in args[2] and args[3]. It then calls the
 * same object through its Midas.IAppServer view and its IProgramClient view, printing each result.
 * The AppServer in this document refuses every call except ProgramLogin until the session has
 * logged in, so the login must come first. Only COMException is caught, so any other exception
 * ends Main before Dispose runs.
 */
using System;
using System.Runtime.InteropServices;
using KNmRhcprBD;
namespace Ejemplo
{
    /// <summary>
    /// Does the part of the Delphi program that creates KNmRhcprBD.KNmRhcpr over COM:
    /// dotnet run --project example -- HOST PORT USER PASSWORD
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmRhcpr lcliente = new KNmRhcpr();
            try
            {
                object ldataout;
                string lerror;
                lcliente.Set_Appserver(args[0], args[1]);
                // On a return of 0, ldataout holds the server's data; otherwise lerror holds the
                // message. With the AppServer shown, success echoes the user, for example
                // "ProgramLogin: 0 ana".
                int lresult = lcliente.ProgramLogin(new object[] { args[2], args[3] }, out ldataout, out lerror);
                Console.WriteLine("ProgramLogin: " + lresult + " " + (lresult == 0 ? Texto(ldataout) : lerror));

                Midas.IAppServer lappserver = lcliente;
                int lerrores;
                int lregistros;
                object lowner = null;
                object lparams = DBNull.Value;
                // With the AppServer shown, each call appends one row string to the provider, and
                // the first call creates it. Rows live in a static dictionary for the life of the
                // server process, so a second run adds duplicate rows.
                lappserver.AS_ApplyUpdates("Empleados", "1;Ana;Bogota", 0, out lerrores, ref lowner);
                lappserver.AS_ApplyUpdates("Empleados", "2;Luis;Cali", 0, out lerrores, ref lowner);
                // lerrores holds only the count from the second call.
                Console.WriteLine("AS_ApplyUpdates: ErrorCount " + lerrores);
                Console.WriteLine("AS_GetProviderNames: " + lappserver.AS_GetProviderNames());
                // A Count of -1 asks for all rows. The rows come back joined by "\n", which the
                // next line turns into " | ", for example "1;Ana;Bogota | 2;Luis;Cali".
                object lregs = lappserver.AS_GetRecords("Empleados", -1, out lregistros, 0, null, ref lparams, ref lowner);
                Console.WriteLine("AS_GetRecords: " + lregistros + " " + lregs.ToString().Replace("\n", " | "));

                IProgramClient lprograma = lcliente;
                Console.WriteLine("BuscarFechaServidor: " + lprograma.BuscarFechaServidor());
                // The company set here is kept per session, and BuscarPathProgramaArreglo reads
                // it, so this call must come first. The AppServer shown then gives
                // "EMP01/ADM/NOMINA.exe, EMP01/ADM/RECURSOS.exe".
                lprograma.AsignaEmpresa(new object[] { "EMP01" });
                Console.WriteLine("AsignaEmpresa: EMP01");
                lprograma.BuscarPathProgramaArreglo(new object[] { "NOMINA", "RECURSOS" }, "", "ADM", args[2], out ldataout);
                Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(ldataout));
                lresult = lprograma.Generic(new object[] { "a", "b", "c" }, out ldataout);
                Console.WriteLine("Generic: " + lresult + " " + Texto(ldataout));
                Console.WriteLine("GenerarRMT: " + lprograma.GenerarRMT(new object[] { "2026", "12" }));
                // The AppServer shown splits the statement into words, "SELECT, *, FROM,
                // EMPLEADOS". On success lerror is "", so appending it adds nothing.
                lresult = lprograma.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out ldataout, out lerror);
                Console.WriteLine("EjecutarSQL: " + lresult + " " + Texto(ldataout) + lerror);
                lprograma.ActualizarSalidas("NOMINA");
                Console.WriteLine("ActualizarSalidas: NOMINA");
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
            lcliente.Dispose();
        }

        static string Texto(object pDatos)
        {
            // pDatos must be an object[]. Anything else throws InvalidCastException, which the
            // catch in Main does not handle.
            return string.Join(", ", (object[])pDatos);
        }
    }
}
