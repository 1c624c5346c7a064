/*
 * One billing account with id, name and descriptive properties.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

public class BillingAccount
{
    public string Id { get; set; }
    public string Name { get; set; }
    public BillingAccountProperties Properties { get; set; }
}
