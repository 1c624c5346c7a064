/*
 * Template model with a user exposed as "user" and two per-organization lists, one of missing
 * users and one of missing AD users, each looped as "Missing".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    using System.Collections.Generic;
    using Core.Common.HostedSolution;
    using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
    using CoreTemplates.Attributes;

    public class MissingO365UserAdminNotificationLetter : StatementModel
	{
        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "Missing")]
        public List<MissingUserItem> MissingUsers { get; set; }

        [ForeachStatement(Variable = "Missing")]
        public List<MissingUserItem> MissingADUsers { get; set; }
    }

    /// <summary>
    /// A per-organization group with a name, a user count and a sequence of OrganizationUserExtra
    /// looped as "UserInfo"; UsersCount is set on its own and is not read from the sequence.
    /// </summary>
    public class MissingUserItem
	{
        [ForeachStatement(Variable = "UserInfo")]
        public IEnumerable<OrganizationUserExtra> InactiveUsers { get; set; }

        public string OrganizationName { get; set; }

        public int UsersCount { get; set; }
    }
}
