using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Portal.Code.Models;

namespace TalleRex.Portal
{
    /// <summary>
    /// The organization locations' IP address grids: the location addresses (pool LocationIPAddresses) of a hosting
    /// space's organization, paged by the enterprise server, and the unallocated external addresses that the
    /// organization's devices report, with their comments.
    /// </summary>
    public class LocationIPAddressesHelper
    {
        private const IPAddressPool LocationPool = IPAddressPool.LocationIPAddresses;

        public PackageIPAddressesPaged GetAllLocationsIPAddressesPaged(int packageId, int itemId, string filterColumn, string filterValue,
            string sortColumn, int maximumRows, int startRowIndex, int locationId)
        {
            return ES.Services.Servers.GetAllLocationsIPAddresses(packageId, itemId, LocationPool, filterColumn, filterValue, sortColumn,
                startRowIndex, maximumRows, false, locationId);
        }

        public PackageIPAddress[] GetIPAddressesPaged(int packageId, int itemId, IPAddressPool pool, int locationId, string filterColumn,
            string filterValue, string sortColumn, int maximumRows, int startRowIndex)
        {
            var addresses = ES.Services.Servers.GetLocationPackageIPAddresses(packageId, itemId, pool, locationId, filterColumn, filterValue,
                sortColumn, startRowIndex, maximumRows, false);
            return addresses != null && addresses.Items != null ? addresses.Items : new PackageIPAddress[0];
        }

        /// <summary>
        /// All location addresses of the selected space's organization.
        /// </summary>
        public int GetPackageIPAddressesCount()
        {
            return ES.Services.Servers.GetPackageIPAddressesCount(PanelSecurity.PackageId, PanelRequest.ItemID, LocationPool);
        }

        /// <summary>
        /// One row per external address that the organization's devices report outside its locations (also those
        /// no device reports any more, which keep their comment); the comment, its id and last-seen date come from
        /// the stored comment of that address, when there is one (else no comment: empty text).
        /// </summary>
        public UnallocatedIPAddressCommentModel[] GetUnallocatedIPAddressComments(int packageId, int itemId)
        {
            var comments = ES.Services.Servers.GetUnallocatedIPAddressesComments(itemId) ?? new UnallocatedIPAddressComment[0];
            var addresses = ES.Services.Servers.GetUnallocatedIPAddressesCommentsWithDevicesInfo(itemId, true) ?? new LocationsIPAddressesDeviceInfo[0];
            return addresses.Select(address =>
            {
                var comment = comments.FirstOrDefault(c => c.ExternalIP == address.ExternalIP);
                return new UnallocatedIPAddressCommentModel
                {
                    ID = comment != null ? comment.ID : 0,
                    ExternalIP = address.ExternalIP,
                    Comments = comment != null ? comment.Comments : string.Empty,
                    LastSeen = comment != null ? comment.LastSeen : null,
                    AssociatedDevices = address.AssociatedDevices ?? new List<string>()
                };
            }).ToArray();
        }

        /// <summary>
        /// The addresses a location can be given (the allocation screens' picker, and the count of addresses not yet
        /// at a location): the external addresses the organization's devices report outside its locations, once each.
        /// </summary>
        public List<IPAddressDdlModel> GetAllIPAddressesForAllocateDdl(int packageId, int itemId)
        {
            var addresses = ES.Services.Servers.GetUnallocatedIPAddressesCommentsWithDevicesInfo(itemId, false) ?? new LocationsIPAddressesDeviceInfo[0];
            return addresses.Where(a => !string.IsNullOrEmpty(a.ExternalIP)).Select(a => a.ExternalIP.Trim()).Distinct()
                .Select(ip => new IPAddressDdlModel { ExternalIp = ip, AddressId = ip, Type = IPAddressDdlType.Device }).ToList();
        }

        /// <summary>
        /// Moves the organization's devices whose external address is one of these to the location (null: no location),
        /// as an address-based placement, not a user's choice (UpdateDeviceOrgLocationById's setLocationByUser off).
        /// </summary>
        public void UpdateDeviceOrgLocationForIPAddresses(string[] externalIPs, int? organizationLocationId)
        {
            foreach (var deviceId in DevicesHelper.GetDeviceIdsByIPAddresses(PanelRequest.ItemID, externalIPs))
                ES.Services.WindowsAgent.UpdateDeviceOrgLocationById(deviceId, organizationLocationId, false);
        }
    }
}
