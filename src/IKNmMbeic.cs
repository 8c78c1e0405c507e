/*
 * Declares the COM contract, fixed by its GUID, that KNmMbeic exposes for choosing the server,
 * logging in, generic and SQL requests, fetching the server date and related calls. Data passes as
 * loose object arrays and out parameters.
 */
using System;
using System.Runtime.InteropServices;
namespace KNmMbeicBD
{
    [ComVisible(true)]
    [Guid("C2F439EC-A55D-4261-BEDA-FE2B1DB6949D")]
    public interface IKNmMbeic
    {
        void Set_Appserver(string valueA, string valueB);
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
