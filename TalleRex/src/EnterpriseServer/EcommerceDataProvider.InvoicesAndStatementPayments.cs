/*
 * Reads billing data for reports and statements: file name and size, per-user balances with
 * past-due buckets, paid and unpaid invoice lists, and statement payment rows. The balance report
 * and the per-user, per-subscription and past-due lists all build on GetNotPaidInvoices and filter
 * its results in memory. Statement payments run inside the caller's UnitOfWork transaction, while
 * the other queries open their own connection from ConnectionString.
 */
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Data;
using Microsoft.ApplicationBlocks.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// Returns null when no Files row matches the id.
        /// </summary>
        public BrilalinFileInfo GetFileNameSize(int id)
        {
            // Size estimates the decoded byte count from the Base64 length, since every 4 Base64
            // characters encode 3 bytes. For example, 400 characters give 400*3/4 = 300.
            using(var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, "SELECT Name, DATALENGTH(Base64)*3/4 as Size FROM Files WHERE FileId=@id", new SqlParameter("id", id)))
            {
                if (reader.Read())
                {
                    return new BrilalinFileInfo()
                    {
                        FileId = id,
                        Name = reader["Name"].ToString(),
                        Size = (int) reader["Size"]
                    };
                }
            }

            return null;
        }

        public List<BalanceReportItem> GetBalanceReport()
        {
            // Balance is the sum of Amount across transactions, payment-profile transactions and
            // subscription-less invoices. UNION ALL keeps rows with equal values, so no amounts
            // are lost.
            var query = @"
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

            var result = new SqlCommandBuilder().GetCommand(query).All<BalanceReportItem>(ConnectionString).ToList();

            // Unpaid invoices are loaded once for all users and filtered per user inside the loop.
            // Transaction data is still fetched once per report row.
            var invoices = GetNotPaidInvoices();
            foreach (var reportItem in result)
            {
                // Only non-invoice rows with an unpaid remainder count as payments not yet
                // applied.
                var userNotAppliedPayments = GetTransactionsDataSourceFromDate(reportItem.UserId).Where(t => t.Type != "Invoice" && t.Unpaid > 0);
                reportItem.NotAppliedPayments = userNotAppliedPayments.Sum(i => i.Unpaid);
            
                var userInvoices = invoices.Where(invoice => invoice.UserId == reportItem.UserId).ToList();
                decimal? amount = userInvoices.Where(invoice => invoice.Is30DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                if (amount.HasValue) reportItem.InvoicesAmount30DayPastDue = amount.Value;
                amount = userInvoices.Where(invoice => invoice.Is60DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                if (amount.HasValue) reportItem.InvoicesAmount60DayPastDue = amount.Value;
                amount = userInvoices.Where(invoice => invoice.Is90DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                if (amount.HasValue) reportItem.InvoicesAmount90DayPastDue = amount.Value;
                amount = userInvoices.Where(invoice => invoice.Is120DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                if (amount.HasValue) reportItem.InvoicesAmount120DayPastDue = amount.Value;
            }

            return result;
        }

        public List<EcInvoiceExtended> GetNotPaidInvoices()
        {
            // Invoices on a child subscription report the parent's id, through isnull(ParentId,
            // Id). Subscription-less invoices are returned even when fully paid. The WHERE clause
            // reads a table column, because SELECT aliases are not visible in WHERE.
            const string query = 
                @"
            SELECT EcInvoices.Id, EcInvoices.UserId, 
	            isnull(EcSubscriptions.ParentId, EcSubscriptions.Id) as SubscriptionId, 
	            EcInvoices.CreatedAt, EcInvoices.IsAzure, EcInvoices.Amount, EcInvoices.UnpaidAmount, EcInvoices.Comment
            FROM EcInvoices
	            left outer join EcSubscriptions on EcInvoices.SubscriptionId = EcSubscriptions.Id
            WHERE SubscriptionId IS NULL
	            OR UnpaidAmount > 0
            ";
            return new SqlCommandBuilder().GetCommand(query).All<EcInvoiceExtended>(ConnectionString).ToList();
        }

        public EcInvoiceExtended[] GetNotPaidInvoicesForUser(int userId)
        {
            // Loads every unpaid invoice and filters by user in memory.
            return GetNotPaidInvoices().Where(pi => pi.UserId == userId).ToArray();
        }

        public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId)
        {
            // subscriptionId is compared with the rolled-up parent id, so a child subscription's
            // invoices match its parent's id.
            return GetNotPaidInvoices().Where(pi => pi.UserId == userId && pi.SubscriptionId == subscriptionId).ToArray();
        }

        public List<EcInvoiceExtended> GetPaidInvoices()
        {
            string query =
                @"
                SELECT Id, UserId, SubscriptionId, CreatedAt, IsAzure, Amount, UnpaidAmount, Comment
                FROM EcInvoices
                WHERE UnpaidAmount = 0
            ";
            return new SqlCommandBuilder().GetCommand(query).All<EcInvoiceExtended>(ConnectionString).ToList();
        }

        public List<EcInvoiceExtended> GetPastDueInvoices(int daysPastDue, int userId = 0)
        {
            // A userId of 0 means all users.
            var notPaidInvoices = GetNotPaidInvoices().Where(invoice => userId == 0 || invoice.UserId == userId);

            // Any value other than 30, 60, 90 or 120 returns every unpaid invoice. For example, 45
            // returns the same list as 0.
            switch (daysPastDue)
            {
                case 30:
                    return notPaidInvoices.Where(invoice => invoice.Is30DaysPastDue).ToList();

                case 60:
                    return notPaidInvoices.Where(invoice => invoice.Is60DaysPastDue).ToList();

                case 90:
                    return notPaidInvoices.Where(invoice => invoice.Is90DaysPastDue).ToList();

                case 120:
                    return notPaidInvoices.Where(invoice => invoice.Is120DaysPastDue).ToList();

                case 0:
                    return notPaidInvoices.ToList();

                default:
                    return notPaidInvoices.ToList();
            }
        }
        public List<AccountStatementPayment> GetAccountStatePayments(int userId, DateTime dateFrom, DateTime dateTo, UnitOfWork unitOfWork)
        {
            var list = new List<AccountStatementPayment>();

            // The query runs on the unit of work's transaction, so it sees that transaction's
            // uncommitted changes. The prepended declarations must define the @EcPaymentProfiles
            // table variable that both joins read.
            var ds = SqlHelper.ExecuteDataset(unitOfWork.Transaction, CommandType.Text,
                $@"
                    {GetDeclarationsForEcPaymentProfilesDecrypted()}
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
                new SqlParameter("@DateTo", dateTo)
                );

            // Only the first result table is read into the list.
            ObjectUtils.FillCollectionFromDataView<AccountStatementPayment>(list, ds.Tables[0].DefaultView);
            return list;
        }
    }
}
