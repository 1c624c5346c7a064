/*
 * Report letter for one organization that lists accounts, each element named Item. Every item
 * holds an account name, display name, primary email and UPN. Items has no initializer and stays
 * null until set.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PasswordChangesPandingReportLetter : StatementModel
{
    [Statement(PropertyName = "user")]
    public UserInfo User { get; set; }

    public string OrganizationName { get; set; }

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
