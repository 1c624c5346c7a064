/*
 * Mail template model with an organization name and one user's MFA details, tagged with the
 * statement name "user". FullName joins FirstName, a space and LastName, so "Ann" with a null last
 * name gives "Ann ".
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class UserMfaNotConfiguredWarningLetter : StatementModel
    {
        public string OrganizationName { get; set; }

        [Statement(PropertyName = "user")]
        public UserMfaNotConfugredWarningUserInfo UserData { get; set; }
    }

    public class UserMfaNotConfugredWarningUserInfo
    {
        public string UserPrincipalName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName => FirstName + " " + LastName;
        public string MobileNumber { get; set; }
        public string OfficeNumber { get; set; }
        public string Location { get; set; }
        public string MfaState { get; set; }
        public string MfaMethodType { get; set; }
    }
}
