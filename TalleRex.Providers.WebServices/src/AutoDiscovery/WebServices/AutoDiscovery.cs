// The "AutoDiscovery" service that TalleRex.Server's AutoDiscoveryController creates with `new AutoDiscovery()`. What the
// enterprise server asks a server before it manages it: whether a provider is
// installed there, the server's version (compared before and after an upgrade), its connection info, its machine's
// SID and GUID, and whether it runs as an Azure web app.
using System;
using System.IO;
using Microsoft.Web.Services3;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.AutoDiscovery.WebServices
{
    [PolicyAttribute("ServerPolicy")]
    public class AutoDiscovery : System.Web.Services.WebService
    {
        /// <summary>
        /// Whether the provider of a type ("Namespace.Class, Assembly", as provider settings name it) is installed on
        /// this server, as the provider itself tells; a type that cannot be loaded is an error of the result.
        /// </summary>
        public BoolResult IsInstalled(string providerName)
        {
            var result = new BoolResult { IsSuccess = true };
            try
            {
                Log.WriteStart("IsInstalled '{0}'", providerName);
                var type = Type.GetType(providerName, true);
                var provider = (IHostingServiceProvider)Activator.CreateInstance(type);
                result.Value = provider.IsInstalled();
                Log.WriteEnd("IsInstalled '{0}'", providerName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("IsInstalled '{0}'", providerName), ex);
                result.IsSuccess = false;
                result.AddError("AUTODISCOVERY_IS_INSTALLED", ex);
            }
            return result;
        }

        /// <summary>The version of the server program.</summary>
        public string GetServerVersion()
        {
            return typeof(AutoDiscovery).Assembly.GetName().Version.ToString();
        }

        public ServerConnectionInfoInstance GetServerInfo()
        {
            return ServerConnectionInfos.LocalServer;
        }

        /// <summary>The security identifier of the machine's accounts (Windows); none elsewhere.</summary>
        public string GetServerSID()
        {
            if (!Runtime.IsWindows)
                return null;
            return System.Security.Principal.WindowsIdentity.GetCurrent().User?.AccountDomainSid?.Value;
        }

        /// <summary>The machine's own identifier: Windows' MachineGuid, or the machine-id of a Unix system.</summary>
        public Guid? GetServerGuid()
        {
            string id = null;
            if (Runtime.IsWindows)
                id = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string;
            else if (File.Exists("/etc/machine-id"))
                id = File.ReadAllText("/etc/machine-id").Trim();
            return Guid.TryParse(id, out var guid) ? guid : (Guid?)null;
        }

        /// <summary>True when the server runs as an Azure web app (which names its site in WEBSITE_SITE_NAME).</summary>
        public bool IsAzure()
        {
            return !String.IsNullOrEmpty(Environment.GetEnvironmentVariable("WEBSITE_SITE_NAME"));
        }
    }
}
