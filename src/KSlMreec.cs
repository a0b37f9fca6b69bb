/*
 * Exposes a server API to COM clients by forwarding calls over a WCF channel held in com and
 * converting exceptions into COMException so the COM caller sees them. Set_Appserver must run
 * first to build the channel, and then ProgramLogin, which keeps its input in g_data_in. When a
 * call hits a CommunicationException, several methods call InicializaServer. It rebuilds the
 * channel from the stored host and port, replays that login, and then the call is repeated once.
 * Timeouts and connection losses that are not retried end in a COMException carrying the exception
 * type name and the text in Message.
 */
using System;
using System.Runtime.InteropServices;

using System.ServiceModel;

using KSlMreecBD.ServiceReference;
using KactusDiscovery;


namespace KSlMreecBD
{
    /// <summary>
    /// Exposed to COM under a fixed ProgID and GUID. AutoDual gives COM clients both late-bound and
    /// early-bound access to its public members, including those of Midas.IAppServer.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KSlMreecBD.KSlMreec")]
    [ComVisible(true)]
    [Guid("AE4CCB1A-58DF-4FD9-A91E-2B6A66BAC6A9")]
    public class KSlMreec : IKSlMreec, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy channel for the WCF contract, which requires a session. It is null until
        /// Set_Appserver runs, so a call made before then raises a NullReferenceException that the
        /// general catch turns into a COMException.
        /// </summary>
        IKSlMreecWCF com = null;

        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can log in again with the
        /// same data after the channel is rebuilt.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the login that InicializaServer replays; when that login returns
        /// 1, g_Txterror becomes the COMException text.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        string g_host = null;
        string g_port = null;

        /// <summary>
        /// Appended to the exception type name when a timeout or lost connection is reported; it
        /// tells the user the inactivity time was exceeded and asks them to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region Metodos de COM+

        public KSlMreec() { }

        /// <summary>
        /// Restores a working session after a lost connection: it rebuilds the channel from the
        /// stored host and port, then replays the stored login. A login result of 1 is raised as a
        /// COMException with the server's error text; any other result lets the caller go on to its
        /// retry. Example: after ProgramLogin(data) and a dropped connection, data is sent again on
        /// the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        #endregion



