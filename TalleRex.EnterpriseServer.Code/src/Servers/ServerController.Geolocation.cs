using System.Data;
using System.Net.Mail;
using System.Net.Mime;
using TalleRex.EnterpriseServer.Base.IPGeolocationApi;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.Servers;

/// <summary>
/// Where external IP addresses are: the stored IpGeolocationData records, refreshed through the IP geolocation API
/// when older than the policy's day count; the location IP reports and the unallocated IP comments of organizations.
/// </summary>
public partial class ServerController
{
    #region Geolocation

    /// <summary>The geolocation policy (of user 1) enables the API and names its key.</summary>
    public bool CheckIfIpGeolocationAPIEnabled()
    {
        UserSettings policy = GetIpGeolocationPolicy();
        return policy != null
            && policy.GetBool(UserSettings.IP_GEOLOCATION_POLICY_ENABLE_API)
            && !string.IsNullOrEmpty(policy[UserSettings.IP_GEOLOCATION_POLICY_API_KEY]);
    }

    public int GetNumberOfDaysBetweenIpGeolocationDataRefresh()
    {
        UserSettings policy = GetIpGeolocationPolicy();
        return policy == null
            ? UserSettings.IpGeolocationPolicy_NumberOfDaysBetweenIpRefreshDefaultValue
            : policy.GetInt(UserSettings.IP_GEOLOCATION_POLICY_NUMBER_OF_DAYS_BETWEEN_IP_REFRESH,
                UserSettings.IpGeolocationPolicy_NumberOfDaysBetweenIpRefreshDefaultValue);
    }

    public IpGeolocationDataDbModel GetIpGeolocation(string externalIp)
        => GetIpGeolocation(externalIp, false, GetNumberOfDaysBetweenIpGeolocationDataRefresh(), 0);

    /// <summary>
    /// The stored record when it was refreshed within the given days; else (with the API enabled, or the check
    /// skipped) a fresh lookup, stored for the organization; the stored record when the lookup fails.
    /// </summary>
    public IpGeolocationDataDbModel GetIpGeolocation(string externalIp, bool skipApiEnabledCheck, int numberOfDaysBetweenIpGeolocationDataRefresh, int orgId)
    {
        if (string.IsNullOrWhiteSpace(externalIp))
            return null;

        externalIp = externalIp.Trim();
        IpGeolocationDataDbModel stored = GetIpGeolocationDataFromDb(externalIp);
        if (stored?.WhoisLastRefreshedDate != null
            && stored.WhoisLastRefreshedDate.Value.AddDays(numberOfDaysBetweenIpGeolocationDataRefresh) > DateTime.Now)
            return stored;

        if (!skipApiEnabledCheck && !CheckIfIpGeolocationAPIEnabled())
            return stored;

        IPGeolocationApiMainRecord record = _ipGeolocationApiClient.Value.LookupIPAddress(externalIp);
        if (record == null || !string.IsNullOrWhiteSpace(record.Error))
            return stored;

        var data = new IpGeolocationDataDbModel
        {
            ItemId = orgId,
            ExternalIp = externalIp,
            LocationCountry = record.Location?.Country,
            LocationRegion = record.Location?.Region,
            LocationCity = record.Location?.City,
            LocationLatitude = record.Location?.Latitude,
            LocationLongitude = record.Location?.Longitude,
            LocationPostalCode = record.Location?.PostalCode,
            LocationTimezone = record.Location?.Timezone,
            LocationGeonameId = record.Location?.GeonameId,
            Domains = record.Domains == null ? null : string.Join(", ", record.Domains),
            AsAsn = record.As?.Asn,
            AsName = record.As?.Name,
            AsRoute = record.As?.Route,
            AsDomain = record.As?.Domain,
            AsType = record.As?.Type,
            Isp = record.Isp,
            ConnectionType = record.ConnectionType,
            FullJson = record.FullJsonResponse,
            WhoisLastRefreshedDate = DateTime.Now
        };
        data.Id = _dataProvider.UpdateIpGeolocationData(data);
        return WithLocationText(data);
    }

    public List<IpGeolocationDataDbModel> GetIpGeolocationDataByIds(List<int> ids)
    {
        if (ids == null || ids.Count == 0)
            return new List<IpGeolocationDataDbModel>();

        return _dataProvider.GetIpGeolocationDataByIds(string.Join(",", ids)).CreateListFromDataReader<IpGeolocationDataDbModel>()
            .Select(WithLocationText).ToList();
    }

