/*
 * Holds an organization's name, managed domain, success flag and error message for a
 * domain-service creation notice.
 */
namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AzureDomainServiceCreateNotificationLetter : StatementModel
    {
        public string OrganizationName { get; set; }

        public string ManagedDomain { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }
    }
}
