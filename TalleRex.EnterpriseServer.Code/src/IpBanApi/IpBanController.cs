/*
 * Pushes IP addresses into an IpBan whitelist, building a note for each address from database
 * records or from report rows. The address-list entry points gather package addresses first, then
 * device and unallocated-comment addresses, and add customer and organization names. Every path
 * ends in UpdateIpAddresses. That method reads the current user's sync policy, filters entries by
 * whether they have a location, and sends one UnbanIpAddress call per distinct IP. Failures for a
 * single address group, and any failure in the delete-and-update path, go to the task manager's
 * error log instead of being thrown.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.IpBan;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.IpBanApi.Policies;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.IpBanApi
{
    public partial class IpBanService : IIpBanService
    {        
        private const char OrganizationsSeparator = '/';

        private readonly IIpBanClient _ipBanClient;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly IUserController _userController;
        private readonly IDbContextFactory _dbContextFactory;

        public IpBanService(IIpBanClient ipBanClient, IUserController userController, SecurityContext securityContext, ITaskManager taskManager, IDbContextFactory dbContextFactory)
        {
            _ipBanClient = ipBanClient;
            _userController = userController;
            _securityContext = securityContext;
            _taskManager = taskManager;
            _dbContextFactory = dbContextFactory;
        }

        public async Task SyncIpAddresses(int[] addressesIds)
        {
            using (var dbContext = _dbContextFactory.Create())
            {
            }        
        }

        /// <summary>
        /// Returns early when the whitelist already holds this exact string, compared ordinally and
        /// case-sensitively. Otherwise the address goes through the normal database lookup and
        /// policy path.
        /// </summary>
        public async Task SyncAgentIpAddress(string ipAddress)
        {
            var currentWhitelist = await _ipBanClient.GetIpWhitelist();
            if (currentWhitelist.Any(x => string.Equals(x.IpAddress, ipAddress)))
                return;
            await SyncIpAddresses(new List<string> { ipAddress });
        }

        public async Task SyncIpAddresses(List<string> ipAddresses)
        {
            // Addresses with no matching package, device or unallocated-comment row produce no
            // entry, so an unknown address is silently not sent.
            var ipBanAddressesInfo = GetIpBanAddressesInfo(ipAddresses);
            if (ipBanAddressesInfo is null || ipBanAddressesInfo.Count == 0)
                return;
            await UpdateIpAddresses(ipBanAddressesInfo);
        }

        /// <summary>
        /// Splits the requested addresses by whether the database still knows them. Unknown ones
        /// are deleted from the whitelist and known ones are re-sent. Any exception is logged and
        /// swallowed, so a failed delete also skips the updates after it.
        /// </summary>
        public async Task SyncWithDeleteIpAddresses(List<string> ipAddresses)
        {
            try
            {
                var ipBanAddressesInfo = GetIpBanAddressesInfo(ipAddresses);
                // An address is deleted only if no entry from GetIpBanAddressesInfo has an exactly
                // equal IpAddress.
                var addressesToDelete = ipAddresses.Where(x => !ipBanAddressesInfo.Any(y => string.Equals(y.IpAddress, x))).ToList();
                var addressesToUpdate = ipBanAddressesInfo.Where(x => ipAddresses.Contains(x.IpAddress)).ToList();
                if (addressesToDelete.Any())
                {
                    foreach ( var addressToDelete in addressesToDelete ) 
                        await _ipBanClient.DeleteIpWhitelist(addressToDelete);
                }

                if (addressesToUpdate.Any())
                    await UpdateIpAddresses(addressesToUpdate);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
            }
        }

        /// <summary>
        /// Package addresses are added first. A device or unallocated entry is kept only when no
        /// package entry already has the same IP, so package data wins for duplicates.
        /// </summary>
        private List<IpBanAddressInfo> GetIpBanAddressesInfo(List<string> ipAddresses)
        {
            using (var dbContext = _dbContextFactory.Create())
            {
                var addressesInfo = new List<IpBanAddressInfo>();
                addressesInfo.AddRange(GetPackageIpAddresses(dbContext, ipAddresses));
                var devicesAddresses = GetDevicesIpAddresses(dbContext, ipAddresses);
                foreach (var device in devicesAddresses)
                    if (!addressesInfo.Any(x => string.Equals(x.IpAddress, device.IpAddress)))
                        addressesInfo.Add(device);
                // Names are filled after merging so device and unallocated entries get them as
                // well. GetOrganizationShortInfo is loaded once per call, not once per address.
                FillOrganizationInfo(dbContext, addressesInfo);
                return addressesInfo;
            }
        }

        private void FillOrganizationInfo(EnterpriseServerContext dbContext, List<IpBanAddressInfo> ipBanAddressesInfo)
        {
            var organizationShortInfo = GetOrganizationShortInfo(dbContext);
            foreach (var ipAddressInfo in ipBanAddressesInfo)
            {
                // Entries with OrganizationId 0 (a null org in the database) or an unknown org
                // keep null names, which appear as empty segments in the note.
                var organization = organizationShortInfo.FirstOrDefault(x => x.OrganizationId == ipAddressInfo.OrganizationId);
                if (organization is not null)
                {
                    ipAddressInfo.OrganizationName = organization.OrganizationName;
                    ipAddressInfo.CustomerName = organization.CustomerName;
                }
            }
        }

        /// <summary>
        /// Report rows are trusted as they are, with no database lookup. Their names come straight
        /// from the report instead of FillOrganizationInfo.
        /// </summary>
        public async Task SyncIpAddresses(List<LocationsIPAddressesReportItem> reportData)
        {
            var ipAddressesInfo = reportData.Select(x => new IpBanAddressInfo
            {
                Comments = x.Comments,
                CustomerName = x.CustomerName,
                IpAddress = x.ExternalIP,
                LocationName = x.LocationName,
                OrganizationName = x.OrganizationName
            }).ToList();
            // Runs before the update so entries stored with a trailing '-' are first rewritten
            // with the dash trimmed.
            await CleanIpAddressesDash();
            await UpdateIpAddresses(ipAddressesInfo);
        }

        private async Task CleanIpAddressesDash()
        {
            // Selects whitelist entries whose note ends in '-', the same trailing character
            // BuildIpAddressNote strips.
            var currentIpWhitelist = (await _ipBanClient.GetIpWhitelist()).Where(x => x.Note.EndsWith("-")).ToList();
            if (!currentIpWhitelist.Any())
                return;
            var policyParameters = new IpAddressesSyncPolicyParameters(_securityContext.User.UserId, _userController);
            foreach (var item in currentIpWhitelist)
                await _ipBanClient.UnbanIpAddress(item.IpAddress, item.Note.TrimEnd('-'), policyParameters.IpAddressExpirationEnabled ? policyParameters.DaysToExpire : 0);
            // Called only after at least one re-unban, since an empty selection returns above.
            _ipBanClient.CleanUpCache();
        }

        private async Task UpdateIpAddresses(List<IpBanAddressInfo> ipBanAddressesInfo)
        {
            // Policy is re-read from user settings on every call, so a settings change applies to
            // the next sync without a restart.
            var policyParameters = new IpAddressesSyncPolicyParameters(_securityContext.User.UserId, _userController);
            if (!CheckPolicy(policyParameters, ref ipBanAddressesInfo))
                return;

            // Grouping merges several sources for one IP into a single call. For example, two
            // entries for the same IP yield one note joined with '/'.
            var ipAddressesGroups = ipBanAddressesInfo.GroupBy(x => x.IpAddress);
            foreach (var ipAddressGroup in ipAddressesGroups)
            {
                try
                {
                    // Entries with a null or empty IP are skipped rather than sent.
                    if (string.IsNullOrEmpty(ipAddressGroup.Key))
                        continue;
                    var note = BuildIpAddressGroupNote(ipAddressGroup, policyParameters).Truncate(1800);
                    // The expiry argument is DaysToExpire only when expiration is enabled, and 0
                    // otherwise.
                    await _ipBanClient.UnbanIpAddress(ipAddressGroup.Key, note, policyParameters.IpAddressExpirationEnabled ? policyParameters.DaysToExpire : 0);
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                }
            }
        }

        private string BuildIpAddressGroupNote(IGrouping<string, IpBanAddressInfo> ipAddressGroup, IpAddressesSyncPolicyParameters policyParameters)
        {
            // policyParameters is passed in but not read here. Each note segment depends only on
            // its own entry.
            var notes = ipAddressGroup.Select(item => BuildIpAddressNote(item));
            return string.Join('/', notes);
        }

        private string BuildIpAddressNote(IpBanAddressInfo item)
        {
            // With LocationName null, CustomerName "C" and OrganizationName "O", the note becomes
            // "C-O-unllocated". The same placeholder marks every device and unallocated entry,
            // since those never carry a LocationName.
            var location = string.IsNullOrEmpty(item.LocationName) ? "unllocated" : item.LocationName;
            var noteString = $"{item.CustomerName}-{item.OrganizationName}-{location}";
            if (!string.IsNullOrEmpty(item.Comments))
                noteString += '-' + item.Comments.RemoveSpecialCharacters();
            // TrimEnd drops trailing dashes left by empty parts. For example, "C-O-L-" becomes
            // "C-O-L".
            return noteString.TrimEnd('-');
        }

        /// <summary>
        /// By ref because it may replace the list with a filtered copy. SyncAny guarantees at least
        /// one of SyncAllocated or SyncUnallocated is true, so at most one filter runs and the list
        /// is never emptied by both.
        /// </summary>
        private bool CheckPolicy(IpAddressesSyncPolicyParameters policyParameters, ref List<IpBanAddressInfo> reportData)
        {
            if (policyParameters is null)
                return false;
            if (!policyParameters.IpBanEnabled)
                return false;
            if (!policyParameters.SyncAny)
                return false;
            // With SyncAllocated off, only entries without a location (unallocated) remain.
            if (!policyParameters.SyncAllocated)
                reportData = reportData.Where(x => string.IsNullOrEmpty(x.LocationName)).ToList();
            if (!policyParameters.SyncUnallocated)
                reportData = reportData.Where(x => !string.IsNullOrEmpty(x.LocationName)).ToList();
            return true;
        }

        private List<IpBanAddressInfo> GetPackageIpAddresses(EnterpriseServerContext dbContext, List<string> ipAddresses)
        {
            return dbContext.PackageIPAddresses
                .Include(x => x.Address)
                .Include(x => x.Location)
                .Where(x => ipAddresses.Contains(x.Address.ExternalIP)).Select(x => new IpBanAddressInfo
                {
                    Comments = x.Address.Comments,
                    IpAddress = x.Address.ExternalIP,
                    OrganizationId = x.OrgID ?? 0,
                    LocationName = x.Location.LocationName,
                }).ToList();
        }

        private List<IpBanAddressInfo> GetDevicesIpAddresses(EnterpriseServerContext dbContext, List<string> ipAddresses)
        {
            var devicesAddresses = dbContext.DeviceInfo
                .Include(x => x.IdNavigation)
                .Where(x => ipAddresses.Contains(x.ExternalIp) && !x.IdNavigation.Deleted)
                .Select(x => new IpBanAddressInfo
                {
                    OrganizationId = x.IdNavigation.ItemID ?? 0,
                    IpAddress = x.ExternalIp,
                    Comments = x.IdNavigation.FriendlyName
                }).ToList();
            // Collapses duplicate device rows per IP to the first one's OrganizationId. The new
            // objects carry no Comments, so the friendly names selected above are dropped here.
            devicesAddresses = devicesAddresses.GroupBy(x => x.IpAddress).Select(x =>
            {
                var xFirstOrDefault = x.FirstOrDefault();
                return new IpBanAddressInfo
                {
                    OrganizationId = xFirstOrDefault?.OrganizationId ?? 0, //null cannot be returned therefore it is replaced with 0
                    IpAddress = x.Key
                };
            }).ToList();

            // Unallocated comment rows are loaded and then limited to the requested addresses.
            foreach (var unallocated in dbContext.UnallocatedIPAddressComment.ToList()
                .Where(u => ipAddresses.Any(a => a?.Trim() == u.ExternalIP?.Trim())))
            {
                // Matching trims both sides, so an address stored with surrounding spaces still
                // matches. A new entry keeps the untrimmed ExternalIP from the comment row.
                var address = devicesAddresses.FirstOrDefault(x => x.IpAddress?.Trim() == unallocated.ExternalIP?.Trim());
                //creates an unallocated address entry in the list if it doesn't exist
                if (address is null)
                {                    
                    var newAddress = new IpBanAddressInfo
                    {
                        OrganizationId = unallocated.ItemID,
                        Comments = string.IsNullOrWhiteSpace(unallocated.Comments) ? string.Empty : unallocated.Comments,
                        IpAddress = unallocated.ExternalIP
                    };
                    devicesAddresses.Add(newAddress);
                }
                else  //if there is entry with such external IP address in the list the comments get overwritten
                {
                    // Whitespace-only comments become empty, so BuildIpAddressNote adds no comment
                    // segment.
                    address.Comments = string.IsNullOrWhiteSpace(unallocated.Comments)? string.Empty: unallocated.Comments;                                        
                }
            }
            return devicesAddresses;
        }
    }
}
