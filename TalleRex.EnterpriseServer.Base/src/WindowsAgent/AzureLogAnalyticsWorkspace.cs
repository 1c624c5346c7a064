using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Registered Microsoft Sentinel / Azure Log Analytics workspace.
/// </summary>
public class AzureLogAnalyticsWorkspace
{
    /// <summary>Gets or sets the local workspace registration identifier.</summary>
    public int Id { get; set; }

    /// <summary>Gets or sets the organization service item that owns this workspace.</summary>
    public int ItemId { get; set; }

    /// <summary>Gets or sets the display name.</summary>
    public string Name { get; set; }

    /// <summary>Gets or sets the Log Analytics workspace resource ID.</summary>
    public string WorkspaceId { get; set; }

    /// <summary>Gets or sets the shared key for the data collector API (used for writes).</summary>
    [SecretField]
    public string? PrimaryKey { get; set; }

    /// <summary>Gets or sets whether the existing primary key should be used.</summary>
    public bool UseExistingPrimaryKey { get; set; }

    /// <summary>Gets or sets whether Sentinel watchlists should be synchronized for this workspace.</summary>
    public bool SyncSentinelWatchlists { get; set; }

    /// <summary>Whether this save asks to keep the stored primary key (SecretFields.WantsExisting).</summary>
    public bool WantsExisting() => SecretFields.WantsExisting(this);

    /// <summary>Clears the keep request before the workspace is stored: a masked key is not saved as a value and the
    /// flag is used up (SecretFields.KeepExisting with no stored workspace; TalleRex.EnterpriseServer.Code's controller puts the stored key back).</summary>
    public void KeepExisting() => SecretFields.KeepExisting(this, default(AzureLogAnalyticsWorkspace));
}
