/*
 * Exposes a COM object that forwards each call to a WCF service channel and mostly turns WCF
 * failures into COMException for COM callers. Set_Appserver builds the channel from two saved
 * values. ProgramLogin forwards the login and keeps its input, so InicializaServer can rebuild the
 * channel and replay that login. Some operations catch CommunicationException, and a few also
 * TimeoutException; they reconnect through InicializaServer and repeat the call once, while the
 * rest rethrow at once. Callers must run Set_Appserver first, and ProgramLogin before any call
 * that may retry, because a retry reuses the stored channel values and login data.
 */
using System;
using System.Runtime.InteropServices;
using KNmApconBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;

namespace KNmApconBD
{
    /// <summary>
    /// AutoDual exposes the public members of the class as a dual interface for both early and late
    /// binding, and the ProgId lets COM clients create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmApconBD.KNmApcon")]
    [ComVisible(true)]
    [Guid("DB90CD3C-6590-4FD5-A5C6-9BF57210CDF7")]
    public class KNmApcon : IKNmApcon, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after the exception's type name in the COMException raised for timeouts and, in
        /// some methods, for communication failures. Some methods join the two with two spaces and
        /// others with none, e.g. "System.TimeoutException" directly followed by this text.
        /// </summary>
        string Message="El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The WCF channel every forwarding method calls. It stays null until Set_Appserver runs
        /// and is replaced each time Set_Appserver runs, including from InicializaServer.
        /// </summary>
        IAppServerWcf com;

         object g_data_in; // Almacena el valor del logueo realizado con anterioridad
         /// <summary>
         /// g_data_out and g_Txterror only receive the outputs of the login replayed by
         /// InicializaServer; the error text becomes the COMException message when that login
         /// returns 1.
         /// </summary>
         object g_data_out;
         string g_Txterror;
         /// <summary>
         /// Channel settings kept from the last Set_Appserver call, so the channel can be rebuilt
         /// with the same values after a failure.
         /// </summary>
         string g_valueA;
         string g_valueB;

        #region "COM"
        /// <summary>
        /// Inicializar el objeto cuando la operación no haya completado satisfactoriamente
        /// </summary>
        void InicializaServer()
        {
            // Rebuilds the channel with the saved values, which aborts the old one, then replays
            // the stored login input. Only a return of 1 counts as failure. If the replayed login
            // hits a communication or timeout error, ProgramLogin returns 0 and nothing is thrown
            // here, so the caller goes on to its retry.
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        #endregion

        /// <summary>
        /// Forwards to the service and, on a communication or timeout error, reconnects through
        /// InicializaServer and retries once. A null result becomes DBNull.Value, so COM callers
        /// receive a Null variant rather than Empty.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
                object ao_result;
                try
                {
                    ao_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    return  ao_result == null ? DBNull.Value : ao_result;
                }
                catch (FaultException fe)
                {
                    // FaultException derives from CommunicationException, so it has to be caught
                    // first; service faults are passed on as their message with no retry.
                    throw new COMException(fe.Message);
                }
                catch(CommunicationException)
                {
                    // The retry runs outside any try block, so if it fails its exception reaches
                    // the caller as is, not wrapped in COMException.
                    InicializaServer();
                    ao_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    return ao_result == null ? DBNull.Value : ao_result;
                }
                catch (TimeoutException)
                {
                    InicializaServer();
                    ao_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    return ao_result == null ? DBNull.Value : ao_result;
                }
                catch (Exception ex)
                {
                    // Any other error becomes a COMException whose message is the exception type
                    // name directly followed by its message.
                    throw new COMException(ex.GetType().FullName + ex.Message);
                }


        }
        #region Objetos que requieren logueo
        /// <summary>
        /// Normalizes the arguments into the shapes the service contract needs, then forwards with
        /// the same reconnect-and-retry rule as AS_ApplyUpdates.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // DBNull Params become "" and then go through the wrapping below, so the service
            // receives {""}.
            if (Params is DBNull) Params = "";
            object[] par;
            // The service takes an object array: an array is sent as is and any other value is
            // wrapped, e.g. Params = 5 becomes {5}.
            if (Params is object[])
                par = (object[])Params;
            else
            {
                par = new object[1];
                par[0] = Params;
            }

