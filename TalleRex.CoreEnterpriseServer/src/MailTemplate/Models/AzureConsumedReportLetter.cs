/*
 * Holds the values for an Azure spend report letter: month spend, budget, forecast and period.
 * IsAdminReport is the inverse of IsCustomerReport.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AzureConsumedReportLetter : StatementModel
    {
        public bool IsCustomerReport { get; set; }

        public bool IsAdminReport => !IsCustomerReport;

        public bool LastMonthDataExists { get; set; }

        public bool CurrentMonthDataExists { get; set; }

        public double SpendAmountLastMonth { get; set; }

        public double SpendAmountCurrentMonth { get; set; }
    
        public double Budget { get; set; }

        /// <summary>
        /// Truncated to an int: a spend of 45.7 against a budget of 60 gives 4570 / 60 = 76.17,
        /// shown as 76.
        /// </summary>
        public int UsedPercentLastMonth => (int)(SpendAmountLastMonth * 100 / Budget);

        public int UsedPercentCurrentMonth => (int)(SpendAmountCurrentMonth * 100 / Budget);

        public double CurrentReportExtCost { get; set; }

        public double LastReportExtCost { get; set; }

        public double CurrentReportExtCostForecast { get; set; }

        public string Period { get; set; }
    }
}
