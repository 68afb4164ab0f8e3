/*
 * Executes raw SQL text against a database server. The scalar method uses a fixed default catalog
 * on the server named at construction and returns the first column of the first row. The data set
 * method fills a DataSet through a connection string the caller supplies. Neither method throws to
 * its caller: the scalar path returns the exception message in place of a value, and the data set
 * path logs the error and returns an empty set.
 */
using System.Data;
using System.Data.SqlClient;
using ILogger = log4net.ILog;
using Albeno.Pos;

namespace Albeno.Pos.Hosts
{
    internal class VratiPodatakExecuteTextSql : IVratiPodatakExecuteTextWebServiceGenerator 
    {
        /// <summary>
        /// Holds only the server name; the rest of the connection string is added on each call.
        /// </summary>
        private readonly string connectionstring;
        
        internal VratiPodatakExecuteTextSql(string hostInit)
        {
            this.connectionstring = hostInit;
        }
        
        public object VratiPodatakExecuteText(string executeText)
        {
            object _return = null;
            
            SqlConnection cn = new SqlConnection();
            try
            {
                cn.ConnectionString = "data source=" + connectionstring + ";initial catalog=hubie_pos;user id=posnet;password=YOUR_PASSWORD";

                using (SqlCommand cmd = new SqlCommand(executeText, cn))
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandTimeout = 2147483646;

                    if (cn.State != System.Data.ConnectionState.Open)
                    {
                        cn.Open();
                    }

                    _return = cmd.ExecuteScalar();
                }
            }
            catch (System.Exception ex)
            {
                // On failure the message string becomes the result, which by type looks the same
                // as a string value returned by the query.
                _return = ex.Message;
            }
            finally
            {
                // Closes the connection only if it is still open, then disposes it, even when Open
                // or ExecuteScalar threw.
                if (cn.State != System.Data.ConnectionState.Closed)
                {
                    cn.Close();
                }
                cn.Dispose();
            }
            
            return _return;
        }

        public DataSet GetDataSetExeTextConnectionString(string executeText, string xConnectionString)
        {
            DataSet _return = new DataSet();
            SqlDataAdapter da = new SqlDataAdapter();
            SqlConnection cn = new SqlConnection();

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Execute command text /GetDataSetExeTextConnectionString/: {0}", executeText);
            }
            try
            {
                cn.ConnectionString = xConnectionString;

                using (SqlCommand cmd = new SqlCommand(executeText, cn))
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandTimeout = 2147483646;

                    SqlParameter returnValue = cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int);
                    returnValue.Direction = ParameterDirection.ReturnValue;

                    da.SelectCommand = cmd;
                    da.Fill(_return);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log.Error(string.Format("ERROR on /GetDataSetExeTextConnectionString/: {0}", executeText), ex);
                // Replaces any partly filled set, so callers receive an empty one on error.
                _return = new DataSet();
            }
            finally
            {
                da.Dispose();
                cn.Dispose();
            }
            return _return;
        }
    }
}
