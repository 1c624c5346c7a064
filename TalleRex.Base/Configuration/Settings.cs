using Microsoft.Extensions.Configuration;

namespace TalleRex.Base.Configuration
{
    /// <summary>
    /// The server's own settings, read from the section "TalleRex" of the host's configuration
    /// (appsettings.json, environment variables ...) that the host hands to <see cref="Initialize"/>.
    /// </summary>
    public static class Settings
    {
        public const string SectionName = "TalleRex";

        public static IConfiguration Configuration { get; private set; }

        public static ServerSettings Server { get; } = new ServerSettings();

        public static SecuritySettings Security { get; } = new SecuritySettings();

        public static EnterpriseServerSettings EnterpriseServer { get; } = new EnterpriseServerSettings();

        public static void Initialize(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        internal static string Get(string path, string defaultValue = null)
        {
            var value = Configuration?[SectionName + ":" + path];
            return value ?? defaultValue;
        }
    }

    public class ServerSettings
    {
        /// <summary>The data provider's type name.</summary>
        public string DataProvider => Settings.Get("Server:DataProvider");

        public string WebApplicationsPath => Settings.Get("Server:WebApplicationsPath", "~/WebApplications");

        /// <summary>
        /// "TalleRex:Server:ConnectionString", or else the entry of "ConnectionStrings" that
        /// <see cref="AltConnectionString"/> names.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                var value = Settings.Get("Server:ConnectionString");
                return !string.IsNullOrEmpty(value) ? value : Settings.Configuration?.GetSection("ConnectionStrings")[AltConnectionString] ?? "";
            }
        }

        /// <summary>The name of the connection string to use when none is given directly.</summary>
        public string AltConnectionString => Settings.Get("Server:AltConnectionString", "ConnectionString");
    }

    public class SecuritySettings
    {
        public string CryptoKey => Settings.Get("Security:CryptoKey");
    }

    public class EnterpriseServerSettings
    {
        public string AgentChocoPackage => Settings.Get("EnterpriseServer:AgentChocoPackage");

        /// <summary>The package feed (NuGet v2 / Chocolatey) that the upgrade checks ask for the latest versions.</summary>
        public string UpdateFeedUrl => Settings.Get("EnterpriseServer:UpdateFeedUrl");
    }
}
