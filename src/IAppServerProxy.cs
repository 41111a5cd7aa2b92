/*
 * Declares, under a fixed COM Guid, the setup, login and service operations that AppServerProxy
 * implements for COM callers. Set_Appserver must be called before the rest, because it creates the
 * channel they all use.
 */
using System;
using System.Runtime.InteropServices;
using Midas;


namespace AppServerBridge
{
    [ComVisible( true ), Guid( "99866559-736D-4C79-9007-12D653AB8AD8" )]

    public interface IAppServerProxy
    {
        void Set_Appserver( string host, string port );
        /// <summary>
        /// On communication or timeout failure this returns 0 with error text rather than throwing.
        /// </summary>
        int ProgramLogin( object p_data_in, out object p_data_out, out string p_txtError );
        int Generic( object pDataIN, out object pDataOUT );
        DateTime BuscarFechaServidor();
        void ActualizarSalidas( string pStCodProg );
        void BuscarPathProgramaArreglo( object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT );
        int GenerarRMT( object pDataIN );
        void AsignaEmpresa( object pDataIN );
        int EjecutarSQL( object pDataIN, out object pDataOUT, out string pStError );
    }
}
