/*
 * Decides whether records may be deleted from a fiscal printer's memory and answers Ok or Cancel.
 * Create first rules out other device types, printer names on the exception list and sectors that
 * are not positive. It stores the sector id in a field, and ConfigurationParameter reads that
 * field to fetch a per-sector setting from the database. Setting 1 proceeds at once. Setting 2
 * asks the operator through a Permit dialog when an owner window is given. Any other value
 * cancels.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;

    using Devices;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.SCO;
    using static Albeno.Pos.Search;
    using Albeno.Pos.Configuration;

    internal class FiscalDeleteRecordsConfigurationFactory
    {
        /// <summary>
        /// Passed as the second argument to the database function, next to the sector id.
        /// </summary>
        private const int FK_ST_DELETE_RECORDS = 5827;
        /// <summary>
        /// Set by Create before ConfigurationParameter runs, because the query reads it from here.
        /// </summary>
        private int idSector;

        internal ThreeStateResultType Create(System.Windows.Forms.IWin32Window win32, IFiscal fiscal, int idSector, string printerName)
        {
            // Only Fp600 and Fp700cg devices can reach the configuration lookup.
            if (!(fiscal is Fp600 || fiscal is Fp700cg))
            {
                return ThreeStateResultType.Cancel;
            }
            if (FiscalItemDeleteExceptions.IsException(printerName))
            {
                return ThreeStateResultType.Cancel;
            }
            this.idSector = idSector;
            // Zero or negative sectors cancel without querying the database.
            if (idSector <= 0)
            {
                return ThreeStateResultType.Cancel;
            }
            // The value 0 returned on a failed query falls through to the final else branch and
            // cancels.
            int configurationParameter = ConfigurationParameter();

            if (configurationParameter == 1)
            {
                return ThreeStateResultType.Ok; //odmah brisi
            }
            else if (configurationParameter == 2)
            {
                // Without an owner window no dialog can be shown, so setting 2 then behaves like
                // setting 1.
                if (win32 != null)
                {
                    return OnFiscalDeleteConfiguration(win32);
                }
                else
                {
                    return ThreeStateResultType.Ok;
                }
            }
            else
            {
                return ThreeStateResultType.Cancel;
            }
        }

        internal ThreeStateResultType Create(IFiscal fiscal, int idSector, string printerName)
        {
            // Passing a null window makes setting 2 return Ok without asking.
            return Create(null, fiscal, idSector, printerName);
        }

        private ThreeStateResultType OnFiscalDeleteConfiguration(System.Windows.Forms.IWin32Window win32)
        {
            ThreeStateResultType toReturn = ThreeStateResultType.Cancel;
            using (Permit permit = new Permit("BRISANJE ARTIKALA IZ MEMORIJE FISKALNOG ŠTAMPAČA?", String.Empty, true))
            {
                permit.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                permit.ShowDialog(win32);
                // The result is read inside the using block, before the dialog is disposed.
                toReturn = permit.Result;
            }
            return toReturn;
        }

        private int ConfigurationParameter()
        {
            string sql = String.Format("select hubie.[dbo].[fn_GetOrgJedinicaPodatak] (1, {0}, {1})", idSector, FK_ST_DELETE_RECORDS);
            try
            {
                object result = Sql.VratiPodatakExecuteText(sql);
                return Converter.Convert2Int(result);
            }
            catch
            {
                // Any query or conversion error becomes 0, which Create treats as Cancel.
                return 0; // nemoj brisati nista
            }
        }
    }
}
