/*
 * Defines two plain data holders with no behaviour of their own. The first is a report row that
 * pairs a location's network addresses with device details and IP-geolocation details. The second
 * is a list entry keyed by an external IP, with optional device and geolocation record ids.
 */
using Microsoft.Extensions.Logging;
using NodaTime;
using NodaTime.Text;

namespace TalleRex.EnterpriseServer.Code.Servers;

public class LocationsIPAddressesReportItem
{
    /// <summary>
    /// Only the device list and the geolocation and network-owner strings start non-null here, as
    /// an empty list and empty strings, so readers of those fields get "" rather than null until
    /// they are filled. Customer, location and IP fields start null.
    /// </summary>
    public LocationsIPAddressesReportItem()
    {
        AssociatedDevices = new List<string>();
        LocationFullText = string.Empty;
        LocationCountry = string.Empty;
        LocationRegion = string.Empty;
        LocationCity = string.Empty;
        LocationLatitude = string.Empty;
        LocationLongitude = string.Empty;
        LocationPostalCode = string.Empty;
        LocationTimezone = string.Empty;
        LocationGeonameId = string.Empty;
        Domains = string.Empty;
        AsAsn = string.Empty;
        AsName = string.Empty;
        AsRoute = string.Empty;
        AsDomain = string.Empty;
        AsType = string.Empty;
        Isp = string.Empty;
        ConnectionType = string.Empty;
    }

    public string? CustomerName { get; set; }
    public string? OrganizationName { get; set; }
    public int LocationId { get; set; }
    public string? LocationName { get; set; }
    public string? ExternalIP { get; set; }
    public string? InternalIP { get; set; }
    public string? DefaultGateway { get; set; }
    public string? SubnetMask { get; set; }
    public string? Comments { get; set; }
    public bool IsUnallocated { get; set; }
    public bool IsDeviceIP { get; set; }
    public DateTime? LastHeartbeat { get; set; }
    /// <summary>
    /// Nothing in this class keeps this count in step with AssociatedDevices.Count, so each must be
    /// set on its own.
    /// </summary>
    public int NumberOfDevices {  get; set; }
    public List<String> AssociatedDevices { get; set; }
    public string? LocationFullText { get; set; }
    public string? LocationCountry { get; set; }
    public string? LocationRegion { get; set; }
    public string? LocationCity { get; set; }
    /// <summary>
    /// Coordinates are kept as text, so no parsing or range check happens here.
    /// </summary>
    public string? LocationLatitude { get; set; }
    public string? LocationLongitude { get; set; }
    public string? LocationPostalCode { get; set; }
    public string? LocationTimezone { get; set; }
    public string? LocationGeonameId { get; set; }
    public string? Domains { get; set; }
    public string? AsAsn { get; set; }
    public string? AsName { get; set; }
    public string? AsRoute { get; set; }
    public string? AsDomain { get; set; }
    public string? AsType { get; set; }
    public string? Isp { get; set; }
    public string? ConnectionType { get; set; }
}

public class LocationsIpAddressesUniqueListItem
{
    /// <summary>
    /// ExternalIp starts as "" while both ids start null until assigned.
    /// </summary>
    public LocationsIpAddressesUniqueListItem() 
    { 
        ExternalIp = string.Empty;
        DeviceId = null;
        IpGeolocationDataId = null;
        IpUsedByDeviceOnly = false;
    }

    public string? ExternalIp {  get; set; }
    public int? DeviceId { get; set; }
    public int? IpGeolocationDataId { get; set; }
    public bool IpUsedByDeviceOnly { get; set; }
}
