/*
 * Exposes a COM component that forwards every IKGnLogfi and Midas.IAppServer call to a WCF channel
 * typed as IKGnLogfiWCF, turning COM variants such as DBNull and boxed arrays into the object[]
 * shapes that contract expects. Set_Appserver must run first to create the channel, and
 * ProgramLogin then records the login data so that InicializaServer can later rebuild the channel
 * and log in again. Several methods retry once through InicializaServer after a
 * CommunicationException or TimeoutException. Most other failures reach the COM caller as a
 * COMException carrying the underlying message. Dispose closes or aborts the channel.
 */
using System;
using KactusDiscovery;
using KGnLogfiBD.ServiceReference;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;

namespace KGnLogfiBD
{
    /// <summary>
    /// AutoDual publishes a class interface for both early- and late-bound COM clients, and the
    /// ProgId is the name under which COM clients create the object.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true), ProgId("KGnLogfiBD.KGnLogfi"), Guid("B32D81FF-70EA-42D9-B674-EEF6256981CA")]
    public class KGnLogfi : IKGnLogfi, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs, so a call made earlier fails inside its try block
        /// and, for most methods, surfaces as a COMException.
        /// </summary>
        IKGnLogfiWCF com;
        /// <summary>
        /// Appended to the exception type name in place of the underlying message when a timeout or
        /// dropped connection is reported; it asks the user to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login input from the last ProgramLogin call, replayed by InicializaServer; g_data_out
        /// and g_Txterror receive the results of that replay.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        string g_host;
        string g_port;


        #region IAppServer Members
        /// <summary>
        /// After a dropped connection or a timeout, reconnects and logs in again through
        /// InicializaServer, then repeats the call once; a failure in that repeat escapes the catch
        /// block without being wrapped in a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object vreturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value so COM callers receive a Null variant
                // instead of an empty one.
                if (vreturn == null) return System.DBNull.Value;

                return vreturn;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // ahead of the next one; a fault is an error reported by the service, not a lost
                // connection, and is not retried.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                object vreturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (vreturn == null) return System.DBNull.Value;

                return vreturn;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object vreturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (vreturn == null) return System.DBNull.Value;

