/*
 * Exposes a COM-visible class that passes each call on to a WCF service channel and turns WCF
 * failures into COMException for the COM caller. Set_Appserver records host and port and builds
 * the channel. ProgramLogin records its login input. InicializaServer replays both records to
 * build a new channel and log in again. The AS_ methods other than AS_Execute, and EjecutarSQL,
 * catch a lost connection, call InicializaServer and repeat the call once, so the recorded
 * endpoint and login data decide where and as whom the retry runs. COM DBNull and non-array values
 * are wrapped into object arrays before sending, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;

using ValreviaDiscovery;
using KNmPnfedBD.ServiceReference;

namespace KNmPnfedBD
{
    /// <summary>
    /// Implements the COM interface and Midas.IAppServer by forwarding to the channel. AutoDual
    /// also generates a dual class interface from the public members, so COM clients can bind early
    /// or late.
    /// </summary>
    [Guid("752AF887-DF22-4C81-982C-A30B593DBEE8")]
    [ProgId("KNmPnfedBD.KNmPnfed")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmPnfed : IKNmPnfed,Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Set_Appserver replaces this on each call, including the call made during a reconnect.
        /// Every method reads the field at the time of the call and keeps no copy of it.
        /// </summary>
        private IAppServerWcfService channel;
        /// <summary>
        /// The user-facing text placed after the exception type name when a timeout or lost
        /// connection is reported. It tells the user that the inactivity time was exceeded and that
        /// they must log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region Constructors
        /// <summary>
        /// Login input from the latest ProgramLogin call, which InicializaServer sends again. The
        /// next two fields only receive the outputs of that replay, and only the error text is ever
        /// read.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_txtError;
        /// <summary>
        /// The endpoint from the latest Set_Appserver call, reused by InicializaServer.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Crea una nueva instancia de <see cref="KNmPnfed"/> clase.
        /// </summary>
        public KNmPnfed()
        {
        }
        /// <summary>
        /// Builds a new channel from the saved host and port, then repeats the saved login on it.
        /// The contract requires sessions, so the new channel runs in a new session, and the login
        /// is repeated inside that session.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_host,this.g_port);
            // ProgramLogin returns 1 for a refused login, and also for a connection failure or
            // timeout during the replay. Any of these stops the reconnect with a COMException
            // carrying the error text, so the caller's retry is never made.
            if (ProgramLogin(g_data_in, out g_data_out, out g_txtError) == 1) { throw new COMException(g_txtError); }
            return;
        }

        /// <summary>
        /// Must be called before any other member, since every call goes through the channel. The arguments
        /// are stored so a reconnect uses the same endpoint.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The channel being replaced is released first, so a reconnect does not leave it open.
            if (channel != null) { ((IClientChannel)channel).Abort(); }
            channel = new ServiceWrapper<IAppServerWcfService>(host, port).Channel;
        }

        #endregion Constructors
        #region AS
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // The order of the catch clauses matters. FaultException derives from
            // CommunicationException, so it must come first. Server faults keep their own message
            // and are never retried. Only transport failures reach the reconnect branch.
            try
            {
                object obj = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so a COM caller receives a Null
                // variant instead of an Empty one.
                return obj == null ? System.DBNull.Value : obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The repeated call is made only once. If InicializaServer or the second call
                // throws, that exception leaves this method as it is, because the sibling catch
                // clauses do not handle exceptions raised inside a catch block.
                InicializaServer();
                object obj = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return obj == null ? System.DBNull.Value : obj;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so a timeout is not retried.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Other failures are reported as the type name followed directly by the message,
                // with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Converts the COM arguments into the shapes the contract needs, then fetches the records.
        /// Unlike AS_ApplyUpdates, this method also reconnects and calls once more after a timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
                if (CommandText == null)
                {
                    CommandText = "";
                }
                // DBNull becomes an empty string, which the next step wraps, so the server
                // receives {""}.
                if (Params is System.DBNull)
                {
                    Params = "";

                }
                // Params2 is the array that is sent. An object[] is sent as it is. Any other value
                // is wrapped into a one-element array, so 5 is sent as {5}.
                object[] Params2;
                if (Params is System.Object[] && (!(Params is System.DBNull)))
                {
                    Params2 = (System.Object[])Params;
                }
                else
                {
                    Params2 = new object[1];
                    Params2[0] = Params;

                }
            try
            {
                
                object obj = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                // The server can update Params2 by ref, but the caller's Params is reset to an
                // empty string and does not receive that update. The same holds in both retry
                // branches.
                Params = "";
                return obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object obj = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException)
            {
                // After a timeout, a reconnect with a new login runs before the second attempt.
                // That attempt can time out again, and its exception is not converted.
                InicializaServer();
                object obj = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object array. DBNull is sent as {""}. The cast runs before the
        /// try block, so any other value fails with InvalidCastException instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Data2;
            if ((!(Data is System.DBNull)))
            {
                Data2 = (System.Object[])Data;
            }
            else
            {
                Data2 = new object[1];
                Data2[0] = "";
            }
            try
            {
                return channel.AS_DataRequest(ProviderName, Data2);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_DataRequest(ProviderName, Data2);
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
        /// Returns the server's provider names. It reconnects and retries once on a lost
        /// connection, and reports a timeout with the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetProviderNames();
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
        /// Forwards the parameter request. OwnerData travels both ways by ref, including on the
        /// retried call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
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
        /// Same forwarding and single reconnect retry as AS_GetParams, with Row passed through
        /// unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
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
        /// This method never reconnects. Server faults and lost connections both reach the COM
        /// caller as their plain message, and changes to Params and OwnerData come back by ref only
        /// when the call succeeds.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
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
        #endregion AS

        #region Metodos Publicos
        /// <summary>
        /// The input is stored before the call, so a later reconnect replays exactly this login.
        /// The COM variant must hold an object array, or the cast fails and surfaces as a
        /// COMException from the last catch clause.
        /// </summary>
        public int ProgramLogin(System.Object p_data_in, out System.Object p_data_out, out System.String p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] data_out;
                int rta = channel.ProgramLogin((System.Object[])p_data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return rta;
            }
            catch (FaultException ex)
            {
                // A server fault is thrown, while a transport failure is reported through the
                // return code.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection failures during login return 1, like a refused login, with the
                // exception text in p_txtError instead of throwing.
                p_data_out =0;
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
        /// Never reconnects. Lost connections and timeouts are both reported as the type name plus
        /// the inactivity text. DBNull input is sent as {""}, and any other input must be an object
        /// array.
        /// </summary>
        public int Generic(System.Object pDataIN, out System.Object pDataOUT)
        {
            object[] pDataIN_2;
            if ((pDataIN is System.DBNull))
            {
                pDataIN_2 = new object[1];
                pDataIN_2[0] = "";
            }
            else
            {
                pDataIN_2 = (System.Object[])pDataIN;
            }
            try
            {
                object[] pDataOUT_2;
                int rta = channel.Generic(pDataIN_2, out pDataOUT_2);
                pDataOUT = pDataOUT_2;
                return rta;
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
        /// This method and the four that follow never reconnect. Their failures are reported as the
        /// type name, two spaces, then either the inactivity text or the exception message. Only a
        /// server fault keeps its bare message.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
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
        
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                channel.ActualizarSalidas(pStCodProg);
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
            /// Sends the program array and the three strings to the service unchanged, and hands
            /// the returned array back through pDataOUT. The first argument must hold an object
            /// array.
            /// </summary>
            public void BuscarPathProgramaArreglo(System.Object pArrPrograma,System.String pStParams,
                                System.String pStTipUsua, System.String pStCodUsua, out System.Object pDataOUT)
            {
            try
            {
                object[] pDataOUT_2;
                channel.BuscarPathProgramaArreglo((System.Object[])pArrPrograma, pStParams,
                                pStTipUsua, pStCodUsua, out pDataOUT_2);
                pDataOUT = pDataOUT_2;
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
        /// Returns the service's integer result unchanged. pDataIN must hold an object array.
        /// </summary>
        public int GenerarRMT(System.Object pDataIN)
        {
            try
            {
                return channel.GenerarRMT((System.Object[])pDataIN);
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
        /// Sends the object array to the service. No value is returned and no output is set.
        /// </summary>
        public void AsignaEmpresa(System.Object pDataIN)
        {
            try
            {
                channel.AsignaEmpresa((System.Object[])pDataIN);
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
            /// On a lost connection, the same input is sent again after a reconnect and a new
            /// login. pStError and pDataOUT come from the second call.
            /// </summary>
            public int EjecutarSQL(System.Object pDataIN, out System.Object pDataOUT, out System.String pStError)
            {
            try
            {
                object[] pDataOUT_2;
                int rta= channel.EjecutarSQL((System.Object[])pDataIN, out pDataOUT_2, out pStError);
                pDataOUT = pDataOUT_2;
                return rta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] pDataOUT_2;
                int rta= channel.EjecutarSQL((System.Object[])pDataIN, out pDataOUT_2, out pStError);
                pDataOUT = pDataOUT_2;
                return rta;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the SQL, so a timeout is not retried.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion Metodos Publicos

        #region Metodos Eventos

        /// <summary>
        /// OnChanneld Faulted.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">EventArgs.</param>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion Metodos Eventos

        #region Dispose

        /// <summary>
        /// Dispose WCF.
        /// </summary>
        public void Dispose()
        {
            // If Set_Appserver has never run, there is no channel and disposing does nothing.
            if (this.channel != null)
            {
                IClientChannel clientChannel = this.channel as IClientChannel;
                // A faulted channel cannot be closed gracefully, because Close would throw. Abort
                // is the only way to release it.
                if (clientChannel.State == CommunicationState.Faulted)
                {
              
                    clientChannel.Abort();
                }
                else
                {
               
                    // Close ends the session with the server. If the server cannot be reached,
                    // Close can itself throw, and that exception leaves Dispose.
                    clientChannel.Close();
                }
            }
        }

        #endregion Dispose
    }
}
