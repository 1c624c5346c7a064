/*
 * Holds a partner's company name, country and billing currency.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter
{
    public class PartnerBillingProfile
    {
        public string CompanyName { get; set; }

        public string Country { get; set; }

        public string BillingCurrency { get; set; }
    }
}
