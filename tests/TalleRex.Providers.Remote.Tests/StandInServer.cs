using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.Providers.Remote.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 standing in for a provider's outside server: it records each request and
    /// answers with the status, content type and body the test's handler returns.
    /// </summary>
    internal sealed class StandInServer : IDisposable
    {
        public sealed class Request
        {
            public string Method;
            public string PathAndQuery;
            public NameValueCollection Headers;
            public string Body;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Request, Tuple<int, string, string>> _handler;
        public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
        public string BaseUrl { get; }

        public StandInServer(Func<Request, Tuple<int, string, string>> handler)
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

        /// <summary>A SOAP 1.1 answer: the given body element inside an envelope.</summary>
        public static Tuple<int, string, string> Soap(string bodyXml)
        {
            return Tuple.Create(200, "text/xml; charset=utf-8",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + bodyXml + "</soap:Body></soap:Envelope>");
        }

        public static Tuple<int, string, string> Json(int status, string body)
        {
            return Tuple.Create(status, "application/json", body);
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
                    Headers = new NameValueCollection(context.Request.Headers),
                    Body = new StreamReader(context.Request.InputStream).ReadToEnd()
                };
                Requests.Enqueue(request);
                var answer = _handler(request);
                var bytes = Encoding.UTF8.GetBytes(answer.Item3 ?? "");
                context.Response.StatusCode = answer.Item1;
                context.Response.ContentType = answer.Item2;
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
