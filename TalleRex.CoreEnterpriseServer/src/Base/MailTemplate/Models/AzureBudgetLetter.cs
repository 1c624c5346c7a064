/*
 * Template model that carries period, percent, organization, company name, organization name,
 * subscription name and suspension status, all as strings with no statement attributes.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    using CoreTemplates.Attributes;
    using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

    public class AzureBudgetLetter : StatementModel
	{
        public string Period { get; set; }

        public string Percent { get; set; }

        public string Organization { get; set; }

        public string CompanyName { get; set; }

        public string OrganizationName { get; set; }

        public string SubscriptionName { get; set; }

        public string SubscriptionSuspended { get; set; }
    }
}
