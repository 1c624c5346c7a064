/*
 * Data shapes for checking users against their assigned roles and for previewing and applying role
 * changes. A check yields one UserRoleComplianceResult per account, holding its assigned roles,
 * issues and warnings. A UserRoleComplianceRun gathers those results with attempted, failed and
 * skipped counts. A UserRoleChangePreview lists the changes for assigning or unassigning one role.
 * Apply results sort string entries into applied, failed and skipped lists, either for one apply
 * or per account in bulk. The types carry data only, and every collection starts empty rather than
 * null.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public class UserRoleReference
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public bool IsManualOnly { get; set; }
    }

    public class UserRoleIssue
    {
        public string Key { get; set; }
        public UserRoleSettingKind Kind { get; set; }
        public string Field { get; set; }
        public string Target { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// RoleNames starts as an empty array, so code can enumerate it without a null check unless
        /// a caller assigns null.
        /// </summary>
        public string[] RoleNames { get; set; } = new string[0];
        public string ExpectedValue { get; set; }
        public string ActualValue { get; set; }
        public bool IsConflict { get; set; }
        public bool CanFix { get; set; }
        public string CannotFixReason { get; set; }
        public string Description { get; set; }

        public bool IsPending { get; set; }
    }

    /// <summary>
    /// A warning about a role definition rather than a user.
    /// </summary>
    public class UserRoleDefinitionWarning
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public UserRoleSettingKind Kind { get; set; }
        public string Target { get; set; }
        public string DisplayName { get; set; }
        public string Message { get; set; }
    }

    public class UserRoleComplianceResult
    {
        public int AccountId { get; set; }
        public string DisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public List<UserRoleReference> AssignedRoles { get; set; } = new List<UserRoleReference>();
        public List<UserRoleIssue> Issues { get; set; } = new List<UserRoleIssue>();

        /// <summary>
        /// Informational audit findings.
        /// </summary>
        public List<string> Warnings { get; set; } = new List<string>();

        /// <summary>
        /// IssueCount and PendingCount are plain settable numbers, not computed from Issues. They
        /// stay at zero unless set, whatever Issues holds.
        /// </summary>
        public int IssueCount { get; set; }
        public int PendingCount { get; set; }
        /// <summary>
        /// Role-definition warnings for the roles this result's account holds.
        /// </summary>
        public List<UserRoleDefinitionWarning> RoleWarnings { get; set; } = new List<UserRoleDefinitionWarning>();

        /// <summary>
        /// This is non-nullable, so a result whose check date was never set reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CheckedDate { get; set; }

        public bool IsReadOnlyTenant { get; set; }
    }

    /// <summary>
    /// Outcome of a per-user compliance run.
    /// </summary>
    public class UserRoleComplianceRun
    {
        public List<UserRoleComplianceResult> Results { get; set; } = new List<UserRoleComplianceResult>();

        /// <summary>Accounts not finished checking inside this run.</summary>
        public List<int> FailedAccountIds { get; set; } = new List<int>();

        /// <summary>
        /// Attempted, Failed and Skipped are set by whoever builds the run. None of them is derived
        /// from Results or FailedAccountIds, so keeping them consistent with those lists is up to
        /// that code.
        /// </summary>
        public int Attempted { get; set; }
        public int Failed { get; set; }
        /// <summary>Accounts neither checked nor timed out.</summary>
        public int Skipped { get; set; }
        public long ElapsedMs { get; set; }
        public bool TimedOut { get; set; }

        /// <summary>Role-definition warnings gathered during the run.</summary>
        public List<UserRoleDefinitionWarning> RoleWarnings { get; set; } = new List<UserRoleDefinitionWarning>();
    }

    /// <summary>
    /// SelectedByDefault and CanApply both default to true, so a new change is selected and
    /// applicable until code sets either to false.
    /// </summary>
    public class UserRoleChange
    {
        public string Key { get; set; }
        public UserRoleSettingKind Kind { get; set; }
        public string Field { get; set; }
        public string Target { get; set; }
        public string DisplayName { get; set; }
        public UserRoleChangeAction Action { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string Warning { get; set; }
        public bool SelectedByDefault { get; set; } = true;
        public bool CanApply { get; set; } = true;
    }

    /// <summary>
    /// Per-user change preview for assigning or unassigning one role.
    /// </summary>
    public class UserRoleChangePreview
    {
        /// <summary>
        /// IsAssign tells whether the preview describes assigning the role (true) or unassigning it
        /// (false).
        /// </summary>
        public int AccountId { get; set; }
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public bool IsAssign { get; set; }
        public List<UserRoleChange> Changes { get; set; } = new List<UserRoleChange>();
        /// <summary>
        /// Current overrides whose value the role already yields.
        /// </summary>
        public List<UserRoleChange> Kept { get; set; } = new List<UserRoleChange>();
        public List<UserRoleConflict> Conflicts { get; set; } = new List<UserRoleConflict>();
        public bool IsReadOnlyTenant { get; set; }
        public bool ForgetOnly { get; set; }
    }

    /// <summary>
    /// Compliance stays null until assigned, unlike the three lists, which start empty.
    /// </summary>
    public class UserRoleApplyResult
    {
        public List<string> Applied { get; set; } = new List<string>();
        public List<string> Failed { get; set; } = new List<string>();
        public List<string> Skipped { get; set; } = new List<string>();
        public UserRoleComplianceResult Compliance { get; set; }
    }

    /// <summary>
    /// Success defaults to false and Message to an empty string, so a result left unset reads as
    /// unsuccessful with no message.
    /// </summary>
    public class UserRoleBulkResult
    {
        public int AccountId { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; } = string.Empty;
        public List<string> Applied { get; set; } = new List<string>();
        public List<string> Failed { get; set; } = new List<string>();
        public List<string> Skipped { get; set; } = new List<string>();
    }
}
