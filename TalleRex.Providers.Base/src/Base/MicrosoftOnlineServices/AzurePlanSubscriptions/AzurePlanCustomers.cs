/*
 * One page of customers plus a link to the next page.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

public class AzurePlanCustomers
{
    public AzurePlanCustomer[] Value { get; set; }
    public string NextLink { get; set; }
}
