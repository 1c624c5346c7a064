/*
 * Connection details for one Exchange Online tenant: user and principal names, app and tenant ids,
 * the onmicrosoft domain, a certificate, a panel user id and a key suffix.
 */
using System.Security.Cryptography.X509Certificates;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineCredentials
    {
        public string UserName { get; set; }

        public string TenantPrincipalName { get; set; }

        public string AppId { get; set; }

        public string TenantId { get; set; }

        public string TenantOnmicrosoftDomain { get; set; }

        public X509Certificate2 TenantCertificate { get; set; }

        public int PanelUserId { get; set; }

        public string KeySuffix { get; set; }
    }

}
