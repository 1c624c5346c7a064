/*
 * Builds the filtered device queries behind the Windows agent controller. It works out which org
 * item IDs a caller may see and narrows an IQueryable of DeviceFullEntity by advanced criteria or
 * by a single property filter. Every method only composes the query and never runs it, so all the
 * conditions reach the database together when the caller enumerates. ApplyAdvancedCriteria adds
 * each condition only when its criterion is set, then hands the DEX mask and connection type to
 * helpers. ApplyPropertyFilter picks one test by filter kind and delegates template matching to a
 * join on settings by name.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Visible org item IDs. With a user ID given, that user's scope; for non-administrators,
        /// the current user's scope; for administrators, null (no restriction).
        /// </summary>
        private IQueryable<int> GetFleetWideOrgItemIdsScope(EnterpriseServerContext dbContext, int? userId)
        {
            // With a nullable int, null compares false here, so only a positive ID takes this
            // branch, and an explicit user wins even for administrators.
            if (userId > 0)
                return GetAccessibleOrgItemIds(dbContext, userId.Value);
            if (!_securityContext.IsAdministrator)
                return GetAccessibleOrgItemIds(dbContext, _securityContext.User.UserId);
            // Null, unlike an empty query, means no restriction at all.
            return null;
        }

        /// <summary>
        /// Item IDs of service items in packages owned by the user or users beneath them.
        /// </summary>
        private static IQueryable<int> GetAccessibleOrgItemIds(EnterpriseServerContext dbContext, int userId)
        {
            // Left as a query so that Contains below becomes a SQL subquery instead of a loaded
            // list.
            var allowedUserIds = dbContext.UsersTree(userId, true).Select(u => u.UserID);
            // The null check precedes the join, so PackageID.Value is only read for items that
            // belong to a package.
            return from si in (IQueryable<ServiceItemsEntity>)dbContext.ServiceItems
                   where si.PackageID != null
                   join p in (IQueryable<PackagesEntity>)dbContext.Packages on si.PackageID.Value equals p.PackageID
                   where allowedUserIds.Contains(p.UserID)
                   select si.ItemID;
        }

        private static IQueryable<DeviceFullEntity> ApplyAdvancedCriteria(IQueryable<DeviceFullEntity> result, DeviceAdvancedCriteria c)
        {
            // A null criteria object returns the input query unchanged.
            if (c == null) return result;
            // Wrapped in % for a substring match: for example, "Pro" becomes "%Pro%" and matches
            // "Windows 11 Pro".
            if (!string.IsNullOrEmpty(c.OsCaptionLike))
                result = result.Where(x => x.OsCaption != null && EF.Functions.Like(x.OsCaption, "%" + c.OsCaptionLike + "%"));
            if (!string.IsNullOrEmpty(c.OsBuildLike))
                result = result.Where(x => x.OsBuildNumber != null && EF.Functions.Like(x.OsBuildNumber, "%" + c.OsBuildLike + "%"));
            if (!string.IsNullOrEmpty(c.AgentVersionLike))
                result = result.Where(x => x.AgentVersion != null && EF.Functions.Like(x.AgentVersion, "%" + c.AgentVersionLike + "%"));
            if (c.DeviceType.HasValue)
                result = result.Where(x => x.DeviceType == c.DeviceType.Value);
            if (c.AzureAdJoined.HasValue)
                result = result.Where(x => x.AzureAdJoined == c.AzureAdJoined.Value);
            if (c.Online.HasValue)
            {
                // The threshold is read once before the query is built, so both branches compare
                // against one fixed value.
                var onlineDate = GetDeviceOnlineDate();
                result = c.Online.Value
                    ? result.Where(x => x.LastHeartbeat >= onlineDate)
                    : result.Where(x => x.LastHeartbeat < onlineDate);
            }
            // Before is exclusive and After is inclusive, so setting both keeps heartbeats in the
            // range [After, Before).
            if (c.LastHeartbeatBefore.HasValue)
                result = result.Where(x => x.LastHeartbeat < c.LastHeartbeatBefore.Value);
            if (c.LastHeartbeatAfter.HasValue)
                result = result.Where(x => x.LastHeartbeat >= c.LastHeartbeatAfter.Value);
            if (c.IsMdmEnrolled.HasValue)
            {
                // Enrolled means Compliant or NotCompliant; not enrolled means NotAvailable only,
                // so any other status matches neither branch.
                result = c.IsMdmEnrolled.Value
                    ? result.Where(x => x.IntuneCompliantStatus == (int)IntuneCompliantStatus.Compliant || x.IntuneCompliantStatus == (int)IntuneCompliantStatus.NotCompliant)
                    : result.Where(x => x.IntuneCompliantStatus == (int)IntuneCompliantStatus.NotAvailable);
            }
            // The property pattern skips null and empty arrays; Any over the array gives an OR of
            // conditions, one per term.
            if (c.OsCaptionContainsAny is { Length: > 0 } osFilters)
                result = result.Where(d => osFilters.Any(t => d.OsCaption != null && d.OsCaption.Contains(t)));
            if (c.OsCaptionLikeAny is { Length: > 0 } captionPatterns)
                result = result.Where(d => captionPatterns.Any(t => EF.Functions.Like(d.OsCaption, t)));
            if (c.OsCaptionAndBuildLikeAny is { Length: > 0 } patterns)
                result = result.Where(d => patterns.Any(t => EF.Functions.Like(d.OsCaption + "|" + d.OsBuildNumber, t)));

            // Both helpers are always called and return the query unchanged when their value is
            // absent.
            result = ApplyDexReasonsMaskFilter(result, c.DexReasonsMask);
            result = ApplyConnectionTypeFilter(result, c.ConnectionType);
            return result;
        }

        private static IQueryable<DeviceFullEntity> ApplyDexReasonsMaskFilter(IQueryable<DeviceFullEntity> result, int? mask)
        {
            // A mask of 0 means no filter. Otherwise any shared bit is enough: mask 6 matches
            // DexReasons 4 but not 1, and null DexReasons never matches.
            if (mask.HasValue && mask.Value != 0)
                result = result.Where(d => d.DexReasons != null && (d.DexReasons.Value & mask.Value) != 0);
            return result;
        }

        private static IQueryable<DeviceFullEntity> ApplyConnectionTypeFilter(IQueryable<DeviceFullEntity> result,
            NetworkAdapterConnectionTypeEnum? connectionType)
        {
            if (!connectionType.HasValue)
                return result;

            // The enum is compared by its integer value against the stored int column.
            return result.Where(d => d.ConnectionType == ((int)connectionType.Value));
        }

        private IQueryable<DeviceFullEntity> ApplyPropertyFilter(IQueryable<DeviceFullEntity> result, EnterpriseServerContext dbContext, DevicePropertyFilterModel filter)
        {
            // Null and All return early; kinds without a case below also fall through unchanged.
            if (filter == null || filter.Value == DevicePropertyFilter.All)
                return result;

            switch (filter.Value)
            {
                case DevicePropertyFilter.ExternalIPv4:
                    // filter.Name carries the value to match exactly, not a property name.
                    result = result.Where(x => x.ExternalIp == filter.Name);
                    break;

                case DevicePropertyFilter.ExternalIPv6:
                    result = result.Where(x => x.ExternalIpV6 == filter.Name);
                    break;

                case DevicePropertyFilter.AgentVersion:
                    result = result.Where(x => x.AgentVersion == filter.Name);
                    break;

                case DevicePropertyFilter.OperatingSystem:
                    result = result.Where(x => x.OsCaption == filter.Name);
                    break;

                case DevicePropertyFilter.TemplateType:
                    result = ApplyTemplateTypeFilter(result, dbContext, filter.Name);
                    break;

                case DevicePropertyFilter.AzureAdMigrationStatus:
                    // A name that does not parse leaves the query unfiltered instead of returning
                    // no devices.
                    if (Enum.TryParse<AzureAdMigrationStatus>(filter.Name, out var status))
                        result = result.Where(x => x.AzureAdMigrationStatus == (int)status);
                    break;
            }
            return result;
        }

        private IQueryable<DeviceFullEntity> ApplyTemplateTypeFilter(IQueryable<DeviceFullEntity> devices, EnterpriseServerContext dbContext, string filterValue)
        {
            try
            {
                // Uppercasing both sides makes the name match case-insensitive. A device is
                // returned once per matching mapping row.
                var queryDS = from d in devices
                              join dsm in dbContext.DeviceSettingsMapping
                              on d.ID equals dsm.ID
                              join ds in dbContext.WinAgentSettings
                              on dsm.SettingId equals ds.Id
                              where (ds.Name.ToUpper().Equals(filterValue.ToUpper()))
                              select d;

                return queryDS;
            }
            catch (Exception e)
            {
                // The query is only composed here, so this catch covers composition failures; a
                // failure during execution surfaces where the caller enumerates.
                _taskManager.WriteError(e, "ApplyTemplateTypeFilter error");
                return devices;
            }
        }
    }
}
