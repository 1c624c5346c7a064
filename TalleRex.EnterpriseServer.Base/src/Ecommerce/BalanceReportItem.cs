/*
 * Holds one customer's row in a balance report: contact details, current balance, invoice amounts
 * in 30-, 60-, 90- and 120-day past-due columns, and payments not yet applied.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class BalanceReportItem
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Company { get; set; }

        public decimal CurrentBalance { get; set; }
        public decimal InvoicesAmount30DayPastDue { get; set; }
        public decimal InvoicesAmount60DayPastDue { get; set; }
        public decimal InvoicesAmount90DayPastDue { get; set; }
        public decimal InvoicesAmount120DayPastDue { get; set; }

        public decimal NotAppliedPayments { get; set; }
    }
}
