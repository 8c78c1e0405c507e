/*
 * Bridges COM callers to a WCF service. Each public method unwraps the COM arguments, forwards the
 * call over the shared channel in com, and turns failures into COMException. Set_Appserver has to
 * run first to build the channel. ProgramLogin records its input so that InicializaServer can
 * rebuild the channel and log in again with the same values. Some methods use that to reconnect
 * and retry once after a lost connection, and a few do so after a timeout as well; the others only
 * report the failure. Dispose ends the channel.
 */
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmMbeicBD
{
	/// <summary>
	/// Registered for COM under this ProgId and GUID with an AutoDual class interface, so COM
	/// clients can bind late by name or early through the vtable. The Midas.IAppServer calls share
	/// the same channel as the IKNmMbeic calls.
	/// </summary>
	[ComVisible(true)]
	[ProgId("KNmMbeicBD.KNmMbeic")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("38676532-DB27-4EF9-A326-2EC37EFD55DB")]
	
	public class KNmMbeic : IKNmMbeic, Midas.IAppServer, IDisposable
	{
        /// <summary>
        /// Channel to the WCF service. Set_Appserver replaces it and every call uses it, so a
        /// reconnect made inside one method also serves all later calls on this object.
        /// </summary>
        private ServiceReference.IKNmMbeicWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can log in again with the
        /// same data after rebuilding the channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the output and error text of the login replayed by InicializaServer.
        /// Only the error text is read, as the message of the exception thrown when that login
        /// returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The two values last passed to Set_Appserver, reused by InicializaServer to build a new
        /// channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        private string Message;

		public KNmMbeic()
        {
            // Spanish notice that the idle time was exceeded and the user must log in again.
            // Several methods report timeouts and lost connections with it, prefixed by the
            // exception type name, instead of the exception's own text.
            Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        }

        /// <summary>
        /// Rebuilds the channel and replays the last login, so it relies on Set_Appserver and
        /// ProgramLogin having run at least once. A login result of 1 is raised as COMException
        /// with the server's error text. Any other result, including the 0 that ProgramLogin
        /// returns on a lost connection or timeout, lets the caller go on to its retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if(ProgramLogin(g_data_in, out g_data_out, out g_Txterror)==1)
            {
                throw new COMException(g_Txterror);
                
            }
        }

		/// <summary>
		/// The values are stored before the channel is built, so a later reconnect reuses them even
		/// if building this channel throws.
		/// </summary>
		public   void Set_Appserver(string valueA, string valueB)
		{
            g_valueA = valueA;
            g_valueB = valueB;
            
            // This replaces the channel field; the old channel is aborted so its session and
            // socket are released, and later calls and reconnects all go through the new channel.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<ServiceReference.IKNmMbeicWCF>(valueA, valueB).Channel;
        }


        /// <summary>
        /// Forwards to the service. A null result becomes DBNull.Value, which COM receives as a
        /// Null variant rather than Empty.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object e;
            // FaultException derives from CommunicationException, so its catch has to stay first.
            // Faults raised by the service are reported with their own message, and only transport
            // failures reach the reconnect branch.
            try
            {
                e=com.AS_ApplyUpdates(ProviderName,Delta,MaxErrors,out ErrorCount, ref OwnerData);
                if (e == null)
                {
                    return DBNull.Value;
                }
                return e;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect, then retry once. If the retry fails too, its exception leaves the
                // method as it is, not wrapped in COMException, because exceptions thrown inside a
                // catch block are not caught by the sibling catches.
                InicializaServer();
                var w = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (w == null)
                {
                    return DBNull.Value;
                }
                return w;
            }
            catch (TimeoutException)
            {
                // A timeout gets the same single reconnect and retry as a lost connection.
                InicializaServer();
                var w= com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (w == null)
                {
                    return DBNull.Value;
                }
                return w;
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + z.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service expects a non-null command text and an object array. A null CommandText
            // becomes an empty string, and any Params that is not an array is wrapped in a
            // one-element array. Example: DBNull first becomes "" and is then sent as { "" },
            // while an array of two values is sent unchanged.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] _params;
            if (!(Params is DBNull) && Params is object[])
            {
                _params = (object[])Params;
            }
            else
            {
                _params = new object[1];
                _params[0] = Params;
            }
            object recs;
            try
            {
                recs = com.AS_GetRecords(ProviderName,Count,out RecsOut,Options, CommandText, ref _params, ref OwnerData);
                // The caller's Params is reset to an empty string on return; whatever the service
                // wrote back into _params is not passed on.
                Params = "";
                return recs;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect and retry as AS_ApplyUpdates; a failed retry escapes
                // unwrapped.
                InicializaServer();
                recs = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return recs;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                recs = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return recs;
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + z.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Declared outside the try so the reconnect branch can resend the same array.
            object[] _params = null;
            try
            {
                // A DBNull Data is sent as { "" }. Anything else is cast to object[], so a null
                // Data is sent as null, and a non-array value fails the cast and surfaces as
                // COMException naming InvalidCastException.
                if (!(Data is DBNull))
                {
                    _params =(object[]) Data;
                }
                else
                {
                    _params = new object[1];
                    _params[0] = "";
                }
                return com.AS_DataRequest(ProviderName, _params);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                // Only lost connections are retried here; timeouts are reported with Message.
                InicializaServer();
                return  com.AS_DataRequest(ProviderName, _params);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + z.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                // Same pattern: one reconnect and retry after a lost connection, with no retry on
                // a timeout.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + z.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName,ref OwnerData);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                // One reconnect and retry with the same ProviderName and OwnerData.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + z.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                // One reconnect and retry; timeouts are reported with Message.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + z.Message);
            }
        }
        /// <summary>
        /// Never reconnects, unlike the other AS_ methods. A lost connection is reported with the
        /// exception's own text rather than Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                throw new COMException(x.Message);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + z.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so InicializaServer replays exactly what the caller
                // passed. A value that is not an object array fails the cast and surfaces as
                // COMException.
                g_data_in = p_data_in;
                var data_in = (object[])p_data_in;
                object[] x;
                var rt =com.ProgramLogin(data_in,out x,out p_txtError);
                p_data_out = x;
                return rt;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                // A lost connection or timeout is not thrown. The method returns 0, with 0 in
                // p_data_out and the exception text in p_txtError, so a result of 0 alone does not
                // show that the login reached the server.
                p_data_out = 0;
                p_txtError = x.Message;
                return 0;
            }
            catch (TimeoutException z)
            {
                p_data_out=0;
                p_txtError = z.Message;
                return 0;
            }
            catch (Exception z)
            {
                throw new COMException(z.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _params;
            // A DBNull input is sent as { "" }, and anything else must be an object array. The
            // cast sits outside the try, so a wrong type escapes as InvalidCastException rather
            // than COMException.
            if (!(pDataIN is DBNull))
            {
                _params =(object[]) pDataIN;
            }
            else
            {
                _params = new object[1];
                _params[0] = "";
            }
            try
            {
                object[] x;
                var rt = com.Generic(_params, out x);
                pDataOUT = x;
                return rt;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException z)
            {
                // No reconnect is tried here; lost connections and timeouts are both reported with
                // Message.
                throw new COMException(z.GetType().FullName + Message);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + z.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's date as given. Failures are never retried, and each COM
                // message joins the exception type name and the text with two spaces.
                return com.BuscarFechaServidor();
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + "  " + z.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Same error mapping as BuscarFechaServidor, with no retry.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + "  " + z.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array pArrPrograma becomes COMException.
                // pDataOUT receives the array the service returns.
                object[] _params = (object[])pArrPrograma;
                object[] x;
                com.BuscarPathProgramaArreglo(_params, pStParams, pStTipUsua, pStCodUsua, out x);
                pDataOUT = x;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + "  " + z.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {

            try
            {
                // The service's result is returned unchanged, and a pDataIN that is not an object
                // array becomes COMException.
                object[] _params = (object[])pDataIN;
                return com.GenerarRMT(_params);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + "  " + z.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same casting and error mapping as GenerarRMT, with no result returned.
                object[] _params = (object[])pDataIN;
                com.AsignaEmpresa(_params);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException z)
            {
                throw new COMException(z.GetType().FullName + "  " + Message);
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + "  " + z.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _params = (object[])pDataIN;
                object[] x;
                var rt = com.EjecutarSQL(_params, out x, out pStError);
                pDataOUT = x;
                return rt;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once on both lost connections and timeouts. The cast is
                // repeated in each branch because _params is scoped to the try block.
                InicializaServer();
                object[] _params = (object[])pDataIN;
                object[] x;
                var rt = com.EjecutarSQL(_params, out x, out pStError);
                pDataOUT = x;
                return rt;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] _params = (object[])pDataIN;
                object[] x;
                var rt = com.EjecutarSQL(_params, out x, out pStError);
                pDataOUT = x;
                return rt;
            }
            catch (Exception z)
            {
                throw new COMException(z.GetType().FullName + "  " + z.Message);
            }
        }

        #region Nueva implementación para liberar recursos
        /// <summary>
        /// A faulted channel can only be aborted, since Close would throw on it. A channel in any
        /// other state is closed so its session ends normally.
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
