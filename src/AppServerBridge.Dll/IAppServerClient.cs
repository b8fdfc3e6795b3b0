/*
 * Declares the COM-visible operations of the client. Each implementation forwards to the service
 * channel that Set_Appserver creates, so Set_Appserver must run before any other call.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    [ComVisible(true), Guid("3331B85C-2E24-43DD-ABAD-E032AD4195D3")]
    public interface IAppServerClient
    {
        void Set_Appserver(String pStDireccion, string pStServicio);
        /// <summary>
        /// The implementation keeps this input and replays it to log in again when it reconnects
        /// after a communication failure.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
