using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex
{
    /// <summary>
    /// The test projects' HTTP stand-in for a called server, on 127.0.0.1 at a free port: records each
    /// request and answers it with what the test's handler returns (status and body, sent as JSON
    /// unless the handler names another content type).
    /// </summary>
    internal sealed class HttpStandIn : IDisposable
    {
        public sealed class Request
        {
            public string Method, Path, Query, PathAndQuery, ContentType, Body;
            public NameValueCollection Headers;
            public string Authorization => Headers["Authorization"];
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Request, (int Status, string ContentType, string Body)> _handler;
        private readonly ConcurrentQueue<Request> _requests = new ConcurrentQueue<Request>();

        public HttpStandIn(Func<Request, (int Status, string Body)> handler)
            : this(r => { var (status, body) = handler(r); return (status, "application/json", body); }) { }

        public HttpStandIn(Func<Request, Tuple<int, string>> handler) : this(r => handler(r).ToValueTuple()) { }

        public HttpStandIn(Func<Request, (int Status, string ContentType, string Body)> handler)
        {
            _handler = handler;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The address without, and with, the closing slash.</summary>
        public string BaseUrl { get; }
        public string Url => BaseUrl + "/";

        /// <summary>The requests received so far, in arrival order.</summary>
        public Request[] Requests => _requests.ToArray();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch { return; }
                var url = context.Request.Url;
                var request = new Request
                {
                    Method = context.Request.HttpMethod,
                    Path = url.AbsolutePath,
                    Query = url.Query,
                    PathAndQuery = url.PathAndQuery,
                    ContentType = context.Request.ContentType,
                    Headers = new NameValueCollection(context.Request.Headers),
                    Body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()
                };
                _requests.Enqueue(request);
                var (status, contentType, body) = _handler(request);
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.StatusCode = status;
                if (bytes.Length > 0)
                    context.Response.ContentType = contentType;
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
