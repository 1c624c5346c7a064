// The WCF pieces of the server agent's plumbing: the header helpers of
// the SOAP header hooks, the authentication of WCF calls (HTTP Basic, as the Web API filter does), the host factory
// that the generated .svc markup names, the contract finder, and the markers the .asmx service classes carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Policy;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;

namespace TalleRex.Core.Web.WCF
{
    /// <summary>Reads and writes the SOAP headers of one header type (a [SoapHeader] member's type).</summary>
    public class SoapHeaderHelper
    {
        readonly Type headerType;

        public SoapHeaderHelper(Type headerType)
        {
            this.headerType = headerType;
        }

        /// <summary>The namespace headers of this type travel in: the one of its data contract, else none.</summary>
        string Namespace => headerType.GetCustomAttribute<DataContractAttribute>()?.Namespace ?? "";

        /// <summary>The value of the incoming header of this name; null when the request has none.</summary>
        public object GetInputHeader(string name)
        {
            var headers = OperationContext.Current.IncomingMessageHeaders;
            var index = headers.FindHeader(name, Namespace);
            if (index < 0)
                return null;
            using (var reader = headers.GetReaderAtHeader(index))
                return new DataContractSerializer(headerType, name, Namespace).ReadObject(reader);
        }

        public void AddHeader(string name, object value, MessageHeaders headers)
        {
            headers.Add(MessageHeader.CreateHeader(name, Namespace, value, new DataContractSerializer(headerType, name, Namespace)));
        }
    }

    /// <summary>The client side of the SOAP headers: the values a channel sends with each request, by header name.</summary>
    public class SoapHeadersClientHook : IClientMessageInspector, IExtension<IContextChannel>
    {
        public Hashtable Headers = new Hashtable();

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            foreach (DictionaryEntry header in Headers)
                if (header.Value != null)
                    request.Headers.Add(MessageHeader.CreateHeader((string)header.Key, "", header.Value));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        void IExtension<IContextChannel>.Attach(IContextChannel owner)
        {
        }

        void IExtension<IContextChannel>.Detach(IContextChannel owner)
        {
        }
    }

    /// <summary>Authenticates a WCF call by the Basic credentials of its HTTP request, through the program's Security.</summary>
    public class AuthenticationManager : ServiceAuthenticationManager
    {
        public override ReadOnlyCollection<IAuthorizationPolicy> Authenticate(ReadOnlyCollection<IAuthorizationPolicy> authPolicy, Uri listenUri, ref Message message)
        {
            var http = message.Properties.TryGetValue(HttpRequestMessageProperty.Name, out var property) ? property as HttpRequestMessageProperty : null;
            var header = http?.Headers[HttpRequestHeader.Authorization];
            if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                var colon = pair.IndexOf(':');
                if (colon >= 0)
                    Security.Authenticate(pair.Substring(0, colon), pair.Substring(colon + 1));
            }
            return base.Authenticate(authPolicy, listenUri, ref message);
        }
    }

    /// <summary>The factory that the .svc files made from the services' .asmx markup name (ResourceVirtualFile).</summary>
    public class TalleRexServiceHostFactory : ServiceHostFactory
    {
        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            var host = base.CreateServiceHost(serviceType, baseAddresses);
            TalleRexServiceHostExtensions.Configure(host);
            return host;
        }
    }

    public static class TalleRexServiceHostExtensions
    {
        static bool initialized;

        /// <summary>Makes the bindings and behaviors that the service hosts use.</summary>
        public static void Init()
        {
            if (initialized) return;
            initialized = true;
            WCFBindingsExtensions.Init();
        }

        /// <summary>Adds the authentication and authorization behaviors to a host.</summary>
        public static void Configure(ServiceHost host)
        {
            Init();
            foreach (var behavior in new[] { WCFBindings.AuthenticateBehavior, WCFBindings.AuthorizeBehavior })
                if (behavior != null)
                {
                    host.Description.Behaviors.Remove(behavior.GetType());
                    host.Description.Behaviors.Add(behavior);
                }
        }
    }

    /// <summary>The WCF service contracts of an assembly: its types that carry [ServiceContract].</summary>
    public static class Contracts
    {
        public static IEnumerable<Type> FindAll(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.GetCustomAttributes(typeof(ServiceContractAttribute), false).Any());
        }
    }

    /// <summary>
    /// The JSON behavior of the WCF REST endpoints. Its answers are written by WCF's own JSON serializer.
    /// </summary>
    public class NewtonsoftJsonBehavior : WebHttpBehavior
    {
    }

    /// <summary>Marks an .asmx service class whose methods take SOAP headers ([SoapHeader] on its methods).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class SoapHeadersAttribute : Attribute
    {
    }
}

namespace TalleRex.Core.Web.WCF
{
    /// <summary>
    /// The credentials a WCF client proxy sends (WCFServiceProxy): HTTP Basic with each request, as the server's
    /// AuthenticationManager and Web API filter read them.
    /// </summary>
    public class SecurityHeader : IEndpointBehavior, IClientMessageInspector
    {
        public string Username { get; set; }
        public string Password { get; set; }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(this);
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            HttpRequestMessageProperty http;
            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out var property))
                http = (HttpRequestMessageProperty)property;
            else
                request.Properties.Add(HttpRequestMessageProperty.Name, http = new HttpRequestMessageProperty());
            http.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState) { }
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }

    /// <summary>
    /// The WSDL options of a WCF endpoint (configured by WsdlExtensionsConfig): the address the WSDL names, and all
    /// schemas in one document.
    /// </summary>
    public class WsdlExtensions : IWsdlExportExtension, IEndpointBehavior
    {
        readonly WsdlExtensionsConfig config;

        public WsdlExtensions(WsdlExtensionsConfig config)
        {
            this.config = config;
        }

        public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context) { }

        public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
        {
            if (config.Location != null)
                foreach (var extension in context.WsdlPort.Extensions)
                    if (extension is System.Web.Services.Description.SoapAddressBinding address)
                        address.Location = config.Location.ToString();
            if (config.SingleFile)
                SingleFileExporter.ExportEndpoint(exporter);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }
}
