// Shared by the HTTP stand-ins in this folder, not part of the product: an HttpListener on a
// loopback port that hands each request to the stand-in's Answer, one at a time.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace StandIns.Services
{
    public abstract class HttpListenerService : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public int Port { get; private set; }

        protected HttpListenerService(int port)
        {
            Port = port;
        }

        protected void Start()
        {
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        // Keeps a started stand-in answering until the process is stopped.
        protected static int Host(HttpListenerService service, string what)
        {
            using (service)
            {
                Console.WriteLine(what + " stand-in on 127.0.0.1:" + service.Port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        // The cards a stand-in is given on its command line, each CARD=VALUE (its status, balance or points).
        protected static void TakeCards<T>(IDictionary<string, T> cards, string[] args, int from, Func<string, T> value)
        {
            for (int i = from; i < args.Length; i++)
            {
                var pair = args[i].Split('=');
                cards[pair[0]] = value(pair[1]);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        protected abstract void Answer(HttpListenerContext context);

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                try
                {
                    lock (this)
                        Answer(context);
                }
                catch (Exception ex) { Reply(context, 500, "text/plain", ex.Message); }
            }
        }

        protected static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
