using System;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using TalleRex.Core;

namespace TalleRex.Core.Web.WCF
{
    /// <summary>
    /// This class exposes the Binding Objects for you.  Many of them are looked for by default, so copy/paste or expand upon this class.
    /// </summary>
    public class WCFBindingsExtensions
    {
        public const int KB = 1024;
        public const int MB = 1024 * 1024;
        /// <summary>
        /// 1024 * 1024 * 1024 = 1073741824 fits in an int (max 2147483647); doubling it to 2GB
        /// would overflow the constant expression and fail to compile.
        /// </summary>
        public const int GB = 1024 * 1024 * 1024;

        // int.MaxValue = 2147483647
        public const int Infinite = int.MaxValue;

        /// <summary>
        /// 1GB by default
        /// </summary>
        public const int MaxTcpBufferSize = GB;
        /// <summary>
        /// 1GB by default
        /// </summary>
        public const int MaxTcpReceivedMessageSize = GB;
        /// <summary>
        /// 1GB by default
        /// </summary>
        public const int MaxTcpBufferPoolSize = GB;
        /// <summary>
        /// 100 by default
        /// </summary>
        public const int MaxTcpConnections = 100;

        /// <summary>
        /// 2147483647 by default
        /// </summary>
        public const int MaxPipeBufferSize = Infinite;
        /// <summary>
        /// 2147483647 by default
        /// </summary>
        public const int MaxPipeReceivedMessageSize = Infinite;
        /// <summary>
        /// 2147483647 by default
        /// </summary>
        public const int MaxPipeBufferPoolSize = Infinite;
        /// <summary>
        /// 10 by default
        /// </summary>
        public const int MaxPipeConnections = 10;

        /// <summary>
        /// These are copied once, when this type is initialized, so later changes to the
        /// WCFBindings timeouts are not seen here or in bindings built from them.
        /// </summary>
        public static readonly TimeSpan OpenTimeout = WCFBindings.OpenTimeout;
        public static readonly TimeSpan CloseTimeout = WCFBindings.CloseTimeout;
        public static readonly TimeSpan ReceiveTimeout = WCFBindings.ReceiveTimeout;
        public static readonly TimeSpan SendTimeout = WCFBindings.SendTimeout;

        /// <summary>
        /// Unlike the timeouts, this is read from WCFBindings on every access.
        /// </summary>
        public static string CertificateName
        {
            get
            {
                return WCFBindings.CertificateName;
            }
        }
        #region Bindings


        /// <summary>
        /// 
        /// WSHttpBinding
        /// The message-secured profile with user name credentials.
        /// </summary>
        public static Binding WsBinding;
        /// <summary>
        /// 
        /// WSHttpBinding
        /// The transport-secured (ssl) profile.
        /// </summary>
        public static Binding WsSSLBinding;

        /// <summary>
        /// 
        /// BasicHttpBinding 
        /// Widely interoperable web services compatibility (basic profile 1.0, WS-I)
        /// </summary>
        public static Binding BasicBinding;

        /// <summary>
        /// 
        /// BasicHttpsBinding 
        /// Widely interoperable web services compatibility (basic profile 1.0, WS-I)
        /// </summary>
        public static Binding BasicSSLBinding;

        /// <summary>
        /// Encrypted message content for general web server scenarios
        /// </summary>
        public static Binding EncryptedBasicBinding;

        /// <summary>
        /// Binary encoding, typically for smart client applications.
        /// </summary>
        public static Binding BinaryBinding;

        /// <summary>
        /// Binary encoding over ssl, typically for smart client applications.
        /// </summary>
        public static Binding BinarySSLBinding;

        /// <summary>
        /// Encrypted message content for smart client applications.
        /// </summary>
        public static Binding EncryptedBinaryBinding;

        /// <summary>
        /// The optimized TCP service, typically for LAN communications.
        /// </summary>
        public static Binding NetTcpBinding;

        /// <summary>
        /// The optimized TCP service, typically for LAN communications.
        /// </summary>
        public static Binding NetTcpUnencryptedBinding;

