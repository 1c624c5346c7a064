using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Client;
using ServiceProxy = TalleRex.Base.BaseProxy.Base.ServiceProxy;

namespace TalleRex.Portal
{
    /// <summary>
    /// The modules' way to the enterprise server: ES.Services.X is the proxy of the esX service, set up by
    /// PortalUtils.ConfigureEnterpriseServerProxy with the signed-in user's credentials (the *NoSecure ones
    /// without them, for pages before sign-in). One set of proxies per request.
    /// </summary>
    public partial class ES
    {
        private const string ItemKey = "TalleRex.Portal.ES";

        private readonly Dictionary<string, ServiceProxy> _proxies = new Dictionary<string, ServiceProxy>();

        public static ES Services => PortalUtils.GetPerRequest(ItemKey, () => new ES());

        private T Get<T>(bool secure = true) where T : ServiceProxy, new()
        {
            var key = typeof(T).FullName + (secure ? "" : ":NoSecure");
            ServiceProxy proxy;
            if (!_proxies.TryGetValue(key, out proxy))
            {
                proxy = new T();
                PortalUtils.ConfigureEnterpriseServerProxy(proxy, secure);
                _proxies[key] = proxy;
            }
            return (T)proxy;
        }

        public esOrganizations Organizations => Get<esOrganizations>();
        public esOrganizations OrganizationsNoSecure => Get<esOrganizations>(false);
        public esMicrosoftOnlineServices MicrosoftOnline => Get<esMicrosoftOnlineServices>();
        public esExchangeOnline ExchangeOnline => Get<esExchangeOnline>();
        public esUsers Users => Get<esUsers>();
        public esUsers UsersNoSecure => Get<esUsers>(false);
        public esWindowsAgent WindowsAgent => Get<esWindowsAgent>();
        public esCertificates Certificates => Get<esCertificates>();
        public esPasswords Passwords => Get<esPasswords>();
        public esNotes Notes => Get<esNotes>();
        public esNotesLog NotesLog => Get<esNotesLog>();
        public esAuditLog AuditLog => Get<esAuditLog>();
        public esTaggedItems TaggedItems => Get<esTaggedItems>();
        public esGallery Gallery => Get<esGallery>();
        public esBotService Bot => Get<esBotService>();
        public esEcommerce Ecommerce => Get<esEcommerce>();
        public esEmailSecurity EmailSecurity => Get<esEmailSecurity>();
        public esExchangeServer ExchangeServer => Get<esExchangeServer>();
        public esPackages Packages => Get<esPackages>();
        public esFiles Files => Get<esFiles>();
        public esScheduler Scheduler => Get<esScheduler>();
        public esRemoteDesktopServices RDS => Get<esRemoteDesktopServices>();
        public esRegionalData RegionalDataNoSecure => Get<esRegionalData>(false);
        public esAuthentication Authentication => Get<esAuthentication>();
        public esAuth Auth => Get<esAuth>(false);
        public esSystem System => Get<esSystem>();
        public esServers Servers => Get<esServers>();
        public esCynedexStorageSpaces StorageSpaces => Get<esCynedexStorageSpaces>();
        public esTasks Tasks => Get<esTasks>();
        public esAccessItems AccessItems => Get<esAccessItems>();
        public esDomainRegistrar DomainRegistrar => Get<esDomainRegistrar>();
        public esSharePointOnline SharePointOnline => Get<esSharePointOnline>();
    }
}

namespace TalleRex.WebPortal
{
    /// <summary>The facade under the name some data-table builders import it by ("using ES = TalleRex.WebPortal.ES").</summary>
    public class ES : TalleRex.Portal.ES
    {
    }
}

namespace TalleRex.Portal.Code
{
    /// <summary>The facade under the name two billing forms import it by ("using ES = TalleRex.Portal.Code.ES").</summary>
    public class ES : TalleRex.Portal.ES
    {
    }
}
