using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.DesktopAgent.Tests
{
    /// <summary>
    /// An HTTP stand-in for the enterprise server on 127.0.0.1: each request is recorded and
    /// answered by the test's handler (status, body).
    /// </summary>
    internal sealed class ServerStandIn : IDisposable
    {
        public sealed class Request
        {
            public string Path;
            public string Query;
            public string Authorization;
            public string Body;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Request, Tuple<int, string>> _handler;

        public ServerStandIn(Func<Request, Tuple<int, string>> handler)
        {
            _handler = handler;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public ConcurrentQueue<Request> Requests { get; } = new ConcurrentQueue<Request>();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                var request = new Request
                {
                    Path = context.Request.Url.AbsolutePath,
                    Query = context.Request.Url.Query,
                    Authorization = context.Request.Headers["Authorization"],
                    Body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()
                };
                Requests.Enqueue(request);

                var answer = _handler(request);
                var bytes = Encoding.UTF8.GetBytes(answer.Item2 ?? string.Empty);
                context.Response.StatusCode = answer.Item1;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