            object result;
            try
            {
            result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref par, ref OwnerData);
            // Params is reset to "" on return; whatever the service writes back into par is not
            // copied to the caller.
            Params = "";
            return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch(CommunicationException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref par, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref par, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }



        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arData;
            // DBNull becomes {""}. Any other value is cast to object[] before the try, so a
            // non-array throws InvalidCastException straight to the caller instead of a
            // COMException.
            if (!(Data is DBNull))
                arData = (object[])Data;
            else
            {
                arData = new object[1];
                arData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch(CommunicationException)
            {
                // Only communication errors are retried here; a timeout is reported with Message
                // and no reconnect.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arData);
             }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
             }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

            }
        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one reconnect and retry on a communication
        /// error, and timeouts reported with Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch(CommunicationException)
            {
                 InicializaServer();
                 return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
           
            }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch(CommunicationException)
            {
              InicializaServer();
              return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            }
        /// <summary>
        /// OwnerData is passed by reference, so the value the service returns replaces the
        /// caller's; on a retry the second call receives whatever the first call left in it.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch(CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            }
        /// <summary>
        /// Never retries: communication errors are passed on with their own message and timeouts
        /// with Message, so the caller has to reconnect itself through Set_Appserver and
        /// ProgramLogin.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch(CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }








        }
        #endregion
        /// <summary>
        /// Forwards the login and returns the service's code. On a communication or timeout error
        /// it does not throw; it returns 0, with the exception message in p_txtError and p_data_out
        /// set to 0.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so even a login that fails replaces the
                // data InicializaServer will replay.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, which the last catch turns
                // into a COMException carrying only the message.
                object[] arData = (object[])p_data_in;
                object[] arData_out;
                int r = com.ProgramLogin(arData, out arData_out, out p_txtError);
                p_data_out = arData_out;

                return r;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch(TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
            

            }
        /// <summary>
        /// DBNull input is sent as {""}; any other input is cast to object[] outside the try, as in
        /// AS_DataRequest. There is no retry: communication and timeout errors both raise a
        /// COMException with the type name and Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arData;
            if (!(pDataIN is DBNull))
                arData = (object[])pDataIN;
            else
            {
                arData = new object[1];
                arData[0] = "";
            }

            try
            {
                object[] arData_out;
                int r = com.Generic(arData, out arData_out);
                pDataOUT = arData_out;
                return r;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }
        /// <summary>
        /// Returns the server's date. Errors are never retried, and their messages join the type
        /// name and text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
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
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch(CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }







        }
        /// <summary>
        /// Only pArrPrograma is converted to object[]; the array the service returns is handed back
        /// unchanged as pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] arData = (object[])pArrPrograma;
                object[] arData_out;
                com.BuscarPathProgramaArreglo(arData, pStParams, pStTipUsua, pStCodUsua, out arData_out);
                pDataOUT = arData_out;

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }





        }
        /// <summary>
        /// The input is cast inside the try, so a non-array comes back as a COMException whose
        /// message names InvalidCastException.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] arData = (object[])pDataIN;
                return com.GenerarRMT(arData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

            }
        /// <summary>
        /// The input is cast and forwarded as in GenerarRMT, with the same error mapping and no
        /// retry.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] arData = (object[])pDataIN;
                com.AsignaEmpresa(arData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            }
        /// <summary>
        /// The locals are declared outside the try so the catch blocks can repeat the cast and the
        /// call after InicializaServer on communication or timeout errors. As in AS_ApplyUpdates,
        /// the repeated call is not wrapped.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
                
                object[] arData;
                int r;
                object[] arData_out;
             try
             {
                arData = (object[])pDataIN;
                r = com.EjecutarSQL(arData, out arData_out, out pStError);
                pDataOUT = arData_out;
                return r;
             }
             catch (FaultException fe)
             {
                throw new COMException(fe.Message);
             }
             catch (CommunicationException)
             {
                InicializaServer();
                arData = (object[])pDataIN;
                r = com.EjecutarSQL(arData, out arData_out, out pStError);
                pDataOUT = arData_out;
                return r;
             }
             catch (TimeoutException)
             {
                InicializaServer();
                arData = (object[])pDataIN;
                r = com.EjecutarSQL(arData, out arData_out, out pStError);
                pDataOUT = arData_out;
                return r;
             }
             catch (Exception ex)
             {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
             }
            }
        /// <summary>
        /// Has no retry and the same error mapping as GenerarRMT; the service's return code and
        /// error text pass straight through.
        /// </summary>
        public int EjecutaProcedure(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                 object[] arData = (object[])pDataIn;
                 object[] arData_out;
                int r = com.EjecutaProcedure(arData, out arData_out, out  pStError);
                pDataOut = arData_out;

                return r;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }






        }
       #region WCF

        /// <summary>
        /// Must run before any other member, since every call goes through com; InicializaServer
        /// also calls it to rebuild the channel.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call aborts the previous channel, which may be broken, and replaces it. The
            // values are saved so that InicializaServer can rebuild the same channel later.
            if (com != null) ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IAppServerWcf>(valueA, valueB).Channel;

        }
        #endregion
        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel has to be aborted, because Close on it throws; otherwise Close
        /// ends the session normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
            
                        ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
                
            }
            
        }
    }

    /// <summary>
    /// COM interface with the login, channel setup and custom service operations; the AS_ provider
    /// methods are not declared in it.
    /// </summary>
    [ComVisible(true)]
    [Guid("5FBB39E0-8745-4DEA-86C3-458625DC688C")]
    public interface IKNmApcon
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
        int EjecutaProcedure(Object pDataIn, out Object pDataOut, out String pStError);

    }
}
