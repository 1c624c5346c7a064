/*
 * Template model for one organization, with a user exposed as "user", the organization name, and
 * sequences of inactive and excluded users, each looped under the variable "Inactive".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    using System.Collections.Generic;
    using CoreTemplates.Attributes;
    using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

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
    /// One user row with names and email; the last login, the password set time and the disabled
    /// and mailbox flags are all kept as strings, so the template shows the text exactly as the
    /// caller set it.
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
