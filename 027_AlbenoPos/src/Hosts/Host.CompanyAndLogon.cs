/*
 * Reads a till's company settings and tax rates, and logs cashiers on, by running stored
 * procedures on the Host's shared SqlConnection. Each method creates that connection if it is null
 * and opens it if it is not open, fills a DataSet through a SqlDataAdapter, then reads the
 * procedure's RETURN_VALUE. A return of 0 means success: GetCompanyData fills the caller's
 * CompanyData, and the Logon overloads pass the DataSet to Logon(DataSet). The Errors-returning
 * methods give null on success and an Errors object otherwise, and call Stop before returning on
 * every path.
 */
using System;


using Albeno.Pos.Configuration;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Discounts;
using Albeno.Pos;

namespace Albeno.Pos.Hosts
{
    using System.Data;
    using Albeno.Commons.Threading;
    using Albeno.Fiscal.Common;
    using System.Data.SqlClient;
    using System.Windows.Forms;


    internal partial class Host
    {
        #region Company

        /// <summary>
        /// Returns null when the procedure returns 0; otherwise it returns an Errors whose Ptr is
        /// the procedure's non-zero code with no message set, or -1/-2 with the exception message
        /// when something throws.
        /// </summary>
        public Errors GetCompanyData(int posNumber, CompanyData company)
        {
            Errors errors = new Errors(0);
            try
            {
                // The connection field is reused across calls and is created lazily here, so this
                // check must come before the State test below.
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                var comm = new SqlCommand("sp_posGetPreduzecePodaciLocal", connection);
                comm.CommandType = System.Data.CommandType.StoredProcedure;
                comm.Parameters.Add("@brojKase", System.Data.SqlDbType.Int).Value = posNumber;
                // The return-value parameter is only populated after the command runs, which is
                // why it is read after Fill.
                comm.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;
                SqlDataAdapter da = new SqlDataAdapter(comm);
                DataSet dt = new DataSet();
                da.Fill(dt);
                errors.Ptr = int.Parse(comm.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // These are direct casts, so a DBNull value or a missing first row throws
                    // inside the try and is reported as -2 rather than leaving the company
                    // half-filled silently.
                    company.Name = (string)dt.Tables[0].Rows[0]["NazivPreduzeca"];
                    company.Address = (string)dt.Tables[0].Rows[0]["AdresaPreduzeca"];
                    company.City = (string)dt.Tables[0].Rows[0]["MestoPreduzeca"];
                    company.DepartmentName = (string)dt.Tables[0].Rows[0]["NazivOrgJed"];
                    company.DepartmentAddress = (string)dt.Tables[0].Rows[0]["AdresaOrgJed"];
                    company.DepartmentCity = (string)dt.Tables[0].Rows[0]["MestoOrgJed"];
                    company.LanguageId = (int)dt.Tables[0].Rows[0]["JezikIdPreduzeca"];
                    company.Lcid = (short)dt.Tables[0].Rows[0]["LCID"];
                    company.DepartmentId = (int)dt.Tables[0].Rows[0]["fk_OrgJed"];
                    // ToString is used here instead of a cast, so a DBNull tax number becomes an
                    // empty string instead of throwing.
                    company.TaxID = dt.Tables[0].Rows[0]["PdvBroj"].ToString();
                    company.DepartmentCode = (int)dt.Tables[0].Rows[0]["sifra_OrgJed"];
                    company.PUBusinessUnitCode = dt.Tables[0].Rows[0]["PUBusinessUnitCode"].ToString();
                    company.UseSubsetTaxRatex = (bool)dt.Tables[0].Rows[0]["predefinisaniSkupStopaPDV"];
                    // If this column is not in the result, the DataRow indexer throws and the full
                    // company name is used as the short name instead.
                    try
                    {
                        company.CompanyNameShort = dt.Tables[0].Rows[0]["SkraceniNazivPreduzecePodaci"].ToString();
                    }
                    catch
                    {
                        company.CompanyNameShort = dt.Tables[0].Rows[0]["NazivPreduzeca"].ToString();
                    }
                    // If this column is absent, the identification number falls back to an empty
                    // string instead of failing the whole load.
                    try
                    {
                        company.IdentificationNumber = dt.Tables[0].Rows[0]["MaticniBroj"].ToString();
                    }
                    catch
                    {
                        company.IdentificationNumber = string.Empty;
                    }
                    // The second result table holds the tax rates, one TaxRate per row. They are
                    // added to whatever TaxRates already holds, because the collection is not
                    // cleared here.
                    foreach (DataRow item in dt.Tables[1].Rows)
                    {
                        company.TaxRates.Add(new TaxRate((short)item["FiskalnaSifra"],
                            (string)item["Naziv"], (decimal)item["Procenat"]));
                    }

                    Stop();
                    // Only the first successfully loaded company is cached in _company. Later
                    // calls still fill the caller's object but do not replace the cache.
                    if (_company == null)
                    {
                        _company = company;
                    }
                    return null;
                }
            }
            catch (Exception x)
            {
                errors.Message = x.Message;
                // Any other exception, including cast and index errors from reading the result,
                // falls through to -2.
                if (x is SqlException && ((SqlException)x).Number == 17)//Connection to db failed
                {
                    errors.Ptr = -1;
                }
                else
                {
                    errors.Ptr = -2; //Exception
                }
            }
            // Reached when the procedure returned a non-zero code or an exception was caught.
            Stop();

            return errors;
        }

        #endregion Company

        #region Login

