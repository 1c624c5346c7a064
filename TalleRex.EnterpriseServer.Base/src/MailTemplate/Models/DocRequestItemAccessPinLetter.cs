/*
 * Mail model that sends a user a two-factor code; both members carry Statement names equal to
 * their property names.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class DocRequestItemAccessPinLetter : StatementModel
    {
        [Statement(PropertyName = "User")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "TwoFactorAuthCode")]
        public string TwoFactorAuthCode { get; set; }
    }
}
#pragma warning restore 1591
