/*
 * Runs a stored procedure on the local database and returns its integer return value, or -1 if
 * anything throws. The connection string is read from the POS configuration once and cached in a
 * static field.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Agent
{
	class Sql
	{
		private static string _getConnectionString = string.Empty;

		public Sql()
		{
		}

		public static object GetRetVal(string storedProcedure, object[,] vrednost)
		{
			object retVal = 0;
			// Length of a two-dimensional array counts every cell, so halving it gives the row
			// count; a 3 by 2 array yields 3 parameters, each row holding a name and a value.
			int brojParimetara = vrednost.Length / 2;
			SqlConnection conn = new SqlConnection();

			try
			{
				conn.ConnectionString = GetConnectionString();
				using (SqlCommand cmd = new SqlCommand(storedProcedure, conn))
				{
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandTimeout = 2147483646;
					if (conn.State != ConnectionState.Open) conn.Open();

					SqlParameter returnValue = cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int);
					returnValue.Direction = ParameterDirection.ReturnValue;

					for (int i = 0; i < brojParimetara; i++)
					{
						SqlParameter param = cmd.Parameters.Add(vrednost[i, 0].ToString(), VratiVrednostParametra(vrednost[i, 1]));
						// A null value is sent as DBNull and typed NVarChar.
						param.Value = vrednost[i, 1] ?? DBNull.Value;
					}

					cmd.ExecuteNonQuery();
					retVal = Convert.ToInt32(returnValue.Value);
				}
			}

			catch (Exception)
			{
				retVal = -1;
			}
			finally
			{
				if (conn.State != ConnectionState.Closed)
				{
					conn.Close();
				}
				conn.Dispose();
			}
			return retVal;
		}

		/// <summary>
		/// Maps the runtime type of the value to a SqlDbType; any other type, including null, maps
		/// to NVarChar.
		/// </summary>
		private static SqlDbType VratiVrednostParametra(object o)
		{
			if (o is int)
				return SqlDbType.Int;
			else if (o is long)
				return SqlDbType.BigInt;
			else if (o is Int16)
				return SqlDbType.SmallInt;
			else if (o is DateTime)
				return SqlDbType.DateTime;
			else if (o is String)
				return SqlDbType.NVarChar;
			else if (o is Boolean)
				return SqlDbType.Bit;
			else if (o is decimal)
				return SqlDbType.Decimal;
			else
				return SqlDbType.NVarChar;
		}

		private static string GetConnectionString()
		{
			if (_getConnectionString == string.Empty)
				_getConnectionString = new PosConfigurationManagerFactory().Create().Get().LocalDatabaseConnectionString;

			return _getConnectionString;
		}
	}
}
