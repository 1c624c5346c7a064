/*
 * Rows for a customer account statement. Charges and payments each carry an amount formatted to
 * two decimals and a computed Detail text, and a charge may link to a regular or an Azure invoice.
 * A balance report row splits a user's open invoice amounts into age buckets.
 */
using System;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.Core.Common.Providers.Base.Ecommerce;

namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    public class AccountStatementCharge
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Uses the current culture's number format, so 1234.5 shows as "1,234.50" under an English
        /// culture.
        /// </summary>
        public string AmountStr => string.Format("{0:N2}", Amount);
        public int? Quantity { get; set; }
        public int SubscriptionId { get; set; }
        public DateTime CreatedAt { get; set; }
        public string PackagePlanName { get; set; }
        public string AddonPlanName { get; set; }
        public string AddonPlanDescription { get; set; }
        public string AddonComment { get; set; }
        public bool IsAzure { get; set; }
        public int? InvoiceId { get; set; }
        public int? AzureInvoiceId { get; set; }
        public AzureEcInvoice AzureEcInvoice { get; set; }

        /// <summary>
        /// Starts from the package plan name. When an addon plan name is present, it replaces that
        /// name entirely and appends the description and comment with "/ " separators, so "Backup",
        /// "50 GB" and an empty comment give "Backup/ 50 GB".
        /// </summary>
        public string Detail
        {
            get
            {
                var d = PackagePlanName;
                if(!string.IsNullOrEmpty(AddonPlanName))
                {
                    d = $"{AddonPlanName}{(!string.IsNullOrEmpty(AddonPlanDescription)?$"/ {AddonPlanDescription}":"")}{(!string.IsNullOrEmpty(AddonComment)?$"/ {AddonComment}":"")}";
                }

                return d;
            }
        }
    }

    public class AccountStatementPayment
    {
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public int UserId { get; set; }
        public decimal Amount { get; set; }
        public string AmountStr => string.Format("{0:N2}", Amount);
        public string BankName { get; set; }
        public string AccountNumber { get; set; }
        public string CardNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PaymentType { get; set; }

        public string Detail
        {
            get
            {
                // Trimming drops the joining space when either name part is missing, so a null
                // first name with "Last" gives "Last", and both missing give "".
                var d = (FirstName + ' ' + LastName).Trim();
                // A card number takes priority over an account number, and the bank name appears
                // only with an account number, as in "First Last, Account Number: 1234
                // (BankName)".
                if (!String.IsNullOrEmpty(CardNumber))
                {
                    d += ", Card Number: " + CardNumber;
                }
                else if(!string.IsNullOrEmpty(AccountNumber))
                {
                    d += ", Account Number: " + AccountNumber;
                    if(!string.IsNullOrEmpty(BankName))
                    {
                        d += $" ({BankName})";
                    }
                }
                return d;
            }
        }
    }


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
