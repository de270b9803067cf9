/*
 * Exposes a sessionful WCF service to COM clients. KNmMgsri implements the provider-style
 * Midas.IAppServer calls and the IAppGateway calls by forwarding each one over the single channel
 * held in com. Callers must run Set_Appserver and then ProgramLogin first, and both keep their
 * inputs so InicializaServer can open a new channel and log in again after a
 * CommunicationException. Most calls reconnect and retry once on that error, while the rest only
 * report it. Errors caught in the try blocks reach COM as COMException, with text that depends on
 * the exception type, and Dispose closes or aborts the last channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;


namespace KNmMgsriBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("61CFD87A-168E-4B94-8300-9A3E78C1667B"),
    ProgId("KNmMgsriBD.KNmMgsri")]
    public class KNmMgsri : IAppGateway, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. Every call goes through this channel, and a reconnect
        /// swaps it for a new one.
        /// </summary>
        private ServiceReference.IKNmMgsriWCF com;
        /// <summary>
        /// Appended to the exception's type name when a timeout or dropped connection is reported,
        /// in place of the exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Input of the last ProgramLogin, replayed by InicializaServer. It stays null if
        /// ProgramLogin was never called.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login. Nothing in this class reads it afterwards.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver, reused when InicializaServer opens a new
        /// channel.
        /// </summary>
        String g_host;
        String g_port;

        /// <summary>
        /// Rebuilds the session after a connection error by opening a new channel and replaying the
        /// last login input. A result of 1 means failure (ProgramLogin returns 1 for connection
        /// problems), so it becomes a COMException carrying the login error text. That exception
        /// escapes the calling catch block, so the original call is not retried.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The values are kept so a reconnect can create a new channel. Each call replaces the
        /// channel and aborts the previous one, which may be dead after a dropped session.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            ServiceReference.IKNmMgsriWCF previous = com;
            com = new ServiceWrapper<ServiceReference.IKNmMgsriWCF>(host, port).Channel;
            // If building the new channel throws, com still holds the previous channel, because
            // the swap happens only after construction succeeds.
            if (previous != null)
                ((IClientChannel)previous).Abort();
        }

        /// <summary>
        /// After a communication error, reconnects and retries once. An exception from the retry
        /// leaves the catch block unwrapped. A timeout is not retried, because the server may
        /// already have applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object l_resultado;
            try
            {
                l_resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes to the
                // caller as a Null variant.
                if (l_resultado == null)
                    return DBNull.Value;
                return l_resultado;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // Otherwise an error reported by the server would trigger a reconnect instead of
                // reaching the caller.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                l_resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_resultado == null)
                    return DBNull.Value;
                return l_resultado;
            }
            catch (TimeoutException e)
            {
                // The text is the full type name followed directly by Message, with no separator.
                // The exception's own message is dropped.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // This also catches a NullReferenceException when the call is made before
                // Set_Appserver has created a channel, reporting it as that type name plus its
                // message.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service contract takes a string, so a missing command text is sent as empty.
            if (CommandText == null) { CommandText = ""; }
            // A DBNull parameter becomes an empty string, which the else branch then wraps into a
            // one-element array [""].
            if (Params is DBNull) { Params = ""; }
            object[] l_params;
            // An object[] is passed through as is, and any other single value is wrapped into a
            // one-element array. This conversion never throws.
            if (Params is object[] && !(Params is DBNull))
                l_params = (object[])Params;
            else
            {
                l_params = new object[1];
                l_params[0] = Params;
            }
            try
            {
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params, ref OwnerData);
                // Params is reset to an empty string after the call, so the caller never receives
                // the array the service returned through l_params.
                Params = "";
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the read once. An exception from this retry is not
                // wrapped.
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                // A timeout on this read also reconnects and repeats the call, unlike the other
                // provider calls, which only report timeouts.
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] l_params;
            // Any non-DBNull Data must already be an object[]. Otherwise the cast throws
            // InvalidCastException here, outside the try, and it reaches the caller unconverted.
            if (!(Data is DBNull))
                l_params = (object[])Data;
            else
            {
                l_params = new object[1];
                // DBNull is sent as a one-element array [""].
                l_params[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, l_params);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The same l_params array is sent again on the new channel.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, l_params);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Retried once after reconnecting. No arguments need rebuilding.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry passes the caller's OwnerData by ref again on the new channel.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Retried once after reconnecting. A failure in the retry leaves this method as
                // thrown, not as a COMException.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A dropped connection is not retried here and is reported with its own message.
                // The next call that hits a CommunicationException on this channel triggers the
                // reconnect.
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so InicializaServer replays exactly what the caller
                // passed, even if this attempt fails.
                g_data_in = p_data_in;
                // Inside the try, a non-array input raises InvalidCastException, which the last
                // catch reports as a COMException with only the message.
                object[] l_params = (object[])p_data_in;
                object[] l_params_out;
                int resultado = com.ProgramLogin(l_params, out l_params_out, out p_txtError);
                p_data_out = l_params_out;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Connection problems return 1 with the error text instead of throwing, and
                // p_data_out becomes a boxed 0. InicializaServer relies on this return code to
                // detect a failed relogin.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] l_params;
            if (pDataIN is DBNull)
            {
                // DBNull is sent as a one-element array [""].
                l_params = new object[1];
                l_params[0] = "";
            }
            else
                l_params = (object[])pDataIN;
            try
            {
                object[] l_params_out;
                int resultado = com.Generic(l_params, out l_params_out);
                pDataOUT = l_params_out;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Not retried: a dropped connection is reported as the type name followed by the
                // inactivity text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #region IAppGateway Members

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Here and in the remaining gateway calls, two spaces separate the type name from
                // the text.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // A non-array argument throws InvalidCastException inside the try and is reported
                // through the last catch.
                object[] l_params = (object[])pArrPrograma;
                object[] l_params_out;
                com.BuscarPathProgramaArreglo(l_params, pStParams, pStTipUsua, pStCodUsua, out l_params_out);
                pDataOUT = l_params_out;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input must be an object[]. A failed cast is reported as a COMException with
                // the type name and message.
                object[] l_params = (object[])pDataIN;
                return com.GenerarRMT(l_params);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] l_params = (object[])pDataIN;
                com.AsignaEmpresa(l_params);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] l_params = (object[])pDataIN;
                object[] l_params_out;
                int resultado = com.EjecutarSQL(l_params, out l_params_out, out pStError);
                pDataOUT = l_params_out;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because the l_params from the try block is out of scope
                // here. An exception from this retry is not wrapped.
                object[] l_params = (object[])pDataIN;
                object[] l_params_out;
                int resultado = com.EjecutarSQL(l_params, out l_params_out, out pStError);
                pDataOUT = l_params_out;
                return resultado;
            }
            catch (TimeoutException e)
            {
                // Not retried: the server may already have executed the statement.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                // Also covers a failed cast of pDataIN, reported with its type name.
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion IAppGateway Members
        #region IDisposable Members
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel cannot be closed gracefully and Close would throw, so it
                // is aborted. A channel in any other state is closed normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion IDisposable Members
    }
}
