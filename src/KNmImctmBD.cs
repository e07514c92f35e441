/*
 * Exposes a COM-callable component whose methods forward each call to a session-based WCF service
 * and convert service errors into COMException for the COM caller. Callers run Set_Appserver
 * first, which builds the channel from a server and service name, then ProgramLogin, whose input
 * is kept. Every other method converts COM variants such as DBNull or boxed arrays into the
 * object[] shapes the contract expects, calls the channel, and maps the result back. On
 * communication failure or timeout, some methods rebuild the channel, replay the stored login
 * through InicializaServer and retry once. The rest report the failure with an inactivity message
 * instead.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;

namespace KNmImctmBD
{
    /// <summary>
    /// COM-visible contract with a fixed Guid, so COM clients compiled against it keep binding to
    /// the same interface identity.
    /// </summary>
    [ComVisible(true)]
    [Guid("BDD464DC-DE07-4396-8F52-14747ACE810A")]
    public interface IKNmImctm
    {
	/// <summary>
	/// Must be called before any other member, because it is the only place the service channel is
	/// created.
	/// </summary>
	void Set_Appserver(string pStServidor, string pStServicio);
        /// <summary>
        /// Returns the service's code. A return of 1 is also produced locally when the service
        /// cannot be reached, and InicializaServer treats 1 as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual publishes the class's own members as a dual interface, and the ProgId lets COM
    /// clients create the component by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("14534E8D-763C-42A1-A62D-AA97AC919A0A")]
    [ProgId("KNmImctmBD.KNmImctm")]
    [ComVisible(true)]
    public class KNmImctm : IKNmImctm, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the WCF service. It stays null until Set_Appserver runs, and every forwarding
        /// method dereferences it without a check.
        /// </summary>
        private ServiceReference.IKNmImctmWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, replayed by InicializaServer when a new channel needs
        /// a fresh login.
        /// </summary>
        private object g_data_in = null;
        /// <summary>
        /// Receive the outputs of the replayed login in InicializaServer. Only g_Txterror is read
        /// afterwards, as the text of the thrown COMException.
        /// </summary>
        private object g_data_out = null;
        private string g_Txterror = null;
        /// <summary>
        /// Server and service names from the last Set_Appserver call, reused to rebuild the channel
        /// after a failure.
        /// </summary>
        private string g_servidor = null;
        private string g_servicio = null;
        /// <summary>
        /// User-facing text appended to the exception type name when a call fails through timeout
        /// or lost communication and is not retried.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Does no work. The channel is not created until Set_Appserver is called.
        /// </summary>
        public KNmImctm()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored server and service names, then logs in again with
        /// the stored login input. The service contract requires a session, so a new channel starts
        /// without the earlier login. This relies on an earlier Set_Appserver and ProgramLogin
        /// having stored those values.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_servidor, this.g_servicio);
            // ProgramLogin reports unreachable-service errors as return value 1 instead of
            // throwing, so the error text is raised here to stop the caller's retry from running
            // on a channel that is not logged in.
            if (this.ProgramLogin(this.g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Each call replaces com with a channel from a new ServiceWrapper, so later calls go to
        /// the newly named server and service.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_servidor = pStServidor;
            g_servicio = pStServicio;
            ServiceWrapper<ServiceReference.IKNmImctmWCF> serviceWrapper = new ServiceWrapper<ServiceReference.IKNmImctmWCF>(pStServidor, pStServicio);
            com = serviceWrapper.Channel;
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel throws if closed, so it is aborted instead. A channel in any other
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

        /// <summary>
        /// Forwards an update batch. Lost communication and timeouts both trigger one
        /// reconnect-and-retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null reference reaches COM as an Empty variant, so it is replaced by
                // DBNull.Value, which COM sees as Null.
                if (result == null)
                {
                    return DBNull.Value;
                }

                return result;
            }
            catch (FaultException ex)
            {
                // FaultException carries an error raised by the service itself. It derives from
                // CommunicationException, so it must be caught first and never leads to a
                // reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Retries once on a fresh, logged-in channel. An exception thrown inside this
                // catch block is not handled by the sibling handlers below and reaches the caller
                // unconverted.
                this.InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return DBNull.Value;
                }

                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return DBNull.Value;
                }

                return result;
            }
            catch (Exception ex)
            {
                // Any other exception is reported as its full type name directly followed by its
                // message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a record fetch after normalising COM-style arguments into the types the
        /// contract requires, and retries once after communication failures or timeouts.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string, so a missing command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull parameter becomes "", which the next step wraps as the single-element array
            // {""}.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] arregloParams;

            // An existing object[] is sent as is. Any other value is wrapped, e.g. Params = 5 is
            // sent as {5}.
            if (Params is object[] && !(Params is DBNull))
            {
                arregloParams = (object[])Params;
            }
            else
            {
                arregloParams = new object[1] { Params };
            }

            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arregloParams, ref OwnerData);
                // Whatever parameter array the service returns is not copied back. The COM caller
                // always receives "" in Params after a successful call.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arregloParams, ref OwnerData);
                Params = "";
                return result;

            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arregloParams, ref OwnerData);
                Params = "";
                return result;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a data request. Lost communication triggers one reconnect-and-retry, but a
        /// timeout is reported with the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arregloDatos;

            // Anything other than DBNull must already be an object[]. The cast runs before the
            // try, so a failed cast leaves the method as InvalidCastException rather than
            // COMException.
            if (!(Data is DBNull))
            {
                arregloDatos = (object[])Data;
            }
            else
            {
                // DBNull is sent as the single-element array {""}.
                arregloDatos = new object[1] { "" };
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arregloDatos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, arregloDatos);
            }
            catch (TimeoutException ex)
            {
                // Timeouts are not retried here, unlike in AS_ApplyUpdates and AS_GetRecords.
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Lost communication leads to one reconnect-and-retry. A timeout is reported with the
        /// inactivity message.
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
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as AS_GetProviderNames: one retry on lost communication, inactivity
        /// message on timeout.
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
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as AS_GetParams, with the row and request type passed through unchanged.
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
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, lost communication is not retried here. Its message is
        /// passed to the caller as a COMException.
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
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the login and reports unreachable-service errors through the return value
        /// rather than an exception, which is what InicializaServer relies on.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even a failed login replaces the input
                // that InicializaServer will replay later.
                g_data_in = p_data_in;
                
                // The input must be an object[]. A failed cast is caught by the last handler and
                // rethrown as a COMException carrying only its message.
                Object[] pDataIN = (object[])p_data_in;
                Object[] pDataOUT;

                int iRetorno = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return iRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            } 
            catch (CommunicationException ex)
            {
                // Unreachable service or timeout gives return code 1, output 0 and the exception
                // text as the error.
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
        /// Forwards a general request without any reconnect. Every channel failure is reported as a
        /// COMException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] arreglo;

            // DBNull is sent as the single-element array {""}. Any other input must be an
            // object[].
            if (pDataIN is DBNull)
            {
                arreglo = new object[1] { "" };
            }
            else
            {
                arreglo = (object[])pDataIN;
            }

            try
            {
                Object[] pDataSalida;

                int iRetorno = com.Generic(arreglo, out pDataSalida);
                pDataOUT = pDataSalida;
                return iRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Lost communication and timeouts are reported the same way: exception type name
                // followed by the inactivity message.
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            } 
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time. Failures are not retried, and messages join the
        /// type name and text with two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return (com.BuscarFechaServidor());
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the program code with the same no-retry error mapping as BuscarFechaServidor.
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
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

	public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array input is reported through the last
                // handler as a COMException.
                Object[] arreglo = (object[])pArrPrograma;
                Object[] arregloSalida;

                com.BuscarPathProgramaArreglo(arreglo, pStParams, pStTipUsua, pStCodUsua, out arregloSalida);
                pDataOUT = arregloSalida;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Requires an object[] input and returns the service's integer result, with no reconnect
        /// on failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] arreglo = (object[])pDataIN;

                return com.GenerarRMT(arreglo);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Requires an object[] input. Channel failures are reported with the inactivity message
        /// and are not retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] DataIN = (object[])pDataIN;

                com.AsignaEmpresa(DataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

	/// <summary>
	/// Forwards a SQL request. Lost communication and timeouts both trigger one
	/// reconnect-and-retry.
	/// </summary>
	public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] arreglo = (object[])pDataIN;
                Object[] arregloSalida;

                int iRetorno = com.EjecutarSQL(arreglo, out arregloSalida, out pStError);
                pDataOUT = arregloSalida;
                return iRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The cast is repeated because the variables from the try block are out of scope
                // in this catch block.
                Object[] arreglo = (object[])pDataIN;
                Object[] arregloSalida;

                int iRetorno = com.EjecutarSQL(arreglo, out arregloSalida, out pStError);
                pDataOUT = arregloSalida;
                return iRetorno;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                Object[] arreglo = (object[])pDataIN;
                Object[] arregloSalida;

                int iRetorno = com.EjecutarSQL(arreglo, out arregloSalida, out pStError);
                pDataOUT = arregloSalida;
                return iRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
}
