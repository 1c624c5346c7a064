/*
 * Mail model for an admin-level inactive-user notice grouped by organization. The outer lists hold
 * one InactiveUser per organization, looped as 'Inactive', and each group holds its own inactive
 * and excluded rows, looped as 'UserInfo'. No list is initialized.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class InactiveAdminUserNotificationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "Inactive")]
        public List<InactiveUser> InactiveUsers { get; set; }

        [ForeachStatement(Variable = "Inactive")]
        public List<InactiveUser> ExcludedUsers { get; set; }
    }

    public class InactiveUser
    {
        public string OrganizationName { get; set; }

        [ForeachStatement(Variable = "UserInfo")]
        public IEnumerable<InactiveUserItem> InactiveUsers { get; set; }

        [ForeachStatement(Variable = "UserInfo")]
        public IEnumerable<InactiveUserItem> ExcludedUsers { get; set; }
    }
}
#pragma warning restore 1591
