// Stand-in for Microsoft SQL Server, not part of the product. Listens for TDS on 127.0.0.1:1433
// (or -port N, e.g. a second instance for the central server) and answers the SQL Browser on
// UDP 1434 so that .\sqlexpress and .\INSTANCE resolve to that port. Data: SqlServerData.json (seed) and
// SqlServerData.live.json (what clients wrote, read at the next start); procedures: SqlServerProcedures.map.
//   mono StandIns.SqlServer.exe [-port 1433] [-data SqlServerData.json] [-map SqlServerProcedures.map] [-live FILE] [-nobrowser]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns.SqlServer
{
    public sealed class SqlServer
    {
        private readonly Engine engine;
        private readonly TcpListener listener;
        private UdpClient browser;

        public int Port { get; }

        public SqlServer(int port, string dataFile, string mapFile, string liveFile)
        {
            engine = new Engine(dataFile, mapFile, liveFile);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "tds-accept" }.Start();
        }

        public static int Main(string[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            int port = 1433;
            string data = Path.Combine(dir, "SqlServerData.json"), map = Path.Combine(dir, "SqlServerProcedures.map"), live = null;
            bool useBrowser = true;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "-port": port = int.Parse(args[++i]); break;
                    case "-data": data = args[++i]; break;
                    case "-map": map = args[++i]; break;
                    case "-live": live = args[++i]; break;
                    case "-nobrowser": useBrowser = false; break;
                    default: Console.Error.WriteLine("usage: StandIns.SqlServer.exe [-port N] [-data FILE] [-map FILE] [-live FILE] [-nobrowser]"); return 2;
                }
            }
            var server = new SqlServer(port, data, map, live ?? Path.ChangeExtension(data, ".live.json"));
            if (useBrowser) server.StartBrowser(1434);
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void Stop()
        {
            listener.Stop();
            browser?.Close();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                // Stop() came between two accepts: the listener is no longer listening.
                catch (InvalidOperationException) { return; }
                new Thread(() =>
                {
                    try { new TdsSession(client, engine, Log).Run(); }
                    catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
                    catch (Exception e) { Log("session ended: " + e); }
                    finally { client.Close(); }
                }) { IsBackground = true, Name = "tds-session" }.Start();
            }
        }

        /// <summary>SQL Server Resolution Protocol: any instance name asked for is this server.</summary>
        public void StartBrowser(int udpPort)
        {
            try { browser = new UdpClient(new IPEndPoint(IPAddress.Loopback, udpPort)); }
            catch (SocketException e) { Log("SQL Browser not started on UDP " + udpPort + ": " + e.Message); return; }
            new Thread(() =>
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request;
                    try { request = browser.Receive(ref from); }
                    catch (Exception) { return; }
                    if (request.Length == 0 || request[0] < 2 || request[0] > 4) continue;
                    string instance = request[0] == 4 ? Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0') : "MSSQLSERVER";
                    byte[] text = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + instance +
                        ";IsClustered;No;Version;15.0.2000.5;tcp;" + Port + ";;");
                    var reply = new byte[text.Length + 3];
                    reply[0] = 0x05; reply[1] = (byte)text.Length; reply[2] = (byte)(text.Length >> 8);
                    text.CopyTo(reply, 3);
                    // Stop() may close the browser between its receive and its reply.
                    try { browser.Send(reply, reply.Length, from); }
                    catch (Exception) { return; }
                }
            }) { IsBackground = true, Name = "sql-browser" }.Start();
        }

        private static void Log(string text)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " SqlServer: " + text);
        }
    }
}
