/*
 * Lists one organization's accounts for the recipient, each row holding account, display, primary
 * email and principal names looped as Item.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class PasswordChangesPandingReportLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        /// <summary>
        /// Not initialized here, so the sequence is null unless set.
        /// </summary>
        [ForeachStatement(Variable = "Item")]
        public IEnumerable<PasswordChangesPandingReportItem> Items { get; set; }
    }

    public class PasswordChangesPandingReportItem
    {
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public string UserPrincipalName { get; set; }
    }
}
