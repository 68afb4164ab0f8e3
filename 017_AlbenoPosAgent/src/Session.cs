using System;
using System.Net.Sockets;
using System.Threading;

namespace Albeno.Pos.Agent
{
	/// <summary>
	/// State of one client connection: a two-byte receive buffer, bytes read so far and time of
	/// last activity.
	/// </summary>
	public class Session
	{
		private int read = 0;
		private readonly Guid id = Guid.NewGuid();
		private DateTime last = DateTime.Now;
		private Socket socket;
		private readonly byte[] reader = new byte[2];

		public Session(Socket socket)
		{
			this.socket = socket;
		}

		public Guid Id
		{
			get { return id; }
		}

		public DateTime Last
		{
			get { return last; }
			set { last = value; }
		}

		public int Read
		{
			get { return read; }
			set { read = value; }
		}

		public byte[] Reader
		{
			get { return reader; }
		}

		public Socket Socket
		{
			get { return socket; }
		}

		/// <summary>
		/// Closes the socket and sets it to null; a null Socket marks the session for removal by
		/// the server. Calling again, or from another thread at the same time, does nothing.
		/// </summary>
		public void Stop()
		{
			Socket socket = Interlocked.Exchange(ref this.socket, null);
			if (socket != null)
			{
				try
				{
					socket.Shutdown(SocketShutdown.Both);
				}
				catch
				{
				}
				socket.Close();
			}
		}
	}
}
