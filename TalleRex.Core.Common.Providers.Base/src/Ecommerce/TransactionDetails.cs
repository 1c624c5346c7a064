/*
 * Holds the details of one transaction: its id, authorization code, authorized and settled
 * amounts, submit time, status text and reason description.
 */
namespace TalleRex.Core.Common.Providers.Base.Ecommerce
{
    using System;

    public class TransactionDetails
    {
        public string Id { get; set; }
        public string AuthCode { get; set; }
        public decimal AuthAmount { get; set; }
        public string ResponseReasonDescription { get; set; }
        public DateTime SubmitTime { get; set; }
        public decimal SettleAmount { get; set; }
        public string Status { get; set; }
    }
}
