/*
 * Invitation letter for a peer user with an invite URL. Settings, Priority and Owner are marked
 * IgnoreStatement, and Priority defaults to MailPriority.Normal, the enum's zero value.
 */
#nullable enable
using System.Net.Mail;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PeerInvitationLetter : StatementModel
{
    [IgnoreStatement]
    public UserSettings? Settings { get; set; }

    [IgnoreStatement]
    public MailPriority Priority { get; set; }

    [Statement(PropertyName = "user")]
    public UserInfo? User { get; set; }

    [IgnoreStatement]
    public UserInfo? Owner { get; set; }

    public string InviteUrl { get; set; }
}
