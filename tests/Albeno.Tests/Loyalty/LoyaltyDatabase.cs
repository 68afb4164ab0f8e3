using System;
using System.Data.SqlClient;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Albeno.Tests.Loyalty
{
    /// <summary>The SQL Server stand-in on a free port, with a live file of its own, as the loyalty clients' database.</summary>
    internal sealed class LoyaltyDatabase : IDisposable
    {
        private readonly string live = Path.Combine(Path.GetTempPath(), "loyalty-" + Guid.NewGuid().ToString("N") + ".json");

        internal StandIns.SqlServer.SqlServer Server { get; }

        /// <param name="seed">changes the seed's text before the stand-in reads it</param>
        internal LoyaltyDatabase(Func<string, string> seed = null)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            if (seed != null) File.WriteAllText(live, seed(File.ReadAllText(Path.Combine(dir, "SqlServerData.json"))));
            Server = new StandIns.SqlServer.SqlServer(0, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
        }

        internal string ConnectionString => "Data Source=127.0.0.1," + Server.Port + ";Initial Catalog=hubie_pos;User ID=sa;Password=pos";

        /// <summary>The rows of a table as the stand-in last wrote them.</summary>
        internal JArray Rows(string table) => (JArray)JObject.Parse(File.ReadAllText(live))[table]["rows"];

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            Server.Stop();
            File.Delete(live);
        }
    }
}
