/*
 * Declares the COM-visible interface, with a fixed GUID, that COM clients use for login, SQL and
 * other server operations. KSlMreec implements it, building a WCF channel in Set_Appserver and
 * forwarding the other members over that channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KSlMreecBD
{
    [ComVisible(true)]
    [Guid("9B4F8FD0-9485-4D5A-BBD6-9DB84E2AA197")]
    public interface IKSlMreec
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
             out object pDataOUT);

        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
