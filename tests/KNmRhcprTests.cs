/*
 * Runs xUnit tests that drive the KNmRhcpr client against an AppServer.KNmRhcprWCF host on
 * loopback port 18733. xUnit builds a new instance for each test, so the field initializer opens a
 * fresh host per test and Dispose aborts it; tests run serially because every host binds the same
 * port. Reiniciar drops and reopens the host in the middle of a test, which loses session state
 * such as the login and company. Provider rows live in a static dictionary, so they survive a
 * restart, and each test uses its own provider name to keep its rows apart.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmRhcprBD;
using Xunit;

// Every test opens the stand-in server on the same loopback port.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmRhcprBD.Tests
{
    public class KNmRhcprTests : IDisposable
    {
        const int Puerto = 18733;
        /// <summary>
        /// The tests expect this text at the end of the message when the host is gone.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        ServiceHost g_host = AppServer.KNmRhcprWCF.Abrir(Puerto);

        public void Dispose()
        {
            // Abort ends the host at once without waiting for open sessions to close.
            g_host.Abort();
        }

        private void Reiniciar()
        {
            // Aborting ends every open session, so the new host sees the client as not logged in.
            g_host.Abort();
            g_host = AppServer.KNmRhcprWCF.Abrir(Puerto);
        }

        /// <summary>
        /// The login result is ignored, so Conectar("") returns a client whose login failed, which
        /// one test relies on.
        /// </summary>
        private static KNmRhcpr Conectar(string pClave)
        {
            KNmRhcpr lcliente = new KNmRhcpr();
            lcliente.Set_Appserver("127.0.0.1", Puerto.ToString());
            object ldataout;
            string lerror;
            lcliente.ProgramLogin(new object[] { "ana", pClave }, out ldataout, out lerror);
            return lcliente;
        }

        private static void Agregar(KNmRhcpr pCliente, string pProveedor, params string[] pFilas)
        {
            object lowner = null;
            int lerrores;
            foreach (string lfila in pFilas)
                pCliente.AS_ApplyUpdates(pProveedor, lfila, 0, out lerrores, ref lowner);
        }

        [Fact]
        public void ProgramLogin_DevuelveCodigoYDatosDelServidor()
        {
            KNmRhcpr lcliente = new KNmRhcpr();
            lcliente.Set_Appserver("127.0.0.1", Puerto.ToString());
            object ldataout;
            string lerror;

            Assert.Equal(0, lcliente.ProgramLogin(new object[] { "ana", "clave1" }, out ldataout, out lerror));
            Assert.Equal(new object[] { "ana" }, (object[])ldataout);

            Assert.Equal(1, lcliente.ProgramLogin(new object[] { "ana", "" }, out ldataout, out lerror));
            Assert.Equal("Usuario o clave incorrectos", lerror);
        }

        [Fact]
        public void LecturaDeProveedor_AsGetRecordsYDemas()
        {
            KNmRhcpr lcliente = Conectar("clave1");
            Agregar(lcliente, "Lectura", "1;Ana", "2;Luis", "3;Ana Maria");
            object lowner = "dueno";
            object lparams = DBNull.Value;
            int lregistros;

            Assert.Contains("Lectura", ((string)lcliente.AS_GetProviderNames()).Split(','));
            // The rows containing "Ana" are "1;Ana" and "3;Ana Maria", and a Count of 1 keeps only
            // the first, so RecsOut is 1.
            Assert.Equal("1;Ana", lcliente.AS_GetRecords("Lectura", 1, out lregistros, 0, "Ana", ref lparams, ref lowner));
            Assert.Equal(1, lregistros);
            // A DBNull.Value sent in Params is expected to come back as "".
            Assert.Equal("", lparams);
            lparams = 5;
            // A null CommandText is expected to return every row, in insertion order and joined by
            // "\n". Params of 5 is also expected to come back as "".
            Assert.Equal("1;Ana\n2;Luis\n3;Ana Maria", lcliente.AS_GetRecords("Lectura", -1, out lregistros, 0, null, ref lparams, ref lowner));
            Assert.Equal(3, lregistros);
            Assert.Equal("", lparams);
            Assert.Equal(3, lcliente.AS_GetParams("Lectura", ref lowner));
            // Row is a zero-based index, so 1 selects the second row.
            Assert.Equal("2;Luis", lcliente.AS_RowRequest("Lectura", 1, 0, ref lowner));
            // A DBNull.Value in Data is expected to come back as an empty string.
            Assert.Equal("", lcliente.AS_DataRequest("Lectura", DBNull.Value));
            Assert.Equal("a,b", lcliente.AS_DataRequest("Lectura", new object[] { "a", "b" }));
        }

        [Fact]
        public void EscrituraDeProveedor_AsApplyUpdatesYAsExecute()
        {
            KNmRhcpr lcliente = Conectar("clave1");
            object lowner = "dueno";
            int lerrores;

            // The server returns null, which the client is expected to hand back as DBNull.Value.
            Assert.Equal(DBNull.Value, lcliente.AS_ApplyUpdates("Escritura", "x", 0, out lerrores, ref lowner));
            Assert.Equal(0, lerrores);
            Agregar(lcliente, "Escritura", "y", "x");
            object lparams = null;
            // The rows are now "x", "y", "x". Removing every "x" removes 2 rows, and that count is
            // returned through Params, leaving one row and OwnerData unchanged.
            lcliente.AS_Execute("Escritura", "x", ref lparams, ref lowner);
            Assert.Equal(2, lparams);
            Assert.Equal("dueno", lowner);
            Assert.Equal(1, lcliente.AS_GetParams("Escritura", ref lowner));
        }

        [Fact]
        public void Generic_EnviaLosDatosYDevuelveLaRespuesta()
        {
            KNmRhcpr lcliente = Conectar("clave1");
            object ldataout;

            Assert.Equal(2, lcliente.Generic(new object[] { "a", "b" }, out ldataout));
            Assert.Equal(new object[] { "b", "a" }, (object[])ldataout);
            // DBNull.Value is expected to reach the server as a one-element array whose echo comes
            // back as "".
            Assert.Equal(1, lcliente.Generic(DBNull.Value, out ldataout));
            Assert.Equal(new object[] { "" }, (object[])ldataout);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            KNmRhcpr lcliente = Conectar("clave1");

            Assert.InRange(lcliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            KNmRhcpr lcliente = Conectar("clave1");
            TextWriter lsalida = Console.Out;
            StringWriter lcapturado = new StringWriter();
            // The host runs in this process and writes to Console. The finally block restores the
            // original writer so later tests print normally.
            Console.SetOut(lcapturado);
            try
            {
                lcliente.ActualizarSalidas("NOMINA");
            }
            finally
            {
                Console.SetOut(lsalida);
            }
            Assert.Contains("ana NOMINA", lcapturado.ToString());
        }

        [Fact]
        public void AsignaEmpresa_SeVeEnBuscarPathProgramaArreglo()
        {
            KNmRhcpr lcliente = Conectar("clave1");
            object ldataout;

            lcliente.AsignaEmpresa(new object[] { "EMP01" });
            // The server builds each path as company/user type/program.exe and does not use the
            // last user argument.
            lcliente.BuscarPathProgramaArreglo(new object[] { "NOMINA", "RRHH" }, "", "ADM", "ana", out ldataout);
            Assert.Equal(new object[] { "EMP01/ADM/NOMINA.exe", "EMP01/ADM/RRHH.exe" }, (object[])ldataout);
        }

        [Fact]
        public void GenerarRMT_DevuelveElResultadoDelServidor()
        {
            KNmRhcpr lcliente = Conectar("clave1");

            Assert.Equal(3, lcliente.GenerarRMT(new object[] { "2026", "12", "A" }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveFilasOElErrorDelServidor()
        {
            KNmRhcpr lcliente = Conectar("clave1");
            object ldataout;
            string lerror;

            Assert.Equal(0, lcliente.EjecutarSQL(new object[] { "SELECT 1" }, out ldataout, out lerror));
            Assert.Equal(new object[] { "SELECT", "1" }, (object[])ldataout);
            // An empty statement is expected to return 1 along with the server's message.
            Assert.Equal(1, lcliente.EjecutarSQL(new object[] { "" }, out ldataout, out lerror));
            Assert.Equal("Sentencia SQL vacia", lerror);
        }

        [Fact]
        public void ConexionCaida_IngresaDeNuevoYReintenta()
        {
            KNmRhcpr lcliente = Conectar("clave1");
            Agregar(lcliente, "Recuperacion", "fila");
            object lowner = null;
            object lparams = DBNull.Value;
            object ldataout;
            string lerror;
            int lregistros;

            // After the restart the session has no login, yet the call is expected to succeed: the
            // client logs in again and retries, and the rows survive in the static dictionary.
            Reiniciar();
            Assert.Equal("fila", lcliente.AS_GetRecords("Recuperacion", -1, out lregistros, 0, null, ref lparams, ref lowner));
            Reiniciar();
            Assert.Equal(0, lcliente.EjecutarSQL(new object[] { "SELECT 1" }, out ldataout, out lerror));

            KNmRhcpr lrechazado = Conectar("");
            // Here the second login fails as well, so the call is expected to throw a COMException
            // carrying the server's login error.
            Reiniciar();
            COMException lex = Assert.Throws<COMException>(() => lrechazado.AS_GetRecords("Recuperacion", -1, out lregistros, 0, null, ref lparams, ref lowner));
            Assert.Equal("Usuario o clave incorrectos", lex.Message);
        }

        [Fact]
        public void Errores_LleganAlLlamadorComoCOMException()
        {
            KNmRhcpr lcliente = Conectar("clave1");
            object ldataout;

            // A FaultException message from the server is expected to arrive unchanged as the
            // COMException message.
            Assert.Equal("Codigo de programa vacio", Assert.Throws<COMException>(() => lcliente.ActualizarSalidas("")).Message);
            Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => lcliente.GenerarRMT("x")).Message);
            // The host is not reopened, so the next call is expected to fail with the inactivity
            // message.
            g_host.Abort();
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => lcliente.Generic(new object[] { "a" }, out ldataout)).Message);
        }

        [Fact]
        public void Dispose_CierraOAbortaElCanal()
        {
            // The test has no assertions and passes if Dispose does not throw, whether the client
            // never connected or its host was aborted.
            new KNmRhcpr().Dispose();
            KNmRhcpr lcliente = Conectar("clave1");
            g_host.Abort();
            lcliente.Dispose();
        }
    }
}
