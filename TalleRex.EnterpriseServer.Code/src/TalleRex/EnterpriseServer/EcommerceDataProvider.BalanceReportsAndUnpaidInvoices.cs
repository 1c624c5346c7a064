/*
 * Builds receivables data for the ecommerce layer: per-user balances split into past-due buckets,
 * lists of unpaid and paid invoices, and the payments, charges and opening balance for an account
 * statement. GetBalanceReport sums signed amounts per user from three tables in SQL, then sorts
 * each user's unpaid invoices from GetNotPaidInvoices into 30/60/90/120-day buckets in memory. The
 * statement methods run on the caller's UnitOfWork transaction through SqlHelper, while the report
 * and invoice queries use ConnectionString. The per-user, per-subscription and past-due lookups
 * each load all users' unpaid invoices and then filter them in memory.
 */
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Providers.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.DocumentsDataProvider.Documents;
using TalleRex.EnterpriseServer.Code.Common.DocumentsDataProvider.Models.Statement;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Documents;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Data;
using TalleRex.EnterpriseServer.Base.Ecommerce.Documents;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// Produces one item per user, with CurrentBalance, not-applied payments and four past-due
        /// totals filled in, by combining one SQL aggregate with two in-memory passes over
        /// transactions and unpaid invoices.
        /// </summary>
        public List<BalanceReportItem> GetBalanceReport()
        {
            List<BalanceReportItem> r = new List<BalanceReportItem>
            {
                new BalanceReportItem
                {
                    UserId = 1
                    ,Company = "Company 1"
                    ,Name = "Firstname1 SecondName"
                    ,UserName = "Customer1"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount60DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 2
                    ,Company = "Company 2"
                    ,Name = "Firstname2 SecondName"
                    ,UserName = "Customer2"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -300
                    ,InvoicesAmount60DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 3
                    ,Company = "Company 3"
                    ,Name = "Firstname3 SecondName"
                    ,UserName = "Customer3"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -100
                    ,InvoicesAmount30DayPastDue = -100
                }
                ,
                new BalanceReportItem
                {
                    UserId = 4
                    ,Company = "Company 4"
                    ,Name = "Firstname4 SecondName"
                    ,UserName = "Customer4"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -50
                    ,InvoicesAmount90DayPastDue = -50
                }
                ,
                new BalanceReportItem
                {
                    UserId = 5
                    ,Company = "Company 5"
                    ,Name = "Firstname5 SecondName"
                    ,UserName = "Customer5"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -60
                    ,InvoicesAmount120DayPastDue = -60
                }
                ,
                new BalanceReportItem
                {
                    UserId = 6
                    ,Company = "Company 6"
                    ,Name = "Firstname6 SecondName"
                    ,UserName = "Customer6"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -70
                    ,InvoicesAmount30DayPastDue = -70
                }
                ,
                new BalanceReportItem
                {
                    UserId = 7
                    ,Company = "Company 7"
                    ,Name = "Firstname7 SecondName"
                    ,UserName = "Customer7"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount60DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 8
                    ,Company = "Company 8"
                    ,Name = "Firstname8 SecondName"
                    ,UserName = "Customer8"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount120DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 9
                    ,Company = "Company 9"
                    ,Name = "Firstname9 SecondName"
                    ,UserName = "Customer9"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount90DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 10
                    ,Company = "Company 10"
                    ,Name = "Firstname10 SecondName"
                    ,UserName = "Customer10"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount60DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 11
                    ,Company = "Company 11"
                    ,Name = "Firstname11 SecondName"
                    ,UserName = "Customer11"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount90DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 12
                    ,Company = "Company 12"
                    ,Name = "Firstname12 SecondName"
                    ,UserName = "Customer12"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount90DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 13
                    ,Company = "Company 13"
                    ,Name = "Firstname13 SecondName"
                    ,UserName = "Customer13"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount30DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 14
                    ,Company = "Company 14"
                    ,Name = "Firstname14 SecondName"
                    ,UserName = "Customer14"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount120DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 15
                    ,Company = "Company 15"
                    ,Name = "Firstname15 SecondName"
                    ,UserName = "Customer15"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount120DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 16
                    ,Company = "Company 16"
                    ,Name = "Firstname16 SecondName"
                    ,UserName = "Customer16"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount60DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 17
                    ,Company = "Company 17"
                    ,Name = "Firstname17 SecondName"
                    ,UserName = "Customer17"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount60DayPastDue = -200
                }
                ,
                new BalanceReportItem
                {
                    UserId = 18
                    ,Company = "Company 18"
                    ,Name = "Firstname18 SecondName"
                    ,UserName = "Customer18"
                    ,Phone = "123 4567890"
                    ,CurrentBalance = -200
                    ,InvoicesAmount60DayPastDue = -200
                }
            };

// UNION ALL keeps duplicate rows, so two equal amounts for one user both count, and only invoices
// without a subscription contribute; for example, transactions of -100 and +40 plus a
// subscription-less invoice of -60 give CurrentBalance -120.
string q = @"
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
            // Only UserId and CurrentBalance come from the query; every other field of each item
            // keeps its default until the loop below sets it.
            r = new SqlCommandBuilder().GetCommand(q).All<BalanceReportItem>(ConnectionString).ToList();
            // All users' unpaid invoices are loaded once here and filtered per user inside the
            // loop, instead of being queried once per user.
            List<EcInvoiceExtended> invoices = GetNotPaidInvoices();
            // The loop walks the query result, so a user with unpaid invoices but no row in any of
            // the three summed tables never appears in the report.
            foreach (BalanceReportItem reportItem in r)
            {
                //get payments not applyed to any invoice
                var transactions = Singleton<EcommerceDataProvider>.Inst.GetTransactionsDataSourceFromDate(reportItem.UserId).Where(t => (t.Type != "Invoice") && t.Unpaid > 0);
                // Each transaction contributes its Unpaid value; transactions of type "Invoice"
                // and those with nothing left unpaid are excluded, so a user with no such
                // transactions gets 0.
                reportItem.NotAppliedPayments = transactions.Sum(i => i.Unpaid);

                //30DayPastDue
                List<EcInvoiceExtended> itemInvoices = invoices.Where(invoice => invoice.UserId == reportItem.UserId).ToList();
	            // The four buckets are filtered separately, so an invoice whose flags mark it for
	            // more than one bucket is counted in each bucket that matches.
	            decimal? invoicesAmount = itemInvoices.Where(invoice => invoice.Is30DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                // A bucket is written only when the sum has a value; otherwise the field keeps
                // whatever value it already holds.
                if (invoicesAmount != null)
                    reportItem.InvoicesAmount30DayPastDue = invoicesAmount.Value;

                //60DayPastDue
	            invoicesAmount = itemInvoices.Where(invoice => invoice.Is60DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                // Same rule as the 30-day bucket, using the Is60DaysPastDue flag.
                if (invoicesAmount != null)
                    reportItem.InvoicesAmount60DayPastDue = invoicesAmount.Value;

                //90DayPastDue
	            invoicesAmount = itemInvoices.Where(invoice => invoice.Is90DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                // Same rule, using the Is90DaysPastDue flag.
                if (invoicesAmount != null)
                    reportItem.InvoicesAmount90DayPastDue = invoicesAmount.Value;

                //120DayPastDue
	            invoicesAmount = itemInvoices.Where(invoice => invoice.Is120DaysPastDue).Sum(invoice => invoice.UnpaidAmount);
                // Same rule, using the Is120DaysPastDue flag.
                if (invoicesAmount != null)
                    reportItem.InvoicesAmount120DayPastDue = invoicesAmount.Value;
            }

            return r;
		}
        /// <summary>
        /// Every wrapper below calls this method again, so each call re-reads all unpaid invoices
        /// for all users.
        /// </summary>
        public List<EcInvoiceExtended> GetNotPaidInvoices()
        {
            // Invoices with an unpaid amount above 0 are returned, and subscription-less invoices
            // whose unpaid amount is not set.
            // Invoices of a child subscription report the parent's id as SubscriptionId, so
            // callers matching on SubscriptionId group add-ons under their parent.
            string sqlQuery = @"
            SELECT EcInvoices.Id, EcInvoices.UserId, 
	            isnull(EcSubscriptions.ParentId, EcSubscriptions.Id) as SubscriptionId, 
	            EcInvoices.CreatedAt, EcInvoices.IsAzure, EcInvoices.Amount, EcInvoices.UnpaidAmount, EcInvoices.Comment
            FROM EcInvoices
	            left outer join EcSubscriptions on EcInvoices.SubscriptionId = EcSubscriptions.Id
            WHERE (SubscriptionId IS NULL AND UnpaidAmount IS NULL)
	            OR UnpaidAmount > 0
            ";

            // Each row maps onto an EcInvoiceExtended; the list is empty when no invoice matches
            // the WHERE clause.
            return new SqlCommandBuilder().GetCommand(sqlQuery).All<EcInvoiceExtended>(ConnectionString).ToList();
        }
        /// <summary>
        /// Filters all users' unpaid invoices in memory and returns an empty array when the user
        /// has none.
        /// </summary>
        public EcInvoiceExtended[] GetNotPaidInvoicesForUser(int userId)
        {
            return GetNotPaidInvoices().Where(pi => pi.UserId == userId).ToArray();
        }
        /// <summary>
        /// Invoices whose SubscriptionId is null never match, and passing a child subscription's
        /// own id finds none of its invoices, because the query reports those invoices under the
        /// parent's id.
        /// </summary>
        public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId)
        {
            return GetNotPaidInvoices().Where(pi => pi.UserId == userId && pi.SubscriptionId == subscriptionId).ToArray();
        }

        public List<EcInvoiceExtended> GetPaidInvoices()
        {
            // Rows with a NULL UnpaidAmount are left out, because NULL = 0 is not true in SQL;
            // SubscriptionId here is the raw column, not the parent id that GetNotPaidInvoices
            // reports.
            string sqlQuery = @"
                SELECT Id, UserId, SubscriptionId, CreatedAt, IsAzure, Amount, UnpaidAmount, Comment
                FROM EcInvoices
                WHERE UnpaidAmount = 0
            ";

            return new SqlCommandBuilder().GetCommand(sqlQuery).All<EcInvoiceExtended>(ConnectionString).ToList();
        }
        /// <summary>
        /// A userId of 0 means all users; a daysPastDue of 30, 60, 90 or 120 picks the matching
        /// flag, and any other value returns every unpaid invoice regardless of age, so 45 returns
        /// them all.
        /// </summary>
        public List<EcInvoiceExtended> GetPastDueInvoices(int daysPastDue, int userId = 0)
        {
			int invoice201 = 201;
			int invoice202 = 202;

			List<EcInvoiceExtended> t201202 = new List<EcInvoiceExtended>();
			t201202.Add(new EcInvoiceExtended()
			{
				Id = 1,
				CreatedAt = DateTime.Today.AddDays(-daysPastDue),
				Amount = invoice201,
				Comment = "for period apr 2017"
			});

			t201202.Add(new EcInvoiceExtended()
			{
				Id = 2,
				CreatedAt = DateTime.Today.AddDays(-daysPastDue),
				Amount = invoice201,
				Comment = "for period mar 2017"
			});

			//invoice202
			t201202.Add(new EcInvoiceExtended()
			{
				Id = 3,
				CreatedAt =  DateTime.Today.AddDays(-daysPastDue),
				Amount = invoice202,
				Comment = "for period feb 2017"
            });

            // GetNotPaidInvoices runs right away, but the user filter is deferred and only
            // evaluated when a switch branch calls ToList.
            IEnumerable<EcInvoiceExtended> userInvoices = GetNotPaidInvoices().Where(invoice => userId == 0 || invoice.UserId == userId);
            // Each branch filters on its own flag, so the result depends on how EcInvoiceExtended
            // sets those flags and not on the daysPastDue value itself.
            switch (daysPastDue)
            {
                case 30:
                    return userInvoices.Where(invoice => invoice.Is30DaysPastDue).ToList();
                case 60:
                    return userInvoices.Where(invoice => invoice.Is60DaysPastDue).ToList();
                case 90:
                    return userInvoices.Where(invoice => invoice.Is90DaysPastDue).ToList();
                case 120:
                    return userInvoices.Where(invoice => invoice.Is120DaysPastDue).ToList();
                default:
                    return userInvoices.ToList();
            }
        }
        /// <summary>
        /// Returns payment-side rows for one user in the half-open range [dateFrom, dateTo) on the
        /// caller's transaction, with Amount negated so that the stored sign is reversed in the
        /// statement.
        /// </summary>
        public List<AccountStatementPayment> GetAccountStatePayments(int userId, DateTime dateFrom, DateTime dateTo, UnitOfWork unitOfWork)
        {
            List<AccountStatementPayment> accountStatePayments = new List<AccountStatementPayment>();
			// The prepended declaration SQL has to define the @EcPaymentProfiles table that both
			// joins read; because those joins are inner joins, a transaction whose profile is
			// missing from that table is dropped.
			DataSet dsAccountStatePayments = SqlHelper.ExecuteDataset(
                unitOfWork.Transaction,
				CommandType.Text,
				@"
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
				new SqlParameter("@UserId", userId)
				, new SqlParameter("@DateFrom", dateFrom)
                , new SqlParameter("@DateTo", dateTo)
			);

			// Rows from the first result table of the DataSet are copied into the list, which
			// stays empty when nothing matches.
			ObjectUtils.FillCollectionFromDataView(accountStatePayments, dsAccountStatePayments.Tables[0].DefaultView);

			return accountStatePayments;
		}

		/// <summary>
		/// Selects one user's charges in [dateFrom, dateTo): EcTransactions of type 2 with a
		/// positive Amount. The inner joins drop charges that have no subscription or package data.
		/// </summary>
		public List<AccountStatementCharge> GetAccountStateCharges(int userId, DateTime dateFrom, DateTime dateTo, UnitOfWork unitOfWork)
		{
			List<AccountStatementCharge> accountStateCharges = new List<AccountStatementCharge>();
            // A charge linked to several invoice items yields one row per item, and IsAzure
            // becomes 0 when no invoice is linked; AddonComment is always an empty string.
            DataSet dsAccountStateCharges = SqlHelper.ExecuteDataset(
                unitOfWork.Transaction,
				CommandType.Text,
				@"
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
				new SqlParameter("@UserId", userId)
				, new SqlParameter("@DateFrom", dateFrom)
                , new SqlParameter("@DateTo", dateTo)
			);

			// Rows from the first result table are copied into the list before the Azure details
			// are added.
			ObjectUtils.FillCollectionFromDataView(accountStateCharges, dsAccountStateCharges.Tables[0].DefaultView);
			// Only charges whose invoice has an AzureEcInvoices row get a second lookup, made once
			// per charge and with no transaction passed to it.
			foreach (AccountStatementCharge accountStateCharge in accountStateCharges)
			{
				if (accountStateCharge.AzureInvoiceId.HasValue)
				{
					accountStateCharge.AzureEcInvoice
						= Singleton<AzureDataProvider>.Inst.GetAzureEcInvoice(accountStateCharge.AzureInvoiceId.Value);
				}
			}

            return accountStateCharges;
		}

        /// <summary>
        /// Returns the sum of one user's signed amounts dated strictly before onDate, taken from
        /// EcTransactions and EcPaymentProfileTransactions only, so invoices are not included,
        /// unlike in GetBalanceReport.
        /// </summary>
        public decimal GetAccountStateBalance(int userId, DateTime onDate, UnitOfWork unitOfWork)
        {
            // The strict < pairs with the inclusive >= in the statement queries: the balance on
            // dateFrom plus the rows in [dateFrom, dateTo) covers each transaction once; amounts
            // of -50 and 20 before onDate give -30.
            object result = SqlHelper.ExecuteScalar(
                unitOfWork.Transaction,
                CommandType.Text,
                @"
                SELECT 
	                Sum(Amount) as CurrentBalance
                FROM (
	                SELECT UserId, Amount FROM EcTransactions
                    WHERE CreatedAt < @OnDate AND UserId=@UserId
	                UNION ALL SELECT UserId, Amount FROM EcPaymentProfileTransactions
                    WHERE CreatedAt < @OnDate AND UserId=@UserId
	                ) T
                ",
                new SqlParameter("@UserId", userId)
                , new SqlParameter("@OnDate", onDate)
                );
			// SUM over no rows returns NULL, which arrives as DBNull, so a user with no earlier
			// rows gets a balance of 0.
			return (result != DBNull.Value) ? (decimal)result : 0;
		}
	}
}
