/*
 * Holds an order's pre-tax amount, tax amount, tax rate and line items.
 */
namespace TalleRex.Core.Common.Providers.Base.Ecommerce
{
    public class TaxJarOrderPrice
    {
        public decimal Amount { get; set; }
        public decimal TaxAmount { get; set; }
        /// <summary>
        /// Recomputed on every read and never stored; for example, Amount 100 plus TaxAmount 8.25
        /// gives 108.25.
        /// </summary>
        public decimal TotalAmount => Amount + TaxAmount;
        public decimal TaxRate { get; set; }
        public TaxJarLineItem[] OrderItems { get; set; }
    }
}
