/*
 * Mail model for one organization's inactive-user notice, with a UserInfoInternal under 'user' and
 * the inactive and excluded rows both looped as 'Inactive'. Neither collection is initialized.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class InactiveUserNotificationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string OrganizationName { get; set; }

        [ForeachStatement(Variable = "Inactive")]
        public IEnumerable<InactiveUserItem> InactiveUsers { get; set; }

        [ForeachStatement(Variable = "Inactive")]
        public IEnumerable<InactiveUserItem> ExcludedUsers { get; set; }
    }

    /// <summary>
    /// One user row; every field, including the login dates and the disabled and mailbox flags, is
    /// preformatted text.
    /// </summary>
    public class InactiveUserItem
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Email { get; set; }
        public string LastLogin { get; set; }
        public string PwdLastSet { get; set; }
        public string Disabled { get; set; }
        public string HasMailbox { get; set; }
        public string DisplayName { get; set; }
    }
}
#pragma warning restore 1591
