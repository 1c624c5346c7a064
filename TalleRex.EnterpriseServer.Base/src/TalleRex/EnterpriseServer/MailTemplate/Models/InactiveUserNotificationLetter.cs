/*
 * Lists one organization's inactive and excluded users for the recipient, each row an
 * InactiveUserItem. Both sequences share the loop variable Inactive.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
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
    /// Every field is a string, so login times, password dates and the disabled and mailbox flags
    /// arrive already formatted for display.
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
