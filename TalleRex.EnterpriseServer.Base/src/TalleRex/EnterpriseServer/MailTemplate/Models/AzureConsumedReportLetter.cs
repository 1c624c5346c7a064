/*
 * Holds last and current month spend against a budget for a consumption report, and derives usage
 * percentages and the admin flag from the stored values.
 */
namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AzureConsumedReportLetter : StatementModel 
    {
        public bool IsCustomerReport { get; set; }
        public bool IsAdminReport
        {
            get { return !IsCustomerReport; }
        }

        public bool LastMonthDataExists { get; set; }
        public bool CurrentMonthDataExists { get; set; }

        public double SpendAmountLastMonth { get; set; }

        public double SpendAmountCurrentMonth { get; set; }

        public double Budget { get; set; }

        /// <summary>
        /// Truncates toward zero, so spend 45.7 on budget 200 gives 22; a zero budget makes the
        /// division infinite or NaN before the cast.
        /// </summary>
        public int UsedPercentLastMonth
        {
            get { return (int) (SpendAmountLastMonth*100/Budget); }
        }

        public int UsedPercentCurrentMonth
        {
            get { return (int) (SpendAmountCurrentMonth*100/Budget); }
        }

        public double CurrentReportExtCost { get; set; }

        public double LastReportExtCost { get; set; }

        public double CurrentReportExtCostForecast { get; set; }

        public string Period { get; set; }
    }
}
