using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

/// <summary>
/// Geolocation for an IP address, taken from the internal database when a match is found there.
/// </summary>
public class IpGeoData
{
    /// <summary>
    /// If false, we might need to fallback to IP geo API
    /// </summary>
    public bool FoundFromInternalDatabase { get; set; }

    public string InternalDatabaseLocationName { get; set; }

    public IpGeolocationDataDbModel GeolocationData { get; set; }
}
