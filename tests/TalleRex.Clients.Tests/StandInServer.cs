using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Configuration;

namespace TalleRex.Clients.Tests
{
    /// <summary>
    /// An HTTP stand-in for the called server on 127.0.0.1 (a free port): records each request
    /// (verb, raw path, body, Authorization) and answers with what the test's function returns.
    /// </summary>
    internal sealed class StandInServer : IDisposable
    {
        public sealed record Request(string Method, string Path, string Body, string Authorization);

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Request, (int Status, string Json)> _answer;

        public StandInServer(Func<Request, (int Status, string Json)> answer)
        {
            _answer = answer;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public List<Request> Requests { get; } = new List<Request>();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                var request = new Request(context.Request.HttpMethod, context.Request.RawUrl, body, context.Request.Headers["Authorization"]);
                lock (Requests) Requests.Add(request);
                var (status, json) = _answer(request);
                context.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(json ?? "");
                if (bytes.Length > 0)
                    context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }

    /// <summary>
    /// The configuration a caller hands to ServiceProxy.New (the address and password of the
    /// called server), applied the way the enterprise server's own configuration applies it.
    /// </summary>
    internal sealed class ServerConfiguration : IServiceProxyConfiguration
    {
        public ServerConfiguration(string serverUrl, string password)
        {
            ServerUrl = serverUrl;
            Password = password;
        }

        public string Username => null;
        public string Password { get; }
        public TimeSpan Timeout => TimeSpan.FromSeconds(30);
        public string ServerUrl { get; }
        public void Configure(ServiceProxy proxy) => ServerProxyConfigurator.Configure(proxy);
    }
}
