/*
 * Models for comparing a user role with a template and listing the organizations that use a
 * template. A comparison row pairs a field's template value with the organization's value, plus a
 * status and reason. A comparison groups these rows with the role, the template, the applied date,
 * a match flag, a local-changes flag and a differences count. Organization entries add a copy
 * state and user counts, while a target organization is just an item id and a name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public class UserRoleComparisonRow
    {
        public string Field { get; set; }
        public UserRoleSettingKind Kind { get; set; }
        public string Label { get; set; }
        public string TemplateValue { get; set; }
        public string OrganizationValue { get; set; }
        public UserRoleComparisonStatus Status { get; set; }
        public string Reason { get; set; }
    }

    public class UserRoleTemplateComparison
    {
        public int UserRoleId { get; set; }
        public string UserRoleName { get; set; }
        public int TemplateId { get; set; }
        public string TemplateName { get; set; }
        public DateTime? TemplateAppliedDate { get; set; }
        public List<UserRoleComparisonRow> Rows { get; set; } = new List<UserRoleComparisonRow>();
        public bool MatchesTemplate { get; set; }
        public bool HasLocalChanges { get; set; }
        public int DifferencesCount { get; set; }
    }

    public class UserRoleTemplateOrganization
    {
        public int OrgItemId { get; set; }
        public string OrganizationName { get; set; }
        public int UserRoleId { get; set; }
        public string UserRoleName { get; set; }
        public DateTime? TemplateAppliedDate { get; set; }
        public UserRoleTemplateCopyState State { get; set; }
        public bool HasLocalChanges { get; set; }
        public int AssignedUsersCount { get; set; }
        public int UsersWithIssuesCount { get; set; }
    }

    public class UserRoleTemplateTargetOrganization
    {
        public int OrgItemId { get; set; }
        public string Name { get; set; }
    }
}
