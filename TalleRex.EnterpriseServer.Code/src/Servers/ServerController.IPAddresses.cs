using System.Data;
using System.Net;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.Servers;

/// <summary>
/// IP address pools of the servers, their allocation to spaces (PackageIPAddresses) and to the spaces' items.
/// </summary>
public partial class ServerController
{
    public List<IPAddressInfo> GetIPAddresses(IPAddressPool pool, int serverId)
        => _dataProvider.GetIPAddresses(ActorId, (int)pool, serverId).CreateListFromDataReader<IPAddressInfo>();

    public IPAddressesPaged GetIPAddressesPaged(IPAddressPool pool, int serverId,
        string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        var result = new IPAddressesPaged();
        result.Items = ReadPage<IPAddressInfo>(_dataProvider.GetIPAddressesPaged(ActorId, (int)pool, serverId, filterColumn, filterValue,
            sortColumn, startRow, maximumRows), out int count);
        result.Count = count;
        return result;
    }

    public IPAddressInfo GetIPAddress(int addressId) => _dataProvider.GetIPAddress(addressId).FillObjectFromDataReader<IPAddressInfo>();

    public string GetExternalIPAddress(int addressId) => GetIPAddress(addressId)?.ExternalIP;

    /// <summary>Adds one address to the pool; publicIP is the address's second (NAT/public) address.</summary>
    public IntResult AddIPAddress(IPAddressPool pool, int serverId,
        string externalIP, string publicIP, string subnetMask, string defaultGateway, string comments)
    {
        var result = new IntResult();
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
        {
            result.AddError(BusinessErrorCodes.GetName(accountCheck));
            return result;
        }

        try
        {
            result.Value = _dataProvider.AddIPAddress((int)pool, serverId, externalIP, publicIP, subnetMask, defaultGateway, comments);
            result.IsSuccess = true;
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_ADD_IP", ex);
        }

        return result;
    }

    /// <summary>Adds every IPv4 address from externalIP to endIP; publicIP, when given, counts up alongside.</summary>
    public ResultObject AddIPAddressesRange(IPAddressPool pool, int serverId,
        string externalIP, string endIP, string publicIP, string subnetMask, string defaultGateway, string comments)
    {
        var result = new ResultObject { IsSuccess = true };
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
        {
            result.AddError(BusinessErrorCodes.GetName(accountCheck));
            return result;
        }

        try
        {
            AddRange(pool, serverId, externalIP, endIP, publicIP, subnetMask, defaultGateway, comments);
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_ADD_RANGE", ex);
        }

        return result;
    }

    /// <summary>Adds the range, then allocates the new addresses to the space (and organization); the new address ids.</summary>
    public int[] AddCustomerIPAddressesRange(int packageId, int orgId, IPAddressPool pool, int serverId,
        string externalIP, string endIP, string publicIP, string subnetMask, string defaultGateway, string comments)
    {
        if (_securityContext.CheckPackage(packageId, DemandPackage.IsActive) < 0)
            return Array.Empty<int>();

        int[] ids = AddRange(pool, serverId, externalIP, endIP, publicIP, subnetMask, defaultGateway, comments);
        if (ids.Length > 0)
            _dataProvider.AllocatePackageIPAddresses(packageId, orgId, PrepareIPsXML(ids), null);

        return ids;
    }

    public ResultObject UpdateIPAddress(int addressId, IPAddressPool pool, int serverId,
        string externalIP, string publicIP, string subnetMask, string defaultGateway, string comments)
    {
        var result = new ResultObject { IsSuccess = true };
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
        {
            result.AddError(BusinessErrorCodes.GetName(accountCheck));
            return result;
        }

        try
        {
            _dataProvider.UpdateIPAddress(addressId, (int)pool, serverId, externalIP, publicIP, subnetMask, defaultGateway, comments);
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_UPDATE_IP", ex);
        }

        return result;
    }

    public ResultObject UpdateIPAddresses(int[] addresses, IPAddressPool pool, int serverId,
        string subnetMask, string defaultGateway, string comments)
    {
        var result = new ResultObject { IsSuccess = true };
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
        {
            result.AddError(BusinessErrorCodes.GetName(accountCheck));
            return result;
        }

        try
        {
            _dataProvider.UpdateIPAddresses(PrepareIPsXML(addresses), (int)pool, serverId, subnetMask, defaultGateway, comments);
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_UPDATE_IP", ex);
        }

        return result;
    }

