/*
 * Outcome of applying a template: the template id and name, a per-organization result list that
 * starts empty, and an IsPreview flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public class UserRoleTemplateApplyResult
    {
        public int TemplateId { get; set; }
        public string TemplateName { get; set; }
        public List<UserRoleTemplateOrgResult> Organizations { get; set; } = new List<UserRoleTemplateOrgResult>();
        public bool IsPreview { get; set; }
    }
}
