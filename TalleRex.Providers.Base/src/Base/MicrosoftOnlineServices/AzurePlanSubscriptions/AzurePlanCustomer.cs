/*
 * One Azure plan customer: id, name and a properties object with its display name.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;

public class AzurePlanCustomer
{
    public string Id { get; set; }
    public string Name { get; set; }
    public CustomerProperties Properties { get; set; }
}