        /// <summary>
        /// 
        /// NetNamedPipeBinding
        /// The optimized local IPC service, typically for InProc communications..
        /// </summary>
        public static Binding NetPipeBinding;
        #endregion
        #region Behaviors
        /// <summary>
        /// let client provide credentials
        /// </summary>
        public static IServiceBehavior AuthenticateBehavior;

        /// <summary>
        /// service authorization behavior
        /// </summary>
        public static IServiceBehavior AuthorizeBehavior;
        #endregion
        #region Web Bindings
        /// <summary>
        /// no wsdl, no xsd, no  headers, no knowledge, just raw data
        /// </summary>
        public static WebHttpBinding WebJsonBinding;
        /// <summary>
        /// no wsdl, no xsd, no  headers, no knowledge, just raw data
        /// </summary>
        public static WebHttpBinding WebXmlBinding;
        /// <summary>
        /// no wsdl, no xsd, no  headers, no knowledge, just raw data
        /// </summary>
        public static WebHttpBinding WebSSLJsonBinding;
        /// <summary>
        /// no wsdl, no xsd, no  headers, no knowledge, just raw data
        /// </summary>
        public static WebHttpBinding WebSSLXmlBinding;
        public static WebHttpBehavior JsonBehavior;
        public static WebHttpBehavior XmlBehavior;
        public static WebHttpSecurity WebSSLSecurity;
        public static WebHttpSecurity WebSecurity;
        #endregion
        #region Security & Transport
        public static WSHttpSecurity WsSecurity;
        public static WSHttpSecurity WsSSLSecurity;
        #endregion
        /// <summary>
        /// An explicit static constructor, even an empty one, removes beforefieldinit, so the
        /// static initializers above run at the first access of this type and not earlier.
        /// </summary>
        static WCFBindingsExtensions()
        {
        }

