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
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        ServiceHost g_host = AppServer.KNmRhcprWCF.Abrir(Puerto);

        public void Dispose()
        {
            g_host.Abort();
        }

        private void Reiniciar()
        {
            g_host.Abort();
            g_host = AppServer.KNmRhcprWCF.Abrir(Puerto);
        }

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
    }
}
