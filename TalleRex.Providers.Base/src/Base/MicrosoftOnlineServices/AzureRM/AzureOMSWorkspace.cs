/*
 * Describes a workspace: id, location, name, retention days, SKU, group, customer id and Windows
 * event logs.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public class AzureOMSWorkspace
{
    /// <summary>
    /// WindowsEventLogs starts as an empty array rather than null.
    /// </summary>
    public AzureOMSWorkspace()
    {
        WindowsEventLogs = new string[] { };
    }

    public string Id { get; set; }
    public string LocationName { get; set; }
    public string LocationDisplayname { get; set; }
    public string Name { get; set; }
    public int RetentionInDays { get; set; }
    public string SkuName { get; set; }
    public string GroupName { get; set; }
    public string[] WindowsEventLogs { get; set; }
    public string CustomerId { get; set; }
}
