using System;

namespace TalleRex.EnterpriseServer.Base.Virtualization;

/// <summary>
/// An IP address of the pool allocated to a space, with the item (and location) it is bound to.
/// </summary>
[Serializable]
public class PackageIPAddress
{
    public int PackageAddressID { get; set; }
    public int AddressID { get; set; }
    public int PackageId { get; set; }
    public int ItemId { get; set; }
    public string ItemName { get; set; }
    public string PackageName { get; set; }
    public string UserName { get; set; }
    public string LocationName { get; set; }
    public string ExternalIP { get; set; }
    public string InternalIP { get; set; }
    public string SubnetMask { get; set; }
    public string DefaultGateway { get; set; }
    public string Comments { get; set; }
    public bool IsPrimary { get; set; }
    // PackageIPAddresses.LocationID (GetLocationsIPAddresses); 0 when the address has no location.
    public int LocationId { get; set; }
    // The stored geolocation of ExternalIP, where the caller asks for it (IPAddressesReportLogic).
    public TalleRex.EnterpriseServer.Base.Servers.IpGeolocationDataDbModel GeolocationData { get; set; }
}
