/*
 * Splits a service proxy into two parts. A read-only configuration holds the credentials, a
 * TimeSpan timeout and the URL. A settable proxy surface mirrors the web-client and web-request
 * options. A configuration is applied to a ServiceProxy through Configure. IWCFServiceProxy adds a
 * WCF binding and an endpoint on top.
 */
using System.Net;
using System.Text;
using System.Web.Services.Protocols;

namespace TalleRex.Core.Web
{
	public interface IServiceProxyConfiguration
	{
        string Username { get; }
        string Password { get; }
        System.TimeSpan Timeout { get; }
        string ServerUrl { get; }
        /// <summary>
        /// Copies this configuration onto the given proxy.
        /// </summary>
        void Configure( ServiceProxy proxy );
    }

    public interface IServiceProxy
    {
        bool RequireMtom { get; set; }
        string Url { get; set; }
        bool UseDefaultCredentials { get; set; }
        ServiceProxy ParentProxy { get; set; }
        SoapProtocolVersion SoapVersion { get; set; }
        System.Version HttpVersion { get; set; }

        void Discover();
        object[] Invoke( string methodName, object[] parameters );

        #region Staff from WebClientProtocol

        bool AllowAutoRedirect { get; set; }
        CookieContainer CookieContainer { get; set; }
        bool EnableDecompression { get; set; }
        IWebProxy Proxy { get; set; }
        bool UnsafeAuthenticatedConnectionSharing { get; set; }
        string UserAgent { get; set; }

        #endregion

        #region Staff from WebRequest

        string ConnectionGroupName { get; set; }
        bool PreAuthenticate { get; set; }
        Encoding RequestEncoding { get; set; }
        /// <summary>
        /// This timeout is an int, unlike the TimeSpan Timeout in IServiceProxyConfiguration.
        /// </summary>
        int Timeout { get; set; }

        #endregion

        string Password { get; set; }
        string Username { get; set; }
    }

    public interface IWCFServiceProxy : IServiceProxy
    {
        /// <summary>
        /// The WCF binding and endpoint address used for the call.
        /// </summary>
        System.ServiceModel.Channels.Binding Binding { get; set; }
        System.ServiceModel.EndpointAddress Endpoint { get; set; }
    }
}
