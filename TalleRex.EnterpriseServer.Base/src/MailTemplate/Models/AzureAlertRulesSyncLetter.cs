/*
 * Mail template model for an alert rule sync, carrying the user, the organization, change rows and
 * info messages. AzureAlertRuleChangeRow describes one change.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class AzureAlertRulesSyncLetter : StatementModel
{
    public UserInfo User { get; set; }

    public Organization Organization { get; set; }
    /// <summary>
    /// Gives null when no organization is set, rather than throwing.
    /// </summary>
    public string OrganizationName => Organization?.Name;

    public AzureAlertRuleChangeRow[] Changes { get; set; } = [];

    [ForeachStatement(Variable = "InfoMessage")]
    public ICollection<string> InfoMessages { get; set; } = new List<string>();

    /// <summary>
    /// Returns the same collection as InfoMessages, so both loop variables walk the same messages
    /// and replacing InfoMessages changes both.
    /// </summary>
    [ForeachStatement(Variable = "InfoMessageExt")]
    public ICollection<string> InfoMessagesExt => InfoMessages;
}

public class AzureAlertRuleChangeRow
{
    public string Organization { get; set; }
    public string Rule { get; set; }
    public string AlertType { get; set; }
    public string Change { get; set; }
    public bool IsAttention { get; set; }
}
