/*
 * Keeps subscription billing data in SQL Server: it lists a user's transactions together with
 * their invoices, checks whether ecommerce and the charge schedule are set up, records
 * subscription charges, groups charge items into invoices, and takes payments.
 * SubscriptionAddCharge turns each due billing period into a charge transaction with an invoice
 * item and moves NextBillingAt forward. SubscriptionAddInvoice creates an invoice, passes it with
 * the Charge type to the UpdateEcInvoiceItem procedure and totals the items that carry its id.
 * SubscriptionAddPayment pays the outstanding sum and tracks the first failed payment date and
 * package status. The main write methods each open their own RepeatableRead UnitOfWork and commit
 * only as their last database step.
 */
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using _Packages = TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class EcommerceDataProvider : DataProviderBase
    {
        /// <summary>
        /// Returns one transaction or invoice row by wrapping the shared transactions query and
        /// filtering it on Id, then fills its Attachments column with the transaction's file ids
        /// read in a second query, joined with commas (file ids 5 and 9 give "5,9").
        /// </summary>
        public DataTable GetTransactionsRow(int userId, int transactionId)
        {
            // A null subscriptionId makes "@subscriptionId IS NULL" true, so every subscription of
            // the user is searched; openInvoices stays false, which keeps the non-invoice branch
            // of the UNION active.
            var sb = this.GetTransactionsCommand(userId, null);
            // The inner query joins the table variables @EcTransactions and @EcPaymentProfiles, so
            // the text from these two helpers must come ahead of it in the same batch.
            sb.CommandText = $@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
{GetDeclarationsForEcTransactionsDecrypted()}
SELECT * FROM (
{sb.CommandText}
) T WHERE T.Id=@id
";
            // @id goes into the same parameter collection that already holds userId,
            // subscriptionId and openInvoices from the inner command.
            sb.Parameters.Add(new SqlParameter("@id", SqlDbType.Int) { Value = transactionId });

            var dt = sb.FillDataTable(this.ConnectionString);

            // The attachments are read with their own command, filtered by the transaction id and
            // user id, and the rows are collected into a list of FileId values.
            var attachments = new SqlCommandBuilder()
                .AddObject(new { transactionId, userId })
                .GetSelectCommand("EcTransactionAttachments")
                .Execute(this.ConnectionString, null, (c) =>
                {
                    var att = new List<int>();
                    using (var rdr = c.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            att.Add((int)rdr["FileId"]);
                        }
                    }
                    return att;
                });
            // Both branches of the inner query already produce an Attachments column, so the
            // column is added only when it is missing; its value is then replaced by the list read
            // above.
            if (!dt.Columns.Contains("Attachments"))
                dt.Columns.Add("Attachments");
            // Only the first row is written, and the method expects at least one matching row;
            // with none, Rows[0] throws.
            dt.Rows[0]["Attachments"] = string.Join(",", attachments);
            return dt;
        }

        /// <summary>
        /// Calls the GetEcTransaction procedure with the transaction id and user id and maps the
        /// first row to EsTransaction; the optional transaction lets it run inside an open unit of
        /// work.
        /// </summary>
        public EsTransaction GetTransaction(int userId, int transactionId, SqlTransaction? transaction = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new { Id = transactionId, userId })
                .GetProcedureCommand("GetEcTransaction")
                .First<EsTransaction>(this.ConnectionString, transaction);
        }

        /// <summary>
        /// Builds a UNION of two branches. The first lists transactions that are not on any invoice
        /// and are not charges, and runs only when openInvoices is false. The second gives one row
        /// per invoice, represented by its lowest-Id transaction with a nonzero amount, and takes
        /// Amount and Balance from the invoice. A subscriptionId also matches child subscriptions
        /// through ParentId. fromDate adds a CreatedAt lower bound to both branches, and
        /// openInvoices keeps only invoices with a nonzero UnpaidAmount.
        /// </summary>
        private SqlCommandBuilder.Command GetTransactionsCommand(int userId, int? subscriptionId, bool openInvoices = false, DateTime? fromDate = null)
        {
            var sb = new SqlCommandBuilder();

            sb.AddObject(new
            {
                userId,
                subscriptionId,
                openInvoices,
            });
            // For the payment-like types, Balance is the negated amount less any linked
            // payment-transaction amount: a payment of 100 with a linked 30 gives -100 - 30 =
            // -130, and with no linked row it gives -100. Other types get a NULL balance. A Refund
            // or OfflinePayment with no payment profile is named 'Credit Account'.
            // TransactionState values outside 0 to 2 leave TransactionStateName NULL. UNION also
            // removes any duplicate rows across the branches.
            return sb.GetCommand(@$"
SELECT 
	EcTransactions.Id, 
	EcTransactions.UserId, 
	EcTransactions.SubscriptionId, 	
	EcSubscriptions.PackageId,
	EcSubscriptions.PackageAddonId,
	spd.PackagePlanName AS PackageName,
	spd.PackageAddonPlanName as PackageAddonName,
	CASE WHEN EcSubscriptions.PackageAddonId IS NULL THEN spd.PackagePlanName ELSE spd.PackageAddonPlanName END AS RelatedEntityName,
	CASE WHEN EcSubscriptions.PackageAddonId IS NULL THEN spd.PackagePlanName ELSE spd.PackageAddonPlanName END AS ProductName,
	EcTransactions.TransactionId, 
	EcTransactions.TransactionType,
	CASE 
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.Payment)} THEN 'Payment' 
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.Refund)} THEN 'Refund'
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.Charge)} THEN 'Charge'     
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.AdjustmentDebit)} THEN 'Adjustment (debit)'
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.OfflinePayment)} THEN 'Offline Payment' 
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.Cancellation) } THEN 'Cancellation' 
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.Reactivation)} THEN 'Reactivation' 
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.AdjustmentCredit)} THEN 'Adjustment (credit)'
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.Check)} THEN 'Check'
        WHEN EcTransactions.TransactionType ={((int)EsTransactionType.WireTransfer)} THEN 'Wire transfer'
        ELSE '-'
    END AS TransactionTypeName,
	EcTransactions.PaymentProfileId,
    CASE WHEN EcTransactions.PaymentProfileId IS NULL AND EcTransactions.TransactionType IN ({((int)EsTransactionType.Refund)},{((int)EsTransactionType.OfflinePayment)}) THEN 'Credit Account' ELSE
	    {GetPaymentProfileExpression("EcPaymentProfiles")} 
    END AS PaymentProfileName,
	EcTransactions.Amount,
	CASE WHEN EcTransactions.TransactionType IN ({((int)EsTransactionType.Payment)},{((int)EsTransactionType.OfflinePayment)},{((int)EsTransactionType.Check)},{((int)EsTransactionType.WireTransfer)}) THEN 
		CASE WHEN EcPaymentTransactions.Amount IS NULL THEN -EcTransactions.Amount ELSE -EcTransactions.Amount - EcPaymentTransactions.Amount  END
		ELSE NULL
    END AS Balance,
	EcTransactions.CreatedAt,
	LTRIM(CONCAT (EcTransactionsDecrypted.Comment, EcPaymentTransactions.InvoiceList)) AS Comment,
	NULL AS InvoiceId,
    EcTransactionsDecrypted.CheckNumber,
    STUFF ((SELECT DISTINCT ',' + CAST(FileId AS varchar(30))
          FROM [EcTransactionAttachments]
          WHERE UserId = EcTransactions.UserId AND TransactionId = EcTransactions.Id
          FOR XML PATH (''))
          , 1, 1, '')  AS Attachments,
    CASE
        WHEN EcTransactions.TransactionState = 0 THEN 'Success'
        WHEN EcTransactions.TransactionState = 1 THEN 'Pending'
        WHEN EcTransactions.TransactionState = 2 THEN 'Failed'
    END AS TransactionStateName,
    EcPaymentProfiles.ProfileType
