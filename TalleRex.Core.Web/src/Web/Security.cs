// The security policy of a TalleRex web program: who may call which service (TalleRex.Core.Web's WebApiAuthentication,
// WebApiSecurity, SoapServerProtocol, Services.Init and ServerInfo.asmx.cs ask it; the subclass in TalleRex.EnterpriseServer's
// Authentication.cs overrides the On* members).
using System;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;

namespace TalleRex.Core.Web
{
    public class Security
    {
        private static Type policyType = typeof(Security);

        [ThreadStatic]
        private static Security current;

        /// <summary>The policy of this thread, an instance of the type that <see cref="Init{T}"/> named.</summary>
        protected static Security Current
        {
            get
            {
                if (current == null || current.GetType() != policyType)
                    current = (Security)Activator.CreateInstance(policyType);
                return current;
            }
        }

        /// <summary>Makes <typeparamref name="T"/> the policy of the program.</summary>
        public static void Init<T>() where T : Security, new()
        {
            policyType = typeof(T);
            current = null;
        }

        /// <summary>
        /// The proxy configurations that assemblies of service proxies register (ServiceProxy.Configure takes the
        /// one of its proxy's assembly when it is given none).
        /// </summary>
        public static readonly ProxyConfigurations For = new ProxyConfigurations();

        public class ProxyConfigurations
        {
            readonly System.Collections.Generic.Dictionary<System.Reflection.Assembly, ProxyConfiguration> byAssembly =
                new System.Collections.Generic.Dictionary<System.Reflection.Assembly, ProxyConfiguration>();

            public bool Contains(System.Reflection.Assembly assembly)
            {
                lock (byAssembly) return byAssembly.ContainsKey(assembly);
            }

            /// <summary>The configuration of a proxy type's assembly.</summary>
            public ProxyConfiguration this[Type proxyType]
            {
                get { lock (byAssembly) return byAssembly[proxyType.Assembly]; }
            }
        }

        public class ProxyConfiguration
        {
            public IServiceProxyConfiguration DefaultProxyConfiguration { get; set; }
        }

        /// <summary>The realm of the Basic challenge; none when not set.</summary>
        public static string Realm { get; set; }

        public static bool AllowUnsafeCertificates => Settings.Security.AllowUnsafeCertificates;

        /// <summary>False when the request came without SSL from where the settings require it.</summary>
        public static bool CheckSSL(Uri uri, Type service)
        {
            if (uri == null || uri.Scheme == Uri.UriSchemeHttps)
                return true;
            var host = uri.Host;
            var onLAN = uri.IsLoopback || host.StartsWith("192.168.") || host.StartsWith("172.16.") || host.StartsWith("10.");
            return !(onLAN ? Settings.Security.RequireSSLOnLAN : Settings.Security.RequireSSL);
        }

        public static bool IsPublic(Type service) => Current.OnIsPublic(service);

        public static void Authenticate(string username, string password) => Current.OnAuthenticate(username, password);

        public static bool Authorize(Type service) => Current.OnAuthorize(service);

        public static bool IsServerAdmin => Current.OnIsServerAdmin;

        /// <summary>Ends the current request with 403.</summary>
        public static void DenyAccess()
        {
            var context = HttpContext.Current;
            if (context == null)
                throw new UnauthorizedAccessException("Access Forbidden");
            context.Response.StatusCode = 403;
            context.Response.End();
        }

        /// <summary>Splits the parameter of a Basic header, base64 of "user:password".</summary>
        protected static bool ExtractUserNameAndPassword(string authorizationParameter, out string userName, out string password)
        {
            userName = null;
            password = null;
            string decoded;
            try
            {
                decoded = Encoding.UTF8.GetString(Convert.FromBase64String(authorizationParameter));
            }
            catch (FormatException)
            {
                return false;
            }
            int colon = decoded.IndexOf(':');
            if (colon == -1)
                return false;
            userName = decoded.Substring(0, colon);
            password = decoded.Substring(colon + 1);
            return true;
        }

        protected static object GetAttribute<T>(Type service) where T : Attribute
        {
            return service.GetCustomAttributes(typeof(T), true).FirstOrDefault();
        }

        public virtual IPrincipal SetAnonymousIdentity()
        {
            var principal = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            Thread.CurrentPrincipal = principal;
            if (HttpContext.Current != null)
                HttpContext.Current.User = principal;
            return principal;
        }

        /// <summary>A server accepts the password set in the Security section of its configuration.</summary>
        public virtual void OnAuthenticate(string username, string password)
        {
            var expected = Settings.Security.Password;
            if (string.IsNullOrEmpty(expected) || password != expected)
            {
                SetAnonymousIdentity();
                return;
            }
            // The enterprise server sends the password alone; an identity needs a name to count as authenticated.
            var principal = new GenericPrincipal(new GenericIdentity(string.IsNullOrEmpty(username) ? "Basic" : username, "Basic"), new string[0]);
            Thread.CurrentPrincipal = principal;
            if (HttpContext.Current != null)
                HttpContext.Current.User = principal;
        }

        public virtual bool OnAuthorize(Type service)
        {
            return OnIsPublic(service) || (Thread.CurrentPrincipal?.Identity?.IsAuthenticated ?? false);
        }

        /// <summary>A service is public unless a security policy other than "CommonPolicy" guards it.</summary>
        public virtual bool OnIsPublic(Type service)
        {
            var policyName = (GetAttribute<SecurityPolicyAttribute>(service) as SecurityPolicyAttribute)?.Name;
            return policyName == null || policyName == "CommonPolicy";
        }

        public virtual bool OnIsServerAdmin => Thread.CurrentPrincipal?.Identity?.IsAuthenticated ?? false;
    }
}
