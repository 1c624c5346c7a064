/*
 * View models for a payment receipt: one payment with its amount, reference and any overpayment,
 * plus the invoices it was applied to, each with preformatted strings for a template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;

public class PaymentReceipt
{
    #region Constructors

    /// <summary>
    /// The item list starts empty so TotalPaymentItemsAmount is zero rather than throwing when
    /// nothing was applied.
    /// </summary>
    public PaymentReceipt()
    {
        PaymentItems = new List<ReceiptPaymentItem>();
    }

    #endregion
    
    public UserInfo Customer { get; set; }

    public DateTime Date { get; set; }
    public string DateStr => Date.ToString("d");

    public decimal Amount { get; set; }
    public string AmountStr => Amount.ToString("N2");

    public string TransactionTypeName { get; set; }
    public string TransactionReferenceId { get; set; }

    public List<ReceiptPaymentItem> PaymentItems { get; set; }
    

    public decimal OverpaymentAmount { get; set; }
    public string OverpaymentAmountStr => OverpaymentAmount.ToString("N2");

    /// <summary>
    /// Sums the amounts applied to each invoice; it is not checked against Amount or
    /// OverpaymentAmount.
    /// </summary>
    public decimal TotalPaymentItemsAmount => PaymentItems.Sum(item => item.Amount);
    public string TotalPaymentItemsAmountStr => TotalPaymentItemsAmount.ToString("N2");
}


/// <summary>
/// One invoice the payment was applied to: the invoice's own amount and the part of the payment
/// applied to it.
/// </summary>
public class ReceiptPaymentItem
{
    public string InvoiceId { get; set; }
    public decimal InvoiceAmount { get; set; }
    public string InvoiceAmountStr => InvoiceAmount.ToString("N2");

    public DateTime CreatedAt { get; set; }
    public string DateStr => CreatedAt.ToString("d");

    public decimal Amount { get; set; }
    public string AmountStr => Amount.ToString("N2");
};
