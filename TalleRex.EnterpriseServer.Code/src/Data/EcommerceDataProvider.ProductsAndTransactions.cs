using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using static TalleRex.EnterpriseServer.Code.Data.Helpers.DataHelper;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class EcommerceDataProvider : DataProviderBase
    {
        #region Products

        /// <summary>
        /// Deletes the product and archives its prices.
        /// </summary>
        /// <param name="planId"></param>
        /// <param name="act">An action that is performed before the delete is committed to the database. Pass null to skip it.</param>
        public void DeleteProduct(int planId, Action act = null)
        {
            using (var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
            {
                var con = unitOfWork.Connection;
                using var tran = unitOfWork.Transaction;

                // A product still tied to a non-archived subscription through its plan's packages
                // can't be removed.
                if (new SqlCommandBuilder()
                        .AddObject(new { planId })
                        .GetCommand(
                            """
                            SELECT EcSubscriptions.PackageId
                            FROM EcSubscriptions
                            JOIN Packages ON Packages.PackageID = EcSubscriptions.PackageId
                            WHERE ArchivedAt IS NULL AND Packages.PlanID = @planId
                            """)
                        .Any(tran))
                {
                    // The same business error is raised when an in-use price is disabled.
                    throw BusinessErrorCodes.Exception(-4105);
                }

                new SqlCommandBuilder()
                    .AddObject(new { planId })
                    .GetDeleteCommand("EcProducts")
                    .ExecuteNonQuery(tran);

                // Only non-archived prices are archived here, so rows archived earlier keep their
                // original ArchivedAt.
                foreach (ProductPrice price in GetProductPrices(planId, false, tran))
                {
                    DeleteProductPrice(price.PriceId, tran);
                }

                // The callback runs inside the open transaction, so an exception from it leaves
                // the delete and archive uncommitted.
                act?.Invoke();

                tran.Commit();
            }
        }

        #endregion

        #region Prices

        private int CreateProductPrice(ProductPrice price, SqlTransaction transaction)
        {
            // ParentPlanName is excluded because it comes from a join in GetProductPrices, not
            // from a column of EcProductPrices.
            price.PriceId = new SqlCommandBuilder()
                .AddObject(price, nameof(ProductPrice.ParentPlanName))
                .GetInsertCommand("EcProductPrices", nameof(ProductPrice.PriceId))
                .SelectScopeIdentity(SqlDbType.Int)
                .ExecuteScalar<int>(ConnectionString, transaction);

            UpdateProductPriceQuantityIntervals(price, transaction);

            return price.PriceId;
        }

        private void UpdateProductPrice(ProductPrice price, SqlTransaction transaction)
        {
            // Only disabling is blocked by live subscriptions. Enabling, or editing a price that
            // stays disabled, skips this check.
            if (price.Disabled)
            {
                if (new SqlCommandBuilder()
                    .AddObject(new { priceId = price.PriceId })
                    .GetCommand(
                        """
                        SELECT EcSubscriptions.PackageId
                        FROM EcSubscriptions
                        WHERE ArchivedAt IS NULL AND PriceID = @priceId
                        """)
                    .Any(transaction))
                {
                    throw BusinessErrorCodes.Exception(-4105);
                }
            }

            // PlanId is excluded from the update, so a price can't be moved to another plan this
            // way.
            new SqlCommandBuilder()
                .AddObject(price, nameof(ProductPrice.PlanId), nameof(ProductPrice.ParentPlanName))
                .GetUpdateCommand("EcProductPrices", nameof(ProductPrice.PriceId))
                .ExecuteNonQuery(ConnectionString, transaction);

            // The intervals are rebuilt every time: the old ones are deleted, then the current
            // list is reinserted.
            UpdateProductPriceQuantityIntervals(price, transaction);
        }

        private void DeleteProductPrice(int priceId, SqlTransaction transaction)
        {
            // One timestamp is shared, so a price and its child prices get the same ArchivedAt.
            var currentDate = DateTime.Now;

            new SqlCommandBuilder()
                .AddObject(new { priceId, archivedAt = currentDate })
                .GetUpdateCommand("EcProductPrices", nameof(ProductPrice.PriceId))
                .ExecuteNonQuery(ConnectionString, transaction);

            // Prices whose ParentPriceId points at this price are archived too, so add-on prices
            // don't outlive their parent price.
            new SqlCommandBuilder()
                .AddObject(new { parentPriceId = priceId, archivedAt = currentDate })
                .GetUpdateCommand("EcProductPrices", nameof(ProductPrice.ParentPriceId))
                .ExecuteNonQuery(ConnectionString, transaction);
        }

        private void UpdateProductPriceQuantityIntervals(ProductPrice price, SqlTransaction transaction)
        {
            new SqlCommandBuilder()
                .AddObject(new { price.PriceId })
                .GetDeleteCommand("EcProductPriceQuantityIntervals")
                .ExecuteNonQuery(ConnectionString, transaction);

            // With NoPricing, or with a null list, the price ends up with no intervals, because
            // the delete above has already run.
            if (price.PricingScheme != PricingScheme.NoPricing && price.QuantityIntervals != null)
            {
                // Create new intervals.
                foreach (ProductPriceQuantityInterval interval in price.QuantityIntervals)
                {
                    // Each interval is stamped with the owning price's id before insert. For a new
                    // price, this is the identity returned by the insert.
                    interval.PriceId = price.PriceId;

                    new SqlCommandBuilder()
                        .AddObject(interval)
                        .GetInsertCommand("EcProductPriceQuantityIntervals", nameof(ProductPriceQuantityInterval.IntervalId))
                        .ExecuteNonQuery(ConnectionString, transaction);
                }
            }
        }

        #endregion

        #region Products

        public Product[] GetProducts(int ownerId, bool isAddon, bool? visibleInMarketPlace)
        {
            const string query =
                """
                SELECT EcProducts.* 
                FROM EcProducts
                JOIN HostingPlans ON HostingPlans.PlanID = EcProducts.PlanId
                WHERE HostingPlans.UserID = @ownerId AND HostingPlans.IsAddon=@isAddon
                """;

            return new SqlCommandBuilder()
                .AddObject(new { ownerId, isAddon })
                .GetCommand(
                    query +
                    (visibleInMarketPlace.HasValue
                        ? $" AND EcProducts.HideInMarketplace={(visibleInMarketPlace.Value ? "0" : "1")}"
                        : string.Empty)
                )
                .All<Product>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Retrieves add-on products for a plan.
        /// </summary>
        /// <remarks>
        /// Public queries should filter by HideInMarketplace = false to ensure that add-on is
        /// configured for sale on the Marketplace; if add-on shouldn't be visible it should be
        /// hidden from these queries.
        /// </remarks>
        public Product[] GetAddonProducts(int planId, bool all, bool? visibleInMarketPlace, SqlTransaction transaction = null)
        {
            var builder = new SqlCommandBuilder().AddObject(new { planId });
            return builder.GetCommand(
                $"""
                SELECT DISTINCT EcProducts.*
                FROM EcProducts
                JOIN HostingPlans ON HostingPlans.PlanID = EcProducts.PlanId
                JOIN EcProductPrices ON EcProductPrices.PlanID = EcProducts.PlanId
                JOIN EcProductPrices AS ParentEcProductPrices ON EcProductPrices.ParentPriceId = ParentEcProductPrices.PriceId
                JOIN HostingPlans AS ParentHostingPlans ON ParentHostingPlans.PlanID = ParentEcProductPrices.PlanId
                WHERE HostingPlans.IsAddon=1 AND ParentEcProductPrices.PlanId = @planId
                AND HostingPlans.UserID = ParentHostingPlans.UserID
                AND EcProductPrices.ArchivedAt IS NULL
                AND ParentEcProductPrices.ArchivedAt IS NULL
                {(all ? string.Empty : 
                """
                AND EcProducts.PlanId NOT IN (SELECT
                    DISTINCT pq.PlanId
                    FROM HostingPlanQuotas pq
                    JOIN Quotas q ON q.QuotaID = pq.QuotaID
                    WHERE
                        q.QuotaName='DomainRegistrar.TopLevelDomains'
                        AND ISNULL(pq.QuotaValue, 0) <> 0
                    )
                """)}
                {(visibleInMarketPlace.HasValue ? $" AND EcProducts.HideInMarketplace={(visibleInMarketPlace.Value ? "0" : "1")}" : string.Empty)}
                """)
                .All<Product>(ConnectionString, transaction)
                .ToArray();
        }

        public bool IsDomainProduct(int planId)
        {
            const string query =
                """
                SELECT
                    DISTINCT pq.PlanId
                    FROM HostingPlanQuotas pq
                    JOIN Quotas q ON q.QuotaID = pq.QuotaID
                    WHERE
                        q.QuotaName='DomainRegistrar.TopLevelDomains'
                        AND pq.PlanId = @planId
                        AND ISNULL(pq.QuotaValue, 0) <> 0

                """;

            return new SqlCommandBuilder()
                .AddObject(new { planId })
                .GetCommand(query)
                .Any(ConnectionString);
        }

        public Product GetProduct(int planId, bool includeArchivedPrices = false, SqlTransaction transaction = null)
        {
            Product product = new SqlCommandBuilder()
                .AddObject(new { planId })
                .GetSelectCommand("EcProducts")
                .First<Product>(ConnectionString, transaction);

            // A null product is returned as is, with no prices loaded.
            if (product != null)
            {
                product.Prices = GetProductPrices(planId, includeArchivedPrices, transaction);
            }

            return product;
        }

        public List<ProductPrice> GetProductPrices(int planId, bool includeArchivedPrices, SqlTransaction transaction = null)
        {
            const string sql =
                """

                SELECT p.*, parentPlan.PlanName AS ParentPlanName
                FROM EcProductPrices p
                LEFT JOIN EcProductPrices parentPrice ON parentPrice.PriceId = p.ParentPriceId
                LEFT JOIN HostingPlans parentPlan ON parentPlan.PlanID = ISNULL(p.ParentPlanId, parentPrice.PlanId)
                WHERE p.PlanId = @planId
                """;

            var prices = new SqlCommandBuilder()
                .AddObject(new { planId })
                .GetCommand(sql + (includeArchivedPrices ? string.Empty : " AND p.ArchivedAt IS NULL"))
                .All<ProductPrice>(ConnectionString, transaction);

            foreach (var price in prices)
            {
                if (price.PricingScheme != PricingScheme.NoPricing)
                {
                    price.QuantityIntervals = GetProductPriceQunaitytIntervals(price.PriceId, transaction);
                }
            }

            return prices;
        }

        /// <summary>
        /// Sets the base cost (when provided) and the amount charged for each of a product's price
        /// rows, atomically.
        /// </summary>
        /// <remarks>
        /// This touches only EcProducts.Cost and EcProductPrices.Price.
        /// </remarks>
        /// <returns>
        /// One tuple per price row that actually changed, as (PriceId, OldPrice, NewPrice). Rows
        /// whose new value equals the old one are skipped entirely — nothing to write, nothing to
        /// report. Empty when there were no price rows or nothing differed.
        /// </returns>
        public List<(int PriceId, decimal OldPrice, decimal NewPrice)> SetProductPricing(
            int planId,
            decimal? cost,
            IReadOnlyCollection<EcPriceUpdate> prices,
            decimal maxChangeFactor)
        {
            // RepeatableRead keeps the rows read for validation locked until commit, so they can't
            // change between the check and the write.
            using var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
            var tran = unitOfWork.Transaction;

            // Validate before writing anything. GetProductPrices returns non-archived rows only,
            // so a price that belongs to another plan — or one that has since been archived out
            // from under the caller — is indistinguishable from one that doesn't exist at all.
            // Either way it's not one of this plan's current rows, and silently skipping it would
            // quietly make a caller believe they'd set a price that was never written.
            var existing = GetProductPrices(planId, false, tran).ToDictionary(o => o.PriceId);
            // Nothing is committed until every update has passed validation. Any exception
            // disposes the unit of work before the commit is reached.
            var changes = new List<(int PriceId, decimal OldPrice, decimal NewPrice)>();

            foreach (var update in prices)
            {
                if (!existing.TryGetValue(update.PriceId, out var price))
                {
                    throw new ArgumentException($"Price {update.PriceId} does not belong to plan {planId} (or is archived).");
                }

                // Amounts (unlike cost) have no negative meaning anywhere.
                if (update.Price < decimal.Zero)
                {
                    throw new ArgumentException($"Price {update.PriceId}: a negative price ({update.Price}) is not valid.");
                }

                // A null stored price counts as 0 here, so it is compared and reported as 0 and
                // the factor check is skipped.
                var old = price.Price.GetValueOrDefault();

                // An unchanged row is neither written nor reported, so the returned list holds
                // only real changes.
                if (old == update.Price)
                {
                    continue;
                }

                // A change larger than the allowed factor is rejected, so a mis-scaled value has
                // to be applied deliberately by the caller.
                if (maxChangeFactor > decimal.Zero && old > decimal.Zero)
                {
                    // The ratio is always taken as bigger over smaller, so a raise and a cut of
                    // the same size give the same factor. The new price is floored at 0.01 so a
                    // drop to zero can't divide by zero. Example: old 20, new 0 gives 20 / 0.01 =
                    // 2000x, so any positive limit below that rejects it.
                    var magnitude = update.Price > old
                        ? update.Price / old
                        : old / Math.Max(update.Price, 0.01M);

                    if (magnitude > maxChangeFactor)
                    {
                        throw new ArgumentException(
                            $"Price {update.PriceId}: {old} -> {update.Price} is a {magnitude:N1}x change, " +
                            $"beyond the {maxChangeFactor:N0}x limit. Re-check the value; pass " +
                            "allowLargeChange to apply it deliberately.");
                    }
                }

                // One narrow statement per changed row, deliberately not an UpdateEntityList over
                // the whole collection: that would replay every column of every *other* row back
                // through a full SELECT -> mutate -> UPDATE round-trip, which is exactly the access
                // pattern where a concurrent change to any other column gets silently overwritten
                // rather than merged.
                new SqlCommandBuilder()
                    .AddObject(new { update.PriceId, update.Price })
                    .GetUpdateCommand("EcProductPrices", nameof(ProductPrice.PriceId))
                    .ExecuteNonQuery(ConnectionString, tran);

                changes.Add((update.PriceId, old, update.Price));
            }

            // The cost is written only when given, after all price rows have been validated and
            // written.
            if (cost.HasValue)
            {
                new SqlCommandBuilder()
                    .AddObject(new { planId, cost })
                    .GetUpdateCommand("EcProducts", nameof(Product.PlanId))
                    .ExecuteNonQuery(tran);
            }

            unitOfWork.Commit();

            return changes;
        }

        /// <summary>
        /// Sets which of a product's price rows are offered, atomically.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Touches only EcProductPrices.Disabled. Nothing gets deleted: a row that's in use by a
        /// subscription stays intact; only the flag changes, so it is reversible per row.
        /// </para>
        /// <para>
        /// A row whose requested state already matches is skipped — nothing to write, nothing
        /// to report — matching SetProductPricing's no-op contract above.
        /// </para>
        /// </remarks>
        /// <param name="planId">The product whose price rows are being toggled.</param>
        /// <param name="rows">The desired state per row — any row not included is left untouched, and a PriceId the product doesn't own (or that's archived) is rejected outright rather than silently skipped.</param>
        /// <returns>One (PriceId, Name, Price, OldDisabled, NewDisabled) per row that actually changed.</returns>
        public List<(int PriceId, string Name, decimal Price, bool OldDisabled, bool NewDisabled)>
            SetProductPriceRowsEnabled(int planId, IReadOnlyCollection<EcPriceRowState> rows)
        {
            using var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
            var tran = unitOfWork.Transaction;

            var existing = GetProductPrices(planId, false, tran).ToDictionary(o => o.PriceId);

            // All ids are checked before anything is written, so an unknown id rejects the whole
            // call with nothing changed.
            foreach (var row in rows)
            {
                if (!existing.TryGetValue(row.PriceId, out _))
                {
                    throw new ArgumentException($"Price {row.PriceId} does not belong to plan {planId} (or is archived).");
                }
            }

            // Never let a caller disable EVERY row in one call — a product with zero purchasable
            // intervals is worse than no toggle at all (the caller should enable the replacement
            // first, or not disable anything). This does count rows the caller didn't mention and
            // leaves alone, so the check runs against the product's full price list after this
            // call, not just against the rows passed in.
            // Checked once up front rather than per row — the end state doesn't depend on the order
            // the rows are walked in.
            var afterState = existing.Values.ToDictionary(o => o.PriceId, o => o.Disabled);

            // If a PriceId appears more than once, the last entry wins for this check. The write
            // loop below still walks every entry.
            foreach (var row in rows)
            {
                afterState[row.PriceId] = row.Disabled;
            }

            // An empty product has no rows to leave purchasable, so it is exempt. Otherwise the
            // end state must keep at least one row enabled. Example: rows A (enabled) and B
            // (disabled), with a call that disables A, is rejected even though B was never
            // mentioned.
            if (existing.Count > 0 && afterState.Values.All(disabled => disabled))
            {
                throw new ArgumentException(
                    $"Plan {planId}: that would disable every price row, leaving the product with no " +
                    "purchasable interval. Enable the replacement interval in the same call.");
            }

            var changes = new List<(int PriceId, string Name, decimal Price, bool OldDisabled, bool NewDisabled)>();

            foreach (var row in rows)
            {
                var price = existing[row.PriceId];

                if (price.Disabled == row.Disabled)
                {
                    continue;
                }

                // Narrow single-column UPDATE, matching SetProductPricing's per-row narrow
                // statement.
                new SqlCommandBuilder()
                    .AddObject(new { row.PriceId, row.Disabled })
                    .GetUpdateCommand("EcProductPrices", nameof(ProductPrice.PriceId))
                    .ExecuteNonQuery(ConnectionString, tran);

                // A null price is reported as 0.
                changes.Add((row.PriceId, price.Name, price.Price ?? 0, price.Disabled, row.Disabled));
            }

            unitOfWork.Commit();

            return changes;
        }

        /// <summary>
        /// Retrieves a product price by its identifier.
        /// </summary>
        public ProductPrice GetProductPrice(int priceId, SqlTransaction transaction = null)
        {
            var price = new SqlCommandBuilder()
                .AddObject(new { priceId })
                .GetSelectCommand("EcProductPrices")
                .First<ProductPrice>(ConnectionString, transaction);

            // For NoPricing prices the intervals are left as loaded rather than fetched.
            if (price.PricingScheme != PricingScheme.NoPricing)
            {
                price.QuantityIntervals = GetProductPriceQunaitytIntervals(price.PriceId, transaction);
            }

            return price;
        }

        public List<ProductPriceQuantityInterval> GetProductPriceQunaitytIntervals(int priceId, SqlTransaction transaction = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new { priceId })
                .GetSelectCommand("EcProductPriceQuantityIntervals")
                .All<ProductPriceQuantityInterval>(ConnectionString, transaction);
        }

        #endregion

        #region Transactions

        public void CreateTransaction(EsTransaction trans, Func<int, SqlTransaction, string> action = null)
        {
            using (var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.Serializable))
            {
                // Get the next connection to the database to be used by all the updates.
                var con = unitOfWork.Connection;

                // Get a transaction off of the database. This is to insure consistency when performing checks.
                var tran = unitOfWork.Transaction;

                // Setting the start blince in the last record.
                decimal balance = GetTransactionsSum(trans.UserId, trans.SubscriptionId, true, tran);

                trans.StartBalance = balance;
                trans.EndBalance = balance + trans.Amount;

                // The row is inserted before the callback runs, so the callback gets its id and
                // can work in the same transaction.
                int Id = CreateTransaction(trans, tran);

                string TransactionId = action?.Invoke(Id, tran);

                // A null return from the callback, or no callback at all, leaves TransactionId
                // unset on the row.
                if (TransactionId != null)
                    new SqlCommandBuilder()
                        .AddObject(new { trans.UserId, Id, TransactionId })
                        .GetUpdateCommand("EcTransactions", nameof(EsTransaction.Id), nameof(EsTransaction.UserId))
                        .ExecuteNonQuery(tran);

                tran.Commit();
            }
        }

        public void UpdateConnectWiseTransaction(int id, int userId, string extTransactionId, string cwInvoiceNumber, SqlTransaction transaction)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();

                var trans = GetTransaction(userId, id, transaction);

                new SqlCommandBuilder()
                    .AddObject(new { userId, id, extTransactionId, comment = trans.Comment+" Invoice #"+ cwInvoiceNumber })
                    .GetUpdateCommand("EcTransactions", nameof(EsTransaction.Id), nameof(EsTransaction.UserId))
                    .ExecuteNonQuery(transaction);
            }
        }

        public int CreatePaymentForCreditAccount(EsTransaction trans, int paymentProfileId)
        {
            int returnValue = 0;

            // The id is captured inside the callback, so it is 0 only if CreateTransaction throws
            // before the callback runs.
            CreateTransaction(trans, (id, transaction) =>
            {
                returnValue = id;

                var profile = GetCustomerPaymentProfile(trans.UserId, paymentProfileId);

                decimal balance = GetPaymentProfileTransactionsSum(trans.UserId, paymentProfileId, transaction);

                // The profile transaction moves the opposite way from the account transaction. A
                // zero Amount is negated to the same value.
                return CratePaymentProfileTransaction(new PaymentProfileTransaction
                {
                    Id = 0,
                    Amount = -trans.Amount,
                    AttachmentId = null,
                    Comment = null,
                    CreatedAt = DateTime.Now,
                    StartBalance = balance,
                    EndBalance = balance - trans.Amount,
                    UserId = trans.UserId,
                    PaymentProfileId = profile.Id,
                    SubscriptionId = trans.SubscriptionId,
                    TransactionId = null,
                    TransactionType = PaymentProfileTransactionType.NotSet,
                    TransactionPaymentProfileId = null
                }, transaction).ToString();
            });

            return returnValue;
        }

        private int CreateTransaction(EsTransaction trans, SqlTransaction transaction)
        {
            // CreatedAt is always overwritten with the local server time, whatever the caller set.
            trans.CreatedAt = DateTime.Now;


            int transactionId;
            transactionId =
                new SqlCommandBuilder()
                    .AddObject(trans, nameof(EsTransaction.TransactionId), nameof(EsTransaction.AttachmentId),
                        nameof(EsTransaction.Id))
                    .GetProcedureCommand("AddEcTransaction")
                    .ExecuteScalar<int>(ConnectionString, transaction);

            if (trans.AttachmentId != null)
            {
                foreach (int attachmentId in trans.AttachmentId)
                {
                    new SqlCommandBuilder()
                        .AddObject(new { attachmentId, transactionId, trans.UserId })
                        .GetInsertCommand("EcTransactionAttachments")
                        .ExecuteNonQuery(ConnectionString, transaction);
                }
            }
            return transactionId;
        }


        private string GetPaymentProfileExpression(string alias)
        {
            string expression = $@"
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
		    ELSE 'Account Number: ' + CASE WHEN LEN({alias}.AccountNumber) > 4
			        THEN REPLICATE('X', LEN({alias}.AccountNumber) - 4) + RIGHT({alias}.AccountNumber, 4)
			        ELSE {alias}.AccountNumber END	
	    END
    END
END";

            return expression;
        }
        public global::System.Data.DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices)
        {

            // Sort by creation date descending (newest first) by default; any other sort column
            // gets creation date descending appended as a secondary sort key.
            sortColumn = DataHelper.VerifySorting(sortColumn);
            if (sortColumn.Length == 0)
                sortColumn = "CreatedAt DESC";
            if (!sortColumn.StartsWith("CreatedAt"))
                sortColumn += ", CreatedAt DESC";

            var cmd = GetTransactionsCommand(userId, subscriptionId, openInvoices);

            // The declarations are put in front of the inner query, so both it and the paging
            // wrapper can use them.
            cmd.CommandText = $@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
{GetDeclarationsForEcTransactionsDecrypted()}
SELECT * FROM  (SELECT ROW_NUMBER() OVER (ORDER BY  {sortColumn}) as RowN, T.*  FROM  (
{cmd.CommandText}
) T)T WHERE T.RowN BETWEEN {startRow + 1} AND {startRow + maximumRows}
";
            return cmd.FillDataTable(ConnectionString);
        }

        public List<AccountStatementItem> GetTransactionsDataSourceFromDate(int userId, int? subscriptionId = null, bool openInvoices = false, DateTime? fromDate = null)
        {
            var cmd = GetTransactionsCommand(userId, subscriptionId, openInvoices, fromDate);

            cmd.CommandText = $@"
                {GetDeclarationsForEcPaymentProfilesDecrypted()}
                {(fromDate.HasValue ? GetDeclarationsForEcTransactionsDecrypted(fromDate.Value) : GetDeclarationsForEcTransactionsDecrypted())}
                {cmd.CommandText}
                ";

            return cmd.FillDataTable(ConnectionString)
                .Rows
                .Cast<DataRow>()
                .Select(dr => new AccountStatementItem
                {
                    Id = Convert.ToInt32(dr["Id"]),
                    InvoiceNo = dr["InvoiceId"]?.ToString() ?? "",
                    Date = Convert.ToDateTime(dr["CreatedAt"]),
                    SubscriptionProducts = dr["RelatedEntityName"]?.ToString() + ". " + dr["ProductName"]?.ToString(),
                    TransactionIDCheckNumber = dr["TransactionId"]?.ToString() + dr["CheckNumber"]?.ToString(),
                    Type = dr["TransactionTypeName"].ToString(),
                    PaymentProfile = dr["PaymentProfileName"].ToString(),
                    Comment = dr["Comment"].ToString(),
                    Amount = Convert.ToDecimal(dr["Amount"] is global::System.DBNull ? "0" : dr["Amount"]),
                    Unpaid = Convert.ToDecimal(dr["Balance"] is global::System.DBNull ? "0": dr["Balance"])
                })
                .ToList();
        }

        public int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices)
        {
            var cmd = GetTransactionsCommand(userId, subscriptionId, openInvoices);
            // This uses the same declarations and inner query as the paged read, so the count
            // matches the paged rows.
            cmd.CommandText = $@"
{GetDeclarationsForEcPaymentProfilesDecrypted()}
{GetDeclarationsForEcTransactionsDecrypted()}
SELECT COUNT(*) as Cnt FROM (
{cmd.CommandText}
) T";
            return cmd.ExecuteScalar<int>(ConnectionString);
        }

        #endregion
    }
}
