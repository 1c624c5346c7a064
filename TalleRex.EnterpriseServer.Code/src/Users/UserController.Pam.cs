using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim;

namespace TalleRex.EnterpriseServer.Code.Users;

// Privileged access: the PAM identity of a user, the service shadow groups and the Entra roles
// and groups it may be elevated into.
public partial class UserController
{
    public List<UserPAMShadowGroup> GetUserPAMShadowGroup(int userId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.UsersPAMShadowGroup.Where(g => g.UserId == userId).ToList().Select(EsMapper.ToUserPAMShadowGroup).ToList();
    }

    public List<UserPAMShadowGroup> GetCurrentUserPAMShadowGroup()
    {
        return GetUserPAMShadowGroup(_securityContext.User.UserId);
    }

    public void UpdateUserPAMShadowGroups(int userId, List<int> pamShadowGroupsIds)
    {
        // The list given is the whole set: groups not in it are dropped, new ones added.
        HashSet<int> wanted = (pamShadowGroupsIds ?? new List<int>()).ToHashSet();

        using EnterpriseServerContext db = _dbContextFactory.Create();
        List<UsersPAMShadowGroupEntity> current = db.UsersPAMShadowGroup.Where(g => g.UserId == userId).ToList();

        db.UsersPAMShadowGroup.RemoveRange(current.Where(g => !wanted.Contains(g.ServicePAMShadowGroupId)));

        HashSet<int> kept = current.Select(g => g.ServicePAMShadowGroupId).ToHashSet();
        db.UsersPAMShadowGroup.AddRange(wanted.Where(id => !kept.Contains(id))
            .Select(id => new UsersPAMShadowGroupEntity { UserId = userId, ServicePAMShadowGroupId = id }));

        db.SaveChanges();
    }

    public bool PamEligibleIdentitiesExists(int userId)
    {
        // Anything the user may be elevated into: a shadow group, an Entra role or group.
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.UsersPAMShadowGroup.Any(g => g.UserId == userId)
            || db.UsersPIMEligibleRoles.Any(r => r.UserId == userId)
            || db.UsersPIMEligibleGroups.Any(g => g.UserId == userId);
    }

    public UserPimEligibleRole[] GetUserPimEligibleRoles(int userId, ExchangeAccount linkedAccount, bool? premiumP2LicenseExists)
    {
        List<UsersPIMEligibleRolesEntity> rows;
        using (EnterpriseServerContext db = _dbContextFactory.Create())
        {
            rows = db.UsersPIMEligibleRoles.Where(r => r.UserId == userId).ToList();
        }

        // Entra roles are eligible only through the linked organization user, in a tenant with
        // the premium (P2) licence privileged identity management needs.
        if (rows.Count == 0 || linkedAccount == null
            || !(premiumP2LicenseExists ?? _microsoftOnlineServicesController.Value.CheckAzurePremiumP2License(linkedAccount.ItemId)))
            return new UserPimEligibleRole[0];

        Dictionary<string, string> names = (_microsoftOnlineServicesController.Value.GetDirectoryRoleTemplates(linkedAccount.ItemId) ?? new DirectoryRole[0])
            .Where(t => t.RoleTemplateId != null)
            .GroupBy(t => t.RoleTemplateId, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First().DisplayName, StringComparer.OrdinalIgnoreCase);

        return rows.Select(r =>
        {
            UserPimEligibleRole role = EsMapper.ToUserPimEligibleRole(r);
            role.PimEntraRoleName = names.TryGetValue(r.PimEntraRoleId, out string name) ? name : r.PimEntraRoleId;
            return role;
        }).ToArray();
    }

    public UserPimEligibleGroup[] GetUserPimEligibleGroups(int userId, ExchangeAccount linkedAccount, bool? premiumP2LicenseExists, bool includeEligibleGroupsFromEntraId)
    {
        linkedAccount ??= GetLinkedOrgUserByPeerId(userId, false);
        if (linkedAccount == null
            || !(premiumP2LicenseExists ?? _microsoftOnlineServicesController.Value.CheckAzurePremiumP2License(linkedAccount.ItemId)))
            return new UserPimEligibleGroup[0];

        List<UsersPIMEligibleGroupsEntity> rows;
        using (EnterpriseServerContext db = _dbContextFactory.Create())
        {
            rows = db.UsersPIMEligibleGroups.Where(g => g.UserId == userId).ToList();
        }

        // Names come from the organization's PIM-eligible groups.
        Dictionary<string, string> names = (_microsoftOnlineServicesController.Value.GetPimEligibleGroupsForOrg(linkedAccount.ItemId) ?? new PimEligibleEntraGroup[0])
            .Where(g => g.GroupId != null)
            .GroupBy(g => g.GroupId, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First().GroupDisplayName, StringComparer.OrdinalIgnoreCase);

        List<UserPimEligibleGroup> groups = rows.Select(r =>
        {
            UserPimEligibleGroup group = EsMapper.ToUserPimEligibleGroup(r);
            group.PimEntraGroupName = names.TryGetValue(r.PimEntraGroupId, out string name) ? name : r.PimEntraGroupId;
            return group;
        }).ToList();

        // The groups the user is eligible for in Entra itself join the ones stored here.
        if (includeEligibleGroupsFromEntraId && !string.IsNullOrEmpty(linkedAccount.AzureObjectId))
        {
            HashSet<string> listed = groups.Select(g => g.PimEntraGroupId).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (GroupAssignment assignment in _microsoftOnlineServicesController.Value.GetUserGroupEligibilityInstances(linkedAccount.ItemId, linkedAccount.AzureObjectId) ?? new GroupAssignment[0])
            {
                if (assignment.GroupId != null && listed.Add(assignment.GroupId))
                {
                    groups.Add(new UserPimEligibleGroup { UserId = userId, PimEntraGroupId = assignment.GroupId, PimEntraGroupName = assignment.GroupDisplayName ?? assignment.GroupId });
                }
            }
        }

        return groups.ToArray();
    }

    /// <summary>
    /// Writes the PAM identity, which the UpdateUser procedure does not carry.
    /// </summary>
    private void UpdatePamIdentity(UserInfo user)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        UsersEntity entity = db.Users.Find(user.UserId);
        if (entity == null)
            return;

        entity.PAMIdentity = user.PAMIdentity;
        db.SaveChanges();
    }
}
