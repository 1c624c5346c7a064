/*
 * Provides the SQL Server data access for ecommerce prices, account ledger transactions, statement
 * listings, billing-task checks and recurring subscription billing. Ledger writes and billing
 * steps open their own connection and transaction, and pass it into helper reads and writes
 * through their optional SqlTransaction parameters, so balances and totals are computed and stored
 * as one unit. Charging a subscription reads its price and quantities, adds either a catch-up or a
 * prorated amount as a charge transaction plus an invoice item, and moves NextBillingAt forward;
 * invoicing then gathers the items into a new invoice and totals it. All listing methods wrap one
 * shared UNION query that needs table-variable declarations placed ahead of it in the same batch.
 */
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// Loads one EcProductPrices row by id and, for any scheme other than Flat, also loads its
        /// quantity intervals through the same transaction, so callers inside a billing transaction
        /// see a consistent price.
        /// </summary>
        public ProductPrice GetProductPrice(int priceId, SqlTransaction transaction = null)
        {
            var result = new SqlCommandBuilder()
                         .AddObject(new { PriceId = priceId })
                         .GetSelectCommand("EcProductPrices")
                         .First<ProductPrice>(ConnectionString, transaction);
            // Flat prices carry no tiers, so the extra query is skipped and QuantityIntervals is
            // left as the loaded object has it.
            if (result.PricingScheme != PricingScheme.Flat)
            {
                result.QuantityIntervals = GetProductPriceQunaitytIntervals(result.PriceId, transaction);
            }
            return result;
        }

        /// <summary>
        /// Returns every EcProductPriceQuantityInterval row filtered by the price id;
        /// GetProductPrice attaches the list to non-flat prices before they are used to compute
        /// charges.
        /// </summary>
        public List<ProductPriceQuantityInterval> GetProductPriceQunaitytIntervals(int priceId, SqlTransaction transaction = null)
        {
            var result = new SqlCommandBuilder()
                         .AddObject(new { PriceId = priceId })
                         .GetSelectCommand("EcProductPriceQuantityIntervals")
                         .All<ProductPriceQuantityInterval>(ConnectionString, transaction);
            return result;
        }

        /// <summary>
        /// Adds a transaction and keeps the running balance consistent. The balance read, the
        /// insert and the optional follow-up all run in one Serializable transaction, so no other
        /// writer can change or add to the rows just summed before the commit.
        /// </summary>
        public void CreateTransaction(EsTransaction trans, Func<int, SqlTransaction, string> action = null)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (var transaction = con.BeginTransaction(IsolationLevel.Serializable))
                {
                    // The sum is read inside the same transaction, so it already counts every
                    // earlier row for this user and subscription; for example a sum of 100 and an
                    // Amount of -30 gives StartBalance 100 and EndBalance 70.
                    var startBalance = GetTransactionsSum(trans.UserId, trans.SubscriptionId, true, transaction);
                    trans.StartBalance = startBalance;
                    trans.EndBalance = startBalance + trans.Amount;

                    int id = CreateTransaction(trans, transaction);

                    // The callback runs after the insert, receives the new id and the open
                    // transaction, and can write related rows; a non-null string it returns is
                    // stored in the TransactionId column of the new row, while null leaves the row
                    // unchanged.
                    string attachmentQuery = action != null ? action(id, transaction) : null;
                    if (attachmentQuery != null)
                    {
                        new SqlCommandBuilder()
                            .AddObject(new { UserId = trans.UserId, Id = id, TransactionId = attachmentQuery })
                            .GetUpdateCommand("EcTransactions", "Id", "UserId")
                            .ExecuteNonQuery(transaction);
                    }

                    // Nothing is committed until here, so an exception in the sum, the insert or
                    // the callback disposes the transaction and undoes the callback's writes as
                    // well.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Records a ledger transaction and, inside the same database transaction, a matching Sales
        /// entry on the given payment profile that takes the amount off that profile's balance;
        /// returns the new EcTransactions id.
        /// </summary>
        public int CreatePaymentForCreditAccount(EsTransaction trans, int paymentProfileId)
        {
            int transactionId = 0;
            CreateTransaction(trans, (id, transaction) =>
            {
                // The id is only known inside the callback, so it is captured here for the return
                // value.
                transactionId = id;

                var paymentProfile = GetCustomerPaymentProfile(trans.UserId, paymentProfileId);

                // The profile balance is summed within the open transaction, so the new entry's
                // StartBalance follows the last committed or pending profile entry.
                var endBalance = GetPaymentProfileTransactionsSum(trans.UserId, paymentProfileId, transaction);

                // Example: a profile balance of 50 and trans.Amount 20 give Amount -20,
                // StartBalance 50 and EndBalance 30; the new profile transaction id is returned as
                // text and ends up in the EcTransactions row's TransactionId column.
                return CratePaymentProfileTransaction(new PaymentProfileTransaction
                {
                    Id = 0,
                    Amount = -trans.Amount,
                    AttachmentId = null,
                    Comment = null,
                    CreatedAt = DateTime.Now,
                    StartBalance = endBalance,
                    EndBalance = endBalance - trans.Amount,
                    UserId = trans.UserId,
                    PaymentProfileId = paymentProfile.Id,
                    SubscriptionId = trans.SubscriptionId,
                    TransactionId = null,
                    TransactionType = PaymentProfileTransactionType.Sales,
                }, transaction).ToString();
            });

            return transactionId;
        }

        /// <summary>
        /// Inserts the transaction through the AddEcTransaction procedure, which returns the new
        /// id, then adds one EcTransactionAttachments row per file id, all within the caller's
        /// transaction.
        /// </summary>
        private int CreateTransaction(EsTransaction trans, SqlTransaction transaction)
        {
            // The creation time is always set here from the local clock, overwriting any value the
            // caller put on the object.
            trans.CreatedAt = DateTime.Now;

            int transactionId = new SqlCommandBuilder()
                .AddObject(trans, "TransactionId", "AttachmentId", "Id")
                .GetProcedureCommand("AddEcTransaction")
                .ExecuteScalar<int>(ConnectionString, transaction);

            //Add attachments
            if (trans.AttachmentId != null)
            {
                // Each attachment row is keyed by the new transaction id and the user id, which is
                // how GetTransactionsRow and the listing query find them again.
                foreach (var attachmentId in trans.AttachmentId)
                {
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            FileId = attachmentId,
                            TransactionId = transactionId,
                            UserId = trans.UserId
                        })
                        .GetInsertCommand("EcTransactionAttachments")
                    .ExecuteNonQuery(ConnectionString, transaction);
                }
            }

            return transactionId;
        }

        /// <summary>
        /// Builds an SQL CASE expression over the given table alias that yields a display name for
        /// a payment profile, so the same text can be embedded in larger queries.
        /// </summary>
        private string GetPaymentProfileExpression(string alias)
        {
            // NULL for no profile; otherwise a credit-account label, or a name or company prefix
            // followed by the card number, falling back to the account number; for example empty
            // names, Company C and an empty CardNumber give "C, Account Number: " plus the account
            // number.
            return $@"
CASE WHEN {alias}.UserId IS NULL THEN NULL ELSE
    CASE wHEN {alias}.CreditAccountName IS NOT NULL THEN 'Credit Account: ' + {alias}.CreditAccountName 
    ELSE 
        CASE 
		    WHEN {alias}.FirstName IS NOT NULL AND {alias}.FirstName != '' OR {alias}.LastName IS NOT NULL AND {alias}.LastName != '' THEN LTRIM({alias}.FirstName+ ' '+ {alias}.LastName + ', ')
		    WHEN {alias}.Company IS NOT NULL AND {alias}.Company != '' THEN LTRIM({alias}.Company+ ', ')
		    ELSE '' 
	    END +
	    CASE 
		    WHEN {alias}.CardNumber IS NOT NULL AND {alias}.CardNumber != '' THEN 'Card Number: ' + {alias}.CardNumber		
		    ELSE 'Account Number: ' +{alias}.AccountNumber	
	    END
    END
END";
        }

        /// <summary>
        /// Returns one page of the user's statement rows, numbered with ROW_NUMBER over the
        /// requested order; startRow is zero-based.
        /// </summary>
        public DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices)
        {
            // A sort value is kept only if it is a comma-separated list of names made of word
            // characters, dots or brackets, each with an optional ASC or DESC; anything else is
            // dropped and the default order applies.
            if (!string.IsNullOrEmpty(sortColumn)
                && !Regex.IsMatch(sortColumn, @"^[\w\.\[\]]+(\s+(ASC|DESC))?(\s*,\s*[\w\.\[\]]+(\s+(ASC|DESC))?)*$", RegexOptions.IgnoreCase))
            {
                sortColumn = null;
            }

            //Set default sorting order
            if (string.IsNullOrEmpty(sortColumn))
            {
                sortColumn = "CreatedAt DESC";
            }
            else if (!sortColumn.StartsWith("CreatedAt"))
            {
                sortColumn += ", CreatedAt DESC";
            }


            var sql = GetTransactionsCommand(userId, subscriptionId, openInvoices);

            // The inner query joins the table variables @EcTransactions and @EcPaymentProfiles, so
            // their declarations are placed ahead of it; with startRow 20 and maximumRows 10 the
            // filter keeps RowN 21 to 30.
            sql.CommandText = $@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
{GetDeclarationsForEcTransactionsDecrypted()}
SELECT * FROM  (SELECT ROW_NUMBER() OVER (ORDER BY  {sortColumn}) as RowN, T.*  FROM  (
{sql.CommandText}
) T)T WHERE T.RowN BETWEEN {startRow + 1} AND {startRow + maximumRows}
";

            // Runs the whole batch and returns the page as a DataTable.
            return sql.FillDataTable(ConnectionString);
        }

        /// <summary>
        /// Returns the full statement, without paging, optionally limited to rows created on or
        /// after fromDate, mapped to AccountStatementItem objects.
        /// </summary>
        public List<AccountStatementItem> GetTransactionsDataSourceFromDate(int userId, int? subscriptionId, bool openInvoices, DateTime? fromDate)
        {
            var sql = GetTransactionsCommand(userId, subscriptionId, openInvoices, fromDate);
            // With a fromDate the date-aware overload builds the transaction declarations, and the
            // same date is applied in both UNION branches by GetTransactionsCommand.
            sql.CommandText = $@"
                {GetDeclarationsForEcPaymentProfilesDecrypted()}
                {(fromDate != null ? GetDeclarationsForEcTransactionsDecrypted((DateTime)fromDate) : GetDeclarationsForEcTransactionsDecrypted())}
                {sql.CommandText}
                ";
            // Missing Amount or Balance become 0; TransactionId and CheckNumber are joined into
            // one text, and the product text reads RelatedEntityName, a period, then ProductName.
            var r = sql.FillDataTable(ConnectionString).AsEnumerable().Select(t => new AccountStatementItem()
            {
                Id = t.Field<int>("Id"),
                InvoiceNo = t.Field<int?>("InvoiceId") + "" ?? "",
                Date = t.Field<DateTime>("CreatedAt"),
                SubscriptionProducts = $"{t.Field<string>("RelatedEntityName")}. {t.Field<string>("ProductName")}",
                TransactionIDCheckNumber = t.Field<string>("TransactionId") + t.Field<string>("CheckNumber"),
                Type = t.Field<string>("TransactionTypeName"),
                PaymentProfile = t.Field<string>("PaymentProfileName"),
                Comment = t.Field<string>("Comment"),
                Amount = t.Field<decimal?>("Amount") ?? 0,
                Unpaid = t.Field<decimal?>("Balance") ?? 0
            }).ToList();
            return r;
        }

        //Gets transactions count
        public int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices)
        {
            // Wraps the same UNION in COUNT(*), so the total matches the rows
            // GetTransactionsDataSource pages through for the same arguments.
            var sql = GetTransactionsCommand(userId, subscriptionId, openInvoices);
            sql.CommandText = $@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
{GetDeclarationsForEcTransactionsDecrypted()}
SELECT COUNT(*) as Cnt FROM (
{sql.CommandText}
) T";

            return sql.ExecuteScalar<int>(ConnectionString);
        }

        /// <summary>
        /// Returns the statement row for one transaction with an added Attachments column holding
        /// its file ids as comma-separated text.
        /// </summary>
        public DataTable GetTransactionsRow(int userId, int transactionId)
        {
            var cmd = GetTransactionsCommand(userId, null);
            cmd.CommandText = $@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
{GetDeclarationsForEcTransactionsDecrypted()}
SELECT * FROM (
{cmd.CommandText}
) T WHERE T.Id=@id
";

            // The id filter is a parameter on the outer SELECT, while the user filter is already
            // bound inside GetTransactionsCommand.
            cmd.Parameters.Add(new SqlParameter("@id", SqlDbType.Int)
            {
                Value = transactionId
            });
            var dataTable = cmd.FillDataTable(ConnectionString);

            // Reads the attached file ids with a separate command and a DataReader, collecting
            // them in the order the reader returns them.
            var result = new SqlCommandBuilder()
                        .AddObject(new { TransactionId = transactionId, UserId = userId })
                        .GetSelectCommand("EcTransactionAttachments")
                        .Execute<List<int>>(ConnectionString, null, command =>
                        {
                            var fileIds = new List<int>();
                            using (var reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    fileIds.Add((int)reader["FileId"]);
                                }
                            }
                            return fileIds;
                        });
            dataTable.Columns.Add("Attachments");
            // Rows[0] expects the query to have returned the row; when no row matches, this
            // indexing throws.
            dataTable.Rows[0]["Attachments"] = string.Join(",", result);

            return dataTable;
        }

        /// <summary>
        /// Loads a single transaction through the GetEcTransaction procedure, filtered by both
        /// transaction id and user id, optionally inside a caller's transaction.
        /// </summary>
        public EsTransaction GetTransaction(int userId, int transactionId, SqlTransaction transaction = null)
        {
            var tr = new SqlCommandBuilder()
                        .AddObject(new { TransactionId = transactionId, UserId = userId })
                        .GetProcedureCommand("GetEcTransaction")
                        .First<EsTransaction>(ConnectionString, transaction);
            return tr;
        }

        private SqlCommandBuilder.Command GetTransactionsCommand(int userId, int? subscriptionId, bool openInvoices = false, DateTime? fromDate = null)
        {
            var a = new SqlCommandBuilder();
            a.AddObject(new { userId, subscriptionId, openInvoices });
            // The first branch lists transactions on no invoice item, leaves out type 2 (Charge)
            // and yields nothing when openInvoices is true; for payment types 0, 4, 8 and 9
            // Balance is -Amount less any payment-transaction amount, so 50 and 30 give -80. The
            // second branch gives one row per invoice, tied to the lowest-id non-zero transaction
            // among its items, with the invoice's Amount and UnpaidAmount. Both accept the
            // subscription or its children.
            return a.GetCommand($@"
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
        WHEN EcTransactions.TransactionType =0 THEN 'Payment' 
        WHEN EcTransactions.TransactionType =1 THEN 'Refund'
        WHEN EcTransactions.TransactionType =2 THEN 'Charge'     
        WHEN EcTransactions.TransactionType =3 THEN 'Adjustment (debit)'
        WHEN EcTransactions.TransactionType =4 THEN 'Offline Payment' 
        WHEN EcTransactions.TransactionType =5 THEN 'Cancellation' 
        WHEN EcTransactions.TransactionType =6 THEN 'Reactivation' 
        WHEN EcTransactions.TransactionType =7 THEN 'Adjustment (credit)'
        WHEN EcTransactions.TransactionType =8 THEN 'Check'
        WHEN EcTransactions.TransactionType =9 THEN 'Wire transfer'
        ELSE '-'
    END AS TransactionTypeName,
	EcTransactions.PaymentProfileId,
    CASE WHEN EcTransactions.PaymentProfileId IS NULL AND EcTransactions.TransactionType IN (1,4) THEN 'Credit Account' ELSE
	    {GetPaymentProfileExpression("EcPaymentProfiles")} 
    END AS PaymentProfileName,
	EcTransactions.Amount,
	CASE WHEN EcTransactions.TransactionType IN (0,4,8,9) THEN 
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
          , 1, 1, '')  AS Attachments
FROM EcTransactions
JOIN @EcTransactions EcTransactionsDecrypted on EcTransactions.Id = EcTransactionsDecrypted.Id
JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId
JOIN EcSubscriptionsPackageData spd ON EcSubscriptions.Id = spd.SubscriptionId
LEFT JOIN @EcPaymentProfiles EcPaymentProfiles ON EcPaymentProfiles.Id = EcTransactions.PaymentProfileId AND EcPaymentProfiles.UserId = EcTransactions.UserId
LEFT JOIN EcInvoiceItems ON EcInvoiceItems.TransactionId = EcTransactions.Id AND EcInvoiceItems.UserId = EcTransactions.UserId 
LEFT JOIN EcPaymentTransactions ON EcPaymentTransactions.TransactionId = EcTransactions.Id AND EcPaymentTransactions.UserId = EcTransactions.UserId 
WHERE EcInvoiceItems.InvoiceId IS NULL AND EcTransactions.UserId = @userId 
    AND (@subscriptionId IS NULL OR EcSubscriptions.Id=@subscriptionId OR EcSubscriptions.ParentId=@subscriptionId)
    {(fromDate == null ? "" : $"AND EcTransactions.CreatedAt >= '{fromDate.Value.ToString("yyyy/MM/dd")}'")}
    AND @openInvoices = 0 AND EcTransactions.TransactionType <> 2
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
    ''  AS Attachments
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
    {(fromDate == null ? "" : $"AND EcTransactions.CreatedAt >= '{fromDate.Value.ToString("yyyy/MM/dd")}'")}
    {(openInvoices ? "AND EcInvoices.UnpaidAmount <> 0" : "")}
");
        }

        /// <summary>
        /// Reports whether any UserSettings row has the ecommerce policy Enabled property equal to
        /// bool.TrueString; the value is converted to nvarchar(max) before the comparison.
        /// </summary>
        public bool AnyEcommerceEnabledUser()
        {
            var a = new SqlCommandBuilder();
            a.AddObject(new { SettingsName = "SettingsEcommercePolicy", PropertyName = "Enabled", PropertyValue = bool.TrueString });
            return a.GetCommand("SELECT * FROM UserSettings WHERE SettingsName=@SettingsName AND PropertyName=@PropertyName AND CONVERT(nvarchar(max), PropertyValue)=@PropertyValue ")
                .Any(ConnectionString);
        }

        /// <summary>
        /// Reports whether any Schedule row exists for the ecommerce charge task with the Daily
        /// schedule type.
        /// </summary>
        public bool AnyDaylyChargeTask()
        {
            var a = new SqlCommandBuilder();
            a.AddObject(new { TaskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE", ScheduleTypeId = "Daily" });
            return a.GetSelectCommand("Schedule").Any(ConnectionString);
        }

        /// <summary>
        /// Reports whether an enabled one-time schedule of the ecommerce charge task exists whose
        /// start time is at or before the database server's current time.
        /// </summary>
        public static bool AnyOneTimeChargeTask()
        {
            var a = new SqlCommandBuilder();
            a.AddObject(new { TaskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE" });
            return a.GetCommand("SELECT ScheduleId FROM Schedule WHERE TaskID=@taskId AND ScheduleTypeID='OneTime' AND Enabled =1 AND StartTime<=GETDATE()")
                .Any(ConnectionString);
        }

        /// <summary>
        /// Reads the Quantity of a package addon; SubscriptionAddCharge uses it as the quantity for
        /// both pricing and the invoice item.
        /// </summary>
        public int GetPackageAddonQuantity(int packageAddonId, SqlTransaction transaction = null)
        {
            var a = new SqlCommandBuilder();
            a.AddObject(new { PackageAddonId = packageAddonId });
            return a.GetCommand("SELECT Quantity FROM PackageAddons WHERE PackageAddonId=@packageAddonId")
                .ExecuteScalar<int>(ConnectionString, transaction);
        }

        /// <summary>
        /// Counts domains with both Privacy and AutoRenew set that belong to subscriptions of this
        /// addon; the count is passed to the price calculation in the catch-up branch of
        /// SubscriptionAddCharge.
        /// </summary>
        public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId, SqlTransaction transaction = null)
        {
            var a = new SqlCommandBuilder();
            a.AddObject(new { PackageAddonId = packageAddonId });
            return a.GetCommand(@"
SELECT COUNT(*)
FROM DomainRegistrarDomains d
JOIN EcSubscriptions s ON s.Id = d.SubscriptionId
WHERE 
	d.Privacy=1 
	AND d.AutoRenew=1
	AND s.PackageAddonId=@packageAddonId
")
                .ExecuteScalar<int>(ConnectionString, transaction);
        }

        /// <summary>
        /// Charges one subscription: adds a charge transaction and an invoice item, then moves
        /// NextBillingAt forward, all in one RepeatableRead transaction so the subscription row
        /// read at the start stays share-locked until the commit.
        /// </summary>
        public void SubscriptionAddCharge(int userId, int id)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();

                using (var transaction = con.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    var s = GetEcSubscription(userId, id, transaction);

                    // Canceled, set-to-cancel or archived subscriptions are skipped; the
                    // transaction is then disposed without a commit and nothing is written.
                    if (s.CanceledAt == null && !s.CancelAtEndOfPeriod)
                    {
                        if (s.ArchivedAt == null)
                        {
                            var price = GetProductPrice(s.PriceId, transaction);
                            // Billing starts from the later of NextBillingAt and CreatedAt, so a
                            // subscription never gets charged for time before it was created.
                            var nextBillingAt = s.NextBillingAt > s.CreatedAt ? s.NextBillingAt : s.CreatedAt;
                            decimal amount = 0;

                            // Package subscriptions are billed for quantity 1 with no private
                            // domains; addons use the addon's quantity and its private-domain
                            // count.
                            var quantity = s.IsAddon() ? GetPackageAddonQuantity(s.PackageAddonId.Value, transaction) : 1;
                            var privateDomainsQuantity = s.IsAddon() ? GetPackageAddonPrivateDomainsQuantity(s.PackageAddonId.Value, transaction) : 0;
                            
                            
                            // The overridden price is read within the transaction and passed to
                            // every GetPrice call below.
                            var overriddenPrice = GetOverriddenPrice(s.UserId, s.Id, transaction);

                            // A due date in the past gets the full price for each elapsed period;
                            // a date still ahead gets a prorated charge up to that date.
                            if (nextBillingAt <= DateTime.Now)
                            {
                                while (nextBillingAt <= DateTime.Now)
                                {
                                    amount += price.GetPrice(quantity, overriddenPrice, privateDomainsQuantity);

                                    // Each pass moves forward by one interval from the date part;
                                    // for a monthly interval of 1 starting Jan 15 10:00 with today
                                    // Mar 20, the loop charges three times (Jan 15, Feb 15, Mar
                                    // 15) and ends at Apr 15 00:00.
                                    nextBillingAt = nextBillingAt.Date.AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? price.Interval : 0) //remove time part (for intervals less than 1 day)
                                                              .AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? price.Interval : 0)
                                                              .AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? price.Interval : 0);
                                }
                            }
                            else
                            {
                                //Add prorated charge
                                double diffInMinutes = (nextBillingAt - s.CreatedAt.Date).TotalMinutes; //Round to date, not time span

                                // Steps one interval back from the next billing date to measure
                                // the length of the current period.
                                var prevBilingAt = nextBillingAt.AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? -price.Interval : 0)
                                                    .AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? -price.Interval : 0)
                                                    .AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? -price.Interval : 0);

                                // Example: monthly interval 1 and next billing Feb 1 give a
                                // previous date of Jan 1 and a period of 31 days, 44640 minutes.
                                double periodInMinutes = (nextBillingAt - prevBilingAt).TotalMinutes;

                                // Continuing the example, a creation date of Jan 10 gives 22 days
                                // (31680 minutes), and at price 30 the charge is 31680 * 30 /
                                // 44640 = 21.29 after rounding to 2 places; this branch passes 0
                                // private domains.
                                amount = (decimal)Math.Round(diffInMinutes * (double)price.GetPrice(quantity, overriddenPrice, 0) / periodInMinutes, 2);
                            }

                            // The charge is written by the SubscriptionAddCharge overload on the
                            // same transaction and its id links the invoice item below.
                            int transactionId = SubscriptionAddCharge(s, amount, transaction: transaction);

                            // EndDateTime is the advanced billing date; StartDateTime uses the
                            // subscription's stored NextBillingAt for packages, and TaxCode comes
                            // from the product of the price's plan.
                            new SqlCommandBuilder()
                                .AddObject(new EcInvoiceItem
                                {
                                    UserId = userId,
                                    TransactionId = transactionId,
                                    Quantity = quantity,
                                    Amount = amount,
                                    StartDateTime = s.IsAddon() ? DateTime.Now : s.NextBillingAt, //Store when addon is billed, not when package is billed
                                    EndDateTime = nextBillingAt,
                                    TaxCode = GetProduct(price.PlanId, false, transaction).TaxCategory,
                                })
                                .GetProcedureCommand("AddEcInvoiceItem")
                                .ExecuteNonQuery(transaction);


                            // Storing the advanced date is what keeps the next run from charging
                            // the same periods again; the subscription also stops being a trial.
                            new SqlCommandBuilder()
                                .AddObject(new
                                {
                                    UserId = userId,
                                    Id = id,
                                    NextBillingAt = nextBillingAt,
                                    IsTrial = false
                                })
                                .GetUpdateCommand("EcSubscriptions", "Id", "UserId")
                                .ExecuteNonQuery(transaction);

                            // Only reached for active, unarchived subscriptions, so the charge,
                            // invoice item and date update are committed together.
                            transaction.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates an invoice for a subscription, hands its items to the UpdateEcInvoiceItem
        /// procedure with the new invoice id, and sets the invoice amounts from its items, all in
        /// one transaction; returns the new invoice id.
        /// </summary>
        public int? SubscriptionAddInvoice(int userId, int id)
        {
            int? invoiceId;
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (var transaction = con.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // The insert selects SCOPE_IDENTITY, so the new invoice id is available for
                    // the two following commands.
                    invoiceId = new SqlCommandBuilder()
                                .AddObject(new EcInvoice { CreatedAt = DateTime.Now, UserId = userId, SubscriptionId = id })
                                .GetInsertCommand("EcInvoices", "Id")
                                .SelectScopeIdentity(SqlDbType.Int)
                                .ExecuteScalar<int>(transaction);

                    // The procedure receives the subscription, user, new invoice id and status so
                    // it can attach the subscription's items to this invoice.
                    new SqlCommandBuilder()
                        .AddObject(new { SubscriptionId = id, UserId = userId, InvoiceId = invoiceId.Value, Status = 2 }) //Invoiced
                        .GetProcedureCommand("UpdateEcInvoiceItem")
                        .ExecuteNonQuery(transaction);

                    // Amount and UnpaidAmount both start as the sum of the invoice's items; if no
                    // items carry this invoice id, the join matches nothing and the amounts are
                    // left as inserted.
                    new SqlCommandBuilder()
                        .AddObject(new { invoiceId = invoiceId.Value })
                        .GetCommand(
                            @"UPDATE EcInvoices
	                        SET EcInvoices.Amount = EcInvoiceItems.Amount, EcInvoices.UnpaidAmount = EcInvoiceItems.Amount
	                        FROM EcInvoices
	                        JOIN (SELECT InvoiceId, UserId, SUM(Amount) Amount FROM EcInvoiceItems GROUP BY InvoiceId, UserId) EcInvoiceItems 
                                ON EcInvoiceItems.InvoiceId = EcInvoices.Id AND EcInvoiceItems.UserId = EcInvoices.UserId
	                        WHERE EcInvoices.Id = @invoiceId;")
                        .ExecuteNonQuery(transaction);

                    // Insert, item update and totals become visible together; an exception before
                    // this line discards all three.
                    transaction.Commit();
                }
            }

            return invoiceId;
        }
    }
}
