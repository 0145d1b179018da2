/*
 * Declares the COM interface for the session and utility calls that AppServerProxy forwards to its
 * WCF channel; the AS_ data methods are not part of it.
 */
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    [ComVisible(true)]
    [Guid("37DE532C-4F1C-4682-BF5E-F1189FC1D431")]
    public interface IAppServerProxy
    {
        /// <summary>
        /// Must run before any other member, since it creates the channel they all use.
        /// </summary>
        void Set_Appserver(string servidor, string servicio);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
