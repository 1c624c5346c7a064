/*
 * Builds the baseline list of role requirements for a user from the effective role set, so that a
 * group, list, license, flag or value granted by several roles becomes one entry naming every role
 * behind it. BuildRequirements passes each effective role's collections, true flags and positive
 * values through its local Set helper. Set normalises keys with MakeKey and gathers role ids and
 * names into one shared dictionary. Merge conflicts keep the matching site-list and value entries
 * out of that baseline and are added afterwards as separate conflict entries. GetFlag and GetValue
 * turn the names in ComparedFlags and ComparedValues into role properties.
 */
namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;

using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

internal static class UserRoleRequirements
{
    /// <summary>
    /// Flag and Value targets are property names and stay as they are; every other kind is trimmed
    /// and lower-cased, so " Sales " and "sales" both give "SecurityGroup|sales". A null target
    /// would throw on Trim, which is why Set checks for blanks first.
    /// </summary>
    internal static string MakeKey(UserRoleSettingKind kind, string target) => kind switch
    {
        UserRoleSettingKind.Flag or UserRoleSettingKind.Value => $"{kind}|{target}",
        _ => $"{kind}|{target.Trim().ToLowerInvariant()}"
    };

    /// <summary>许可证提供 ID 的基础 ServiceOffer：取冒号前的部分（如 Business:xxx 取 Business）。</summary>
    internal static string OfferBase(string offerId) => (offerId ?? string.Empty).Split(':')[0].Trim();

    /// <summary>受控标志与取值摘录。</summary>
    internal static readonly string[] ComparedFlags = new[]
    {
        nameof(UserRoleDefinition.IsVip), nameof(UserRoleDefinition.PasswordNeverExpired),
        nameof(UserRoleDefinition.AutoRenewPassword), nameof(UserRoleDefinition.ExcludeFromInactivityReport),
        nameof(UserRoleDefinition.ExcludeFromMailchimpSyncing), nameof(UserRoleDefinition.NewAzureAdUser),
        nameof(UserRoleDefinition.ExcludeFromMfaCompliance), nameof(UserRoleDefinition.ExcludeFromMailboxLogonBlocking),
        nameof(UserRoleDefinition.BlockLocalSignatures)
    };

    /// <summary>
    /// Numeric fields compared between roles; their order sets only the order in which Value
    /// requirements are created.
    /// </summary>
    internal static readonly string[] ComparedValues = new[]
    {
        nameof(UserRoleDefinition.ServiceLevelId), nameof(UserRoleDefinition.MailboxType),
        nameof(UserRoleDefinition.DeclaimerId), nameof(UserRoleDefinition.EmailSignatureId),
        nameof(UserRoleDefinition.ReplySignatureId), nameof(UserRoleDefinition.DeviceProfileOverride)
    };

    /// <summary>
    /// An unknown name returns false, so it never produces a requirement.
    /// </summary>
    internal static bool GetFlag(UserRoleDefinition role, string flag) => flag switch
    {
        nameof(UserRoleDefinition.IsVip) => role.IsVip,
        nameof(UserRoleDefinition.PasswordNeverExpired) => role.PasswordNeverExpired,
        nameof(UserRoleDefinition.AutoRenewPassword) => role.AutoRenewPassword,
        nameof(UserRoleDefinition.ExcludeFromInactivityReport) => role.ExcludeFromInactivityReport,
        nameof(UserRoleDefinition.ExcludeFromMailchimpSyncing) => role.ExcludeFromMailchimpSyncing,
        nameof(UserRoleDefinition.NewAzureAdUser) => role.NewAzureAdUser,
        nameof(UserRoleDefinition.ExcludeFromMfaCompliance) => role.ExcludeFromMfaCompliance,
        nameof(UserRoleDefinition.ExcludeFromMailboxLogonBlocking) => role.ExcludeFromMailboxLogonBlocking,
        nameof(UserRoleDefinition.BlockLocalSignatures) => role.BlockLocalSignatures,
        _ => false
    };

