/*
 * Replaces the set of notification groups linked to a device, and supplies a name filter for
 * device queries. SetDeviceNotificationGroups dedupes the requested ids and, for
 * non-administrators, merges in the device's linked global groups. It then passes the ids through
 * an access check that yields group entities, loads the device with its groups, drops unrequested
 * links and adds missing ones, and saves once. Each call creates its own database context and
 * disposes it in finally.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent{
    public partial class WindowsAgentController : IWindowsAgentController
    {
                public async Task SetDeviceNotificationGroups(int deviceId, int[] notificationGroupIds)
                {
                    // Null becomes an empty list, so every link is dropped apart from any
                    // preserved below; duplicates go, e.g. [3,3,5] becomes [3,5].
                    notificationGroupIds = (notificationGroupIds ?? Array.Empty<int>()).Distinct().ToArray();

                    var dbContext = _dbContextFactory.Create();
                    try
                    {
                        if (!_securityContext.IsAdministrator)
                        {
                            // A non-admin user may link global groups that already contain
                            // other clients/users. To avoid removing these global groups
                            // when we replace the device's notification group list, always
                            // preserve them here.
                            var linkedGlobalGroupIds = await GetLinkedGlobalGroupIds(dbContext, deviceId);
                            // Union also dedupes, so an id both requested and already linked
                            // appears once.
                            notificationGroupIds = notificationGroupIds.Union(linkedGlobalGroupIds).ToArray();
                        }

                        var groups = await CheckDeviceNotificationGroupsAccess(dbContext, deviceId, notificationGroupIds);

                        // FirstAsync throws if no device has this id, so nothing is saved in that
                        // case.
                        var device = await dbContext.Device
                            .Include(s => s.NotificationGroup)
                            .FirstAsync(s => s.ID == deviceId);

                        // ToList snapshots the links first, because removing from the collection
                        // being enumerated would fail.
                        foreach (var notificationGroup in device.NotificationGroup.ToList().Where(ng => !notificationGroupIds.Contains(ng.Id)))
                        {
                            device.NotificationGroup.Remove(notificationGroup);
                        }

                        // Only groups not yet linked are added, so existing links are not added
                        // twice.
                        foreach (var group in groups.Where(g => device.NotificationGroup.All(ng => ng.Id != g.Id)))
                        {
                            device.NotificationGroup.Add(group);
                        }

                        await dbContext.SaveChangesAsync();
                    }
                    finally
                    {
                        if(dbContext != null) await dbContext.DisposeAsync();
                    }
                }

                private IQueryable<DeviceEntity> ApplyDeviceSearchFilter(IQueryable<DeviceEntity> query, string searchInput)
                {
                    // The input is wrapped in %, so it matches anywhere in the upper-cased name,
                    // e.g. "AB" matches "LAB-01".
                    Expression<Func<DeviceEntity, bool>> searchFilter = s => EF.Functions.Like(s.Name.ToUpper(), $"%{searchInput}%");
                    return query.Where(searchFilter);
                }
            }
}
