namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Application installed information class
/// </summary>
public class ApplicationInfo
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationInfo" /> class.
    /// </summary>
    public ApplicationInfo()
    {
        // Devices starts as an empty list, while DevicesNames stays null until assigned.
        Devices = new List<ApplicationDeviceInfo>();
    }

    /// <summary>
    /// Gets or sets the application unique identifier.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the application name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the application version.
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Gets or sets the application sortable version.
    /// </summary>
    public string SortVersion { get; set; }

    /// <summary>
    /// Gets or sets the application vendor name.
    /// </summary>
    public string Vendor { get; set; }

    /// <summary>
    /// Gets or sets the count of the devices using this application.
    /// </summary>
    public int DeviceCount { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the automatic updates are blocked by publisher.
    /// </summary>
    public bool UpdatesBlocked { get; set; }

    /// <summary>
    /// Gets or sets the information about the devices using this application.
    /// </summary>
    public List<ApplicationDeviceInfo> Devices { get; set; }

    /// <summary>
    /// Gets or sets the devices names list.
    /// </summary>
    public string[] DevicesNames { get; set; }

    /// <summary>
    /// Gets or sets the associated Intune application id, if synchronized to Intune.
    /// </summary>
    public int? IntuneAppId { get; set; }

    /// <summary>
    /// Gets or sets the owner organization item id of the associated Intune application, if known.
    /// </summary>
    public int? IntuneOrgItemId { get; set; }

    /// <summary>
    /// Gets or sets the owner organization name of the associated Intune application, when Intune sync is used.
    /// </summary>
    public string OwnerOrgName { get; set; }

    /// <summary>
    /// Gets or sets the Intune application logo URL, when Intune sync is used and a logo exists.
    /// </summary>
    public string LogoUrl { get; set; }

    /// <summary>
    /// Gets or sets the agent settings key that controls this application's automatic updates.
    /// When multiple applications share the same key, toggling one toggles the others automatically.
    /// </summary>
    public string WinAgentSettingsKey { get; set; }
}
