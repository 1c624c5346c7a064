/*
 * Describes a billing account's type, status, agreement type and display name.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

public class BillingAccountProperties
{
    public string AccountType { get; set; }
    public string AccountStatus { get; set; }
    public string AgreementType { get; set; }
    public string DisplayName { get; set; }
}
