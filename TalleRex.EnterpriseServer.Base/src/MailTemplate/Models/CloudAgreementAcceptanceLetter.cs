/*
 * Extends the cloud agreement letter with acceptance details: name, contact data, IP, organization
 * id, an accepted flag, and local and UTC agreement times that may be null.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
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
