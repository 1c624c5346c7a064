/*
 * View models for invoice documents: an invoice header with line items, taxes and payments already
 * applied, plus preformatted strings for a template. Totals are computed on read in a chain, from
 * line items to total to amount due, so they always match the current lists. Line item amounts are
 * rounded to two decimals before they are summed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;


namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;

public class Invoice
{
    public UserInfo Customer { get; set; }

    public string CustomerPo { get; set; }

    public DateTime Date { get; set; }
    public string DateStr => Date.ToString("d");

    public string Number { get; set; }

    public string Currency { get; set; }

    public List<InvoiceItem> Items { get; set; }

    public decimal TaxesAmount { get; set; }
    public string TaxesAmountStr => TaxesAmount.ToString("N2");

    public bool ShowUnitColumn { get; set; }

    public List<InvoicePaymentItem> PaymentItems { get; set; }

    #region Constructors

    /// <summary>
    /// Both lists start empty so the Sum-based totals return zero on an invoice with no lines or
    /// payments.
    /// </summary>
    public Invoice()
    {
        Items = new List<InvoiceItem>();
        PaymentItems = new List<InvoicePaymentItem>();
    }

    #endregion


    public string BillingPeriod { get; set; }

    public bool BillingPeriodExists => !string.IsNullOrEmpty(BillingPeriod);

    public bool IsAzureInvoice { get; set; }

    public string InvoiceMessage { get; set; }

    #region Totals

    public int PreBillDays { get; set; }

    /// <summary>
    /// The footer row spans one more column when the unit column is shown.
    /// </summary>
    public int ColspanInFotter => ShowUnitColumn ? 6 : 5;


    /// <summary>
    /// Sums the already rounded item amounts, so each line's rounding carries into the total: lines
    /// of 10.004 and 5.006 round to 10.00 and 5.01, giving 15.01.
    /// </summary>
    public decimal TotalItemsAmount => Items.Sum(item => item.Amount);
    public string TotalItemsAmountStr => TotalItemsAmount.ToString("N2");

    /// <summary>
    /// Continuing the example, taxes of 1.50 make the total 16.51.
    /// </summary>
    public decimal TotalAmount => TotalItemsAmount + TaxesAmount;
    public string TotalAmountStr => TotalAmount.ToString("N2");

    /// <summary>
    /// Payments are subtracted as stored, so a payment of 6.51 leaves 10.00 due; overpayment gives
    /// a negative due amount.
    /// </summary>
    public decimal TotalDueAmount => TotalAmount - TotalPaymentItemsAmount;
    public string TotalDueAmountStr => TotalDueAmount.ToString("N2");

    public decimal TotalPaymentItemsAmount => PaymentItems.Sum(item => item.Amount);
    public string TotalPaymentItemsAmountStr => TotalPaymentItemsAmount.ToString("N2");
    #endregion
}


public class InvoiceItem
{
    /// <summary>
    /// Number of decimal places Amount is rounded to on read.
    /// </summary>
    private const int Decimals = 2;

    private decimal _amount;

    public string Name { get; set; }
    public string Description { get; set; }
    public decimal Quantity { get; set; }
    public string Unit { get; set; }
    public decimal Price { get; set; }
    public string ConnectWiseProductId { get; set; }
    public string PriceStr => Price.ToString("N2", CultureInfo.CurrentCulture);

    public decimal Amount
    {
        // The raw value is kept and rounded only on read, using Math.Round's default banker's
        // rounding: 2.345 becomes 2.34 and 2.355 becomes 2.36.
        get => Math.Round(_amount, Decimals);
        set => _amount = value;
    }
    public string AmountStr => Amount.ToString("N2", CultureInfo.CurrentCulture);
    public DateTime? StartDateTime { get; set; }
    public DateTime? EndDateTime { get; set; }
    /// <summary>
    /// Start and end dates are joined with "-"; a missing start yields text beginning with "-", and
    /// a missing end yields only the start date.
    /// </summary>
    public string DateStr => (StartDateTime.HasValue ? StartDateTime.Value.ToString("d", CultureInfo.CurrentCulture) : string.Empty)
        + (EndDateTime.HasValue ? "-" + EndDateTime.Value.ToString("d", CultureInfo.CurrentCulture) : string.Empty);

    /// <summary>
    /// Uses the default DateTime format with an HTML line break between the values; a null date
    /// prints as an empty string.
    /// </summary>
    public string DateTimeStr => $"{StartDateTime}-<br/>{EndDateTime}";
    public int TransactionId { get; set; }
};


public class InvoicePaymentItem
{
    public string TransactionTypeName { get; set; }
    public string TransactionReferenceId { get; set; }
    public decimal Amount { get; set; }
    public string AmountStr => Amount.ToString("N2");
    public DateTime CreatedAt { get; set; }
    public string DateStr => CreatedAt.ToString("d");
}