FROM EcTransactions
JOIN @EcTransactions EcTransactionsDecrypted on EcTransactions.Id = EcTransactionsDecrypted.Id
JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId
JOIN EcSubscriptionsPackageData spd ON EcSubscriptions.Id = spd.SubscriptionId
LEFT JOIN @EcPaymentProfiles EcPaymentProfiles ON EcPaymentProfiles.Id = EcTransactions.PaymentProfileId AND EcPaymentProfiles.UserId = EcTransactions.UserId
LEFT JOIN EcInvoiceItems ON EcInvoiceItems.TransactionId = EcTransactions.Id AND EcInvoiceItems.UserId = EcTransactions.UserId 
LEFT JOIN EcPaymentTransactions ON EcPaymentTransactions.TransactionId = EcTransactions.Id AND EcPaymentTransactions.UserId = EcTransactions.UserId 
WHERE EcInvoiceItems.InvoiceId IS NULL AND EcTransactions.UserId = @userId 
    AND (@subscriptionId IS NULL OR EcSubscriptions.Id=@subscriptionId OR EcSubscriptions.ParentId=@subscriptionId)
    {(!fromDate.HasValue ? "" : "AND EcTransactions.CreatedAt >= '" + fromDate.Value.ToString("yyyy/MM/dd") + "'")}
    AND @openInvoices = 0 AND EcTransactions.TransactionType <> {(int)EsTransactionType.Charge}
