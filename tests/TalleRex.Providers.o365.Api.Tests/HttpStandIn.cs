using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api.Tests
{
    /// <summary>
    /// A service stand-in on 127.0.0.1 at a free port: answers each request with the reply the
    /// test gives for its path and records what was sent.
    /// </summary>
    internal sealed class HttpStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<string, string, (int Status, string Body)> _reply;

        public HttpStandIn(Func<string, string, (int Status, string Body)> reply)
        {
            _reply = reply;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        /// <summary>Path and body of each request, in arrival order.</summary>
        public ConcurrentQueue<(string Path, string Body)> Requests { get; } = new ConcurrentQueue<(string, string)>();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = await reader.ReadToEndAsync();
                }
                var path = context.Request.Url.AbsolutePath;
                Requests.Enqueue((path, body));

                var (status, replyBody) = _reply(path, body);
                var bytes = Encoding.UTF8.GetBytes(replyBody ?? "");
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
