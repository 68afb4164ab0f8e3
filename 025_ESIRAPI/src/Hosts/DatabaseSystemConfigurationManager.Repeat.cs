/*
 * Reads and writes named configuration values through stored procedures, and each call opens its
 * own SqlConnection from the stored connection string. The typed getters and setters convert to
 * and from the string form passed through GetValue and SetValue, which send the domain field as
 * @Tip. SetValueCustom lets the caller choose @Tip instead. Clear runs the delete procedure for
 * the domain and then writes one entry back. SqlException is logged as fatal and rethrown wrapped
 * in ConfigurationException, while other exceptions pass through unwrapped.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace ESIR_API.Hosts
{
	/// <summary>
	/// Reads and writes system configuration entries in the database.
	/// </summary>
	public class DatabaseSystemConfigurationManager
	{
		/// <summary>
		/// Configuration connection string.
		/// </summary>
		private readonly string connectionString;

		/// <summary>
		/// Constant configuration domain that we are using.
		/// </summary>
		private int domain = 1;

		/// <summary>
		/// Ctor.
		/// </summary>
		public DatabaseSystemConfigurationManager(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>
		/// Gets a single Int32 from configuration.
		/// </summary>
		public int GetInt32(string name)
		{
			// A missing entry yields -1, which cannot be told apart from a stored -1. A
			// non-numeric stored value makes Convert.ToInt32 throw FormatException, which is not
			// wrapped.
			int retval = -1;
			string valueString = GetValue(name);
			if (valueString != null)
			{
				retval = Convert.ToInt32(valueString);
			}
			return retval;
		}

		public void SetInt32(string name, int value)
		{
			SetValue(name, value.ToString());
		}

		/// <summary>
		/// Gets a single Int64 from configuration.
		/// </summary>
		public long GetInt64(string name)
		{
			long retval = -1;
			string valueString = GetValue(name);
			if (valueString != null)
			{
				retval = Convert.ToInt64(valueString);
			}
			return retval;
		}

		public void SetInt64(string name, long value)
		{
			SetValue(name, value.ToString());
		}

		/// <summary>
		/// Gets a single string from configuration.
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
		/// Gets a single DateTime from configuration.
		/// </summary>
		public DateTime GetDateTime(string name)
		{
			// A missing entry yields DateTime.MinValue, and the stored text is parsed by
			// Convert.ToDateTime using the current culture.
			DateTime retval = DateTime.MinValue;
			string valueString = GetValue(name);
			if (valueString != null)
			{
				retval = Convert.ToDateTime(valueString);
			}
			return retval;
		}

		public void SetDateTime(string name, DateTime value)
		{
			// The unquoted T is not a format specifier, so it appears as a literal letter between
			// the date part and the time part.
			SetValue(name, value.ToString("yyyy.MM.ddTHH:mm:ss"));
		}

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
				// This runs after the delete succeeds and opens a second connection of its own. A
				// failure there arrives as the ConfigurationException already thrown by SetValue,
				// which the catch below does not catch.
				this.SetString("005", "0");
			}
			catch (SqlException ex)
			{
				Logger.Log.Fatal("Cannot write configuration entry from database.", ex);
				throw new ConfigurationException("Cannot write configuration entry to the database.", ex);
			}
			finally
			{
				// Close is needed only when the failure came after Open, and a connection that was
				// never opened is left as it is.
				if (connection != null && connection.State == ConnectionState.Open) { connection.Close(); }
			}
		}

		/// <summary>
		/// Gets a configuration entry's value.
		/// </summary> 
		private string GetValue(string name)
		{
			string value;
			SqlConnection connection = null;
			try
			{
				connection = new SqlConnection(connectionString);
				SqlCommand command = connection.CreateCommand();
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = "sp_posGetSistemskaKonfiguracija";

				command.Parameters.AddWithValue("@Tip", domain);
				command.Parameters.AddWithValue("@Naziv", name);

				SqlDataAdapter da = new SqlDataAdapter(command);
				DataSet ds = new DataSet();
				// Fill opens the closed connection itself and closes it again when it is done, so
				// the connection is not open on the normal path.
				da.Fill(ds);
				connection.Close();

				// No result set, or an empty one, means the entry does not exist, and the typed
				// getters turn that into their default values.
				if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
				{
					return null;
				}
				// Only the Vrednost column of the first row is read, and a database NULL there
				// becomes an empty string, not null.
				value = ds.Tables[0].Rows[0]["Vrednost"].ToString();
			}
			catch (SqlException ex)
			{
				Logger.Log.Fatal("Cannot read configuration entry from database.", ex);
				throw new ConfigurationException("Cannot read configuration entry from database.", ex);
			}
			finally
			{
				if (connection != null && connection.State == ConnectionState.Open) { connection.Close(); }
			}
			return value;
		}

		/// <summary>
		/// Sets a configuration entry's value.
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
			catch (SqlException ex)
			{
				Logger.Log.Fatal("Cannot write configuration entry from database.", ex);
				throw new ConfigurationException("Cannot write configuration entry to the database.", ex);
			}
			finally
			{
				if (connection != null && connection.State == ConnectionState.Open) { connection.Close(); }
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
			catch (SqlException ex)
			{
				Logger.Log.Fatal("Cannot write configuration entry from database.", ex);
				throw new ConfigurationException("Cannot write configuration entry to the database.", ex);
			}
			finally
			{
				if (connection != null && connection.State == ConnectionState.Open) { connection.Close(); }
			}
		}
	}
}