        private Errors Logon(string password, Ticket ticket, int sector)
        {
            Errors errors = new Errors(0);
            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                var comm = new SqlCommand("sp_posLoginKasaLocalInsert", connection);
                comm.CommandType = System.Data.CommandType.StoredProcedure;
                // Raises the command timeout from the ADO.NET default of 30 seconds to 60.
                comm.CommandTimeout = 60;
                comm.Parameters.Add("@RadniDan", System.Data.SqlDbType.DateTime).Value = ticket.Date;
                comm.Parameters.Add("@fk_KonfiguracijaKasa", System.Data.SqlDbType.Int).Value = ticket.Ptr;
                comm.Parameters.Add("@Fk_Orgjed", System.Data.SqlDbType.Int).Value = ticket.Sector;
                comm.Parameters.Add("@Id_Sesije", System.Data.SqlDbType.UniqueIdentifier).Value = ticket.Session;
                comm.Parameters.Add("@Smena", System.Data.SqlDbType.SmallInt).Value = ticket.Shift;
                comm.Parameters.Add("@VremePrijave", System.Data.SqlDbType.DateTime).Value = ticket.Time;
                comm.Parameters.Add("@fk_Kasir", System.Data.SqlDbType.Int).Value = ticket.User;
                comm.Parameters.Add("@password", System.Data.SqlDbType.NVarChar, 50).Value = password;
                comm.Parameters.Add("@BrojKase", System.Data.SqlDbType.Int).Value = PosNumber;
                comm.Parameters.Add("@Sifra_OrgjedVP", System.Data.SqlDbType.Int).Value = sector;
                comm.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

                SqlDataAdapter da = new SqlDataAdapter(comm);

                DataSet dt = new DataSet();
                da.Fill(dt);

                errors.Ptr = int.Parse(comm.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    // The returned DataSet is handed to the Logon(DataSet) overload only on
                    // success; nothing is read from it on a non-zero return.
                    Logon(dt);

                    Stop();

                    return null;
                }
            }
            catch (Exception x)
            {
                errors.Message = x.Message;
                if (x is SqlException && ((SqlException)x).Number == 17)//Connection to db failed
                {
                    errors.Ptr = -1;
                }
                else
                {
                    errors.Ptr = -2; //Exception
                }
            }
            Stop();

            return errors;
        }

        /// <summary>
        /// Unlike the other methods, this has no try/catch. Connection and SQL errors reach the
        /// caller, a non-zero return throws a plain Exception with no message, and Stop is skipped
        /// on those paths.
        /// </summary>
        public int GetUserId(string password)
        {
            if (connection == null)
            {
                connection = new SqlConnection(connectionString);
            }

            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            var comm = new SqlCommand("sp_posLoginKasaLocal", connection);
            comm.CommandType = System.Data.CommandType.StoredProcedure;
            comm.CommandTimeout = 60;
            comm.Parameters.Add("@password", System.Data.SqlDbType.NVarChar, 50).Value = password;
            comm.Parameters.Add("@BrojKase", System.Data.SqlDbType.Int).Value = PosNumber;
            // Runs the same procedure as Logon(string, bool, int) but with the flag fixed to 0 and
            // the sector fixed to 0.
            comm.Parameters.Add("@UpisSesije", System.Data.SqlDbType.Bit).Value = 0;
            comm.Parameters.Add("@Sifra_OrgjedVP", System.Data.SqlDbType.Int).Value = 0;
            comm.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

            SqlDataAdapter da = new SqlDataAdapter(comm);

            DataSet dt = new DataSet();
            da.Fill(dt);

            if (int.Parse(comm.Parameters["RETURN_VALUE"].Value.ToString()) != 0)
            {
                throw new Exception();
            }
            // The user id is the first column of the first row of the second result table. An
            // empty table throws here, before Stop is reached.
            int userId=(int)dt.Tables[1].Rows[0][0];

            this.Stop();

            return userId;
        }

        private Errors Logon(string password, bool insert, int sector)
        {
            Errors errors = new Errors(0);
            try
            {
                if (connection == null)
                {
                    connection = new SqlConnection(connectionString);
                }

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                var comm = new SqlCommand("sp_posLoginKasaLocal", connection);
                comm.CommandType = System.Data.CommandType.StoredProcedure;
                comm.CommandTimeout = 60;
                comm.Parameters.Add("@password", System.Data.SqlDbType.NVarChar, 50).Value = password;
                comm.Parameters.Add("@BrojKase", System.Data.SqlDbType.Int).Value = PosNumber;
                // The bool is bound straight to the Bit parameter, so true is sent as 1 and false
                // as 0.
                comm.Parameters.Add("@UpisSesije", System.Data.SqlDbType.Bit).Value = insert;
                comm.Parameters.Add("@Sifra_OrgjedVP", System.Data.SqlDbType.Int).Value = sector;
                comm.Parameters.Add("RETURN_VALUE", System.Data.SqlDbType.Int).Direction = System.Data.ParameterDirection.ReturnValue;

                SqlDataAdapter da = new SqlDataAdapter(comm);

                DataSet dt = new DataSet();
                da.Fill(dt);

                errors.Ptr = int.Parse(comm.Parameters["RETURN_VALUE"].Value.ToString());
                if (errors.Ptr == 0)
                {
                    Logon(dt);

                    Stop();

                    return null;
                }
            }
            catch (Exception x)
            {
                errors.Message = x.Message;
                // As in the other methods, only SqlException number 17 maps to -1. Every other
                // failure, including a non-numeric return value from int.Parse, maps to -2.
                if (x is SqlException && ((SqlException)x).Number == 17)//Connection to db failed
                {
                    errors.Ptr = -1;
                }
                else
                {
                    errors.Ptr = -2; //Exception
                }
            }
            Stop();

            return errors;
        }

        #endregion Login
    }
}
