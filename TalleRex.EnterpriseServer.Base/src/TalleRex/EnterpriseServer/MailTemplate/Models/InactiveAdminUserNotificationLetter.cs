/*
 * Groups inactive and excluded users by organization for an admin mail, with each InactiveUser
 * holding one organization's two user sequences. Both levels reuse loop variable names: Inactive
 * outside and UserInfo inside.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class InactiveAdminUserNotificationLetter: StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "Inactive")]
        public List<InactiveUser> InactiveUsers { get; set; }

        [ForeachStatement(Variable = "Inactive")]
        public List<InactiveUser> ExcludedUsers { get; set; }
    }

    /// <summary>
    /// None of these collections is created here, so each is null until set.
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
