/*
 * Picks the printer status checker for an id from a count in the configuration database.
 */
using System.Data.SqlClient;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    internal class PrinterErrorFlagCheckFactory
    {
        internal static IPrinterErrorFlagCheck Create(string id, string connectionString)
        {
            try
            {
                // The SqlConnection is used only to parse the connection string for its data
                // source; it is not opened here.
                var connStr = new SqlConnection(connectionString);
                var dataSource = connStr.DataSource;
                IVratiPodatakExecuteTextWebServiceGenerator executeText = new VratiPodatakExecuteTextSql(dataSource);
                const string format = "select Count(*) from hubie_pos.dbo.s_StaticneStavkeKonfiguracija where FK_StaticneStavke = 7370 and Neaktivnost = 0 and Parametar1 = '{0}'";
                // Single quotes are doubled so the id stays inside the SQL string literal, and a
                // null id becomes empty.
                var safeId = (id ?? string.Empty).Replace("'", "''");
                var result = executeText.VratiPodatakExecuteText(string.Format(format, safeId));
                // Exactly one matching active row selects the FP600 checker; zero rows, several
                // rows or any exception select the null checker.
                return Converter.Convert2Int(result) == 1 ? new PrinterErrorFlagFp600() : (IPrinterErrorFlagCheck)new PrinterErrorFlagNull();
            }
            catch
            {
                return new PrinterErrorFlagNull();
            }
        }
    }
}
