/*
 * Probes remote servers through ServerInfo clients: an echo round trip of random data decides
 * whether a server answers correctly, and GetInfo uses that probe to choose and confirm a
 * transport before it reports the server's connection details. The static methods hold the logic,
 * and the explicit IRemoteServerUtils members pass each call on to them, so callers can use either
 * form. IsWorking needs both the plain and the secure echo to succeed, and TraceRoute hands a host
 * name to the operating system provider in Runtime.OS.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Net.Security;
using TalleRex.Providers;
using TalleRex.Providers.OS;
using TalleRex.Extensions;
using Microsoft.Web.Services3;

namespace TalleRex.Core.Web
{
    public class RemoteServer : IRemoteServerUtils
    {
        /// <summary>
        /// Narrows the client's bindings to those it shares with the requested set, sends 4096
        /// random bytes through EchoBytes, and returns true only when the same bytes come back in
        /// the same order. The narrowing is written into the client, so later calls on the same
        /// client see the reduced set.
        /// </summary>
        public static bool Check(ServerInfo client, Bindings bindings = Bindings.All)
        {
            client.AvailableBindings &= bindings;

            var q = new byte[4096];
            new Random().NextBytes(q);
            var w = client.EchoBytes(q);

            // A null reply or a reply of another length fails here, which also keeps the loop
            // below from reading past the end of the reply.
            if (w == null || w.Length != q.Length)
                return false;

            for (int i = 0; i < 4096; i++)
                if (w[i] != q[i])
                    return false;
            
            return true;
        }

        /// <summary>
        /// Asks the server for its connection info, then tries to confirm it over a secure binding
        /// first and over plaintext second. If the client already connected over an SSL or
        /// encrypted SOAP binding, the first answer is returned with the client's certificate
        /// verdict. If neither a secure nor a plaintext binding is offered, the first answer is
        /// returned unchanged.
        /// </summary>
        public static ServerConnectionInfoInstance GetInfo(string url)
        {
            var client = new ServerInfo(url);
            var info = client.GetServerInfo();

            if ((client.Binding & (Bindings.SslHttp | Bindings.SslHttps | Bindings.WSSoapEncrypted)) != 0)
            {
                info.ValidCertificate = client.ValidCertificate;
                return info;
            }

            // Stores the first answer on the client before the probe below narrows the client's
            // bindings.
            client.ConnectionInfo = info;

            if (info.AvailableBindings.Has(Bindings.SslHttp | Bindings.SslHttps | Bindings.WSSoapEncrypted))
            {
                client.AvailableBindings = Bindings.SslHttp | Bindings.SslHttps | Bindings.WSSoapEncrypted;
                // The && short-circuits, so the certificate verdict is read only after a
                // successful echo.
                var valid = Check(client) && client.ValidCertificate;

                if (valid)
                    info = client.GetServerInfo();
                // When the probe fails, the first answer is kept but marked as having an invalid
                // certificate.
                info.ValidCertificate = valid;
            }
            else if (info.AvailableBindings.Has(Bindings.Plaintext))
            {
                info.AvailableBindings = Bindings.Plaintext;
                var valid = Check(client);
                if (valid)
                {
                    info = client.GetServerInfo();
                    // A plaintext connection never counts as having a valid certificate, and a
                    // failed plaintext echo makes the whole call return null.
                    info.ValidCertificate = false;
                }
                else
                    return null;
            }

            return info;
        }

        public static bool IsOnline(string url)
        {
            return Web.RemoteServer.IsEchoWorking(url);
        }

        public static TraceRouteResult TraceRoute(string url)
        {
            var u = url.Contains("/") ? new Uri(url).Host : url;
            return ((IOperatingSystem)Runtime.OS).TraceRoute(u);
        }
        
        public static string Echo(string url, string message)
        {   
            var client = new ServerInfo(url);
            return client.Echo(message);
        }

        public static string SecureEcho(string url, string message)
        {
            var client = new ServerInfo(url);
            return client.SecureEcho(message);
        }

        /// <summary>
        /// Base64 of 64 bytes from System.Random gives an 88-character echo payload.
        /// </summary>
        static string RandomString()
        {
            var q = new byte[64];
            new Random().NextBytes(q);
            return Convert.ToBase64String(q);
        }

        /// <summary>
        /// True only when the server returns the random string unchanged; a different or null reply
        /// counts as a failure.
        /// </summary>
        public static bool IsEchoWorking(string url)
        {
            var q = Web.RemoteServer.RandomString();
            return Web.RemoteServer.Echo(url, q) == q;
        }

        public static bool IsSecureEchoWorking(string url)
        {
            var q = Web.RemoteServer.RandomString();
            return Web.RemoteServer.SecureEcho(url, q) == q;
        }

        /// <summary>
        /// Passes the url to Files.Touch; no network request is made here.
        /// </summary>
        public static void Start(string url)
        {
            Files.Touch(url);
        }
        
        /// <summary>
        /// The plain echo runs first, and the secure echo is only tried if the plain one passes.
        /// </summary>
        public static bool IsWorking(string url)
        {
            return Web.RemoteServer.IsEchoWorking(url)
                && Web.RemoteServer.IsSecureEchoWorking(url);
        }

        /// <summary>
        /// Each explicit interface member below forwards to the static method of the same name;
        /// GetHealth alone goes to ServerHealth.Check instead.
        /// </summary>
        ServerConnectionInfo IRemoteServerUtils.GetInfo(string url)
        {
            return GetInfo(url);
        }

        bool IRemoteServerUtils.IsOnline(string url)
        {
            return IsOnline(url);
        }

        bool IRemoteServerUtils.IsWorking(string url)
        {
            return IsWorking(url);
        }

        TraceRouteResult IRemoteServerUtils.TraceRoute(string url)
        {
            return TraceRoute(url);
        }

        string IRemoteServerUtils.Echo(string url, string message)
        {
            return Echo(url, message);
        }

        string IRemoteServerUtils.SecureEcho(string url, string message)
        {
            return SecureEcho(url, message);
        }

        bool IRemoteServerUtils.IsEchoWorking(string url)
        {
            return IsEchoWorking(url);
        }

        bool IRemoteServerUtils.IsSecureEchoWorking(string url)
        {
            return IsSecureEchoWorking(url);
        }

        void IRemoteServerUtils.Start(string url)
        {
            Start(url);
        }

        ServerHealth IRemoteServerUtils.GetHealth(string url)
        {
            return ServerHealth.Check(url);
        }
    }
}
