/*
 * Extends the framework SOAP server protocol with an optional binary message format, per-type
 * authorization, method logging and the server side of the server-info hash handshake. The
 * constructor answers a client's hash header with the local hash when the two differ. RouteRequest
 * authorizes the target method's declaring type and logs its start. The reader and writer
 * overrides switch to Xml.Reader and Xml.Writer for the binary format, and the end is logged as
 * the response writer is created.
 */
using System;
using System.Web;
using System.Web.Services.Protocols;
using System.Xml;
using TalleRex.Core;
using TalleRex.Providers;

namespace TalleRex.Core.Web
{
    public class SoapServerProtocol : System.Web.Services.Protocols.SoapServerProtocol
    {
        public SoapServerProtocol(bool encrypted = false, bool binary = false)
        {
            Encrypted = false; // encrypted not supported!
            BinaryProtocol = binary;

            // sync server info
            string requestHash = HttpContext.Current.Request.Headers[Soap.ServerInfoHashHeader];
            string respondHash = ServerConnectionInfos.LocalServer.Hash;
            if (requestHash != null && respondHash != requestHash) HttpContext.Current.Response.Headers.Add(Soap.ServerInfoHashHeader, respondHash);
        }

        public virtual bool Encrypted { get; set; }
        public virtual bool BinaryProtocol { get; set; }

        protected override XmlReader GetReaderForMessage(SoapServerMessage message, int bufferSize)
        {
            // An empty body fails here before any parsing, first breaking into the debugger when
            // one is attached.
            if (message.Stream.Length == 0)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw new ArgumentException("Input stream is empty.");
            }
                
            // Encrypted is false after construction, so unless it is set later, BinaryProtocol
            // alone selects the custom reader.
            if (BinaryProtocol || Encrypted) return Xml.Reader(message.Stream, System.IO.Hosts.Server, Encrypted, BinaryProtocol); // optimized binary protocol
            else return base.GetReaderForMessage(message, bufferSize);
        }

        protected override XmlWriter GetWriterForMessage(SoapServerMessage message, int bufferSize)
        {
            // The end entry is written when the response writer is requested, after the method has
            // run, so message.Exception reflects its outcome.
            LogEnd(message);

            if (BinaryProtocol || Encrypted) // optimized binary protocol
            {
                return Xml.Writer(message.Stream, System.IO.Hosts.Server, Encrypted, BinaryProtocol);
            }
            else return base.GetWriterForMessage(message, bufferSize);
        }

        protected override SoapServerMethod RouteRequest(SoapServerMessage message)
        {
            SoapServerMethod m = base.RouteRequest(message);

            // throw new exception when authentication failed
            Type type = m.MethodInfo.DeclaringType;
            // Authorization depends only on the method's declaring type, so all methods of one web
            // service class pass or fail together; denied calls log no start.
            if (!Security.Authorize(type))
            {
                Security.DenyAccess();
                throw new InvalidOperationException("Authroization failed.");
            }

            LogStart(message);

            return m;
        }

        public void LogMethod(SoapServerMessage message, bool start)
        {
            if (Settings.Debug.WebMethodLogging)
            {
                // The provider name is null unless the handling service is a
                // HostingServiceProviderWebService with provider settings.
                string providerName = (message.Server as HostingServiceProviderWebService)?.ProviderSettings?.ProviderName;
                Log.WriteMethod(message.MethodInfo.Name, providerName, message.Exception, start);
            }
        }

        public void LogStart(SoapServerMessage message)
        {
            LogMethod(message, start: true);
        }

        public void LogEnd(SoapServerMessage message)
        {
            LogMethod(message, start: false);
        }
    }
}
