/*
 * Declares the COM-visible contract, fixed by its Guid, through which COM clients point the
 * component at a server host and port, log in, and run generic, SQL, server-date and program-path
 * requests.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnLogfiBD
{
    [Guid("0F549426-C09B-446B-BA39-6BA88A51AB7E"), ComVisible(true)]
    public interface IKGnLogfi
    {
        void Set_Appserver(string host, string port);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
