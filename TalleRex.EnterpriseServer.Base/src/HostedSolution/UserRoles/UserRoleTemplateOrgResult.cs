/*
 * Per-organization result of a template apply: an outcome, message and change lists that start
 * empty, an optional role id that stays null unless set, and a local-changes flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public class UserRoleTemplateOrgResult
    {
        public int OrgItemId { get; set; }
        public string OrganizationName { get; set; }
        public UserRoleTemplateApplyOutcome Outcome { get; set; }
        public List<string> Messages { get; set; } = new List<string>();
        public int? UserRoleId { get; set; }
        public List<string> Changes { get; set; } = new List<string>();
        public bool HasLocalChanges { get; set; }
    }
}
