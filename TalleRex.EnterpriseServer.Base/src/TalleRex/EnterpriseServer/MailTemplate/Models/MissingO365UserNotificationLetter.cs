/*
 * Lists one organization's missing users from two sources for the recipient; both sequences share
 * the loop variable Missing.
 */
using System.Collections.Generic;
using TalleRex.Providers.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class MissingO365UserNotificationLetter: StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string OrganizationName { get; set; }

        [ForeachStatement(Variable = "Missing")]
        public IEnumerable<OrganizationUserExtra> MissingUsers { get; set; }

        [ForeachStatement(Variable = "Missing")]
        public IEnumerable<OrganizationUserExtra> MissingADUsers { get; set; }

        /// <summary>
        /// Both counts are stored separately from the sequences and are not computed from them.
        /// </summary>
        public int MissingAADUsersCount { get; set; }

        public int MissingADUsersCount { get; set; }
    }
}
