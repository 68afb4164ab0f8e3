using System.Net;
using System.Net.Sockets;

namespace Albeno.Pos.Configurator.Services
{
	/// <summary>
	/// Agent requests
	/// </summary>
	internal class Agent
	{
		private Socket _Socket;
		private string agentIp;

		public static string Service = "Albeno Pos Agent";
		// The agent's answer to a request that ran.
		public static class Errors
		{
			public const int NONE = 0;
		}

		public static string[] Requests = new string[] { "Not Connected", "OK", "Request Error", "Invalid Request Number", "Request Number Busy", "Executing Error" };

		/// <summary>
		/// Class constructors with parameters
		/// </summary>
		/// <param name="ipAddress"></param>
		public Agent(string ipAddress)
		{
			agentIp = ipAddress;
		}

		/// <summary>
		/// Executes agent requests
		/// </summary>
		/// <param name="Wait">Wait for agent execute</param>
		/// <returns>True if ok</returns>
		public bool Request(bool wait)
		{
			// Steps run in this fixed order and each must answer 0. && stops at the first other
			// answer, and the socket is closed either way.
			bool result = Start()				//socket'i baglamaya calis, open socket connection
				&& Request(5, wait) == Errors.NONE
				&& Request(7, wait) == Errors.NONE
				&& Request(6, wait) == Errors.NONE
				&& Request(8, wait) == Errors.NONE;

			// Socketi kapat
			Stop();

			return result;
		}

		/// <summary>
		/// Executes agent requests
		/// </summary>
		/// <param name="id">Request ID</param>
		/// <param name="wait">Wait for agent execute</param>
		/// <returns>Agent status</returns>
		public int Request(byte id, bool wait)
		{
			// 1 means sending or receiving failed, a short read happened or the reply echoed
			// another id. -1 means Start has not connected.
			int result = 1;

			// Request
			if (_Socket != null)
			{
				try
				{
					// Send
					byte[] send = new byte[2];
					// The frame is two bytes: the request id, then 1 to make the agent wait for
					// completion or 0 not to.
					send[0] = id;
					send[1] = (byte)(wait ? 1 : 0);
					if (2 == _Socket.Send(send, 0, 2, SocketFlags.None))
					{
						// Receive
						byte[] receive = new byte[2];
						if (2 == (_Socket.Receive(receive, 0, 2, SocketFlags.None)))
						{
							// Result
							if (receive[0] == id)
							{
								return receive[1];
							}
						}
					}
				}
				catch
				{ }
			}
			else
			{
				result = -1;
			}

			return result;
		}

		/// <summary>
		/// Starts a connection
		/// </summary>
		/// <returns></returns>
		public bool Start()
		{
			// If a socket is already open, this returns false without reconnecting.
			if (_Socket == null)
			{
				// socket'i baglamaya calisir
				try
				{
					IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(agentIp), 5151);
					_Socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					_Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 5000);
					// Receive may block up to 5 minutes while a waited request runs. Sends give up
					// after 5 seconds.
					_Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 300000);
					_Socket.Connect(endPoint);

					if (_Socket.Connected)
					{
						return true;
					}
				}
				catch
				{ }

				// Failed
				if (_Socket != null)
				{
					// On any failure the socket is torn down, so Started stays false.
					try
					{
						_Socket.Shutdown(SocketShutdown.Both);
					}
					catch
					{ }
					_Socket.Close();
					_Socket = null;
				}
			}

			return false;
		}

		/// <summary>
		/// Stops the connection
		/// </summary>
		public void Stop()
		{
			if (_Socket != null)
			{
				try
				{
					_Socket.Shutdown(SocketShutdown.Both);
				}
				catch
				{ }
				_Socket.Close();
				_Socket = null;
			}
		}

		//Gets if agent started
		public bool Started
		{
			get
			{
				return _Socket != null;
			}
		}
	}

}
