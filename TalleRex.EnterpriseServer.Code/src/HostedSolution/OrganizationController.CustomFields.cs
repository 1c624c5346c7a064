using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.CustomFields;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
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
