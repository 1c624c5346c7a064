/*
 * Holds the outcome of creating a managed domain for an organization, as a success flag plus error
 * message text.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureDomainServiceCreateNotificationLetter : StatementModel
    {
        public string OrganizationName { get; set; }
        public string ManagedDomain { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }
}
