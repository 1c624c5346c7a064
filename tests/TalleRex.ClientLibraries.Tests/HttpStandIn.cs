using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.ClientLibraries.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 that records each request and answers it with what the
    /// test's handler returns (status code and JSON body).
    /// </summary>
    internal sealed class HttpStandIn : IDisposable
    {
        public sealed class Request
        {
            public string Method;
            public string PathAndQuery;
            public string Authorization;
            public string ContentType;
            public string Body;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Request, (int Status, string Body)> _handler;
        public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
        public string BaseUrl { get; }

        public HttpStandIn(Func<Request, (int Status, string Body)> handler)
        {
            _handler = handler;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch { return; }
                var request = new Request
                {
                    Method = context.Request.HttpMethod,
                    PathAndQuery = context.Request.Url.PathAndQuery,
                    Authorization = context.Request.Headers["Authorization"],
                    ContentType = context.Request.ContentType,
                    Body = new StreamReader(context.Request.InputStream).ReadToEnd()
                };
                Requests.Enqueue(request);
                var (status, body) = _handler(request);
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.StatusCode = status;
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