    /// <summary>
    /// Null, zero or negative counts as unset and returns null, so ServiceLevelId 0 gives null and
    /// 3 gives 3. MailboxType is also passed through UserRoleMailboxType.Normalize.
    /// </summary>
    internal static int? GetValue(UserRoleDefinition role, string field) => field switch
    {
        nameof(UserRoleDefinition.ServiceLevelId) => (role.ServiceLevelId ?? 0) > 0 ? role.ServiceLevelId : null,
        nameof(UserRoleDefinition.MailboxType) => (role.MailboxType ?? 0) > 0 ? UserRoleMailboxType.Normalize(role.MailboxType) : null,
        nameof(UserRoleDefinition.DeclaimerId) => (role.DeclaimerId ?? 0) > 0 ? role.DeclaimerId : null,
        nameof(UserRoleDefinition.EmailSignatureId) => (role.EmailSignatureId ?? 0) > 0 ? role.EmailSignatureId : null,
        nameof(UserRoleDefinition.ReplySignatureId) => (role.ReplySignatureId ?? 0) > 0 ? role.ReplySignatureId : null,
        nameof(UserRoleDefinition.DeviceProfileOverride) => (role.DeviceProfileOverride ?? 0) > 0 ? role.DeviceProfileOverride : null,
        _ => null
    };

