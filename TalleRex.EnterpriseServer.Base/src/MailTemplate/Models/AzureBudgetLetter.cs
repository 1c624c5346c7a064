/*
 * Carries the figures for a budget email about one subscription: period, percent, budget, current
 * spend and forecast, all as preformatted strings.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureBudgetLetter : StatementModel
    {
        public string Period { get;set;}
        public string Percent { get;set;}
        public string Organization { get;set;}
        public string CompanyName { get;set;}
        public string OrganizationName { get;set;}

        public string SubscriptionName { get;set;}

        public string Budget { get;set;}
        public string CurrentSpend { get; set; }
        public string Forecast { get;set;}
    }
}
