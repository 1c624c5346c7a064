namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    /// <summary>
    /// StatementModel for Letter about Azure consumed charges for customer and for admin
    /// </summary>
    public class AzureConsumedReportLetter : StatementModel
    {
        public bool IsCustomerReport { get; set; }

        /// <summary>
        /// The inverted value of IsCustomerReport for the templates
        /// </summary>
        public bool IsAdminReport => !IsCustomerReport;

        public bool LastMonthDataExists { get; set; }
        
        public bool CurrentMonthDataExists { get; set; }

        /// <summary>
        /// The charges of the previous month
        /// </summary>
        public double SpendAmountLastMonth { get; set; }
        
        /// <summary>
        /// The charges of the current month
        /// </summary>
        public double SpendAmountCurrentMonth { get; set; }
        
        /// <summary>
        /// The subscription limit
        /// </summary>
        public double Budget { get; set; }
        
        /// <summary>
        /// Percentage of usage of the subscription limit
        /// </summary>
        public int UsedPercentLastMonth => (int)(SpendAmountLastMonth * 100 / Budget);
        
        /// <summary>
        /// Percentage of usage of the subscription limit
        /// </summary>
        public int UsedPercentCurrentMonth => (int)(SpendAmountCurrentMonth * 100 / Budget);
        
        /// <summary>
        /// Current month charges
        /// </summary>
        public double CurrentReportExtCost { get; set; }
        
        /// <summary>
        /// The charges last month
        /// </summary>
        public double LastReportExtCost { get; set; }
        
        /// <summary>
        /// Projected cost of the current month
        /// </summary>
        public double CurrentReportExtCostForecast { get; set; }
        
        /// <summary>
        /// e.g. : "previous month" , "current month"
        /// </summary>
        public string Period { get; set; }
    }
}
