/*
 * Template model for one organization, with a user exposed as "user", the organization name, and
 * two OrganizationUserExtra sequences, each looped as "Missing".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    using System.Collections.Generic;
    using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
    using CoreTemplates.Attributes;
    using TalleRex.Core.Common.HostedSolution;

    public class MissingO365UserNotificationLetter : StatementModel
	{
        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string OrganizationName { get; set; }

        [ForeachStatement(Variable = "Missing")]
        public IEnumerable<OrganizationUserExtra> MissingUsers { get; set; }

        [ForeachStatement(Variable = "Missing")]
        public IEnumerable<OrganizationUserExtra> MissingADUsers { get; set; }

        /// <summary>
        /// These counts are set separately from the sequences above, and nothing here keeps them
        /// equal to the sequence lengths.
        /// </summary>
        public int MissingAADUsersCount { get; set; }
        public int MissingADUsersCount { get; set; }
    }
}
