/*
 * Client proxy for SOAP-style web services that picks one transport binding per proxy and forwards
 * calls to an inner proxy built for that binding. The binding comes from a priority list, filtered
 * by the server's connection info, global settings and per-method attributes. SpecificUrl turns
 * the base URL plus the service name into the endpoint for that binding. InnerProxy then creates a
 * WCF, assembly, WSE3 or Web API proxy, or uses this object itself for ASP.NET. Public properties
 * and calls forward through the Service property, which rebuilds the inner proxy whenever it no
 * longer matches the binding; when this object is its own inner proxy, the explicit IServiceProxy
 * members end that chain at the SoapHttpClientProtocol base. Each call runs OnInvoke first, and
 * the protected Invoke retries once after a 404 and restores all bindings when the call ends.
 */
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Core.Web.WCF;
using TalleRex.Extensions;
using TalleRex.Providers;
using Microsoft.Web.Services3;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services;
using System.Web.Services.Protocols;
using SoapHeaderAttribute = System.Web.Services.Protocols.SoapHeaderAttribute;
using SoapHeaderDirection = System.Web.Services.Protocols.SoapHeaderDirection;

namespace TalleRex.Core.Web
{
    [DesignerCategory("")]
    public partial class ServiceProxy : SoapHttpClientProtocol, IServiceProxy, IBeginEndServiceProxy, IOldAsyncServiceProxy, IServiceProxyConfiguration
    {
        private const bool AlwaysRefreshCache = false;

        /// <summary>
        /// Path segment put in front of the service name for ASP.NET endpoints, both by SpecificUrl
        /// and by the IServiceProxy.Url setter.
        /// </summary>
        public const string AspNetPath = "/AspNet";

        /// <summary>
        /// Explicit connection info; while null, ConnectionInfo looks the entry up by ServerUrl on
        /// every read.
        /// </summary>
        private ServerConnectionInfoInstance connectionInfo;

        /// <summary>
        /// Lazy caches for IsPublic and IsCommon, null until first read; the attribute scan gives
        /// the same answer for a given type each time.
        /// </summary>
        private bool? ispublic;
        private bool? iscommon;

        /// <summary>
        /// Cached result of AvailableBindings; 0 means it must be recomputed, which the
        /// AvailableBindings setter forces.
        /// </summary>
        private Bindings bindings = 0;

        /// <summary>
        /// Binding currently chosen; while it equals Bindings.None the Binding getter picks one
        /// from the priority lists.
        /// </summary>
        private Bindings binding = 0;

        public bool DebugOutput = true;

        public bool IsTest = Services.IsTests;

        /// <summary>
        /// Set by UseSafeBindings; while true, AvailableBindings ignores the server's advertised
        /// bindings and ServerInfoHash returns null.
        /// </summary>
        private bool safeBindings = false;

        /// <summary>
        /// Order in which secure bindings are tried, read once per process from a comma-separated
        /// setting with a built-in default; every name must parse as a Bindings member or the type
        /// initializer throws.
        /// </summary>
        static Bindings[] SecureBindingsPriority =
            (from s in (TalleRex.Core.Settings.Server.BindingPriority ?? "NetTcpBindingT,NetPipeBindingT,HttpsBinding").Split(',') select (Bindings)Enum.Parse(typeof(Bindings), s)).ToArray();
        /// <summary>
        /// Order for proxies that don't require encryption; the Binding getter tries this list
        /// before SecureBindingsPriority.
        /// </summary>
        static Bindings[] PublicBindingsPriority =
            (from s in (TalleRex.Core.Settings.Server.PublicBindingPriority ?? "HttpsBinding,BasicSSLBinding,EncryptedBasicBinding,BinarySSLBinding,EncryptedBinaryBinding,WebJsonBinding,WebSSLJsonBinding,WsSSLBinding,HttpBinding,WsBinding,BasicBinding,BinaryBinding,AssemblyProxyBinding,WSE3Binding,HttpsWSE3Binding").Split(',') select (Bindings)Enum.Parse(typeof(Bindings), s)).ToArray();

        /// <summary>
        /// Bindings allowed through the AvailableBindings setter; UseSafeBindings acts only while
        /// this is still All.
        /// </summary>
        private Bindings manualBindings = Bindings.All;

        /// <summary>
        /// Binding replaced by the last use of the Binding setter; ResetService rebuilds the inner
        /// proxy only when it differs from the current binding.
        /// </summary>
        private Bindings previousBinding =0;

        /// <summary>
        /// Inner proxy for the current binding; for ASP.NET bindings it is this object itself.
        /// </summary>
        private IServiceProxy service = null;

        /// <summary>
        /// Stored by Configure and applied again to WSE3 inner proxies when they are built.
        /// </summary>
        IServiceProxyConfiguration configuration = null;
        public IServiceProxyConfiguration Configuration
        {
            get { return configuration; }
            set { configuration = value; }
        }
        /// <summary>
        /// Applies a configuration, falling back to the default registered for this proxy's
        /// assembly when none is given. Only non-null strings and a nonzero timeout overwrite the
        /// current values, so a partial configuration leaves the rest unchanged.
        /// </summary>
        public void Configure(IServiceProxyConfiguration config = null)
        {
            var proxyType = GetType();
            if (config == null && Security.For.Contains(proxyType.Assembly))
            {
                config = Security.For[proxyType].DefaultProxyConfiguration;
            }
            configuration = config;
            if (config != null)
            {
                if (config.ServerUrl != null)
                {
                    // The ServerUrl setter swaps only the server part of Url, so the service path
                    // already in Url is kept.
                    ServerUrl = config.ServerUrl;
                }
                if (config.Username != null)
                {
                    Username = config.Username;
                }
                if (config.Password != null)
                {
                    Password = config.Password;
                }
                if (config.Timeout != TimeSpan.Zero)
                {
                    Timeout = config.Timeout;
                }
                // Remote settings are copied only when this proxy and the configuration are both
                // the remote variants and the configuration has settings.
                if (this is IRemoteServerProxy && config is IRemoteServerProxyConfiguration && ((IRemoteServerProxyConfiguration)config).Settings != null)
                {
                    ((IRemoteServerProxy)this).Settings = ((IRemoteServerProxyConfiguration)config).Settings;
                }
                // A ServiceProxy used as a configuration answers Configure(this) by calling
                // Configure on the target again, so skipping it here prevents endless mutual
                // recursion.
                if (!(config is ServiceProxy)) config.Configure(this);
            }
        }

