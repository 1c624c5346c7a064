/*
 * Letter model with an organization name, success and warning flags and an error message; no
 * property carries a template attribute.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AzureTransitionToAzurePlanLetter : StatementModel
    {
        public string OrganizationName { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsWarning { get; set; }
    }
}