                return vreturn;
            }
            catch (Exception ex)
            {
                // Other errors carry the exception type's full name followed directly by its
                // message, with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM inputs before forwarding: a null CommandText becomes an empty string,
        /// and Params is always sent to the service as an object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if (Params is System.DBNull)
                Params = "";

            Object[] vParamsArray;

            // For example, DBNull becomes "" above and then { "" } here, a scalar 5 becomes { 5 },
            // and an object[] passes through unchanged.
            if ((Params is Object[]) && (!(Params is System.DBNull)))
                vParamsArray = (Object[])Params;
            else
                vParamsArray = new Object[] { Params };

            try
            {
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParamsArray, ref OwnerData);
                // Params is reset to an empty string for the caller, so anything the service
                // writes back into vParamsArray is not returned through it.
                Params = "";
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry reuses the same vParamsArray; it runs inside the catch block, so its
                // own failure is not converted to a COMException.
                InicializaServer();
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParamsArray, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParamsArray, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vParamsArray;

            // Data must be DBNull or an object[]. Any other value throws InvalidCastException
            // here, before the try, so it reaches the caller unconverted. DBNull is sent as { ""
            // }.
            if (!(Data is System.DBNull))
                vParamsArray = (Object[])Data;
            else
                vParamsArray = new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, vParamsArray);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, vParamsArray);
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates and AS_GetRecords, a timeout here is not retried; only a
                // CommunicationException triggers a reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same single-retry pattern as AS_DataRequest: reconnects only on CommunicationException
        /// and reports a timeout with Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference to both the first call and the retry, so whatever the
        /// service writes into it goes back to the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as received, with no DBNull or array conversion, unlike Data in
        /// AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {


                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No retry here: a dropped connection becomes a COMException with its own message, and a
        /// timeout reports Message instead.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Recovers after a dropped connection or a timeout by rebuilding the channel from the
        /// stored host and port and replaying the last ProgramLogin input. Set_Appserver and
        /// ProgramLogin must both have run first, and the new session starts with the same login
        /// data the client first used.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // Only a return of 1 counts as a failed login. A replayed login that itself loses the
            // connection returns 0 from ProgramLogin, and the caller's retry then goes ahead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        #endregion

        #region Metodos Generales
        public void Set_Appserver(string host, string port)
        {
            // Stored so InicializaServer can reconnect to the same endpoint.
            g_host = host;
            g_port = port;
            // Each call replaces the channel. The previous one is aborted once the new one is
            // open, as after a drop or timeout it may be broken and Close would throw.
            IKGnLogfiWCF previous = com;
            com = new ServiceWrapper<IKGnLogfiWCF>(host, port).Channel;
            if (previous != null)
                ((IClientChannel)previous).Abort();
        }

        /// <summary>
        /// Returns the service's status code, which InicializaServer treats as failure when it is
        /// 1. Connection errors and timeouts are not thrown: they return 0, set p_data_out to a
        /// boxed 0 and put the exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast so InicializaServer can replay exactly what the client
                // sent; a value that is not an object[] makes the cast throw, and the last catch
                // turns that into a COMException.
                g_data_in = p_data_in;
                object[] vData_in = (object[])p_data_in;
                object[] vData_out;
                int vReturn = com.ProgramLogin(vData_in, out vData_out, out p_txtError);
                p_data_out = vData_out;

                return vReturn;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as { "" }, and any other value must be an object[]. Because the cast runs
        /// before the try, a wrong type throws InvalidCastException unconverted. No failure here is
        /// retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vDataIN;

            if (pDataIN is System.DBNull)
                vDataIN = new Object[] { "" };
            else
                vDataIN = (Object[])pDataIN;

            try
            {
                object[] vDataOUT;
                int vReturn = com.Generic(vDataIN, out vDataOUT);
                pDataOUT = vDataOUT;

                return vReturn;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's DateTime as the service sends it. This method and the next four do
        /// not retry, and their messages join the exception type name and the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a value that is not an object[] surfaces as a
                // COMException naming InvalidCastException.
                object[] vArrPrograma = (object[])pArrPrograma;

                object[] vDataOUT;
                com.BuscarPathProgramaArreglo(vArrPrograma, pStParams, pStTipUsua, pStCodUsua, out vDataOUT);
                pDataOUT = vDataOUT;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's int result unchanged. pDataIN must be an object[], because DBNull
        /// is not converted here.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] vDataIN = (object[])pDataIN;

                return com.GenerarRMT(vDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like GenerarRMT, expects an object[] and passes it straight through; nothing is returned
        /// to the caller.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] vDataIN = (object[])pDataIN;
                com.AsignaEmpresa(vDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes back the service's result code, output array and error text. After a dropped
        /// connection or a timeout, reconnects through InicializaServer and repeats the call once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] vDataIN = (object[])pDataIN;

                object[] vDataOUT;
                int vReturn = com.EjecutarSQL(vDataIN, out vDataOUT, out pStError);
                pDataOUT = vDataOUT;
                return vReturn;
            }

                #region Exceptions
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because vDataIN from the try block is out of scope here;
                // the retry runs inside the catch, so a second failure escapes unconverted.
                object[] vDataIN = (object[])pDataIN;

                object[] vDataOUT;
                int vReturn = com.EjecutarSQL(vDataIN, out vDataOUT, out pStError);
                pDataOUT = vDataOUT;

                return vReturn;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] vDataIN = (object[])pDataIN;

                object[] vDataOUT;
                int vReturn = com.EjecutarSQL(vDataIN, out vDataOUT, out pStError);
                pDataOUT = vDataOUT;

                return vReturn;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
                #endregion
        }
        #endregion

        #region Eventos

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Releases the channel only if Set_Appserver has created one.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on it throws; otherwise Close ends
                // the session normally.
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
