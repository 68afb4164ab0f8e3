/*
 * Gives an insert procedure name and its SqlParameter list, prepares a slip from a DataSet, and
 * prints a slip on an IFiscal, returning Errors.
 */
namespace Albeno.Pos.Hosts
{
    using System.Collections.Generic;
    using System.Data;

    using Albeno.Pos.Devices;
    using System.Data.SqlClient;

    interface IDepositOnSpecialsInsert
    {
        string InsertProcedure { get; }
        IList<SqlParameter> GetParameters();
        void PrepareSlip(DataSet ds);
        Errors PrintSlip(IFiscal fiscal);
    }
}
