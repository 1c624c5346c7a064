/*
 * Upgrade eligibility result: a yes/no flag and a reason text.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    public class AzureProductUpgradesEligibility
    {
        public bool IsEligible { get; set; }

        public string Reason { get; set; }
    }
}
