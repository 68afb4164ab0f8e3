// Stand-in for WiX's Microsoft.Deployment.WindowsInstaller (DTF), which no package registry serves:
// the members the till's PropertyTable calls (Database, Record, DatabaseOpenMode, ExecuteScalar,
// Execute). It works on the MSI file through msitools (Debian package msitools): a single-key SELECT
// reads the table that `msiinfo export` prints, any other statement runs through `msibuild -q`.
// Compiled into 027 (Albeno.Pos.csproj, Compile Include); without msitools every statement throws.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum DatabaseOpenMode
    {
        ReadOnly = 0,
        Transact = 1,
        Direct = 2,
        Create = 3,
        CreateDirect = 4
    }

    public class InstallerException : Exception
    {
        public InstallerException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The values bound, in order, to the ? placeholders of a statement.
    /// </summary>
    public class Record : IDisposable
    {
        private readonly object[] fields;

        public Record(params object[] fields)
        {
            this.fields = fields ?? new object[0];
        }

        internal object[] Fields
        {
            get { return fields; }
        }

        public void Dispose()
        {
        }
    }

    public class Database : IDisposable
    {
        private static readonly Regex SelectByKey = new Regex(@"^\s*SELECT\s+`?(\w+)`?\s+FROM\s+`?(\w+)`?\s+WHERE\s+`?(\w+)`?\s*=\s*\?\s*$", RegexOptions.IgnoreCase);

        private readonly string path;
        private readonly DatabaseOpenMode mode;

        public Database(string filePath) : this(filePath, DatabaseOpenMode.ReadOnly)
        {
        }

        public Database(string filePath, DatabaseOpenMode mode)
        {
            // msitools open the file by its path as the file system knows it (the till builds it with backslashes).
            this.path = System.IO.Path.DirectorySeparatorChar == '/' ? filePath.Replace('\\', '/') : filePath;
            this.mode = mode;
        }

        /// <summary>
        /// The first column of the first row the query returns, or null when no row matches.
        /// </summary>
        public object ExecuteScalar(string sql, Record record)
        {
            Match match = SelectByKey.Match(sql);
            if (!match.Success)
                throw new InstallerException("Only a SELECT of one column by one key is supported here: " + sql);

            string[] lines = Run("msiinfo", "export", path, match.Groups[2].Value).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            string[] columns = lines[0].Split('\t');
            int value = Array.IndexOf(columns, match.Groups[1].Value);
            int key = Array.IndexOf(columns, match.Groups[3].Value);
            if (value < 0 || key < 0)
                throw new InstallerException("No such column in " + match.Groups[2].Value + ": " + sql);

            string wanted = Convert.ToString(record.Fields[0]);
            // The export starts with three header lines: names, types, table and keys.
            for (int i = 3; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split('\t');
                if (cells.Length > Math.Max(value, key) && cells[key] == wanted)
                    return cells[value];
            }
            return null;
        }

        public void Execute(string sql, Record record)
        {
            if (mode == DatabaseOpenMode.ReadOnly)
                throw new InstallerException("The database is open read-only.");

            StringBuilder bound = new StringBuilder();
            int next = 0;
            foreach (char c in sql)
            {
                if (c == '?')
                    bound.Append("'").Append(Convert.ToString(record.Fields[next++]).Replace("'", "''")).Append("'");
                else
                    bound.Append(c);
            }
            Run("msibuild", path, "-q", bound.ToString());
        }

        public void Dispose()
        {
        }

        private static string Run(string tool, params string[] arguments)
        {
            List<string> quoted = new List<string>();
            foreach (string argument in arguments)
                quoted.Add("\"" + argument.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");

            ProcessStartInfo start = new ProcessStartInfo(tool, string.Join(" ", quoted.ToArray()));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            try
            {
                using (Process process = Process.Start(start))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new InstallerException(tool + ": " + error.Trim());
                    return output;
                }
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new InstallerException(tool + " (msitools) is not installed: " + e.Message);
            }
        }
    }
}
