using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.CustomFields;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.AutomationIntegration;
using TalleRex.Providers.Base.HostedSolution.Import;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;
using Twilio.Rest.Api.V2010.Account;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrphanedAdUser = TalleRex.EnterpriseServer.Base.HostedSolution.OrphanedAdUser;
using OrganizationAzureSecuritySettings = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationAzureSecuritySettings;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;
using OrganizationO365TenantInfo = TalleRex.Providers.Base.HostedSolution.OrganizationO365TenantInfo;
using OrganizationDomainName = TalleRex.Providers.Base.HostedSolution.OrganizationDomainName;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using OrganizationUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUsersPaged;
using OrganizationUserWhenChanged = TalleRex.Providers.HostedSolution.OrganizationUserWhenChanged;
using OrganizationUserProjectionsPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserProjectionsPaged;
using OrganizationUserIncludesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserIncludesPaged;
using OrganizationUserSummariesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummariesPaged;
using UserAdvancedCriteria = TalleRex.Providers.Base.HostedSolution.UserAdvancedCriteria;
using UserSearchResult = TalleRex.Providers.Base.HostedSolution.UserSearchResult;
using UserFieldInfo = TalleRex.Providers.Base.HostedSolution.UserFieldInfo;
using OrganizationUserSummary = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummary;
using OrganizationUserFacets = TalleRex.Providers.Base.HostedSolution.OrganizationUserFacets;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using ExchangeAccountArchive = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive;
using ExchangeAccountsPaged = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPaged;
using ExchangeAccountsPasswordChangeRequest = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPasswordChangeRequest;
using StorageSpaceFileItem = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFileItem;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using OrganizationDeletedUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUsersPaged;
using PasswordPolicyResult = TalleRex.Providers.ResultObjects.PasswordPolicyResult;
using DirectoryEntryForImportFilter = TalleRex.Providers.HostedSolution.DirectoryEntryForImportFilter;
using SyncGroupWithO365Result = TalleRex.Providers.Base.MicrosoftOnlineServices.SyncGroupWithO365Result;
using PasswordResetState = TalleRex.EnterpriseServer.Base.Users.PasswordResetState;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;
using ServiceLevel = TalleRex.EnterpriseServer.Base.HostedSolution.ServiceLevel;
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
