/*
 * Keeps a parsed connection string so the database name can be swapped and the updated string read
 * back.
 */
using System.Data.SqlClient;

namespace ESIR_API.Hosts
{
    internal class SqlConnectionManager : ISqlConnectionManager
    {
        private SqlConnectionStringBuilder conStr;

        internal SqlConnectionManager(string connectionString)
        {
            conStr = new SqlConnectionStringBuilder(connectionString);
        }

        public void ChangeInitialCatalog(string initialCatalog)
        {
            // The change applies to every later read of GetConnectionString.
            conStr.InitialCatalog = initialCatalog;
        }

        public string GetConnectionString
        {
            get
            {
                return conStr.ConnectionString;
            }
        }
    }
}
