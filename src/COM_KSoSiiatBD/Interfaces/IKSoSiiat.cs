/*
 * Declares the COM-visible interface, under a fixed GUID, through which COM clients reach login,
 * generic calls, the server date, SQL execution and the other non-AS operations that KSoSiiat
 * forwards to the service.
 */
using System;
using System.Runtime.InteropServices;

namespace KSoSiiatBD
{
    [ComVisible(true)]
    [Guid("870EDAEE-817D-499F-80A0-CB6BC54628F7")]
    public interface IKSoSiiat
    {
        void Set_Appserver(string host, string port);
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua,
                                       out object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
