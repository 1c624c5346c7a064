/*
 * Two models that pair a role definition with extra data. One adds a list of left-out strings; the
 * other adds an owner, an editability flag and an organization count. Both start with empty
 * objects rather than null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public class UserRoleTemplateResolveResult
    {
        public UserRoleDefinition Role { get; set; } = new UserRoleDefinition();
        public List<string> LeftOut { get; set; } = new List<string>();
    }

    public class UserRoleTemplate
    {
        public UserRoleDefinition Role { get; set; } = new UserRoleDefinition();
        public int OwnerUserId { get; set; }
        public string OwnerUsername { get; set; }
        public bool IsEditable { get; set; }
        public int OrganizationsCount { get; set; }
    }
}
