/*
 * Listens for TCP clients on LocalAddress at port 5151, turns each two-byte message into a request
 * for the replicator, and answers with two-byte packets. Each accepted socket becomes a Session
 * whose receive callback fills its buffer, then passes the first byte as id and the second as a
 * wait flag to Parser. Parser queues replies with Push, and a worker thread takes one packet every
 * 40 ms and writes it to the session whose id it carries. When a session is stopped by a failed
 * send or receive, or for idleness, _Event is set, and the worker then drops sessions whose socket
 * is null.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

namespace Albeno.Pos.Agent
{
	public class Server
	{
		private string localAddress;
        private Socket _Listener;
		private Replicator _Replicator;
        private ManualResetEvent _Event = new ManualResetEvent(false);

		private bool _Started;
		private Queue _Queue = new Queue();
		private Thread _Worker;
		private SessionCollection _Sessions = new SessionCollection();

		public Server()
		{
		}

		/// <summary>
		/// Walks backwards so that RemoveAt does not shift sessions not yet checked.
		/// </summary>
		private void Cleaner()
		{
			lock (_Sessions)
			{
				for (int i = _Sessions.Count - 1; i > -1; i--)
				{
					try
					{
						if (_Sessions[i].Socket == null)
							_Sessions.RemoveAt(i);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Locks Events[0], as Service.OnTimer does, so a client request and a timer tick cannot
		/// both claim the event of one id. A set event is reset and a Request goes to the
		/// replicator. An unset event gets code 3, and an id outside 1 to 9 gets code 2.
		/// </summary>
		private void Parser(Guid session, int id, bool wait)
		{
			if (id > 0 && id < 10)
			{
				lock (this._Replicator.Events[0])
				{
					if (this._Replicator.Events[id].WaitOne(10, false))
					{
						this._Replicator.Events[id].Reset();

						// Without wait the client gets code 0 at once; with wait nothing is queued
						// and the request carries the session id instead.
						if (!wait)
							Push(new Packet(id, 0, session));

						Request request = new Request(id);

						if (wait)
							request.Session = session;

						this._Replicator.Push(request);
					}
					else
						Push(new Packet(id, 3, session));
				}
			}
			else
				Push(new Packet(id, 2, session));
		}

		private Packet Peek()
		{
			Packet packet = null;

			lock (_Queue)
			{
				if (_Queue.Count > 0)
					packet = (Packet) _Queue.Dequeue();
			}

			return packet;
		}

        public void Push(Packet packet)
        {
            lock (_Queue)
            {
                _Queue.Enqueue(packet);
            }
        }

		private void Sender(Packet packet)
		{
			byte[] buffer = new byte[2];

			buffer[0] = (byte) packet.Id;
			buffer[1] = (byte) packet.Result;

			lock (_Sessions)
			{
				// Other sessions idle for over 60 minutes are stopped here, so idle checks run
				// only while some packet is being sent.
				foreach (Session session in _Sessions)
				{
					if (session.Socket != null)
					{
						if (packet.Session == session.Id)
						{
							try
							{
								session.Socket.Send(buffer, 0, buffer.Length, SocketFlags.None);
								session.Last = DateTime.Now;
							}
							catch
							{
								session.Stop();
								this._Event.Set();
							}
						}
						else if ((DateTime.Now - session.Last).TotalMinutes > 60)
						{
							session.Stop();
							this._Event.Set();
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false if already started or given no replicator. On any failure, including an
		/// unparseable LocalAddress, it closes the listener, aborts the worker and releases the
		/// replicator, so Start can be tried again.
		/// </summary>
		public bool Start(Replicator replicator)
		{
			if (!_Started && replicator != null)
			{
				_Replicator = replicator;
				try
				{
					var threadStart = new ThreadStart(Worker);

					this._Worker = new Thread(threadStart);
					this._Worker.Start();

					Thread.Sleep(0);

                    if (Logger.Log.IsInfoEnabled)
                        Logger.Log.InfoFormat("Using socket bind to the local end point {0}:5151", this.localAddress);

					var address = IPAddress.Parse(this.localAddress);
					this._Listener = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					this._Listener.Bind(new IPEndPoint(address, 5151));
					this._Listener.Listen(5);
					this._Listener.BeginAccept(new AsyncCallback(OnAccept), this._Listener);

					this._Started = true;

					return true;
				}
				catch (Exception e )
				{
                    Logger.Log.Fatal(string.Format("Problem has been detected while trying to start service. {0}", e), e);
                    Logger.AgentLogDataBase("FATAL", "Problem has been detected while trying to start service.", e.Message);
				}
				if (this._Listener != null)
					this._Listener.Close();

				this._Listener = null;

				if (this._Worker != null && this._Worker.IsAlive)
				{
					this._Worker.Abort();
					this._Worker.Join();
				}

				this._Worker = null;

				this._Replicator = null;
			}

			return false;
		}

		/// <summary>
		/// Closing the listener makes the pending accept fail, which ends the accept loop in
		/// OnAccept.
		/// </summary>
		public void Stop()
		{
			if(this._Started)
			{
				this._Started = false;

				if (this._Worker != null && this._Worker.IsAlive)
				{
					this._Worker.Abort();
					this._Worker.Join();
				}

				this._Worker = null;

				foreach (Session session in this._Sessions)
					session.Stop();

				this._Sessions.Clear();

				try
				{
					this._Listener.Shutdown(SocketShutdown.Both);
				}
				catch
				{
				}

				this._Listener.Close();
				this._Listener = null;

				this._Replicator = null;
			}
		}

		private void OnAccept(IAsyncResult result)
		{
			try
			{
				Socket listener = (Socket) result.AsyncState;
				Socket socket = null;

				try
				{
					socket = listener.EndAccept(result);

					Session session = new Session(socket);

					socket.BeginReceive(session.Reader, 0, session.Reader.Length, SocketFlags.None, OnReceive, session);

					lock (_Sessions)
					{
						_Sessions.Add(session);
					}
				}
				catch
				{
					if (socket != null)
						socket.Close();
				}

				listener.BeginAccept(OnAccept, listener);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Example: if one byte arrives, Read becomes 1 and the next receive fills only index 1. A
		/// zero-length read or any exception stops the session.
		/// </summary>
		private void OnReceive(IAsyncResult result)
		{
			Session session = (Session) result.AsyncState;

			try
			{
				session.Last = DateTime.Now;

				int length = session.Socket.EndReceive(result);

				if (length > 0)
				{
					session.Read += length;

					if (session.Read < session.Reader.Length)
						session.Socket.BeginReceive(session.Reader, session.Read, session.Reader.Length - session.Read, SocketFlags.None, OnReceive, session);
					else
					{
						Parser(session.Id, session.Reader[0], (session.Reader[1] > 0));
						session.Read = 0;
						session.Socket.BeginReceive(session.Reader, 0, session.Reader.Length, SocketFlags.None, OnReceive, session);
					}
					return;
				}
			}
			catch
			{
			}

			session.Stop();
            this._Event.Set();
		}

		/// <summary>
		/// With a 40 ms sleep per packet, replies are capped near 25 a second; Cleaner runs only
		/// when the queue is empty.
		/// </summary>
		private void Worker()
		{
			try
			{
				while (true)
				{
					Thread.Sleep(40);

					Packet packet = Peek();

					if (packet != null)
						Sender(packet);
					else if (this._Event.WaitOne(10, false))
					{
						Cleaner();
						this._Event.Reset();
					}
				}

			}
			catch
			{
			}
		}

		public bool Started
		{
			get { return _Started; }
		}

		public string LocalAddress
		{
			get { return localAddress; }
			set { localAddress = value; }
		}
	}
}
