/*
 * Letter model holding a user and a two-factor code, each exposed through a Statement attribute
 * under its own property name.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PAMRequestCreationConfirmLetter : StatementModel
{
    [Statement(PropertyName = "User")]
    public UserInfo User { get; set; } 

    [Statement(PropertyName = "TwoFactorAuthCode")]
    public string TwoFactorAuthCode { get; set; } 
}
