using System;
using System.Runtime.InteropServices;

namespace KNmPnfedBD
{
    /// <summary>
    /// COM dispatch interface for the non-provider operations. Members take Object instead of
    /// arrays so COM variants can be passed; implementations cast them to object arrays.
    /// </summary>
    [Guid("A2F7DD3F-A472-4149-84F3-6AC5B7E83426")]
    [ComVisible(true)]
    public interface IKNmPnfed
    {
        /// <summary>
        /// Selects the server endpoint; must be called first, because every other member needs the
        /// channel it creates.
        /// </summary>
        void Set_Appserver(string host, string port);

        /// <summary>
        /// ProgramLogin.
        /// </summary>
        /// <param name="p_data_in">p_data_in.</param>
        /// <param name="p_data_out">p_data_out.</param>
        /// <param name="p_txtError">p_txtError.</param>
        /// <returns>int.</returns>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out System.String p_txtError);

        /// <summary>
        /// Generic.
        /// </summary>
        /// <param name="pDataIN">pDataIN.</param>
        /// <param name="pDataOUT">pDataOUT.</param>
        /// <returns>int.</returns>
        int Generic(Object pDataIN, out Object pDataOUT);

        /// <summary>
        /// BuscarFechaServidor.
        /// </summary>
        /// <returns>DateTime.</returns>
        DateTime BuscarFechaServidor();

        /// <summary>
        /// ActualizarSalidas.
        /// </summary>
        /// <param name="pStCodProg">pStCodProg.</param>
        void ActualizarSalidas(String pStCodProg);

        /// <summary>
        /// BuscarPathProgramaArreglo.
        /// </summary>
        /// <param name="pArrPrograma">pArrPrograma.</param>
        /// <param name="pStParams">pStParams.</param>
        /// <param name="pStTipUsua">pStTipUsua.</param>
        /// <param name="pStCodUsua">pStCodUsua.</param>
        /// <param name="pDataOUT">pDataOUT.</param>
        void BuscarPathProgramaArreglo(Object pArrPrograma,System.String pStParams,
                                System.String pStTipUsua, System.String pStCodUsua, out Object pDataOUT);

        /// <summary>
        /// GenerarRMT.
        /// </summary>
        /// <param name="pDataIN">pDataIN.</param>
        /// <returns>int.</returns>
        int GenerarRMT(Object pDataIN);

        /// <summary>
        /// AsignaEmpresa.
        /// </summary>
        /// <param name="pDataIN">pDataIN.</param>
        void AsignaEmpresa(Object pDataIN);

        /// <summary>
        /// EjecutarSQL.
        /// </summary>
        /// <param name="pDataIN">pDataIN.</param>
        /// <param name="pDataOUT">pDataOUT.</param>
        /// <param name="pStError">pStError.</param>
        /// <returns>int.</returns>
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out System.String pStError);
    }
}
