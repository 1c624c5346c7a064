/*
 * Builds receivables data from the ecommerce tables: a per-user balance report with aging totals,
 * lists of unpaid, paid and past-due invoices, and the payments, charges and opening balance for
 * one user's account statement. The balance report adds up signed amounts across three tables. It
 * then enriches each user row with unapplied payments and with aging sums taken from a single
 * GetNotPaidInvoices result. The per-user, per-subscription and past-due invoice lookups each
 * re-run GetNotPaidInvoices and filter it in memory. The statement methods run raw SQL on the
 * caller's UnitOfWork transaction through SqlHelper.
 */
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
    using System;
    using global::System.Collections.Generic;
    using global::System.Data;
    using global::System.Linq;
    using Base.Ecommerce;
    using Code.Common;
    using Code.Common.OfflineDocuments.Models;

    public partial class EcommerceDataProvider : DataProviderBase
    {
        /// <summary>
        /// A user gets a row only if they have at least one row in EcTransactions,
        /// EcPaymentProfileTransactions or subscription-less EcInvoices. CurrentBalance is the
        /// plain sum of all those amounts.
        /// </summary>
        public List<BalanceReportItem> GetBalanceReport()
        {
            var currentBalanceSql = @"
                SELECT 
	                UserId
	                ,Sum(Amount) as CurrentBalance
                FROM (
	                SELECT UserId, Amount FROM EcTransactions
	                UNION ALL SELECT UserId, Amount FROM EcPaymentProfileTransactions
	                UNION ALL SELECT UserId, Amount FROM EcInvoices WHERE SubscriptionId IS NULL
	                ) T
                GROUP BY UserId
            ";

            var report = new SqlCommandBuilder()
                .GetCommand(currentBalanceSql)
                .All<BalanceReportItem>(ConnectionString)
                .ToList();

            // execute requests with Enumerable.Sum:
            var user_invoices = GetNotPaidInvoices();
            // Unpaid invoices are loaded once before the loop, but
            // GetTransactionsDataSourceFromDate is called once for each report row.
            foreach (var reportItem in report)
            {
                // Keeps only non-invoice items with an outstanding remainder. For example, two
                // payments with Unpaid 10 and 5 give NotAppliedPayments of 15.
                IEnumerable<AccountStatementItem> transactions = GetTransactionsDataSourceFromDate(reportItem.UserId).Where(t => t.Type != "Invoice" && t.Unpaid>0);
                reportItem.NotAppliedPayments = transactions.Sum(i => i.Unpaid);


                // Narrows the shared unpaid-invoice list to this user, so each aging bucket below
                // sums only this user's invoices.
                List<EcInvoiceExtended> invoices = user_invoices.Where(invoice => invoice.UserId == reportItem.UserId).ToList();

                // Sum over nullable values skips invoices whose UnpaidAmount is null and yields 0
                // for an empty bucket. For example, flagged invoices with 100 and null unpaid give
                // 100.
                var sum = invoices.Where(invoice => invoice.Is30DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                if (sum != null)
                    reportItem.InvoicesAmount30DayPastDue = sum.Value;

                sum = invoices.Where(invoice => invoice.Is60DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                if (sum != null)
                    reportItem.InvoicesAmount60DayPastDue = sum.Value;

                sum = invoices.Where(invoice => invoice.Is90DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                if (sum != null)
                    reportItem.InvoicesAmount90DayPastDue = sum.Value;

                sum = invoices.Where(invoice => invoice.Is120DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                if (sum != null)
                    reportItem.InvoicesAmount120DayPastDue = sum.Value;
            }

            return report;
        }

        public List<EcInvoiceExtended> GetNotPaidInvoices()
        {
            // An invoice is returned when it still has an unpaid amount, or has no subscription and
            // no unpaid amount recorded; fully paid invoices are left out. SubscriptionId is reported as the
            // parent subscription when one exists, so child subscriptions group under their
            // parent.
            var sql = @"
            SELECT EcInvoices.Id, EcInvoices.UserId, 
	            isnull(EcSubscriptions.ParentId, EcSubscriptions.Id) as SubscriptionId, 
	            EcInvoices.CreatedAt, EcInvoices.IsAzure, EcInvoices.Amount, EcInvoices.UnpaidAmount, EcInvoices.Comment
            FROM EcInvoices
	            left outer join EcSubscriptions on EcInvoices.SubscriptionId = EcSubscriptions.Id
            WHERE (SubscriptionId IS NULL AND UnpaidAmount IS NULL)
	            OR UnpaidAmount > 0
            ";

            // Runs the full query on every call, so the per-user and per-subscription helpers
            // below reload every unpaid invoice before filtering.
            return new SqlCommandBuilder()
                .GetCommand(sql)
                .All<EcInvoiceExtended>(ConnectionString)
                .ToList();
        }

        public EcInvoiceExtended[] GetNotPaidInvoicesForUser(int userId)
        {
            // Filtering happens in memory on the complete unpaid-invoice list.
            return GetNotPaidInvoices().Where(pi => pi.UserId == userId).ToArray();
        }

        public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId)
        {
            // SubscriptionId here is the parent id when one exists, so passing a parent
            // subscription id also matches invoices of its child subscriptions.
            return GetNotPaidInvoices().Where(pi => pi.UserId == userId && pi.SubscriptionId == subscriptionId).ToArray();
        }


        /// <summary>
        /// Rows with a null UnpaidAmount never match "= 0" in SQL and are left out. SubscriptionId
        /// is the invoice's own column, not mapped to a parent as in GetNotPaidInvoices.
        /// </summary>
        public List<EcInvoiceExtended> GetPaidInvoices()
        {
            var sql = @"
                SELECT Id, UserId, SubscriptionId, CreatedAt, IsAzure, Amount, UnpaidAmount, Comment
                FROM EcInvoices
                WHERE UnpaidAmount = 0
            ";

            return new SqlCommandBuilder()
                .GetCommand(sql)
                .All<EcInvoiceExtended>(ConnectionString)
                .ToList();
        }

        /// <summary>
        /// A userId of 0 means all users.
        /// </summary>
        public List<EcInvoiceExtended> GetPastDueInvoices(int daysPastDue, int userId = 0)
        {
            var invoices = GetNotPaidInvoices().Where(invoice => userId == 0 || invoice.UserId == userId);            
            // Any daysPastDue other than 30, 60, 90 or 120 returns every unpaid invoice for the
            // user filter, the same as 0.
            switch (daysPastDue)
            {
                case 30:
                    return invoices.Where(invoice => invoice.Is30DaysPastDue).ToList();
                case 60:
                    return invoices.Where(invoice => invoice.Is60DaysPastDue).ToList();
                case 90:
                    return invoices.Where(invoice => invoice.Is90DaysPastDue).ToList();
                case 120:
                    return invoices.Where(invoice => invoice.Is120DaysPastDue).ToList();
                case 0:
                    return invoices.ToList();
                default:
                    return invoices.ToList();
            }
        }

        /// <summary>
        /// Covers the half-open range from dateFrom up to but not including dateTo. Amount is
        /// returned negated relative to the stored value.
        /// </summary>
        public List<AccountStatementPayment> GetAccountStatePayments(int userId, DateTime dateFrom, DateTime dateTo, UnitOfWork unitOfWork)
        {
            var payments = new List<AccountStatementPayment>();

            // The prepended declarations must come first because they define the
            // @EcPaymentProfiles table that both halves join. The two halves map TransactionType
            // codes to labels differently: type 1 is 'Refund' in EcTransactions but 'Payment' in
            // EcPaymentProfileTransactions. UNION, not UNION ALL, drops identical rows. The first
            // half excludes type 2, state 2 and profiles with a CreditAccountName, and the second
            // half excludes type 0.
            var reader = SqlHelper.ExecuteDataset(unitOfWork.Transaction, CommandType.Text, @"
                    " + GetDeclarationsForEcPaymentProfilesDecrypted() + @"
                    SELECT t.id, t.UserId, -t.Amount AS Amount, t.CreatedAt, pp.BankName, pp.AccountNumber, pp.CardNumber, pp.FirstName, pp.LastName
	                , CASE 
		                WHEN TransactionType=0 THEN 'Payment' 
		                WHEN TransactionType=1 THEN 'Refund' 
		                WHEN TransactionType=3 THEN 'AdjustmentDebit' 
		                WHEN TransactionType=4 THEN 'OfflinePayment' 
		                WHEN TransactionType=7 THEN 'AdjustmentCredit' 
		                ELSE '' 
		                END AS PaymentType
                    FROM EcTransactions t
	                    JOIN @EcPaymentProfiles pp ON pp.Id = t.PaymentProfileId
                    WHERE t.UserId=@UserId
	                    AND t.CreatedAt >= @DateFrom AND t.CreatedAt < @DateTo
	                    AND TransactionType <> 2
                        AND TransactionState <> 2
	                    AND pp.CreditAccountName IS NULL
                    UNION SELECT t.id, t.UserId, -t.Amount AS Amount, t.CreatedAt, pp.BankName, pp.AccountNumber, pp.CardNumber, pp.FirstName, pp.LastName
	                , CASE 
		                WHEN TransactionType=1 THEN 'Payment' 
		                WHEN TransactionType=2 THEN 'OfflinePayment' 
		                WHEN TransactionType=3 THEN 'AdjustmentDebit' 
		                WHEN TransactionType=4 THEN 'AdjustmentCredit' 
		                ELSE '' 
		                END AS PaymentType
                    FROM EcPaymentProfileTransactions t 
	                    JOIN @EcPaymentProfiles pp ON t.TransactionPaymentProfileId=pp.Id
                    WHERE t.UserId=@UserId
	                    AND t.CreatedAt >= @DateFrom AND t.CreatedAt < @DateTo
	                    AND t.TransactionType <> 0
                    ",
                new SqlParameter("@UserId", userId),
                new SqlParameter("@DateFrom", dateFrom),
                new SqlParameter("@DateTo", dateTo));

            // Only the first result table is mapped. Columns fill AccountStatementPayment objects
            // through the data view.
            ObjectUtils.FillCollectionFromDataView(payments, reader.Tables[0].DefaultView);
            return payments;
        }

        /// <summary>
        /// Charges are EcTransactions of type 2 with a positive amount in the same half-open date
        /// range. The inner joins drop transactions that lack a subscription or package data. The
        /// left joins keep charges without an invoice item, and a transaction with several invoice
        /// items yields one row per item. IsAzure falls back to 0 when no invoice is linked.
        /// </summary>
        public List<AccountStatementCharge> GetAccountStateCharges(int userId, DateTime dateFrom, DateTime dateTo, UnitOfWork unitOfWork)
        {
            var charges = new List<AccountStatementCharge>();

            var reader = SqlHelper.ExecuteDataset(unitOfWork.Transaction, CommandType.Text, @"
                    SELECT t.Id, t.UserId, t.Amount, t.SubscriptionId, t.CreatedAt
	                    , spd.PackagePlanName, spd.PackagePlanDescription
	                    , '' AS AddonComment
						, spd.PackageAddonPlanName AS AddonPlanName, spd.PackageAddonPlanDescription AS AddonPlanDescription
	                    , ISNULL(i.IsAzure, 0) AS IsAzure
	                    , i.Id AS InvoiceId
	                    , ai.Id AS AzureInvoiceId
	                    , ii.Quantity
                    FROM EcTransactions t
	                    JOIN EcSubscriptions s ON t.SubscriptionId = s.Id
						JOIN EcSubscriptionsPackageData spd ON s.Id = spd.SubscriptionId
	                    LEFT OUTER JOIN EcInvoiceItems ii ON t.Id = ii.TransactionId
	                    LEFT OUTER JOIN EcInvoices i ON ii.InvoiceId = i.Id
	                    LEFT OUTER JOIN AzureEcInvoices ai ON i.Id = ai.EcInvoiceId
                    WHERE  t.UserId=@UserId
	                    AND t.CreatedAt >= @DateFrom AND t.CreatedAt < @DateTo
	                    AND t.TransactionType = 2
	                    AND t.Amount > 0
                    ",
                new SqlParameter("@UserId", userId),
                new SqlParameter("@DateFrom", dateFrom),
                new SqlParameter("@DateTo", dateTo));

            ObjectUtils.FillCollectionFromDataView(charges, reader.Tables[0].DefaultView);

            // Each charge linked to an Azure invoice triggers a separate lookup through
            // _azureDataProvider. Charges without one keep AzureEcInvoice unset.
            foreach (var charge in charges)
            {
                if (charge.AzureInvoiceId.HasValue)
                {
                    charge.AzureEcInvoice = _azureDataProvider.GetAzureEcInvoice(charge.AzureInvoiceId.Value);
                }
            }

            return charges;
        }

        /// <summary>
        /// Sums both transaction tables strictly before onDate, leaving invoices out, unlike the
        /// CurrentBalance in GetBalanceReport. For example, earlier amounts of 50 and -20 give 30.
        /// </summary>
        public decimal GetAccountStateBalance(int userId, DateTime onDate, UnitOfWork unitOfWork)
        {
            var obj = SqlHelper.ExecuteScalar(unitOfWork.Transaction, CommandType.Text, @"
                SELECT 
	                Sum(Amount) as CurrentBalance
                FROM (
	                SELECT UserId, Amount FROM EcTransactions
                    WHERE CreatedAt < @OnDate AND UserId=@UserId
	                UNION ALL SELECT UserId, Amount FROM EcPaymentProfileTransactions
                    WHERE CreatedAt < @OnDate AND UserId=@UserId
	                ) T
                ", new SqlParameter("@UserId", userId), new SqlParameter("@OnDate", onDate));

            // SUM over no matching rows returns NULL, which arrives as DBNull, so a user with no
            // earlier activity gets 0.
            if (obj != DBNull.Value)
                return (decimal)obj;

            return 0;
        }
    }
}
