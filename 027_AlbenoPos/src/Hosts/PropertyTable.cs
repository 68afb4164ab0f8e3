using Microsoft.Deployment.WindowsInstaller;

namespace Albeno.Pos.Hosts
{
    public class PropertyTable
    {
        /// <summary>
        /// Returns null when the property is missing, because ExecuteScalar returns no string for
        /// it.
        /// </summary>
        public static string Get(string msi, string name)
        {
            string value;

            using (Database db = new Database(msi))
            using (Record record = new Record(name))
            {
                value = db.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = ?", record) as string;
            }

            return value;
        }

        /// <summary>
        /// Writes straight into the MSI file. A missing property matches no row, so nothing is
        /// added.
        /// </summary>
        public static void Set(string msi, string name, string value)
        {
            using (Database db = new Database(msi, DatabaseOpenMode.Direct))
            using (Record record = new Record(value, name))
            {
                // Record fields bind to the ? placeholders in order, so the value comes first and
                // the name second.
                db.Execute("UPDATE `Property` SET `Value` = ? WHERE `Property` = ?", record);
            }
        }
    }
}
