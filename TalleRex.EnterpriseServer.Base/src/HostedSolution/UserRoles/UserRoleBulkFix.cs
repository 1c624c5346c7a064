/*
 * Models for checking many users against their roles and for fixing results in bulk. A check
 * summary counts checked, drifted, unverified and failed users and keeps a per-user list of issue
 * and warning counts or an error. A fix preview groups account ids by setting kind and target and
 * lists skipped accounts with reasons. Every list starts empty on each new instance.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public class UserRoleBulkCheckUser
    {
        public int AccountId { get; set; }
        public string DisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public int IssueCount { get; set; }
        public int WarningCount { get; set; }
        public string Error { get; set; }
    }

    public class UserRoleBulkCheckSummary
    {
        public int Checked { get; set; }
        public int Drifted { get; set; }
        public int Unverified { get; set; }
        public int Failed { get; set; }
        public List<UserRoleBulkCheckUser> Users { get; set; } = new List<UserRoleBulkCheckUser>();
    }

    public class UserRoleBulkFixGroup
    {
        public UserRoleSettingKind Kind { get; set; }
        public string Description { get; set; }
        public string Target { get; set; }
        public string DisplayName { get; set; }
        public List<int> AccountIds { get; set; } = new List<int>();
        public int UserCount { get; set; }
        public string Warning { get; set; }
        /// <summary>
        /// Defaults to true, so a group counts as applicable unless a caller sets this to false.
        /// </summary>
        public bool CanApply { get; set; } = true;
    }

    public class UserRoleBulkSkipped
    {
        public int AccountId { get; set; }
        public string Reason { get; set; }
    }

    public class UserRoleBulkFixPreview
    {
        public int UsersChecked { get; set; }
        public List<UserRoleBulkFixGroup> Groups { get; set; } = new List<UserRoleBulkFixGroup>();
        public List<UserRoleBulkSkipped> Skipped { get; set; } = new List<UserRoleBulkSkipped>();
    }
}