UNION
SELECT EcTransactions.Id, 
	EcTransactions.UserId, 
	EcTransactions.SubscriptionId, 	
	EcSubscriptions.PackageId,
	EcSubscriptions.PackageAddonId,
	spd.PackagePlanName AS PackageName,
	spd.PackageAddonPlanName as PackageAddonName,
	spd.PackagePlanName AS RelatedEntityName,
	CASE WHEN EcSubscriptions.PackageAddonId IS NULL THEN spd.PackagePlanName ELSE spd.PackageAddonPlanName END AS ProductName,
	EcTransactions.TransactionId, 
	EcTransactions.TransactionType,
	'Invoice' As TransactionTypeName,
	EcTransactions.PaymentProfileId,
    NULL AS PaymentProfileName,
	EcInvoices.Amount,
	EcInvoices.UnpaidAmount AS Balance,
	EcTransactions.CreatedAt,
	EcTransactionsDecrypted.Comment,
	EcInvoices.Id AS InvoiceId,
    EcTransactionsDecrypted.CheckNumber,
    '' AS Attachments,
    '' AS TransactionStateName,
    0 AS ProfileType
FROM EcInvoices
	JOIN EcInvoiceItems ON EcInvoiceItems.InvoiceId = EcInvoices.Id AND EcInvoiceItems.UserId = EcInvoices.UserId
	JOIN (
        SELECT * 
        FROM EcTransactions 
        WHERE ID IN (
            SELECT Min(tr.Id) 
            FROM EcTransactions tr JOIN EcInvoiceItems it ON it.TransactionId = tr.Id AND it.UserId = tr.UserId 
            WHERE tr. Amount <> 0 
            GROUP BY it.InvoiceId)
	) AS EcTransactions ON EcInvoiceItems.TransactionId = EcTransactions.Id AND EcInvoiceItems.UserId = EcTransactions.UserId 
    JOIN @EcTransactions EcTransactionsDecrypted on EcTransactions.Id = EcTransactionsDecrypted.Id
	JOIN EcSubscriptions ON EcSubscriptions.Id = EcInvoices.SubscriptionId
    LEFT JOIN EcSubscriptionsPackageData spd ON EcSubscriptions.Id = spd.SubscriptionId
WHERE EcTransactions.UserId = @userId AND 
    (@subscriptionId IS NULL OR EcSubscriptions.Id=@subscriptionId OR EcSubscriptions.ParentId=@subscriptionId OR EcTransactions.SubscriptionId=@subscriptionId)
    {(!fromDate.HasValue ? "" : "AND EcTransactions.CreatedAt >= '" + fromDate.Value.ToString("yyyy/MM/dd") + "'")}
    {(openInvoices ? "AND EcInvoices.UnpaidAmount <> 0" : "")}
