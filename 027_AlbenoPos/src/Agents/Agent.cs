/*
 * Talks to an agent over TCP port 5151 with a two-byte request and a two-byte reply. Each public
 * call opens a connection through Start, sends one or more requests, and then calls Stop, so no
 * socket stays open once a call returns. A request counts as successful only when the reply echoes
 * the request id and its second byte is 0.
 */
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Albeno.Pos.Agents
{
  class Agent
  {
      public const string Service = "Albeno Pos Agent";

      /// <summary>
      /// Null whenever no connection is open. Start sets it and Stop clears it.
      /// </summary>
      private Socket _Socket;

      private string agentIp;

    public Agent(string ipAddress)
    {
        agentIp = ipAddress;
    }

      public bool RequestSingle(byte id, bool wait)
      {
        // Because of &&, Request is skipped when Start fails. Stop runs either way, and the result
        // is true only for a reply status of 0.
        bool started = Start() && 0 == Request(id, wait);
        Stop();

        return started;
      }

      public bool Request(bool wait)
      {
          // Sends ids 5, 7, 6 and 8 in that order over one connection. The && chain stops at the
          // first non-zero status, so no later id is sent after a failure.
          bool result = Start() && 0 == Request((byte)5, wait) && 0 == Request((byte)7, wait) && 0 == Request((byte)6, wait) && 0 == Request((byte)8, wait);
        Stop();

        return result;
      }

      /// <summary>
      /// Returns the agent's status byte (0 to 255) for a matching reply. It returns 1 when the
      /// send or receive is short, the reply id differs, or an exception is thrown, and -1 when no
      /// socket is open. Example: sending {7, 1} and receiving {7, 0} gives 0, while receiving {6,
      /// 0} gives 1.
      /// </summary>
      private int Request(byte id, bool wait)
      {
        int result = 1;
        if (_Socket != null)
        {
          try
          {
            byte[] send = new byte[2];
            send[0] = id;
            // The second byte carries the wait flag as 1 or 0.
            send[1] = (byte)(wait ? 0x01 : 0x00);
            if (2 == _Socket.Send(send, 0, 2, SocketFlags.None))
            {
              byte[] receive = new byte[2];
              if (2 == _Socket.Receive(receive, 0, 2, SocketFlags.None) && receive[0] == id)
                return receive[1];
            }
          }
          catch
          {
            // Do nothing.
          }
        }
        else
        {
          result = -1;
        }
        return result;
      }

      /// <summary>
      /// Opens a connection only when none is open. On any failure it shuts down and closes the
      /// half-built socket, sets the field back to null, and returns false. If a socket is already
      /// open it also returns false, so true means a fresh connection was just made.
      /// </summary>
      private bool Start()
      {
        if (_Socket == null)
        {
          try
          {
            IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(agentIp), 5151);
            _Socket = new Socket(ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            // The timeouts are in milliseconds: 5 seconds for sends and 300000 ms (5 minutes) for
            // receives, so each reply may block up to five minutes.
            _Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 5000);
            _Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 300000);
            _Socket.Connect(ipEndPoint);
            if (_Socket.Connected)
            {
              return true;

            }
          }
          catch
          {
            // Do nothing.
          }
          if (_Socket != null)
          {
            try
            {
              _Socket.Shutdown(SocketShutdown.Both);
            }
            catch
            {
              // Do nothing.
            }
            _Socket.Close();
            _Socket = null;
          }
        }
        return false;
      }

      private void Stop()
      {
        if (_Socket != null)
        {
          try
          {
            _Socket.Shutdown(SocketShutdown.Both);
          }
          catch
          {
            // Do nothing.
          }
          _Socket.Close();
          _Socket = null;
        }
      }

      private bool Started
      {
        get { return _Socket != null; }
      }
  }
}
