/*
 * Returns one page of a notification group's devices, sorted by name, together with the number of
 * matches before paging. One query is built up step by step: the group's devices, an optional
 * organisation-item scope, an optional search filter, then the sort direction. It is counted,
 * paged and projected into DeviceInfo. The database context belongs to this call alone and is
 * disposed in the finally block.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Base.Common;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
    public async Task<PagedData<DeviceInfo>> GetDeviceList(int notificationGroupId, string filterValue, string orderBy,
        int pageSize, int pageIndex)
    {
        Data.Entity.EnterpriseServerContext dbContext = null;

        try
        {
            dbContext = _dbContextFactory.Create();

            var queryDevices = dbContext.NotificationGroups.Where(s => s.Id == notificationGroupId)
                .SelectMany(s => s.Device);

            // A null scope means no restriction; otherwise devices with a null ItemID are dropped
            // along with those outside the scope.
            IQueryable<int> accessibleOrgItemIds = GetFleetWideOrgItemIdsScope(dbContext, null);
            if (accessibleOrgItemIds is not null)
            {
                queryDevices = queryDevices.Where(d =>
                    d.ItemID != null && accessibleOrgItemIds.Contains(d.ItemID.Value));
            }
            
            if (!string.IsNullOrEmpty(filterValue))
            {
                queryDevices = ApplyDeviceSearchFilter(queryDevices, filterValue);
            }

            /* get the sort order */
            var orderByButes = (orderBy ?? string.Empty).Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
            // Only the second token is read and the sort is always on Name, so "Name DESC" sorts
            // descending while "Name", "" or null sort ascending.
            var isAcending = orderByButes.Length < 2 || orderByButes[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase);
            queryDevices = isAcending ? queryDevices.OrderBy(a => a.Name) : queryDevices.OrderByDescending(a => a.Name);           

            // Counted after filtering but before Skip/Take, so Total covers every match, not just
            // this page.
            var totalCount = await queryDevices.CountAsync();

            // pageIndex is zero-based, so pageSize 20 and pageIndex 2 skip 40 rows; PackageId
            // becomes 0 when no ServiceItem matches.
            var devices = await queryDevices
                .Skip(pageSize * pageIndex)
                .Take(pageSize)
                .Select(d => new DeviceInfo
                {
                    Name = d.Name,
                    ID = d.ID,
                    ItemID = d.ItemID ?? 0,
                    Guid = d.Guid,
                    PackageId = dbContext.ServiceItems.Where(si => si.ItemID == d.ItemID)
                        .Select(si => si.PackageID)
                        .FirstOrDefault() ?? 0
                })
                .ToArrayAsync();

            return new PagedData<DeviceInfo>
            {
                Total = totalCount,
                Data = devices
            };

        }
        finally
        {
            // Create may throw before assignment, leaving the context null.
            if (dbContext is not null)
            {
                await dbContext.DisposeAsync();
            }
        }
    }
}