    /// <summary>Deletes each address; the errors of those still in use are collected.</summary>
    public ResultObject DeleteIPAddresses(int[] addresses)
    {
        var result = new ResultObject { IsSuccess = true };
        foreach (int addressId in addresses ?? Array.Empty<int>())
        {
            ResultObject deleted = DeleteIPAddress(addressId);
            if (!deleted.IsSuccess)
            {
                result.IsSuccess = false;
                result.ErrorCodes.AddRange(deleted.ErrorCodes);
            }
        }

        return result;
    }

    /// <summary>The data provider refuses (a negative result) an address still allocated to a space or an item.</summary>
    public ResultObject DeleteIPAddress(int addressId)
    {
        var result = new ResultObject { IsSuccess = true };
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsAdmin);
        if (accountCheck < 0)
        {
            result.AddError(BusinessErrorCodes.GetName(accountCheck));
            return result;
        }

        try
        {
            if (_dataProvider.DeleteIPAddress(addressId) < 0)
                result.AddError("ERROR_IP_USED_BY_PACKAGE_ITEM");
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_DELETE_IP", ex);
        }

        return result;
    }

    public PackageIPAddressesPaged GetPackageIPAddresses(int packageId, int orgId, IPAddressPool pool,
        string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId = 0)
    {
        var result = new PackageIPAddressesPaged();
        result.Items = ReadPage<PackageIPAddress>(_dataProvider.GetPackageIPAddresses(packageId, orgId, (int)pool, locationId, filterColumn,
            filterValue, sortColumn, startRow, maximumRows, recursive), out int count);
        result.Count = count;
        return result;
    }

    public int GetPackageIPAddressesCount(int packageId, int orgId, IPAddressPool pool, int locationId = 0)
        => _dataProvider.GetPackageIPAddressesCount(packageId, orgId, (int)pool, locationId);

    /// <summary>The pool's addresses of the server behind the space's service of the group that no space holds yet.</summary>
    public List<IPAddressInfo> GetUnallottedIPAddresses(int packageId, string groupName, IPAddressPool pool, int orgId = 0)
    {
        int serviceId = _dataProvider.GetPackageServiceId(ActorId, packageId, groupName);
        return _dataProvider.GetUnallottedIPAddresses(packageId, serviceId, (int)pool, orgId).CreateListFromDataReader<IPAddressInfo>();
    }

    public List<PackageIPAddress> GetPackageUnassignedIPAddresses(int packageId, int orgId, IPAddressPool pool)
        => _dataProvider.GetPackageUnassignedIPAddresses(ActorId, packageId, orgId, (int)pool).CreateListFromDataReader<PackageIPAddress>();

    public List<PackageIPAddress> GetPackageUnassignedIPAddresses(int packageId, IPAddressPool pool)
        => GetPackageUnassignedIPAddresses(packageId, 0, pool);

    public void AllocatePackageIPAddresses(int packageId, int[] addressId)
    {
        _dataProvider.AllocatePackageIPAddresses(packageId, 0, PrepareIPsXML(addressId), null);
    }

    /// <summary>
    /// Allocates the given addresses, or with allocateRandom that many of the unallotted ones, to the space (and
    /// organization, location).
    /// </summary>
    public ResultObject AllocatePackageIPAddresses(int packageId, int orgId, string groupName, IPAddressPool pool, bool allocateRandom,
        int addressesNumber, int[] addressId, int? locationId)
    {
        var result = new ResultObject { IsSuccess = true };
        if (!_securityContext.CheckPackage(result, packageId, DemandPackage.IsActive))
            return result;

        if (allocateRandom)
        {
            List<IPAddressInfo> free = GetUnallottedIPAddresses(packageId, groupName, pool, orgId);
            if (free.Count < addressesNumber)
            {
                result.AddError("IP_ADDRESSES_NOT_ENOUGH");
                return result;
            }

            addressId = free.OrderBy(_ => Random.Shared.Next()).Take(addressesNumber).Select(a => a.AddressId).ToArray();
        }

        try
        {
            _dataProvider.AllocatePackageIPAddresses(packageId, orgId, PrepareIPsXML(addressId), locationId);
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_ALLOCATE", ex);
        }

        return result;
    }

    /// <summary>Takes the space's addresses (package address ids) back into the pool.</summary>
    public ResultObject DeallocatePackageIPAddresses(int packageId, int[] addressId)
    {
        var result = new ResultObject { IsSuccess = true };
        if (!_securityContext.CheckPackage(result, packageId, DemandPackage.IsActive))
            return result;

        try
        {
            foreach (int id in addressId ?? Array.Empty<int>())
                _dataProvider.DeallocatePackageIPAddress(id);
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_DEALLOCATE", ex);
        }

        return result;
    }

    public List<PackageIPAddress> GetItemIPAddresses(int itemId, IPAddressPool pool)
        => _dataProvider.GetItemIPAddresses(ActorId, itemId, (int)pool).CreateListFromDataReader<PackageIPAddress>();

    public PackageIPAddress GetPackageIPAddress(int packageAddressId)
        => _dataProvider.GetPackageIPAddress(ActorId, packageAddressId).FillObjectFromDataReader<PackageIPAddress>();

    public int AddItemIPAddress(int itemId, int packageAddressId) => _dataProvider.AddItemIPAddress(ActorId, itemId, packageAddressId);

    public int SetItemPrimaryIPAddress(int itemId, int packageAddressId) => _dataProvider.SetItemPrimaryIPAddress(ActorId, itemId, packageAddressId);

    public int DeleteItemIPAddress(int itemId, int packageAddressId) => _dataProvider.DeleteItemIPAddress(ActorId, itemId, packageAddressId);

    public int DeleteItemIPAddresses(int itemId) => _dataProvider.DeleteItemIPAddresses(ActorId, itemId);

    #region Location IP addresses

    public PackageIPAddressesPaged GetAllLocationsIPAddresses(int packageId, int orgId, IPAddressPool pool,
        string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId = 0)
    {
        var result = new PackageIPAddressesPaged();
        result.Items = ReadPage<PackageIPAddress>(_dataProvider.GetLocationsIPAddresses(packageId, orgId, (int)pool, filterColumn, filterValue,
            sortColumn, startRow, maximumRows, recursive, locationId), out int count);
        result.Count = count;
        return result;
    }

    public PackageIPAddress GetLocationIPAddressByExternalIP(int packageId, int orgId, string externalIP)
        => _dataProvider.GetLocationIPAddressByExternalIP(packageId, orgId, externalIP);

    /// <summary>The location addresses in the shape of the general address grid.</summary>
    public IPAddressesPaged GetAllLocationsIPAddressesFormattedToGeneral(int packageId, int orgId, IPAddressPool pool, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId = 0)
    {
        PackageIPAddressesPaged page = GetAllLocationsIPAddresses(packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow,
            maximumRows, recursive, locationId);
        return new IPAddressesPaged
        {
            Count = page.Count,
            Items = page.Items.Select(a => new IPAddressInfo
            {
                AddressId = a.AddressID,
                Pool = pool,
                ExternalIP = a.ExternalIP,
                InternalIP = a.InternalIP,
                SubnetMask = a.SubnetMask,
                DefaultGateway = a.DefaultGateway,
                Comments = a.Comments,
                PackageId = a.PackageId,
                Username = a.UserName,
                ItemId = a.ItemId,
                ItemName = a.ItemName,
                LocationName = a.LocationName
            }).ToArray()
        };
    }

    /// <summary>Takes the space's location addresses back; with remove the addresses themselves go as well.</summary>
    public ResultObject DeallocateLocationPackageIPAddresses(int packageId, int[] packageIPAddresses, bool remove = false)
    {
        var result = new ResultObject { IsSuccess = true };
        if (!_securityContext.CheckPackage(result, packageId, DemandPackage.IsActive))
            return result;

        try
        {
            foreach (int id in packageIPAddresses ?? Array.Empty<int>())
                _dataProvider.DeallocateLocationPackageIPAddresses(id, remove);
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_DEALLOCATE", ex);
        }

        return result;
    }

    /// <summary>Adds the range to the location pool (no server) and allocates it to the space's organization and location.</summary>
    public int[] AddLocationIPAddresses(int packageId, int orgId, int locationId, string startIP, string endIP, string natIP,
        string subnetMask, string defaultGateway, string comments)
    {
        if (_securityContext.CheckPackage(packageId, DemandPackage.IsActive) < 0)
            return Array.Empty<int>();

        int[] ids = AddRange(IPAddressPool.LocationIPAddresses, 0, startIP, endIP, natIP, subnetMask, defaultGateway, comments);
        if (ids.Length > 0)
            _dataProvider.AllocatePackageIPAddresses(packageId, orgId, PrepareIPsXML(ids), locationId);

        return ids;
    }

    /// <summary>Changes a location address of the space's organization.</summary>
    public ResultObject UpdateLocationIPAddress(int packageId, int orgId, int addressId, string externalIP, string natIP, string subnetMask,
        string defaultGateway, string comments)
    {
        var result = new ResultObject { IsSuccess = true };
        if (!_securityContext.CheckPackage(result, packageId, DemandPackage.IsActive))
            return result;

        if (!GetLocationAddresses(packageId, orgId).Any(a => a.AddressID == addressId))
        {
            result.AddError("IP_ADDRESS_NOT_FOUND");
            return result;
        }

        try
        {
            _dataProvider.UpdateIPAddress(addressId, (int)IPAddressPool.LocationIPAddresses, 0, externalIP, natIP, subnetMask, defaultGateway, comments);
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_UPDATE_IP", ex);
        }

        return result;
    }

    /// <summary>Takes the organization's location addresses (address ids) back and removes them.</summary>
    public ResultObject DeleteLocationIPAddresses(int packageId, int orgId, int[] addressIds)
    {
        var result = new ResultObject { IsSuccess = true };
        if (!_securityContext.CheckPackage(result, packageId, DemandPackage.IsActive))
            return result;

        var wanted = new HashSet<int>(addressIds ?? Array.Empty<int>());
        try
        {
            foreach (PackageIPAddress address in GetLocationAddresses(packageId, orgId).Where(a => wanted.Contains(a.AddressID)))
                _dataProvider.DeallocateLocationPackageIPAddresses(address.PackageAddressID, true);
        }
        catch (Exception ex)
        {
            result.AddError("IP_ADDRESS_DELETE_IP", ex);
        }

        return result;
    }

    /// <summary>Hands the addresses to the IP ban service.</summary>
    public void SyncIpAddresses(int[] addressIds)
    {
        _ipBanService.Value.SyncIpAddresses(addressIds).GetAwaiter().GetResult();
    }

    private PackageIPAddress[] GetLocationAddresses(int packageId, int orgId)
        => GetAllLocationsIPAddresses(packageId, orgId, IPAddressPool.LocationIPAddresses, null, null, null, 0, int.MaxValue, false).Items;

    #endregion

    /// <summary>The paged procedures' two result sets: the total count, then the page's rows.</summary>
    private static T[] ReadPage<T>(IDataReader reader, out int count) where T : new()
    {
        using (reader)
        {
            count = reader.Read() ? Convert.ToInt32(reader[0]) : 0;
            reader.NextResult();
            return reader.CreateListFromDataReader<T>().ToArray();
        }
    }

    private int[] AddRange(IPAddressPool pool, int serverId, string externalIP, string endIP, string publicIP,
        string subnetMask, string defaultGateway, string comments)
    {
        uint start = ToUInt32(externalIP);
        uint end = string.IsNullOrEmpty(endIP) ? start : ToUInt32(endIP);
        uint? publicStart = string.IsNullOrEmpty(publicIP) ? null : ToUInt32(publicIP);

        var ids = new List<int>();
        for (uint address = start; address >= start && address <= end; address++)
        {
            string internalIP = publicStart == null ? null : ToIPString(publicStart.Value + (address - start));
            ids.Add(_dataProvider.AddIPAddress((int)pool, serverId, ToIPString(address), internalIP, subnetMask, defaultGateway, comments));
            if (address == uint.MaxValue)
                break;
        }

        return ids.ToArray();
    }

    internal static uint ToUInt32(string ip)
    {
        byte[] bytes = IPAddress.Parse(ip.Trim()).GetAddressBytes();
        return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
    }

    internal static string ToIPString(uint address)
        => new IPAddress(new[] { (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address }).ToString();
}
