/*
 * View models for an account statement document: a header with customer, date and end balance,
 * plus invoice and payment lines, each exposing preformatted strings for a template. Column totals
 * are computed on read from the item lists, so they always reflect the current lists. A static
 * method returns a fully populated statement with fixed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;


namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;

public class AccountStatementViewModel
{
    public UserInfo Customer { get; set; }
    
    public int SubscriptionId { get; set; }
    
    public string ProductName { get; set; }
    
    public DateTime Date { get; set; }
    /// <summary>
    /// "d" is the short date pattern of the current culture, so the text varies with the thread's
    /// culture.
    /// </summary>
    public string DateStr => Date.ToString("d");

    public decimal EndBalance { get; set; }
    public string EndBalanceStr => EndBalance.ToString("N2");

    public List<AccountStatementItem> Invoices { get; set; }
    public List<AccountStatementItem> Payments { get; set; }

    #region Constructors

    /// <summary>
    /// Both lists start empty so the Sum-based totals return "0.00" instead of throwing when no
    /// items are added.
    /// </summary>
    public AccountStatementViewModel()
    {
        Invoices = new List<AccountStatementItem>();
        Payments = new List<AccountStatementItem>();
    }

    #endregion

    /// <summary>
    /// Sums the raw amounts; with the three invoices built below, 80.52 + 180.00 + 172.52 gives
    /// 433.04, and the unpaid total is 80.52 + 180.00 + 80.52 = 341.04.
    /// </summary>
    public string InvoicesAmountSumStr => Invoices.Sum(i => i.Amount).ToString("N2");
    public string InvoicesUnpaidSumStr => Invoices.Sum(i => i.Unpaid).ToString("N2");

    /// <summary>
    /// Payments are summed by absolute value because payment lines carry negative amounts; for the
    /// payments built below, 31.47 + 40.00 + 10.00 + 950.00 + 30.92 + 20.00 gives 1,082.39 (N2 adds
    /// group separators).
    /// </summary>
    public string PaymentsSumStr => Payments.Sum(i => Math.Abs(i.Amount)).ToString("N2");
    /// <summary>
    /// Also absolute values, so a negative unpaid amount still adds to the total; in the values
    /// below only 31.47, 950.00 and 30.92 are non-zero, giving 1,012.39.
    /// </summary>
    public string PaymentsNotAppliedSumStr => Payments.Sum(i => Math.Abs(i.Unpaid)).ToString("N2");


    /// <summary>
    /// Returns a statement built entirely from literal values; Customer is left null and EndBalance
    /// is set directly rather than derived from the lines.
    /// </summary>
    public static AccountStatementViewModel GetAccountStatementFake()
    {
        return new AccountStatementViewModel
        {
            Date = DateTime.Today,
            EndBalance = 2340.00M,
            Invoices = new List<AccountStatementItem>
            {
                new AccountStatementItem
                {
                    // DateStr is set as text, so these lines bypass the Date property and print
                    // the string as given.
                    InvoiceNo = "2314",
                    DateStr = "10/9/2018 11:03:59 AM",
                    SubscriptionProducts = "Main Hosting Plan. Azure CSP",
                    TransactionIDCheckNumber = "",
                    Type = "Invoice",
                    PaymentProfile = "",
                    Comment = "sm org 01, 2018-Sep",
                    Amount = 80.52M,
                    Unpaid = 80.52M
                },
                new AccountStatementItem
                {
                    InvoiceNo = "2313",
                    DateStr = "10/9/2018 11:03:59 AM",
                    SubscriptionProducts = "Main Hosting Plan. Azure CSP",
                    TransactionIDCheckNumber = "",
                    Type = "Invoice",
                    PaymentProfile = "",
                    Comment = "sm org 01, 2018-Aug",
                    Amount = 180.00M,
                    Unpaid = 180.00M
                },
                new AccountStatementItem
                {
                    InvoiceNo = "2312",
                    DateStr = "10/9/2018 11:03:59 AM",
                    SubscriptionProducts = "Main Hosting Plan. Azure CSP",
                    TransactionIDCheckNumber = "",
                    Type = "Invoice",
                    PaymentProfile = "",
                    Comment = "sm org 01, 2018-Jul",
                    Amount = 172.52M,
                    Unpaid = 80.52M
                },
            },
            Payments = new List<AccountStatementItem>
            {
                new AccountStatementItem
                {
                    InvoiceNo = "2315",
                    DateStr = "10/9/2018 11:03:59 AM",
                    SubscriptionProducts = "Main Hosting Plan. Azure CSP",
                    TransactionIDCheckNumber = "",
                    Type = "Invoice",
                    PaymentProfile = "",
                    Comment = "sm org 01, 2018-Oct",
                    Amount = 31.47M,
                    Unpaid = 31.47M
                },
                new AccountStatementItem
                {
                    InvoiceNo = "",
                    DateStr = "10/9/2018 11:32:09 AM",
                    SubscriptionProducts = "Main Hosting Plan",
                    TransactionIDCheckNumber = "60109698820",
                    Type = "Offline Payment",
                    PaymentProfile = "Jane Sample, Card Number: XXXXXXXXXXXX3645",
                    Comment = "Payment with Credit card Invoices: 2296,2297,2298,2299,2300,2301,2302,2303,2304,2305",
                    Amount = -40.00M,
                    Unpaid = 0M
                },
                new AccountStatementItem
                {
                    InvoiceNo = "",
                    DateStr = "10/9/2018 11:23:25 AM",
                    SubscriptionProducts = "Main Hosting Plan.",
                    TransactionIDCheckNumber = "0011",
                    Type = "Check",
                    PaymentProfile = "",
                    Comment = "payment Invoices: 2294,2295,2296",
                    Amount = -10.00M,
                    Unpaid = 0M
                },
                new AccountStatementItem
                {
                    InvoiceNo = "2317",
                    DateStr = "10/11/2018 12:00:24 PM",
                    SubscriptionProducts = "Main Hosting Plan",
                    TransactionIDCheckNumber = "",
                    Type = "Invoice",
                    PaymentProfile = "",
                    Comment = "",
                    Amount = 950.00M,
                    Unpaid = 950.00M
                },
                new AccountStatementItem
                {
                    InvoiceNo = "2316",
                    DateStr = "10/11/2018 12:00:26 PM",
                    SubscriptionProducts = "Main Hosting Plan. Azure CSP",
                    TransactionIDCheckNumber = "",
                    Type = "Invoice",
                    PaymentProfile = "",
                    Comment = "sm org 01, 2018-Oct",
                    Amount = 30.92M,
                    Unpaid = 30.92M
                },
                new AccountStatementItem
                {
                    InvoiceNo = "",
                    DateStr = "10/9/2018 11:23:25 AM",
                    SubscriptionProducts = "Main Hosting Plan.",
                    TransactionIDCheckNumber = "60109859152",
                    Type = "Offline Payment",
                    PaymentProfile = "",
                    Comment = "payment Invoices: 2305",
                    Amount = -20.00M,
                    Unpaid = 0M
                }
            }
        };
    }
}

/// <summary>
/// One row of a statement, used both for invoices and for payments.
/// </summary>
public class AccountStatementItem
{
    /// <summary>
    /// Backing field for an explicit date text; when unset, DateStr falls back to Date.
    /// </summary>
    private string _dateStr;

    #region Constructors

    public AccountStatementItem() { }

    /// <summary>
    /// Builds a new row from the values of item; item must not be null.
    /// </summary>
    public AccountStatementItem(AccountStatementItem item)
    {
        Id = item.Id;
        InvoiceNo = item.InvoiceNo;
        Date = item.Date;
        SubscriptionProducts = item.SubscriptionProducts;
        TransactionIDCheckNumber = item.TransactionIDCheckNumber;
        Type = item.Type;
        PaymentProfile = item.PaymentProfile;
        Comment = item.Comment;
        Amount = item.Amount;
        Unpaid = item.Unpaid;
    }

    #endregion

    public int Id { get; set; }
    public string InvoiceNo { get; set; }
    public DateTime Date { get; set; }
    /// <summary>
    /// Returns the explicit text if one was set, otherwise Date in the default DateTime format of
    /// the current culture, which includes the time.
    /// </summary>
    public string DateStr { get => _dateStr ?? Date.ToString(); set => _dateStr = value; }
    public string SubscriptionProducts { get; set; }
    public string TransactionIDCheckNumber { get; set; }
    public string Type { get; set; }
    public string PaymentProfile { get; set; }
    public string Comment { get; set; }
    public decimal Amount { get; set; }
    public decimal Unpaid { get; set; }
    /// <summary>
    /// Shown without sign, so a payment of -40.00 prints as "40.00"; UnpaidStr keeps its sign.
    /// </summary>
    public string AmountStr => Math.Abs(Amount).ToString("N2");
    public string UnpaidStr => Unpaid.ToString("N2");
}
