using Midas;
using System;
using AppServerBridge.ServiceReference;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;


namespace AppServerBridge
{
    /// <summary>
    /// Exposes the WCF service to COM under this ProgId. AutoDual builds a class interface whose
    /// layout follows member order, so early-bound COM clients depend on the order of the public
    /// members. Failures reach COM callers as COMException, except where a resend inside a catch
    /// block throws.
    /// </summary>
    [ComVisible(true), Guid("1BCA8AD4-FBE3-4883-A451-52297F6FACF7"), ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KAcHmafuBD.KAcHmafu")]
    public class AppServerClient : IAppServerClient, IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs. InicializaServer replaces it with a new channel on
        /// every reconnect.
        /// </summary>
        ServiceReference.IAppServerService com;

        //Para re intentos
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror only receive the output of the login that InicializaServer
        /// replays.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        string g_direccion;
        string g_servicio;

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // Taken before the call so the timeout handler can tell whether the whole
            // OperationTimeout was used up.
            DateTime inicio = DateTime.UtcNow;
            try
            {
                // A null result is mapped to DBNull.Value so the COM caller gets VT_NULL rather
                // than VT_EMPTY.
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                    return DBNull.Value;
                else
                    return aux;
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException)// los errores de comunicación.Ej:  IIS caido
            {
                InicializaServer();
                // The resend sits outside the try. If it fails, its exception goes to the caller
                // as raised, not wrapped in a COMException.
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                    return DBNull.Value;
                else
                    return aux;
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                //Agotado el plazo, el servidor pudo haber aplicado el delta: no se reenvía
                if (DateTime.UtcNow - inicio >= ((IClientChannel)com).OperationTimeout)
                    throw new COMException(excepcion.GetType().FullName + Message);
                // Reached only when the timeout came before OperationTimeout had fully elapsed.
                // For example, with a 60 s OperationTimeout, a timeout after 15 s reconnects and
                // resends, while one after 60 s throws.
                InicializaServer();
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                    return DBNull.Value;
                else
                    return aux;
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref object Params, ref object OwnerData)
        {
            //Por compatibilidad de parámetros entre CliX y ADO
            if (CommandText == null)
                CommandText = "";
            // ADO passes DBNull for no parameters. It becomes "", which is then sent as the
            // one-element array { "" }.
            if (Params is System.DBNull)
                Params = "";

            object[] arrParams;
            // An array is sent as is. Any single value is wrapped: Params = 5 is sent as { 5 }.
            if ((Params is object[]) && !(Params is DBNull))
                arrParams = (object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }

            try
            {
                //Llamada al Webservice
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // On success the caller's Params always comes back as "". Values the service
                // writes into arrParams are not passed back.
                Params = "";
                return aux;
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException)// los errores de comunicación.Ej:  IIS caido
            {
                InicializaServer();
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return aux;
            }
            catch (System.TimeoutException) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, this timeout reconnects and resends
                // without checking the elapsed time.
                InicializaServer();
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return aux;
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            // Any non-DBNull Data is cast directly. The cast sits outside the try, so a non-array
            // value reaches the caller as InvalidCastException, not COMException.
            if (!(Data is DBNull))
                arrData = (object[])Data;
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }

            try
            {
                //Llamada al Webservice
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException)// los errores de comunicación.Ej:  IIS caido
            {
                InicializaServer();
                // Only communication failures reconnect here. A timeout is reported with the
                // inactivity message and is not resent.
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                //Llamada al Webservice
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException)// los errores de comunicación.Ej:  IIS caido
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                //Llamada al Webservice
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException)// los errores de comunicación.Ej:  IIS caido
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                //Llamada al Webservice
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException)// los errores de comunicación.Ej:  IIS caido
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public void AS_Execute(string ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                //Llamada al Webservice
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)// los errores de comunicación.Ej:  IIS caido
            {
                // AS_Execute never reconnects. A communication failure is reported with its own
                // message only.
                throw new COMException(excepcion.Message);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so a later reconnect replays the latest
                // login data even if this login fails.
                g_data_in = p_data_in;
                //Hace el cast manual y llama al webservice
                object[] data_in = (object[])p_data_in;
                object[] data_out;
                int retorno = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return retorno;
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)// los errores de comunicación.Ej:  IIS caido
            {
                // Communication and timeout failures do not throw here. They return 0, with
                // p_data_out holding the boxed int 0 instead of an array, and the message in
                // p_txtError.
                p_data_out = 0;
                p_txtError = excepcion.Message;
                return 0;
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                p_data_out = 0;
                p_txtError = excepcion.Message;
                return 0;
            }
            catch (System.Exception excepcion)
            {
                // Unlike the other methods, the text carries only the message, without the
                // exception type name.
                throw new COMException(excepcion.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data;
            // DBNull is sent as { "" }. A non-array value throws InvalidCastException outside the
            // try.
            if ((pDataIN is DBNull))
            {
                data = new object[1];
                data[0] = "";
            }
            else
                data = (object[])pDataIN;
            try
            {
                //Llamada al Webservice
                object[] arregloSalida;
                int intAuxiliar = com.Generic(data, out arregloSalida);
                //Pasa a los parámetros de salida
                pDataOUT = arregloSalida;

                return intAuxiliar;
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)// los errores de comunicación.Ej:  IIS caido
            {
                // There is no reconnect. The caller sees the inactivity message in place of the
                // exception's own text.
                throw new COMException(excepcion.GetType().FullName + Message);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                //Llamada al Webservice
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)// los errores de comunicación.Ej:  IIS caido
            {
                // From here on, the type name and the text are separated by two spaces.
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            //Llamada al Webservice
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)// los errores de comunicación.Ej:  IIS caido
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument surfaces as a COMException
                // through the general catch.
                object[] pArrProg = (object[])pArrPrograma; //Cast a referencia del arreglo

                //Llamada al Webservice
                object[] arregloSalida;
                com.BuscarPathProgramaArreglo(pArrProg, pStParams, pStTipUsua, pStCodUsua, out arregloSalida);
                //Pasa a los parámetros de salida
                pDataOUT = arregloSalida;
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)// los errores de comunicación.Ej:  IIS caido
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }

        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                //Hace el cast manual y llama al webservice
                object[] data_in = (object[])pDataIN;
                return com.GenerarRMT(data_in);
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)// los errores de comunicación.Ej:  IIS caido
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                //Hace el cast manual y llama al webservice
                object[] data_in = (object[])pDataIN;
                com.AsignaEmpresa(data_in);
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)// los errores de comunicación.Ej:  IIS caido
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // Start time for the elapsed-time check in the timeout handler, the same rule as in
            // AS_ApplyUpdates.
            DateTime inicio = DateTime.UtcNow;
            try
            {
                //Llamada al Webservice
                object[] data_in = (object[])pDataIN;
                object[] data_out;
                int retorno = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return retorno;
            }
            catch (System.ServiceModel.FaultException Fea) // errores en el Servidor (Parte lógica del programador)
            {
                throw new COMException(Fea.Message);
            }
            catch (System.ServiceModel.CommunicationException)// los errores de comunicación.Ej:  IIS caido
            {
                InicializaServer();
                // The try-block locals are out of scope here, so the input is cast again for the
                // resend. This resend is also outside any try.
                object[] data_in = (object[])pDataIN;
                object[] data_out;
                int retorno = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return retorno;
            }
            catch (System.TimeoutException excepcion) //los errores de tiempo de espera (Falta a regla de negocio, no recibio resultado en el tiempo del binding)
            {
                //Agotado el plazo, el servidor pudo haber ejecutado la sentencia: no se ejecuta de nuevo
                if (DateTime.UtcNow - inicio >= ((IClientChannel)com).OperationTimeout)
                    throw new COMException(excepcion.GetType().FullName + "  " + Message);
                // Reached only for a timeout that came before OperationTimeout had elapsed.
                InicializaServer();
                object[] data_in = (object[])pDataIN;
                object[] data_out;
                int retorno = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return retorno;
            }
            catch (System.Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        /// <summary>
        /// COM creation through the ProgId needs a public parameterless constructor. The object is
        /// not usable until Set_Appserver has been called.
        /// </summary>
        public AppServerClient() { }

        /// <summary>
        /// Rebuilds the channel from the last address and service, then replays the last
        /// ProgramLogin. The contract requires a session, so a new channel starts a new one.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_direccion, g_servicio);
            // Only a return of 1 is treated as a failed login. A 0 from ProgramLogin's
            // communication or timeout branches lets the caller go on and resend.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string pStDireccion, string pStServicio)
        {
            g_direccion = pStDireccion;
            g_servicio = pStServicio;
            // Elsewhere this channel is cast to IClientChannel, for OperationTimeout and in
            // Dispose, so it must implement that interface.
            com = new ServiceWrapper<IAppServerService>(pStDireccion, pStServicio).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        public void Dispose()
        {
            // The inner if/else is the body of this null check. Close on a faulted channel throws,
            // so a faulted channel is aborted instead.
            if (com != null)
            //Cierra el canal
            if (((IClientChannel)com).State == CommunicationState.Faulted)
                ((IClientChannel)com).Abort();
            else
                ((IClientChannel)com).Close();
        }

    }
}
