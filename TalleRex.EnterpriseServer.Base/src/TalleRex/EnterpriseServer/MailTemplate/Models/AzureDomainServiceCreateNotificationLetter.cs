/*
 * Reports the outcome of creating a managed domain for an organization, with an error message
 * alongside the success flag.
 */
namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AzureDomainServiceCreateNotificationLetter : StatementModel
    {
        public string OrganizationName { get; set; }

        public string ManagedDomain { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }
    }
}
