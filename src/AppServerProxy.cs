/*
 * Exposes a WCF session service to COM clients. Each public method turns COM variants (DBNull,
 * object arrays) into the typed arrays the service contract expects, forwards the call over one
 * shared channel and rewraps service errors as COMException. Set_Appserver must run first, since
 * it builds the channel and records host and port, and ProgramLogin records its input. When some
 * calls fail with a CommunicationException, and a few with a TimeoutException, InicializaServer
 * uses the recorded host, port and login input to rebuild the channel, log in again and repeat the
 * call once. Dispose closes the channel, or aborts it if it is faulted.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using AppServerBridge.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;

namespace AppServerBridge
{
    /// <summary>
    /// The fixed Guid and ProgId are the identity COM clients use to create this class, and
    /// AutoDual makes COM generate a dual class interface that covers the public members.
    /// </summary>
    [ComVisible( true ), ClassInterface( ClassInterfaceType.AutoDual ), Guid( "BA179D33-E3DF-466F-9A06-BDAD86557BF0" ), ProgId( "KNmAprSwBD.KNmAprSw" )]


    public class AppServerProxy : IAppServerProxy, IAppServer, IDisposable
    {
        /// <summary>
        /// The single service channel that every call uses. It stays null until Set_Appserver runs,
        /// and until then calls fail with a NullReferenceException that the general catch turns
        /// into a COMException.
        /// </summary>
        IAppServerService channel;
        /// <summary>
        /// Text appended after the exception type name when a timeout, and for some methods a
        /// communication failure, is reported to the caller instead of retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the last ProgramLogin call, which InicializaServer replays to log the rebuilt
        /// channel back in.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These receive the output and error text of that replayed login, and g_Txterror becomes
        /// the COMException message when the login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint kept by Set_Appserver so that InicializaServer can reconnect to the same host
        /// and port.
        /// </summary>
        string g_host;
        string g_port;

        public AppServerProxy()
        {
        }

        /// <summary>
        /// Reconnects after a broken channel by rebuilding it from the stored host and port, then
        /// logging in again with the stored input. Only a login result of 1 counts as failure, and
        /// ProgramLogin returns 0 on a communication or timeout error, so in that case the caller's
        /// retry still goes ahead on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver( g_host, g_port );
            if (ProgramLogin( g_data_in, out g_data_out, out g_Txterror ) == 1)
            {
                throw new COMException( g_Txterror );
            }
        }

        #region Interface Members

        #region IAppServerProxy

        public void Set_Appserver( string host, string port )
        {
            g_host = host;
            g_port = port;
            // Each call aborts the previous channel, which may be faulted, then builds a new one and
            // replaces the field. The two values are kept so InicializaServer can rebuild the same
            // endpoint.
            if (channel != null)
            {
                ((IClientChannel)channel).Abort();
            }
            channel = new ServiceWrapper<IAppServerService>( host, port ).Channel;
        }
        /// <summary>
        /// A null service result is returned as DBNull.Value, which COM interop marshals as a Null
        /// variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates( string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData )
        {
            object retObj;
            // FaultException derives from CommunicationException, so its catch must stay first.
            // Otherwise errors reported by the service would take the reconnect-and-retry path
            // instead of coming back as a COMException.
            try
            {
                retObj = channel.AS_ApplyUpdates( ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData );

                if (retObj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retObj;
                }
            }

            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }

            catch (CommunicationException e)
            {
                // The retried call runs outside any try, so a second failure reaches the COM
                // caller as the raw exception rather than a COMException. ErrorCount and OwnerData
                // are filled by this second call.
                InicializaServer();

                object obj = channel.AS_ApplyUpdates( ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData );

                if (obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return obj;
                }

            }

            catch (TimeoutException e)
            {
                // Here a timeout is handled exactly like a communication failure: reconnect, then
                // one more attempt.
                InicializaServer();

                object obj = channel.AS_ApplyUpdates( ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData );

                if (obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return obj;
                }
            }
            catch (Exception e)
            {
                // The full type name is prefixed directly to the message with no separator, for
                // example "System.InvalidCastException" immediately followed by its text.
                throw new COMException( e.GetType().FullName + e.Message );
            }

        }

        public object AS_GetRecords( string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData )
        {
            object tempObj;

            //Failsafes
            if (CommandText == null) { CommandText = ""; }
            // Params is normalized before the call. DBNull becomes "" and is then wrapped, so
            // DBNull yields {""}, a scalar 5 yields {5}, and an existing object[] is passed
            // through unchanged.
            if (Params is DBNull) { Params = ""; }

            object[] dataObj;
            if (Params is object[] && !(Params is DBNull))
            {
                dataObj = (object[])Params;
            }
            else
            {
                dataObj = new object[1];
                dataObj[0] = Params;
            }

            try
            {
                tempObj = channel.AS_GetRecords( ProviderName, Count, out RecsOut, Options, CommandText, ref dataObj, ref OwnerData );
                // Params is reset to "" after the service returns, so the caller never sees values
                // the service wrote back into dataObj.
                Params = "";

                return tempObj;
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                // This is the same reconnect-and-retry as in AS_ApplyUpdates, and it reuses the
                // dataObj already normalized above.
                InicializaServer();

                tempObj = channel.AS_GetRecords( ProviderName, Count, out RecsOut, Options, CommandText, ref dataObj, ref OwnerData );
                Params = "";

                return tempObj;
            }
            catch (TimeoutException e)
            {
                InicializaServer();

                tempObj = channel.AS_GetRecords( ProviderName, Count, out RecsOut, Options, CommandText, ref dataObj, ref OwnerData );
                Params = "";

                return tempObj;

            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + e.Message );
            }
        }

        /// <summary>
        /// Only DBNull is replaced, by {""}. Any other value must already be an object[], and this
        /// cast runs before the try, so a mismatch surfaces as an InvalidCastException that is not
        /// wrapped in a COMException.
        /// </summary>
        public object AS_DataRequest( string ProviderName, object Data )
        {
            object[] dataObj;
            if (!(Data is DBNull))
            {
                dataObj = (object[])Data;
            }
            else
            {
                dataObj = new object[1];
                dataObj[0] = "";
            }

            try
            {
                return channel.AS_DataRequest( ProviderName, dataObj );
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                // Only communication failures are retried here; a timeout is reported with Message
                // instead.
                InicializaServer();
                return channel.AS_DataRequest( ProviderName, dataObj );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + e.Message );
            }

        }

        /// <summary>
        /// This follows the same pattern: reconnect and retry once on a communication failure, and
        /// report a timeout with Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + e.Message );
            }

        }

        /// <summary>
        /// OwnerData travels by reference through both the first and the retried call, so the
        /// caller sees what the successful call returned.
        /// </summary>
        public object AS_GetParams( string ProviderName, ref object OwnerData )
        {
            try
            {
                return channel.AS_GetParams( ProviderName, ref OwnerData );
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return channel.AS_GetParams( ProviderName, ref OwnerData );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + e.Message );
            }
        }

        /// <summary>
        /// Row is forwarded as received, without the DBNull or array conversion that other methods
        /// apply.
        /// </summary>
        public object AS_RowRequest( string ProviderName, object Row, int RequestType, ref object OwnerData )
        {
            try
            {
                return channel.AS_RowRequest( ProviderName, Row, RequestType, ref OwnerData );
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return channel.AS_RowRequest( ProviderName, Row, RequestType, ref OwnerData );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + e.Message );
            }
        }

        /// <summary>
        /// Nothing is retried here. A communication failure is reported with its own message, and a
        /// timeout with Message.
        /// </summary>
        public void AS_Execute( string ProviderName, string CommandText, ref object Params, ref object OwnerData )
        {
            try
            {
                channel.AS_Execute( ProviderName, CommandText, ref Params, ref OwnerData );

            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                throw new COMException( e.Message );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + e.Message );
            }

        }

        /// <summary>
        /// g_data_in is stored before the cast and the call, so even a failed login becomes the
        /// input that InicializaServer replays later. A non-array p_data_in raises
        /// InvalidCastException, which the general catch returns as a COMException carrying only
        /// the message.
        /// </summary>
        public int ProgramLogin( object p_data_in, out object p_data_out, out string p_txtError )
        {
            try
            {
                g_data_in = p_data_in;
                object[] pData_In = (object[])p_data_in;
                object[] temp;

                // temp is needed because the contract's out parameter is object[] while the COM
                // signature exposes object.
                int retInt = channel.ProgramLogin( pData_In, out temp, out p_txtError );
                p_data_out = temp;

                return retInt;
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                // Communication and timeout errors are not thrown. The method returns 0, puts the
                // error text in p_txtError and a boxed 0 in p_data_out, so callers have to inspect
                // p_txtError as well as the return value.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException( e.Message );
            }
        }

        /// <summary>
        /// DBNull input becomes {""}, and other values are cast outside the try, so a non-array
        /// raises an InvalidCastException that is not wrapped. Neither communication failures nor
        /// timeouts are retried; both report the type name plus Message.
        /// </summary>
        public int Generic( object pDataIN, out object pDataOUT )
        {
            object[] DataIN;

            if (pDataIN is DBNull)
            {
                DataIN = new object[1];
                DataIN[0] = "";
            }
            else
            {
                DataIN = (object[])pDataIN;
            }

            try
            {
                object[] temp;
                int retInt = channel.Generic( DataIN, out temp );
                pDataOUT = temp;

                return retInt;
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                throw new COMException( e.GetType().FullName + Message );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + e.Message );
            }
        }

        /// <summary>
        /// This method and the four after it never reconnect. Every failure, including a
        /// communication error, becomes a COMException with two spaces between the type name and
        /// the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + "  " + e.Message );
            }
        }

        public void ActualizarSalidas( string pStCodProg )
        {
            try
            {
                channel.ActualizarSalidas( pStCodProg );
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + "  " + e.Message );
            }
        }
        /// <summary>
        /// The cast of pArrPrograma runs inside the try, so a non-array arrives as a COMException,
        /// and pDataOUT receives the service's array.
        /// </summary>
        public void BuscarPathProgramaArreglo( object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT )
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;

                object[] temp;
                channel.BuscarPathProgramaArreglo( arrPrograma, pStParams, pStTipUsua, pStCodUsua, out temp );
                pDataOUT = temp;
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + "  " + e.Message );
            }
        }
        /// <summary>
        /// pDataIN is cast inside the try, so a non-array becomes a COMException, and the service's
        /// integer is returned unchanged.
        /// </summary>
        public int GenerarRMT( object pDataIN )
        {
            try
            {
                object[] DataIn = (object[])pDataIN;

                return channel.GenerarRMT( DataIn );
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + "  " + e.Message );
            }
        }
        public void AsignaEmpresa( object pDataIN )
        {
            try
            {
                object[] DataIn = (object[])pDataIN;

                channel.AsignaEmpresa( DataIn );
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (TimeoutException e)
            {
                throw new COMException( e.GetType().FullName + "  " + Message );
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + "  " + e.Message );
            }
        }

        /// <summary>
        /// This reconnects and retries once on both communication and timeout failures. pDataIN is
        /// cast again in each handler because the variables of the try block are out of scope
        /// there.
        /// </summary>
        public int EjecutarSQL( object pDataIN, out object pDataOUT, out string pStError )
        {
            try
            {
                object[] DataIn = (object[])pDataIN;
                object[] temp;

                int retInt = channel.EjecutarSQL( DataIn, out temp, out pStError );
                pDataOUT = temp;

                return retInt;
            }
            catch (FaultException e)
            {
                throw new COMException( e.Message );
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object[] DataIn = (object[])pDataIN;
                object[] temp;

                int retInt = channel.EjecutarSQL( DataIn, out temp, out pStError );
                pDataOUT = temp;

                return retInt;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object[] DataIn = (object[])pDataIN;
                object[] temp;

                int retInt = channel.EjecutarSQL( DataIn, out temp, out pStError );
                pDataOUT = temp;

                return retInt;
            }
            catch (Exception e)
            {
                throw new COMException( e.GetType().FullName + "  " + e.Message );
            }
        }


        #region IClient

        void OnChannelFaulted( object sender, EventArgs e )
        {
          }

        #endregion

        #endregion
        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted rather than closed, since Close on a faulted WCF channel
        /// throws. The early return skips the Close below.
        /// </summary>
        public void Dispose()
        {
            if (channel != null)
            {
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)channel).Abort();
                    return;
                }

                ((IClientChannel)channel).Close();
            }
        }

        #endregion

        #endregion
    }
}
