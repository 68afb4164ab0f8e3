/*
 * Reads and writes configuration rows for one domain in SQL Server through stored procedures.
 * GetCount tells a caller whether the database already holds entries for the domain. The two Save
 * overloads write a list of entries inside one transaction, one procedure call per entry, so a
 * failure part-way commits none of them. SQL errors are logged and rethrown as
 * ConfigurationException.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Albeno.Pos.Configuration
{
    internal class DatabaseConfigurationDataProvider : IDestinationConfigurationDataProvider, IConfigurationEntryCounter
    {
        /// <summary>
        /// Fixes which rows GetCount sees and is the domain the defaulting Save writes under;
        /// entries passed to Save carry their own domain.
        /// </summary>
        private readonly ConfigurationDomainType domain;

        private readonly String connectionString;

        public DatabaseConfigurationDataProvider(ConfigurationDomainType domain, String connectionString)
        {
            this.domain = domain;
            this.connectionString = connectionString;
        }

        public int GetCount()
        {
            // Stays 0 when the procedure returns no result set.
            int result = 0;
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(this.connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "sp_posGetSistemskaKonfiguracijaAll";
                command.Parameters.AddWithValue("@Tip", this.domain);

                SqlDataAdapter adapter = new SqlDataAdapter(command);

                System.Data.DataSet data = new System.Data.DataSet();
                // Fill opens the closed connection itself and closes it again afterwards, so no
                // explicit Open is needed and the following Close has nothing left to do.
                adapter.Fill(data);

                connection.Close();

                if (data.Tables.Count > 0)
                {
                    // Only the first result set's row count matters. For example, three rows for
                    // the domain give 3, which the decision manager reads as "entries exist".
                    result = data.Tables[0].Rows.Count;
                }
            }
            catch (SqlException exception)
            {
                Logger.Log.Fatal("Cannot get configuration entries from database.", exception);
                throw new ConfigurationException("Cannot get configuration entries from database.", exception);
            }
            finally
            {
                // Closes the connection if an exception left it open.
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
            return result;
        }

        public void Save(IList<IConfigurationEntry> entries)
        {
            SqlConnection connection = null;
            SqlTransaction transaction = null;
            try
            {
                connection = new SqlConnection(this.connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "sp_posSetSistemskaKonfiguracija";

                // The connection must be open before BeginTransaction. The command must also carry
                // the transaction, or ExecuteNonQuery throws on a connection with a pending local
                // transaction.
                connection.Open();

                transaction = connection.BeginTransaction();

                command.Transaction = transaction;

                foreach (IConfigurationEntry entry in entries)
                {
                    // Cleared each pass because the same command object is reused for every entry.
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@Tip", entry.Domain);
                    command.Parameters.AddWithValue("@Naziv", entry.Name);
                    command.Parameters.AddWithValue("@Vrednost", entry.Value);

                    command.ExecuteNonQuery();
                }

                // Reached only when every call succeeded; an empty list commits an empty
                // transaction.
                transaction.Commit();

            }
            catch (SqlException exception)
            {
                // Rollback runs only if the transaction was begun; a failure while opening leaves
                // transaction null.
                if (transaction != null)
                {
                    transaction.Rollback();
                }

                Logger.Log.Fatal("Cannot insert configuration entries from database.", exception);
                throw new ConfigurationException("Cannot insert configuration entries from database.", exception);
            }
            catch (Exception ex)
            {
                // Non-SQL failures, such as a null entry in the list, are rolled back and wrapped
                // the same way.
                if (transaction != null)
                {
                    transaction.Rollback();
                }

                Logger.Log.Fatal("Cannot insert configuration entries from database.", ex);
                throw new ConfigurationException("Cannot insert configuration entries from database.", ex);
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
        /// Works like the first overload but always writes at least one row: with an empty list it
        /// writes defaultName and defaultValue under this provider's own domain.
        /// </summary>
        public void Save(IList<IConfigurationEntry> entries, String defaultName, String defaultValue)
        {
            SqlConnection connection = null;
            SqlTransaction transaction = null;
            try
            {
                connection = new SqlConnection(this.connectionString);

                SqlCommand command = connection.CreateCommand();

                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "sp_posSetSistemskaKonfiguracija";

                connection.Open();

                transaction = connection.BeginTransaction();

                command.Transaction = transaction;

                foreach (IConfigurationEntry entry in entries)
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@Tip", entry.Domain);
                    command.Parameters.AddWithValue("@Naziv", entry.Name);
                    command.Parameters.AddWithValue("@Vrednost", entry.Value);

                    command.ExecuteNonQuery();
                }

                // No Clear is needed here, because with an empty list the loop never ran and the
                // parameter collection is still empty.
                if (entries.Count == 0)
                {
                    command.Parameters.AddWithValue("@Tip", this.domain);
                    command.Parameters.AddWithValue("@Naziv", defaultName);
                    command.Parameters.AddWithValue("@Vrednost", defaultValue);
                    command.ExecuteNonQuery();
                }

                transaction.Commit();

            }
            catch (SqlException exception)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }

                Logger.Log.Fatal("Cannot insert configuration entries from database.", exception);
                throw new ConfigurationException("Cannot insert configuration entries from database.", exception);
            }
            catch (Exception ex)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }

                Logger.Log.Fatal("Cannot insert configuration entries from database.", ex);
                throw new ConfigurationException("Cannot insert configuration entries from database.", ex);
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
    }
}
