// Stand-in for Microsoft SQL Server, not part of the product: the tables (seeded from SqlServerData.json,
// kept in memory, written back to a live copy) and the map (SqlServerProcedures.map) that says what each
// procedure or SQL text does with them. No SQL is parsed: a text is only matched against the map.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StandIns.SqlServer
{
    internal sealed class Column
    {
        public string Name;
        public string Declaration;
        public SqlType Type;
        public bool Identity;
    }

    internal sealed class Table
    {
        public string Name;
        public List<Column> Columns = new List<Column>();
        public List<object[]> Rows = new List<object[]>();

        public int Index(string column)
        {
            int i = Columns.FindIndex(c => c.Name.Equals(column, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new SqlError(207, "Invalid column name '" + column + "' in table " + Name + ".");
            return i;
        }
    }

    /// <summary>An error the stand-in sends back as a TDS ERROR token.</summary>
    internal sealed class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    /// <summary>One result set: columns (name and type) and rows.</summary>
    internal sealed class ResultSet
    {
        public List<KeyValuePair<string, SqlType>> Columns = new List<KeyValuePair<string, SqlType>>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>What a call produced: result sets, rows touched, return status, variables.</summary>
    internal sealed class CallResult
    {
        public List<object> Items = new List<object>();   // ResultSet, or int (rows written)
        public int Status;
        public bool Wrote;
    }

    internal sealed class Statement
    {
        public string Verb, Table, Line;
        public List<KeyValuePair<string, string>> Where = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<string, string>> Set = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<string, string>> Into = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<string, string>> When = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<string, string>> Return;   // column or max(column), alias
        public string Else, Status;
    }

    internal sealed class Engine
    {
        private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<Statement>> map = new Dictionary<string, List<Statement>>(StringComparer.OrdinalIgnoreCase);
        private readonly string liveFile;
        private Dictionary<string, List<object[]>> snapshot;

        public Engine(string dataFile, string mapFile, string liveFile)
        {
            this.liveFile = liveFile;
            Load(File.Exists(liveFile) ? liveFile : dataFile);
            int number = 0;
            foreach (string raw in File.ReadAllLines(mapFile))
            {
                number++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int arrow = line.IndexOf("=>", StringComparison.Ordinal);
                if (arrow < 0) throw new FormatException(mapFile + ":" + number + ": no '=>' in: " + line);
                string key = Fold(line.Substring(0, arrow));
                if (!map.TryGetValue(key, out var list)) map[key] = list = new List<Statement>();
                list.Add(ParseStatement(line.Substring(arrow + 2), mapFile + ":" + number));
            }
        }

        /// <summary>Folds white space (and case) so that texts match however the caller lays them out.</summary>
        public static string Fold(string text) => Regex.Replace(text, @"\s+", " ").Trim().TrimEnd(';').Trim().ToLowerInvariant();

        private void Load(string file)
        {
            // Top level: tables, or groups of tables (one group per part, so parts add tables apart).
            var root = JObject.Parse(File.ReadAllText(file)).Properties();
            foreach (var t in root.Where(p => p.Value["columns"] != null).Concat(root.Where(p => p.Value["columns"] == null).SelectMany(g => ((JObject)g.Value).Properties())))
            {
                var table = new Table { Name = t.Name };
                foreach (string c in t.Value["columns"].Values<string>())
                {
                    string[] p = c.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    table.Columns.Add(new Column { Name = p[0], Declaration = p[1], Type = SqlType.Parse(p[1]), Identity = p.Length > 2 && p[2] == "identity" });
                }
                // A row is an array in column order, or an object by column name (missing ones are NULL).
                foreach (JToken row in t.Value["rows"])
                {
                    table.Rows.Add(table.Columns.Select((c, i) => c.Type.Coerce((row is JArray a ? (i < a.Count ? a[i] : null) : row[c.Name]) is JValue v ? v.Value : null)).ToArray());
                }
                tables[t.Name] = table;
            }
        }

        private void Save()
        {
            var root = new JObject();
            foreach (var t in tables.Values)
            {
                root[t.Name] = new JObject
                {
                    ["columns"] = new JArray(t.Columns.Select(c => c.Name + " " + c.Declaration + (c.Identity ? " identity" : ""))),
                    ["rows"] = new JArray(t.Rows.Select(r => new JArray(r.Select(v => v is DateTime d ? d.ToString("s") : v is Guid g ? g.ToString() : v))))
                };
            }
            File.WriteAllText(liveFile, root.ToString(Newtonsoft.Json.Formatting.Indented));
        }

        private static Statement ParseStatement(string text, string where)
        {
            var tokens = Regex.Matches(text, @"(?:'[^']*'|[^\s,'])+").Cast<Match>().Select(m => m.Value).ToList();
            if (tokens.Count == 0) throw new FormatException(where + ": empty statement");
            var s = new Statement { Verb = tokens[0].ToLowerInvariant(), Line = where };
            int i = 1;
            if (s.Verb == "status") { s.Status = tokens[1]; return s; }
            if (s.Verb == "call") { s.Table = text.Trim().Substring(4).Trim(); return s; }
            if (!new[] { "select", "insert", "update", "delete", "upsert" }.Contains(s.Verb)) throw new FormatException(where + ": unknown verb " + tokens[0]);
            s.Table = tokens[i++];
            List<KeyValuePair<string, string>> clause = null;
            for (; i < tokens.Count; i++)
            {
                string tk = tokens[i];
                switch (tk.ToLowerInvariant())
                {
                    case "where": clause = s.Where; continue;
                    case "set": clause = s.Set; continue;
                    case "into": clause = s.Into; continue;
                    case "when": clause = s.When; continue;
                    case "return": clause = s.Return = new List<KeyValuePair<string, string>>(); continue;
                    case "else": s.Else = tokens[++i]; continue;
                    case "status": s.Status = tokens[++i]; continue;
                }
                if (clause == null) throw new FormatException(where + ": '" + tk + "' outside a clause");
                int eq = clause == s.Return ? tk.IndexOf(':') : clause == s.Where ? tk.IndexOfAny(new[] { '=', '>', '<', '~', '%' }) : tk.IndexOf('=');
                if (clause == s.Return) clause.Add(new KeyValuePair<string, string>(eq < 0 ? tk : tk.Substring(0, eq), eq < 0 ? tk : tk.Substring(eq + 1)));
                else if (eq < 0) throw new FormatException(where + ": expected NAME=VALUE, got " + tk);
                else clause.Add(new KeyValuePair<string, string>(tk.Substring(0, tk[eq] == '=' ? eq : eq + 1), tk.Substring(eq + 1)));
            }
            return s;
        }

        /// <summary>Runs a procedure or SQL text from the map. vars holds the parameters by name
        /// (with '@'); variables set with "into" are left in it for the output parameters.</summary>
        public CallResult Execute(string name, Dictionary<string, object> vars)
        {
            var result = new CallResult();
            Run(name, vars, result);
            if (result.Wrote && snapshot == null) Save();
            return result;
        }

        private static SqlError Missing(string name) => name.IndexOf(' ') < 0
            ? new SqlError(2812, "Could not find stored procedure '" + name + "'. (stand-in SQL Server: not in SqlServerProcedures.map)")
            : new SqlError(50000, "Stand-in SQL Server: this SQL text is not in SqlServerProcedures.map: " + Regex.Replace(name, @"\s+", " ").Trim());

        /// <summary>Runs the statements of one map name; false when an "else" ended the call.</summary>
        private bool Run(string name, Dictionary<string, object> vars, CallResult result)
        {
            if (!map.TryGetValue(Fold(name), out var statements)) throw Missing(name);
            foreach (var s in statements)
            {
                if (s.Verb == "status") { result.Status = Convert.ToInt32(Value(s.Status, vars), CultureInfo.InvariantCulture); continue; }
                if (s.Verb == "call") { if (!Run(s.Table, vars, result)) return false; continue; }
                if (s.When.Any(w => !Matches(Value(w.Key, vars), w.Value, vars))) continue;
                if (!tables.TryGetValue(s.Table, out var table)) throw new SqlError(208, "Invalid object name '" + s.Table + "' (" + s.Line + ").");
                var rows = table.Rows.Where(r => s.Where.All(w => Matches(r[table.Index(w.Key.TrimEnd('>', '<', '~', '%'))], w.Value, vars, w.Key[w.Key.Length - 1]))).ToList();
                object[] first = rows.FirstOrDefault();
                switch (s.Verb)
                {
                    case "select":
                        if (s.Return != null) result.Items.Add(Select(table, rows, s.Return, vars));
                        break;
                    case "delete":
                        table.Rows.RemoveAll(rows.Contains);
                        result.Items.Add(rows.Count);
                        break;
                    case "update":
                        foreach (var r in rows) Assign(table, r, s.Set, vars);
                        result.Items.Add(rows.Count);
                        break;
                    case "insert":
                    case "upsert":
                        if (s.Verb == "upsert" && rows.Count > 0) goto case "update";
                        first = new object[table.Columns.Count];
                        for (int c = 0; c < first.Length; c++)
                        {
                            if (table.Columns[c].Identity) first[c] = table.Columns[c].Type.Coerce(table.Rows.Select(r => Convert.ToInt64(r[c] ?? 0L)).DefaultIfEmpty(0L).Max() + 1);
                        }
                        Assign(table, first, s.Where.Concat(s.Set), vars);
                        table.Rows.Add(first);
                        rows = new List<object[]> { first };
                        result.Items.Add(1);
                        break;
                }
                result.Wrote |= s.Verb != "select";
                if (rows.Count == 0 && s.Else != null)
                {
                    // else 'text': the procedure raises that error (a card that the back office does not know).
                    if (s.Else.StartsWith("'")) throw new SqlError(50000, (string)Value(s.Else, vars));
                    result.Status = Convert.ToInt32(Value(s.Else, vars), CultureInfo.InvariantCulture);
                    return false;
                }
                if (first != null) foreach (var v in s.Into) vars[v.Key] = first[table.Index(v.Value)];
                if (s.Status != null) result.Status = Convert.ToInt32(Value(s.Status, vars), CultureInfo.InvariantCulture);
            }
            return true;
        }

        private static ResultSet Select(Table table, List<object[]> rows, List<KeyValuePair<string, string>> columns, Dictionary<string, object> vars)
        {
            var set = new ResultSet();
            // max(C), sum(C) and count(C) aggregate the selected rows, grouped by the plain columns beside them.
            Func<string, bool> isCount = k => k.StartsWith("count(", StringComparison.OrdinalIgnoreCase);
            Func<string, bool> isAggregate = k => k.StartsWith("max(", StringComparison.OrdinalIgnoreCase) || k.StartsWith("sum(", StringComparison.OrdinalIgnoreCase) || isCount(k);
            Func<string, string> column = k => isAggregate(k) ? k.Substring(k.IndexOf('(') + 1).TrimEnd(')') : k;
            var aggregate = columns.Any(c => isAggregate(c.Key));
            DateTime now = DateTime.Now;
            foreach (var c in columns)
            {
                string col = column(c.Key);
                set.Columns.Add(new KeyValuePair<string, SqlType>(c.Value, IsNow(col) ? SqlType.Parse("datetime") : isCount(c.Key) ? SqlType.Parse("int") : IsValue(col) ? TypeOf(Value(col, vars)) : table.Columns[table.Index(col)].Type));
            }
            if (aggregate)
            {
                var keys = columns.Select((c, i) => i).Where(i => !isAggregate(columns[i].Key)).ToList();
                var groups = rows.GroupBy(r => string.Join("\u0001", keys.Select(i => Convert.ToString(IsNow(columns[i].Key) ? now : r[table.Index(columns[i].Key)], CultureInfo.InvariantCulture))))
                    .Select(g => g.ToList()).ToList();
                // Without group columns there is one row, with 0 for an aggregate over no rows.
                if (keys.Count == 0 && groups.Count == 0) groups.Add(new List<object[]>());
                foreach (var g in groups)
                    set.Rows.Add(columns.Select((c, i) =>
                    {
                        if (!isAggregate(c.Key)) return IsNow(c.Key) ? now : g[0][table.Index(c.Key)];
                        var values = g.Select(r => r[table.Index(column(c.Key))]).Where(v => v != null);
                        if (isCount(c.Key)) return values.Count();
                        return c.Key.StartsWith("sum(", StringComparison.OrdinalIgnoreCase)
                            ? set.Columns[i].Value.Coerce(values.Select(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)).Sum())
                            : values.DefaultIfEmpty(set.Columns[i].Value.Coerce(0)).Max();
                    }).ToArray());
            }
            else
            {
                foreach (var r in rows) set.Rows.Add(columns.Select(c => IsNow(c.Key) ? now : IsValue(c.Key) ? Value(c.Key, vars) : r[table.Index(c.Key)]).ToArray());
            }
            return set;
        }

        // A returned @variable or number is that value on each row, in the type the caller sent it (a number in the map: decimal).
        private static bool IsValue(string column) => column.StartsWith("@") || char.IsDigit(column[0]);

        private static SqlType TypeOf(object v) => SqlType.Parse(v is int ? "int" : v is long ? "bigint" : v is short ? "smallint" : v is decimal ? "decimal(18,2)"
            : v is DateTime ? "datetime" : v is Guid ? "uniqueidentifier" : "nvarchar");

        private static bool IsNow(string column) => column.Equals("now", StringComparison.OrdinalIgnoreCase);

        private static void Assign(Table table, object[] row, IEnumerable<KeyValuePair<string, string>> values, Dictionary<string, object> vars)
        {
            foreach (var v in values)
            {
                int c = table.Index(v.Key);
                SqlType type = table.Columns[c].Type;
                object value = type.Coerce(Value(v.Value, vars));
                // A decimal column keeps its scale's places, rounded as SQL Server stores a value there (1.235 × 149.90 in decimal(18,2): 185.13).
                row[c] = value is decimal d && type.Token == 0x6A ? Math.Round(d, type.Scale, MidpointRounding.AwayFromZero) : value;
            }
        }

        /// <summary>A value in the map: @name (a parameter, or a variable set by "into"), 'text',
        /// a number, null, now, today or newid.</summary>
        private static object Value(string token, Dictionary<string, object> vars)
        {
            // a+b (the next receipt number: @BrojRacuna+1) and a*b*... (a line's value: @Kolicina*@ProdajnaCena): the sum of
            // terms, each the product of its factors; null if any is.
            foreach (char op in "+*")
            {
                if (token.IndexOf(op) > 0 && !token.StartsWith("'"))
                {
                    var terms = token.Split(op).Select(term => Value(term, vars)).ToList();
                    if (terms.Contains(null)) return null;
                    var numbers = terms.Select(term => Convert.ToDecimal(term, CultureInfo.InvariantCulture));
                    return op == '+' ? numbers.Sum() : numbers.Aggregate((x, y) => x * y);
                }
            }
            if (token.StartsWith("@")) return vars.TryGetValue(token, out var v) ? v : null;
            if (token.StartsWith("'")) return token.Substring(1, token.Length - 2);
            switch (token.ToLowerInvariant())
            {
                case "null": return null;
                case "now": return DateTime.Now;
                case "today": return DateTime.Today;
                case "newid": return Guid.NewGuid();
            }
            return decimal.Parse(token, CultureInfo.InvariantCulture);
        }

        /// <summary>Equality (or, when op is '>' or '<', order; '~', one of a list; '%', a part of the text) as the map's "where" means it: a parameter
        /// the caller did not send, or sent as NULL, matches every row; strings compare without regard to case.</summary>
        private static bool Matches(object cell, string token, Dictionary<string, object> vars, char op = '=')
        {
            object v = Value(token, vars);
            if (v == null) return token.StartsWith("@") || cell == null;
            if (cell == null) return false;
            if (cell is bool cb) cell = cb ? 1 : 0;
            if (v is bool vb) v = vb ? 1 : 0;
            // C~V: the cell is one of the values listed in V (split at anything not a letter or digit: "4##9##", "1,2").
            if (op == '~')
                return Regex.Split(Convert.ToString(v, CultureInfo.InvariantCulture), "[^0-9A-Za-z_]+").Where(x => x.Length > 0).Any(x => Matches(cell, "'" + x + "'", vars));
            // C%V: the cell's text holds V's (an item's name holds what the cashier searches for).
            if (op == '%')
                return Convert.ToString(cell, CultureInfo.InvariantCulture).IndexOf(Convert.ToString(v, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase) >= 0;
            if (op == '>' || op == '<')
            {
                int order = IsNumber(cell) && IsNumber(v) ? Convert.ToDecimal(cell).CompareTo(Convert.ToDecimal(v))
                    : cell is DateTime cd ? cd.CompareTo(Convert.ToDateTime(v, CultureInfo.InvariantCulture))
                    : string.Compare(Convert.ToString(cell, CultureInfo.InvariantCulture), Convert.ToString(v, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
                return op == '>' ? order > 0 : order < 0;
            }
            if (IsNumber(cell) && IsNumber(v)) return Convert.ToDecimal(cell) == Convert.ToDecimal(v);
            return string.Equals(Convert.ToString(cell, CultureInfo.InvariantCulture), Convert.ToString(v, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsNumber(object v) => v is int || v is long || v is short || v is byte || v is decimal || v is double || v is Enum;

        public void BeginTransaction()
        {
            snapshot = tables.ToDictionary(t => t.Key, t => t.Value.Rows.Select(r => (object[])r.Clone()).ToList());
        }

        public void EndTransaction(bool commit)
        {
            if (snapshot == null) return;
            if (!commit) foreach (var t in snapshot) tables[t.Key].Rows = t.Value;
            snapshot = null;
            Save();
        }
    }
}
