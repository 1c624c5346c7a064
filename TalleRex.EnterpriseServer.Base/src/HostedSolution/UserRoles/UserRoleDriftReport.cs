/*
 * Models for reporting role issues per user and for explaining which conditions matched a role. A
 * report row carries the user, a roles string, an optional issue kind that stays null unless set,
 * whether the issue can be fixed or why not, conflict and pending flags, the check time and a
 * status. A match explanation starts with an empty list of matched conditions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public class UserRoleDriftReportRow
    {
        public int AccountId { get; set; }
        public string DisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public string UserRoles { get; set; }
        public UserRoleSettingKind? IssueKind { get; set; }
        public string IssueDescription { get; set; }
        public bool CanFix { get; set; }
        public string CannotFixReason { get; set; }
        public bool IsConflict { get; set; }
        public bool IsPending { get; set; }
        public DateTime CheckedDate { get; set; }
        public string Status { get; set; }
    }

    public class UserRoleMatchCondition
    {
        public UserRoleMatchConditionType ConditionType { get; set; }
        public string Value { get; set; }
        public string DisplayValue { get; set; }
    }

    public class UserRoleMatchExplanation
    {
        public int UserRoleId { get; set; }
        public string UserRoleName { get; set; }
        public List<UserRoleMatchCondition> MatchedOn { get; set; } = new List<UserRoleMatchCondition>();
    }
}
