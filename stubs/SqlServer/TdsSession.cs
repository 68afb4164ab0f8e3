// Stand-in for Microsoft SQL Server, not part of the product: one client connection speaking TDS 7.4
// without encryption (PRELOGIN, LOGIN7, SQL batch, RPC, transaction manager requests, attention).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace StandIns.SqlServer
{
    internal sealed class TdsSession
    {
        private const byte Reply = 0x04;
        private readonly Stream stream;
        private readonly Engine engine;
        private readonly Action<string> log;
        private int packetSize = 4096;
        private long transactions;
        private byte[] transaction;
        private MemoryStream buffer = new MemoryStream();
        private BinaryWriter w;

        public TdsSession(TcpClient client, Engine engine, Action<string> log)
        {
            stream = client.GetStream();
            this.engine = engine;
            this.log = log;
            w = new BinaryWriter(buffer, Encoding.Unicode);
        }

        public void Run()
        {
            try { Serve(); }
            finally { EndTransaction(false); }
        }

        private void Serve()
        {
            while (ReadMessage(out byte type, out byte status, out byte[] message))
            {
                // A pooled connection handed out again is reset: an open transaction ends with it.
                if ((status & 0x08) != 0) EndTransaction(false);
                var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(message); break;
                    case 0x01: SkipHeaders(r); Batch(Encoding.Unicode.GetString(r.ReadBytes(message.Length - (int)r.BaseStream.Position))); break;
                    case 0x03: SkipHeaders(r); Rpc(r); break;
                    case 0x0E: SkipHeaders(r); Transaction(r); break;
                    case 0x06: Done(0xFD, 0x0020, 0, 0); break;
                    default: log("unsupported TDS packet type 0x" + type.ToString("X2")); return;
                }
                Send();
            }
        }

        private bool ReadMessage(out byte type, out byte status, out byte[] message)
        {
            var ms = new MemoryStream();
            type = 0;
            status = 0;
            message = null;
            var header = new byte[8];
            while (true)
            {
                if (!ReadFully(header, 8)) return false;
                type = header[0];
                status |= header[1];
                int length = header[2] << 8 | header[3];
                var body = new byte[length - 8];
                if (!ReadFully(body, body.Length)) return false;
                ms.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            message = ms.ToArray();
            return true;
        }

        private bool ReadFully(byte[] b, int n)
        {
            for (int got = 0, k; got < n; got += k)
            {
                if ((k = stream.Read(b, got, n - got)) <= 0) return false;
            }
            return true;
        }

        private void Send()
        {
            byte[] data = buffer.ToArray();
            buffer.SetLength(0);
            int chunk = packetSize - 8, id = 1;
            for (int off = 0; off < data.Length || off == 0; off += chunk)
            {
                int n = Math.Min(chunk, data.Length - off);
                bool last = off + n >= data.Length;
                var p = new byte[n + 8];
                p[0] = Reply; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = (byte)id++;
                Array.Copy(data, off, p, 8, n);
                stream.Write(p, 0, p.Length);
                if (last) break;
            }
        }

        private static void SkipHeaders(BinaryReader r)
        {
            int total = r.ReadInt32();
            r.BaseStream.Position = total;
        }

        // ---- login ----

        private void PreLogin()
        {
            // VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS, terminator.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write((byte)i); WriteBE16(offset); WriteBE16(options[i].Length);
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var o in options) w.Write(o);
        }

        private void Login(byte[] m)
        {
            packetSize = BitConverter.ToInt32(m, 8);
            if (packetSize < 512 || packetSize > 32767) packetSize = 4096;
            string database = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), BitConverter.ToUInt16(m, 70) * 2);
            EnvChange(1, database.Length > 0 ? database : "master", "master");
            EnvChangeBytes(7, SqlType.DefaultCollation, new byte[0]);
            EnvChange(2, "us_english", "");
            var ack = new MemoryStream();
            var a = new BinaryWriter(ack, Encoding.Unicode);
            a.Write((byte)1);
            a.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(a, "Microsoft SQL Server");
            a.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            w.Write((byte)0xAD); w.Write((ushort)ack.Length); w.Write(ack.ToArray());
            EnvChange(4, packetSize.ToString(), "4096");
            Done(0xFD, 0, 0, 0);
        }

        // ---- requests ----

        private void Batch(string text)
        {
            Call(text, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), null, false);
        }

        private void Rpc(BinaryReader r)
        {
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                int nameLength = r.ReadUInt16();
                string name = nameLength == 0xFFFF ? ProcName(r.ReadUInt16()) : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
                r.ReadUInt16(); // option flags
                var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                var outputs = new List<Tuple<string, SqlType>>();
                var values = new List<object>();
                // sp_executesql: @stmt and @params come first, then the statement's own parameters.
                bool executeSql = name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase);
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    byte next = Peek(r);
                    if (next == 0x80 || next == 0xFF) { r.ReadByte(); break; }   // next RPC of a batch
                    string pname = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                    byte status = r.ReadByte();
                    var type = SqlType.Read(r);
                    object value = type.ReadValue(r);
                    if (pname.Length > 0 && !pname.StartsWith("@")) pname = "@" + pname;
                    values.Add(value);
                    if (executeSql && values.Count <= 2) continue;
                    vars[pname] = value;
                    if ((status & 1) != 0) outputs.Add(Tuple.Create(pname, type));
                }
                Call(executeSql ? (string)values[0] : name, vars, outputs, true);
            }
        }

        private static byte Peek(BinaryReader r)
        {
            long p = r.BaseStream.Position;
            int b = r.BaseStream.ReadByte();
            r.BaseStream.Position = p;
            return (byte)b;
        }

        private static string ProcName(int id)
        {
            switch (id)
            {
                case 10: return "sp_executesql";
                case 13: return "sp_prepexec";
                default: return "procedure id " + id;
            }
        }

        private void Call(string name, Dictionary<string, object> vars, List<Tuple<string, SqlType>> outputs, bool rpc)
        {
            byte inner = rpc ? (byte)0xFF : (byte)0xFD;
            try
            {
                CallResult result;
                lock (engine) result = engine.Execute(name, vars);
                foreach (var item in result.Items)
                {
                    if (item is ResultSet set)
                    {
                        WriteResultSet(set);
                        Done(inner, 0x0011, 0xC1, set.Rows.Count);
                    }
                    else
                    {
                        Done(inner, 0x0011, 0xC3, (int)item);
                    }
                }
                if (rpc)
                {
                    w.Write((byte)0x79); w.Write(result.Status);
                    for (int i = 0; i < outputs.Count; i++)
                    {
                        w.Write((byte)0xAC); w.Write((ushort)i);
                        BVarChar(w, outputs[i].Item1);
                        w.Write((byte)1); w.Write(0); w.Write((ushort)0x0001);
                        outputs[i].Item2.Write(w);
                        vars.TryGetValue(outputs[i].Item1, out object value);
                        outputs[i].Item2.WriteValue(w, value);
                    }
                    Done(0xFE, 0, 0, 0);
                }
                else
                {
                    Done(0xFD, 0, 0, 0);
                }
            }
            catch (Exception e)
            {
                var error = e as SqlError ?? new SqlError(50000, "Stand-in SQL Server: " + e.Message);
                log("error in '" + name + "': " + error.Message);
                Error(error.Number, error.Message, rpc && name.IndexOf(' ') < 0 ? name : "");
                Done(rpc ? (byte)0xFE : (byte)0xFD, 0x0002, 0, 0);
            }
        }

        private void Transaction(BinaryReader r)
        {
            int request = r.ReadUInt16();
            if (request == 5)
            {
                transaction = BitConverter.GetBytes(++transactions);
                lock (engine) engine.BeginTransaction();
                EnvChangeBytes(8, transaction, new byte[0]);
            }
            else if (request == 7 || request == 8)
            {
                EnvChangeBytes(request == 7 ? (byte)9 : (byte)10, new byte[0], transaction ?? new byte[8]);
                EndTransaction(request == 7);
            }
            Done(0xFD, 0, 0, 0);
        }

        private void EndTransaction(bool commit)
        {
            if (transaction == null) return;
            lock (engine) engine.EndTransaction(commit);
            transaction = null;
        }

        // ---- tokens ----

        private void WriteResultSet(ResultSet set)
        {
            w.Write((byte)0x81); w.Write((ushort)set.Columns.Count);
            foreach (var c in set.Columns)
            {
                w.Write(0); w.Write((ushort)0x0009);
                c.Value.Write(w);
                BVarChar(w, c.Key);
            }
            foreach (var row in set.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++) set.Columns[i].Value.WriteValue(w, row[i]);
            }
        }

        private void Done(byte token, int status, int command, long count)
        {
            w.Write(token); w.Write((ushort)status); w.Write((ushort)command); w.Write(count);
        }

        private void Error(int number, string text, string procedure)
        {
            var ms = new MemoryStream();
            var e = new BinaryWriter(ms, Encoding.Unicode);
            e.Write(number); e.Write((byte)1); e.Write((byte)16);
            e.Write((ushort)text.Length); e.Write(Encoding.Unicode.GetBytes(text));
            BVarChar(e, "StandIns.SqlServer");
            BVarChar(e, procedure);
            e.Write(1);
            w.Write((byte)0xAA); w.Write((ushort)ms.Length); w.Write(ms.ToArray());
        }

        private void EnvChange(byte type, string value, string old)
        {
            var ms = new MemoryStream();
            var e = new BinaryWriter(ms, Encoding.Unicode);
            e.Write(type); BVarChar(e, value); BVarChar(e, old);
            w.Write((byte)0xE3); w.Write((ushort)ms.Length); w.Write(ms.ToArray());
        }

        private void EnvChangeBytes(byte type, byte[] value, byte[] old)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + value.Length + old.Length));
            w.Write(type); w.Write((byte)value.Length); w.Write(value); w.Write((byte)old.Length); w.Write(old);
        }

        private static void BVarChar(BinaryWriter b, string s)
        {
            b.Write((byte)s.Length); b.Write(Encoding.Unicode.GetBytes(s));
        }

        private void WriteBE16(int v)
        {
            w.Write((byte)(v >> 8)); w.Write((byte)v);
        }
    }
}
