/*
 * Exposes a remote application server to COM callers as a Midas IAppServer plus extra program
 * operations, forwarding each call to a WCF channel held in com. Set_Appserver must run first to
 * build the channel, and ProgramLogin stores its input so the session can be rebuilt later. Each
 * method turns COM variants into object arrays, calls the channel, and converts failures into
 * COMException. On a CommunicationException, and for some methods also on a TimeoutException,
 * InicializaServer rebuilds the channel from the stored server, port and login data and the call
 * is retried once; other methods report the fixed inactivity message instead. Dispose closes or
 * aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using KNmRhcprBD.ServiceReference;
using System.ServiceModel;
namespace KNmRhcprBD
{
    /// <summary>
    /// COM-visible interface; the fixed Guid keeps its identity stable for COM clients that bind to
    /// it early.
    /// </summary>
    [ComVisible(true)]
    [Guid("1226B327-2459-492A-A9C8-A0CBC2AD125F")]
    public interface IProgramClient
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel every call goes
        /// through.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Returns the server's code; 1 also means the server could not be reached, with the reason
        /// in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        /// <summary>
        /// Accepts DBNull in place of an input array; see the implementation.
        /// </summary>
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int  GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// AutoDual exposes the class members themselves to COM, and the ProgId lets script and
    /// late-bound callers create it by name.
    /// </summary>
    [ComVisible(true)]
    [ProgId("KNmRhcprBD.KNmRhcpr")]
    [Guid("DA360DC6-5F8D-4CB0-83CE-97CE3444E100")]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    public class KNmRhcpr : Midas.IAppServer, IProgramClient, IDisposable
    {

        /// <summary>
        /// Null until Set_Appserver runs; a call made before then fails inside its try block and
        /// comes back as a COMException naming NullReferenceException.
        /// </summary>
        IKNmRhcprWCF com = null;
        /// <summary>
        /// Last ProgramLogin input, replayed by InicializaServer when a session is rebuilt.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of the re-login done by InicializaServer; nothing else reads it.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        string g_servidor;
        string g_puerto;
        /// <summary>
        /// Fixed text, in Spanish, telling the user that the inactivity time was exceeded and to
        /// log in again; methods that do not retry append it after the exception type name.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Does no work; the channel is only created by Set_Appserver.
        /// </summary>
        public KNmRhcpr()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the last Set_Appserver arguments and logs in again with the
        /// last ProgramLogin input. A login result of 1 is turned into a COMException that carries
        /// the error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // If the server is still unreachable, ProgramLogin returns 1 instead of throwing, so
            // this check is what makes a failed reconnect surface as a COMException.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // The channel being replaced may already be broken, so it is aborted, not closed.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The new channel replaces the old one for all later calls, including any retries made
            // after InicializaServer.
            com = new KactusDiscovery.ServiceWrapper<KNmRhcprBD.ServiceReference.IKNmRhcprWCF>(pStServidor, pStPuerto).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Retries once after rebuilding the session on both communication and timeout failures; a
        /// failure of the retry itself is not caught here.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object lresult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a null variant
                // rather than a null reference.
                if (lresult == null)
                    return System.DBNull.Value;
                return lresult;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // first or server faults would trigger a reconnect. The server's message is passed
                // through without the type name.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object lresult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                if (lresult == null)
                    return System.DBNull.Value;
                return lresult;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object lresult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                if (lresult == null)
                    return System.DBNull.Value;
                return lresult;
            }
            catch (Exception ex)
            {
                // The type name is joined to the message with no separator, for example
                // "System.InvalidCastException" followed directly by the text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, retries once after reconnecting on communication and timeout
        /// failures.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string and an object array, so a null command becomes "" and
            // non-array Params are wrapped.
            if (CommandText == null) CommandText = "";
            // A DBNull Params becomes "" and is then wrapped below, so the server receives [""].
            if (Params is System.DBNull) Params = "";
            object[] ldatain;
            if ((Params is object[]) && !(Params is System.DBNull))
                ldatain = (object[])Params;
            else
            {
                // A single value, such as 5 or "", is sent as a one-element array, [5] or [""].
                ldatain = new object[1];
                ldatain[0] = Params;
            }
            try
            {
                object lresult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ldatain, ref OwnerData);
                // The caller's Params always comes back as "", whatever the server returned
                // through ldatain.
                Params = "";
                return lresult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object lresult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ldatain, ref OwnerData);
                Params = "";
                return lresult;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object lresult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ldatain, ref OwnerData);
                Params = "";
                return lresult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries after reconnecting only on communication failures; a timeout reports the
        /// inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ldatain;
            // Any non-DBNull Data is cast to object[] outside the try block, so a non-array value
            // escapes as InvalidCastException rather than COMException.
            if (!(Data is System.DBNull))
                ldatain = (object[])Data;
            else
            {
                ldatain = new object[1];
                ldatain[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, ldatain);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ldatain);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same retry rule as AS_DataRequest: reconnect on communication failure, inactivity
        /// message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries on communication failure, with the caller's OwnerData passed
        /// again by reference; a timeout reports the inactivity message.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries on communication failure only.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects: communication failures report the exception's own message, and
        /// timeouts report the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's result code, or 1 with the exception's text when the server can't be
        /// reached. The input is kept in g_data_in so InicializaServer can log in again later.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so InicializaServer can replay the input
                // even when this login fails.
                g_data_in = p_data_in;
                object[] ldatain = (object[])p_data_in;
                object[] ldataout;
                int lresult = com.ProgramLogin(ldatain, out ldataout, out p_txtError);
                p_data_out = ldataout;
                return lresult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // On failure the output is the boxed integer 0, not an array, so callers should
                // check the return code before reading it.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// No reconnect is attempted; both communication and timeout failures report the inactivity
        /// message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] ldatain;
            // DBNull input is sent as [""]; any other value is cast to object[] before the try
            // block, so a non-array throws InvalidCastException uncaught.
            if (pDataIN is System.DBNull)
            {
                ldatain = new object[1];
                ldatain[0] = "";
            }
            else
                ldatain = (object[])pDataIN;
            try
            {
                object[] ldataout;
                int lresult = com.Generic(ldatain, out ldataout);
                pDataOUT = ldataout;
                return lresult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect; each failure message puts two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as BuscarFechaServidor: no reconnect, and messages separated by two
        /// spaces.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma sits inside the try block, so a non-array input becomes a
        /// COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] ldatain = (object[])pArrPrograma;
                object[] ldataout;
                com.BuscarPathProgramaArreglo(ldatain, pStParams, pStTipUsua, pStCodUsua, out ldataout);
                pDataOUT = ldataout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The server's integer result is returned unchanged; failures are handled as in
        /// BuscarFechaServidor.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] ldatain = (object[])pDataIN;
                return com.GenerarRMT(ldatain);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts the input inside the try block and never reconnects.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] ldatain = (object[])pDataIN;
                com.AsignaEmpresa (ldatain);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting on both communication and timeout failures, like
        /// AS_ApplyUpdates.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] ldatain = (object[])pDataIN;
                object[] ldataout;
                int lresult = com.EjecutarSQL(ldatain, out ldataout, out pStError);
                pDataOUT = ldataout;
                return lresult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The array from the try block is out of scope here, so the input is cast again
                // for the retry.
                object[] ldatain = (object[])pDataIN;
                object[] ldataout;
                int lresult = com.EjecutarSQL(ldatain, out ldataout, out pStError);
                pDataOUT = ldataout;
                return lresult;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] ldatain = (object[])pDataIN;
                object[] ldataout;
                int lresult = com.EjecutarSQL(ldatain, out ldataout, out pStError);
                pDataOUT = ldataout;
                return lresult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Close on a faulted channel would throw, so a faulted channel is aborted and any other
        /// one is closed. The com reference is left set.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

    }
}
