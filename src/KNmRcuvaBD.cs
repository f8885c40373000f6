/*
 * Exposes a remote service to COM clients: KNmRcuva forwards the IAppServer provider calls and the
 * IAppServerFacade operations to the IKNmRcuvaWCF channel held in com. Along the way it turns COM
 * variants into the object arrays the service expects. Set_Appserver must run first to build that
 * channel, and ProgramLogin must run before any reconnect, because its input is kept and replayed
 * by InicializaServer. When a connection is lost or a call times out, some methods rebuild the
 * channel, log in again with the kept data and retry once. The other methods, and every service
 * fault, reach the COM caller as a COMException.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Midas;
using KNmRcuvaBD.ServiceReference;
namespace KNmRcuvaBD
{
    /// <summary>
    /// COM-visible contract for the non-provider operations; the fixed Guid keeps its interface
    /// identity stable for COM clients that bind to it.
    /// </summary>
    [Guid("74960F81-AC07-45AA-83FD-934B5EAA397E")]
    [ComVisible(true)]
	public interface IAppServerFacade
	{
        void Set_Appserver(String host, String port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        object DiasTrabajados(object pDataIn, out object pDataOut);
        
    }

    /// <summary>
    /// AutoDual exposes the public methods, including the IAppServer ones, through a dual class
    /// interface, so both late-bound and early-bound COM callers can reach them.
    /// </summary>
    [Guid("A8BED4E0-3BBC-4F01-8118-9AD4BD1F8370"), ProgId("KNmRcuvaBD.KNmRcuva")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmRcuva :  IAppServerFacade, IAppServer, System.IDisposable
    {        
        /// <summary>
        /// Channel to the service; it is null until Set_Appserver runs and is replaced on each
        /// reconnect in InicializaServer, so retries use the new channel. Calls made before
        /// Set_Appserver fail with NullReferenceException, which the general catch clauses wrap as
        /// COMException.
        /// </summary>
        IKNmRcuvaWCF com;
        /// <summary>
        /// Inactivity text appended after the exception type name when a call times out or loses
        /// its connection and is not retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        //Declaraciones Globales
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        string g_host;
        string g_port;

		public KNmRcuva()
		{ }

        #region InicializarServer
        /// <summary>
        /// Rebuilds the channel and logs in again with the kept data. A result of 1 from
        /// ProgramLogin raises the returned error text. A communication or timeout failure inside
        /// ProgramLogin returns 0 instead, so nothing is raised here and the caller's retry goes
        /// ahead on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #endregion

        public void Set_Appserver(String host, String port)
        {
            g_host = host;
            g_port = port;
            // Only the wrapper's Channel is kept; every later call goes through it.
            com = new KactusDiscovery.ServiceWrapper<IKNmRcuvaWCF>(host, port).Channel;
        }

        #region IAppServer Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, [In, Out] ref object OwnerData)
        {
		
			// FaultException derives from CommunicationException, so its clause has to stay ahead
			// of the CommunicationException one. Service faults pass on with their message, while
			// lost connections and timeouts trigger one reconnect and retry.
			try 
			{
                object lo_res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant.
                if (lo_res == null)   return DBNull.Value;
                return lo_res;
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException )
            {
                // The retry runs inside the catch clause, so an exception from this second call is
                // not caught by the later clauses and reaches the caller unwrapped.
                InicializaServer();
                    
                object lo_res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lo_res == null) return DBNull.Value;
                return lo_res;
            }
            catch (TimeoutException )
            {
                InicializaServer();
                   
                object lo_res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lo_res == null) return DBNull.Value;
                return lo_res;
            }
			catch (Exception e)
			{
				// Any other exception is wrapped with its type name prefixed directly to the
				// message, with no separator.
				throw new COMException(e.GetType().FullName + e.Message);
			}
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, [In, Out] ref object Params, [In, Out] ref object OwnerData)
        {
            // COM callers may pass null text or a DBNull variant; both are replaced by empty
            // strings before the call.
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";
            
            // The service takes an object array, so an incoming array is passed as is and any
            // other value is wrapped. Example: a DBNull Params becomes "", then temParams is { ""
            // }; Params { 5, "A" } goes through unchanged.
            object[] temParams;
            if (Params is object[] && !(Params is System.DBNull)) temParams = (object[])Params;
            else
            {
                temParams = new object[] { Params };
            }   
            
			try 
			{ 
				object obj_ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref temParams, ref OwnerData);
				// Params is reset to an empty string after the call, so values the service writes
				// back into temParams are not returned to the caller.
				Params = "";
				return obj_ret;
			}
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException)
            {
                InicializaServer();
                   
                object obj_ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref temParams, ref OwnerData); Params = "";
                return obj_ret;
            }
            catch (TimeoutException )
            {
                InicializaServer();
                    
                object obj_ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref temParams, ref OwnerData); Params = "";
                return obj_ret;
            }
			catch (Exception e)
			{
				throw new COMException(e.GetType().FullName + e.Message);
			}
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] temData;          
            // Data must be DBNull or an object array. Any other type fails this cast with
            // InvalidCastException before the try, so that error is not wrapped as COMException.
            // DBNull becomes the one-element array { "" }.
            if (!(Data is System.DBNull)) temData = (object[])Data;
            else
            {
                temData = new Object[] { "" };
            } 

            try { return com.AS_DataRequest(ProviderName, temData); }
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException )
            {
                // Only a lost connection is retried here; a timeout is reported with the
                // inactivity message.
                InicializaServer();
                    
                return com.AS_DataRequest(ProviderName, temData);            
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
			// Same pattern as AS_DataRequest, also used by AS_GetParams and AS_RowRequest:
			// reconnect and retry once on a lost connection, and report the inactivity message on
			// timeout.
			try { return com.AS_GetProviderNames(); }
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException )
            {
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

        public object AS_GetParams(string ProviderName, [In, Out] ref object OwnerData)
        {
			try { return com.AS_GetParams(ProviderName, ref OwnerData); }
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException )
            {
                InicializaServer();
                                   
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

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, [In, Out] ref object OwnerData)
        {
			try { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException )
            {
                InicializaServer();
                                   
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

        public void AS_Execute(string ProviderName, string CommandText, [In, Out] ref object Params, [In, Out] ref object OwnerData)
        {
			// No reconnect happens here: a lost connection is reported with its own message and a
			// timeout with the inactivity message.
			try { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
			catch (FaultException e)
			{
				throw new COMException(e.Message);
			}
            catch (CommunicationException e)
            {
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

        #endregion


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
			try 
			{
				// The input is kept before the cast, so even a failed login replaces the data that
				// InicializaServer replays.
				g_data_in = p_data_in;
				// p_data_in must be an object array; any other type throws InvalidCastException,
				// which the last clause wraps as COMException.
				Object[] arrDatIn = (Object[])p_data_in;

                object[] pDataOUT;
                int iRes = com.ProgramLogin(arrDatIn, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return iRes;
			}
			catch (FaultException e)
			{				
				throw new COMException(e.Message);
			}
			catch (CommunicationException e)
			{
                // Connection loss and timeout do not raise: the method returns 0 with the
                // exception message in p_txtError and a boxed 0 in p_data_out, so the return value
                // alone does not show the failure.
                p_data_out = 0;
				p_txtError= e.Message;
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
				throw new COMException(e.Message);
			}
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] arrDatIn;

            // DBNull becomes { "" }; any other non-array input fails the cast outside the try and
            // escapes unwrapped.
            if (pDataIN is System.DBNull)
            {
                arrDatIn = new Object[] { "" };
            }
            else arrDatIn = (Object[])pDataIN;
            
			try 
			{
                object[] arrDatOut;
                int iRes = com.Generic(arrDatIn, out arrDatOut);
                pDataOUT = arrDatOut;

                return iRes;
			}
			catch (FaultException e)
			{				
				throw new COMException(e.Message);
			}
			catch (CommunicationException e)
			{
				// Generic never reconnects; both connection loss and timeout report the inactivity
				// message.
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

        public DateTime BuscarFechaServidor()
        {
			// Neither this method nor the ones that follow it, except EjecutarSQL, reconnect;
			// their messages join the type name and the text with two spaces.
			try {return com.BuscarFechaServidor();}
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

        public void ActualizarSalidas(String pStCodProg)
        {
			try {com.ActualizarSalidas(pStCodProg) ;}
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

        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
			try 
			{
				// The program argument must be an object array; the three strings are forwarded
				// unchanged.
				Object[] arrDatIn = (Object[])pArrPrograma;

                object[] arrDatOut;
                com.BuscarPathProgramaArreglo(arrDatIn, pStParams, pStTipUsua, pStCodUsua, out arrDatOut);
                pDataOUT = arrDatOut;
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
				Object[] arrDatIn = (Object[])pDataIN;
				return com.GenerarRMT(arrDatIn);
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
				Object[] arrDatIn = (Object[])pDataIN;
				com.AsignaEmpresa(arrDatIn);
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
            // Declared outside the try so the retry branches can assign it too.
            object[] arrDatOut;

            
			try 
			{
                Object[] arrDatIn = (Object[])pDataIN;
                int iRes = com.EjecutarSQL(arrDatIn, out arrDatOut, out pStError);
                pDataOUT = arrDatOut;

                return iRes;
			}
			catch (FaultException e)
			{				
				throw new COMException(e.Message);
			}
			catch (CommunicationException)
			{
				// Unlike the other non-provider methods, EjecutarSQL reconnects and retries once
				// on both connection loss and timeout. The input is cast again because the first
				// cast is scoped to the try block.
				InicializaServer();             
          
                Object[] arrDatIn = (Object[])pDataIN;
                int iRes = com.EjecutarSQL(arrDatIn, out arrDatOut, out pStError);
                pDataOUT = arrDatOut;

                return iRes;                      
			}
			catch (TimeoutException)
			{
				InicializaServer();
                
                Object[] arrDatIn = (Object[])pDataIN;
                int iRes = com.EjecutarSQL(arrDatIn, out arrDatOut, out pStError);
                pDataOUT = arrDatOut;

                return iRes;   
			}
			catch (Exception e)
			{
                throw new COMException(e.GetType().FullName + "  " + e.Message);
			}
        }

        public object DiasTrabajados(object pDataIn, out object pDataOut)
        {
            try
            {
                // Returns the service's result object and passes its output array back through
                // pDataOut.
                object[] arrDatIn = (object[])pDataIn;
                object[] arrDatOut;
                object obj_ret = com.DiasTrabajados(arrDatIn, out arrDatOut);
                pDataOut = arrDatOut;
                return obj_ret;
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


        #region Dispose 

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            // Nothing is done when Set_Appserver never ran. A faulted channel is aborted because
            // Close on a faulted WCF channel throws; otherwise it is closed normally. The cast
            // relies on the channel object implementing IClientChannel, as WCF proxies do.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {  ((IClientChannel)com).Abort(); }
                else { ((IClientChannel)com).Close(); }
            }
        }
        #endregion
    }
}
