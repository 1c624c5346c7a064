/*
 * Template model with a user exposed as "user" and two lists of per-organization groups, one for
 * inactive users and one for excluded users, both looped under the same variable "Inactive".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    using System.Collections.Generic;
    using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
    using CoreTemplates.Attributes;

    public class InactiveAdminUserNotificationLetter : StatementModel
	{
        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "Inactive")]
        public List<InactiveUser> InactiveUsers { get; set; }

        [ForeachStatement(Variable = "Inactive")]
        public List<InactiveUser> ExcludedUsers { get; set; }
    }

    /// <summary>
    /// A per-organization group whose inactive and excluded user sequences are each looped as
    /// "UserInfo", which gives a nested loop inside the outer "Inactive" loop.
    /// </summary>
    public class InactiveUser
	{
        public string OrganizationName { get; set; }

        [ForeachStatement(Variable = "UserInfo")]
        public IEnumerable<InactiveUserItem> InactiveUsers { get; set; }

        [ForeachStatement(Variable = "UserInfo")]
        public IEnumerable<InactiveUserItem> ExcludedUsers { get; set; }
    }
}
