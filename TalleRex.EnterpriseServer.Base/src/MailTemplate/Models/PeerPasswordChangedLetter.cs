/*
 * Password-changed notice for a peer user. Only User is named for the template, while Settings,
 * Priority and Owner carry IgnoreStatement. Priority defaults to MailPriority.Normal.
 */
#nullable enable
using System.Net.Mail;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PeerPasswordChangedLetter : StatementModel
{
    [IgnoreStatement]
    public UserSettings? Settings { get; set; }

    [IgnoreStatement]
    public MailPriority Priority { get; set; }

    [Statement(PropertyName = "user")]
    public UserInfo? User { get; set; }

    [IgnoreStatement]
    public UserInfo? Owner { get; set; }
}
