/*
 * Extends the framework SOAP client so calls can use a binary or encrypted message format, Basic
 * credentials and a server-info hash handshake. GetWebRequest picks a query suffix for the format,
 * attaches credentials and an Authorization header, and sends the cached ServerInfoHash. When
 * either flag is set, the message overrides hand bodies to Xml.Reader and Xml.Writer. Both
 * GetWebResponse overrides pass the response through CheckServerInfoHash, which clears the cached
 * hash and refreshes connection info when the server reports a different one.
 */
using TalleRex.Providers;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace TalleRex.Core.Web
{
    public class SoapHttpClientProtocol : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        /// <summary>
        /// Copied to each request's ProtocolVersion, so requests default to HTTP/1.1.
        /// </summary>
        public Version HttpVersion = new Version(1, 1);

        public SoapHttpClientProtocol() : base()
        {
            AllowAutoRedirect = true;
        }

        public virtual bool Encrypted { get; set; }
        public virtual bool BinaryProtocol { get; set; }
        public virtual string ServerInfoHash { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException("uri");

            if (BinaryProtocol || Encrypted)
            {
                if (BinaryProtocol && !Encrypted) uri = new Uri(uri.AbsoluteUri + "?bin");
                else if (!BinaryProtocol && Encrypted) uri = new Uri(uri.AbsoluteUri + "?aes");
                else uri = new Uri(uri.AbsoluteUri + "?aes&bin");
            }

            // set credentials
            if (Username != null || Password != null)
            {
                // pre-authenticate
                PreAuthenticate = true;
                UseDefaultCredentials = false;

                CredentialCache cache = new CredentialCache();
                // Credentials are keyed to the suffixed URI, the one the request below is built
                // for, and Security.Realm is passed as the credential's domain.
                cache.Add(uri, "Basic", new NetworkCredential(Username, Password, Security.Realm));
                this.Credentials = cache;
            }
            else this.Credentials = null; // anonymous

            HttpWebRequest r = base.GetWebRequest(uri) as HttpWebRequest;
            if (r == null) throw new Exception("request is null!");

            // binary protocol
            if (BinaryProtocol || Encrypted)
            {
                // Switches the envelope to SOAP 1.2 so it matches the application/soap+xml content
                // type set below.
                SoapVersion = SoapProtocolVersion.Soap12;
                r.Accept = Soap.ContentType + ",text/xml,text/html";
                // An empty Accept-Encoding value asks for no content coding of the response.
                r.Headers.Add(HttpRequestHeader.AcceptEncoding, "");
                r.ContentType = Soap.ContentType;
            }

            // control caching of web responses
            r.Headers.Add(HttpRequestHeader.CacheControl, "no-cache");

            // syncronize server info
            string serverInfoHash = ServerInfoHash;
            if (serverInfoHash != null) r.Headers.Add(Soap.ServerInfoHashHeader, serverInfoHash);

            r.KeepAlive = true;
            r.ProtocolVersion = HttpVersion;
            r.UnsafeAuthenticatedConnectionSharing = true;
            r.PreAuthenticate = true;
            r.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequested;

            if (r.Credentials != null)
            {
                // The header is written by hand so the Basic credentials go with the first request
                // instead of after a challenge; user a with password b encodes "a:b" in the system
                // default encoding to YTpi.
                var cred = (this.Credentials ?? r.Credentials).GetCredential(r.RequestUri, "Basic");
                string authInfo = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(cred.UserName + ":" + cred.Password));
                r.Headers.Add(HttpRequestHeader.Authorization, authInfo);
            }

            return r;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            return CheckServerInfoHash(request, base.GetWebResponse(request));
        }

        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            // Async responses get the same server info hash check as synchronous ones.
            return CheckServerInfoHash(request, base.GetWebResponse(request, result));
        }

        private WebResponse CheckServerInfoHash(WebRequest request, WebResponse response)
        {
            string hash = response.Headers[Soap.ServerInfoHashHeader];
            // Nothing changes when the server sent no hash or none is cached; the server only
            // returns the header when the hash it received differs from its own.
            if (hash != null)
            {
                string currentHash = ServerInfoHash;
                if (currentHash != null && hash != currentHash)
                {
                    // invalidate cached ServerInfoHash
                    ServerInfoHash = null;
                    ServerConnectionInfos.Refresh(request.RequestUri.GetLeftPart(UriPartial.Path));
                }
            }

            return response;
        }

        protected override XmlReader GetReaderForMessage(SoapClientMessage message, int bufferSize)
        {
            if (BinaryProtocol || Encrypted)
            {
                return Xml.Reader(message.Stream, System.IO.Hosts.Client, Encrypted, BinaryProtocol);
            }
            else return base.GetReaderForMessage(message, bufferSize);
        }

        protected override XmlWriter GetWriterForMessage(SoapClientMessage message, int bufferSize)
        {
            if (BinaryProtocol || Encrypted)
            {
                NetworkCredential cred = this.Credentials?.GetCredential(new Uri(message.Url), "Basic");
                return Xml.Writer(message.Stream, System.IO.Hosts.Client, Encrypted, BinaryProtocol);
            }
            else return base.GetWriterForMessage(message, bufferSize);
        }

        public void LogMethod(SoapClientMessage message, bool start)
        {
            if (Settings.Debug.WebMethodLogging)
            {
                // Finds the first public property whose type is a ServiceProviderSettings and
                // reads its provider name; with no such property or a null value, the log gets a
                // null name.
                ServiceProviderSettings providerSettings = this.GetType().GetProperties()
                    .FirstOrDefault(p => typeof(ServiceProviderSettings).IsAssignableFrom(p.PropertyType))?.GetValue(this) as ServiceProviderSettings;
                Log.WriteMethod(message.MethodInfo.Name, providerSettings?.ProviderName, message.Exception, start);
            }
        }

        public void LogStart(SoapClientMessage message)
        {
            LogMethod(message, start: true);
        }

        public void LogEnd(SoapClientMessage message)
        {
            LogMethod(message, start: false);
        }
    }
}
