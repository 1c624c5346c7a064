using System;

namespace TalleRex.EnterpriseServer.Base.Common;

/// <summary>
/// Describes one tenant DNS zone as seen through the DNS provider's API.
/// </summary>
[Serializable]
public class CloudflareZoneInfo
{
    public bool IsCloudflare { get; set; }

    /// <summary>false when the tenant's own API token could not see this zone.</summary>
    public bool IsAccessible { get; set; }

    /// <summary>
    /// Left null when the zone could not be read.
    /// </summary>
    public string Status { get; set; }

    public string[] NameServers { get; set; }
}
