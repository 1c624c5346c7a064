/*
 * Extends CloudAgreementLetter with the details of an acceptance: source IP, organization id,
 * flag, contact name, email, phone, and agreement time in local and UTC form.
 */
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class CloudAgreementAcceptanceLetter : CloudAgreementLetter
    {
        public string Ip { get; set; }
        public int OrganizationId { get; set; }
        public bool Accepted { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// Both times are nullable and set independently, so either may be empty, and nothing keeps
        /// them consistent with each other.
        /// </summary>
        public System.DateTime? DateAgreed { get; set; }
        public System.DateTime? DateAgreedUtc { get; set; }
    }
}
