/*
 * Holds an eligibility flag and a text Reason for the result.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    public class AzureProductUpgradesEligibility
    {
        public bool IsEligible { get; set; }
        public string Reason { get; set; }
    }

}