        /// <summary>
        /// Creates a proxy of type T by passing config to a one-argument constructor; T needs a
        /// public constructor that accepts it.
        /// </summary>
        public static T New <T>(IServiceProxyConfiguration config = null)
        {
            return (T)Activator.CreateInstance(typeof(T), new object[] { config });
        }

        /// <summary>
        /// Lets one ServiceProxy serve as configuration for another: the target copies this proxy's
        /// server URL, credentials and timeout through its own Configure.
        /// </summary>
        void IServiceProxyConfiguration.Configure(ServiceProxy proxy)
        {
            proxy.Configure(this);
        }

        /// <summary>
        /// Raised before each call, once before a retry after a 404, and after each call with the
        /// exception or null.
        /// </summary>
        public static event Action<ServiceProxy, string, object[]> LogBeginInvoke;
        public static event Action<ServiceProxy, string> LogRetryInvoke;
        public static event Action<ServiceProxy, string, object[], Exception> LogEndInvoke;

        public string ServerUrl
        {
            get { return TalleRex.Core.Paths.BaseUrl(this.Url); }
            set
            {
                // Building the Uri first makes a malformed result throw before Url is changed.
                var uri = new Uri(value + Url.Substring(ServerUrl.Length));
                this.Url = value + Url.Substring(ServerUrl.Length);
            }
        }

        /// <summary>
        /// Copied from Services.ValidCertificate when a call completes.
        /// </summary>
        public bool ValidCertificate
        {
            get;
            private set;
        }

        /// <summary>
        /// Endpoint for the current binding. It first moves ServerUrl to the server's net.tcp,
        /// net.pipe or https address when the binding needs that scheme and Url has another. It
        /// then appends the service name taken from Url and a suffix chosen by the binding.
        /// </summary>
        public string SpecificUrl
        {
            get
            {
                // The scheme flags come from Url before ServerUrl may be replaced; the service
                // name read below is the same either way, because the ServerUrl setter keeps the
                // path.
                var url = this.Url;
                var https = url.StartsWith("https:");
                var tcp = url.StartsWith("net.tcp:");
                var pip = url.StartsWith("net.pipe:");

                var safeProxy = (Binding & Bindings.HttpsBindingMask) != 0;
                var netTcpProxy = (Binding & Bindings.GuardedTcpBindingMask) != 0;
                var netPipeProxy = (Binding & Bindings.GuardedPipeBindingMask) != 0;
                // Checks run in the order tcp, pipe, https, and only the first mismatch found is
                // corrected; a server without that protocol makes the getter throw
                // NotSupportedException.
                if (netTcpProxy && !tcp)
                {
                    if (ConnectionInfo.HasNetTcp)
                    {
                        ServerUrl = ConnectionInfo.NetTcpUrl;
                    }
                    else
                    {
                        throw new NotSupportedException("Server does not support net.tcp protocol.");
                    }
                }
                else if (netPipeProxy && !pip)
                {
                    if (ConnectionInfo.HasNetPipe)
                    {
                        ServerUrl = ConnectionInfo.NetPipeUrl;
                    }
                    else
                    {
                        throw new NotSupportedException("Server does not support net.pipe protocol.");
                    }
                }
                else if (safeProxy && !https)
                {
                    if (ConnectionInfo.HasHttps)
                    {
                        ServerUrl = ConnectionInfo.HttpsUrl;
                    }
                    else
                    {
                        throw new NotSupportedException("Server does not support https protocol.");
                    }
                }
                var i = url.LastIndexOf('.');
                // Without any '.', the end of the string stands in for it.
                if (i < 0)
                {
                    i = url.Length - 1;
                }
                var j = url.LastIndexOf('/', i);
                var u = url.Substring(j, i - j);
                var b = ServerUrl;
                StringBuilder bb = new StringBuilder();
                bb.Append(b);

                // Bindings in HttpAspMask go to the .asmx page under AspNetPath; all others get a
                // WCF .svc path chosen per binding.
                if ((Binding & (Bindings.HttpAspMask)) != 0)
                {
                    bb.Append(AspNetPath);
                    bb.Append(u);
                    bb.Append(".asmx");
                }
                else
                {
                    bb.Append(u);
                    // HasFlag is true only when all bits of the tested flag are set, and the first
                    // matching branch wins; a binding that matches none falls back to the plain
                    // .asmx page without AspNetPath.
                    if (Binding.HasFlag(Bindings.GuardedPipeBindingT))
                    {
                        bb.Append(".svc/pipe");
                    }
                    else if (Binding.HasFlag(Bindings.NetTcpBinding))
                    {
                        bb.Append(".svc/ssl/tcp");
                    }
                    else if (Binding.HasFlag(Bindings.NetTcpUnencryptedBinding))
                    {
                        bb.Append(".svc/tcp");
                    }
                    else if (Binding.HasFlag(Bindings.BinaryBinding))
                    {
                        bb.Append(".svc/bin");
                    }
                    else if (Binding.HasFlag(Bindings.EncryptedBinaryBinding))
                    {
                        bb.Append(".svc/aes/bin");
                    }
                    else if (Binding.HasFlag(Bindings.BinarySSLBinding))
                    {
                        bb.Append(".svc/ssl/bin");
                    }
                    else if (Binding.HasFlag(Bindings.WsBinding))
                    {
                        bb.Append(".svc/ws");
                    }
                    else if (Binding.HasFlag(Bindings.WsSSLBinding))
                    {
                        bb.Append(".svc/ssl/ws");
                    }
                    else if (Binding.HasFlag(Bindings.BasicBinding))
                    {
                        bb.Append(".svc/basic");
                    }
                    else if (Binding.HasFlag(Bindings.EncryptedBasicBinding))
                    {
                        bb.Append(".svc/aes/basic");
                    }
                    else if (Binding.HasFlag(Bindings.BasicSSLBinding))
                    {
                        bb.Append(".svc/ssl/basic");
                    }
                    else
                    {
                        bb.Append(".asmx");
                    }
                }

                return bb.ToString();
            }
        }

        public Assembly ProxyAssembly
        {
            get { return this.GetType().Assembly; }
        }

        /// <summary>
        /// With no instance assigned, the shared connection info for ServerUrl is looked up on
        /// every read.
        /// </summary>
        public ServerConnectionInfoInstance ConnectionInfo
        {
            get { return connectionInfo ?? ServerConnectionInfos.Of(ServerUrl); }
            set { connectionInfo = value; }
        }

