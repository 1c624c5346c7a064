using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.Providers.Small.Tests
{
    /// <summary>
    /// The registrar's REST API on 127.0.0.1: answers each request with the reply the test queued
    /// and keeps what it received.
    /// </summary>
    public sealed class RegistrarStandIn : IDisposable
    {
        public record Received(string Method, string PathAndQuery, string Authorization, string ShopperId, string Body);

        private readonly HttpListener listener = new HttpListener();
        private readonly Queue<(int Status, string Body)> replies = new Queue<(int, string)>();
        public List<Received> Requests { get; } = new List<Received>();
        public string Url { get; }

        public RegistrarStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        public void Reply(int status, string body) => replies.Enqueue((status, body));

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch { return; }
                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream)) body = reader.ReadToEnd();
                lock (Requests)
                    Requests.Add(new Received(request.HttpMethod, request.Url.PathAndQuery, request.Headers["Authorization"], request.Headers["X-Shopper-Id"], body));
                var (status, reply) = replies.Count > 0 ? replies.Dequeue() : (500, "");
                context.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
