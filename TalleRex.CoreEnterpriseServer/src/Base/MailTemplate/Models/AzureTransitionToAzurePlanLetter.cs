/*
 * Template model with an organization name, success and warning flags and an error message, all
 * plain settable properties.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class AzureTransitionToAzurePlanLetter : StatementModel
    {
        public string OrganizationName { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsWarning { get; set; }
    }
}
