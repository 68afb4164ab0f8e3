using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Albeno.Systems.DAL
{
	/// <summary>
	/// Pomoć za rad sa SQL serverima.
	/// </summary>
	public class SqlServerHelper
	{
		private const int SQL_BROWSER_PORT = 1434;
		private const int VREME_CEKANJA_MS = 2000;

		/// <summary>
		/// SQL serveri koji se jave SQL Browser servisu (UDP 1434): zahtev ide kao broadcast na mrežu i ovom računaru,
		/// a svaki odgovor nosi "ServerName;X;InstanceName;Y;...;;" po instanci. Podrazumevana instanca (MSSQLSERVER)
		/// daje samo naziv servera, ostale "server\instanca".
		/// </summary>
		public static string[] GetServers()
		{
			ArrayList serveri = new ArrayList();
			using (UdpClient udp = new UdpClient(0))
			{
				udp.EnableBroadcast = true;
				// 0x03 je zahtev jednom računaru, 0x02 zahtev svima na mreži.
				udp.Send(new byte[] { 0x03 }, 1, new IPEndPoint(IPAddress.Loopback, SQL_BROWSER_PORT));
				try { udp.Send(new byte[] { 0x02 }, 1, new IPEndPoint(IPAddress.Broadcast, SQL_BROWSER_PORT)); }
				catch (SocketException) { }

				DateTime kraj = DateTime.Now.AddMilliseconds(VREME_CEKANJA_MS);
				while (DateTime.Now < kraj)
				{
					udp.Client.ReceiveTimeout = Math.Max(1, (int)(kraj - DateTime.Now).TotalMilliseconds);
					IPEndPoint od = new IPEndPoint(IPAddress.Any, 0);
					byte[] odgovor;
					try { odgovor = udp.Receive(ref od); }
					catch (SocketException) { break; }
					if (odgovor.Length < 3 || odgovor[0] != 0x05)
						continue;
					string tekst = Encoding.ASCII.GetString(odgovor, 3, odgovor.Length - 3);
					foreach (string instanca in tekst.Split(new string[] { ";;" }, StringSplitOptions.RemoveEmptyEntries))
					{
						string[] polja = instanca.Split(';');
						string server = null, nazivInstance = null;
						for (int i = 0; i + 1 < polja.Length; i += 2)
						{
							if (polja[i] == "ServerName") server = polja[i + 1];
							else if (polja[i] == "InstanceName") nazivInstance = polja[i + 1];
						}
						if (server == null)
							continue;
						if (nazivInstance != null && nazivInstance.Length > 0 && nazivInstance.ToUpper() != "MSSQLSERVER")
							server += "\\" + nazivInstance;
						if (!serveri.Contains(server))
							serveri.Add(server);
					}
				}
			}
			return (string[])serveri.ToArray(typeof(string));
		}
	}
}
