namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Information about a device an application is installed on
/// </summary>
public class ApplicationDeviceInfo
{
    /// <summary>
    /// Gets or sets the device unique identifier.
    /// </summary>
    public int DeviceId { get; set; }

    /// <summary>
    /// Gets the present device connection status.
    /// </summary>
    public DeviceConnectStatus DeviceConnectStatus { get; set; }

    /// <summary>
    /// Gets the organization this device belongs to.
    /// </summary>
    public string OrganizationId { get; set; }

    /// <summary>
    /// Gets the device name identifier.
    /// </summary>
    public string DeviceName { get; set; }

    /// <summary>
    /// Gets the device friendly name.
    /// </summary>
    public string FriendlyName { get; set; }

    /// <summary>
    /// Gets the operating system version.
    /// </summary>
    public string OperatingSystem { get; set; }

    /// <summary>
    /// Gets or sets the application version.
    /// </summary>
    public string AppVersion { get; set; }

    /// <summary>
    /// Gets the device type.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType DeviceType { get; set; }

    /// <summary>
    /// Gets the time the device service sent last heartbeat.
    /// </summary>
    public DateTime LastHeartbeat { get; set; }

    /// <summary>
    /// Gets the device unique guid.
    /// </summary>
    public Guid DeviceGuid { get; set; }

    /// <summary>
    /// Gets or sets organization unique identifier the device belongs to.
    /// </summary>
    public int OrgItemId { get; set; }

    /// <summary>
    /// The CRM/Package identifier
    /// </summary>
    public int PackageId { get; set; }

    /// <summary>
    /// Identifier of the user the device is used by
    /// </summary>
    public int UserId { get; set; }

    /// <summary>
    /// Gets or sets the user name of the last user logged in interactively.
    /// </summary>
    public string CurrentUser { get; set; }

    /// <summary>
    /// The setting identifier specific to the organization
    /// </summary>
    public int SettingId { get; set; }

    /// <summary>
    /// The loaded on device user identifiers.
    /// </summary>
    public IEnumerable<DeviceLoadedUserInfo> LoadedUsers { get; set; }
}
