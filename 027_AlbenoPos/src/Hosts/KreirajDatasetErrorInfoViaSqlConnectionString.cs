/*
 * Runs a named stored procedure over a direct SQL connection built from the configured server
 * instance and a catalog, filling a DataSetErrorInfo with its result tables. Nothing is attempted
 * while the back-office flag is off. This class clears that flag on severity-20 SQL errors and on
 * any non-SQL exception, so after such a failure later calls return at once until the flag is set
 * again elsewhere. Each parameter's SQL type is inferred from the runtime type of its value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ILogger = log4net.ILog;
using Albeno.Pos;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Hosts
{
    internal class KreirajDatasetErrorInfoViaSqlConnectionString : IKreirajDatasetErrorInfoPodaciGenerator
    {
        private IPosConfiguration posConfiguration;

        internal KreirajDatasetErrorInfoViaSqlConnectionString(Albeno.Pos.Configuration.IPosConfiguration posConfiguration)
        {
            this.posConfiguration = posConfiguration;

            if (posConfiguration == null)
            {
                this.posConfiguration = new Albeno.Pos.Configuration.PosConfigurationManagerFactory().Create().Get();
            }
        }

        public DataSetErrorInfo KreirajDatasetErrorInfoPodaci(string StoredProcedure, object[,] vrednost, bool xPraznimDataSet, string imeBaze)
        {
            DataSetErrorInfo dataset_return = new DataSetErrorInfo();

            // Returns an empty set with no error message or state, so only the log records that
            // the call was skipped.
            if (!Albeno.Pos.SCO.Configuration.BackOfficeExists)
            {
                Logger.Log.Warn("Communication with back-office does not exist. Calling procedure failed (" + StoredProcedure + ")");
                return dataset_return;
            }

            int pms = (int)(vrednost.Length / 2);

            SqlDataAdapter da = new SqlDataAdapter();
            SqlConnection cn = new SqlConnection();

            // An empty imeBaze falls back to the fixed default catalog. A null one throws here,
            // outside the try block, so the exception reaches the caller.
            string catalog = (imeBaze.Length == 0 ? "hubie_pos" : imeBaze);
            if (posConfiguration == null)
            {
                posConfiguration = new Albeno.Pos.Configuration.PosConfigurationManagerFactory().Create().Get();
            }

            string hostserver = this.posConfiguration.Server.InstanceName;
            try
            {
                // The connection string is assembled from the instance name and catalog with a
                // fixed login. The adapter's Fill opens and closes the connection itself.
                cn.ConnectionString = "data source=" + hostserver + ";initial catalog=" + catalog + ";user id=posnet;password=YOUR_PASSWORD";

                using (SqlCommand cmd = new SqlCommand(StoredProcedure, cn))
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    // Nearly Int32.MaxValue seconds, so the procedure effectively never times out.
                    cmd.CommandTimeout = 2147483646;

                    SqlParameter returnValue = cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int);
                    returnValue.Direction = ParameterDirection.ReturnValue;

                    for (int i = 0; i < pms; i++)
                    {
                        // Each name is used exactly as given, so it must match the procedure's
                        // parameter name. The type comes from vratiVrednostParametra: an int value
                        // maps to Int, while a double falls back to NVarChar.
                        cmd.Parameters.Add(vrednost[i,0].ToString(), vratiVrednostParametra(vrednost[i, 1])).Value = vrednost[i, 1];
                    }

                    da.SelectCommand = cmd;
                    // Adds one table to the set for each result set the procedure returns.
                    da.Fill(dataset_return);
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                if (xPraznimDataSet)
                {
                    dataset_return = new DataSetErrorInfo();
                }

                dataset_return.ErrorMessage = ex.Message;

                // Maps by severity of the first error: 18 gives Dialog, 20 also clears the
                // back-office flag and gives System, and 11 gives System with the message template
                // formatted with host server and catalog. Anything else gives Normal.
                if (ex.Errors[0].Class == 18)
                {
                    dataset_return.ErrorState = ErrorState.Dialog;
                }
                else if (ex.Errors[0].Class == 20)
                {
                    Albeno.Pos.SCO.Configuration.SetValueBackOfficeExists(false);
                    dataset_return.ErrorState = ErrorState.System;
                }
                else if (ex.Errors[0].Class == 11)
                {
                    dataset_return.ErrorState = ErrorState.System;
                    dataset_return.ErrorMessage = string.Format(UI.Strings.List[682], hostserver, imeBaze);
                }
                else
                {
                    dataset_return.ErrorState = ErrorState.Normal;
                }

                Logger.Log.ErrorFormat(ex.Message);
            }
            catch (System.Exception ex)
            {
                if (xPraznimDataSet)
                {
                    dataset_return = new DataSetErrorInfo();
                }

                dataset_return.ErrorMessage = ex.Message;
                Albeno.Pos.SCO.Configuration.SetValueBackOfficeExists(false);
                Logger.Log.ErrorFormat(dataset_return.ErrorMessage);
            }
            finally
            {
                da.Dispose();
                cn.Dispose();
            }

            return dataset_return;
        }
    
        /// <summary>
        /// Maps a value's runtime type to a SqlDbType. Null and unlisted types, such as double or
        /// Guid, fall through to NVarChar.
        /// </summary>
        private static SqlDbType vratiVrednostParametra(object o)
        {
            if (o is int) return SqlDbType.Int;
            if (o is long) return SqlDbType.BigInt;
            if (o is System.Int16) return SqlDbType.SmallInt;
            if (o is System.DateTime) return SqlDbType.DateTime;
            if (o is string) return SqlDbType.NVarChar;
            if (o is System.Boolean) return SqlDbType.Bit;
            if (o is decimal) return SqlDbType.Decimal;

            return SqlDbType.NVarChar;
        }
    }
}
