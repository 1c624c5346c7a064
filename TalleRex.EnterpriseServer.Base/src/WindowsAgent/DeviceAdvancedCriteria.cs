using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Advanced criteria for dynamic device groups.
/// </summary>
public class DeviceAdvancedCriteria
{
    /// <summary>
    /// LIKE pattern for OS caption matching. E.g. "Windows 11%".
    /// Null/empty = no filter.
    /// </summary>
    public string OsCaptionLike { get; set; }

    /// <summary>
    /// LIKE pattern for OS build matching. E.g. "19042%".
    /// </summary>
    public string OsBuildLike { get; set; }

    /// <summary>
    /// LIKE pattern for agent version. E.g. "3.0.%".
    /// </summary>
    public string AgentVersionLike { get; set; }

    /// <summary>
    /// Device type filter. Null = no filter.
    /// </summary>
    public int? DeviceType { get; set; }

    /// <summary>
    /// Online status. Null = no filter.
    /// </summary>
    public bool? Online { get; set; }

    /// <summary>
    /// Azure AD joined status. Null = no filter.
    /// </summary>
    public bool? AzureAdJoined { get; set; }

    /// <summary>
    /// MDM enrolled status. Null = no filter.
    /// </summary>
    public bool? IsMdmEnrolled { get; set; }

    /// <summary>
    /// Devices whose LastHeartBeat is before this date. Null = no filter.
    /// </summary>
    public DateTime? LastHeartbeatBefore { get; set; }

    /// <summary>
    /// Devices whose LastHeartBeat is after this date. Null = no filter.
    /// </summary>
    public DateTime? LastHeartbeatAfter { get; set; }

    /// <summary>
    /// OS caption substrings; a device matches if its caption contains any of them.
    /// </summary>
    public string[] OsCaptionContainsAny { get; set; }

    /// <summary>
    /// LIKE patterns for OS caption; a device matches if its caption matches any of them.
    /// </summary>
    public string[] OsCaptionLikeAny { get; set; }

    /// <summary>
    /// Combined OS caption and build patterns; a device matches if any entry matches.
    /// </summary>
    public string[] OsCaptionAndBuildLikeAny { get; set; }

    /// <summary>
    /// Location names the device's location must be one of.
    /// </summary>
    public string[] LocationNamesIn { get; set; }

    /// <summary>
    /// DEX degradation-reasons bitmask filter. Null = no filter.
    /// </summary>
    public int? DexReasonsMask { get; set; }

    /// <summary>
    /// Connection type filter; null means no filter, like the other nullable criteria.
    /// </summary>
    public NetworkAdapterConnectionTypeEnum? ConnectionType { get; set; }
}
