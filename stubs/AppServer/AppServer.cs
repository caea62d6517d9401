// Stand-in for the application server behind IKNmRhcprWCF, which is a whole business server and
// is not rebuilt here. It answers from what it receives and from its state in memory: providers
// as tables of string rows shared by all sessions, and per session the user and the company.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmRhcprBD.ServiceReference;
namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmRhcprWCF : IKNmRhcprWCF
    {
        static readonly Dictionary<string, List<string>> g_proveedores = new Dictionary<string, List<string>>();
        string g_usuario;
        string g_empresa;

        /// <summary>
        /// Opens the stand-in at net.tcp://127.0.0.1:pPuerto/KNmRhcprWCF.
        /// </summary>
        public static ServiceHost Abrir(int pPuerto)
        {
            ServiceHost lHost = new ServiceHost(typeof(KNmRhcprWCF));
            lHost.AddServiceEndpoint(typeof(IKNmRhcprWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + pPuerto + "/KNmRhcprWCF");
            lHost.Open();
            return lHost;
        }

        static void Main(string[] args)
        {
            ServiceHost lHost = Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en net.tcp://127.0.0.1:" + args[0] + "/KNmRhcprWCF; Enter para terminar");
            Console.ReadLine();
            lHost.Close();
        }

        private void Ingresado()
        {
            if (g_usuario == null)
                throw new FaultException("Sesion sin ingreso: ingrese con ProgramLogin");
        }

        private List<string> Proveedor(string ProviderName)
        {
            Ingresado();
            List<string> lfilas;
            if (!g_proveedores.TryGetValue(ProviderName, out lfilas))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return lfilas;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length == 2 && !string.IsNullOrEmpty(pDataIN[0] as string) && !string.IsNullOrEmpty(pDataIN[1] as string))
            {
                g_usuario = (string)pDataIN[0];
                pDataOUT = new object[] { g_usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Ingresado();
            lock (g_proveedores)
            {
                if (!g_proveedores.ContainsKey(ProviderName))
                    g_proveedores[ProviderName] = new List<string>();
                g_proveedores[ProviderName].Add((string)Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (g_proveedores)
            {
                IEnumerable<string> lfilas = Proveedor(ProviderName).Where(f => f.Contains(CommandText));
                string[] lresult = (Count < 0 ? lfilas : lfilas.Take(Count)).ToArray();
                RecsOut = lresult.Length;
                return string.Join("\n", lresult);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (g_proveedores)
                Proveedor(ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Ingresado();
            lock (g_proveedores)
                return string.Join(",", g_proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (g_proveedores)
                return Proveedor(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (g_proveedores)
                return Proveedor(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (g_proveedores)
                Params = Proveedor(ProviderName).RemoveAll(f => f == CommandText);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Ingresado();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Ingresado();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Ingresado();
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Codigo de programa vacio");
            Console.WriteLine("Salida registrada: " + g_usuario + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Ingresado();
            pDataOUT = pArrPrograma.Select(p => (object)(g_empresa + "/" + pStTipUsua + "/" + p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Ingresado();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Ingresado();
            g_empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Ingresado();
            string lsentencia = pDataIN[0] as string;
            if (string.IsNullOrEmpty(lsentencia))
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = lsentencia.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Cast<object>().ToArray();
            pStError = "";
            return 0;
        }
    }
}
