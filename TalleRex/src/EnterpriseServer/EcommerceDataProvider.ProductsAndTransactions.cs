/*
 * Reads ecommerce products, prices and account transactions, and writes transactions, using
 * SqlCommandBuilder to turn anonymous objects into parameters for raw SQL, generated table
 * commands or stored procedures. GetProduct loads a product row and then its prices, and every
 * price that is not OnlyFixed gets its quantity intervals. New transactions go through the public
 * CreateTransaction, which computes start and end balances, inserts the row with its attachments
 * and runs an optional callback, all in one Serializable transaction. The listing, counting and
 * single-row readers all wrap the same UNION query from GetTransactionsCommand, placing
 * table-variable declaration blocks ahead of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net.Mail;
using System.Data;
using System.Data.SqlClient;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        public Product[] GetAddonProducts(int planId, bool all, SqlTransaction transaction = null)
        {
            // Returns products of add-on plans whose prices point, through ParentPriceId, to a
            // price of planId. DISTINCT is needed because one product joins once per matching
            // price row. When all is false, plans with a nonzero 'DomainRegistrar.TopLevelDomains'
            // quota are left out, using the same test as IsDomainProduct.
            var cmd = new SqlCommandBuilder().
                AddObject(new { planId }).
                GetCommand($@"SELECT DISTINCT EcProducts.* 
FROM EcProducts
JOIN HostingPlans ON HostingPlans.PlanID = EcProducts.PlanId
JOIN EcProductPrices ON EcProductPrices.PlanID = EcProducts.PlanId
JOIN EcProductPrices AS ParentEcProductPrices ON EcProductPrices.ParentPriceId = ParentEcProductPrices.PriceId
WHERE HostingPlans.IsAddon=1 AND ParentEcProductPrices.PlanId = @planId
{ (all ? "" : @"AND EcProducts.PlanId NOT IN (SELECT
    DISTINCT pq.PlanId
    FROM HostingPlanQuotas pq
    JOIN Quotas q ON q.QuotaID = pq.QuotaID
    WHERE
        q.QuotaName='DomainRegistrar.TopLevelDomains'
        AND ISNULL(pq.QuotaValue, 0) <> 0
    )") }
"
);

            return cmd.All<Product>(ConnectionString, transaction).ToArray();
        }
        
        /// <summary>
        /// True when the plan has a 'DomainRegistrar.TopLevelDomains' quota with a nonzero value;
        /// ISNULL makes a NULL value count as 0, so such a plan is not a domain product.
        /// </summary>
        public bool IsDomainProduct(int planId)
        {
            var cmd = new SqlCommandBuilder().
                AddObject(new { planId }).
                GetCommand(@"SELECT
    DISTINCT pq.PlanId
    FROM HostingPlanQuotas pq
    JOIN Quotas q ON q.QuotaID = pq.QuotaID
    WHERE
        q.QuotaName='DomainRegistrar.TopLevelDomains'
        AND pq.PlanId = @planId
        AND ISNULL(pq.QuotaValue, 0) <> 0
");

            return cmd.Any(ConnectionString);
        }

        public Product GetProduct(int planId, bool includeArchivedPrices = false, SqlTransaction transaction = null)
        {
            // The caller's transaction is passed to both reads, so rows written earlier in that
            // transaction are visible here.
            Product product = new SqlCommandBuilder()
                .AddObject(new { planId })
                .GetSelectCommand("EcProducts")
                .First<Product>(ConnectionString, transaction);

            // Prices are loaded only when a product row came back; otherwise null is returned as
            // is.
            if (product != null)
            {
                product.Prices = GetProductPrices(planId, includeArchivedPrices, transaction);
            }

            return product;
        }

        public List<ProductPrice> GetProductPrices(int planId, bool includeArchivedPrices, SqlTransaction transaction)
        {
            // AddObjectIf adds the ArchivedAt = DBNull.Value condition only when
            // includeArchivedPrices is false; when it is true no ArchivedAt condition is added and
            // every price of the plan is read.
            var prices = new SqlCommandBuilder()
                .AddObject(new { planId })
                .AddObjectIf(new { ArchivedAt = DBNull.Value }, () => !includeArchivedPrices)
                .GetSelectCommand("EcProductPrices")
                .All<ProductPrice>(ConnectionString, transaction);

            foreach (var price in prices)
            {
                // OnlyFixed prices carry no quantity intervals; every other scheme costs one extra
                // query per price.
                if (price.PricingScheme != PricingScheme.OnlyFixed)
                {
                    price.QuantityIntervals = GetProductPriceQunaitytIntervals(price.PriceId, transaction);
                }
            }

            return prices;
        }

        public ProductPrice GetProductPrice(int priceId, SqlTransaction transaction = null)
        {
            
            // Same interval rule as GetProductPrices, but for a single price looked up by its id.
            ProductPrice price = new SqlCommandBuilder()
                .AddObject(new { priceId })
                .GetSelectCommand("EcProductPrices")
                .First<ProductPrice>(ConnectionString, transaction);
            
            if (price.PricingScheme != PricingScheme.OnlyFixed)
            {
                price.QuantityIntervals = GetProductPriceQunaitytIntervals(price.PriceId, transaction);
            }

            return price;
        }
        
        public List<ProductPriceQuantityInterval> GetProductPriceQunaitytIntervals(int priceId, SqlTransaction transaction = null)
        {
            // Returns all interval rows of the price; the shown query sets no order.
            var intervals = new SqlCommandBuilder()
                .AddObject(new { priceId })
                .GetSelectCommand("EcProductPriceQuantityIntervals")
                .All<ProductPriceQuantityInterval>(ConnectionString, transaction);
            
            return intervals;
        }

        /// <summary>
        /// Adds a transaction and keeps the running balance in step. The balance is read and the
        /// row is written inside one Serializable transaction, so the sum used for StartBalance
        /// is held until commit.
        /// </summary>
        public void CreateTransaction(EsTransaction trans, Func<int, SqlTransaction, string> action = null)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction(IsolationLevel.Serializable))
                {
                    // The sum is read inside the Serializable transaction, so the balance used
                    // below is held until commit.
                    var balance = GetTransactionsSum(trans.UserId, trans.SubscriptionId, true, transaction);
                    trans.StartBalance = balance;
                    // Example: a current balance of 100 and an Amount of -30 give StartBalance 100
                    // and EndBalance 70.
                    trans.EndBalance = balance + trans.Amount;
                    
                    int transId = CreateTransaction(trans, transaction);
                    
                    // The callback gets the new id and the same transaction, so its writes commit
                    // or roll back together with the transaction row; a null result leaves Comment
                    // unchanged.
                    var comment = action?.Invoke(transId, transaction);

                    if (comment != null)
                    {
                        // Writes the callback's string into Comment, keyed by both Id and UserId.
                        new SqlCommandBuilder().
                            AddObject(new {UserId = trans.UserId, Id = transId, Comment = comment}).
                            GetUpdateCommand("EcTransactions", "Id", "UserId").
                            ExecuteNonQuery(transaction);
                    }
                    
                    // If any step above throws, Commit is never reached and disposing the
                    // transaction rolls all of it back.
                    transaction.Commit();
                }
            }
        }
        
        /// <summary>
        /// Records trans and, inside the same database transaction, a Manual payment profile entry
        /// with the negated amount. The EcTransactions id is captured by the callback and returned,
        /// while the profile entry's id becomes the transaction's comment.
        /// </summary>
        public int CreatePaymentForCreditAccount(EsTransaction trans, int paymentProfileId)
        {
            int transId = 0;

            CreateTransaction(
                trans,
                (int id, SqlTransaction transaction) =>
                {
                    transId = id;
                    var profile = GetCustomerPaymentProfile(trans.UserId, paymentProfileId);
                    
                    // Example: a profile sum of 200 and trans.Amount of 50 give an entry of -50
                    // with StartBalance 200 and EndBalance 150.
                    var startBalance = GetPaymentProfileTransactionsSum(trans.UserId, paymentProfileId, transaction);
                    
                    var profileTransId = CratePaymentProfileTransaction(new PaymentProfileTransaction()
                        {
                            Id = 0,
                            Amount = -trans.Amount,
                            AttachmentId = null,
                            Comment = null,
                            CreatedAt = DateTime.Now,
                            StartBalance = startBalance,
                            EndBalance = startBalance - trans.Amount,
                            UserId = trans.UserId,
                            PaymentProfileId = profile.Id,
                            SubscriptionId = trans.SubscriptionId,
                            TransactionId = null,
                            TransactionType = PaymentProfileTransactionType.Manual,
                            TransactionPaymentProfileId = null
                        },
                        transaction);
                    
                    return profileTransId.ToString();
                });

            return transId;
        }

        /// <summary>
        /// Stamps CreatedAt with local time, inserts through the AddEcTransaction procedure and
        /// takes its scalar result as the new id.
        /// </summary>
        private int CreateTransaction(EsTransaction trans, SqlTransaction transaction)
        {
            trans.CreatedAt = DateTime.Now;
            
            var transId = new SqlCommandBuilder()
                .AddObject(trans, "TransactionId", "AttachmentId", "Id")
                .GetProcedureCommand("AddEcTransaction")
                .ExecuteScalar<int>(ConnectionString, transaction);

            // One EcTransactionAttachments row is inserted per file id; a null AttachmentId list
            // adds none.
            if (trans.AttachmentId != null)
            {
                foreach (int fileId in trans.AttachmentId)
                {
                    new SqlCommandBuilder()
                    .AddObject(new { FileId = fileId, TransactionId = transId, UserId = trans.UserId })
                    .GetInsertCommand("EcTransactionAttachments")
                    .ExecuteNonQuery(ConnectionString, transaction);
                }
            }

            return transId;
        }
        
        
        /// <summary>
        /// Builds a SQL expression giving a display name for the payment profile joined under
        /// alias. It yields NULL when no profile row was joined (UserId NULL after the left join),
        /// 'Credit Account: ' plus the name for credit accounts, and otherwise the holder name or
        /// company followed by the card or account number. Example: FirstName 'A', LastName 'B',
        /// CardNumber '1111' give 'A B, Card Number: 1111'.
        /// </summary>
        private string GetPaymentProfileExpression(string alias)
        {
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
        

        public DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices)
        {
            // sortColumn is spliced into the ORDER BY text, so only dotted word names with an
            // optional ASC or DESC are kept; anything else falls back to the default below.
            if (!string.IsNullOrEmpty(sortColumn) && !Regex.IsMatch(sortColumn, @"^[\w\.]+(\s+(ASC|DESC))?$", RegexOptions.IgnoreCase))
            {
                sortColumn = null;
            }

            if (string.IsNullOrEmpty(sortColumn))
            {
                sortColumn = "CreatedAt DESC";
            }
            else if (!sortColumn.StartsWith("CreatedAt"))
            {
               sortColumn += ", CreatedAt DESC" ;
            }
            
            var cmd = GetTransactionsCommand(userId, subscriptionId, openInvoices);

            // The declaration blocks come first because the inner query reads the @EcTransactions
            // and @EcPaymentProfiles table variables. startRow is zero-based: startRow 20 with
            // maximumRows 10 selects RowN 21 through 30.
            cmd.CommandText = $@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
{GetDeclarationsForEcTransactionsDecrypted()}
SELECT * FROM  (SELECT ROW_NUMBER() OVER (ORDER BY  {sortColumn}) as RowN, T.*  FROM  (
{cmd.CommandText}
) T)T WHERE T.RowN BETWEEN {startRow + 1} AND {startRow + maximumRows}
";
                        
            return cmd.FillDataTable(ConnectionString);
        }
        
        

        public List<Code.Common.OfflineDocuments.Models.AccountStatementItem> GetTransactionsDataSourceFromDate(int userId, int? subscriptionId, bool openInvoices, DateTime? fromDate)
        {
            // fromDate filters the query on CreatedAt and is also handed to the transactions
            // declaration overload.
            var cmd = GetTransactionsCommand(userId, subscriptionId, openInvoices, fromDate);

            cmd.CommandText = $@"
                {GetDeclarationsForEcPaymentProfilesDecrypted()}
                {(fromDate.HasValue ? GetDeclarationsForEcTransactionsDecrypted((DateTime)fromDate) : GetDeclarationsForEcTransactionsDecrypted())}
                {cmd.CommandText}
                ";

            // Maps each row to a statement item. SubscriptionProducts joins RelatedEntityName and
            // ProductName with '. ', TransactionIDCheckNumber concatenates the two values, and a
            // DBNull Balance becomes an Unpaid of 0.
            var items = cmd.FillDataTable(ConnectionString).Rows.Cast<DataRow>().Select((dr) => new Code.Common.OfflineDocuments.Models.AccountStatementItem()
            {
                Id = Convert.ToInt32(dr["Id"]),
                InvoiceNo = dr["InvoiceId"]?.ToString() ?? "",
                Date = Convert.ToDateTime(dr["CreatedAt"]),
                SubscriptionProducts = dr["RelatedEntityName"].ToString() + ". " + dr["ProductName"]?.ToString(),
                TransactionIDCheckNumber = dr["TransactionId"]?.ToString() + dr["CheckNumber"]?.ToString(),
                Type = dr["TransactionTypeName"].ToString(),
                PaymentProfile = dr["PaymentProfileName"].ToString(),
                Comment = dr["Comment"].ToString(),
                Amount = Convert.ToDecimal(dr["Amount"]?.ToString() ?? "0"),
                Unpaid = dr["Balance"] == DBNull.Value ? 0m : Convert.ToDecimal(dr["Balance"])
            });

            return items.ToList();
        }
        

        public int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices)
        {
            // Uses the same filters and declarations as GetTransactionsDataSource, but no sort or
            // paging, so it gives the total that paging runs through.
            var cmd = GetTransactionsCommand(userId, subscriptionId, openInvoices);
            
            cmd.CommandText = $@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
{GetDeclarationsForEcTransactionsDecrypted()}
SELECT COUNT(*) as Cnt FROM (
{cmd.CommandText}
) T";
            
            return cmd.ExecuteScalar<int>(ConnectionString);
        }

        public DataTable GetTransactionsRow(int userId, int transactionId)
        {
            // No subscription filter is applied and openInvoices keeps its default of false, so
            // both halves of the union are searched for the id.
            var cmd = GetTransactionsCommand(userId, null);

            cmd.CommandText = $@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
{GetDeclarationsForEcTransactionsDecrypted()}
SELECT * FROM (
{cmd.CommandText}
) T WHERE T.Id=@id
";

            // @id is added by hand because the outer filter is text added after the builder made
            // its parameters.
            cmd.Parameters.Add(new SqlParameter("@id", SqlDbType.Int) {Value = transactionId});

            var t = cmd.FillDataTable(ConnectionString);

            // Reads the transaction's attachment file ids with a data reader and stores them as a
            // comma list on the first row; file ids 3 and 7 give '3,7'.
            var atatchments = new SqlCommandBuilder()
                .AddObject(new { TransactionId = transactionId, UserId = userId })
                .GetSelectCommand("EcTransactionAttachments")
                .Execute(ConnectionString, null, (c) =>
                {
                    List<int> result = new List<int>();
                    
                    using (var reader = c.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add((int)reader["FileId"]);
                        }
                    }

                    return result;
                });

            t.Columns.Add("Attachments");
            t.Rows[0]["Attachments"] = string.Join(",", atatchments);

            return t;
        }
        
        
        public EsTransaction GetTransaction(int userId, int transactionId, SqlTransaction transaction = null)
        {
            // Reads a single transaction through the GetEcTransaction procedure, matched on both
            // Id and UserId.
            return new SqlCommandBuilder()
                .AddObject(new { Id = transactionId, UserId = userId})
                .GetProcedureCommand("GetEcTransaction")
                .First<EsTransaction>(ConnectionString, transaction);
        }

        private SqlCommandBuilder.Command GetTransactionsCommand(int userId, int? subscriptionId, bool openInvoices = false, DateTime? fromDate = null)
        {
            var b = new SqlCommandBuilder()
                .AddObject(new {userId, subscriptionId, openInvoices});

            var cmd = b.GetCommand($@"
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
    {(!fromDate.HasValue ? "" : "AND EcTransactions.CreatedAt >= @fromDate")}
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
    {(!fromDate.HasValue ? "" : "AND EcTransactions.CreatedAt >= @fromDate")}
    {(openInvoices ? "AND EcInvoices.UnpaidAmount <> 0" : "")}
");

            // @fromDate is added only when the SQL refers to it. Its time is cut to midnight, so a
            // 14:30 input still includes that whole day.
            if (fromDate.HasValue)
            {
                cmd.Parameters.Add(new SqlParameter("@fromDate", SqlDbType.DateTime) { Value = fromDate.Value.Date });
            }

            return cmd;
        }

        public bool AnyEcommerceEnabledUser()
        {
            // True when any user has the ecommerce policy setting Enabled stored as
            // bool.TrueString, that is 'True'; PropertyValue is converted to nvarchar(max) before
            // it is compared.
            var cmd = new SqlCommandBuilder()
                .AddObject(new {SettingsName = "SettingsEcommercePolicy", PropertyName = "Enabled", PropertyValue = bool.TrueString})
                .GetCommand("SELECT * FROM UserSettings WHERE SettingsName=@SettingsName AND PropertyName=@PropertyName AND CONVERT(nvarchar(max), PropertyValue)=@PropertyValue ");

            return cmd.Any(ConnectionString);

        }

        public bool AnyDaylyChargeTask()
        {
            // Matches any Schedule row with the charge task id and the Daily type; unlike
            // AnyOneTimeChargeTask, it checks neither Enabled nor StartTime.
            var cmd = new SqlCommandBuilder()
                .AddObject(new {taskId  = "SCHEDULE_TASK_ECOMMERCE_CHARGE", scheduleTypeId = "Daily"})
                .GetSelectCommand("Schedule");

            return cmd.Any(ConnectionString);

        }

        public static bool AnyOneTimeChargeTask()
        {
            // Only enabled OneTime schedules for the charge task whose StartTime is already
            // reached by the database server's clock (GETDATE) count.
            var cmd = new SqlCommandBuilder()
                .AddObject(new { taskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE" })
                .GetCommand("SELECT ScheduleId FROM Schedule WHERE TaskID=@taskId AND ScheduleTypeID='OneTime' AND Enabled =1 AND StartTime<=GETDATE()");

            return cmd.Any(ConnectionString);

        }

        public int GetPackageAddonQuantity(int packageAddonId, SqlTransaction transaction = null)
        {
            // Reads the Quantity column of the given package add-on row.
            return new SqlCommandBuilder()
                .AddObject(new { packageAddonId })
                .GetCommand("SELECT Quantity FROM PackageAddons WHERE PackageAddonId=@packageAddonId")
                .ExecuteScalar<int>(ConnectionString, transaction);
        }

        public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId, SqlTransaction transaction = null)
        {
           // Counts domains that have both Privacy and AutoRenew set and belong to subscriptions
           // of the given package add-on.
           return new SqlCommandBuilder()
                .AddObject(new { packageAddonId })
                .GetCommand(@"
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
    }
}
