/*
 * One report row per tenant and application, with permissions and expiration kept as strings and a
 * flag for admin consent.
 */
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class ConsentedAppReportItem
    {
        public string TenantName { get; set; }
        public string ApplicationName { get; set; }
        public string Permissions { get; set; }
        public bool AdminConsented { get; set; }
        public string Expiration { get; set; }
        public string Justification { get; set; }
    }
}
