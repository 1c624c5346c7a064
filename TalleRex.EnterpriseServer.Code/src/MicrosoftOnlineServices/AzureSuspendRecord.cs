namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

/// <summary>
/// Information about the Azure plan suspend, kept in the "AzureSuspendRecord" organization setting.
/// </summary>
public class AzureSuspendRecord
{
    /// <summary>
    /// Plan the disabled entitlements belong to; null once none remain.
    /// </summary>
    public string AzurePlanId { get; set; }

    // entitlements disabled by the suspend, so resume lifts only those
    public string[] DisabledEntitlementIds { get; set; }
}
