using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.EnterpriseServer.Code.Mapper;

namespace TalleRex.EnterpriseServer.Code.Users;

// Security-compliance data: the report's columns, each organization's current value per column
// and the history of value changes (EmsComplianceReportLogic fills them).
public partial class UserController
{
    public async Task<SecurityComplianceDataColumn[]> GetAllSecurityComplianceDataColumns()
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        List<SecurityComplianceDataColumnEntity> columns = await db.SecurityComplianceDataColumn.AsNoTracking().OrderBy(c => c.Id).ToListAsync();
        return columns.Select(EsMapper.ToSecurityComplianceDataColumn).ToArray();
    }

    public async Task<PagedData<SecurityComplianceDataColumn>> GetSecurityComplianceDataColumns(DataQueryOptions queryOptions)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        IQueryable<SecurityComplianceDataColumnEntity> page = db.SecurityComplianceDataColumn.AsNoTracking()
            .ApplyDataQueryOptions(queryOptions, out IQueryable<SecurityComplianceDataColumnEntity> all);

        return new PagedData<SecurityComplianceDataColumn>
        {
            Total = await all.CountAsync(),
            Data = (await page.ToListAsync()).Select(EsMapper.ToSecurityComplianceDataColumn).ToArray(),
            Page = queryOptions.PageIndex,
            PageSize = queryOptions.PageSize
        };
    }

    public async Task<SecurityComplianceDataColumn> GetSecurityComplianceDataColumn(int id)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        SecurityComplianceDataColumnEntity column = await db.SecurityComplianceDataColumn.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id);
        return column == null ? null : EsMapper.ToSecurityComplianceDataColumn(column);
    }

    public async Task<int> AddSecurityComplianceDataColumn(SecurityComplianceDataColumn column)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        SecurityComplianceDataColumnEntity entity = EsMapper.ToSecurityComplianceDataColumnEntity(column);
        entity.Id = 0;
        entity.CreatedDate = DateTime.UtcNow;
        entity.UpdatedDate = null;
        db.SecurityComplianceDataColumn.Add(entity);
        await db.SaveChangesAsync();
        return entity.Id;
    }

    public async Task UpdateSecurityComplianceDataColumn(SecurityComplianceDataColumn column)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        SecurityComplianceDataColumnEntity entity = await db.SecurityComplianceDataColumn.FirstOrDefaultAsync(c => c.Id == column.Id)
            ?? throw new KeyNotFoundException($"Security compliance data column {column.Id} not found");

        // The name is the key the report matches its headers by; descriptions and the active
        // flag are what an editor changes.
        entity.ShortDescription = column.ShortDescription;
        entity.LongDescription = column.LongDescription;
        entity.IsActive = column.IsActive;
        entity.UpdatedDate = DateTime.UtcNow;
        await db.SaveChangesAsync();
    }

    public async Task<SecurityComplianceDataColumnValue> GetSecurityComplianceDataColumnValue(int itemId, int columnId)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        SecurityComplianceDataColumnValueEntity value = await db.SecurityComplianceDataColumnValue.AsNoTracking()
            .FirstOrDefaultAsync(v => v.ItemId == itemId && v.ColumnId == columnId);
        return value == null ? null : EsMapper.ToSecurityComplianceDataColumnValue(value);
    }

    public async Task<int> AddSecurityComplianceDataColumnValue(SecurityComplianceDataColumnValue columnValue)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        var entity = new SecurityComplianceDataColumnValueEntity
        {
            ItemId = columnValue.ItemId,
            ColumnId = columnValue.ColumnId,
            Value = columnValue.Value ?? string.Empty,
            CreatedDate = DateTime.UtcNow
        };
        db.SecurityComplianceDataColumnValue.Add(entity);
        await db.SaveChangesAsync();
        return entity.Id;
    }

    public async Task UpdateSecurityComplianceDataColumnValue(SecurityComplianceDataColumnValue columnValue)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        SecurityComplianceDataColumnValueEntity entity = await db.SecurityComplianceDataColumnValue
            .FirstOrDefaultAsync(v => v.ItemId == columnValue.ItemId && v.ColumnId == columnValue.ColumnId)
            ?? throw new KeyNotFoundException($"No value of column {columnValue.ColumnId} for item {columnValue.ItemId}");

        entity.Value = columnValue.Value ?? string.Empty;
        entity.UpdatedDate = DateTime.UtcNow;
        await db.SaveChangesAsync();
    }

    public async Task<int> AddSecurityComplianceDataColumnValueHistory(SecurityComplianceDataColumnValueHistory history)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        var entity = new SecurityComplianceDataColumnValueHistoryEntity
        {
            ItemId = history.ItemId,
            ColumnId = history.ColumnId,
            OldValue = history.OldValue ?? string.Empty,
            NewValue = history.NewValue ?? string.Empty,
            CreatedDate = DateTime.UtcNow
        };
        db.SecurityComplianceDataColumnValueHistory.Add(entity);
        await db.SaveChangesAsync();
        return entity.Id;
    }

    public async Task<SecurityComplianceDataColumnValueSnapshot[]> GetSecurityComplianceDataColumnValuesSnapshot(int itemId)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        return (await LoadSnapshotsAsync(db, new[] { itemId })).TryGetValue(itemId, out var columns)
            ? columns
            : Array.Empty<SecurityComplianceDataColumnValueSnapshot>();
    }

    public async Task<PagedData<SecurityComplianceHistoryEntry>> GetSecurityComplianceHistory(int itemId, int? columnId, DateTime? from, DateTime? to, int startRow, int maximumRows)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        var query = from h in db.SecurityComplianceDataColumnValueHistory.AsNoTracking()
                    join c in db.SecurityComplianceDataColumn.AsNoTracking() on h.ColumnId equals c.Id
                    where h.ItemId == itemId
                          && (columnId == null || h.ColumnId == columnId)
                          && (@from == null || h.CreatedDate >= @from)
                          && (to == null || h.CreatedDate <= to)
                    orderby h.CreatedDate descending
                    select new SecurityComplianceHistoryEntry
                    {
                        ColumnId = h.ColumnId,
                        ColumnName = c.Name,
                        OldValue = h.OldValue,
                        NewValue = h.NewValue,
                        CreatedDate = h.CreatedDate
                    };

        int pageSize = maximumRows > 0 ? maximumRows : int.MaxValue;
        return new PagedData<SecurityComplianceHistoryEntry>
        {
            Total = await query.CountAsync(),
            Data = await query.Skip(Math.Max(startRow, 0)).Take(pageSize).ToArrayAsync(),
            Page = maximumRows > 0 ? startRow / maximumRows : 0,
            PageSize = pageSize
        };
    }

    public async Task<SecurityComplianceFacet[]> GetSecurityComplianceFacets(int[] orgItemIds, int[] columnIds)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        int[] items = await AccessibleComplianceItemsAsync(db, orgItemIds);

        var query = db.SecurityComplianceDataColumnValue.AsNoTracking().Where(v => items.Contains(v.ItemId));
        if (columnIds is { Length: > 0 })
        {
            query = query.Where(v => columnIds.Contains(v.ColumnId));
        }

        var counts = await query
            .GroupBy(v => new { v.ColumnId, v.Value })
            .Select(g => new { g.Key.ColumnId, g.Key.Value, Count = g.Count() })
            .ToListAsync();

        Dictionary<int, string> names = await db.SecurityComplianceDataColumn.AsNoTracking().ToDictionaryAsync(c => c.Id, c => c.Name);

        return counts
            .GroupBy(c => c.ColumnId)
            .OrderBy(g => g.Key)
            .Select(g => new SecurityComplianceFacet
            {
                ColumnId = g.Key,
                ColumnName = names.TryGetValue(g.Key, out string name) ? name : null,
                Buckets = g.OrderByDescending(b => b.Count).Select(b => new SecurityComplianceFacetBucket { Value = b.Value, Count = b.Count }).ToArray()
            })
            .ToArray();
    }

    public async Task<SecurityComplianceOrgSnapshot[]> GetSecurityComplianceSnapshotsByOrgs(int[] orgItemIds)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        int[] items = await AccessibleComplianceItemsAsync(db, orgItemIds);
        return await BuildOrgSnapshotsAsync(db, items);
    }

    public async Task<SecurityComplianceOrgSnapshot[]> GetOrgsBySecurityCompliance(int columnId, string valueEquals, string valueLike, int[] orgItemIds)
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        int[] items = await AccessibleComplianceItemsAsync(db, orgItemIds);

        var query = db.SecurityComplianceDataColumnValue.AsNoTracking().Where(v => v.ColumnId == columnId && items.Contains(v.ItemId));
        if (valueEquals != null)
        {
            query = query.Where(v => v.Value == valueEquals);
        }

        if (!string.IsNullOrEmpty(valueLike))
        {
            query = query.Where(v => v.Value.Contains(valueLike));
        }

        int[] matching = await query.Select(v => v.ItemId).Distinct().ToArrayAsync();
        return await BuildOrgSnapshotsAsync(db, matching);
    }

    /// <summary>
    /// The organizations asked for (all that hold values when none are named) that the caller
    /// may see.
    /// </summary>
    private async Task<int[]> AccessibleComplianceItemsAsync(EnterpriseServerContext db, int[] orgItemIds)
    {
        int[] candidates = orgItemIds is { Length: > 0 }
            ? orgItemIds.Distinct().ToArray()
            : await db.SecurityComplianceDataColumnValue.AsNoTracking().Select(v => v.ItemId).Distinct().ToArrayAsync();

        Func<int, bool> mayAccess = _securityContext.CreateOrgAccessFilter();
        return candidates.Where(mayAccess).ToArray();
    }

    private async Task<SecurityComplianceOrgSnapshot[]> BuildOrgSnapshotsAsync(EnterpriseServerContext db, int[] itemIds)
    {
        Dictionary<int, SecurityComplianceDataColumnValueSnapshot[]> snapshots = await LoadSnapshotsAsync(db, itemIds);
        Dictionary<int, string> orgNames = await db.ServiceItems.AsNoTracking()
            .Where(s => itemIds.Contains(s.ItemID))
            .ToDictionaryAsync(s => s.ItemID, s => s.ItemName);

        return itemIds
            .Select(id => new SecurityComplianceOrgSnapshot
            {
                OrgItemId = id,
                OrganizationName = orgNames.TryGetValue(id, out string name) ? name : null,
                Columns = snapshots.TryGetValue(id, out var columns) ? columns : Array.Empty<SecurityComplianceDataColumnValueSnapshot>()
            })
            .OrderBy(s => s.OrganizationName)
            .ToArray();
    }

    /// <summary>
    /// The current value of every active column per organization.
    /// </summary>
    private static async Task<Dictionary<int, SecurityComplianceDataColumnValueSnapshot[]>> LoadSnapshotsAsync(EnterpriseServerContext db, int[] itemIds)
    {
        var rows = await (from v in db.SecurityComplianceDataColumnValue.AsNoTracking()
                          join c in db.SecurityComplianceDataColumn.AsNoTracking() on v.ColumnId equals c.Id
                          where itemIds.Contains(v.ItemId) && c.IsActive
                          orderby c.Id
                          select new
                          {
                              v.ItemId,
                              Snapshot = new SecurityComplianceDataColumnValueSnapshot
                              {
                                  ColumnId = c.Id,
                                  ColumnName = c.Name,
                                  Value = v.Value,
                                  ShortDescription = c.ShortDescription,
                                  LongDescription = c.LongDescription,
                                  LastUpdatedDate = v.UpdatedDate ?? v.CreatedDate
                              }
                          }).ToListAsync();

        return rows.GroupBy(r => r.ItemId).ToDictionary(g => g.Key, g => g.Select(r => r.Snapshot).ToArray());
    }
}
