/*
 * Invoice records: the invoice header, an extended form that sorts an invoice by age, line items,
 * and payment rows that apply a transaction amount to an invoice.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    public class EcInvoice
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int? SubscriptionId { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool IsAzure { get; set; }
        public decimal? Amount { get; set; }
        public decimal? UnpaidAmount { get; set; }
        public string Comment { get; set; }
        public decimal? TaxesAmount { get; set; }
    }

    public class EcInvoiceExtended : EcInvoice
    {
        public int DaysPastDue
        {
            get
            {
                // Counts whole days since creation against local time, so a CreatedAt in the
                // future gives a negative value.
                return DateTime.Now.Subtract(CreatedAt).Days;
            }
        }
        /// <summary>
        /// The buckets do not overlap and together cover every value: 45 days falls only in
        /// Is60DaysPastDue, while 0 or negative days fall in Is30DaysPastDue.
        /// </summary>
        public bool Is30DaysPastDue { get { return DaysPastDue <= 30; } }
        public bool Is60DaysPastDue { get { return (DaysPastDue > 30 && DaysPastDue <= 60); } }
        public bool Is90DaysPastDue { get { return (DaysPastDue > 60 && DaysPastDue <= 90); } }
        public bool Is120DaysPastDue { get { return (DaysPastDue > 90); } }
    }

    public class EcInvoiceItem
    {
        public int UserId { get; set; }
        public int? InvoiceId { get; set; }
        public int TransactionId { get; set; }
        public int Quantity { get; set; }

        public decimal Amount { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime? StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public string TaxCode { get; set; }
    }

    public class EcInvoicePayments
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int InvoiceId { get; set; }
        public int TransactionId { get; set; }
        public decimal Amount { get; set; }
    }
}
