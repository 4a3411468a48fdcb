/*
 * Exposes a WCF service to COM clients: each public method forwards its arguments to the
 * same-named operation on the channel in com, reshapes COM variants (DBNull, single values) into
 * the object arrays the contract expects, and turns WCF exceptions into COMException.
 * Set_Appserver must run first, since every call goes through the channel it creates. ProgramLogin
 * then keeps its input payload so that a session can be rebuilt. On a CommunicationException
 * several methods call InicializaServer, which rebuilds the channel from the stored host and port,
 * replays the stored login and retries the operation once. Timeouts are reported with the text in
 * Message, except in AS_GetRecords, which reconnects as well.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KSoSiiatBD.ServiceReference;
using KactusDiscovery;

namespace KSoSiiatBD
{

    /// <summary>
    /// Registered for COM under a fixed ProgId and GUID; AutoDual publishes a class interface
    /// usable by early- and late-bound callers, alongside IKSoSiiat.
    /// </summary>
    [ProgId("KSoSiiatBD.KSoSiiat")]
    [Guid("4171CECE-759E-4AC7-89B6-F4AE0B88F421")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KSoSiiat : IKSoSiiat, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy set by Set_Appserver and replaced on every reconnect; it stays null until
        /// Set_Appserver is called.
        /// </summary>
        private IKSoSiiatWCF com;
        /// <summary>
        /// Appended to the exception type name when a call times out or, in methods that do not
        /// reconnect, when communication fails.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login payload saved by ProgramLogin so InicializaServer can repeat the login; g_data_out
        /// and g_Txterror only receive that replay's outputs.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint remembered by Set_Appserver so the channel can be rebuilt without the caller.
        /// </summary>
        private string g_host;
        private string g_port;

        #region "Constructor"
        public KSoSiiat()
        { 
        }
        /// <summary>
        /// Rebuilds the channel, then logs in again with the last payload given to ProgramLogin.
        /// Only a return of 1 raises; if the replayed login hits a CommunicationException or
        /// TimeoutException, ProgramLogin returns 0 and the caller's retry goes ahead on the new
        /// channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The contract requires a session, so server state belongs to this channel; a new
            // channel starts without the earlier login, and InicializaServer repeats it.
            com = new ServiceWrapper<IKSoSiiatWCF>(host, port).Channel;
        }
        
        private void OnChannelFaulted(object sender, EventArgs e)
        {}
        #endregion

        #region "MétodosAux"
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its clause must stay ahead of
            // the CommunicationException one, or service faults would trigger a reconnect instead
            // of being reported.
            try
            {
                object Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result becomes DBNull.Value so the COM caller receives a null variant
                // rather than an empty one.
                if (Result == null)
                    return DBNull.Value;

                return Result;
            }
            catch (FaultException ex)
            { throw new COMException(ex.Message); }
            catch (CommunicationException e)
            { InicializaServer();
              // Single retry after reconnecting; it runs inside the catch block, so an exception
              // it throws is not handled by the sibling clauses and leaves the method unconverted.
              object Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (Result == null)
                    return DBNull.Value;

                return Result;
            }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null text and DBNull parameters become empty strings; a lone value is then wrapped
            // so the service always receives an array, e.g. DBNull ends up as new object[] { "" }.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] ParamsData;
            if (Params is object[])
                ParamsData = (object[])Params;
            else
            {
                ParamsData = new object[1];
                ParamsData[0] = Params;
            }

            try
            {
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsData, ref OwnerData);
                // The caller's Params is reset to an empty string after each successful call,
                // whatever the service put into ParamsData.
                Params = "";
                return Result;
            }
            catch (FaultException eFE)
            {
                throw new COMException(eFE.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsData, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (TimeoutException)
            {
                // Unlike the other methods, a timeout here also reconnects and retries once.
                InicializaServer();
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsData, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (Exception eE)
            {
                throw new COMException(eE.GetType().FullName + eE.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] DataRequest;

            // Anything other than DBNull must already be an object[]; the cast sits outside the
            // try, so an InvalidCastException reaches the caller unconverted.
            if (!(Data is DBNull))
                DataRequest = (object[])Data;
            else
            {
                DataRequest = new object[1];
                DataRequest[0] = "";
            }

            try
            { return com.AS_DataRequest(ProviderName, DataRequest); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer(); 
                return com.AS_DataRequest(ProviderName, DataRequest); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Same pattern with no input shaping: faults and timeouts become COMException,
        /// communication failures reconnect and retry once.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            { return com.AS_GetProviderNames(); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer();
                return com.AS_GetProviderNames(); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (FaultException e) 
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }
        /// <summary>
        /// Communication failures are not retried here; they are reported with the exception's own
        /// message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }


        #endregion
        #region "Métodos"
        /// <summary>
        /// The payload is stored before the call, so even a login that fails becomes the one
        /// InicializaServer replays.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
          try
          {
            g_data_in = p_data_in;
            object[] pDataOUT;
            // The cast is inside the try: a payload that is not an object[] raises
            // InvalidCastException, which the last clause turns into a COMException.
            int iRet = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
            p_data_out = pDataOUT;

            return iRet;
          }
          catch (FaultException eFE)
          {throw new COMException(eFE.Message);}
          catch (CommunicationException e)
          {
              // Channel failures are returned instead of thrown: result 0, p_data_out a boxed 0
              // and the exception text in p_txtError.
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
          catch (Exception eE)
          { throw new COMException(eE.Message); }
        }

        public Int32 Generic(object pDataIN, out Object pDataOUT)
        {
            object[] arrPrograma;

            // DBNull becomes a one-element array holding an empty string; any other value must be
            // an object[], cast outside the try.
            if (pDataIN is DBNull)
            { arrPrograma = new object[1];
              arrPrograma[0] = ""; }
            else
                arrPrograma = (object[])pDataIN;

            // No reconnect here: communication failures and timeouts both surface as the exception
            // type name followed by the inactivity text.
            try
            {
              object[] arrDataOUT;
              Int32 iRet = com.Generic(arrPrograma, out arrDataOUT);
              pDataOUT = arrDataOUT;
              return iRet;
            }
            catch (FaultException eFE)
            { throw new COMException(eFE.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + Message); }
            catch (Exception eE)
            { throw new COMException(eE.GetType().FullName + eE.Message); }
        }

        /// <summary>
        /// Like the methods after it up to EjecutarSQL, this one reports failures without
        /// reconnecting and separates type name and text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
          try
          {
            return com.BuscarFechaServidor();
          }
          catch (FaultException eFE)
          { throw new COMException(eFE.Message); }
          catch (CommunicationException e)
          { throw new COMException(e.GetType().FullName + "  " + Message); }
          catch (TimeoutException e)
          { throw new COMException(e.GetType().FullName + "  " + Message); }
          catch (Exception eE)
          { throw new COMException(eE.GetType().FullName + "  " + eE.Message); }
        }
        
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException eFE)
            { throw new COMException(eFE.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch(TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception eE)
            { throw new COMException(eE.GetType().FullName + "  " + eE.Message); }
        }

        /// <summary>
        /// The input must be an object[]; the cast is inside the try, so any other type comes back
        /// as a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pdataOUT;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pdataOUT);
                pDataOUT = pdataOUT;
            }
            catch (FaultException eFE)
            { throw new COMException(eFE.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception eE)
            { throw new COMException(eE.GetType().FullName + "  " + eE.Message); }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
              return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException eFE)
            { throw new COMException(eFE.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception eE)
            { throw new COMException(eE.GetType().FullName + "  " + eE.Message); }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException eFE)
            { throw new COMException(eFE.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception eE)
            { throw new COMException(eE.GetType().FullName + "  " + eE.Message); }
        }

        /// <summary>
        /// The only method in this region that reconnects and retries on a communication failure;
        /// the retry repeats the cast and call and, being inside the catch block, is not itself
        /// guarded.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
              object[] pdataOUT;
              int iRet = com.EjecutarSQL((object[])pDataIN, out pdataOUT, out pStError);
              pDataOUT = pdataOUT;
              return iRet;
            }
            catch (FaultException eFE)
            { throw new COMException(eFE.Message); }
            catch (CommunicationException e)
            { InicializaServer();
                object[] pdataOUT;
                int iRet = com.EjecutarSQL((object[])pDataIN, out pdataOUT, out pStError);
                pDataOUT = pdataOUT;
                return iRet; }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception eE)
            { throw new COMException(eE.GetType().FullName + "  " + eE.Message); }
        }
        #endregion

        /// <summary>
        /// Closing a faulted WCF channel throws, so a faulted proxy is aborted and any other state
        /// is closed normally.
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
}
