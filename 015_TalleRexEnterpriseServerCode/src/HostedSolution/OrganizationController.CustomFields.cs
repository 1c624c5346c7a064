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
using TalleRex.EnterpriseServer.Code.Users;
using OrganizationLocation = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation;
using ServiceLevel = TalleRex.EnterpriseServer.Base.HostedSolution.ServiceLevel;
using TalleRex.EnterpriseServer.Code.Mapper;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// The custom fields of an organization, or those tied to none (null item): rows of CustomFields (Migration 3374),
/// kept through the EF context since Migration 3396 dropped their procedures; EsMapper maps them.
/// </summary>
public partial class OrganizationController
{
    #region Custom fields

    /// <summary>The fields of the organization, or those with no organization when itemId is null (as GetCustomFields did).</summary>
    public CustomField[] GetCustomFields(int? itemId)
    {
        using var db = _dbContextFactory.Value.Create();
        return db.CustomFields.AsNoTracking()
            .Where(f => itemId == null ? f.ItemId == null : f.ItemId == itemId)
            .AsEnumerable()
            .Select(EsMapper.ToCustomField)
            .ToArray();
    }

    /// <summary>Adds the fields to the organization (or to none when orgItemId is null), as AddCustomField did; returns 0.</summary>
    public int AddCustomFields(int? orgItemId, CustomField[] customFields)
    {
        using var db = _dbContextFactory.Value.Create();
        foreach (var field in customFields ?? Array.Empty<CustomField>())
        {
            var entity = EsMapper.ToCustomFieldsEntity(field);
            entity.Id = 0;
            entity.ItemId = orgItemId;
            db.CustomFields.Add(entity);
        }
        db.SaveChanges();
        return 0;
    }

    /// <summary>Renames the organization's fields (by Id), as UpdateCustomField did; returns 0.</summary>
    public int UpdateCustomFields(int? orgItemId, CustomField[] customFields)
    {
        using var db = _dbContextFactory.Value.Create();
        foreach (var field in customFields ?? Array.Empty<CustomField>())
        {
            var entity = db.CustomFields.FirstOrDefault(f => f.Id == field.Id && (orgItemId == null ? f.ItemId == null : f.ItemId == orgItemId));
            if (entity != null)
                entity.DisplayName = field.DisplayName;
        }
        db.SaveChanges();
        return 0;
    }

    /// <summary>Deletes the organization's fields with these ids, as DeleteCustomField did; returns 0.</summary>
    public int DeleteCustomFields(int? orgItemId, int[] ids)
    {
        var idList = (ids ?? Array.Empty<int>()).ToList();
        using var db = _dbContextFactory.Value.Create();
        db.CustomFields.RemoveRange(db.CustomFields.Where(f => idList.Contains(f.Id) && (orgItemId == null ? f.ItemId == null : f.ItemId == orgItemId)));
        db.SaveChanges();
        return 0;
    }

    #endregion
}
