/*
 * Carries a two-factor code and the user, named user, for a peer. Settings and Priority are marked
 * IgnoreStatement, and Priority defaults to MailPriority.Normal.
 */
#nullable enable
using System.Net.Mail;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PeerTwoFactorCodeLetter : StatementModel
{
    [IgnoreStatement]
    public UserSettings? Settings { get; set; }

    [IgnoreStatement]
    public MailPriority Priority { get; set; }

    public string TwoFactorCode { get; set; }

    [Statement(PropertyName = "user")]
    public UserInfo? User { get; set; }
}
