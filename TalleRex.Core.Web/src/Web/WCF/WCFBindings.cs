/*
 * Builds, once per application domain, a shared set of WCF bindings, security settings and
 * endpoint behaviors that other code reads from static fields. Size limits and timeouts are
 * declared first, and the static constructor feeds them into the bindings. The web HTTP, WS and
 * named-pipe bindings and their security objects are created only when Runtime.IsMono is false, so
 * on Mono those fields stay null. The binary, TCP and basic bindings and the two web behaviors are
 * built on every runtime. AuthenticateBehavior and AuthorizeBehavior are not assigned by the
 * static constructor.
 */
using System.Security.Authentication.ExtendedProtection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.ServiceModel.Web;
using System.Text;
using System.Net.Security;
using TalleRex.Extensions;

namespace TalleRex.Core.Web.WCF
{
    public class WCFBindings
    {
        /// <summary>
        /// Byte counts: KB is 1024, MB is 1048576 and GB is 1073741824. The TCP limits use GB,
        /// which is half of int.MaxValue, while the pipe limits use Infinite (2147483647). These
        /// are compile-time constants, so an expression like 2 * GB would be rejected as an int
        /// overflow. Reading them does not run the static constructor.
        /// </summary>
        public const int
            KB                         = 1 * 1024,
            MB                         = 1 * 1024 * 1024,
            GB                         = 1 * 1024 * 1024 * 1024,
            Infinite                   = int.MaxValue,
            MaxTcpBufferSize           = GB,
            MaxTcpReceivedMessageSize  = GB,
            MaxTcpBufferPoolSize       = GB,
            MaxTcpConnections          = 100,
            MaxPipeBufferSize          = Infinite,
            MaxPipeReceivedMessageSize = Infinite,
            MaxPipeBufferPoolSize      = Infinite,
            MaxPipeConnections         = 10;

        /// <summary>
        /// Static field initializers run before the static constructor body, so these values are
        /// ready when the bindings copy them. ReceiveTimeout uses MaxPipeConnections as its count,
        /// so changing the pipe connection limit from 10 also changes the receive timeout.
        /// </summary>
        public static readonly System.TimeSpan
            OpenTimeout    = 5.Seconds(),
            CloseTimeout   = 5.Seconds(),
            ReceiveTimeout = MaxPipeConnections.Minutes(),
            SendTimeout    = 2.Minutes();

        /// <summary>
        /// Reads Services.HttpsCertificate on every access instead of storing it.
        /// </summary>
        public static string
            CertificateName                 { get { return Services.HttpsCertificate; } }

        /// <summary>
        /// These stay null on Mono, because all four are assigned only inside the Runtime.IsMono
        /// check.
        /// </summary>
        public static WebHttpBinding
            WebJsonBinding,
            WebXmlBinding,
            WebSSLJsonBinding,
            WebSSLXmlBinding;

        /// <summary>
        /// On Mono, WsBinding, WsSSLBinding and NetPipeBinding stay null. The other eight are
        /// assigned on every runtime.
        /// </summary>
        public static Binding
            WsBinding,
            WsSSLBinding,
            BasicBinding,
            BasicSSLBinding,
            EncryptedBasicBinding,
            BinaryBinding,
            BinarySSLBinding,
            EncryptedBinaryBinding,
            NetTcpBinding,
            NetTcpUnencryptedBinding,
            NetPipeBinding;

        /// <summary>
        /// Assigned last in the static constructor, one instance each. JsonBehavior holds a
        /// BRILALINWebHttpBehavior and XmlBehavior holds a BRILALINWebXmlBehavior.
        /// </summary>
        public static WebHttpBehavior
            JsonBehavior,
            XmlBehavior;

        /// <summary>
        /// The static constructor leaves both of these null.
        /// </summary>
        public static IServiceBehavior
            AuthenticateBehavior,
            AuthorizeBehavior;

        /// <summary>
        /// Each instance is assigned to two bindings: WebSSLSecurity to both SSL web bindings, and
        /// WebSecurity to both plain ones. Both are null on Mono.
        /// </summary>
        public static WebHttpSecurity
            WebSSLSecurity,
            WebSecurity;

