/*
 * Central server-side setup and request inspection for the web host. Services.Init runs once under
 * a lock and wires up assemblies, process-wide networking defaults, security, HTTP modules, Web
 * API and service hosts. ServicesExtensions.Init, called from it, fills the server URL settings
 * from the IIS site bindings when none are configured. Registered as an HTTP module, Services
 * forwards each request's BeginRequest and EndRequest to static delegates, and the keep-alive
 * logic uses EndRequest to capture the base URL of the first completed request. The binding
 * properties combine runtime, certificate, URL and encryption settings into flag sets that decide
 * which service endpoints are offered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Web;
using System.Web.Hosting;
using TalleRex.Extensions;
using Microsoft.Web.Administration;
using static TalleRex.Core.Runtime;

namespace TalleRex.Core.Web {
  /// <summary>
  /// Server side utilities.
  /// </summary>
  public class Services : IHttpModule {

    /// <summary>
    /// InitNet applies this as ServicePointManager.DefaultConnectionLimit, the default cap on
    /// concurrent outgoing connections per endpoint.
    /// </summary>
    public const int ConnectionLimit = 100;
    /// <summary>
    /// InitNet converts both TTLs to rounded milliseconds for ServicePointManager: DNS refresh,
    /// plus idle time and TCP keep-alive timing.
    /// </summary>
    public static readonly TimeSpan DnsTTL = 2.Minutes();
    public static readonly TimeSpan ServiceTTL = 20.Minutes();
    public const bool WebApiOnMono = false;
    public const bool WCFOnMono = false;
    public const bool WCFTcpOnMono = false;
    public const bool ValidateCertificates = false;

    /// <summary>
    /// InitServerBindingUrls sets this after reading the IIS site bindings. If it is already true
    /// beforehand, that lookup is skipped.
    /// </summary>
    public static bool BindingsInitialized = false;

    public static Action OnBindingsInitialized = null;
    /// <summary>
    /// Raised by the module Init for every request. InitKeepAlive adds StartKeepAlive to
    /// EndRequest, and StartKeepAlive removes itself after its first run.
    /// </summary>
    public static Action BeginRequest, EndRequest;
    /// <summary>
    /// Always part of DisabledClientBindings, and so always part of DisabledBindings.
    /// </summary>
    public const Bindings PermanentDisabledBindings = Bindings.NetTcpBinding | Bindings.NetPipeBinding | Bindings.WSHttpBinding_HTTP;

    [ThreadStatic]
    public static bool ValidCertificate;
    public static Action<object> OnWebApiSetup;

    /// <summary>
    /// A ThreadStatic initializer runs only on the thread that initializes the class. Every other
    /// thread starts with the enum's default value rather than the value assigned here.
    /// </summary>
    [ThreadStatic]
    public static ServerTypes ClientType = ServerTypes.Unknown;

    public static bool RequireSSLOnLAN => Settings.Security.RequireSSLOnLAN;

    public static bool RequireSSLOnPublicNetwork => Settings.Security.RequireSSL;

    public static bool RequireSSL => (!IsOnMachine && IsOnLAN) ? RequireSSLOnLAN : RequireSSLOnPublicNetwork;

    public static bool RequireEncryptionOnLAN => Settings.Security.RequireEncryptionOnLAN;

    public static bool RequireEncrpytionOnPublicNetwork => Settings.Security.RequireEncryption;

    public static bool RequireEncryption => (!IsOnMachine && IsOnLAN) ? RequireEncryptionOnLAN : RequireEncrpytionOnPublicNetwork;

    public static string HttpsCertificate {
      get => Settings.Security.HttpsCertificate;
      set => Settings.Security.HttpsCertificate = value;
    }

    public static string TcpCertificate {
      get => Settings.Security.TcpCertificate;
      set => Settings.Security.TcpCertificate = value;
    }

    public static bool HasHttpsCertificate => !string.IsNullOrEmpty(HttpsCertificate);

    public static bool HasTcpCertificate => !string.IsNullOrEmpty(TcpCertificate);

    public static bool IsHostOnMachine(string host) {
      return host == "localhost" || host == "127.0.0.1" || (System.Net.IPAddress.TryParse(host, out System.Net.IPAddress address) && address.IsIPv6LinkLocal);
    }

    public static bool IsHostOnLAN(string host) {
      return IsHostOnMachine(host) || host.StartsWith("192.168.") || host.StartsWith("172.16.") || host.StartsWith("10.");
    }

    /// <summary>
    /// REMOTE_ADDR comes first, so the forwarded headers are read only when it is null. From
    /// X-Forwarded-For, only the first comma-separated entry is taken, untrimmed. A null
    /// HttpContext.Current throws here.
    /// </summary>
    public static string RemoteIP =>
      HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"] ?? (HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"]?.Split(',').FirstOrDefault()) ?? HttpContext.Current.Request.ServerVariables["HTTP_CLIENT_IP"]
                ?? HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED"] ?? HttpContext.Current.Request.ServerVariables["HTTP_X_CLUSTER_CLIENT_IP"] ?? HttpContext.Current.Request.ServerVariables["HTTP_FORWARDED_FOR"]
                ?? HttpContext.Current.Request.ServerVariables["HTTP_FORWARDED"];

    /// <summary>
    /// Host throws when there is no current request outside test runs, and that case yields false.
    /// IsOnMachine below behaves the same way.
    /// </summary>
    public static bool IsOnLAN {
      get {
        try {
          return IsHostOnLAN(Host);
        } catch {
          return false;
        }
      }
    }

    public static bool IsOnMachine {
      get {
        try {
          return IsHostOnMachine(Host);
        } catch {
          return false;
        }
      }
    }

    public static bool HasContext {
      get {
        try {
          var context = HttpContext.Current;
          return context != null;
        } catch {
          return false;
        }
      }
    }

    /// <summary>
    /// Inside a WCF operation the endpoint address is used instead of the HTTP URL. With neither
    /// context present, the null HttpContext throws, and the catch returns null, which makes every
    /// scheme check below false.
    /// </summary>
    public static Uri RequestUri {
      get {
        try {
          return OperationContext.Current?.EndpointDispatcher.EndpointAddress.Uri ?? HttpContext.Current.Request.Url;
        } catch {
          return null;
        }
      }
    }

    public static bool IsHttps => RequestUri?.Scheme == Uri.UriSchemeHttps;

    public static bool IsSSL => (RequestUri?.Scheme == "https") || (RequestUri?.AbsolutePath.Contains("/ssl/") ?? false);

    /// <summary>
    /// Uri.Query keeps the leading question mark, so a query such as ?aes=1 matches, and so does
    /// any path containing /aes/.
    /// </summary>
    public static bool IsSecure => IsSSL || (RequestUri?.AbsolutePath.Contains("/aes/") ?? false) || (RequestUri?.Query.StartsWith("?aes") ?? false);

    public static bool IsHttp => RequestUri?.Scheme == Uri.UriSchemeHttp;

    public static bool IsNetTcp => RequestUri?.Scheme == Uri.UriSchemeNetTcp;

    public static bool IsNetPipe => RequestUri?.Scheme == Uri.UriSchemeNetPipe;

    /// <summary>
    /// Both .asmx checks split on a case-sensitive /AspNet in the path: with it the request is
    /// AspNet, without it WSE. Both throw when there is no current request.
    /// </summary>
    public static bool IsAspNet => HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase)
                                   && HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath.Contains("/AspNet");

    public static bool IsWCF => HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath.EndsWith(".svc", StringComparison.OrdinalIgnoreCase);

    public static bool IsWSE => HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase)
                                && !HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath.Contains("/AspNet");

    public static bool IsNet40 => Runtime.IsNet40;

    public static bool IsTests => Server.IsTests;

    /// <summary>
    /// The &amp; operators bind before the | operators, so the last term is every binding the
    /// server does not offer, except System3 and System4, which that term never disables. On Mono
    /// the Custom bindings are disabled; on .NET 4.0 the Web API bindings are disabled instead.
    /// </summary>
    public static Bindings DisabledClientBindings
      => PermanentDisabledBindings | (Runtime.IsMono ? Bindings.CustomBinding_HTTPS | Bindings.CustomBinding_HTTP : Runtime.IsNet40 ? Bindings.WebApi_HTTPS | Bindings.WebApi_HTTP : PermanentDisabledBindings) | 
         ~Server.AvailableBindings & ~Bindings.System3 & ~Bindings.System4;

    /// <summary>
    /// Adds the conditional exclusions to the client set. HTTPS bindings drop without an HTTPS
    /// certificate, NetTcp drops without a TCP certificate, and System3 drops unless the server is
    /// combined. Each protocol also drops when its Allow property is false.
    /// </summary>
    public static Bindings DisabledBindings
      => DisabledClientBindings | (HasHttpsCertificate ? 0 : Bindings.BasicBinding_HTTPS | Bindings.CustomBinding_HTTPS | Bindings.WSHttpBinding_HTTPS | Bindings.WebApi_HTTPS)
         | (HasTcpCertificate ? 0 : Bindings.NetTcpBinding) | (Server.IsCombined ? 0 : Bindings.System3) | (AllowHttp ? 0 : Bindings.BasicBinding_HTTP | Bindings.CustomBinding_HTTP | Bindings.WSHttpBinding_HTTP | Bindings.WebApi_HTTP)
         | (AllowHttps ? 0 : Bindings.BasicBinding_HTTPS | Bindings.CustomBinding_HTTPS | Bindings.WSHttpBinding_HTTPS | Bindings.WebApi_HTTPS)
         | (AllowNetTcp ? 0 : Bindings.NetTcpBinding) | (AllowNetPipe ? 0 : Bindings.NetPipeBinding) | (HasContext && RequireEncryption ? PermanentDisabledBindings : 0);

    /// <summary>
    /// The &amp; binds before the |, so System3 is always included. Only the listed WS, Basic,
    /// Custom and Web API flags are filtered through DisabledBindings.
    /// </summary>
    public static Bindings AvailableBindings => Bindings.System3 | (Bindings.WSHttpBinding_HTTPS | Bindings.WSHttpBinding_HTTP | Bindings.BasicBinding_HTTPS | Bindings.BasicBinding_HTTP | Bindings.CustomBinding_HTTPS | Bindings.CustomBinding_HTTP | Bindings.WebApi_HTTPS | Bindings.WebApi_HTTP) & ~DisabledBindings;

    public static bool CanAny(Bindings bindings) => (AvailableBindings & bindings) != 0;

    public static bool CanWCF => (AvailableBindings & Bindings.System3) != 0;

    public static bool CanHttp => (AvailableBindings & (Bindings.WSHttpBinding_HTTP | Bindings.BasicBinding_HTTP | Bindings.CustomBinding_HTTP)) != 0;

    public static bool CanHttps => (AvailableBindings & (Bindings.WSHttpBinding_HTTPS | Bindings.BasicBinding_HTTPS | Bindings.CustomBinding_HTTPS)) != 0;

    public static bool CanTcp => (AvailableBindings & Bindings.NetTcpBinding) != 0;

    public static bool CanPipe => (AvailableBindings & Bindings.NetPipeBinding) != 0;

    public static bool CanWSE => (AvailableBindings & Bindings.System3) != 0;

    /// <summary>
    /// Besides System4, any available Custom or Basic binding is enough for ASP.NET services.
    /// </summary>
    public static bool CanAspNet => (AvailableBindings & (Bindings.System4 | Bindings.CustomBinding_HTTPS | Bindings.CustomBinding_HTTP | Bindings.BasicBinding_HTTPS | Bindings.BasicBinding_HTTP)) != 0;

    public static bool CanWebApi => (AvailableBindings & (Bindings.WebApi_HTTPS | Bindings.WebApi_HTTP)) != 0;

    /// <summary>
    /// True on a secure request, or when the host's network class requires neither SSL nor
    /// encryption.
    /// </summary>
    public static bool AllowInsecure => IsSecure || (!RequireSSL && !RequireEncryption);

    /// <summary>
    /// With no URL configured, every protocol is allowed. Otherwise a protocol is allowed when a
    /// URL for it is configured or when the current request already uses it.
    /// </summary>
    public static bool AllowHttps => Settings.Server.HasHttpsUrl || !Settings.Server.HasAnyUrl || IsHttps;

    public static bool AllowHttp => Settings.Server.HasHttpUrl || !Settings.Server.HasAnyUrl || IsHttp;

    public static bool AllowNetTcp => Settings.Server.HasNetTcpUrl || !Settings.Server.HasAnyUrl || IsNetTcp;

    public static bool AllowNetPipe => Settings.Server.HasNetPipeUrl || !Settings.Server.HasAnyUrl || IsNetPipe;

    public static bool AllowREST => CanWebApi;

    public static bool AllowUnsafeCertificates => Security.AllowUnsafeCertificates;

    /// <summary>
    /// Requires Mono and an environment variable equal to exactly "true"; other spellings give
    /// false.
    /// </summary>
    public static bool IsSecondaryAppPool => IsMono && Environment.GetEnvironmentVariable("IsSecondaryAppPool") == "true";

    public static IEnumerable<Type> Contracts(Assembly assembly) {
      return WCF.Contracts.FindAll(assembly);
    }

    public static void SetServerBindings(Bindings? bindings, int? HttpPort = null, int? HttpsPort = null, int? TcpNetPort = null, X509Certificate httpsCertificate = null, X509Certificate tcpCertificate = null,
      bool? allowUnsafeCertificates = null) {
      OS.SetServerBindings(bindings, HttpPort, HttpsPort, TcpNetPort, httpsCertificate, tcpCertificate, allowUnsafeCertificates);
    }

    /// <summary>
    /// Outside a request the access to HttpContext.Current.Request throws. Test runs get localhost
    /// instead, and everyone else receives the original exception, with its stack kept by the bare
    /// throw.
    /// </summary>
    public static string Host {
      get {
        try {
          return HttpContext.Current.Request.Url.Host;
        } catch {
          if (Server.IsTests) return "localhost";
          throw;
        }
      }
    }

    public static string BaseUrl => Paths.BaseUrl(RequestUri.AbsoluteUri);

    public static string HttpsUrl => Settings.Server.HttpsUrl?.Replace("*", Host);

    public static string HttpUrl => Settings.Server.HttpUrl?.Replace("*", Host);

    public static string NetTcpUrl => Settings.Server.NetTcpUrl?.Replace("*", Host);

    public static string NetPipeUrl => Settings.Server.NetPipeUrl?.Replace("*", Host);

    public static bool HasAnyUrl => Settings.Server.HasAnyUrl;

    public static void CheckSSL() {
    }

    public static bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) {
      // Accepts a server certificate that has no policy errors, or any certificate when unsafe
      // certificates are allowed. InitNet installs this callback for all outgoing connections in
      // the process.
      return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None || AllowUnsafeCertificates;
    }

    public static void SetDefaultServerKeepAlive() {
      if ((Server.Type == ServerTypes.DesktopClient) && (IsWindows)) {
        if (Settings.Server.KeepServerAlive == TimeSpan.MaxValue) {
        }
      }
    }

    /// <summary>
    /// Changes process-wide ServicePointManager defaults, which affect every later outgoing HTTP
    /// connection in the app domain.
    /// </summary>
    public static void InitNet() {
      if (!IsMono) System.Net.ServicePointManager.EnableDnsRoundRobin = true;

      System.Net.ServicePointManager.UseNagleAlgorithm = false;
      System.Net.ServicePointManager.Expect100Continue = false;
      // This adds a handler rather than replacing one, so each call registers another copy. Init's
      // guard keeps this to a single call.
      System.Net.ServicePointManager.ServerCertificateValidationCallback += ValidateCertificate;

      System.Net.ServicePointManager.DefaultConnectionLimit = ConnectionLimit;
      // Adding 0.5 before truncating rounds to the nearest millisecond; 2 minutes gives 120000.
      System.Net.ServicePointManager.DnsRefreshTimeout = (int)(DnsTTL.TotalMilliseconds + 0.5);
      System.Net.ServicePointManager.MaxServicePointIdleTime = (int)(ServiceTTL.TotalMilliseconds + 0.5);
      // With the 20-minute TTL, probes start after 1200000 ms without traffic and repeat every
      // 1200000 * 7 / 8 = 1050000 ms.
      System.Net.ServicePointManager.SetTcpKeepAlive(true, (int) (ServiceTTL.TotalMilliseconds + 0.5), ((int)(ServiceTTL.TotalMilliseconds + 0.5)) * 7 / 8);

      // Clears SSL3 first, then enables TLS 1.0, 1.1 and 1.2, keeping any other protocols that
      // were already set.
      System.Net.ServicePointManager.SecurityProtocol &= ~System.Net.SecurityProtocolType.Ssl3;
      System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
    }

    public static void InitSatelliteAssemblies() {
      AssemblyLoader.Init();
    }

    /// <summary>
    /// Registers this class as a module so that its instance Init runs for each HttpApplication.
    /// DynamicModuleUtility accepts registrations only before the application starts.
    /// </summary>
    public static void InitModule() {
      Microsoft.Web.Infrastructure.DynamicModuleHelper.DynamicModuleUtility.RegisterModule(typeof(TalleRex.Core.Web.Services));
    }

    /// <summary>
    /// Calls to this method are compiled away unless DEBUG is defined where the call is made.
    /// </summary>
    [Conditional("DEBUG")]
    private static void SetupTraceListeners() {
      if (!IsMono) {
        Debug.AutoFlush = true;
        Debug.Listeners.Add(new DebuggerTraceListener());
      }
    }

    private static bool ServicesInitialized;
    private static object Lock = new object();

    /// <summary>
    /// AssemblyLoader.Init runs on every call, outside the guard. The flag is set before the steps
    /// run, so if a step throws, later calls return without retrying. Concurrent callers wait on
    /// the lock until the first call has finished every step.
    /// </summary>
    public static void Init() {
      AssemblyLoader.Init();
      lock (Lock) {
        if (ServicesInitialized) return;
        ServicesInitialized = true;
        SetupTraceListeners();
        DefaultAssemblies.Load();
        ServicesExtensions.Init();
        InitNet();
        InitSatelliteAssemblies();
        InitKeepAlive();
        Security.Init<Security>();
        InitModule();
        SvgzModule.Init();
        VirtualFiles.Init();

        WebApiSetup.InitWebApi();
        InitServiceHosts();
        UnhandledExceptionModule.Init();
      }
    }

    /// <summary>
    /// Runs later through Do.Later and touches every .svc file at the application root; any failure
    /// is swallowed.
    /// </summary>
    public static void InitServiceHosts() {
      Do.Later(() => {
        try {
          var files = Files.AllVirtual("~/*.svc");
          foreach (var file in files) Files.Touch(file);
        } catch {
        }
      });
    }

    /// <summary>
    /// Runs at the end of requests until keepAliveUrl is set. The first run records that request's
    /// base URL and starts a one-minute repeating timer, then unsubscribes. Removing the handler
    /// inside the event does not affect the invocation already in progress.
    /// </summary>
    public static void StartKeepAlive() {
      KeepAliveTime = Settings.Server.KeepServerAlive;
      if (String.IsNullOrEmpty(keepAliveUrl)) {
        keepAliveUrl = Paths.BaseUrl(HttpContext.Current.Request.Url.ToString());
        if (keepAliveInterval > 0.Minutes()) timer = new System.Threading.Timer(KeepAlive, null, keepAliveInterval, keepAliveInterval);
        EndRequest -= StartKeepAlive;
      }
    }

    private static void KeepAlive(object state) {
      try {
        Files.Touch(keepAliveUrl);
        // The timer stops once the next tick would fall past Startup plus KeepAliveTime. For
        // example, with 30 minutes, a tick at 29:30 sees 30:00 < 30:30 and disposes the timer. If
        // the sum overflows DateTime, as with TimeSpan.MaxValue, the exception is swallowed and
        // the timer keeps running.
        if (TalleRex.Core.Web.Services.Startup + KeepAliveTime < DateTime.Now + keepAliveInterval) {
          timer.Dispose();
        }
      } catch { }
    }

    public static TimeSpan KeepAliveTime = TimeSpan.MaxValue;
    private static readonly TimeSpan keepAliveInterval = 1.Minutes();

    private static string keepAliveUrl = null;
    private static System.Threading.Timer timer = null;

    /// <summary>
    /// Captured when the class is initialized, and used as the base of the keep-alive cut-off.
    /// </summary>
    public static readonly DateTime Startup = DateTime.Now;

    public static void InitKeepAlive() {
      EndRequest += StartKeepAlive;
    }

    /// <summary>
    /// ASP.NET may create several HttpApplication instances, and each one subscribes here. The
    /// static delegates are read when each event fires, so handlers added later still run.
    /// </summary>
    public void Init(HttpApplication app) {
      app.EndRequest += (sender, args) => {
        if (EndRequest != null) EndRequest();
      };
      app.BeginRequest += (sender, args) => {
        if (BeginRequest != null) BeginRequest();
      };
    }

    public void Touch(string url) {
      Files.Touch(url);
    }

    public void Dispose() {
    }
  }

  /// <summary>
  /// Common static methods and extensions.
  /// </summary>
  public class ServicesExtensions {
    private static bool CanHttp => Services.CanHttp;
    private static bool CanHttps => Services.CanHttps;
    private static bool CanTcp => Services.CanTcp;
    private static bool CanPipe => Services.CanPipe;

    private static bool initialized = false;
    private static object Lock =new object();
    private static bool bindingsInitialized = false;

    /// <summary>
    /// Only the flag is guarded, and the steps run outside the lock. A concurrent second caller can
    /// therefore return before the first caller has finished.
    /// </summary>
    public static void Init() {
      lock (Lock) { if (initialized) return; initialized = true; }
      AssemblyLoader.Init();
      Streams46.Setup();
      WCF.WCFBindingsExtensions.Init();
      WCF.TalleRexServiceHostExtensions.Init();
      SecurityExtensions.Init();
      InitServerBindingUrls();
    }

    private static string Url(string protocol, string info) {
      var vpath = Paths.RemoveSlash(HostingEnvironment.ApplicationVirtualPath);

      var parts = info.Split(':');

      if (protocol == Uri.UriSchemeNetTcp) {
        if (info.Contains(':')) {
          if (parts[0] != "808") { info = parts[1] + ":" + parts[0]; } else info = parts[1];
        } else if (info != "808") info = "*:" + info;
        else info = "*";
      }
      else if (protocol == Uri.UriSchemeNetPipe) {
        if (string.IsNullOrEmpty(info) || info == "*") info = ".";
        else info = info.Replace("*", "");
      }
      else {
        string host = parts[2];
        if (string.IsNullOrWhiteSpace(host)) host = parts[0];
        if (string.IsNullOrWhiteSpace(host) || host.Contains('*')) host = "*";

        string port = ":" + parts[1];
        if ((protocol == "http" && port == ":80") || (protocol == "https" && port == ":443")) port = "";

        info = host + port;
      }

      return protocol + "://" + info + vpath;
    }

    /// <summary>
    /// Fills the URL settings from this site's entry in applicationHost, matching the site name
    /// case-insensitively. It runs only when no URL is configured, on .NET Framework, and when the
    /// bindings have not already been read. For each protocol the last permitted binding wins.
    /// </summary>
    public static void InitServerBindingUrls() {
      lock (Lock) { if (bindingsInitialized) return; bindingsInitialized = true; }
      if (!Services.HasAnyUrl && Runtime.IsNetFX && !Services.BindingsInitialized) {
        var config = WebConfigurationManager.GetSection(null, null, "system.applicationHost/sites");
        var localSite = config.GetCollection().FirstOrDefault(s => String.Equals((string)s["name"], HostingEnvironment.SiteName, StringComparison.OrdinalIgnoreCase));
        var siteBindings = localSite?.GetCollection("bindings");
        if (siteBindings != null) {
          string httpUrl = null, httpsUrl = null, netTcpUrl = null, netPipeUrl = null;
          foreach (ConfigurationElement binding in siteBindings) {
            string protocol = ((string)binding["protocol"]).ToLower();
            string info = (string)binding["bindingInformation"];
            if (protocol == Uri.UriSchemeHttp && CanHttp) httpUrl = Url(protocol, info);
            if (protocol == Uri.UriSchemeHttps && CanHttps) httpsUrl = Url(protocol, info);
            if (protocol == Uri.UriSchemeNetTcp && CanTcp) netTcpUrl = Url(protocol, info);
            if (protocol == Uri.UriSchemeNetPipe && CanPipe) netPipeUrl = Url(protocol, info);
          }
          if (httpUrl != null) Settings.Server.HttpUrl = httpUrl;
          if (httpsUrl != null) Settings.Server.HttpsUrl = httpsUrl;
          if (netTcpUrl != null) { Settings.Server.NetTcpUrl = netTcpUrl;
            if (!Services.HasTcpCertificate) Services.TcpCertificate = netTcpUrl.Contains("*") ? "localhost" : new Uri(netTcpUrl).Host;
          }
          if (netPipeUrl != null) Settings.Server.NetPipeUrl = netPipeUrl;
        }
        Services.BindingsInitialized = true;
      }
    }
  }
}
