// Stand-in for Microsoft SQL Server, not part of the product: a column or parameter type as TDS
// describes it (TYPE_INFO), with the reading and writing of its values on the wire.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace StandIns.SqlServer
{
    internal sealed class SqlType
    {
        // SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, case-insensitive, sort id 52 (code page 1252).
        public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
        private static readonly Encoding Ansi = Encoding.GetEncoding(1252);

        public byte Token;
        public int Length;
        public byte Precision;
        public byte Scale;
        public byte[] Collation;

        private bool IsPlp => Length == 0xFFFF && (Token == 0xE7 || Token == 0xA7 || Token == 0xA5);
        private bool IsCharType => Token == 0xE7 || Token == 0xEF || Token == 0xA7 || Token == 0xAF || Token == 0x63 || Token == 0x23;

        /// <summary>A type as the data file declares it: int, bigint, smallint, tinyint, bit,
        /// decimal(p,s), money, float, nvarchar, nvarchar(max), varchar, datetime, uniqueidentifier, varbinary.</summary>
        public static SqlType Parse(string declaration)
        {
            string d = declaration.Trim().ToLowerInvariant();
            switch (d)
            {
                case "int": return new SqlType { Token = 0x26, Length = 4 };
                case "bigint": return new SqlType { Token = 0x26, Length = 8 };
                case "smallint": return new SqlType { Token = 0x26, Length = 2 };
                case "tinyint": return new SqlType { Token = 0x26, Length = 1 };
                case "bit": return new SqlType { Token = 0x68, Length = 1 };
                case "money": return new SqlType { Token = 0x6E, Length = 8 };
                case "float": return new SqlType { Token = 0x6D, Length = 8 };
                case "datetime": return new SqlType { Token = 0x6F, Length = 8 };
                case "uniqueidentifier": return new SqlType { Token = 0x24, Length = 16 };
                case "varbinary": return new SqlType { Token = 0xA5, Length = 8000 };
                case "nvarchar": return new SqlType { Token = 0xE7, Length = 8000, Collation = DefaultCollation };
                case "nvarchar(max)": return new SqlType { Token = 0xE7, Length = 0xFFFF, Collation = DefaultCollation };
                case "varchar": return new SqlType { Token = 0xA7, Length = 8000, Collation = DefaultCollation };
            }
            if (d.StartsWith("decimal") || d.StartsWith("numeric"))
            {
                string[] ps = d.Substring(d.IndexOf('(') + 1).TrimEnd(')').Split(',');
                byte p = byte.Parse(ps[0]), s = ps.Length > 1 ? byte.Parse(ps[1]) : (byte)0;
                return new SqlType { Token = 0x6A, Length = DecimalLength(p), Precision = p, Scale = s };
            }
            throw new FormatException("Unknown column type: " + declaration);
        }

        private static int DecimalLength(int precision) => precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;

        /// <summary>Converts a value to the CLR type this SQL type holds (null stays null).</summary>
        public object Coerce(object v)
        {
            if (v == null || v is DBNull) return null;
            var inv = CultureInfo.InvariantCulture;
            switch (Token)
            {
                case 0x26:
                    if (v is bool b) v = b ? 1 : 0;
                    switch (Length) { case 1: return Convert.ToByte(v, inv); case 2: return Convert.ToInt16(v, inv); case 8: return Convert.ToInt64(v, inv); default: return Convert.ToInt32(v, inv); }
                case 0x68: return v is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(v, inv);
                case 0x6A: case 0x6C: case 0x6E: return Convert.ToDecimal(v, inv);
                case 0x6D: return Convert.ToDouble(v, inv);
                case 0x6F: return v is string ds ? DateTime.Parse(ds, inv) : Convert.ToDateTime(v, inv);
                case 0x24: return v is Guid ? v : Guid.Parse(v.ToString());
                case 0xA5: case 0xAD: return v is byte[] ? v : Convert.FromBase64String(v.ToString());
                default: return v is DateTime dt ? dt.ToString("s", inv) : Convert.ToString(v, inv);
            }
        }

        // ---- TYPE_INFO as a client sends it (RPC parameters) ----

        public static SqlType Read(BinaryReader r)
        {
            var t = new SqlType { Token = r.ReadByte() };
            switch (t.Token)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    t.Length = r.ReadByte(); break;
                case 0x6A: case 0x6C:
                    t.Length = r.ReadByte(); t.Precision = r.ReadByte(); t.Scale = r.ReadByte(); break;
                case 0x28: t.Length = 3; break;
                case 0x29: case 0x2A: case 0x2B: t.Scale = r.ReadByte(); break;
                case 0xA5: case 0xAD: t.Length = r.ReadUInt16(); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    t.Length = r.ReadUInt16(); t.Collation = r.ReadBytes(5); break;
                case 0x63: case 0x23:
                    t.Length = r.ReadInt32(); t.Collation = r.ReadBytes(5); break;
                case 0x22: t.Length = r.ReadInt32(); break;
                default: throw new NotSupportedException("Parameter type 0x" + t.Token.ToString("X2") + " is not supported by the stand-in.");
            }
            return t;
        }

        public void Write(BinaryWriter w)
        {
            w.Write(Token);
            switch (Token)
            {
                case 0x6A: case 0x6C: w.Write((byte)Length); w.Write(Precision); w.Write(Scale); break;
                case 0x28: break;
                case 0x29: case 0x2A: case 0x2B: w.Write(Scale); break;
                case 0xA5: case 0xAD: w.Write((ushort)Length); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: w.Write((ushort)Length); w.Write(Collation ?? DefaultCollation); break;
                case 0x63: case 0x23: w.Write(Length); w.Write(Collation ?? DefaultCollation); break;
                case 0x22: w.Write(Length); break;
                default: w.Write((byte)Length); break;
            }
        }

        // ---- values ----

        public object ReadValue(BinaryReader r)
        {
            byte[] data;
            if (IsPlp)
            {
                ulong total = r.ReadUInt64();
                if (total == ulong.MaxValue) return null;
                var ms = new MemoryStream();
                for (int n; (n = r.ReadInt32()) != 0;) ms.Write(r.ReadBytes(n), 0, n);
                data = ms.ToArray();
            }
            else if (Token == 0xA5 || Token == 0xAD || IsCharType && Token != 0x63 && Token != 0x23)
            {
                ushort n = r.ReadUInt16();
                if (n == 0xFFFF) return null;
                data = r.ReadBytes(n);
            }
            else if (Token == 0x63 || Token == 0x23 || Token == 0x22)
            {
                int n = r.ReadInt32();
                if (n == -1) return null;
                data = r.ReadBytes(n);
            }
            else
            {
                int n = r.ReadByte();
                if (n == 0) return null;
                data = r.ReadBytes(n);
            }
            return Decode(data);
        }

        private object Decode(byte[] b)
        {
            switch (Token)
            {
                case 0x26:
                    switch (b.Length) { case 1: return b[0]; case 2: return BitConverter.ToInt16(b, 0); case 8: return BitConverter.ToInt64(b, 0); default: return BitConverter.ToInt32(b, 0); }
                case 0x68: return b[0] != 0;
                case 0x6D: return b.Length == 4 ? (double)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case 0x6E:
                    long money = b.Length == 4 ? BitConverter.ToInt32(b, 0) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
                    return money / 10000m;
                case 0x6F:
                    if (b.Length == 4) return Epoch1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    return Epoch1900.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
                case 0x6A: case 0x6C:
                    var m = new int[3];
                    for (int i = 1; i < b.Length && i <= 12; i++) m[(i - 1) / 4] |= b[i] << (8 * ((i - 1) % 4));
                    return new decimal(m[0], m[1], m[2], b[0] == 0, Scale);
                case 0x24: return new Guid(b);
                case 0x28: return new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);
                case 0x2A:
                    int tl = b.Length - 3;
                    long units = 0;
                    for (int i = 0; i < tl; i++) units |= (long)b[i] << (8 * i);
                    for (int i = Scale; i < 7; i++) units *= 10;
                    return new DateTime(1, 1, 1).AddDays(b[tl] | b[tl + 1] << 8 | b[tl + 2] << 16).AddTicks(units);
                case 0xA5: case 0xAD: case 0x22: return b;
                case 0xA7: case 0xAF: case 0x23: return Ansi.GetString(b);
                default: return Encoding.Unicode.GetString(b);
            }
        }

        public void WriteValue(BinaryWriter w, object v)
        {
            v = Coerce(v);
            if (IsPlp)
            {
                if (v == null) { w.Write(ulong.MaxValue); return; }
                byte[] p = Encode(v);
                w.Write((ulong)p.Length);
                if (p.Length > 0) { w.Write(p.Length); w.Write(p); }
                w.Write(0);
                return;
            }
            if (Token == 0xA5 || Token == 0xAD || Token == 0xA7 || Token == 0xAF || Token == 0xE7 || Token == 0xEF)
            {
                if (v == null) { w.Write((ushort)0xFFFF); return; }
                byte[] p = Encode(v);
                w.Write((ushort)p.Length); w.Write(p);
                return;
            }
            if (v == null) { w.Write((byte)0); return; }
            byte[] f = Encode(v);
            w.Write((byte)f.Length); w.Write(f);
        }

        private byte[] Encode(object v)
        {
            switch (Token)
            {
                case 0x26:
                    switch (Length) { case 1: return new[] { (byte)v }; case 2: return BitConverter.GetBytes((short)v); case 8: return BitConverter.GetBytes((long)v); default: return BitConverter.GetBytes((int)v); }
                case 0x68: return new[] { (byte)((bool)v ? 1 : 0) };
                case 0x6D: return Length == 4 ? BitConverter.GetBytes((float)(double)v) : BitConverter.GetBytes((double)v);
                case 0x6E:
                    long money = (long)decimal.Round((decimal)v * 10000m);
                    if (Length == 4) return BitConverter.GetBytes((int)money);
                    var mb = new byte[8];
                    BitConverter.GetBytes((int)(money >> 32)).CopyTo(mb, 0);
                    BitConverter.GetBytes((uint)money).CopyTo(mb, 4);
                    return mb;
                case 0x6F:
                    var dt = (DateTime)v;
                    var db = new byte[8];
                    BitConverter.GetBytes((dt.Date - Epoch1900).Days).CopyTo(db, 0);
                    BitConverter.GetBytes((uint)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3)).CopyTo(db, 4);
                    return db;
                case 0x6A: case 0x6C:
                    decimal d = (decimal)v, pow = 1;
                    for (int i = 0; i < Scale; i++) pow *= 10;
                    int[] bits = decimal.GetBits(decimal.Truncate(Math.Round(Math.Abs(d), Scale) * pow));
                    var nb = new byte[DecimalLength(Precision)];
                    nb[0] = (byte)(d < 0 ? 0 : 1);
                    for (int i = 1; i < nb.Length && i <= 12; i++) nb[i] = (byte)(bits[(i - 1) / 4] >> (8 * ((i - 1) % 4)));
                    return nb;
                case 0x24: return ((Guid)v).ToByteArray();
                case 0xA5: case 0xAD: return (byte[])v;
                case 0xA7: case 0xAF: return Ansi.GetBytes((string)v);
                default: return Encoding.Unicode.GetBytes((string)v);
            }
        }
    }
}