        /// <summary>
        /// WsSecurity feeds WsBinding and WsSSLSecurity feeds WsSSLBinding. Both are null on Mono.
        /// </summary>
        public static WSHttpSecurity
            WsSecurity,
            WsSSLSecurity;
				
        
        /// <summary>
        /// Runs once, before the first use of any static field or property of this class. If any
        /// step throws, for example while reading Security.Realm or Xml.Quotas, the runtime raises
        /// TypeInitializationException. Every later use of the class then fails with that same
        /// exception.
        /// </summary>
        static WCFBindings()
        {
            // Everything in this block is skipped on Mono, which leaves the web, WS and named-pipe
            // fields null.
            if (!Runtime.IsMono)
            {
                // HTTPS transport security with no client credential, and extended-protection
                // (channel-binding) checks never enforced. The realm comes from Security.Realm.
                WebSSLSecurity = new WebHttpSecurity()
                {
                    Mode = WebHttpSecurityMode.Transport,
                    Transport = new HttpTransportSecurity()
                    {
                        ClientCredentialType = HttpClientCredentialType.None,
                        ExtendedProtectionPolicy = new ExtendedProtectionPolicy(PolicyEnforcement.Never),
                        Realm = Security.Realm
                    }
                };

                // Security mode is None, while the transport settings mirror WebSSLSecurity's.
                WebSecurity = new WebHttpSecurity()
                {
                    Mode = WebHttpSecurityMode.None,
                    Transport = new HttpTransportSecurity()
                    {
                        ClientCredentialType = HttpClientCredentialType.None,
                        ExtendedProtectionPolicy = new ExtendedProtectionPolicy(PolicyEnforcement.Never),
                        Realm = Security.Realm
                    }
                };

                // Streamed transfer, UTF-8 output, cookies allowed, strong-wildcard host matching,
                // proxy bypass for local addresses and the shared timeouts. Both XML bindings
                // below copy their settings from this object, so it must be created before them.
                WebJsonBinding = new WebHttpBinding()
                {
                    AllowCookies                 = true,
                    CrossDomainScriptAccessEnabled = false,
                    Name                         = "webJson",
                    WriteEncoding                = Encoding.UTF8,
                    HostNameComparisonMode       = HostNameComparisonMode.StrongWildcard,
                    TransferMode                 = TransferMode.Streamed,
                    UseDefaultWebProxy           = true,
                    BypassProxyOnLocal           = true,
                    ReceiveTimeout               = ReceiveTimeout,
                    SendTimeout                  = SendTimeout,
                    OpenTimeout                  = OpenTimeout,
                    CloseTimeout                 = CloseTimeout,
                    Security                     = WebSecurity
                };

                // Differs from WebJsonBinding only in its name, WeakWildcard host matching and
                // transport security.
                WebSSLJsonBinding = new WebHttpBinding()
                {
                    AllowCookies                 = true,
                    CrossDomainScriptAccessEnabled = false,
                    Name                         = "webJsonSSL",
                    WriteEncoding                = Encoding.UTF8,
                    HostNameComparisonMode       = HostNameComparisonMode.WeakWildcard,
                    TransferMode                 = TransferMode.Streamed,
                    UseDefaultWebProxy           = true,
                    BypassProxyOnLocal           = true,
                    ReceiveTimeout               = ReceiveTimeout,
                    SendTimeout                  = SendTimeout,
                    OpenTimeout                  = OpenTimeout,
                    CloseTimeout                 = CloseTimeout,
                    Security                     = WebSSLSecurity
                };

                // Reads WebJsonBinding's property values once, so later changes to
                // WebJsonBinding's properties do not carry over. Only the name differs.
                WebXmlBinding = new WebHttpBinding()
                {
                    AllowCookies                 = WebJsonBinding.AllowCookies,
                    CrossDomainScriptAccessEnabled = WebJsonBinding.CrossDomainScriptAccessEnabled,
                    Name                         = "webXml",
                    WriteEncoding                = WebJsonBinding.WriteEncoding,
                    HostNameComparisonMode       = WebJsonBinding.HostNameComparisonMode,
                    TransferMode                 = WebJsonBinding.TransferMode,
                    UseDefaultWebProxy           = WebJsonBinding.UseDefaultWebProxy,
                    BypassProxyOnLocal           = WebJsonBinding.BypassProxyOnLocal,
                    ReceiveTimeout               = ReceiveTimeout,
                    SendTimeout                  = SendTimeout,
                    OpenTimeout                  = OpenTimeout,
                    CloseTimeout                 = CloseTimeout,
                    Security                     = WebSecurity
                };

                // Also copies from WebJsonBinding, not WebSSLJsonBinding. Its host-name mode is
                // therefore StrongWildcard, while the SSL JSON binding uses WeakWildcard. Only the
                // name and security differ from WebXmlBinding.
                WebSSLXmlBinding = new WebHttpBinding()
                {
                    AllowCookies                 = WebJsonBinding.AllowCookies,
                    CrossDomainScriptAccessEnabled = WebJsonBinding.CrossDomainScriptAccessEnabled,
                    Name                         = "webXmlSSL",
                    WriteEncoding                = WebJsonBinding.WriteEncoding,
                    HostNameComparisonMode       = WebJsonBinding.HostNameComparisonMode,
                    TransferMode                 = WebJsonBinding.TransferMode,
                    UseDefaultWebProxy           = WebJsonBinding.UseDefaultWebProxy,
                    BypassProxyOnLocal           = WebJsonBinding.BypassProxyOnLocal,
                    ReceiveTimeout               = ReceiveTimeout,
                    SendTimeout                  = SendTimeout,
                    OpenTimeout                  = OpenTimeout,
                    CloseTimeout                 = CloseTimeout,
                    Security                     = WebSSLSecurity
                };

                // Message-level security with user-name credentials. Service credential
                // negotiation and security context sessions are both turned off.
                WsSecurity = new WSHttpSecurity();
                    WsSecurity.Message.NegotiateServiceCredential = false;
                    WsSecurity.Message.EstablishSecurityContext   = false;
                    WsSecurity.Message.AlgorithmSuite             = SecurityAlgorithmSuite.Default;
                    WsSecurity.Mode                               = SecurityMode.Message;
                    WsSecurity.Message.ClientCredentialType       = MessageCredentialType.UserName;
                    WsSecurity.Message.AlgorithmSuite             = SecurityAlgorithmSuite.Default;

                // Transport (HTTPS) security with no client credential. The Message settings are
                // filled in as well, with MessageCredentialType.None.
                WsSSLSecurity = new WSHttpSecurity();
                    WsSSLSecurity.Message.NegotiateServiceCredential  = false;
                    WsSSLSecurity.Message.EstablishSecurityContext    = false;
                    WsSSLSecurity.Message.AlgorithmSuite              = SecurityAlgorithmSuite.Default;
                    WsSSLSecurity.Mode                                = SecurityMode.Transport;
                    WsSSLSecurity.Transport.ClientCredentialType      = HttpClientCredentialType.None;
                    WsSSLSecurity.Transport.Realm                     = Security.Realm;
                    WsSSLSecurity.Message.ClientCredentialType        = MessageCredentialType.None;

                // A text-encoded UTF-8 WS binding with cookies, no transaction flow, local proxy
                // bypass and the shared timeouts. WsSSLBinding below repeats every setting except
                // its name and security.
                WsBinding = new WSHttpBinding()
                {
                    Name = "ws",
                    AllowCookies = true,
                    MessageEncoding = WSMessageEncoding.Text,
                    TextEncoding = Encoding.UTF8,
                    Security = WsSecurity,
                    BypassProxyOnLocal = true,
                    TransactionFlow = false,
                    ReceiveTimeout = ReceiveTimeout,
                    SendTimeout = SendTimeout,
                    OpenTimeout = OpenTimeout,
                    CloseTimeout = CloseTimeout,
                    HostNameComparisonMode = HostNameComparisonMode.StrongWildcard
                };

                WsSSLBinding = new WSHttpBinding()
                {
                    Name = "wsSSL",
                    AllowCookies = true,
                    MessageEncoding = WSMessageEncoding.Text,
                    TextEncoding = Encoding.UTF8,
                    Security = WsSSLSecurity,
                    BypassProxyOnLocal = true,
                    TransactionFlow = false,
                    ReceiveTimeout = ReceiveTimeout,
                    SendTimeout = SendTimeout,
                    OpenTimeout = OpenTimeout,
                    CloseTimeout = CloseTimeout,
                    HostNameComparisonMode = HostNameComparisonMode.StrongWildcard
                };

                // No timeouts are set here, so this binding keeps the NetNamedPipeBinding defaults
                // instead of the shared values. Host names must match exactly and transfer is
                // streamed. The buffer, message and pool limits are 2147483647 bytes, connections
                // are capped at MaxPipeConnections (10), reader quotas come from Xml.Quotas and
                // pipe security is off.
                NetPipeBinding = new NetNamedPipeBinding()
                {
                    Name = "netPipe",
                    TransactionFlow = false,
                    HostNameComparisonMode = HostNameComparisonMode.Exact,
                    TransactionProtocol = System.ServiceModel.TransactionProtocol.Default,
                    TransferMode = TransferMode.Streamed,
                    MaxBufferSize = int.MaxValue,
                    MaxReceivedMessageSize = MaxPipeReceivedMessageSize,
                    MaxBufferPoolSize = MaxPipeBufferPoolSize,
                    MaxConnections = MaxPipeConnections,
                    ReaderQuotas = Xml.Quotas,
                    Security = new NetNamedPipeSecurity()
                    {
                        Mode = NetNamedPipeSecurityMode.None
                    }
                };
            }

            // The object initializer runs after the BinaryHttpBinding constructor, so the
            // constructor's Name "binaryHttpBinding" is replaced by "binaryHttp". The shared
            // timeouts are applied at the same point.
            BinaryBinding = new BinaryHttpBinding()
            {
                Name            = "binaryHttp",
                ReceiveTimeout  = ReceiveTimeout,
                SendTimeout     = SendTimeout,
                OpenTimeout     = OpenTimeout,
                CloseTimeout    = CloseTimeout
            };

            // Same pattern over HTTPS, so the final name is "binaryHttps".
            BinarySSLBinding = new BinaryHttpsBinding()
            {
                Name            = "binaryHttps",
                ReceiveTimeout  = ReceiveTimeout,
                SendTimeout     = SendTimeout,
                OpenTimeout     = OpenTimeout,
                CloseTimeout    = CloseTimeout
            };

            // Streamed TCP with 1073741824-byte (GB) buffer, message and pool limits, no port
            // sharing and reader quotas from Xml.Quotas. Transport security encrypts and signs
            // without asking for a client credential.
            NetTcpBinding = new NetTcpBinding()
            {
                Name                   = "netTcp",
                TransactionFlow        = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                TransactionProtocol    = System.ServiceModel.TransactionProtocol.Default,
                TransferMode           = TransferMode.Streamed,
                MaxBufferSize          = MaxTcpBufferSize,
                MaxReceivedMessageSize = MaxTcpReceivedMessageSize,
                MaxBufferPoolSize      = MaxTcpBufferPoolSize,
                PortSharingEnabled     = false,
                ReaderQuotas           = Xml.Quotas,
                ReceiveTimeout         = ReceiveTimeout,
                SendTimeout            = SendTimeout,
                OpenTimeout            = OpenTimeout,
                CloseTimeout           = CloseTimeout,
                Security               = new NetTcpSecurity()
                {
                    Mode = SecurityMode.Transport,
                    Transport = new TcpTransportSecurity()
                    {
                        ClientCredentialType = TcpClientCredentialType.None,
                        ProtectionLevel = ProtectionLevel.EncryptAndSign
                    }
                }
            };

            // The same as NetTcpBinding except for its name and security mode None, so the
            // transport neither encrypts nor signs.
            NetTcpUnencryptedBinding = new NetTcpBinding()
            {
                Name                   = "netTcpUnencrypted",
                TransactionFlow        = false,
                HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                TransactionProtocol    = System.ServiceModel.TransactionProtocol.Default,
                TransferMode           = TransferMode.Streamed,
                MaxBufferSize          = MaxTcpBufferSize,
                MaxReceivedMessageSize = MaxTcpReceivedMessageSize,
                MaxBufferPoolSize      = MaxTcpBufferPoolSize,
                PortSharingEnabled     = false,
                ReaderQuotas           = Xml.Quotas,
                ReceiveTimeout         = ReceiveTimeout,
                SendTimeout            = SendTimeout,
                OpenTimeout            = OpenTimeout,
                CloseTimeout           = CloseTimeout,
                Security               = new NetTcpSecurity()
                {
                    Mode = SecurityMode.None
                }
            };

            // Text SOAP over HTTPS with UTF-8, cookies and messages of up to 2147483647 bytes.
            // Transport security asks for no client credential and takes its realm from
            // Security.Realm.
            BasicSSLBinding = new BasicHttpsBinding()
            {
                Name                   = "basicHttps",
                AllowCookies           = true,
                MessageEncoding        = WSMessageEncoding.Text,
                MaxReceivedMessageSize = int.MaxValue,
                TextEncoding           = Encoding.UTF8,
                ReceiveTimeout         = ReceiveTimeout,
                SendTimeout            = SendTimeout,
                OpenTimeout            = OpenTimeout,
                CloseTimeout           = CloseTimeout,
                Security               = new BasicHttpsSecurity()
                {
                    Mode = BasicHttpsSecurityMode.Transport,
                    Transport = new HttpTransportSecurity()
                    {
                        ClientCredentialType = HttpClientCredentialType.None,
                        Realm = Security.Realm
                    }
                }
            };

            // The same settings as BasicSSLBinding, but over plain HTTP with security mode None.
            BasicBinding = new BasicHttpBinding()
            {
                Name                   = "basicHttp",
                AllowCookies           = true,
                MessageEncoding        = WSMessageEncoding.Text,
                MaxReceivedMessageSize = int.MaxValue,
                TextEncoding           = Encoding.UTF8,
                ReceiveTimeout         = ReceiveTimeout,
                SendTimeout            = SendTimeout,
                OpenTimeout            = OpenTimeout,
                CloseTimeout           = CloseTimeout,
                Security               = new BasicHttpSecurity()
                {
                    Mode = BasicHttpSecurityMode.None,
                    Transport = new HttpTransportSecurity()
                    {
                        ClientCredentialType = HttpClientCredentialType.None
                    }
                }
            };

            // The name "encryptedBinaryHttp" replaces the constructor's
            // "encryptedBinaryHttpBinding". The element stack is the binary-over-HTTP one that
            // EncryptedBinaryHttpBinding builds.
            EncryptedBinaryBinding = new EncryptedBinaryHttpBinding()
            {
                Name            = "encryptedBinaryHttp",
                ReceiveTimeout  = ReceiveTimeout,
                SendTimeout     = SendTimeout,
                OpenTimeout     = OpenTimeout,
                CloseTimeout    = CloseTimeout
            };

            // Likewise, the constructor's "encryptedBasicHttpBinding" becomes
            // "encryptedBasicHttp".
            EncryptedBasicBinding = new EncryptedBasicHttpBinding()
            {
                Name            = "encryptedBasicHttp",
                ReceiveTimeout  = ReceiveTimeout,
                SendTimeout     = SendTimeout,
                OpenTimeout     = OpenTimeout,
                CloseTimeout    = CloseTimeout
            };

            // Built last and on every runtime, with one instance each that every reader of these
            // fields receives.
            JsonBehavior = new BRILALINWebHttpBehavior();
            XmlBehavior = new BRILALINWebXmlBehavior();
        }
    }
}
