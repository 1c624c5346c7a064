/*
 * Settable company name, country and billing currency for a partner's billing profile.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter
{
    public class PartnerBillingProfile
    {
        public string CompanyName { set; get; }

        public string Country { set; get; }

        public string BillingCurrency { set; get; }
    }
}
