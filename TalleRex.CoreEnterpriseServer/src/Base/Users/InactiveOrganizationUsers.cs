/*
 * Bundles an organization ID and name, a list of inactive users and a MailTo address; the list
 * stays null until assigned.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public class InactiveOrganizationUsers
    {
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public List<OrganizationUserExtra> InactiveUsers { get; set; }
        public string MailTo { get; set; }
    }
}
