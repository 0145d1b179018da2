/*
 * Exposes a remote WCF service to COM clients by forwarding each call over one shared channel and
 * turning failures into COMException. Set_Appserver must run first to build the channel.
 * ProgramLogin must have run before any reconnect, because InicializaServer rebuilds the channel
 * from the saved server and service names and replays the saved login input. After a
 * CommunicationException, EjecutarSQL and every AS_ data call except AS_Execute reconnect and send
 * the request once more, while the other calls just report the failure. Service faults pass their
 * message through as is; most other errors are reported as the exception type name followed by
 * either its message or a fixed notice that the session expired from inactivity.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using AppServerBridge.ServiceReference;

namespace AppServerBridge
{
    /// <summary>
    /// AutoDual makes every public member reachable from COM, including the AS_ methods that
    /// IAppServerProxy does not declare.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F841E861-AA48-404B-9A9C-01AF5118D831")]
    [ProgId("KNmHeliqBD.KNmHeliq")]
    public class AppServerProxy : IAppServerProxy, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel shared by every forwarding call and replaced on each Set_Appserver; until then
        /// it is null, so an earlier call fails with a NullReferenceException that the general
        /// catch reports as a COMException.
        /// </summary>
        private IKNmHeliqWCF com;
        /// <summary>
        /// Fixed Spanish notice (inactivity time exceeded, please log in again) used in place of
        /// the exception text for timeouts and most communication failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last input handed to ProgramLogin, kept so InicializaServer can replay it; it is stored
        /// before the login is tried, so even a failed login's input is replayed.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror only receive the outputs of the replayed login; g_Txterror
        /// becomes the exception text when that login returns 1.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and service names kept so InicializaServer can rebuild a channel to the same
        /// endpoint.
        /// </summary>
        private string g_servidor;
        private string g_servicio;

        public AppServerProxy()
        {
        }

        /// <summary>
        /// Volver a inicializar
        /// </summary>
        private void InicializaServer()
        {
            // Rebuilds the channel, then logs in again; a return of 1, which ProgramLogin also
            // yields on communication or timeout failures, aborts recovery with the login's error
            // text, while any other return code counts as success.
            Set_Appserver(g_servidor, g_servicio);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;
            com = new ServiceWrapper<IKNmHeliqWCF>(servidor, servicio).Channel;
        }

        /// <summary>
        /// Maps a null result to DBNull.Value, so COM callers receive a Null variant instead of an
        /// Empty one. The resend after a communication failure runs outside the try, so a second
        /// failure reaches the caller as the raw exception, not a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Object l_ret;

            try
            {
                l_ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (l_ret == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return l_ret;
                }
            }

            catch (FaultException ex)
            {
                // FaultException is caught before CommunicationException, its base class, so
                // service faults are reported instead of triggering a reconnect and resend; every
                // method here keeps this order.
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                // Se pudo cerrar la sesion por algun fallo de conexion, por encargar el servicio idle
                InicializaServer();

                l_ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_ret == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return l_ret;
                }

            }
            catch (TimeoutException ex)
            {
                // Reconnects so the next call finds a live session, yet still reports the timeout.
                InicializaServer();

                // El servidor pudo aplicar los cambios sin alcanzar a responder: no se reenvian
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                // Type name and message are joined with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A null CommandText is sent as an empty string.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }

            // A non-array Params is wrapped in a one-element array, with DBNull first turned into
            // an empty string: DBNull becomes [""], 5 becomes [5], and an object[] passes through
            // unchanged.
            object[] l_paramsAux;
            if (Params is object[])
            {
                l_paramsAux = (object[])Params;
            }
            else
            {
                l_paramsAux = new object[1];
                l_paramsAux[0] = Params;
            }

            Object l_ret;
            try
            {
                l_ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_paramsAux, ref OwnerData);
                // The caller's Params comes back as an empty string, not as the array the service
                // may have changed through its ref parameter.
                Params = "";

                return l_ret;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Se pudo cerrar la sesion por algun fallo de conexion, por encargar el servicio idle
                InicializaServer();

                l_ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_paramsAux, ref OwnerData);
                Params = "";

                return l_ret;
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here reconnects and repeats
                // the request.
                InicializaServer();

                l_ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_paramsAux, ref OwnerData);
                Params = "";

                return l_ret;
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] l_paramsAux;
            // Data other than DBNull must already be an object[]; this cast runs before the try,
            // so another type escapes as an InvalidCastException rather than a COMException.
            // DBNull is sent as [""].
            if (!(Data is DBNull))
            {
                l_paramsAux = (object[])Data;
            }
            else
            {
                l_paramsAux = new object[1];
                l_paramsAux[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, l_paramsAux);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures reconnect and retry once; a timeout below is only
                // reported, without reconnecting.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, l_paramsAux);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: reconnect and retry once on communication failure,
        /// report timeouts with the inactivity notice.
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

            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the AS_DataRequest pattern; OwnerData is passed by reference both on the first
        /// attempt and on the retry.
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the AS_DataRequest pattern for a single-row request.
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The one AS_ call that never retries: a communication failure is reported with only the
        /// exception's message, and the channel is left as it is.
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A return of 1 is what InicializaServer treats as failure; communication and timeout
        /// failures are folded into that code with the exception text, while service faults and a
        /// p_data_in that is not an object[] throw COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                object[] l_data_in = (object[])p_data_in;
                int l_retorno = com.ProgramLogin(l_data_in, out object[] l_data_out, out p_txtError);
                p_data_out = l_data_out;

                return l_retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // p_data_out becomes a boxed 0 rather than an array, so callers must check the
                // return code before reading it.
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        public int Generic(object pDataIN, out Object pDataOUT)
        {
            object[] auxIN;
            // DBNull is sent as [""]; any other non-array input fails in the cast, which runs
            // before the try and so escapes as an InvalidCastException. No failure here
            // reconnects.
            if (pDataIN is DBNull)
            {
                auxIN = new object[1];
                auxIN[0] = "";
            }
            else
            {
                auxIN = (object[])pDataIN;
            }

            try
            {
                int l_retorno = com.Generic(auxIN, out object[] auxOUT);
                pDataOUT = auxOUT;

                return l_retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The type name and the notice are joined with no separator, unlike the two-space
                // form used by the methods below.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// None of the remaining calls reconnect except EjecutarSQL; non-fault errors read as the
        /// type name, two spaces, then the inactivity notice or the exception message.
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast runs inside the try, so a pArrPrograma that is not an object[] comes
                // back as a COMException naming InvalidCastException.
                object[] auxIN = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(auxIN, pStParams, pStTipUsua, pStCodUsua, out object[] auxOUT);
                pDataOUT = auxOUT;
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer unchanged; as above, a non-array input is reported through
        /// the general catch.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] auxIN = (object[])pDataIN;
                return com.GenerarRMT(auxIN);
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] auxIN = (object[])pDataIN;
                com.AsignaEmpresa(auxIN);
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                var auxIN = (object[])pDataIN;
                var l_retorno = com.EjecutarSQL(auxIN, out var auxOUT, out pStError);
                pDataOUT = auxOUT;

                return l_retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The input is cast again because auxIN from the try block is out of scope here;
                // this resend runs outside any try, so a second failure is not wrapped.
                InicializaServer();
                var auxIN = (object[])pDataIN;
                var l_retorno = com.EjecutarSQL(auxIN, out var auxOUT, out pStError);
                pDataOUT = auxOUT;

                return l_retorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                // El servidor pudo ejecutar la sentencia sin alcanzar a responder: no se reenvia
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws; any other
        /// state is closed normally.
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
        #endregion
    }
}
