/*
 * Carries period, percentage, organization, company and subscription names, and a suspension flag,
 * all as preformatted strings, into a budget mail model.
 */
namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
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
