// Pieces of the server agent's proxy layer (ServiceProxy and its inner proxies, RemoteServer, ServerHealthInstance,
// VirtualFiles).
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;

namespace TalleRex.Core.Web
{
    /// <summary>An inner proxy that calls the service class in this process instead of over the network.</summary>
    public interface IDirectServiceProxy
    {
    }

    /// <summary>
    /// The inner proxy of the WSE 3.0 bindings. WSE 3.0 (Microsoft.Web.Services3) is served by no registry: this
    /// stand-in sends the same SOAP messages without the WS-Security policy (plain ASP.NET SOAP). It keeps the
    /// connection settings; the SOAP client that sends a call is the parent proxy, whose type (the one this proxy
    /// stands for) carries the service's binding, methods and headers.
    /// </summary>
    [System.Web.Services.WebServiceBinding]
    public class WSE3ServiceProxy : SoapHttpClientProtocol, IServiceProxy
    {
        /// <summary>The WSE proxy of a service proxy type (a SpecificWSE3ServiceProxy of it).</summary>
        public static WSE3ServiceProxy New(Type proxyType)
        {
            return (WSE3ServiceProxy)Activator.CreateInstance(typeof(SpecificWSE3ServiceProxy<>).MakeGenericType(proxyType));
        }

        public ServiceProxy ParentProxy { get; set; }

        /// <summary>MTOM is a WSE 3.0 encoding; this stand-in sends plain SOAP.</summary>
        public bool RequireMtom { get; set; }

        Version IServiceProxy.HttpVersion
        {
            get { return HttpVersion; }
            set { HttpVersion = value; }
        }

        /// <summary>Calls a method of the parent proxy's service by its SOAP description on the parent proxy type.</summary>
        public new object[] Invoke(string methodName, object[] parameters)
        {
            SoapHttpClientProtocol soap = ParentProxy;
            soap.Url = Url;
            soap.Timeout = Timeout;
            soap.Username = Username;
            soap.Password = Password;
            return ((IServiceProxy)ParentProxy).Invoke(methodName, parameters);
        }
    }

    /// <summary>
    /// A web client that keeps the status code of its last answer, errors included (ServerHealthInstance reads it
    /// after a failed download).
    /// </summary>
    public class AdvancedWebClient : WebClient
    {
        public AdvancedWebClient(bool allowAutoRedirect)
        {
            AllowAutoRedirect = allowAutoRedirect;
        }

        public bool AllowAutoRedirect { get; set; }

        public HttpStatusCode StatusCode { get; private set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request is HttpWebRequest http)
                http.AllowAutoRedirect = AllowAutoRedirect;
            return request;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            try
            {
                var response = base.GetWebResponse(request);
                StatusCode = (response as HttpWebResponse)?.StatusCode ?? HttpStatusCode.OK;
                return response;
            }
            catch (WebException e)
            {
                StatusCode = (e.Response as HttpWebResponse)?.StatusCode ?? HttpStatusCode.ServiceUnavailable;
                throw;
            }
        }
    }

    /// <summary>The operating system calls of the server agent's web plumbing.</summary>
    public static class OperatingSystemExtensions
    {
        /// <summary>
        /// Setting the web server's own bindings (ports and certificates of the IIS site) is the host's work; under
        /// Mono's ASP.NET the site's bindings are the front web server's (nginx) configuration.
        /// </summary>
        public static void SetServerBindings(this TalleRex.Base.OS.Contracts.IOperatingSystem os, Bindings? bindings, int? httpPort,
            int? httpsPort, int? tcpNetPort, X509Certificate httpsCertificate, X509Certificate tcpCertificate, bool? allowUnsafeCertificates)
        {
            throw new NotSupportedException("The server's bindings are set in the configuration of the web server that hosts it.");
        }
    }
}

namespace TalleRex.Providers
{
    /// <summary>A TimeSpan as XML serialization writes it ([XmlElement(typeof(XmlTimeSpan))]): its ticks.</summary>
    public class XmlTimeSpan
    {
        public XmlTimeSpan() { }

        public XmlTimeSpan(TimeSpan value)
        {
            Ticks = value.Ticks;
        }

        public long Ticks { get; set; }

        public static implicit operator TimeSpan(XmlTimeSpan value) => value == null ? TimeSpan.Zero : new TimeSpan(value.Ticks);
        public static implicit operator XmlTimeSpan(TimeSpan value) => new XmlTimeSpan(value);
    }
}

namespace TalleRex.Extensions
{
    public static class BindingsExtensions
    {
        /// <summary>True when any of the given bindings is set.</summary>
        public static bool Has(this Bindings bindings, Bindings any)
        {
            return (bindings & any) != 0;
        }
    }

    public static class TextExtensions
    {
        /// <summary>The text after the first occurrence of a marker; the whole text when it does not occur.</summary>
        public static string After(this string text, string marker)
        {
            var i = text.IndexOf(marker, StringComparison.Ordinal);
            return i < 0 ? text : text.Substring(i + marker.Length);
        }
    }
}
