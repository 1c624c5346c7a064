/*
 * Extends the agreement letter with the acceptor's contact details, IP, organization id and
 * acceptance flag, and keeps the agreement time as separate nullable local and UTC values.
 */
using System;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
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
        public DateTime? DateAgreed { get; set; }
        public DateTime? DateAgreedUtc { get; set; }
    }
}
