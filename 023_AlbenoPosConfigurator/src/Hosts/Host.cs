/*
 * Reads company details and report totals from a SQL Server database through stored procedures,
 * using the configured connection string. Each call opens a shared connection when needed and
 * closes it through Stop before returning, so no connection stays open between calls.
 * GetCompanyData returns null on success, otherwise an Errors carrying the procedure's return
 * value or -1 or -2 after an exception. The report methods turn only SqlException into Errors;
 * other exceptions reach the caller after the connection is closed.
 */
namespace Albeno.Pos.Configurator.Hosts
{
    #region Using Directives

    using System;
    using System.Data;
    using System.Data.SqlClient;

    using Albeno.Pos.Configuration;
    using Albeno.Pos.Configurator;
    using Albeno.Pos.Configurator.Devices.ThermalPrinter;

    #endregion

    internal class Host
    {
        #region Member Variables

        private readonly IPosConfiguration posConfiguration;
        private SqlConnection connection;
        /// <summary>
        /// The constructor always replaces this value with
        /// posConfiguration.LocalDatabaseConnectionString.
        /// </summary>
        private readonly string connectionString = "data source=(local);initial catalog=hubie_pos;user id=<user>;password=<password>";

        #endregion Member Variables

        #region Constructors

        public Host(IPosConfiguration posConfiguration)
        {
            connectionString = posConfiguration.LocalDatabaseConnectionString;
            this.posConfiguration = posConfiguration;
        }

        #endregion

        #region Methods

        public Errors GetCompanyData(int posNumber, CompanyData company)
        {
            // Ptr starts at 0 and is then replaced by the procedure's return value. A non-zero
            // value skips reading and is returned, so Message shows the matching Strings.List
            // entry.
            Errors errors = new Errors(0);

            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open)
                    connection.Open();

                var sqlCommand = new SqlCommand("sp_posGetPreduzecePodaciLocal", connection);

                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@brojKase", SqlDbType.Int).Value = posNumber;
                // The return value can only be read after Fill has run the procedure.
                sqlCommand.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                var sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                var ds = new global::System.Data.DataSet();
                sqlDataAdapter.Fill(ds);

                errors.Ptr = Int32.Parse(sqlCommand.Parameters["RETURN_VALUE"].Value.ToString());

                if (errors.Ptr == 0)
                {
                    // Reads only the first row of the first table, and the second table supplies
                    // the tax rates. Each cast needs the exact column type, for example short for
                    // LCID. A type mismatch, a null value or an empty table throws, and the catch
                    // below turns it into -2.
                    company.Name = (string)ds.Tables[0].Rows[0]["NazivPreduzeca"];
                    company.Address = (string)ds.Tables[0].Rows[0]["AdresaPreduzeca"];
                    company.City = (string)ds.Tables[0].Rows[0]["MestoPreduzeca"];

                    company.DepartmentName = (string)ds.Tables[0].Rows[0]["NazivOrgJed"];
                    company.DepartmentAddress = (string)ds.Tables[0].Rows[0]["AdresaOrgJed"];
                    company.DepartmentCity = (string)ds.Tables[0].Rows[0]["MestoOrgJed"];

                    company.LanguageId = (int)ds.Tables[0].Rows[0]["JezikIdPreduzeca"];
                    company.Lcid = (short)ds.Tables[0].Rows[0]["LCID"];

                    foreach (DataRow row in ds.Tables[1].Rows)
                        company.TaxRates.Add(new TaxRate((short)row["FiskalnaSifra"], (string)row["Naziv"], (decimal)row["Procenat"]));

                    // Closes the connection before returning success, because the Stop call
                    // further down is reached only on error paths.
                    Stop();

                    return null;
                }
            }
            catch (Exception ex)
            {
                errors.Message = ex.Message;
                // Sets Ptr to -1 for SqlException number 17 and to -2 for anything else. Message
                // is set to the exception text, so it no longer comes from Strings.List.
                errors.Ptr = (ex is SqlException && ((SqlException)ex).Number == 17) ? -1 : -2;
            }

            Stop();

            return errors;
        }
        public Errors GetZReport(Report report)
        {
            // Types 1, 2 and 3 choose X, Z and periodic reports. DateTime.MinValue means no date
            // and is sent as DBNull.
            return GetReport(report, 2, DateTime.MinValue, DateTime.MinValue); //2	IK_Z
        }

        public Errors GetXReport(Report report)
        {
            return GetReport(report, 1, DateTime.MinValue, DateTime.MinValue); //1	IK_X
        }

        public Errors GetPeriodicReport(Report report, DateTime from, DateTime to)
        {
            return GetReport(report, 3, from, to); //3	IK_P
        }

        private Errors GetReport(Report report, int reportType, DateTime from, DateTime to)
        {
            try
            {
                if (connection == null)
                    connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open)
                    connection.Open();

                var sqlCommand = new SqlCommand("sp_PosGetXZIzvestaj", connection);

                sqlCommand.CommandType = CommandType.StoredProcedure;
                // CommandTimeout is in seconds.
                sqlCommand.CommandTimeout = 60;

                sqlCommand.Parameters.Add("@brojKase", SqlDbType.Int).Value = posConfiguration.PosNumber;
                sqlCommand.Parameters.Add("@tipIzvestaja", SqlDbType.TinyInt).Value = reportType;

                if (from != DateTime.MinValue)
                    sqlCommand.Parameters.Add("@datumOd", SqlDbType.DateTime).Value = from;
                else
                    sqlCommand.Parameters.Add("@datumOd", SqlDbType.DateTime).Value = DBNull.Value;

                if (to != DateTime.MinValue)
                    sqlCommand.Parameters.Add("@datumDo", SqlDbType.DateTime).Value = to;
                else
                    sqlCommand.Parameters.Add("@datumDo", SqlDbType.DateTime).Value = DBNull.Value;

                var sqlDataAdapter = new SqlDataAdapter(sqlCommand);
                var ds = new global::System.Data.DataSet();
                sqlDataAdapter.Fill(ds);

                // Adds to report.Items without clearing it, so calling this twice on one Report
                // duplicates the rows.
                foreach (DataRow row in ds.Tables[0].Rows)
                    report.Items.Add(new TaxRateItem((short)row["FiskalnaSifra"], (string)row["Naziv"],
                        (decimal)row["Procenat"], (decimal)row["IznosPoreza"], (decimal)row["ProdajnaVrednost"]));

                return null;
            }
            catch (SqlException ex)
            {
                return new Errors(ex.Message);
            }
            finally
            {
                // Runs in every case, including after exceptions that are not caught here.
                Stop();
            }
        }

        /// <summary>
        /// Safe to call repeatedly. Setting the field to null makes the next call create a new
        /// connection, and a failure while closing is only logged.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (connection != null)
                {
                    if (connection.State != ConnectionState.Closed)
                        connection.Close();

                    connection = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Warn("Exception has been caught while closing connection.", ex);
            }
        }

        #endregion
    }
}
