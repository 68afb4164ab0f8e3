/*
 * Stores single typed configuration values for one domain in SQL Server. The typed getters and
 * setters all go through GetValue and SetValue, which each run one stored-procedure call on a new
 * connection and convert values to and from text. A missing row reads as null or as a sentinel, -1
 * or DateTime.MinValue. Clear, SetValueCustom and RemoveTag work on rows directly, and SQL errors
 * are logged and rethrown as ConfigurationException.
 */
using System;
using System.Data.SqlClient;

namespace Albeno.Pos.Configuration
{
    internal class DatabaseSystemConfigurationManager : ISystemConfigurationManager
    {
        private readonly ConfigurationDomainType domain;

        private readonly String connectionString;

        public DatabaseSystemConfigurationManager(ConfigurationDomainType domain, String connectionString)
        {
            this.domain = domain;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Returns -1 when no row exists, so a stored -1 and a missing entry read the same.
        /// Non-numeric or empty text makes Convert.ToInt32 throw FormatException, which is not
        /// wrapped.
        /// </summary>
        public int GetInt32(string name)
        {
            int value = -1;

            String stringValue = this.GetValue(name);

            if (stringValue != null)
            {
                value = Convert.ToInt32(stringValue);
            }

            return value;
        }

        public void SetInt32(string name, int value)
        {
            this.SetValue(name, value.ToString());
        }

        public long GetInt64(string name)
        {
            // Same convention as GetInt32, with -1L for a missing row.
            long value = -1L;

            String stringValue = this.GetValue(name);
            if (stringValue != null)
            {
                value = Convert.ToInt64(stringValue);
            }

            return value;
        }

        public void SetInt64(string name, long value)
        {
            this.SetValue(name, value.ToString());
        }

        public string GetString(string name)
        {
            return this.GetValue(name);
        }

        public void SetString(string name, string value)
        {
            this.SetValue(name, value);
        }

        public DateTime GetDateTime(string name)
        {
            // A missing row yields DateTime.MinValue.
            DateTime value = DateTime.MinValue;

            String stringValue = this.GetValue(name);

            if (stringValue != null)
            {
                // Parsed by the current culture's rules, independent of the fixed pattern
                // SetDateTime writes.
                value = Convert.ToDateTime(stringValue);
            }

            return value;
        }

        public void SetDateTime(string name, DateTime value)
        {
            // Written as a four-digit year, month and day separated by dots, a literal T, then
            // 24-hour time. For example, a value at 14:05:09 ends in "T14:05:09".
            this.SetValue(name, value.ToString("yyyy.MM.ddTHH:mm:ss"));
        }

        /// <summary>
        /// Deletes every row of this domain with one procedure call, then writes one fixed entry
        /// back.
        /// </summary>
        public void Clear()
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "sp_posDeleteSistemskaKonfiguracija";

                command.Parameters.AddWithValue("@Tip", this.domain);

                connection.Open();
                command.ExecuteNonQuery();

                // Runs only after the delete succeeded, through SetString on a second connection
                // of its own while the first is still open.
                this.SetString("005", "0");
            }
            catch (SqlException ex)
            {
                Logger.Log.Fatal("Cannot write configuration entry from database.", ex);
                throw new ConfigurationException("Cannot write configuration entry to the database.", ex);
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the procedure yields no result set or no rows. Otherwise it returns
        /// the first row's Vrednost column as text, where a database NULL becomes an empty string
        /// through DBNull's ToString.
        /// </summary>
        private String GetValue(String name)
        {
            String value;

            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "sp_posGetSistemskaKonfiguracija";

                command.Parameters.AddWithValue("@Tip", this.domain);
                command.Parameters.AddWithValue("@Naziv", name);

                SqlDataAdapter adapter = new SqlDataAdapter(command);

                System.Data.DataSet data = new System.Data.DataSet();
                adapter.Fill(data);

                // Fill already closed the connection it opened, so this Close changes nothing. The
                // finally block still runs on the early return below.
                connection.Close();

                if (data.Tables.Count == 0 || data.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                value = data.Tables[0].Rows[0]["Vrednost"].ToString();
            }
            catch (SqlException ex)
            {
                Logger.Log.Fatal("Cannot read configuration entry from database.", ex);
                throw new ConfigurationException("Cannot read configuration entry from database.", ex);
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
            return value;
        }


        /// <summary>
        /// Sends domain, name and value to the stored procedure without a transaction, so each call
        /// stands on its own.
        /// </summary>
        private void SetValue(String name, String value)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "sp_posSetSistemskaKonfiguracija";

                command.Parameters.AddWithValue("@Tip", this.domain);
                command.Parameters.AddWithValue("@Naziv", name);
                command.Parameters.AddWithValue("@Vrednost", value);

                connection.Open();

                command.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                Logger.Log.Fatal("Cannot write configuration entry from database.", ex);
                throw new ConfigurationException("Cannot write configuration entry to the database.", ex);
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
        }
    
        /// <summary>
        /// Same as SetValue, except that the domain parameter is the caller's integer rather than
        /// this manager's domain, so it can write into any domain.
        /// </summary>
        public void SetValueCustom(string name, string value, int type)
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "sp_posSetSistemskaKonfiguracija";

                command.Parameters.AddWithValue("@Tip", type);
                command.Parameters.AddWithValue("@Naziv", name);
                command.Parameters.AddWithValue("@Vrednost", value);

                connection.Open();

                command.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                Logger.Log.Fatal("Cannot write configuration entry from database.", ex);
                throw new ConfigurationException("Cannot write configuration entry to the database.", ex);
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes by name with inline SQL instead of a stored procedure and without a domain
        /// filter, so matching rows in every domain are removed. Only SqlException is wrapped;
        /// other errors pass through unchanged. The using blocks dispose the command and the
        /// connection.
        /// </summary>
        public void RemoveTag(String nameTag)
        {

            try
            {
                using (var conn = new SqlConnection(this.connectionString))
                {
                    conn.Open();
                    string sql = "delete from galromex_pos.dbo.pos_SistemskaKonfiguracija where Naziv = @Naziv";
                    using (var commandv = new SqlCommand(sql, conn))
                    {
                        commandv.Parameters.AddWithValue("Naziv", nameTag);
                        commandv.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException ex)
            {
                Logger.Log.Fatal(string.Format("Cannot delete configuration entry from database.nameTag={0}", nameTag), ex);
                throw new ConfigurationException(string.Format("Cannot delete configuration entry from database.nameTag={0}", nameTag), ex);
            }
        }
    }
}
