/*
 * Declares the COM-visible gateway operations under a fixed GUID, so COM clients can bind to this
 * interface. Arguments cross as Object so that COM variants can be passed, and KNmMgsri casts them
 * to object[] before forwarding them to the service.
 */
using System;
using System.Runtime.InteropServices;
namespace KNmMgsriBD
{
    [ComVisible(true)]
    [Guid("3BF99B59-C469-4EFA-A707-59F486E5F2F5")]
    public interface IAppGateway
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }
}