        /// <summary>
        /// Call this before reading any binding or behavior, here or on WCFBindings. It assigns
        /// only WsBinding, WsSSLBinding, NetPipeBinding, BasicSSLBinding, the two WS security
        /// objects and the two behaviors; the other Binding and Web fields stay null. A second call
        /// builds new instances and republishes them, while hosts already opened keep the old ones.
        /// </summary>
        public static void Init()
        {
            WsSecurity = new WSHttpSecurity();
            // Without negotiation the client must already hold the service certificate. Without a
            // security context each message is secured on its own, with no secure session.
            WsSecurity.Message.NegotiateServiceCredential = false;
            WsSecurity.Message.EstablishSecurityContext = false;
            WsSecurity.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            WsSecurity.Mode = System.ServiceModel.SecurityMode.Message;
            // UserName credentials in Message mode need a service certificate to protect them.
            WsSecurity.Message.ClientCredentialType = System.ServiceModel.MessageCredentialType.UserName;
            WsSecurity.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;

            WsSSLSecurity = new WSHttpSecurity();
            WsSSLSecurity.Message.NegotiateServiceCredential = false;
            WsSSLSecurity.Message.EstablishSecurityContext = false;
            WsSSLSecurity.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            // In Transport mode, HTTPS carries the protection, so the endpoint address must use
            // https.
            WsSSLSecurity.Mode = System.ServiceModel.SecurityMode.Transport;
            //http-client cannot use Transport Credential
            WsSSLSecurity.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.None;
            WsSSLSecurity.Transport.Realm = Security.Realm;
            WsSSLSecurity.Message.ClientCredentialType = System.ServiceModel.MessageCredentialType.None;
            
//===============================================

            WsBinding = new WSHttpBinding()
                               {
                                   Name = "ws", AllowCookies = true, MessageEncoding = WSMessageEncoding.Text,
                                   TextEncoding = System.Text.Encoding.UTF8, Security = WsSecurity,
                                   BypassProxyOnLocal = true, TransactionFlow = false,
                                   ReceiveTimeout = ReceiveTimeout, SendTimeout = SendTimeout, OpenTimeout = OpenTimeout,
                                   CloseTimeout = CloseTimeout,
                                   HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard
                               };

          
            // Publishing into WCFBindings lets code that reads WCFBindings use the binding built
            // here; that code sees null until Init has run.
            WCFBindings.WsBinding = WsBinding;

//===============================================

            WsSSLBinding = new WSHttpBinding()
                               {
                                   Name = "wsSSL",
                                   AllowCookies = true, MessageEncoding = WSMessageEncoding.Text,
                                   TextEncoding = System.Text.Encoding.UTF8, Security = WsSSLSecurity,
                                   BypassProxyOnLocal = true, TransactionFlow = false,
                                   ReceiveTimeout = ReceiveTimeout, SendTimeout = SendTimeout, OpenTimeout = OpenTimeout,
                                   CloseTimeout = CloseTimeout,
                                   HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard
                               };
           
            WCFBindings.WsSSLBinding = WsSSLBinding;
//===============================================

            

            NetPipeBinding = new NetNamedPipeBinding()
                             {
                                 Name = "netPipe",
                                 TransactionFlow = false,
                                 HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.Exact,
                                 TransactionProtocol = System.ServiceModel.TransactionProtocol.Default,
                                 TransferMode = System.ServiceModel.TransferMode.Streamed,
                                 MaxBufferSize = int.MaxValue,
                                 MaxReceivedMessageSize = int.MaxValue,
                                 MaxBufferPoolSize = int.MaxValue,
                                 MaxConnections = MaxPipeConnections,
                                 ReaderQuotas = TalleRex.Core.Web.Xml.Quotas,
                                 Security = new NetNamedPipeSecurity() {Mode = NetNamedPipeSecurityMode.None}
                                
                             };
            // Streamed transfer lets bodies be read as streams instead of being held in memory.
            // The int.MaxValue limits match the MaxPipe* constants, and the reader quotas still
            // bound XML depth and lengths. Pipe security is off, and at most MaxPipeConnections
            // (10) connections are pooled.
            WCFBindings.NetPipeBinding = NetPipeBinding;
//===============================================
           
            BasicSSLBinding = new BasicHttpsBinding()
                              {
                                  Name = "basicHttps",
                                  AllowCookies = true, MessageEncoding = WSMessageEncoding.Text,
                                  MaxBufferSize = int.MaxValue,
                                  MaxReceivedMessageSize = int.MaxValue,
                                  TextEncoding = System.Text.Encoding.UTF8,
                                  ReceiveTimeout = ReceiveTimeout, SendTimeout = SendTimeout, OpenTimeout = OpenTimeout,
                                  CloseTimeout = CloseTimeout,
                                 Security =  new BasicHttpsSecurity() {  
                                 Mode = BasicHttpsSecurityMode.Transport,
                                 Transport = new HttpTransportSecurity(){ 
                                     ClientCredentialType = HttpClientCredentialType.None, 
                                     Realm = Security.Realm
                                     } 
                 }
                              };


            // MaxBufferSize and MaxReceivedMessageSize are raised together, while the transfer mode stays buffered.
            WCFBindings.BasicSSLBinding = BasicSSLBinding;
//===============================================


            AuthenticateBehavior = new ServiceAuthenticationBehavior()
                                   {
                                       AuthenticationSchemes = AuthenticationSchemes.None,
                                       ServiceAuthenticationManager = new AuthenticationManager()
                                   };
            // The base ServiceAuthorizationManager's CheckAccessCore returns true, so every call
            // that passes authentication is admitted; narrowing access takes a derived manager.
            AuthorizeBehavior = new ServiceAuthorizationBehavior()
                                {
                                    ServiceAuthorizationManager = new ServiceAuthorizationManager()
                                };
            // Both behaviors are published to WCFBindings for the hosts that read them from there.
            WCFBindings.AuthenticateBehavior = AuthenticateBehavior;
            WCFBindings.AuthorizeBehavior = AuthorizeBehavior;

        }

    }
}
namespace TalleRex.Core.Web.WCF
{
    public static class ClientSoapHeaderHelper
    {
        /// <summary>
        /// Set Soap headers per request instance (or per-proxy)
        /// </summary>
        /// <param name="channel">channel to set the header on.</param>
        /// <param name="headerName">SOAP header name. Must match the name of the SOAP header declaratively specified in the service.</param>
        /// <param name="value">Object value set onto the SOAP header.</param>
        public static void SetHeader(this IClientChannel channel, string headerName, object value)
        {
            // Find returns null when no SoapHeadersClientHook was added to the channel's
            // extensions, and this line then throws NullReferenceException; the hook must be
            // attached before the first SetHeader.
            channel.Extensions
                .Find<SoapHeadersClientHook>()
                .Headers[headerName] = value;
        }
        /// <summary>
        /// Get Soap headers per request instance (or per-proxy)
        /// </summary>
        /// <typeparam name="T">The expected type of the return value</typeparam>
        /// <param name="channel">The channel to get the header from</param>
        /// <param name="headerName">SOAP header name. Must match the name of the SOAP header declaratively specified in the service.</param>
        /// <returns>The typed object value on success, null if the header is not set</returns>
        /// <see cref="SetHeader"/>
        public static T GetHeader<T>(this IClientChannel channel, string headerName) where T : class
        {
            // The explicit cast throws InvalidCastException if the stored value is not a T; a null
            // value passes the cast and comes back as null.
            return (T)channel.Extensions
                .Find<SoapHeadersClientHook>()
                .Headers[headerName];
        }
    }
    /// <summary>
    /// AllowMultiple lets one method declare several headers, one attribute per header member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field,
        AllowMultiple = true)]
    public class SoapHeaderAttribute : Attribute
    {
        private string memberName;
        private Type type;

        /// <summary>
        /// With no type given, GetHeaderType works it out later from MemberName.
        /// </summary>
        public SoapHeaderAttribute(string memberName)
            : this(memberName, null) { }

        public SoapHeaderAttribute(string memberName, Type type)
        {
            this.memberName = memberName;
            this.type = type;
        }

        public string MemberName
        {
            get { return memberName; }
        }

        /// <summary>
        /// The type of the class that holds the Headers.
        /// </summary>
        public Type Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Internally resolves the type of the SOAP header given an
        /// OperationContractDescription. This description requires
        /// that a Member name has been found or the Type property has
        /// been set.
        /// </summary>
        /// <param name="op">Operation to retrieve the contract type from</param>
        /// <returns>The Type or null if not found</returns>
        public Type GetHeaderType(OperationDescription op) { return GetHeaderType(op.DeclaringContract); }
        /// <summary>
        /// The lookup order is the explicit Type, then a public instance property and then a field
        /// named MemberName on the contract type. For an interface contract it then tries a
        /// property and then a field on ProxyTypes.ForContract's type. The first hit is written
        /// back into Type, so later calls return it even for another contract. A miss leaves Type
        /// null and repeats the search on the next call.
        /// </summary>
        public Type GetHeaderType(ContractDescription op)
        {

            if (Type != null)
                return Type;

            // look through property
            Type =
                op.ContractType.GetProperty(MemberName,
                                            BindingFlags.
                                                Public |
                                            BindingFlags.
                                                Instance | BindingFlags.FlattenHierarchy)?
                                                .PropertyType;
            if (Type == null)
                Type = op.ContractType.GetField(MemberName,
                                                BindingFlags.Public | BindingFlags.
                                                Instance | BindingFlags.FlattenHierarchy)?.FieldType;

            if (Type != null)
                return Type;

            // Properties and fields are searched on the ProxyTypes.ForContract type only when the
            // contract is an interface.
            if (op.ContractType.IsInterface)
            {
                // look through interface to class
                Type typeProxyClass = ProxyTypes.ForContract(op.ContractType);
                Type =
                    typeProxyClass.GetProperty(MemberName,
                                               BindingFlags.Public |
                                               BindingFlags.
                                                   Instance |
                                               BindingFlags.FlattenHierarchy)?
                                                                .PropertyType;
                if (Type == null)
                    Type =
                        typeProxyClass.GetField(MemberName,
                                                BindingFlags.Public | BindingFlags.Instance |
                                                BindingFlags.FlattenHierarchy)?.FieldType;
            }

            return Type;
        }


        /// <summary>
        /// Headers count as incoming unless Direction is set otherwise.
        /// </summary>
        private SoapHeaderDirection direction = SoapHeaderDirection.In;

        public SoapHeaderDirection Direction
        {
            get { return direction; }
            set { direction = value; }
        }
    }

    
}