        /// <summary>
        /// Asks the shared cache to reload the connection info for ServerUrl; the inner proxy is
        /// rebuilt only when Refresh returns true.
        /// </summary>
        bool RefreshCache()
        {
            if (ServerConnectionInfos.Refresh(ServerUrl))
            {
                ResetService();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the cached symmetric key, IV and hash and sets the expiry to DateTime.MinValue,
        /// then stores the entry back through ServerConnectionInfos.Update.
        /// </summary>
        void ExpireCache()
        {
            var c = ConnectionInfo;
            c.SymmetricKey = null;
            c.SymmetricIV = null;
            c.SymmetricKeyHash = null;
            c.SymmetricKeyExpires = DateTime.MinValue;
            ServerConnectionInfos.Update(c);
        }

        /// <summary>
        /// Public means the proxy type carries no SecurityPolicyAttribute (inherited ones count) or
        /// is the ServerInfo proxy; the answer is cached after the first read.
        /// </summary>
        public bool IsPublic
        {
            get
            {
                return this.ispublic ?? (this.ispublic = (IsServerInfo || !this.GetType().GetCustomAttributes(typeof(SecurityPolicyAttribute), true).Any())).Value;
            }
        }

        /// <summary>
        /// True when the type itself, not a base type, carries a SecurityPolicyAttribute named
        /// CommonPolicy.
        /// </summary>
        public bool IsCommon
        {
            get
            {
                return this.iscommon ?? (this.iscommon = this.GetType().GetCustomAttributes(false).OfType<SecurityPolicyAttribute>().Any(a => a.Name == "CommonPolicy")).Value;
            }
        }

        /// <summary>
        /// This and the next two checks return false for non-public proxies; otherwise they look
        /// for an attribute on the named method, which must be a single public instance method of
        /// the proxy type.
        /// </summary>
        public bool IsPublicMethodEncrypted(string methodName)
        {
            if (!IsPublic)
                return false;
            var type = this.GetType();
            var method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
            return method.GetCustomAttributes(typeof(EncryptedAttribute), true).Any();
        }
        public bool IsSafeBindings(string methodName)
        {
            if (!IsPublic)
                return false;
            var type = this.GetType();
            var method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
            return method.GetCustomAttributes(typeof(SafeBindingsAttribute), true).Any();
        }
        public bool IsCynedex10CompatibleBindings(string methodName)
        {
            if (!IsPublic)
                return false;
            var type = this.GetType();
            var method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
            return method.GetCustomAttributes(typeof(Cynedex10CompatibleAttribute), true).Any();
        }
        /// <summary>
        /// Matched by simple type name only, regardless of namespace.
        /// </summary>
        public bool IsServerInfo
        {
            get { return this.GetType().Name == "ServerInfo"; }
        }
        public bool RequireEncryption
        {
            // Encryption is never required for public proxies; for the others, either the global
            // flag or the server's connection info can demand it.
            get { return !IsPublic && (Services.RequireEncryption || ConnectionInfo.RequireEncryption); }
        }
        public bool AllowInsecure
        {
            // Insecure transport is allowed unless SSL is globally required; a global encryption
            // requirement blocks it only for non-public proxies.
            get { return !Services.RequireSSL && (!Services.RequireEncryption || IsPublic); }
        }
        /// <summary>
        /// Scheme tests on ServerUrl; SafeBindings uses them to choose a mask.
        /// </summary>
        public bool IsHttps
        {
            get { return this.ServerUrl.StartsWith("https://"); }
        }
        public bool IsHttp
        {
            get { return this.ServerUrl.StartsWith("http://"); }
        }
        public bool IsNetTcp
        {
            get { return this.ServerUrl.StartsWith("net.tcp://"); }
        }
        public bool IsNetPipe
        {
            get { return this.ServerUrl.StartsWith("net.pipe://"); }
        }

        /// <summary>
        /// The in-process assembly binding is possible only when the proxy's client assembly
        /// matches the server role this process runs as.
        /// </summary>
        public bool HasAssemblyBinding
        {
            get
            {
                var name = this.GetType().Assembly.GetName().Name;
                return (name == "TalleRex.Server.Client" && TalleRex.Core.Server.IsServer) ||
                    ( name == "TalleRex.EnterpriseServer.Client" && TalleRex.Core.Server.IsEnterpriseServer);
            }
        }

        /// <summary>
        /// Computed once and cached under a lock. It takes the manual set minus globally disabled
        /// bindings, limits it to HttpAspMask on Mono and StandardBindings elsewhere, and drops
        /// AssemblyProxyBinding unless HasAssemblyBinding. It then intersects the result with the
        /// server's advertised bindings unless safe bindings are on. A result of 0 isn't cached and
        /// is recomputed on the next read.
        /// </summary>
        public virtual Bindings AvailableBindings
        {
            get
            {
                lock (this)
                    return bindings == 0 ?
                    (bindings = ((this.manualBindings &
                    ~Services.DisabledClientBindings)
                    & (TalleRex.Core.Runtime.IsMono ? Bindings.HttpAspMask : Bindings.StandardBindings)
                    & (HasAssemblyBinding?
                        Bindings.All:
                        ~Bindings.AssemblyProxyBinding) // no assembly if is not server
                    & (safeBindings ? Bindings.All : this.ConnectionInfo.AvailableBindings))): //safe bindings.
                    bindings;
            }
            // Changing the allowed set clears the chosen binding and the cache, so the next read
            // of Binding or AvailableBindings starts over.
            set
            {
                this.Binding = 0;
                this.manualBindings = value;
                this.bindings = 0;
            }
        }

        /// <summary>
        /// Because &amp; binds tighter than |, HttpAspMask is always included. WSE3Binding is kept
        /// only if it falls within the mask for ServerUrl's scheme, and is kept unconditionally for
        /// any other scheme.
        /// </summary>
        public Bindings SafeBindings
        {
            get
            {
                return Bindings.HttpAspMask |
                    Bindings.WSE3Binding & (IsHttps? Bindings.HttpsBindingMask:
                        IsHttp ? Bindings.HttpBindingMask:
                        IsNetTcp ? Bindings.GuardedTcpBindingMask:
                        IsNetPipe ? Bindings.GuardedPipeBindingMask:
                        Bindings.All);

            }
        }

        /// <summary>
        /// Switches to SafeBindings only while no manual restriction is in place, so a caller's own
        /// AvailableBindings choice is not overwritten; the setter also clears the chosen binding.
        /// </summary>
        public virtual void UseSafeBindings()
        {
            lock (this)
                if (!safeBindings && manualBindings == Bindings.All)
                {
                    safeBindings = true;
                    AvailableBindings = SafeBindings;
                }
        }

        /// <summary>
        /// Undoes UseSafeBindings; the protected Invoke calls this when every call ends, so a
        /// switch made by OnInvoke lasts for one call.
        /// </summary>
        public virtual void UseAllBindings()
        {
            lock (this)
                if (safeBindings)
                {
                    safeBindings = false;
                    AvailableBindings = Bindings.All;
                }
        }

        /// <summary>
        /// Once chosen, the binding is returned as is. Otherwise proxies that require encryption
        /// try only the secure list, and the others try the public list and then the secure list.
        /// The first entry that overlaps ConnectionInfo.AvailableBindings (not the filtered
        /// AvailableBindings) wins; if none does, the result is the default value 0. Choosing here
        /// bypasses the setter, so previousBinding keeps its value.
        /// </summary>
        public virtual Bindings Binding
        {
            get
            {
                if (binding != Bindings.None)
                    return binding;
                IEnumerable<Bindings> bs = RequireEncryption ?
                    (IEnumerable<Bindings>)SecureBindingsPriority :
                    PublicBindingsPriority.Concat(SecureBindingsPriority);
                var avail = this.ConnectionInfo.AvailableBindings;
                this.binding = bs.FirstOrDefault(b => (avail & b) > 0);
                ResetService();
                return binding;
            }
            // Remembers the replaced binding so ResetService can tell that it changed.
            set
            {
                previousBinding = binding;
                this.binding = value;
            }
        }

        /// <summary>
        /// Keeps the current binding when it has any bit in SecureBindingMask. Otherwise it picks
        /// the first secure binding within the filtered AvailableBindings and rebuilds the inner
        /// proxy.
        /// </summary>
        public virtual Bindings SecureBinding
        {
            get
            {
                if (binding != Bindings.None && ((binding & Bindings.SecureBindingMask) != 0))
                    return binding;
                var bs = SecureBindingsPriority;
                this.binding = bs.FirstOrDefault(b => (AvailableBindings & b) > 0);
                ResetService();
                return binding;
            }
        }

        /// <summary>
        /// First implemented interface marked with ServiceContractAttribute, or null; WCF inner
        /// proxies are built for this contract, so one must exist for them.
        /// </summary>
        public Type Contract
        {
            get
            {
                return this.GetType().GetInterfaces()
                    .FirstOrDefault(type => type.GetCustomAttributes(false).OfType<ServiceContractAttribute>().Any());
            }
        }

        /// <summary>
        /// True when the inner proxy is of the kind the current binding family needs; with no inner
        /// proxy every check fails. It reads the binding field directly, so it never triggers a
        /// binding choice.
        /// </summary>
        private bool IsCorrectService
        {
            get
            {
                if (service == null || !binding.Has(Bindings.WCFBindingMask) || !(service is IWCFServiceProxy))
                {
                    if (!binding.Has(Bindings.AspNetBindingMask) || !(this.service is ServiceProxy))
                    {
                        if (!binding.Has(Bindings.AssemblyProxyBinding) || !(this.service is AssemblyServiceProxy))
                        {
                            if (!binding.Has(Bindings.WebApiBindingMask) || !(this.service is WebApiServiceProxy))
                            {
                                return binding.Has(Bindings.WSE3BindingMask) && this.service is WSE3ServiceProxy;
                            }
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Builds an inner proxy for the binding's family; for ASP.NET bindings the inner proxy is
        /// this object. A binding that is None, or that belongs to no known family, throws
        /// NotSupportedException.
        /// </summary>
        public IServiceProxy InnerProxy(Bindings binding)
        {
            IServiceProxy proxy = null;
            if (binding.Has(Bindings.WCFBindingMask))
            {
                // The WCF proxy is generic over the contract interface found by Contract.
                var wt = typeof(WCFServiceProxy<>).MakeGenericType(this.Contract);
                proxy = Activator.CreateInstance(wt) as IServiceProxy;
            }
            else if (binding.Has(Bindings.AspNetBindingMask))
            {
                proxy = this;
            }
            else if (binding.Has(Bindings.AssemblyProxyBinding))
            {
                proxy = new AssemblyServiceProxy();
            }
            else if (binding.Has(Bindings.WSE3BindingMask))
            {
                proxy = WSE3ServiceProxy.New(this.GetType());
            }
            else if (binding.Has(Bindings.WebApiBindingMask))
            {
                proxy = new WebApiServiceProxy();
            }
            else
            {
                if (binding == Bindings.None)
                {
                    throw new NotSupportedException("Cannot use those webservice bindings. All available bindings are disabled.");
                }
                throw new NotSupportedException("There is no inner proxy defined for this binding.");
            }
            // The assignment runs right to left: Url gets SpecificUrl first, then the inner
            // proxy's Url. When the inner proxy is this object, that second step goes through
            // IServiceProxy.Url and inserts AspNetPath if it is missing. The timeout copied here
            // is the base value in milliseconds.
            proxy.Url = this.Url = this.SpecificUrl;
            proxy.Timeout = base.Timeout;
            proxy.ParentProxy = this;
            // The protocol details below are chosen from this.Binding, not from the parameter.
            if (UsesAsp)
            {
                this.BinaryProtocol = (this.Binding & Bindings.BinaryBindingMask) != 0;
                this.Encrypted = false;
            }
            else if (UsesWCF)
            {
                var wproxy = (IWCFServiceProxy)proxy;
                // Only exact single binding values are mapped; any other value, including combined
                // flags, throws.
                switch (this.Binding)
                {
                    case Bindings.GuardedPipeBindingT:
                        wproxy.Binding = WCFBindings.NetPipeBinding;
                        break;
                    case Bindings.NetTcpBinding:
                        wproxy.Binding = WCFBindings.NetTcpBinding;
                        break;
                    case Bindings.NetTcpUnencryptedBinding:
                        wproxy.Binding = WCFBindings.NetTcpUnencryptedBinding;
                        break;
                    case Bindings.BasicSSLBinding:
                        wproxy.Binding = WCFBindings.BasicSSLBinding;
                        break;
                    case Bindings.BasicBinding:
                        wproxy.Binding = WCFBindings.BasicBinding;
                        break;
                    case Bindings.EncryptedBasicBinding:
                        wproxy.Binding = WCFBindings.EncryptedBasicBinding;
                        break;
                    case Bindings.BinarySSLBinding:
                        wproxy.Binding = WCFBindings.BinarySSLBinding;
                        break;
                    case Bindings.BinaryBinding:
                        wproxy.Binding = WCFBindings.BinaryBinding;
                        break;
                    case Bindings.EncryptedBinaryBinding:
                        wproxy.Binding = WCFBindings.EncryptedBinaryBinding;
                        break;
                    case Bindings.WsBinding:
                        wproxy.Binding = WCFBindings.WsBinding;
                        break;
                    case Bindings.WsSSLBinding:
                        wproxy.Binding = WCFBindings.WsSSLBinding;
                        break;
                    case Bindings.WebJsonBinding:
                        wproxy.Binding = WCFBindings.WebJsonBinding;
                        break;
                    case Bindings.WebSSLJsonBinding:
                        wproxy.Binding = WCFBindings.WebSSLJsonBinding;
                        break;
                    default:
                        throw new NotSupportedException("This binding is not supported in WCF.");
                }
            }
            return proxy;
        }

        /// <summary>
        /// Rebuilds the inner proxy whenever IsCorrectService fails, including on the first read.
        /// Every forwarding property below goes through Service, so reading one of them may choose
        /// a binding and create a proxy.
        /// </summary>
        public IServiceProxy Service
        {
            get
            {
                // Lazy initialization.
                if (!IsCorrectService)
                {
                    service = InnerProxy(Binding);
                    // WSE3 proxies get the stored configuration applied again after they are
                    // built.
                    if (UsesWSE)
                    {
                        configuration?.Configure(this);
                    }
                }
                return service;
            }
        }

        /// <summary>
        /// Rebuilds the inner proxy after a binding change and carries the connection settings over
        /// from the old one. Nothing happens before a first proxy exists, while no binding is
        /// chosen, or when the binding equals the one it replaced.
        /// </summary>
        void ResetService()
        {
            if (service != null && binding != Bindings.None && previousBinding != binding)
            {
                var lastService = service;
                // Clearing the field makes IsCorrectService fail, so Service builds a new proxy;
                // any ResetService reached during that build does nothing while the field is null.
                service = null;
                service = Service;
                CopyTo(lastService, service);
            }
        }

        /// <summary>
        /// Copies connection settings between inner proxies; when both are the same object, as when
        /// switching between two ASP.NET bindings, nothing is copied.
        /// </summary>
        void CopyTo(IServiceProxy src, IServiceProxy dest)
        {
            if (dest != src)
            {
                dest.UseDefaultCredentials = src.UseDefaultCredentials;
                dest.AllowAutoRedirect = src.AllowAutoRedirect;
                dest.ConnectionGroupName = src.ConnectionGroupName;
                dest.CookieContainer = src.CookieContainer;
                dest.EnableDecompression = src.EnableDecompression;
                dest.HttpVersion = src.HttpVersion;
                dest.Proxy = src.Proxy;
                dest.RequireMtom = src.RequireMtom;
                dest.ParentProxy = src.ParentProxy;
                dest.SoapVersion = src.SoapVersion;
                dest.UserAgent = src.UserAgent;
                dest.PreAuthenticate = src.PreAuthenticate;
                dest.RequestEncoding = src.RequestEncoding;
                dest.Timeout = src.Timeout;
                dest.Username = src.Username;
                dest.Password = src.Password;
            }
        }

        /// <summary>
        /// Family tests on the current Binding; reading them may choose a binding first.
        /// </summary>
        public bool UsesWSE { get { return (this.Binding & Bindings.WSE3BindingMask) != 0; } }
        /// <summary>
        /// Basic authentication applies only to non-public proxies.
        /// </summary>
        public bool UsesBasicAuth { get { return !IsPublic && (this.Binding & Bindings.BasicAuthMask) != 0; } }
        public bool UsesWCF { get { return (this.Binding & Bindings.WCFBindingMask) != 0; } }
        public bool UsesAsp { get { return (this.Binding & (Bindings.AspNetBindingMask)) != 0; } }
        public bool UsesWebApi { get { return (this.Binding & Bindings.WebApiBindingMask) != 0; } }
        public bool UsesHttps { get { return (this.Binding & (Bindings.HttpsBindingMask)) != 0; } }
        public bool UsesHttp { get { return (this.Binding & (Bindings.HttpBindingMask)) != 0; } }
        /// <summary>
        /// True only when every bit of AssemblyProxyBinding is set.
        /// </summary>
        public bool UsesCall { get { return (this.Binding & (Bindings.AssemblyProxyBinding)) == Bindings.AssemblyProxyBinding; } }

        /// <summary>
        /// Returns the server's hash only when safe bindings are off and the last check is more
        /// than 10 seconds old; otherwise it returns null. The setter ignores its value and only
        /// stamps the check time. Example: stamped at t, a read at t+5 s gives null and a read at
        /// t+11 s gives the hash.
        /// </summary>
        public override string ServerInfoHash
        {
            get { return !safeBindings && ConnectionInfo.LastHashCheck < DateTime.Now - 10.Seconds() ? ConnectionInfo.Hash : null; }
            set { ConnectionInfo.LastHashCheck = DateTime.Now; }
        }

        /// <summary>
        /// The members below forward to the inner proxy through Service, except Url, Timeout,
        /// Username and Password. Those are kept on this object and pushed to the inner proxy by
        /// OnInvoke.
        /// </summary>
        protected bool RequireMtom
        {
            get { return this.Service.RequireMtom; }
            set { this.Service.RequireMtom = value; }
        }
        new public string Url
        {
            get { return base.Url; }
            set { base.Url = value; }
        }
        new public bool AllowAutoRedirect
        {
            get { return this.Service.AllowAutoRedirect; }
            set { this.Service.AllowAutoRedirect = value; }
        }
        public string ConnectionGroupName
        {
            get { return this.Service.ConnectionGroupName; }
            set { this.Service.ConnectionGroupName = value; }
        }
        new public CookieContainer CookieContainer
        {
            get { return this.Service.CookieContainer; }
            set { this.Service.CookieContainer = value; }
        }
        new public bool EnableDecompression
        {
            get { return this.Service.EnableDecompression; }
            set { this.Service.EnableDecompression = value; }
        }
        new public bool PreAuthenticate
        {
            get { return this.Service.PreAuthenticate; }
            set { this.Service.PreAuthenticate = value; }
        }
        new public IWebProxy Proxy
        {
            get { return this.Service.Proxy; }
            set { this.Service.Proxy = value; }
        }
        new public Encoding RequestEncoding
        {
            get { return this.Service.RequestEncoding; }
            set { this.Service.RequestEncoding = value; }
        }
        new public SoapProtocolVersion SoapVersion
        {
            get { return this.Service.SoapVersion; }
            set { this.Service.SoapVersion = value; }
        }
        /// <summary>
        /// A TimeSpan; zero means the inner proxy keeps its own timeout.
        /// </summary>
        new public TimeSpan Timeout { get;  set; }
        new public bool UnsafeAuthenticatedConnectionSharing
        {
            get { return this.Service.UnsafeAuthenticatedConnectionSharing; }
            set { this.Service.UnsafeAuthenticatedConnectionSharing = value; }
        }
        new public bool UseDefaultCredentials
        {
            get { return this.Service.UseDefaultCredentials; }
            set { this.Service.UseDefaultCredentials = value; }
        }
        new public string UserAgent
        {
            get { return this.Service.UserAgent; }
            set { this.Service.UserAgent = value; }
        }

        new public string Username { get; set; }
        new public string Password { get; set; }

        /// <summary>
        /// Requires the inner proxy to implement IBeginEndServiceProxy; otherwise the cast throws.
        /// </summary>
        new public void Abort()
        {
            ((IBeginEndServiceProxy)this.Service).Abort();
        }

        new public Version HttpVersion
        {
            get { return this.Service.HttpVersion; }
            set { this.Service.HttpVersion = value; }
        }

        /// <summary>
        /// Prepares the inner proxy for one call. Per-method rules apply only when no public
        /// binding priority is configured. A Cynedex10-compatible method forces WSE3Binding, a
        /// safe-bindings method switches to SafeBindings, and an encrypted public method narrows
        /// the allowed set to secure bindings; the first matching attribute wins.
        /// </summary>
        public virtual void OnInvoke(string methodName)
        {
            if (string.IsNullOrEmpty(TalleRex.Core.Settings.Server.PublicBindingPriority))
            {
                if (IsCynedex10CompatibleBindings(methodName))
                {
                    this.Binding = Bindings.WSE3Binding;
                    ResetService();
                }
                else if (IsSafeBindings(methodName) && string.IsNullOrEmpty(TalleRex.Core.Settings.Server.PublicBindingPriority))
                {
                    UseSafeBindings();
                    ResetService();
                }
                else if (IsPublicMethodEncrypted(methodName))
                {
                    // The compound assignment reads the cached set and writes it back through the
                    // setter, which also clears the chosen binding.
                    this.AvailableBindings &= Bindings.SecureBindingMask; // Safe bindings.
                    ResetService();
                }
            }
            // Service is evaluated before SpecificUrl, so the inner proxy matches the binding
            // settled above. The URL, credentials and timeout kept on this object are then copied
            // to it.
            this.Service.Url = this.SpecificUrl;
            this.Service.Username = this.Username;
            this.Service.Password = this.Password;
            if (Timeout != TimeSpan.Zero)
            {
                // Converted to whole milliseconds; any fraction is truncated.
                Service.Timeout = (int)Timeout.TotalMilliseconds;
            }
        }

        /// <summary>
        /// Starts the call on the inner proxy and returns a wrapper holding the method name and
        /// parameters, which EndInvoke needs for its retry. When the inner call completes, the
        /// wrapper's Base is replaced with the completed result before the caller's callback
        /// receives the wrapper.
        /// </summary>
        new public IAsyncResult BeginInvoke(string methodName, object[] parameters, AsyncCallback callback, object asyncState)
        {
            this.OnInvoke(methodName);
            LogBeginInvoke?.Invoke(this, methodName, parameters);
            var result = new InvokeAsyncResult
            {
                MethodName = methodName,
                Parameters = parameters
            };
            result.Base = ((IBeginEndServiceProxy)this.Service).BeginInvoke(methodName, parameters, ares => {
                    // A null result from the inner proxy is rejected.
                    if (ares == null) throw new NotSupportedException();
                    LogEndInvoke?.Invoke(this, methodName, parameters, null);
                    result.Base = ares;
                    callback?.Invoke(result);
                }, asyncState);
            return result;
        }
        /// <summary>
        /// Async result that forwards every member to Base; Base must be set before any member is
        /// read.
        /// </summary>
        public class InvokeAsyncResult : IAsyncResult
        {
            public IAsyncResult Base;
            public string MethodName;
            public object[] Parameters;

            public object AsyncState
            {
                get { return Base.AsyncState; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get { return Base.AsyncWaitHandle; }
            }

            public bool CompletedSynchronously
            {
                get { return Base.CompletedSynchronously; }
            }

            public bool IsCompleted
            {
                get { return Base.IsCompleted; }
            }
        }

        new public void CancelAsync(object userState)
        {
            ((IOldAsyncServiceProxy)this.Service).CancelAsync(userState);
        }

        new public void Discover()
        {
            this.Service.Discover();
        }

        /// <summary>
        /// Keeps only the elements of type T, dropping all others and nulls.
        /// </summary>
        static T[] ToArray<T>(System.Collections.IEnumerable set)
        {
            return set.OfType<T>().ToArray();
        }

        /// <summary>
        /// Finds the IEnumerable&lt;T&gt; that a type implements, searching its interfaces first
        /// and then its base types; returns null for null, for value types and for string. Example:
        /// List&lt;int&gt; gives IEnumerable&lt;int&gt;.
        /// </summary>
        static Type GenericEnumerable(Type t)
        {
            if (t == null || t.IsValueType || typeof(string) == t)
                return null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return t;
            return t.GetInterfaces().Select(i => GenericEnumerable(i)).FirstOrDefault(i => i != null) ?? GenericEnumerable(t.BaseType);
        }


        /// <summary>
        /// Reflection handle on the proxy member that backs one SOAP header, so the header's value
        /// can be read or written by name.
        /// </summary>
        public struct SoapHeader
        {
            public string Name;
            public PropertyInfo Property;
            public FieldInfo Field;
            public object Proxy;
            public SoapHeaderDirection Direction;

            public SoapHeader(object proxy, SoapHeaderAttribute a) : this(proxy, a.MemberName, a.Direction)
            {
            }
            /// <summary>
            /// The public instance property and the field of that name are both looked up. Value
            /// prefers the property, and one of the two must exist for Value to work.
            /// </summary>
            public SoapHeader(object proxy, string name, SoapHeaderDirection direction)
            {
                this.Name = name;
                this.Proxy = proxy;
                this.Direction = direction;
                var type = proxy.GetType();
                this.Property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                this.Field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            }

            public object Value
            {
                get
                {
                    return Property!=null ?
                        Property.GetValue(Proxy, new object[0])
                        : Field.GetValue(Proxy);
                }
                set
                {
                    if (Property != null)
                    {
                        Property.SetValue(Proxy, value, new object[0]);
                    }
                    else
                    {
                        Field.SetValue(Proxy, value);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only results from this class's BeginInvoke. Completion runs through the
        /// protected Invoke; if it fails with a 404, the retry repeats the call synchronously with
        /// the stored parameters.
        /// </summary>
        new public object[] EndInvoke(IAsyncResult asyncResult)
        {
            var res = asyncResult as InvokeAsyncResult;
            if (res == null) throw new NotSupportedException();
            return this.Invoke(res.MethodName, () =>
                ((IBeginEndServiceProxy)this.Service).EndInvoke(res.Base), () =>
                this.Service.Invoke(res.MethodName, res.Parameters));
        }

        /// <summary>
        /// Synchronous call: applies OnInvoke, logs the call and runs the inner call through the
        /// protected Invoke's retry and error handling.
        /// </summary>
        public object[] Invoke(string methodName, object[] parameters)
        {
            OnInvoke(methodName);
            Exception willThrowException = null;
            try
            {
                Debug.WriteLine("Web Invoke: " + this.GetType().Name + "." + methodName);
                LogBeginInvoke?.Invoke(this, methodName, parameters);
                return this.Invoke(methodName, () =>
                    Service.Invoke(methodName, parameters)
                );
            }
            catch (Exception ex)
            {
                willThrowException = ex;
                // When the exception has a private _message field, reflection rewrites it to name
                // the URL and method and to embed the inner message and the stack trace text.
                // Throwing the same object below starts a new stack trace, so the original trace
                // survives only in that text. The inner proxy is then rebuilt if the binding
                // changed.
                var msgField = ex.GetType().GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                msgField?.SetValue(willThrowException, "WebInvoke: " + Service.Url + " - " + methodName + ". Error: " + ex.Message + " " + ex.InnerException?.Message + " ("+ex.StackTrace+").");
                this.ResetService();
                throw willThrowException;
            }
            finally
            {
                // LogEndInvoke receives null on success and the thrown exception otherwise.
                LogEndInvoke?.Invoke(this, methodName, parameters, willThrowException);
            }
        }

        /// <summary>
        /// Treats failed connects and timeouts as offline conditions.
        /// </summary>
        static bool IsOfflineException(WebException ex)
        {
            return ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.Timeout;
        }

        /// <summary>
        /// Runs a call with error handling. A 404 from any proxy other than ServerInfo refreshes
        /// the connection info and retries once through syncInvoke, which defaults to invoke. The
        /// retry runs inside the catch, so its own exceptions propagate without passing through the
        /// other handlers.
        /// </summary>
        protected object[] Invoke(string methodName, Func<object[]> invoke, Func<object[]> syncInvoke = null)
        {
            syncInvoke = syncInvoke ?? invoke;
            try
            {
                return invoke();
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.ProtocolError && ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound
                    && !IsServerInfo)
            {
                // An exception thrown inside the filter, such as a failed cast of a non-HTTP
                // response, makes the filter false, and the next handler is tried.
                Trace.WriteLine("Server: " + this.Url + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                Debug.WriteLine("Server: " + this.Url + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                this.RefreshCache();
                // The retry targets this object's own base Url.
                Service.Url = base.Url;
                LogRetryInvoke?.Invoke(this, methodName);
                return syncInvoke();
            }
            catch (WebException ex) when (ex.Response?.GetResponseStream() != null)
            {
                // For other WebExceptions with a response body, the body text becomes the message
                // of a new exception that wraps the original; if the body can't be read, the
                // original is rethrown.
                string exMessage;
                try
                {
                    exMessage = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                }
                catch (Exception)
                {
                    throw ex;
                }
                throw new System.Exception(exMessage, ex);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Server: " + this.Url + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                Debug.WriteLine("Server: " + this.Url + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                // Runs after every outcome: records whether the certificate was valid and drops
                // any safe-bindings switch made for this call.
                ValidCertificate = Services.ValidCertificate;
                UseAllBindings();
            }
        }

        /// <summary>
        /// Uses the inner proxy's own task method when it has one; otherwise it wraps this class's
        /// BeginInvoke and EndInvoke. The first path bypasses the protected Invoke, so it has no
        /// 404 retry and leaves safe bindings as set. Inner proxies with only the event-based
        /// interface throw NotImplementedException.
        /// </summary>
        new public Task<object[]> InvokeTaskAsync(string methodName, params object[] parameters)
        {
            Debug.WriteLine("Web Invoke Async: " + this.GetType().Name + "." + methodName);
            this.OnInvoke(methodName);
            if (Service is IAsyncServiceProxy)
            {
                return ((IAsyncServiceProxy)Service).InvokeTaskAsync(methodName, parameters);
            }
            else if (Service is IBeginEndServiceProxy)
            {
                return Task.Factory.FromAsync<object[]>(
                    BeginInvoke(methodName, parameters, null, null),
                    (res) => this.EndInvoke(res));
            }
            throw new NotImplementedException("IOldAsyncServiceProxy not supported in InvokeAsync.");
        }

        /// <summary>
        /// Event-based calls need an inner proxy implementing IOldAsyncServiceProxy; the wrapped
        /// callback records certificate validity before the caller's callback runs.
        /// </summary>
        new public void InvokeAsync(string methodName, object[] parameters, System.Threading.SendOrPostCallback callback)
        {
            this.OnInvoke(methodName);
            ((IOldAsyncServiceProxy)this.Service).InvokeAsync(methodName, parameters, state =>
            {
                ValidCertificate = Services.ValidCertificate;
                callback(state);
            });
        }

        new public void InvokeAsync(string methodName, object[] parameters, System.Threading.SendOrPostCallback callback, object userState)
        {
            this.OnInvoke(methodName);
            ((IOldAsyncServiceProxy)this.Service).InvokeAsync(methodName, parameters, state =>
            {
                ValidCertificate = Services.ValidCertificate;
                callback(state);
            }, userState);
        }

        /// <summary>
        /// Set on inner proxies by InnerProxy to point back at the outer proxy.
        /// </summary>
        public ServiceProxy ParentProxy { get; set; }

        /// <summary>
        /// MTOM is never required when this object is its own inner proxy; assignments are ignored.
        /// </summary>
        bool IServiceProxy.RequireMtom
        {
            get { return false; }
            set { ;}
        }

        string IServiceProxy.Url
        {
            get { return base.Url; }
            set
            {
                if (!value.Contains(AspNetPath))
                {
                    var i = value.LastIndexOf('/');
                    base.Url = value.Substring(0, i) + AspNetPath + value.Substring(i);
                }
                else
                {
                    base.Url = value;
                }
            }
        }

        /// <summary>
        /// Kept in its own backing store, separate from the base class; the public HttpVersion
        /// lands here when this object is the inner proxy.
        /// </summary>
        Version IServiceProxy.HttpVersion
        {
            get; set;
        }

        /// <summary>
        /// These explicit members end the forwarding chain: when Service is this object, the public
        /// properties arrive here and reach the SoapHttpClientProtocol base directly.
        /// </summary>
        bool IServiceProxy.AllowAutoRedirect
        {
            get
            {
                return base.AllowAutoRedirect;
            }

            set
            {
                base.AllowAutoRedirect = value;
            }
        }

        string IServiceProxy.ConnectionGroupName
        {
            get
            {
                return base.ConnectionGroupName;
            }

            set
            {
                base.ConnectionGroupName = value;
            }
        }

        CookieContainer IServiceProxy.CookieContainer
        {
            get
            {
                return base.CookieContainer;
            }

            set
            {
                base.CookieContainer = value;
            }
        }

        bool IServiceProxy.EnableDecompression
        {
            get
            {
                return base.EnableDecompression;
            }

            set
            {
                base.EnableDecompression = value;
            }
        }

        bool IServiceProxy.PreAuthenticate
        {
            get
            {
                return base.PreAuthenticate;
            }

            set
            {
                base.PreAuthenticate = value;
            }
        }

        IWebProxy IServiceProxy.Proxy
        {
            get
            {
                return base.Proxy;
            }

            set
            {
                base.Proxy = value;
            }
        }

        Encoding IServiceProxy.RequestEncoding
        {
            get
            {
                return base.RequestEncoding;
            }

            set
            {
                base.RequestEncoding = value;
            }
        }

        SoapProtocolVersion IServiceProxy.SoapVersion
        {
            get
            {
                return base.SoapVersion;
            }

            set
            {
                base.SoapVersion = value;
            }
        }

        /// <summary>
        /// In milliseconds, unlike the public TimeSpan Timeout.
        /// </summary>
        int IServiceProxy.Timeout
        {
            get
            {
                return base.Timeout;
            }

            set
            {
                base.Timeout = value;
            }
        }

        bool IServiceProxy.UnsafeAuthenticatedConnectionSharing
        {
            get
            {
                return base.UnsafeAuthenticatedConnectionSharing;
            }

            set
            {
                base.UnsafeAuthenticatedConnectionSharing = value;
            }
        }

        bool IServiceProxy.UseDefaultCredentials
        {
            get
            {
                return base.UseDefaultCredentials;
            }

            set
            {
                base.UseDefaultCredentials = value;
            }
        }

        string IServiceProxy.UserAgent
        {
            get
            {
                return base.UserAgent;
            }

            set
            {
                base.UserAgent = value;
            }
        }

        string IServiceProxy.Username
        {
            get
            {
                return base.Username;
            }

            set
            {
                base.Username = value;
            }
        }

        string IServiceProxy.Password
        {
            get
            {
                return base.Password;
            }

            set
            {
                base.Password = value;
            }
        }

        void IServiceProxy.Discover()
        {
            base.Discover();
        }

        /// <summary>
        /// Begin, End and Abort call the base SOAP implementation, so an outer call routed through
        /// Service never loops back into the wrappers above.
        /// </summary>
        IAsyncResult IBeginEndServiceProxy.BeginInvoke(string methodName, object[] parameters, AsyncCallback callback, object asyncState)
        {
            return base.BeginInvoke(methodName, parameters, callback, asyncState);
        }

        object[] IBeginEndServiceProxy.EndInvoke(IAsyncResult asyncResult)
        {
            return base.EndInvoke(asyncResult);
        }

        void IBeginEndServiceProxy.Abort()
        {
            base.Abort();
        }

        /// <summary>
        /// Tags every outgoing request with a TalleRex-Client header carrying this process's server
        /// name.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri uri)
        {
            var r = base.GetWebRequest(uri);
            r.Headers["TalleRex-Client"] = TalleRex.Core.Server.Name;
            return r;
        }

        /// <summary>
        /// Lists the SOAP headers declared on the named public instance method, inherited
        /// attributes included, each bound to this proxy's member of that name.
        /// </summary>
        public ServiceProxy.SoapHeader[] SoapHeaders(string methodName)
        {
            var type = this.GetType();
            var method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
            var a = method.GetCustomAttributes(true);
            return a.OfType<SoapHeaderAttribute>().Select(sha => new SoapHeader(this, sha)).ToArray();
        }

        /// <summary>
        /// The actual SOAP call when this object is its own inner proxy.
        /// </summary>
        object[] IServiceProxy.Invoke(string methodName, object[] parameters)
        {
            return base.Invoke(methodName, parameters);
        }

        /// <summary>
        /// Event-based SOAP calls go straight to the base implementation.
        /// </summary>
        void IOldAsyncServiceProxy.InvokeAsync(string methodName, object[] parameters, SendOrPostCallback callback)
        {
            base.InvokeAsync(methodName, parameters, callback);
        }

        void IOldAsyncServiceProxy.InvokeAsync(string methodName, object[] parameters, SendOrPostCallback callback, object userState)
        {
            base.InvokeAsync(methodName, parameters, callback, userState);
        }

        void IOldAsyncServiceProxy.CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }
    }
}
