/*
 * Groups missing users by organization for an admin mail, with two lists sharing the loop variable
 * Missing. Each MissingUserItem holds one organization's users under InactiveUsers, plus a count.
 */
using System.Collections.Generic;
using TalleRex.Providers.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class MissingO365UserAdminNotificationLetter: StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "Missing")]
        public List<MissingUserItem> MissingUsers { get; set; }

        [ForeachStatement(Variable = "Missing")]
        public List<MissingUserItem> MissingADUsers { get; set; }
    }

    public class MissingUserItem
    {
        [ForeachStatement(Variable = "UserInfo")]
        public IEnumerable<OrganizationUserExtra> InactiveUsers { get; set; }

        public string OrganizationName { get; set; }

        /// <summary>
        /// Stored rather than derived from InactiveUsers, so the caller must keep it in step.
        /// </summary>
        public int UsersCount { get; set; }
    }
}
