/*
 * Wraps an array of billing accounts in Value.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

public class BillingAccounts
{
    public BillingAccount[] Value { get; set; }
}
