/*
 * Sorts an invoice into age buckets by the whole days from Date to the local now; each age falls
 * in exactly one bucket.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class EcInvoiceExtended : EcInvoice
    {
        public int DaysPastDue => DateTime.Now.Subtract(Date).Days;
        /// <summary>
        /// Also true for future dates, where the day count is negative.
        /// </summary>
        public bool Is30DaysPastDue => DaysPastDue <= 30;
        public bool Is60DaysPastDue => DaysPastDue > 30 && !(DaysPastDue > 60);
        public bool Is90DaysPastDue => DaysPastDue > 60 && !(DaysPastDue > 90);
        public bool Is120DaysPastDue => DaysPastDue > 90;
    }
}
