/*
 * Data model deriving from StatementModel that bundles a user, a customer name, an acceptance form
 * URL and an organization for one agreement letter.
 */
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class CloudAgreementLetter : StatementModel
    {
        public UserInfo User { get; set; }
        public string Customer { get; set; }
        public string AcceptanceFormUrl { get; set; }
        public Organization Organization { get; set; }
    }
}
