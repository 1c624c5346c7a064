/*
 * Groups inactive users of one organization, identified by ID and name, with a mail-to address and
 * an import status string.
 */
using TalleRex.Providers.Base.HostedSolution;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class InactiveOrganizationUsers
    {
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public List<OrganizationUserExtra> InactiveUsers { get; set; }
        public string MailTo { get; set; }
        public string ImportStatus { get; set; }
        
    }
}
