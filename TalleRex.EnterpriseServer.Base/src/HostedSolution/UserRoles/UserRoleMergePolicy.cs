/*
 * Result of merging several user roles: the role ids, the merged definition, the conflicts and the
 * shared folder permissions. Every collection and the definition start as empty objects, so a
 * fresh result has no null members. A conflict names the setting kind, field, key and display
 * name, and lists each role's value with that role's id and name.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public class UserRoleMergeResult
    {
        public int[] RoleIds { get; set; } = new int[0];
        public UserRoleDefinition Merged { get; set; } = new UserRoleDefinition();
        public List<UserRoleConflict> Conflicts { get; set; } = new List<UserRoleConflict>();
        public List<UserRoleFolderPermission> SharedFolderPermissions { get; set; } = new List<UserRoleFolderPermission>();
    }

    public class UserRoleFolderPermission
    {
        public string Folder { get; set; }
        public string Permission { get; set; }
    }

    public class UserRoleConflict
    {
        public UserRoleSettingKind Kind { get; set; }
        public string Field { get; set; }
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public List<UserRoleConflictValue> Values { get; set; } = new List<UserRoleConflictValue>();
    }

    public class UserRoleConflictValue
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public string Value { get; set; }
    }
}
