/*
 * Reads and writes named configuration entries through stored procedures for get, set and delete.
 * Each typed getter or setter converts between its type and the string kept in the Vrednost
 * column, delegating to the private GetValue or SetValue. Every method opens a fresh SqlConnection
 * per call and closes it in finally if it is still open. All calls except SetValueCustom pass the
 * domain field as @Tip. SQL errors are logged as fatal and rethrown as ConfigurationException, so
 * callers see one exception type for database failures.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
namespace ESIR_API.Hosts
{
    public class DatabaseSystemConfigurationManager
    {
        private readonly string connectionString;
        private int domain = 1;
        public DatabaseSystemConfigurationManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public int GetInt32(string name)
        {
            // Returns -1 when the entry is missing, so a stored "-1" reads the same as a missing
            // name; a non-numeric stored value makes Convert.ToInt32 throw FormatException.
            int retVal = -1;

            string value = GetValue(name);
            if (value != null)
            {
                retVal = Convert.ToInt32(value);
            }

            return retVal;
        }

        public void SetInt32(string name, int value)
        {
            SetValue(name, value.ToString());
        }

        /// <summary>
        /// Same rules as GetInt32 over the 64-bit range: a missing entry gives -1.
        /// </summary>
        public long GetInt64(string name)
        {
            long retVal = -1;

            string value = GetValue(name);
            if (value != null)
            {
                retVal = Convert.ToInt64(value);
            }

            return retVal;
        }

        public void SetInt64(string name, long value)
        {
            SetValue(name, value.ToString());
        }

        /// <summary>
        /// Returns null for a missing entry, unlike the numeric and date getters, which substitute
        /// a default.
        /// </summary>
        public string GetString(string name)
        {
            return GetValue(name);
        }

        public void SetString(string name, string value)
        {

            SetValue(name, value);
        }

        /// <summary>
        /// A missing entry gives DateTime.MinValue; a present one is parsed by Convert.ToDateTime
        /// with the current culture.
        /// </summary>
        public DateTime GetDateTime(string name)
        {
            DateTime retVal = DateTime.MinValue;

            string value = GetValue(name);
            if (value != null)
            {
                retVal = Convert.ToDateTime(value);
            }

            return retVal;
        }

        /// <summary>
        /// Writes a four-digit year, month and day separated by dots, a literal T, then 24-hour
        /// time to the second; fractions of a second are dropped.
        /// </summary>
        public void SetDateTime(string name, DateTime value)
        {
            SetValue(name, value.ToString("yyyy.MM.ddTHH:mm:ss"));
        }

        /// <summary>
        /// Calls the delete procedure for the domain, then resets one entry, all under the same SQL
        /// catch and finally as the other writers.
        /// </summary>
        public void Clear()
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_posDeleteSistemskaKonfiguracija";
                command.Parameters.AddWithValue("@Tip", domain);

                connection.Open();

                command.ExecuteNonQuery();

                // Runs after ExecuteNonQuery, so "0" is written under "005" only if the delete did
                // not throw; SetString opens a second connection while this one is still open.
                SetString("005", "0");
            }
            catch (SqlException e)
            {
                Logger.Log.Fatal("Cannot write configuration entry from database.", e);
                throw new ConfigurationException("Cannot write configuration entry to the database.", e);
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns Vrednost from the first row of the first result table, or null when the
        /// procedure yields no table or no rows.
        /// </summary>
        private string GetValue(string name)
        {
            string retVal;
            SqlConnection connection = null;

            try
            {
                connection = new SqlConnection(connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_posGetSistemskaKonfiguracija";
                command.Parameters.AddWithValue("@Tip", domain);
                command.Parameters.AddWithValue("@Naziv", name);

                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet rowSet = new DataSet();
                // Fill opens the connection itself when it is closed and closes it afterwards,
                // which is why this method has no explicit Open.
                adapter.Fill(rowSet);

                connection.Close();

                if (rowSet.Tables.Count == 0 || rowSet.Tables[0].Rows.Count == 0)
                {
                    return null;
                }
                // A DBNull value becomes an empty string through ToString, not null, so the
                // getters treat it as a present value.
                retVal = rowSet.Tables[0].Rows[0]["Vrednost"].ToString();
            }
            catch (SqlException e)
            {
                // The SqlException is kept as the inner exception of the ConfigurationException,
                // and it is logged before being wrapped.
                Logger.Log.Fatal("Cannot read configuration entry from database.", e);
                throw new ConfigurationException("Cannot read configuration entry from database.", e);
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Shared writer for the typed setters: it calls the set procedure with domain, name and
        /// the already-formatted string value.
        /// </summary>
        private void SetValue(string name, string value)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_posSetSistemskaKonfiguracija";
                command.Parameters.AddWithValue("@Tip", domain);
                command.Parameters.AddWithValue("@Naziv", name);
                command.Parameters.AddWithValue("@Vrednost", value);

                connection.Open();

                command.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                Logger.Log.Fatal("Cannot write configuration entry from database.", e);
                throw new ConfigurationException("Cannot write configuration entry to the database.", e);
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }

        public void SetValueCustom(string name, string value, int type)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "sp_posSetSistemskaKonfiguracija";

                command.Parameters.AddWithValue("@Tip", type);

                command.Parameters.AddWithValue("@Naziv", name);
                command.Parameters.AddWithValue("@Vrednost", value);

                connection.Open();

                command.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                Logger.Log.Fatal("Cannot write configuration entry from database.", e);
                throw new ConfigurationException("Cannot write configuration entry to the database.", e);
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
        }
    }
}