");
        }

        /// <summary>
        /// True when at least one UserSettings row has the ecommerce policy's Enabled property set
        /// to bool.TrueString ("True"). PropertyValue is converted to nvarchar(max) so that it can
        /// be compared with the parameter as text.
        /// </summary>
        public bool AnyEcommerceEnabledUser()
        {
            return new SqlCommandBuilder().AddObject(new
            {
                SettingsName = UserSettings.ECOMMERCE_POLICY,
                PropertyName = UserSettings.ECOMMERCE_POLICY_Enabled,
                PropertyValue = bool.TrueString,
            })
            .GetCommand("SELECT * FROM UserSettings WHERE SettingsName=@SettingsName AND PropertyName=@PropertyName AND CONVERT(nvarchar(max), PropertyValue)=@PropertyValue ")
            .Any(ConnectionString);
        }

        /// <summary>
        /// True when any Schedule row has the ecommerce charge task id and the Daily interval;
        /// unlike the one-time check, neither Enabled nor StartTime is tested.
        /// </summary>
        public bool AnyDaylyChargeTask()
        {
            return new SqlCommandBuilder().AddObject(new
            {
                taskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE",
                interval = "Daily",
            })
             .GetSelectCommand("Schedule")
            .Any(ConnectionString);

        }

        /// <summary>
        /// True only for an enabled OneTime schedule of the charge task whose StartTime has already
        /// passed by the database server's clock (GETDATE).
        /// </summary>
        public bool AnyOneTimeChargeTask()
        {
            return new SqlCommandBuilder().AddObject(new
            {
                taskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE",
            })
            .GetCommand($"SELECT ScheduleId FROM Schedule WHERE TaskID=@taskId AND ScheduleTypeID='OneTime' AND Enabled =1 AND StartTime<=GETDATE()")
            .Any(ConnectionString);
        }

        /// <summary>
        /// Reads the addon's Quantity, which SubscriptionAddCharge uses as the price multiplier for
        /// addon subscriptions.
        /// </summary>
        public int GetPackageAddonQuantity(int packageAddonId, SqlTransaction? transaction = null)
        {
            return new SqlCommandBuilder().AddObject(new
            {
                packageAddonId,
            })
             .GetCommand($"SELECT Quantity FROM PackageAddons WHERE PackageAddonId=@packageAddonId")
            .ExecuteScalar<int>(this.ConnectionString, transaction);
        }

        /// <summary>
        /// Returns true when a PackageAddons row with this id exists.
        /// </summary>
        private bool PackageAddonExists(int packageAddonId, SqlTransaction? transaction = null)
        {
            return new SqlCommandBuilder().AddObject(new
            {
                packageAddonId,
            })
             .GetCommand($"SELECT PackageAddonId FROM PackageAddons WHERE PackageAddonId=@packageAddonId")
            .Any(this.ConnectionString, transaction);
        }

        /// <summary>
        /// Counts the registrar domains that have privacy enabled and auto-renew on and whose
        /// subscription belongs to this addon; SubscriptionAddCharge passes the count to GetPrice
        /// for the recurring charge.
        /// </summary>
        public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId, SqlTransaction? transaction = null)
        {
            return new SqlCommandBuilder().AddObject(new
            {
                packageAddonId,
            })
             .GetCommand($@"
SELECT COUNT(*)
FROM DomainRegistrarDomains d
JOIN EcSubscriptions s ON s.Id = d.SubscriptionId
WHERE 
	d.Privacy={(int)PrivacyDomainStatus.Enable} 
	AND d.AutoRenew=1
	AND s.PackageAddonId=@packageAddonId
")
            .ExecuteScalar<int>(this.ConnectionString, transaction);
        }
        /// <summary>
        /// Within one RepeatableRead transaction, this computes up to two amounts: a prorated first
        /// charge for a new subscription, and full-period charges for every billing date that falls
        /// inside the window now plus BillThruDays, moved earlier by PreBillDays. It writes an
        /// invoice item for each nonzero amount, stores the advanced NextBillingAt, clears IsNew
        /// and commits.
        /// </summary>
        public void SubscriptionAddCharge(SubscriptionExt se, ITaskManager taskManager)
        {
            using (var uow = new UnitOfWork(this.ConnectionString, IsolationLevel.RepeatableRead))
            {
                var connection = uow.Connection;
                var transaction = uow.Transaction;

                var subscription = this.GetEcSubscription(se.UserId, se.Id, transaction);
                // Canceled, cancel-at-period-end and archived subscriptions return before anything
                // is written or committed, so their NextBillingAt and IsNew stay as they are.
                if (subscription.CanceledAt != null || subscription.CancelAtEndOfPeriod || subscription.ArchivedAt != null)
                {
                    return;
                }
                var productPrice = this.GetProductPrice(subscription.PriceId, transaction);
                var nextBillingDt = subscription.NextBillingAt;
                var chargeDt = subscription.CreatedAt.Date;
                decimal summa = 0;
                // Addon subscriptions are billed for the addon's Quantity and its count of privacy
                // domains; plain packages use a quantity of 1 and no domains.
                var quantity = subscription.IsAddon() ? this.GetPackageAddonQuantity(subscription.PackageAddonId!.Value, transaction) : 1;
                var quantityPrivateDomains = subscription.IsAddon() ? this.GetPackageAddonPrivateDomainsQuantity(subscription.PackageAddonId!.Value, transaction) : 0;
                var overriddenPrice = this.GetOverriddenPrice(subscription.UserId, subscription.Id, transaction);
                var nowDt = DateTime.Now;
                // End of the billing window: with BillThruDays = 3, a run at noon on day 10 covers
                // billing dates up to noon on day 13, less PreBillDays.
                var endDt = nowDt.AddDays(se.BillThruDays);
                decimal summaNow = 0;

                // Only a new subscription whose user already has transactions gets a prorated
                // first charge. A new subscription for a user with none skips both branches below,
                // so this run only clears IsNew and leaves NextBillingAt unchanged.
                var populate = subscription.IsNew && this.IsExistsTransactionsForUser(se.UserId, transaction);
                if (populate)
                {
                    taskManager.Write("b2 subscription: " + Newtonsoft.Json.JsonConvert.SerializeObject(subscription, Newtonsoft.Json.Formatting.Indented));
                    // Proration starts at the later of MinBillingAt's date and the creation date
                    // and runs to NextBillingAt.
                    var dtFirstDay = subscription.MinBillingAt > chargeDt ? subscription.MinBillingAt!.Value.Date : chargeDt;
                    var diffMinutes = (nextBillingDt - dtFirstDay).TotalMinutes;
                    // One full interval before NextBillingAt, in whichever unit the price uses;
                    // the other two shifts add zero.
                    var dtlast = nextBillingDt.AddDays(productPrice.IntervalUnit == PriceIntervalUnit.Day ? -productPrice.Interval : 0).AddMonths(productPrice.IntervalUnit == PriceIntervalUnit.Month ? -productPrice.Interval : 0).AddYears(productPrice.IntervalUnit == PriceIntervalUnit.Year ? -productPrice.Interval : 0);
                    var diffLastMinutes = (nextBillingDt - dtlast).TotalMinutes;
                    // Price times the share of the full period: starting 10 days before a 30-day
                    // period ends at a price of 30 gives 10 / 30 * 30 = 10.00. Math.Round to 2
                    // places uses its default round-half-to-even rule.
                    summaNow = (decimal)Math.Round((diffMinutes * (double)productPrice.GetPrice(quantity, overriddenPrice) / diffLastMinutes), 2);
                }
                // Each pass adds one full-period price and moves the billing date forward one
                // interval. With a monthly price, PreBillDays = 5, BillThruDays = 0 and the next
                // billing in 3 days, the first test (3 - 5 = -2 days) passes and one price is
                // added; after moving a month ahead, 25 days remain, so the loop stops.
                if ((!subscription.IsNew || populate) && nextBillingDt.AddDays(-se.PreBillDays) <= endDt)
                {
                    taskManager.Write("b1 subscription: " + Newtonsoft.Json.JsonConvert.SerializeObject(subscription, Newtonsoft.Json.Formatting.Indented));
                    while (nextBillingDt.AddDays(-se.PreBillDays) <= endDt)
                    {
                        summa += productPrice.GetPrice(quantity, overriddenPrice, quantityPrivateDomains);
                        // .Date drops the time of day, so every billing date after the first pass
                        // falls at midnight.
                        nextBillingDt = nextBillingDt.Date.AddDays(productPrice.IntervalUnit == PriceIntervalUnit.Day ? (double)productPrice.Interval : 0)
                            .AddMonths(productPrice.IntervalUnit == PriceIntervalUnit.Month ? productPrice.Interval : 0)
                            .AddYears(productPrice.IntervalUnit == PriceIntervalUnit.Year ? productPrice.Interval : 0);
                    }
                }
                // When nothing was charged and the stored date is still ahead, the original
                // NextBillingAt is kept, so a zero price does not move the billing date forward
                // while that date is in the future.
                if (subscription.NextBillingAt > DateTime.Now && summa <= 0)
                {
                    nextBillingDt = subscription.NextBillingAt;
                }
                // The product's tax category is read only when something will be charged;
                // otherwise it stays null.
                var taxCode = summaNow > 0 || summa > 0 ? this.GetProduct(productPrice.PlanId, false, transaction).TaxCategory : null;
                if (summaNow > 0)
                {
                    // The prorated item spans from now to the unchanged NextBillingAt and is
                    // recorded with no pre-bill days.
                    this.AddSubscriptionChargeInvoiceItem(subscription, se, summaNow, quantity, DateTime.Now, subscription.NextBillingAt, taxCode, 0, transaction);
                }
                if (summa > 0)
                {
                    // The full-period item spans from the old NextBillingAt to the advanced date
                    // and is recorded with the subscription's PreBillDays.
                    this.AddSubscriptionChargeInvoiceItem(subscription, se, summa, quantity, subscription.NextBillingAt, nextBillingDt, taxCode, se.PreBillDays, transaction);
                }
                // Runs in the same transaction as the charges, so the new billing date, the
                // cleared IsNew and the invoice items are committed together.
                new SqlCommandBuilder()
                    .AddObject(new { se.UserId, se.Id, nextBillingDt, isNew = false })
                    .GetUpdateCommand("EcSubscriptions", "Id", "UserId")
                    .ExecuteNonQuery(transaction);

                transaction.Commit();
            }
        }
        /// <summary>
        /// Creates a charge transaction for the amount through the SubscriptionAddCharge overload,
        /// then adds an invoice item through AddEcInvoiceItem that references the returned
        /// transaction id and carries the quantity, period and tax code.
        /// </summary>
        private void AddSubscriptionChargeInvoiceItem(Subscription subscription, SubscriptionExt se, decimal amount, int quantity, DateTime startDateTime, DateTime endDateTime, string taxCode, double preBillDays, SqlTransaction transaction)
        {
            var tranId = this.SubscriptionAddCharge(subscription, amount, null, transaction, preBillDays);
            new SqlCommandBuilder().AddObject(new EcInvoiceItem
            {
                UserId = se.UserId,
                TransactionId = tranId,
                Quantity = quantity,
                Amount = amount,
                StartDateTime = startDateTime,
                EndDateTime = endDateTime,
                TaxCode = taxCode
            }).GetProcedureCommand("AddEcInvoiceItem")
            .ExecuteNonQuery(transaction);
        }
        /// <summary>
        /// Inserts an invoice for the subscription and reads its new Id. It then calls
        /// UpdateEcInvoiceItem with the subscription, user, invoice id and Charge type, and sets
        /// the invoice's Amount and UnpaidAmount to the sum of the items that carry its id. The
        /// invoice is reloaded and handed to externalAction inside the same transaction; if
        /// externalAction throws, Commit is never reached.
        /// </summary>
        public int? SubscriptionAddInvoice(SubscriptionExt se, Action<SqlTransaction, EcInvoice> externalAction)
        {
            using (var uow = new UnitOfWork(this.ConnectionString, IsolationLevel.RepeatableRead))
            {
                var conn = uow.Connection;
                var tran = uow.Transaction;

                var invoiceId = new SqlCommandBuilder()
                    .AddObject(new EcInvoice { UserId = se.UserId, SubscriptionId = se.Id, CreatedAt = DateTime.Now, InvoiceDate = se.InvoiceDate }, "Date")
                    .GetInsertCommand("EcInvoices", "Id")
                    .SelectScopeIdentity(SqlDbType.Int)
                    .ExecuteScalar<int>(tran);

                new SqlCommandBuilder()
                    .AddObject(new { se.Id, se.UserId, invoiceId, TransactionType = (int)EsTransactionType.Charge })
                    .GetProcedureCommand("UpdateEcInvoiceItem")
                    .ExecuteNonQuery(tran);


                // Items of 10.00 and 15.50 set both Amount and UnpaidAmount to 25.50. If no item
                // carries the invoice id, the join matches nothing and the values from the insert
                // remain.
                new SqlCommandBuilder().AddObject(new { invoiceId })
                .GetCommand(@"UPDATE EcInvoices
	                        SET EcInvoices.Amount = EcInvoiceItems.Amount, EcInvoices.UnpaidAmount = EcInvoiceItems.Amount
	                        FROM EcInvoices
	                        JOIN (SELECT InvoiceId, UserId, SUM(Amount) Amount FROM EcInvoiceItems GROUP BY InvoiceId, UserId) EcInvoiceItems 
                                ON EcInvoiceItems.InvoiceId = EcInvoices.Id AND EcInvoiceItems.UserId = EcInvoices.UserId
	                        WHERE EcInvoices.Id = @invoiceId;")
                .ExecuteNonQuery(tran);

                var invoice = this.GetEcInvoice(se.UserId, invoiceId, tran);

                // The callback receives the open transaction and the invoice with its totals, so
                // its writes are committed together with the invoice.
                externalAction(tran, invoice);

                tran.Commit();
                return invoiceId;
            }
        }

        /// <summary>
        /// Adds one charge transaction and one invoice item to an invoice that exists but has no
        /// items. The item has quantity 1, the product's name, description and tax category, no
        /// period, and the invoice amount (0 when null).
        /// </summary>
        public void SubscriptionAddAzureInvoiceCharge(int userid, int invoiceId, Action<SqlTransaction> externalAction)
        {
            using (var uow = new UnitOfWork(this.ConnectionString, IsolationLevel.RepeatableRead))
            {
                var conn = uow.Connection;
                var tran = uow.Transaction;

                var invoice = new SqlCommandBuilder().AddObject(new { invoiceId, userid }).GetSelectCommand("EcInvoices").First<EcInvoice>(tran);
                // An invoice that already has items is left alone, so calling this again adds no
                // second charge.
                if (new SqlCommandBuilder().AddObject(new { invoiceId, userid }).GetSelectCommand("EcInvoiceItems").Any(tran))
                    return;

                // The subscription supplies the price and product, so an invoice with no
                // subscription is rejected with InvalidOperationException.
                if (!invoice.SubscriptionId.HasValue)
                {
                    throw new InvalidOperationException("SubscriptionId is null");
                }

                var subscription = this.GetEcSubscription(userid, invoice.SubscriptionId!.Value);

                var productPrice = this.GetProductPrice(subscription.PriceId, tran);
                var product = this.GetProduct(productPrice.PlanId, false, tran);

                var tranId = this.SubscriptionAddCharge(subscription, invoice.Amount.GetValueOrDefault(), invoice.Comment, tran, 0);

                new SqlCommandBuilder().AddObject(new { invoiceId, userid, TransactionId = tranId, quantity = 1, product.Name, product.Description, startDateTime = (string?)null, endDateTime = (string?)null, amount = invoice.Amount.GetValueOrDefault(), TaxCode = product.TaxCategory })
                .GetProcedureCommand("AddEcInvoiceItem").ExecuteNonQuery(tran);

                // Runs before Commit inside the same transaction; if it throws, Commit is not
                // reached.
                externalAction(tran);
                
                tran.Commit();
            }
        }

        /// <summary>
        /// Charges the subscription's outstanding sum through addPayment. If the payment throws,
        /// the transaction is rolled back; once the first failed payment is at least overdueDays
        /// old, the package is suspended and a notification is queued. The first failure date is
        /// stored and the exception is rethrown. On success, an inactive package is reactivated and
        /// any stored failure date is cleared. Package status changes go through
        /// changePackageStatus after the transaction work.
        /// </summary>
        public void SubscriptionAddPayment(IEcommerceController ecommerceController, int userId, int id, int activePackageStatus, int inactivePackageStatus, int overdueDays, Action<Subscription, decimal, string> addPayment, Action<int, _Packages.PackageStatus> changePackageStatus)
        {
            // These flags carry the outcome out of the try/catch, so that status changes and
            // failure-date updates happen after the transaction has been rolled back or committed.
            bool err = false;
            bool packageStatusChangedAction = false;
            int packageId = 0;
            Exception exception = null;
            DateTime? firstFailedPaymentDate = null;
            using (var uow = new UnitOfWork(this.ConnectionString, IsolationLevel.RepeatableRead))
            {
                var conn = uow.Connection;
                var tran = uow.Transaction;

                var subscription = this.GetEcSubscription(userId, id, tran);

                // An archived subscription skips every step; the later blocks then find exception
                // null and no failure date, so nothing runs.
                if (subscription.ArchivedAt == null)
                {
                    var isCanceled = subscription.CanceledAt != null;

                    var packageStatuses = this.GetPackageStatus(subscription.PackageId, subscription.PackageAddonId, tran);

                    var summa = this.GetTransactionsSum(subscription.UserId, subscription.Id, true, tran, []);

                    // Read through ConnectionString, so this query runs outside tran.
                    firstFailedPaymentDate = new SqlCommandBuilder().AddObject(new { userId, id }).GetCommand("SELECT FirstFailedPaymentDate FROM EcSubscriptions WHERE UserId=@userId AND id=@id")
                        .ExecuteScalar<DateTime?>(this.ConnectionString);

                    // When the sum is zero or less, no payment is attempted and nothing is
                    // committed; a stored failure date is still cleared below.
                    if (summa > 0)
                    {
                        try
                        {
                            // The payment is passed as the negated sum with a null comment. With a
                            // null addPayment the code continues as if the payment had succeeded.
                            if (addPayment != null)
                                addPayment(subscription, -summa, null);
                        }
                        catch (Exception e)
                        {
                            // The rollback comes before the overdue check, so no transaction work
                            // from this run remains.
                            if (tran != null)
                                tran.Rollback();
                            if (!isCanceled && packageStatuses != inactivePackageStatus)
                            {
                                var date = DateTime.Now;
                                // With no stored first failure the span is null, and the lifted
                                // comparison below is false, so a first failure never suspends.
                                // With overdueDays = 7, a first failure 8 days ago suspends the
                                // package and one 6 days ago does not.
                                var overdueTimeSpan = firstFailedPaymentDate != null ? (date - firstFailedPaymentDate) : null;

                                if (overdueTimeSpan >= TimeSpan.FromDays(overdueDays))
                                {
                                    if (subscription.PackageId != null)
                                    {
                                        err = true;
                                        packageId = subscription.PackageId.Value;
                                    }
                                    // The notification is queued once the overdue period is
                                    // reached even when PackageId is null and no suspension is
                                    // scheduled.
                                    ecommerceController.AddTaskSendEmailPaymentNotification(userId, id, PaymentNotificationType.PackageSuspended, summa, null, null);
                                }
                            }
                            exception = e;
                        }
                        // Runs only after a successful payment. A package at the inactive status
                        // is then set back to Active.
                        if (exception == null && !isCanceled && packageStatuses == inactivePackageStatus)
                        {
                            if (subscription.PackageId != null)
                            {
                                packageStatusChangedAction = true;
                                packageId = subscription.PackageId.Value;
                            }
                        }

                        if (exception == null)
                        {
                            if (tran != null)
                                tran.Commit();
                        }
                    }
                }

                // Status changes run after the transaction has been committed or rolled back.
                if (err)
                {
                    changePackageStatus(packageId, _Packages.PackageStatus.Suspended);
                }

                if (packageStatusChangedAction)
                {
                    changePackageStatus(packageId, _Packages.PackageStatus.Active);
                }

                // A successful run, or one with nothing owed, clears the stored first failure
                // date.
                if (exception == null && firstFailedPaymentDate != null)
                {
                    UpdateFirstFailedPaymentDate(userId, id, null);
                }

                // Only the first failure stamps the current time; later failures keep the original
                // date, so the overdue period is measured from the first failure. The caught
                // exception is then rethrown.
                if (exception != null)
                {
                    if (firstFailedPaymentDate == null)
                    {
                        firstFailedPaymentDate = DateTime.Now;
                        UpdateFirstFailedPaymentDate(userId, id, firstFailedPaymentDate);
                    }
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Writes FirstFailedPaymentDate for the subscription matched on id and userId; passing
        /// null clears it.
        /// </summary>
        private void UpdateFirstFailedPaymentDate(int userId, int id, DateTime? firstFailedPaymentDate, SqlTransaction? transaction = null)
        {
            new SqlCommandBuilder().AddObject(new
            {
                userId,
                id,
                firstFailedPaymentDate,
            })
            .GetUpdateCommand("EcSubscriptions", "id", "userId")
            .ExecuteNonQuery(this.ConnectionString, transaction);
        }
    }
}
