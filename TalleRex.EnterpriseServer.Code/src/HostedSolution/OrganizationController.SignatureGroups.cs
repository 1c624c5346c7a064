using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Mapper;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>E-mail signature groups of an organization (table EmailSignatureGroups, Migration 4607).</summary>
public partial class OrganizationController
{
    /// <summary>
    /// One page (pageIndex from 0; pageSize 0: all) of the organization's groups whose name or description (or the
    /// searchField column) contains searchInput, ordered by orderBy ("Name DESC"; by name when not given).
    /// </summary>
    public async Task<PagedData<EmailSignatureGroup>> GetSignatureGroupsPaged(int orgItemId, int pageSize, int pageIndex, string searchInput, string searchField, string orderBy)
    {
        List<EmailSignatureGroup> groups;
        using (var db = _dbContextFactory.Value.Create())
        {
            groups = (await db.EmailSignatureGroups.AsNoTracking().Where(g => g.OrgItemId == orgItemId).ToListAsync())
                .Select(EsMapper.ToEmailSignatureGroup).ToList();
        }

        IEnumerable<EmailSignatureGroup> query = groups;
        if (!string.IsNullOrEmpty(searchInput))
        {
            query = string.Equals(searchField, nameof(EmailSignatureGroup.Description), StringComparison.OrdinalIgnoreCase)
                ? query.Where(g => g.Description?.Contains(searchInput, StringComparison.OrdinalIgnoreCase) == true)
                : string.Equals(searchField, nameof(EmailSignatureGroup.Name), StringComparison.OrdinalIgnoreCase)
                    ? query.Where(g => g.Name?.Contains(searchInput, StringComparison.OrdinalIgnoreCase) == true)
                    : query.Where(g => g.Name?.Contains(searchInput, StringComparison.OrdinalIgnoreCase) == true
                        || g.Description?.Contains(searchInput, StringComparison.OrdinalIgnoreCase) == true);
        }

        string[] order = (orderBy ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var property = typeof(EmailSignatureGroup).GetProperty(order.Length > 0 ? order[0] : nameof(EmailSignatureGroup.Name),
            global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.IgnoreCase)
            ?? typeof(EmailSignatureGroup).GetProperty(nameof(EmailSignatureGroup.Name));
        bool descending = order.Length > 1 && order[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
        query = descending ? query.OrderByDescending(property.GetValue) : query.OrderBy(property.GetValue);

        var list = query.ToList();
        return new PagedData<EmailSignatureGroup>
        {
            Total = list.Count,
            Page = pageIndex,
            PageSize = pageSize,
            Data = (pageSize > 0 ? list.Skip(pageSize * Math.Max(pageIndex, 0)).Take(pageSize) : list).ToArray()
        };
    }

    public async Task<EmailSignatureGroup> GetSignatureGroup(int groupId)
    {
        using var db = _dbContextFactory.Value.Create();
        return EsMapper.ToEmailSignatureGroup(await db.EmailSignatureGroups.AsNoTracking().FirstOrDefaultAsync(g => g.Id == groupId));
    }

    public async Task<int> CreateSignatureGroup(EmailSignatureGroup group)
    {
        using var db = _dbContextFactory.Value.Create();
        var entity = EsMapper.ToEmailSignatureGroupsEntity(group);
        entity.Id = 0;
        db.EmailSignatureGroups.Add(entity);
        await db.SaveChangesAsync();
        return entity.Id;
    }

    /// <summary>Renames and re-describes the group; its organization stays.</summary>
    public async Task UpdateSignatureGroup(EmailSignatureGroup group)
    {
        using var db = _dbContextFactory.Value.Create();
        var entity = await db.EmailSignatureGroups.FirstOrDefaultAsync(g => g.Id == group.Id);
        if (entity == null)
            return;

        entity.Name = group.Name;
        entity.Description = group.Description;
        await db.SaveChangesAsync();
    }

    /// <summary>Deletes the group; its account and signature links go with it (ON DELETE CASCADE).</summary>
    public async Task DeleteSignatureGroup(int groupId)
    {
        using var db = _dbContextFactory.Value.Create();
        var entity = await db.EmailSignatureGroups.FirstOrDefaultAsync(g => g.Id == groupId);
        if (entity == null)
            return;

        db.EmailSignatureGroups.Remove(entity);
        await db.SaveChangesAsync();
    }
}
