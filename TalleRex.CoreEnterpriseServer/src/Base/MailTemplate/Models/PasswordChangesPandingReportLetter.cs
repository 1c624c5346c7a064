/*
 * Template model for one organization, with a user exposed as "user" and report items looped as
 * "Item".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    using System.Collections.Generic;
    using Core.Common.HostedSolution;
    using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
    using CoreTemplates.Attributes;

    public class PasswordChangesPandingReportLetter : StatementModel
	{
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        [ForeachStatement(Variable = "Item")]
        public IEnumerable<PasswordChangesPandingReportItem> Items { get; set; }
	}

    /// <summary>
    /// One account row with the account name, display name, primary email address and user
    /// principal name.
    /// </summary>
    public class PasswordChangesPandingReportItem
    {
        public string AccountName { get; set; }

        public string DisplayName { get; set; }

        public string PrimaryEmailAddress { get; set; }

        public string UserPrincipalName { get; set; }
    }
}
