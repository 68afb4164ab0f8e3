namespace Albeno.Pos.Hosts {
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;


    // The Z report log of Host, apart from Pos.Database.Host.cs: it tells the Fp600 printer's report
    // number from the others, so it joins the build with the device layer.
    internal partial class Host {
        /// <summary>
        /// Insert Z report log.
        /// </summary>
        public Errors InsertLogZReport(ReportZResultFiscal reportZResultFiscal, int fkKasir, int fkorgjed, IFiscal fiscal) {
            try {
                if (reportZResultFiscal == null) {
                    return null;
                }
                if (reportZResultFiscal.ReportNumber == 0) {
                    return null;
                }
                if (connection == null) {
                    connection = new SqlConnection(connectionString);
                }
                if (connection.State != ConnectionState.Open) {
                    connection.Open();
                }
                SqlTransaction transaction = connection.BeginTransaction();
                SqlCommand command = new SqlCommand("", connection, transaction);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 60;
                Guid keyID = Guid.Empty;
                //insert header
                if (Logger.Log.IsInfoEnabled) {
                    Logger.Log.InfoFormat("Inserting sp_InsertIzvestajFiskalLog, Date = {0}.", DateTime.Now);
                }
                command.CommandText = "sp_InsertIzvestajFiskalLog";
                command.Parameters.Add("@Fk_Kasir", SqlDbType.Int).Value = fkKasir;
                command.Parameters.Add("@BrojKase", SqlDbType.SmallInt).Value = PosNumber;
                command.Parameters.Add("@Fk_OrgJed", SqlDbType.SmallInt).Value = fkorgjed;
                command.Parameters.Add("@DatumKasa", SqlDbType.DateTime).Value = DateTime.Now;
                command.Parameters.Add("@DatumFiskal", SqlDbType.DateTime).Value = reportZResultFiscal.FiscalDateTime;
                command.Parameters.Add("@RedniBroj_BD", SqlDbType.Int).Value = (fiscal is Fp600 ? reportZResultFiscal.GetReportNumber : reportZResultFiscal.ReportNumber);
                command.Parameters.Add("@PreostaliBroj_BP", SqlDbType.Int).Value = reportZResultFiscal.GetReportsFreeSpace;
                SqlParameter Ptr_ID = command.Parameters.Add("@ID_HEADER", SqlDbType.UniqueIdentifier);
                Ptr_ID.Direction = ParameterDirection.Output;
                command.ExecuteNonQuery();
                try {
                    keyID = (Guid)Ptr_ID.Value;
                } catch {
                    keyID = Guid.Empty;
                }
                if (keyID == Guid.Empty) {
                    transaction.Rollback();
                    Stop();
                    return new Errors(83);
                }
                //insert items
                ReportFiscalTaxRates[] reportFiscalTaxRates = new ReportFiscalTaxRates[9]{ 
                    reportZResultFiscal.TotalTaxRate1,
                    reportZResultFiscal.TotalTaxRate2,
                    reportZResultFiscal.TotalTaxRate3,
                    reportZResultFiscal.TotalTaxRate4,
                    reportZResultFiscal.TotalTaxRate5,
                    reportZResultFiscal.TotalTaxRate6,
                    reportZResultFiscal.TotalTaxRate7,
                    reportZResultFiscal.TotalTaxRate8,
                    reportZResultFiscal.TotalTaxRate9
                };
                foreach (ReportFiscalTaxRates current in reportFiscalTaxRates) {
                    int errorCode = InsertLogZReportItems(command, current, keyID);
                    if (errorCode > 0) {
                        transaction.Rollback();
                        Stop();
                        return new Errors(83);
                    }
                }
                transaction.Commit();
                Stop();
                return null;
            }
            catch (Exception ex) {
                Logger.Log.Error("Error during free trade items insert.", ex);
            }
            Stop();
            return new Errors(83);
        }
    }
}
