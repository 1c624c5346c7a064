/*
 * Base letter for a cloud agreement email, carrying the user, the customer, the organization and
 * the acceptance form URL. The acceptance letter extends it.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class CloudAgreementLetter : StatementModel
    {
        public UserInfo User { get; set; }
        public string Customer { get; set; }
        public string AcceptanceFormUrl { get; set; }
        public Organization Organization { get; set; }
    }
}
