/*
 * Mail template model with a verification PIN code, geolocation data and the organization user,
 * tagged "verificationPinCode", "Location" and "user".
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class UserVerificationPinCodeLetter : StatementModel
    {
        [Statement(PropertyName = "verificationPinCode")]
        public string VerificationPinCode { get; set; }

        [Statement(PropertyName = "Location")]
        public IPGeolocationData Location { get; set; }

        [Statement(PropertyName = "user")]
        public OrganizationUser User { get; set; }
    }
}
