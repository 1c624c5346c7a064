/*
 * Combines several user role definitions into one merged role and a list of conflicts. Merge first
 * calls Effective to drop nulls, strip Exchange Online panel settings from roles that lack
 * NewAzureAdUser, and sort the roles. It then unions the string lists, ORs the flags, and resolves
 * each numeric setting to one agreed value or a conflict. Shared folder and SharePoint site list
 * permissions are grouped per folder or per site list. Agreeing groups go into the result and
 * disagreeing ones become conflicts. FolderPermission and SiteListKey let callers look up or match
 * entries afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.SharePointOnline;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    public static class UserRoleMerger
    {
        /// <summary>
        /// Fills the Merged, Conflicts and SharedFolderPermissions members of a new result in place
        /// and returns it, so every conflict found by the helpers below ends up on the same object.
        /// </summary>
        public static UserRoleMergeResult Merge(IEnumerable<UserRoleDefinition> userRoles)
        {
            // The roles come back ordered by name and then Id, so the joined name and the
            // first-seen order of every union stay the same for the same input.
            var _effectiveRoles = Effective(userRoles);
            var _result = new UserRoleMergeResult
            {
                RoleIds = _effectiveRoles.Select(_role => _role.Id).ToArray(),
            };
            var _merged = _result.Merged;
            _merged.Name = string.Join(", ", _effectiveRoles.Select(_role => _role.Name));
            // Union keeps the first spelling it meets, so ["Sales"] followed by [" sales", "HR"]
            // gives ["Sales", "HR"].
            _merged.SecurityGroups = Union(_effectiveRoles.Select(_role => _role.SecurityGroups));
            _merged.Microsoft365Groups = Union(_effectiveRoles.Select(_role => _role.Microsoft365Groups));
            _merged.DistributionLists = Union(_effectiveRoles.Select(_role => _role.DistributionLists));
            _merged.SharedFolders = Union(_effectiveRoles.Select(_role => _role.SharedFolders));
            _merged.LicensesOffers = Union(_effectiveRoles.Select(_role => _role.LicensesOffers));
            _merged.FullAccessUsers = Union(_effectiveRoles.Select(_role => _role.FullAccessUsers));
            _merged.SendAsUsers = Union(_effectiveRoles.Select(_role => _role.SendAsUsers));
            _merged.SendOnBehalfUsers = Union(_effectiveRoles.Select(_role => _role.SendOnBehalfUsers));
            // Null id arrays count as empty, and duplicates across roles collapse to one entry.
            _merged.RdsCollectionIds = _effectiveRoles.SelectMany(_role => _role.RdsCollectionIds ?? Array.Empty<int>()).Distinct().ToArray();
            _merged.IntuneOrgApps = _effectiveRoles.SelectMany(_role => _role.IntuneOrgApps ?? Array.Empty<int>()).Distinct().ToArray();
            // A flag is set if any single role sets it; with no effective roles every flag is
            // false.
            _merged.IsVip = _effectiveRoles.Any(_role => _role.IsVip);
            _merged.SendPasswordRequestToEmail = _effectiveRoles.Any(_role => _role.SendPasswordRequestToEmail);
            _merged.SendPasswordRequestToMobile = _effectiveRoles.Any(_role => _role.SendPasswordRequestToMobile);
            _merged.PasswordNeverExpired = _effectiveRoles.Any(_role => _role.PasswordNeverExpired);
            _merged.UserMustChangePassword = _effectiveRoles.Any(_role => _role.UserMustChangePassword);
            _merged.AutoRenewPassword = _effectiveRoles.Any(_role => _role.AutoRenewPassword);
            _merged.SavePassword = _effectiveRoles.Any(_role => _role.SavePassword);
            _merged.ExcludeFromInactivityReport = _effectiveRoles.Any(_role => _role.ExcludeFromInactivityReport);
            _merged.ExcludeFromMailchimpSyncing = _effectiveRoles.Any(_role => _role.ExcludeFromMailchimpSyncing);
            _merged.NewAzureAdUser = _effectiveRoles.Any(_role => _role.NewAzureAdUser);
            _merged.ExcludeFromMfaCompliance = _effectiveRoles.Any(_role => _role.ExcludeFromMfaCompliance);
            _merged.ExcludeFromMailboxLogonBlocking = _effectiveRoles.Any(_role => _role.ExcludeFromMailboxLogonBlocking);
            _merged.BlockLocalSignatures = _effectiveRoles.Any(_role => _role.BlockLocalSignatures);
            // Zero and negative values count as unset. Roles with 3, 0 and 3 resolve to 3, while 3
            // and 5 resolve to null and record a conflict.
            _merged.ServiceLevelId = ResolveInt(_effectiveRoles, nameof(UserRoleDefinition.ServiceLevelId), _role => Positive(_role.ServiceLevelId), _result);
            // Normalization runs on each role's value before the comparison, so two raw values
            // that normalize to the same value do not conflict.
            _merged.MailboxType = ResolveInt(_effectiveRoles, nameof(UserRoleDefinition.MailboxType), _role => UserRoleMailboxType.Normalize(Positive(_role.MailboxType)), _result);
            _merged.DeclaimerId = ResolveInt(_effectiveRoles, nameof(UserRoleDefinition.DeclaimerId), _role => Positive(_role.DeclaimerId), _result);
            _merged.EmailSignatureId = ResolveInt(_effectiveRoles, nameof(UserRoleDefinition.EmailSignatureId), _role => Positive(_role.EmailSignatureId), _result);
            _merged.ReplySignatureId = ResolveInt(_effectiveRoles, nameof(UserRoleDefinition.ReplySignatureId), _role => Positive(_role.ReplySignatureId), _result);
            _merged.DeviceProfileOverride = ResolveInt(_effectiveRoles, nameof(UserRoleDefinition.DeviceProfileOverride), _role => Positive(_role.DeviceProfileOverride), _result);
            // Works from each role's own SharedFolders rather than the merged union, because every
            // role's single permission applies only to its own folders.
            MergeSharedFolderPermissions(_effectiveRoles, _result);
            _merged.SiteListPermissions = MergeSiteListPermissions(_effectiveRoles, _result);
            return _result;
        }
        /// <summary>
        /// A null sequence gives an empty list. Roles without NewAzureAdUser are replaced by
        /// cleared copies, so the caller's objects are not passed to ClearExchangeOnlinePanel. Null
        /// names sort as empty strings, ignoring case.
        /// </summary>
        public static List<UserRoleDefinition> Effective(IEnumerable<UserRoleDefinition> userRoles) =>
            (userRoles ?? Enumerable.Empty<UserRoleDefinition>()).Where(_role => _role != null)
                .Select(_role => _role.NewAzureAdUser ? _role : WithoutExchangeOnlinePanel(_role))
                .OrderBy(_role => _role.Name ?? string.Empty, StringComparer.OrdinalIgnoreCase).ThenBy(_role => _role.Id).ToList();
        /// <summary>
        /// Makes a shallow copy: values of reference type, such as arrays and lists, are the same
        /// instances the original role holds.
        /// </summary>
        public static UserRoleDefinition WithoutExchangeOnlinePanel(UserRoleDefinition role)
        {
            var _copy = new UserRoleDefinition();
            foreach (var _property in CopyableProperties)
            {
                _property.SetValue(_copy, _property.GetValue(role));
            }
            _copy.ClearExchangeOnlinePanel();
            return _copy;
        }
        /// <summary>
        /// Trimming, dropping trailing slashes and lowercasing make URLs that differ only in those
        /// ways share a key. A null permission or SiteList leaves that part of the key empty.
        /// </summary>
        public static string SiteListKey(SiteListPermission permission)
        {
            var _siteUrl = (permission?.SiteList?.SiteUrl ?? string.Empty).Trim().TrimEnd('/').ToLowerInvariant();
            var _id = permission?.SiteList?.Id.ToString("D", CultureInfo.InvariantCulture) ?? string.Empty;
            return $"{_siteUrl}|{_id}";
        }
        /// <summary>
        /// Returns null for a blank folder, a null merge, or a folder with no matching entry.
        /// Otherwise it returns the first entry whose trimmed name matches, ignoring case.
        /// </summary>
        public static string FolderPermission(UserRoleMergeResult merge, string folder)
        {
            var _folder = folder?.Trim();
            if (string.IsNullOrEmpty(_folder))
            {
                return null;
            }
            return (merge?.SharedFolderPermissions ?? new List<UserRoleFolderPermission>())
                .FirstOrDefault(_p => string.Equals(_p.Folder?.Trim(), _folder, StringComparison.OrdinalIgnoreCase))?.Permission;
        }
        private static string[] Union(IEnumerable<string[]> lists)
        {
            var _seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var _result = new List<string>();
            // Null arrays are skipped here, and null items inside an array are caught by the
            // null-conditional Trim below.
            foreach (var _list in lists.Where(_l => _l != null).SelectMany(_l => _l))
            {
                var _item = _list?.Trim();
                // HashSet.Add returns false for a value already seen ignoring case, so only the
                // first spelling is kept. Blank items are dropped.
                if (!string.IsNullOrEmpty(_item) && _seen.Add(_item))
                {
                    _result.Add(_item);
                }
            }
            return _result.ToArray();
        }
        private static int? Positive(int? value) => value.HasValue && value.Value > 0 ? value : null;
        /// <summary>
        /// Only roles whose getter yields a value take part, so a role that leaves the setting
        /// unset never causes a conflict.
        /// </summary>
        private static int? ResolveInt(IReadOnlyCollection<UserRoleDefinition> roles, string field, Func<UserRoleDefinition, int?> getter, UserRoleMergeResult result)
        {
            var _values = roles.Select(_role => new { Role = _role, Value = getter(_role) }).Where(_x => _x.Value.HasValue).ToList();
            if (_values.Count == 0)
            {
                return null;
            }
            if (_values.Select(_x => _x.Value).Distinct().Count() == 1)
            {
                // Every value in the list is non-null at this point, so the first one stands for
                // all of them.
                return _values[0].Value;
            }
            // Every contributing role is listed with its value, even roles that agree with others.
            // The method then returns null, so the merged setting stays unset until the conflict
            // is resolved elsewhere.
            result.Conflicts.Add(new UserRoleConflict
            {
                Kind = UserRoleSettingKind.Value,
                Field = field,
                Key = field,
                DisplayName = string.Empty,
                Values = _values.Select(_x => new UserRoleConflictValue { RoleId = _x.Role.Id, RoleName = _x.Role.Name, Value = _x.Value.Value.ToString(CultureInfo.InvariantCulture) }).ToList(),
            });
            return null;
        }
        private static void MergeSharedFolderPermissions(IReadOnlyCollection<UserRoleDefinition> roles, UserRoleMergeResult result)
        {
            var _entries = new List<(string Folder, UserRoleDefinition Role, string Permission)>();
            foreach (var _role in roles)
            {
                var _permission = _role.SharedFoldersPermission?.Trim();
                // A role without a permission adds no entries. Its folders still appear in the
                // merged SharedFolders but get no permission entry.
                if (string.IsNullOrEmpty(_permission))
                {
                    continue;
                }
                foreach (var _folder in _role.SharedFolders ?? Array.Empty<string>())
                {
                    var _name = _folder?.Trim();
                    if (!string.IsNullOrEmpty(_name))
                    {
                        _entries.Add((_name, _role, _permission));
                    }
                }
            }
            var _anyConflict = false;
            // Folder names are grouped ignoring case, and the key keeps the spelling of the first
            // entry in the group.
            foreach (var _group in _entries.GroupBy(_e => _e.Folder, StringComparer.OrdinalIgnoreCase))
            {
                var _values = _group.ToList();
                // Permissions that differ only in case count as one, and the stored value keeps
                // the first role's spelling.
                if (_values.Select(_v => _v.Permission).Distinct(StringComparer.OrdinalIgnoreCase).Count() == 1)
                {
                    result.SharedFolderPermissions.Add(new UserRoleFolderPermission { Folder = _group.Key, Permission = _values[0].Permission });
                    continue;
                }
                _anyConflict = true;
                result.Conflicts.Add(new UserRoleConflict
                {
                    Kind = UserRoleSettingKind.Value,
                    Field = nameof(UserRoleDefinition.SharedFoldersPermission),
                    Key = nameof(UserRoleDefinition.SharedFoldersPermission),
                    DisplayName = _group.Key,
                    Values = _values.Select(_v => new UserRoleConflictValue { RoleId = _v.Role.Id, RoleName = _v.Role.Name, Value = _v.Permission }).ToList(),
                });
            }
            // The single merged permission is set only when no folder conflicted and all agreed
            // folders share one permission. If Read applies to one folder and Write to another,
            // the result is null and no conflict is recorded.
            var _distinct = result.SharedFolderPermissions.Select(_p => _p.Permission).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            result.Merged.SharedFoldersPermission = !_anyConflict && _distinct.Count == 1 ? _distinct[0] : null;
        }
        private static List<SiteListPermission> MergeSiteListPermissions(IEnumerable<UserRoleDefinition> roles, UserRoleMergeResult result)
        {
            var _list = new List<SiteListPermission>();
            // Entries that are null or have no SiteList are skipped before grouping, which lets
            // Clone and the display name below read SiteList without a null check.
            foreach (var _group in roles.SelectMany(_role => (_role.SiteListPermissions ?? new List<SiteListPermission>()).Where(_p => _p?.SiteList != null).Select(_p => new { Role = _role, Permission = _p })).GroupBy(_x => SiteListKey(_x.Permission)))
            {
                var _values = _group.ToList();
                // Permission values are compared with default equality. In a conflict each value
                // is shown through ToString.
                if (_values.Select(_x => _x.Permission.Permission).Distinct().Count() == 1)
                {
                    // The merged list holds copies, so later changes to it do not reach the input
                    // roles.
                    _list.Add(Clone(_values[0].Permission));
                    continue;
                }
                result.Conflicts.Add(new UserRoleConflict
                {
                    Kind = UserRoleSettingKind.SharePointPermission,
                    Field = nameof(UserRoleDefinition.SiteListPermissions),
                    Key = _group.Key,
                    DisplayName = _values[0].Permission.SiteList.Name ?? _values[0].Permission.SiteList.SiteUrl,
                    Values = _values.Select(_x => new UserRoleConflictValue { RoleId = _x.Role.Id, RoleName = _x.Role.Name, Value = _x.Permission.Permission.ToString() }).ToList(),
                });
            }
            return _list;
        }
        /// <summary>
        /// Creates a new SiteListOfSite as well, so the clone shares no SiteList instance with the
        /// source.
        /// </summary>
        private static SiteListPermission Clone(SiteListPermission source) =>
            new SiteListPermission
            {
                Permission = source.Permission,
                UserPrincipalName = source.UserPrincipalName,
                SiteList = new SiteListOfSite
                {
                    Id = source.SiteList.Id,
                    Name = source.SiteList.Name,
                    SiteUrl = source.SiteList.SiteUrl,
                    SiteTitle = source.SiteList.SiteTitle,
                    Type = source.SiteList.Type
                }
            };

        /// <summary>
        /// Computed once per type. Properties without both a getter and a setter are not copied by
        /// WithoutExchangeOnlinePanel.
        /// </summary>
        private static readonly PropertyInfo[] CopyableProperties = typeof(UserRoleDefinition).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(_p => _p.CanRead && _p.CanWrite).ToArray();
    }
}
