using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml.Serialization;
using TalleRex.Core.Web.WebServices;
using TalleRex.Providers;
using TalleRex.Providers.Common;

namespace TalleRex.Core.Web
{
    [ServiceContract( Namespace = "http://elvilio/TalleRex/server/", Name = "ServerInfo" )]
    [GeneratedCodeAttribute( "TalleRex", "1.1.0.0" )]
    public interface IServerInfoContract
    {
        [OperationContract]
        ServerConnectionInfoInstance GetServerInfo();

        [OperationContract]
        string Echo( string message );

        [OperationContract]
        byte[] EchoBytes( byte[] message );

        [OperationContract]
        string SecureEcho( string message );

        [OperationContract]
        ServerHealth GetHealth();

        [OperationContract]
        void ResetEncryptionKey();

        [OperationContract]
        void ResetServerConnectionInfos( bool force = false );

        [OperationContract]
        void SetServerBindings( Nullable<Bindings> bindings, [Optional] int? HttpPort,
            [Optional] int? HttpsPort, [Optional] int? NetTcpPort, [Optional] X509Certificate httpsCertificate,
            [Optional] X509Certificate tcpCertificate, [Optional] bool? allowUnsafeCertificates );

        [OperationContract]
        void Touch();

        [OperationContract]
        void KeepAlive( [XmlElement( typeof ( XmlTimeSpan ) )] TimeSpan keepAlive );

        [OperationContract]
        void UpgradeServerTo1p1( ProxySettings proxySettings, string password );
    }
}
