/*
 * Runs the billing-cycle queries and updates: it picks subscriptions that are due for charging,
 * invoicing or payment, finds invoices that still need items or whose transactions carry a fixed
 * reference, cancels subscriptions together with their children, adds taxes to invoices, and reads
 * invoice, payment and receipt lines. Reads go through SqlCommandBuilder against ConnectionString.
 * Write paths share one SqlTransaction from a UnitOfWork, so a balance read, the updates and the
 * new ledger row commit together. Balances come from GetTransactionsSum, and each new ledger row
 * stores its start and end balance. Several queries group child subscriptions under their root
 * with ISNULL(ParentId, Id).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.DomainRegistrar;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using SqlCommandBuilder = TalleRex.EnterpriseServer.Code.Data.SqlCommandBuilder;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class EcommerceDataProvider: DataProviderBase
    {
        /// <summary>
        /// Posts a Charge row whose EndBalance is the current balance plus amount, for example 40
        /// plus 10 gives 40 to 50. With preBillDays above 0, InvoiceDate is NextBillingAt moved
        /// back that many days (the 20th with 3 days gives the 17th); otherwise it stays null. The
        /// balance is read in the same transaction as the insert, so the stored StartBalance
        /// matches the row it follows. It returns the value from CreateTransaction.
        /// </summary>
        private int SubscriptionAddCharge(Subscription subscription, decimal amount, string comment, SqlTransaction transaction, double preBillDays = 0)
        {
            
            var balance = GetTransactionsSum(subscription.UserId, subscription.Id, true, transaction);
            EsTransaction tr = new ()
            {
                SubscriptionId = subscription.Id, UserId = subscription.UserId, Amount = amount, StartBalance = balance,
                EndBalance = (balance + amount), Comment = comment, TransactionType = EsTransactionType.Charge, 
                InvoiceDate = preBillDays > 0 ? subscription.NextBillingAt.AddDays(-preBillDays) : null
            };
            return CreateTransaction(tr, transaction);
        }

        /// <summary>
        /// Anti-join: an invoice with IsAzure = 1 is returned only when no EcInvoiceItems row
        /// matches both its Id and UserId. It runs on its own connection, outside any transaction.
        /// </summary>
        public EcInvoice[] GetNeedChargeAzureInvoices()
        {
            var sql = @"SELECT EcInvoices.*
FROM EcInvoices
LEFT JOIN EcInvoiceItems ON EcInvoiceItems.InvoiceId = EcInvoices.Id AND EcInvoiceItems.UserId = EcInvoices.UserId
WHERE
    EcInvoices.IsAzure = 1
    AND EcInvoiceItems.Id IS NULL";

            var cmd = new SqlCommandBuilder();
            return cmd.GetCommand(sql).All<EcInvoice>(ConnectionString).ToArray();
        }

        /// <summary>
        /// The derived table T collects Charge transactions whose invoice-item row has a null
        /// InvoiceId. It groups them by user and root subscription and keeps the latest
        /// InvoiceDate. Because T is keyed on ISNULL(ParentId, Id), a child's pending charges
        /// surface on its parent's row. A charge with no EcInvoiceItems row at all is dropped by
        /// the inner join. PaymentProfileType is taken from the subscription's own profile, else
        /// from the parent's.
        /// </summary>
        public SubscriptionExt[] GetNeedInvoiceSubscriptions(double preBillDays)
        {
            var transactionType = (int)EsTransactionType.Charge;
            var builder = new SqlCommandBuilder();
           var items = builder.AddObject(new { transactionType }).GetCommand(
                @"SELECT s.*,
                        CASE WHEN pp.ProfileType IS NOT NULL THEN pp.ProfileType ELSE pps.ProfileType END AS PaymentProfileType,
                        T.InvoiceDate
                    FROM EcSubscriptions s 
                    JOIN (SELECT EcTransactions.UserId, Max(EcTransactions.InvoiceDate) as InvoiceDate,
                                ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id) as SubscriptionId
                        FROM EcTransactions
                        JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId 
                            AND EcSubscriptions.UserId = EcTransactions.UserId
                        JOIN EcInvoiceItems ON EcInvoiceItems.TransactionId=EcTransactions.Id 
                            AND EcInvoiceItems.UserId=EcTransactions.UserId 
                        WHERE 
	                        EcTransactions.TransactionType=@transactionType
	                        AND EcInvoiceItems.InvoiceId IS NULL
                        GROUP BY  EcTransactions.UserId, ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id)) T 
                    ON T.SubscriptionId = s.Id AND T.UserId = s.UserId
	                LEFT OUTER JOIN EcPaymentProfiles pp on s.PaymentProfileId = pp.Id
	                LEFT OUTER JOIN EcSubscriptions ss on s.ParentId = ss.Id
	                LEFT OUTER JOIN EcPaymentProfiles pps on ss.PaymentProfileId = pps.Id
                ").All<SubscriptionExt>(ConnectionString).ToArray();
            // Each result receives the same preBillDays value that the caller passed.
            foreach (var item in items)
            {
                item.SetPreBillDays(preBillDays);
            }

            return items;
        }

        /// <summary>
        /// SQL only narrows the rows to subscriptions that are neither archived nor canceled; the
        /// due-date test runs in memory. Since &amp;&amp; binds tighter than ||, a row is kept when
        /// it is new, when it is not ManualInvoice and NextBillingAt has passed, or when it is
        /// ManualInvoice and NextBillingAt minus preBillDays falls on or before now plus
        /// billThruDays. Example: billing on the 20th, preBillDays 5, billThruDays 3, now the 12th
        /// gives 15th &lt;= 15th, so the row is kept. Rows with a ParentId sort ahead of root rows.
        /// </summary>
        public SubscriptionExt[] GetNeedChargeSubscriptions(double preBillDays, int billThruDays)
        {
            var builder = new SqlCommandBuilder();
           var items = builder.GetCommand(
                @"
SELECT s.*, 
    CASE WHEN pp.ProfileType IS NOT NULL THEN pp.ProfileType ELSE pps.ProfileType END AS PaymentProfileType
FROM EcSubscriptions s
	LEFT OUTER JOIN EcPaymentProfiles pp on s.PaymentProfileId = pp.Id
	LEFT OUTER JOIN EcSubscriptions ss on s.ParentId = ss.Id
	LEFT OUTER JOIN EcPaymentProfiles pps on ss.PaymentProfileId = pps.Id
WHERE s.ArchivedAt IS NULL AND s.CanceledAt IS NULL 
                    ").All<SubscriptionExt>(ConnectionString)
                .Where(s => s.IsNew || s.PaymentProfileType != PaymentProfileType.ManualInvoice && !s.IsNew && s.NextBillingAt <= DateTime.Now || s.PaymentProfileType == PaymentProfileType.ManualInvoice && !s.IsNew && s.NextBillingAt.AddDays(-preBillDays) <= DateTime.Now.AddDays(billThruDays))
                .OrderBy(s => s.ParentId.HasValue ? 0: 1).ToArray();
            foreach (var item in items)
            {
                item.SetPreBillDays(preBillDays);
                item.SetBillThruDays(billThruDays);
            }

            return items;
        }

        /// <summary>
        /// Returns root subscriptions (ParentId IS NULL) whose ledger, summed over the root and its
        /// children and leaving out rows with TransactionState 2, is above zero. The outer join
        /// matches on Id only, not on UserId.
        /// </summary>
        public Subscription[] GetNeedPaymentSubscriptions()
        {
            var builder = new SqlCommandBuilder();
           return builder.GetCommand(
                @"SELECT EcSubscriptions.* 
FROM EcSubscriptions 
JOIN (
	SELECT ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id) as SubscriptionId 
	FROM EcTransactions 
	JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId
	WHERE EcTransactions.TransactionState <> 2
	GROUP BY ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id) HAVING SUM(Amount) > 0
) T ON T.SubscriptionId=EcSubscriptions.Id
WHERE EcSubscriptions.ParentId IS NULL
").All<Subscription>(ConnectionString).ToArray();
        }

        /// <summary>
        /// Joins invoices to the invoice items of transactions whose external TransactionId equals
        /// the fixed literal. The subquery has no DISTINCT, so an invoice appears once for each
        /// matching item.
        /// </summary>
        public EcInvoice[] GetConnectWiseFailedInvoices()
        {
            var builder = new SqlCommandBuilder();
           return builder.GetCommand(
                @"
                    select * 
                    from EcInvoices
	                    join (select EcInvoiceItems.InvoiceId 
	                        from EcTransactions 
		                        join EcInvoiceItems on EcTransactions.Id = EcInvoiceItems.TransactionId
	                        where EcTransactions.TransactionId='CW...') I
	                    on EcInvoices.Id = I.InvoiceId
                ").All<EcInvoice>(ConnectionString).ToArray();
        }

        /// <summary>
        /// Domain registrations are deleted before the transaction opens, so the deletion stands
        /// even when cancellation is then skipped or not committed. Cancellation runs when
        /// endOfPeriod is false or the subscription is already flagged CancelAtEndOfPeriod. For a
        /// root subscription, its children are loaded by ParentId and cancelled first, all inside
        /// the same transaction. When the condition fails, nothing is committed.
        /// </summary>
        public void SubscriptionSetCanceled(IEcommerceController ecommerceController, IDomainRegistrarController domainRegistrarController, int userid, int id, bool endOfPeriod, int packageInactiveStatus)
        {
            domainRegistrarController.DeleteBySubscriptionId(id);
            using (var uow = new UnitOfWork(ConnectionString))
            {
                var conn = uow.Connection;
                using (var transaction = uow.Transaction)
                {
                    var subscription = GetEcSubscription(userid, id, transaction);
                    if (!endOfPeriod || subscription.CancelAtEndOfPeriod)
                    {
                        if (!subscription.ParentId.HasValue)
                        {
                            var tmp = new SqlCommandBuilder().AddObject(new
                            {
                                ParentId = subscription.Id, UserId = DBNull.Value, PackageId = DBNull.Value
                            }).GetSelectCommand("EcSubscriptions").All<Subscription>(ConnectionString, transaction);
                            foreach (var item in tmp)
                            {
                                ProcessSubscriptionSetCanceled(userid, item, packageInactiveStatus, transaction);
                            }
                        }
                        ProcessSubscriptionSetCanceled(userid, subscription, packageInactiveStatus, transaction);
                        transaction.Commit();
                        // The notification is sent after the commit, only when the cancellation
                        // took place.
                        ecommerceController.SendSubscriptionCancelledNotification(userid, id);
                    }
                }
                
            }
        }

        /// <summary>
        /// The balance is read before CanceledAt is set, and the row is matched on both Id and
        /// UserId. The package or addon takes the inactive status. The zero-amount Cancellation row
        /// has StartBalance equal to EndBalance, so the ledger records the event without moving the
        /// balance.
        /// </summary>
        private void ProcessSubscriptionSetCanceled(int userid, Subscription item, int packageInactiveStatus, SqlTransaction transaction)
        {
            var balance = GetTransactionsSum(userid, item.Id, true, transaction);
            new SqlCommandBuilder().AddObject(new
            {
                UserId = userid, Id = item.Id, CanceledAt = DateTime.Now
            }).GetUpdateCommand("EcSubscriptions", "Id", "UserId").ExecuteNonQuery(transaction);
            UpdatePackageStatus(item.PackageId, item.PackageAddonId, packageInactiveStatus, transaction);
            CreateTransaction(new EsTransaction() {
                SubscriptionId = item.Id, UserId = userid, Amount = 0, StartBalance = balance,
                EndBalance = balance, TransactionType = EsTransactionType.Cancellation
            }, transaction);
        }

        /// <summary>
        /// Loads the subscription outside any transaction and sets its package or addon status
        /// directly; CanceledAt and the ledger stay unchanged.
        /// </summary>
        public void InactiveSubscription(UserInfo customer, int subscriptionId, int inactiveStatus)
        {
            var subscription = GetEcSubscription(customer.UserId, subscriptionId);
            UpdatePackageStatus(subscription.PackageId, subscription.PackageAddonId, inactiveStatus, null);
        }

        /// <summary>
        /// An addon id selects PackageAddons keyed by PackageAddonId; without one the update
        /// targets Packages keyed by PackageId. It runs in the given transaction, or on its own
        /// connection when that transaction is null.
        /// </summary>
        private void UpdatePackageStatus(int? packageId, int? packageAddonId, int status, SqlTransaction transaction)
            => new SqlCommandBuilder().AddObject(new
            {
                PackageId = packageId, StatusId = status, PackageAddonId = packageAddonId
            }, packageAddonId.HasValue ? "PackageId" : "PackageAddonId").GetUpdateCommand((packageAddonId.HasValue ? "PackageAddons" : "Packages"), packageAddonId.HasValue ? "PackageAddonId" : "PackageId").ExecuteNonQuery(ConnectionString, transaction);

        private int GetPackageStatus(int? packageId, int? packageAddonId, SqlTransaction transaction)
            => new SqlCommandBuilder().AddObject(new
            {
                Id = packageAddonId ?? packageId
            }).GetCommand($"SELECT TOP 1 StatusID FROM {(packageAddonId.HasValue ? "PackageAddons" : "Packages")} WHERE {(packageAddonId.HasValue ? "PackageAddonId" : "PackageId")}=@id").ExecuteScalar<int>(ConnectionString, transaction);

        /// <summary>
        /// Returns null for a null subscription or one with neither id, so callers can tell "no
        /// package" apart from a status value; the lookup runs without a transaction.
        /// </summary>
        public int? GetSubscriptionSpaceStatus(Subscription subscription)
        {
            if (subscription != null && (subscription.PackageId.HasValue || subscription.PackageAddonId.HasValue))
            {
                return GetPackageStatus(subscription.PackageId, subscription.PackageAddonId, null);
            }
            return null;
        }

        /// <summary>
        /// Finds the invoices of charges made since the root subscription's balance last reached
        /// zero or below. ST takes the highest transaction id with EndBalance &lt;= 0 for the root.
        /// The outer filter keeps Charge rows with positive EndBalance and a larger id, both capped
        /// below paymentTransactionId when it is given. Example: 5 ends at 0, charges 6 and 7 end
        /// at 30 and 50, payment 8; ST is 5, so the invoices of 6 and 7 come back. With no such
        /// row, ISNULL gives -1 and every charge qualifies.
        /// </summary>
        public IEnumerable<EcInvoice> GetPaymentInvoices(int userId, int subscriptionId, int? paymentTransactionId)
        {
            var builder = new SqlCommandBuilder();
            return builder.AddObject(new
            {
                UserId= userId, SubscriptionId = subscriptionId, PaymentTransactionId = paymentTransactionId,
                Type = (int)EsTransactionType.Charge
            }).GetCommand(
                @"SELECT EcInvoices.* 
FROM EcInvoices 
JOIN 
(SELECT DISTINCT
	InvoiceId
FROM EcInvoiceItems
JOIN EcTransactions  T ON T.Id = EcInvoiceItems.TransactionId
JOIN  EcSubscriptions S ON S.Id = T.SubscriptionId AND S.UserId=T.UserId
LEFT JOIN 
	(SELECT ISNULL(S.ParentId, S.Id) as Id, S.UserId, max(T.Id) as TransactionId
	FROM EcTransactions  T
	JOIN  EcSubscriptions S ON S.Id = T.SubscriptionId AND S.UserId=T.UserId
	WHERE T.EndBalance <= 0 AND (@paymentTransactionId IS NULL OR T.Id < ISNULL(@paymentTransactionId, -1))
	GROUP BY ISNULL(S.ParentId, S.Id), S.UserId) ST	ON ST.Id=ISNULL(S.ParentId, S.Id) AND ST.UserId=S.UserId
WHERE 
T.EndBalance > 0 
AND T.Id > ISNULL(ST.TransactionId, -1)
AND (@paymentTransactionId IS NULL OR T.Id < ISNULL(@paymentTransactionId, -1))
AND T.TransactionType=@type
AND T.UserId=@userId
AND ISNULL(S.ParentId, S.Id)=@subscriptionId) T ON T.InvoiceId = EcInvoices.Id")
                .All<EcInvoice>(ConnectionString);
        }

        /// <summary>
        /// Line items for tax calculation come from the GetEcInvoiceTaxItems stored procedure,
        /// keyed by user and invoice.
        /// </summary>
        public IEnumerable<TaxJarLineItem> GetInvoiceTaxItems(int userId, int invoiceId)
        {
            var builder = new SqlCommandBuilder();
            return builder.AddObject(new {UserId = userId, InvoiceId = invoiceId}).GetProcedureCommand("GetEcInvoiceTaxItems").All<TaxJarLineItem>(ConnectionString);
        }

        public void AddInvoiceTaxesAmount(int userId, int invoiceId, int subscriptionId, decimal taxesAmount)
        {
            // RepeatableRead keeps shared locks on the invoice row until commit. Another
            // transaction therefore can't change Amount or UnpaidAmount between this read and the
            // update built from it.
            using (var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
            {
                var conn = uow.Connection;
                var transaction = uow.Transaction;
                // The invoice is read inside the transaction. Amount and UnpaidAmount are raised
                // by the tax, while TaxAmount is set to it rather than added.
                var invoice = GetEcInvoice(userId, invoiceId, transaction);
                // Example: Amount 100, UnpaidAmount 60 and a tax of 8 are stored as 108, 68 and
                // TaxAmount 8.
                new SqlCommandBuilder().AddObject(new { Id = invoiceId, UserId = userId, Amount = invoice.Amount + taxesAmount , UnpaidAmount = invoice.UnpaidAmount + taxesAmount, TaxAmount = taxesAmount }).GetUpdateCommand("EcInvoices", "Id", "UserId").ExecuteNonQuery(transaction);
                var subs = GetEcSubscription(userId, subscriptionId, transaction);
                // The same tax is also posted to the subscription ledger as a charge; preBillDays
                // keeps its default, so InvoiceDate stays null. Commit follows, so the invoice
                // update and the ledger row are saved together.
                SubscriptionAddCharge(subs, taxesAmount,  $"Taxes for invoice {invoiceId}", transaction);
                transaction.Commit();

            }
        }
        public EcInvoice GetEcInvoice(int userId, int invoiceId) => GetEcInvoice(userId, invoiceId, null);

        /// <summary>
        /// Uses the caller's transaction when one is given, so the read sees uncommitted changes
        /// from that transaction; otherwise it opens its own connection.
        /// </summary>
        public EcInvoice GetEcInvoice(int userId, int invoiceId, SqlTransaction transaction)
        {
            var builder = new SqlCommandBuilder();
            var cmd = builder.AddObject(new
            {
                UserId = userId, Id = invoiceId
            }).GetSelectCommand("EcInvoices");
            if (transaction != null)
                return cmd.First<EcInvoice>(transaction);
            return cmd.First<EcInvoice>(ConnectionString);
        }

        public IEnumerable<InvoiceItem> GetInvoiceItems(int userId, int invoiceId) => GetInvoiceItems(userId, invoiceId, null);

        /// <summary>
        /// Rows come from the GetEcInvoiceItems stored procedure; the transaction may be null, as
        /// the overload without it passes.
        /// </summary>
        public IEnumerable<InvoiceItem> GetInvoiceItems(int userId, int invoiceId, SqlTransaction transaction)
        {
            var builder = new SqlCommandBuilder();
            return builder.AddObject(new {UserId = userId, InvoiceId = invoiceId}).GetProcedureCommand("GetEcInvoiceItems").All<InvoiceItem>(ConnectionString, transaction);
        }

        public IEnumerable<InvoicePaymentItem> GetInvoicePaymentItems(int userId, int invoiceId) =>
            GetInvoicePaymentItems(userId, invoiceId, null);
        
        /// <summary>
        /// TransactionType codes 0, 4, 8 and 9 map to display labels, and any other code shows '-'.
        /// The reference is CheckNumber for type 8, else the external TransactionId. Amount is the
        /// payment row's share applied to this invoice, not the transaction total.
        /// </summary>
        public IEnumerable<InvoicePaymentItem> GetInvoicePaymentItems(int userId, int invoiceId, SqlTransaction sqlTransaction)
        {
            var builder = new SqlCommandBuilder();
            return builder.AddObject(new
            {
                UserId = userId, InvoiceId = invoiceId
            }).GetCommand(@"
                SELECT CASE 
                    WHEN TransactionType =0 THEN 'Payment'         
                    WHEN TransactionType =4 THEN 'Offline Payment' 
                    WHEN TransactionType =8 THEN 'Check'
                    WHEN TransactionType =9 THEN 'Wire transfer'
                    ELSE '-'
                END AS TransactionTypeName,
                CASE WHEN TransactionType =8 THEN T.CheckNumber ELSE T.TransactionId END AS TransactionReferenceId,
	            P.Amount, 
	            T.CreatedAt
                FROM EcInvoicePayments P
                    JOIN EcTransactions T ON T.Id = P.TransactionId
                WHERE P.UserId = @userId AND P.InvoiceId = @invoiceId").All<InvoicePaymentItem>(ConnectionString, sqlTransaction);
        }

        /// <summary>
        /// Lists every invoice one payment transaction was applied to, with the invoice total
        /// beside the part paid. The join matches both Id and UserId, so an invoice is only paired
        /// with payment rows of the same user.
        /// </summary>
        public IEnumerable<ReceiptPaymentItem> GetReceiptPaymentItems(int userId, int transactionId)
        {
            var builder = new SqlCommandBuilder();
            return builder.AddObject(new { UserId = userId, TransactionId = transactionId }).GetCommand(@"
                SELECT 
                  InvoiceId = EcInvoices.Id,
                  InvoiceAmount = EcInvoices.Amount,
                  CreatedAt = EcInvoices.CreatedAt,
                  Amount = EcInvoicePayments.Amount
                FROM [EcInvoicePayments] 
                  JOIN [EcInvoices] ON (EcInvoicePayments.InvoiceId = EcInvoices.Id AND EcInvoicePayments.UserId = EcInvoices.UserId)
                WHERE EcInvoicePayments.UserId = @userId AND EcInvoicePayments.TransactionId = @transactionId").All<ReceiptPaymentItem>(ConnectionString);
        }
    }
}