    public IpGeolocationDataDbModel GetIpGeolocationDataFromDb(string externalIp)
    {
        IpGeolocationDataDbModel data = _dataProvider.GetIpGeolocationDataByExternalIp(externalIp?.Trim(), null)
            .FillObjectFromDataReader<IpGeolocationDataDbModel>();
        return data == null ? null : WithLocationText(data);
    }

    /// <summary>The address for a letter, with an inline map image of its location when the location is known.</summary>
    public IPGeolocationData GetIPGelocationDataForMailTemplate(string ip)
    {
        var result = new IPGeolocationData { Ip = ip };
        IpGeolocationDataDbModel data = GetIpGeolocation(ip);
        if (data?.LocationLatitude == null || data.LocationLongitude == null)
            return result;

        byte[] image = _azureMapsApiClient.Value.GetMapImage(data.LocationLatitude.Value, data.LocationLongitude.Value);
        if (image == null || image.Length == 0)
            return result;

        string contentId = "map-" + Guid.NewGuid().ToString("N");
        var attachment = new Attachment(new MemoryStream(image), "map.png", MediaTypeNames.Image.Png) { ContentId = contentId };
        attachment.ContentDisposition.Inline = true;
        result.MapImageAttachment = attachment;
        result.MapImage = $"<img src=\"cid:{contentId}\" alt=\"{data.LocationFullText}\" />";
        return result;
    }

    public AzureMapsSasToken GetAzureMapsSasToken() => _azureMapsSasTokenProvider.Value.GetSasToken();

    private UserSettings GetIpGeolocationPolicy() => _userController.Value.GetUserSettingsBehalfOfUserWithCache(1, UserSettings.IP_GEOLOCATION_POLICY);

    /// <summary>A location exists when the country is known (the API answers "ZZ" for none); its text is city, region, country.</summary>
    private static IpGeolocationDataDbModel WithLocationText(IpGeolocationDataDbModel data)
    {
        data.LocationExists = !string.IsNullOrWhiteSpace(data.LocationCountry) && !string.Equals(data.LocationCountry, "ZZ", StringComparison.OrdinalIgnoreCase);
        data.LocationFullText = data.LocationExists
            ? string.Join(", ", new[] { data.LocationCity, data.LocationRegion, data.LocationCountry }.Where(p => !string.IsNullOrWhiteSpace(p)))
            : string.Empty;
        return data;
    }

    #endregion

    #region Location IP reports and unallocated IP comments

    public byte[] GenerateLocationsIPAddressesReportExcel(int itemId) => _ipAddressesReportLogic.Value.GenerateLocationsIPAddressesReportExcel(itemId);

    public byte[] GenerateIPAddressesReportExcel(int serverId) => _ipAddressesReportLogic.Value.GenerateIPAddressesReportExcel(serverId);

    public byte[] GenerateSystemIPAddressesReportExcel(int serverId) => _ipAddressesReportLogic.Value.GenerateSystemIPAddressesReportExcel(serverId);

    /// <summary>The organization's devices' external addresses with their comments (and the commented addresses no device reports).</summary>
    public List<LocationsIPAddressesDeviceInfo> GetUnallocatedIPAddressesCommentsWithDevicesInfo(int itemId, bool includeNotAssociatedDeviceIps)
        => _ipAddressesReportLogic.Value.GetDevicesReportItemInfo(itemId, includeNotAssociatedDeviceIps);

    public List<UnallocatedIPAddressComment> GetUnallocatedIPAddressesComments(int itemId) => _dataProvider.GetUnallocatedIPAddressesComments(itemId);

    public UnallocatedIPAddressComment GetUnallocatedIPAddressesComment(int itemId, int id, string externalIP)
        => _dataProvider.GetUnallocatedIPAddressesCommentById(itemId, id, externalIP);

    public void AddUnallocatedIPAddressComment(UnallocatedIPAddressComment data)
    {
        _securityContext.CheckAccess(data.ItemID);
        _dataProvider.AddUnallocatedIPAddressComment(data);
    }

    /// <summary>The comment must be one of the organization's.</summary>
    public void UpdateUnallocatedIPAddressComment(int itemId, int id, string comments, DateTime? lastSeen)
    {
        if (GetUnallocatedIPAddressesComments(itemId).Any(c => c.ID == id))
            _dataProvider.UpdateUnallocatedIPAddressComment(id, comments, lastSeen);
    }

    public void UpdateUnallocatedIPAddressCommentLastSeen(int itemId, int id, DateTime? lastSeen)
    {
        if (GetUnallocatedIPAddressesComments(itemId).Any(c => c.ID == id))
            _dataProvider.UpdateUnallocatedIPAddressCommentLastSeen(id, lastSeen);
    }

    #endregion
}
