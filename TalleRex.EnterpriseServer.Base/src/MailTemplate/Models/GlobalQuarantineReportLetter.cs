/*
 * Mail model for one organization's quarantined message count; the constructor sets a new UserInfo
 * and an empty name so both are non-null if the caller sets nothing.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class GlobalQuarantineReportLetter : StatementModel
    {
        public GlobalQuarantineReportLetter()
        {
            User = new UserInfo();
            OrganizationName = string.Empty;
            NumberOfQuarantineMessages = 0;
        }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        public int NumberOfQuarantineMessages { get; set; }
    }
}
#pragma warning restore 1591
