/*
 * Serves server information as both an ASMX web service and a WCF contract, and the attributes
 * mark which calls need authentication, encryption or HTTP PUT. Read calls return the local
 * server's connection info or run a health check against the base URL. The echo calls return their
 * input unchanged. The calls that change state act only when Security.IsServerAdmin is true;
 * otherwise they return without error and do nothing. KeepAlive moves the shared
 * Services.KeepAliveTime, and UpgradeServerTo1p1 always throws.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services;
using System.Xml.Serialization;
using TalleRex.Core;
using TalleRex.Core.Web.Http;
using TalleRex.Providers;
using TalleRex.Providers.Common;

namespace TalleRex.Core.Web.WebServices
{
    [WebService( Namespace = "http://elvilio/TalleRex/server/" )]
    [WebServiceBinding( ConformsTo = WsiProfiles.BasicProfile1_1 )]
    [ToolboxItem( false )]
    [System.ComponentModel.DesignerCategory( "" )]
    [System.ServiceModel.ServiceContract( Namespace = "http://elvilio/TalleRex/server/" )]
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(
        RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Required )]
    public class ServerInfo : WebService
    {
        /// <summary>
        /// Returns the shared connection info of the local server, not a copy made for this call.
        /// </summary>
        [WebMethod]
        [Cynedex10Compatible]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebGet]
        [SafeBindings]
        public ServerConnectionInfoInstance GetServerInfo()
        {
            return ServerConnectionInfos.LocalServer;
        }

        [WebMethod]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebGet]
        public string Echo( string message )
        {
            // Returns the message as received, so a caller can check a round trip.
            return message;
        }

        [WebMethod]
        [System.ServiceModel.OperationContract]
        [HttpPut]
        [System.ServiceModel.Web.WebGet]
        public byte[] EchoBytes( [FromBody] byte[] message )
        {
            // The bytes come from the request body and go back unchanged.
            return message;
        }

        /// <summary>
        /// The same echo as Echo, but marked Encrypted, so it can test the encrypted channel.
        /// </summary>
        [WebMethod]
        [Encrypted]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebGet]
        public string SecureEcho( string message )
        {
            return message;
        }

        [WebMethod]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebGet]
        public ServerHealth GetHealth()
        {
            // Runs a health check against Services.BaseUrl and returns the result.
            return ServerHealth.Check( Services.BaseUrl );
        }

        [WebMethod]
        [Authenticated]
        [HttpPut]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebGet]
        public void ResetEncryptionKey()
        {
        }

        [WebMethod]
        [Authenticated]
        [HttpPut]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebGet]
        public void ResetServerConnectionInfos( bool force = false )
        {
            // A caller who is authenticated but not a server admin gets no error, and nothing is
            // reset.
            if ( Security.IsServerAdmin )
                ServerConnectionInfos.Reset( force );
        }

        [WebMethod]
        [Authenticated]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebInvoke( Method = "PATCH" )]
        public void SetServerBindings( Nullable<Bindings> bindings, int? HttpPort = null, int? HttpsPort = null,
            int? NetTcpPort = null, X509Certificate httpsCertificate = null, X509Certificate tcpCertificate = null,
            bool? allowUnsafeCertificates = null )
        {
            // Only a server admin applies the bindings. Null arguments are passed on as they are,
            // and any other caller is silently ignored.
            if ( Security.IsServerAdmin )
                Services.SetServerBindings( bindings, HttpPort, HttpsPort, NetTcpPort, httpsCertificate,
                    tcpCertificate, allowUnsafeCertificates );
        }

        [WebMethod]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebGet]
        public void Touch()
        {
        }

        [WebMethod]
        [Authenticated]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebGet]
        public void KeepAlive( [XmlElement( typeof ( XmlTimeSpan ) )] TimeSpan keepAlive )
        {
            // The time left until Startup + KeepAliveTime, counted from now, plus keepAlive
            // becomes the new KeepAliveTime. For example, 10 minutes left plus a keepAlive of 15
            // minutes stores 25 minutes. A server kept alive without end (KeepServerAlive not set,
            // TimeSpan.MaxValue) stays so.
            if ( Services.KeepAliveTime != TimeSpan.MaxValue )
                Services.KeepAliveTime = Services.Startup + Services.KeepAliveTime - DateTime.Now + keepAlive;
        }

        #region compatibility code

        /// <summary>
        /// Kept so clients of the older protocol still find this method.
        /// </summary>
        [Cynedex10Compatible]
        [HttpPut]
        [WebMethod]
        [System.ServiceModel.OperationContract]
        public void UpgradeServerTo1p1()
        {
            // Throws on every call.
            throw new Exception( "Mockup for cynedex 1.0 to 1.1 update compatibility" );
        }

        #endregion
    }
}
