/*
 * Reads the directory, database and service data that user role compliance checks need, and stores
 * each result on the ComplianceContext. GetNames fills context.Names once per run. The other
 * lookups hand their loaders to UserRolesShared.Remember under string keys, some per organization
 * and some per group, folder, list or target. Name lookups load an organization's whole set of
 * groups into a case-insensitive dictionary and then answer by trimmed name. The folder and
 * library access methods combine grants made directly to the user with grants made through groups,
 * and they resolve membership through the same keyed lookups. Each controller is reached through
 * .Value only inside a factory passed to Remember.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.SharePointOnline;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.SharePointOnline;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;

/// <summary>
/// Each controller arrives wrapped in Defer, and its Value is read only inside the loaders below.
/// </summary>
internal sealed class UserRoleDirectoryReads(
    IDbContextFactory dbContextFactory,
    Defer<IOrganizationController> organizationController,
    Defer<IExchangeServerController> exchangeServerController,
    Defer<IExchangeOnlineController> exchangeOnlineController,
    Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
    Defer<ICynedexCloudFoldersController> cloudFoldersController,
    Defer<ISharePointOnlineController> sharePointOnlineController)
{
    private readonly IDbContextFactory _dbContextFactory = dbContextFactory;
    private readonly Defer<IOrganizationController> _organizationController = organizationController;
    private readonly Defer<IExchangeServerController> _exchangeServerController = exchangeServerController;
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController = exchangeOnlineController;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController = microsoftOnlineServicesController;
    private readonly Defer<ICynedexCloudFoldersController> _cloudFoldersController = cloudFoldersController;
    private readonly Defer<ISharePointOnlineController> _sharePointOnlineController = sharePointOnlineController;

    /// <summary>
    /// loads the name-lookup dictionaries once per compliance run
    /// </summary>
    internal Names GetNames(ComplianceContext context)
    {
        // After the first call, every later call in the same run returns the same Names instance,
        // so the dictionaries show the database as it was at that first call.
        if (context.Names != null)
        {
            return context.Names;
        }

        using (EnterpriseServerContext db = _dbContextFactory.Create())
        {
            // Only the RDS collections, Intune apps, signatures and disclaimers are filtered to
            // this organization. Offers, service levels and license upgrades are read for all
            // organizations.
            int organizationId = context.ItemId;
            // ToList comes before GroupBy so that OfferBase runs in memory. When several offer ids
            // reduce to the same base, the display name of the first row read is kept; there is no
            // OrderBy, so that is database order. An RDS collection with neither DisplayName nor
            // Name is labelled by its id, for example 42 becomes "42". In LicenseUpgrades the
            // targets are also reduced to their base, so two upgrade rows that reach the same base
            // end up as one set entry.
            context.Names = new()
            {
                Offers = db.O365Offers.AsNoTracking()
                    .Select(o => new { o.OfferId, o.DisplayName })
                    .ToList()
                    .GroupBy(o => UserRoleRequirements.OfferBase(o.OfferId), StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First().DisplayName, StringComparer.OrdinalIgnoreCase),
                ServiceLevels = db.SupportServiceLevels.AsNoTracking().ToDictionary(s => s.LevelID, s => s.LevelName),
                RdsCollections = db.RDSCollections.AsNoTracking().Where(r => r.ItemID == organizationId).ToDictionary(r => r.ID, r => r.DisplayName ?? r.Name ?? r.ID.ToString(CultureInfo.InvariantCulture)),
                IntuneApps = db.IntuneAppsOrgs.AsNoTracking().Where(a => a.OrgItemId == organizationId).Select(a => new { a.Id, a.IntuneApp.Name }).ToDictionary(a => a.Id, a => a.Name),
                Signatures = db.EmailSignatures.AsNoTracking().Where(s => s.ItemID == organizationId).ToDictionary(s => s.ID, s => s.Name),
                Disclaimers = db.ExchangeDisclaimers.AsNoTracking().Where(d => d.ItemID == organizationId).ToDictionary(d => d.ExchangeDisclaimerId, d => d.DisclaimerName),
                // maps each base offer to the base offers it can be upgraded to
                LicenseUpgrades = db.Office365ServiceLevelOfferUpgrades.AsNoTracking()
                    .Select(u => new { u.ParentOfferId, u.OfferId })
                    .ToList()
                    .GroupBy(u => UserRoleRequirements.OfferBase(u.ParentOfferId), StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.Select(u => UserRoleRequirements.OfferBase(u.OfferId)).ToHashSet(StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase)
            };
        }

        return context.Names;
    }

    private List<OrganizationUser> GetOrganizationAccounts(ComplianceContext context)
    {
        // A null from the controller becomes an empty list. The key has no user or group in it, so
        // the organization's whole account list is loaded once and shared by the member and
        // delegate lookups.
        return UserRolesShared.Remember(context, "organization-accounts", () => _organizationController.Value.GetOrganizationAccounts(context.ItemId) ?? []);
    }

    /// <summary>
    /// finds a security group by account name (matched case-insensitively, the name trimmed)
    /// </summary>
    internal ExchangeAccount FindSecurityGroup(ComplianceContext context, string name)
    {
        // Plain security groups are concatenated before mail-enabled ones, so when two accounts
        // share a name, the plain group wins. An unknown name yields null. A null name throws at
        // Trim.
        return UserRolesShared.Remember(context, "security-groups", () => _exchangeServerController.Value.GetAccounts(context.ItemId, ExchangeAccountType.SecurityGroup, false).Concat(_exchangeServerController.Value.GetAccounts(context.ItemId, ExchangeAccountType.MailEnabledSecurityGroup, false)).GroupBy(a => a.AccountName, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase)).GetValueOrDefault(name.Trim());
    }

    /// <summary>
    /// gets the account ids of a security group's members
    /// </summary>
    internal HashSet<int> GetSecurityGroupMembers(ComplianceContext context, ExchangeAccount group, OrganizationUser onlyUser = null)
    {
        // A lookup limited to one user gets that user's account id in its key, so its partial
        // member set is never returned for a full-membership request.
        return UserRolesShared.Remember(context, onlyUser == null ? "security-group-members|" + group.AccountName : $"security-group-members|{group.AccountName}|{onlyUser.AccountId}", () =>
        {
            // The user list passed to the settings call is just onlyUser when one is given;
            // otherwise it is every account in the organization.
            List<OrganizationUser> organizationUsers = onlyUser != null ? [onlyUser] : GetOrganizationAccounts(context);

            // A null settings result or a null member list counts as no members. Members whose
            // AccountId is zero or below are dropped.
            return (_organizationController.Value.GetSecurityGroupGeneralSettings(context.ItemId, group.AccountId, false, false, organizationUsers, [])?.MembersAccounts ?? []).Select(m => m.AccountId).Where(id => id > 0).ToHashSet();
        });
    }

    /// <summary>
    /// finds a distribution group by account name among the distribution groups and mail-enabled security
    /// groups (matched case-insensitively, the name trimmed)
    /// </summary>
    internal ExchangeAccount FindDistributionList(ComplianceContext context, string name)
    {
        // mail-enabled security groups are distribution groups too
        return UserRolesShared.Remember(context, "distribution-lists", () => _exchangeServerController.Value.GetAccounts(context.ItemId, ExchangeAccountType.MailEnabledSecurityGroup, false).Concat(_exchangeServerController.Value.GetAccounts(context.ItemId, ExchangeAccountType.DistributionList, false)).GroupBy(a => a.AccountName, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase)).GetValueOrDefault(name.Trim());
    }

    /// <summary>
    /// gets the primary addresses of a distribution group's members
    /// </summary>
    internal HashSet<string> GetDistributionListMembers(ComplianceContext context, ExchangeAccount list)
    {
        // The group is queried by its primary address, or by its account name when it has none.
        // The result is keyed by account name, and blank member addresses are dropped from the
        // set.
        return UserRolesShared.Remember(context, "distribution-list-members|" + list.AccountName, () => (_exchangeOnlineController.Value.GetDistributionGroupGeneralSettingsWithoutLog(context.ItemId, list.PrimaryEmailAddress ?? list.AccountName)?.Members ?? []).Select(m => m.PrimaryEmailAddress).Where(e => !string.IsNullOrEmpty(e)).ToHashSet(StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// finds a Microsoft 365 group by mail nickname
    /// </summary>
    internal Microsoft365Group FindMicrosoft365Group(ComplianceContext context, string mailNickname)
    {
        // Groups with no mail nickname are never indexed. For duplicate nicknames the first group
        // returned is kept.
        return UserRolesShared.Remember(context, "m365-groups", () => (_microsoftOnlineServicesController.Value.GetAllMicrosoft365Groups(context.ItemId) ?? []).Where(g => !string.IsNullOrEmpty(g.MailNickname)).GroupBy(g => g.MailNickname, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase)).GetValueOrDefault(mailNickname.Trim());
    }

    /// <summary>
    /// reads the folder's native permission entries. Null means the folder is gone
    /// </summary>
    internal EsPermissionsWithHash GetFolderPermissions(ComplianceContext context, string folder)
    {
        // The folder's existence is checked before its permissions are read. A missing folder
        // produces null, and callers must test for null before calling GetFolderAccess, which
        // dereferences permissions.
        return UserRolesShared.Remember(context, "folder-permissions|" + folder.Trim(), () => _cloudFoldersController.Value.GetFolder(context.ItemId, folder, false, false, false, false) == null ? null : _cloudFoldersController.Value.GetFolderPermissions(context.ItemId, folder, false));
    }

    /// <summary>
    /// resolves the access levels a user holds on a folder: directly, or through a security group. Group-derived
    /// entries carry the resolved group name so reports can attribute them
    /// </summary>
    internal List<(string Level, bool FromGroup, string GroupName)> GetFolderAccess(ComplianceContext context, EsPermissionsWithHash permissions, int accountId)
    {
        // A level can show up more than once: directly and through a group, or through several
        // groups. The list is not deduplicated.
        List<(string Level, bool FromGroup, string GroupName)> result = [];

        foreach (ESPermission permission in permissions.Permissions ?? [])
        {
            // Entries with a blank access string carry no level and are skipped.
            if (string.IsNullOrWhiteSpace(permission.Access))
            {
                continue;
            }

            if (!permission.IsGroup)
            {
                if (permission.UserAccointId == accountId)
                {
                    result.Add((permission.Access, false, null));
                }
            }
            else
            {
                // A null account name is looked up as an empty string, which finds no group
                // instead of throwing at Trim. A group entry that names no known security group
                // grants nothing.
                ExchangeAccount group = FindSecurityGroup(context, permission.Account ?? string.Empty);
                if (group != null && GetSecurityGroupMembers(context, group, null).Contains(accountId))
                {
                    // The report label is the group's display name, or its account name when the
                    // display name is null.
                    result.Add((permission.Access, true, group.DisplayName ?? group.AccountName));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// reads the library's permission entries; throws when the list no longer exists or returns no permissions
    /// </summary>
    private List<LibraryUserPermission> GetListPermissionEntries(ComplianceContext context, SiteListPermission siteList)
    {
        // An exception thrown inside this loader reaches the caller of GetUserListAccess.
        return UserRolesShared.Remember(context, "list-permissions|" + UserRoleMerger.SiteListKey(siteList), () =>
        {
            SiteListOfSite list = siteList.SiteList;

            // The live title is asked for only when the list has a non-empty id. If that lookup
            // returns blank, the stored list name is used instead, and the list counts as gone
            // only when both are blank.
            string title = list.Id != Guid.Empty ? _sharePointOnlineController.Value.GetSiteListName(context.ItemId, list.SiteUrl, list.Id) : null;
            title = string.IsNullOrWhiteSpace(title) ? list.Name : title;

            if (string.IsNullOrWhiteSpace(title))
            {
                throw new MissingReferenceException("The SharePoint list no longer exists.");
            }

            // an existing list always has permission entries, so none means it was not found
            List<LibraryUserPermission> entries = _sharePointOnlineController.Value.GetListUserPermissions(context.ItemId, list.SiteUrl, title) ?? [];
            // A null result is treated the same as an empty one.
            if (entries.Count == 0)
            {
                throw new MissingReferenceException("The SharePoint list was not found (it returned no permissions).");
            }

            return entries;
        });
    }

    /// <summary>
    /// gets the access a user holds on a library: levels assigned directly, and levels held through groups
    /// together with the name of the group they come from
    /// </summary>
    internal (List<RoleDefinition> Roles, List<(RoleDefinition Role, string Group)> Through) GetUserListAccess(ComplianceContext context, SiteListPermission siteList, OrganizationUser account)
    {
        List<RoleDefinition> roles = [];
        List<(RoleDefinition Role, string Group)> through = [];

        foreach (LibraryUserPermission entry in GetListPermissionEntries(context, siteList))
        {
            // limited access is a by-product of other grants, not an access level
            List<RoleDefinition> levels = (entry.PermissionLevels ?? []).Where(l => l != RoleDefinition.LimitedAccess).ToList();
            // An entry whose only level is limited access is skipped completely, so it matches
            // nobody.
            if (!levels.Any())
            {
                continue;
            }

            string group = null;

            // Only the default branch records direct grants. Each group branch sets group when the
            // user is a member, and the levels are then added to through.
            switch (entry.MemberType)
            {
                case MemberType.Group:
                    // A SharePoint group matches through its own member list, compared by account
                    // id or principal name. The group's login name becomes the label.
                    if ((entry.Members ?? []).Any(m => UserRolesShared.IsSameUser(m.User?.AccountId ?? 0, m.UserPrincipalName, account)))
                    {
                        group = entry.SharePointLoginName;
                    }
                    break;
                case MemberType.SecurityGroup:
                {
                    // When the entry's account is not found among the directory's security groups,
                    // the entry's own account is used, so a positive AccountId is required before
                    // its members are looked up.
                    ExchangeAccount sg = entry.User == null ? null : FindSecurityGroup(context, entry.User.AccountName ?? string.Empty) ?? entry.User;
                    if (sg != null && sg.AccountId > 0 && GetSecurityGroupMembers(context, sg, null).Contains(account.AccountId))
                    {
                        group = sg.DisplayName ?? sg.AccountName;
                    }

                    break;
                }
                case MemberType.UnifiedGroup:
                {
                    // When there is no Azure object id, a login name that parses as a GUID is used
                    // instead. Format "D" gives the hyphenated 8-4-4-4-12 form.
                    string objectId = entry.User?.AzureObjectId;
                    if (string.IsNullOrEmpty(objectId) && Guid.TryParse(entry.SharePointLoginName, out Guid parsed))
                    {
                        objectId = parsed.ToString("D");
                    }

                    // Members are kept per group object id, so several lists granted to the same
                    // Microsoft 365 group share one member lookup.
                    if (!string.IsNullOrEmpty(objectId) && UserRolesShared.Remember(context, "m365-group-members|" + objectId, () => _microsoftOnlineServicesController.Value.GetGroupMembers(context.ItemId, objectId) ?? []).Any(m => UserRolesShared.IsSameUser(m.AccountId, m.UserPrincipalName, account)))
                    {
                        group = entry.User?.DisplayName ?? objectId;
                    }

                    break;
                }
                default:
                    // This matches by account id or principal name, with an id of 0 standing in
                    // when the entry has no user object.
                    if (UserRolesShared.IsSameUser(entry.User?.AccountId ?? 0, entry.UserPrincipalName, account))
                    {
                        roles.AddRange(levels);
                    }

                    break;
            }

            if (group != null)
            {
                through.AddRange(levels.Select(l => (l, group)));
            }
        }

        // Only the direct levels are deduplicated. through keeps one pair per level per matching
        // entry.
        return (roles.Distinct().ToList(), through);
    }

    /// <summary>
    /// tests whether any of the delegates refers to the target user by one of its known identities: address,
    /// principal name, account name, display name and, optionally, the part before the @
    /// </summary>
    internal bool IsDelegatePresent(ComplianceContext context, IEnumerable<string> delegates, string target, bool includeAlias = false)
    {
        // The target account is the first one whose address, principal name or account name equals
        // target, ignoring case. The key uses target exactly as given, so targets that differ only
        // in case are looked up separately.
        OrganizationUser found = UserRolesShared.Remember(context, "delegate|" + target, () => GetOrganizationAccounts(context).FirstOrDefault(a => string.Equals(a.PrimaryEmailAddress, target, StringComparison.OrdinalIgnoreCase) || string.Equals(a.UserPrincipalName, target, StringComparison.OrdinalIgnoreCase) || string.Equals(a.AccountName, target, StringComparison.OrdinalIgnoreCase)));

        // Identities that are missing when no account was found are null, and the filter below
        // removes them.
        List<string> candidates = [target, found?.PrimaryEmailAddress, found?.UserPrincipalName, found?.AccountName, found?.DisplayName];
        if (includeAlias)
        {
            // With aliases, a value of the form name@domain also adds name, which widens the match
            // to delegates given as bare names.
            candidates.AddRange([GetAlias(target), GetAlias(found?.PrimaryEmailAddress), GetAlias(found?.UserPrincipalName)]);
        }

        // Membership checks ignore case. Blank delegates never match.
        HashSet<string> identifiers = candidates.Where(v => !string.IsNullOrEmpty(v)).ToHashSet(StringComparer.OrdinalIgnoreCase);

        return delegates.Any(d => !string.IsNullOrEmpty(d) && identifiers.Contains(d));
    }

    /// <summary>
    /// Returns the text before the first @, or null when the input is null or has no @. A leading @
    /// yields an empty string, which IsDelegatePresent filters out.
    /// </summary>
    internal static string GetAlias(string address)
    {
        return address != null && address.Contains('@') ? address.Split('@')[0] : null;
    }
}
