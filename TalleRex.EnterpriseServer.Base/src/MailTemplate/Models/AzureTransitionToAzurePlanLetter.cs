/*
 * Carries the result of moving an organization to a new plan: success and warning flags plus an
 * error message.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureTransitionToAzurePlanLetter : StatementModel
    {
        public string OrganizationName { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsWarning { get; set; }
    }
}