        #region -- Metodos de CONEXION --
        public void Set_Appserver(string host, string port)
        {
            // Stored before the channel is built so InicializaServer can rebuild it for the same
            // endpoint.
            g_host = host;
            g_port = port;
            // The previous channel, often faulted after a lost session, is aborted so that its
            // connection is released before it is replaced.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Each new channel opens a new session under the contract's SessionMode.Required,
            // which is why InicializaServer follows this call with the stored login.
            this.com = new ServiceWrapper<IKSlMreecWCF>(host, port).Channel;

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Closes a usable channel gracefully and aborts a faulted one, because Close on a faulted
        /// WCF channel throws. Nothing happens when Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
        #endregion


        /// <summary>
        /// Sends a delta of changes for the named provider and returns the service result;
        /// ErrorCount and OwnerData come back from the service. After a lost connection, the
        /// session is restored and the update is sent once more.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object Result;
            try
            {
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a
                // VT_NULL variant rather than an empty one.
                return Result == null ? DBNull.Value : Result;
            }
            catch (FaultException wcfFaultEx)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // ahead of the next one; otherwise server faults would trigger a reconnect and a
                // second attempt.
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                // The retry runs outside the try, so a second failure of the call reaches the
                // caller as thrown, not wrapped in a COMException.
                InicializaServer();
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return Result == null ? DBNull.Value : Result;
            }
            catch (TimeoutException texc)
            {
                // The server may already have applied the delta, so it is not sent again; the
                // channel is rebuilt and the caller is told to log in again.
                InicializaServer();
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches records for a provider after normalising Params into the object array the
        /// service contract expects. Unlike most calls here, both a lost connection and a timeout
        /// restore the session and repeat the fetch once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent to the service as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull, which a COM caller passes for a null variant, becomes "" and is then wrapped
            // below, so the service receives the one-element array {""}.
            if (Params is DBNull)
                Params = "";
            object[] marParams;
            object Result;
            // An array passes through unchanged and any other value is wrapped. Example: Params =
            // 7 gives {7}, {1, 2} stays {1, 2}, and null gives {null}.
            if (Params is object[])
                marParams = (object[])Params;
            else
            {
                marParams = new object[1];
                marParams[0] = Params;
            }

            try
            {
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref marParams, ref OwnerData);
                // Params is reset to "" after the call, so the caller never receives the array the
                // service sent back through ref marParams.
                Params = "";
                return Result;
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref marParams, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (TimeoutException texc)
            {
                InicializaServer();
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref marParams, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends Data to the provider and returns the service's answer. DBNull becomes {""}; any
        /// other non-null value must be an object array, and null passes as a null array. The cast
        /// runs before the try, so a non-array Data raises InvalidCastException directly instead of
        /// a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] marData;

            if (!(Data is System.DBNull))
                marData = (object[])Data;
            else
            {
                marData = new object[1];
                marData[0] = "";
            }


            try
            {
                return com.AS_DataRequest(ProviderName, marData);
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                // Only a lost connection is retried, once, after InicializaServer restores the
                // session.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, marData);
            }
            catch (TimeoutException texc)
            {
                // Unlike the read call, a timeout here is not retried; the caller is told to log in
                // again.
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the provider names the service reports. A lost connection restores the session
        /// and the request is made once more; a timeout is reported with the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the parameter request for a provider, with OwnerData passed by reference in
        /// both directions. Errors are retried and reported the same way as in AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Forwards Row and RequestType unchanged. There is a single retry after a lost connection
        /// and no retry after a timeout.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs CommandText on the provider, with Params and OwnerData passed by reference so
        /// values the service returns in them reach the caller. No error is retried here: a lost
        /// connection is reported with its own message only, and the session is not restored.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message );
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in through the service and returns its status code. The input is stored in
        /// g_data_in before the call, even if the call then fails, so InicializaServer can replay
        /// it later.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, inside the try, and ends as
                // a COMException with only the message. A null input passes as a null array.
                object[] marData = (object[])p_data_in;
                object[] pData;
                int iRes = com.ProgramLogin(marData, out pData, out p_txtError);
                p_data_out = pData;
                return iRes;
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection loss and timeout do not throw here. The method returns 0, with the
                // exception message in p_txtError and a boxed 0 in p_data_out. InicializaServer
                // raises only on 1, so a replay that fails this way still lets its caller retry.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException texc)
            {
                p_data_out = 0;
                p_txtError = texc.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Sends a request array and returns the service status, with the output array in pDataOUT.
        /// DBNull input becomes {""}; a non-array input fails at the cast before the try. Neither a
        /// lost connection nor a timeout is retried; both are reported with the inactivity text.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] marData;
            if (pDataIN is System.DBNull)
            {
                marData = new object[1];
                marData[0] = "";
            }
            else
                marData = (object[])pDataIN;


            try
            {
                object[] mData;
                int iRes = com.Generic(marData, out mData);
                pDataOUT = mData;
                return iRes;
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the DateTime the service reports. No error is retried, and the messages here and
        /// in the methods below put two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the program code to the service and returns nothing; errors are converted as in
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array, and the cast sits inside the try, so a wrong type
        /// ends as a COMException. The service's output array is handed back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] m_arrprog = (object[])pArrPrograma;

                object[] m_dataout;

                com.BuscarPathProgramaArreglo(m_arrprog, pStParams, pStTipUsua, pStCodUsua, out m_dataout);

                pDataOUT = m_dataout;
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards pDataIN as an object array and returns the service's integer result. A lost
        /// connection or a timeout is not retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] m_datain = (object[])pDataIN;

                return com.GenerarRMT(m_datain);
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards pDataIN as an object array and returns nothing. Failures are converted like the
        /// other calls, with no reconnect.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] m_datain = (object[])pDataIN;

                com.AsignaEmpresa(m_datain);
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// SQL runs are retried after a connection loss; a timed-out statement may already have run
        /// on the server, so after a timeout the channel is rebuilt but the statement is not sent
        /// again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] marData;
            object[] pDataot;
            int iRes;
            try
            {
                marData = (object[])pDataIN;
                iRes = com.EjecutarSQL(marData, out pDataot, out pStError);

                pDataOUT = pDataot;
                return iRes;
            }
            catch (FaultException wcfFaultEx)
            {
                throw new COMException(wcfFaultEx.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The input is cast again because the compiler does not treat marData as assigned
                // inside this catch. A failed cast in the try ends in the general catch, not here.
                marData = (object[])pDataIN;
                iRes = com.EjecutarSQL(marData, out pDataot, out pStError);
                pDataOUT = pDataot;
                return iRes;
            }
            catch (TimeoutException texc)
            {
                InicializaServer();
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
    }
}