    /// <summary>按“有效角色集合（<see cref="UserRoleMerger.Effective"/> 的结果）”的受控入口全集
    /// 构建基线要求集；合并冲突作为单独的冲突条目追加。</summary>
    internal static List<Requirement> BuildRequirements(IEnumerable<UserRoleDefinition> userRoles, UserRoleMergeResult merge)
    {
        // The SharePoint conflict lookup further down searches this same set.
        var effective = UserRoleMerger.Effective(userRoles);
        var byKey = new Dictionary<string, Requirement>(StringComparer.OrdinalIgnoreCase);
        // Holds both site-list keys and value field names, so one set filters both loops.
        var conflictKeys = merge.Conflicts.Select(c => c.Key).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var merged = merge.Merged;

        foreach (var r in effective)
        {
            foreach (var s in r.SecurityGroups ?? Array.Empty<string>()) Set(r, UserRoleSettingKind.SecurityGroup, null, s);
            foreach (var s in r.DistributionLists ?? Array.Empty<string>()) Set(r, UserRoleSettingKind.DistributionList, null, s);
            foreach (var s in r.Microsoft365Groups ?? Array.Empty<string>()) Set(r, UserRoleSettingKind.Microsoft365Group, null, s);
            foreach (var s in r.RdsCollectionIds ?? Array.Empty<int>()) Set(r, UserRoleSettingKind.RdsCollection, null, s.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
            // The expected permission is the one the merge chose for this folder, not the role's
            // own setting.
            foreach (var s in r.SharedFolders ?? Array.Empty<string>()) Set(r, UserRoleSettingKind.SharedFolder, null, s, UserRoleMerger.FolderPermission(merge, s));
            // Entries are keyed by the base offer, so "Business:a" and "Business:b" share
            // "License|business". Expected keeps the full offer id of the first role that reaches
            // the key.
            foreach (var s in r.LicensesOffers ?? Array.Empty<string>()) Set(r, UserRoleSettingKind.License, null, OfferBase(s), s);
            foreach (var s in r.IntuneOrgApps ?? Array.Empty<int>()) Set(r, UserRoleSettingKind.IntuneApp, null, s.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
            foreach (var s in r.FullAccessUsers ?? Array.Empty<string>()) Set(r, UserRoleSettingKind.FullAccessDelegate, null, s);
            foreach (var s in r.SendAsUsers ?? Array.Empty<string>()) Set(r, UserRoleSettingKind.SendAsDelegate, null, s);
            foreach (var s in r.SendOnBehalfUsers ?? Array.Empty<string>()) Set(r, UserRoleSettingKind.SendOnBehalfDelegate, null, s);
            // 合并有冲突的站点列表权限不进基线，冲突条目在下方单独追加。
            foreach (var p in r.SiteListPermissions ?? new List<SiteListPermission>())
            {
                var key = UserRoleMerger.SiteListKey(p);
                // Entries without a site list, or whose key is in conflict, are left out of the
                // baseline.
                if (p?.SiteList != null && !conflictKeys.Contains(key))
                    Set(r, UserRoleSettingKind.SharePointPermission, null, key, p.Permission.ToString(), p);
            }
            for (var i = 0; i < ComparedFlags.Length; i++)
            {
                var flag = ComparedFlags[i];
                // Only flags set to true become requirements. Field and target are both the flag
                // name, and the expected value is "True".
                if (GetFlag(r, flag)) Set(r, UserRoleSettingKind.Flag, flag, flag, bool.TrueString);
            }
            for (var i = 0; i < ComparedValues.Length; i++)
            {
                var field = ComparedValues[i];
                var value = GetValue(r, field);
                if (value == null) continue;
                // 期望值取合并产物的取值；合并产物无值或该字段有冲突时不进基线。
                var mergedValue = GetValue(merged, field);
                // A role counts only if its own value is positive, but the expected value comes
                // from the merged role. Every role behind the entry therefore shares one expected
                // value.
                if (mergedValue == null || conflictKeys.Contains(field)) continue;
                Set(r, UserRoleSettingKind.Value, field, field, mergedValue.Value.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        // Conflict entries are added to this list directly and never pass through byKey, so they
        // cannot merge with baseline entries.
        var result = byKey.Values.ToList();
        foreach (var conflict in merge.Conflicts)
        {
            // Folder conflicts add the lower-cased folder to the key, so two folders under one
            // conflict key stay apart: Key "K" with folder "Docs" gives "Conflict|K|docs".
            var foldersConflict = conflict.Field == "SharedFoldersPermission";
            var folder = (conflict.DisplayName ?? string.Empty).Trim();
            // For SharePoint conflicts, SiteList is the first matching permission found across the
            // effective roles; for other kinds it is null.
            var entry = new Requirement
            {
                Key = foldersConflict ? $"Conflict|{conflict.Key}|{folder.ToLowerInvariant()}" : $"Conflict|{conflict.Key}",
                Kind = conflict.Kind,
                Field = conflict.Field,
                Target = foldersConflict ? folder : conflict.Key,
                IsConflict = true,
                ConflictValues = conflict.Values,
                SiteList = conflict.Kind == UserRoleSettingKind.SharePointPermission
                    ? effective.SelectMany(r => r.SiteListPermissions ?? new List<SiteListPermission>())
                        .FirstOrDefault(p => string.Equals(UserRoleMerger.SiteListKey(p), conflict.Key, StringComparison.OrdinalIgnoreCase))
                    : null,
                Folders = foldersConflict ? new List<string> { folder } : new List<string>()
            };
            // Roles are deduplicated by id, so a role behind several conflicting values is named
            // only once.
            foreach (var cv in conflict.Values)
                if (!entry.RoleIds.Contains(cv.RoleId)) { entry.RoleIds.Add(cv.RoleId); entry.RoleNames.Add(cv.RoleName); }
            result.Add(entry);
        }
        return result;

        void Set(UserRoleDefinition role, UserRoleSettingKind kind, string? field, string target, string? expected = null, SiteListPermission? siteList = null)
        {
            // Blank targets are dropped before MakeKey can trim them.
            if (string.IsNullOrWhiteSpace(target)) return;
            var key = MakeKey(kind, target);
            if (!byKey.TryGetValue(key, out var entry))
            {
                // The first role to reach a key fixes Expected and SiteList; later roles only add
                // their id and name.
                entry = new Requirement { Key = key, Kind = kind, Field = field, Target = target.Trim(), Expected = expected, SiteList = siteList };
                byKey[key] = entry;
            }
            // The role is added unless both its id and its name (ignoring case) are already
            // present. A role sharing a name but not an id is still appended.
            if (!entry.RoleIds.Contains(role.Id) || !entry.RoleNames.Contains(role.Name, StringComparer.OrdinalIgnoreCase))
            {
                entry.RoleNames.Add(role.Name);
                entry.RoleIds.Add(role.Id);
            }
        }
    }
}
