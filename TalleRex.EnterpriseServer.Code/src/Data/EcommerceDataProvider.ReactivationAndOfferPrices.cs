/*
 * Reactivates canceled subscriptions, records offline payments and manual balance adjustments, and
 * reads offer prices and subscription counts. The write methods each open a unit of work, do their
 * reads and writes on its SQL transaction, and commit only after every step has succeeded. Each
 * ledger entry takes its start balance from GetTransactionsSum, read inside that transaction, and
 * its end balance is that start plus the entry's amount. Reactivation runs from
 * ReactivateEcSubscription into ReactivateCascadedAddons, which calls IsPeriodAlreadyCharged
 * before billing each child's prorate. The read methods use raw SQL readers or a context from
 * _dbContextFactory and share no state.
 */
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Providers.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Ecommerce;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class EcommerceDataProvider : DataProviderBase
    {
        /// <summary>
        /// Reactivates one subscription in a single transaction. It repoints the price (and the
        /// payment profile for non-add-ons), clears the cancel flags and sets the new billing date.
        /// It records a zero-amount Reactivation entry and charges any positive prorate. If the
        /// subscription is a canceled parent, it also reactivates the add-ons that were canceled
        /// with it.
        /// </summary>
        public void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt, int activeStatus)
        {
            // RepeatableRead keeps the subscription and balance rows read below locked until
            // commit, so the writes further down are based on values that cannot change underneath
            // them.
            using (var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
            {
                var connection = unitOfWork.Connection;
                using (var transaction = unitOfWork.Transaction)
                {
                    // The row is read before anything is written, so the in-memory subscription
                    // still holds its pre-reactivation state for the checks and the cascade below.
                    var subscription = GetEcSubscription(userId, id, transaction);
                    // Captured before the UPDATE further down clears CanceledAt, because this
                    // value anchors the time window used to find cascaded add-ons.
                    var canceledAt = subscription.CanceledAt;
                    // An add-on cannot come back while its parent is canceled or flagged to cancel
                    // at the end of the period; archived parents do not block it.
                    if (subscription.ParentId.HasValue
                        && new SqlCommandBuilder()
                           .AddObject(
                               new
                               {
                                   subscription.ParentId
                               })
                           .GetCommand(@"SELECT * FROM EcSubscriptions WHERE Id=@ParentId AND  ArchivedAt IS NULL AND (CancelAtEndOfPeriod = 1 OR CanceledAt IS NOT NULL)")
                           .Any(transaction))
                    {
                        throw BusinessErrorCodes.Exception(-4113);
                    }

                    // The new price is set on the in-memory object as well, so the surcharge call
                    // below uses subscription.PriceId with the new value.
                    subscription.PriceId = priceId;
                    // Add-ons keep their existing payment profile; only top-level subscriptions
                    // take the one passed in.
                    if (!subscription.IsAddon())
                    {
                        subscription.PaymentProfileId = paymentProfileId;
                    }

                    // For add-ons, PaymentProfileId is named as the extra AddObject argument,
                    // matching the fact that its value was left untouched above; Id and UserId are
                    // the key columns of the update.
                    new SqlCommandBuilder()
                       .AddObject(
                           new
                           {
                               subscription.Id,
                               subscription.UserId,
                               subscription.PriceId,
                               subscription.PaymentProfileId,
                           },
                           subscription.IsAddon() ? nameof(subscription.PaymentProfileId) : null)
                       .GetUpdateCommand("EcSubscriptions",
                           nameof(subscription.Id), nameof(subscription.UserId))
                       .ExecuteNonQuery(transaction);

                    // For an add-on, the quantity passed in is written to its PackageAddons row,
                    // keyed by PackageAddonId.
                    if (subscription.IsAddon())
                    {
                        new SqlCommandBuilder()
                            .AddObject(
                                new
                                {
                                    quantity,
                                    subscription.PackageAddonId,
                                })
                            .GetUpdateCommand("PackageAddons",
                                nameof(subscription.PackageAddonId))
                            .ExecuteNonQuery(transaction);
                    }

                    // Calculate money based on activation date
                    var subReactProrateAmount = GetReactivationSurcharge(userId, id, subscription.PriceId, nextBillingAt,
                        activeStatus, transaction);

                    //Get Transaction Sum
                    var transactionSum = GetTransactionsSum(userId, id, true, transaction);

                    //Update subscription
                    new SqlCommandBuilder()
                        .AddObject(
                            new
                            {
                                userId,
                                id,
                                cancelAtEndOfPeriod = false,
                                canceledAt = DBNull.Value,
                                nextBillingAt,
                            })
                        .GetUpdateCommand("EcSubscriptions",
                            "userId", nameof(subscription.Id))
                        .ExecuteNonQuery(transaction);

                    // Restores the package or add-on to the caller's activeStatus, using the same
                    // status value that was passed to the surcharge calculation.
                    UpdatePackageStatus(subscription.PackageId, subscription.PackageAddonId, activeStatus, transaction);

                    //Create Reactivation Transaction
                    CreateTransaction(new EsTransaction
                    {
                        SubscriptionId = id,
                        UserId = userId,
                        Amount = 0,
                        StartBalance = transactionSum,
                        EndBalance = transactionSum,
                        TransactionType = EsTransactionType.Reactivation,
                        Comment = null,
                    }, transaction);

                    // Zero or negative prorates add no charge; the balance then moves only through
                    // the zero-amount Reactivation entry above.
                    if (subReactProrateAmount > 0m)
                    //Create Prorate Charge
                    {
                        SubscriptionAddCharge(subscription, subReactProrateAmount, null, transaction);
                    }

                    // If the parent's cancellation cascaded to its add-ons at about the same time,
                    // reactivate those too: clear cancel fields, restore package status, and charge
                    // the per-addon reactivation prorate (only when no prior charge already covers the
                    // current period).
                    if (!subscription.ParentId.HasValue && canceledAt.HasValue)
                    {
                        ReactivateCascadedAddons(userId, subscription, canceledAt.Value, nextBillingAt, activeStatus, transaction);
                    }

                    // Nothing is committed before this point, so an exception in any step above
                    // (including the parent check) disposes the transaction uncommitted and leaves
                    // every row as it was.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// True when a subscription charge was already recorded within the billing period that ends at
        /// the given next billing date. Used to skip prorating an add-on during cascaded reactivation.
        /// </summary>
        private bool IsPeriodAlreadyCharged(int userId, int subscriptionId, DateTime nextBillingAt, int priceId, SqlTransaction transaction)
        {
            // The period start is the next billing date moved back by one price interval, in the
            // interval's own unit. For Month with Interval 3, the two other calls add zero and the
            // month call moves the date back three months.
            var price = GetProductPrice(priceId, transaction);
            var periodStart = nextBillingAt
                .AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? -price.Interval : 0)
                .AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? -price.Interval : 0)
                .AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? -price.Interval : 0);

            // Counts Charge entries whose invoice date, or creation time when there is no invoice
            // date, falls in the half-open range [periodStart, nextBillingAt). A charge dated
            // exactly at nextBillingAt belongs to the next period and is not counted.
            var existing = new SqlCommandBuilder()
                .AddObject(new
                {
                    userId,
                    subscriptionId,
                    periodStart,
                    nextBillingAt,
                    chargeType = (int)EsTransactionType.Charge,
                })
                .GetCommand(@"
                    SELECT COUNT(1)
                    FROM EcTransactions
                    WHERE UserId = @userId
                      AND SubscriptionId = @subscriptionId
                      AND TransactionType = @chargeType
                      AND TransactionState <> 2
                      AND COALESCE(InvoiceDate, CreatedAt) >= @periodStart
                      AND COALESCE(InvoiceDate, CreatedAt) < @nextBillingAt")
                .ExecuteScalar<int>(ConnectionString, transaction);

            // Any single matching charge is enough to report the period as already billed.
            return existing > 0;
        }

        /// <summary>
        /// Brings cascade-canceled add-ons back into active status alongside their reactivated parent.
        /// Only touches add-ons whose CanceledAt is within <see cref="CascadeCancellationWindowSeconds"/>
        /// of the parent's, so add-ons the user canceled on their own (outside the window) are
        /// left alone.
        /// </summary>
        private void ReactivateCascadedAddons(
            int userId,
            Subscription parent,
            DateTime parentCanceledAt,
            DateTime nextBillingAt,
            int activeStatus,
            SqlTransaction transaction)
        {
            // Selects the parent's non-archived, canceled children whose CanceledAt is within the
            // window of the parent's, on either side. With a 60-second window, a child canceled 45
            // seconds after the parent matches, and one canceled 90 seconds after does not.
            var cascaded = new SqlCommandBuilder()
                .AddObject(new
                {
                    parentId = parent.Id,
                    userId,
                    parentCanceledAt,
                    windowSeconds = CascadeCancellationWindowSeconds,
                })
                .GetCommand(@"
                    SELECT * FROM EcSubscriptions
                    WHERE ParentId = @ParentId
                      AND UserId = @UserId
                      AND ArchivedAt IS NULL
                      AND CanceledAt IS NOT NULL
                      AND ABS(DATEDIFF(SECOND, CanceledAt, @ParentCanceledAt)) <= @WindowSeconds")
                .All<Subscription>(ConnectionString, transaction);

            // Each child gets the same treatment as the parent: cleared cancel fields, the shared
            // next billing date, restored package status, a zero-amount Reactivation entry and,
            // when it applies, a prorate charge. All of it happens in the caller's transaction.
            foreach (var child in cascaded)
            {
                new SqlCommandBuilder()
                    .AddObject(new
                    {
                        userId,
                        id = child.Id,
                        cancelAtEndOfPeriod = false,
                        canceledAt = DBNull.Value,
                        nextBillingAt,
                    })
                    .GetUpdateCommand("EcSubscriptions",
                        "UserId", "Id")
                    .ExecuteNonQuery(transaction);

                UpdatePackageStatus(child.PackageId, child.PackageAddonId, activeStatus, transaction);

                // The balance is read per child, because each subscription has its own ledger and
                // its own running balance.
                var childTransactionSum = GetTransactionsSum(userId, child.Id, true, transaction);

                CreateTransaction(new EsTransaction
                {
                    SubscriptionId = child.Id,
                    UserId = userId,
                    Amount = 0,
                    StartBalance = childTransactionSum,
                    EndBalance = childTransactionSum,
                    TransactionType = EsTransactionType.Reactivation,
                    Comment = null,
                }, transaction);

                // Only bill the child's prorate when it isn't already covered by a prior charge
                // for the current period.
                if (child.PackageAddonId.HasValue
                    && PackageAddonExists(child.PackageAddonId.Value, transaction)
                    && !IsPeriodAlreadyCharged(userId, child.Id, nextBillingAt, child.PriceId, transaction))
                {
                    // Brings the in-memory child in line with the row updated above, so the object
                    // passed to SubscriptionAddCharge carries the new billing date instead of the
                    // one read before the update.
                    child.NextBillingAt = nextBillingAt;
                    var childProrate = GetReactivationSurcharge(userId, child.Id, child.PriceId, nextBillingAt,
                        activeStatus, transaction);
                    if (childProrate > 0m)
                    {
                        SubscriptionAddCharge(child, childProrate, null, transaction);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts pending offline payment transactions and updates affected invoices.
        /// </summary>
        /// <param name="ecommerceController">[NotNull]</param>
        public void ProcessEcSubscriptionOfflinePayment(
            IEcommerceController ecommerceController,
            // Required
            int userId,
            int subscriptionId,
            int? paymentProfileId,
            decimal amount,
            List<EcInvoicePayments> invoiceAmount,
            string comment,
            int[] attachmentId,
            EsTransactionType transactionType,
            string checkNumber,
            bool offlineMode
        )
        {
            // Records one payment on the subscription ledger, then spreads it across invoices.
            // Each invoiceAmount entry inserts an EcInvoicePayments row linked to the new
            // transaction id and lowers that invoice's UnpaidAmount.
            using (var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
            {
                var connection = unitOfWork.Connection;
                using (var transaction = unitOfWork.Transaction)
                {
                    // The end balance is the current sum plus the payment; a sum of 50 with an
                    // amount of 20 gives start 50 and end 70.
                    var transactionSum = GetTransactionsSum(userId, subscriptionId, true, transaction);
                    var esTransaction = new EsTransaction
                    {
                        SubscriptionId = subscriptionId,
                        PaymentProfileId = paymentProfileId,
                        UserId = userId,
                        Amount = amount,
                        StartBalance = transactionSum,
                        EndBalance = transactionSum + amount,
                        TransactionType = transactionType,
                        Comment = comment,
                        AttachmentId = attachmentId,
                        CheckNumber = checkNumber,
                    };
                    // When a payment profile is given and offlineMode is false, the entry is
                    // created through the controller, which is not handed this SQL transaction. In
                    // every other case it is inserted on the local transaction. Both paths return
                    // the id that the invoice rows are linked to.
                    var esTransactionId = paymentProfileId != null && !offlineMode
                        ? ecommerceController.CreateTransaction(esTransaction)
                        : CreateTransaction(esTransaction, transaction);
                    // Each distinct invoice is loaded once, so repeated ids in invoiceAmount do
                    // not make ToDictionary throw on a duplicate key. An empty list adds no
                    // invoice rows and leaves only the ledger entry.
                    var currentInvoices = invoiceAmount
                        .Select(p => p.InvoiceId)
                        .Distinct()
                        .ToDictionary(invoiceId => invoiceId, invoiceId => GetEcInvoice(userId, invoiceId));
                    foreach (var invoicePayment in invoiceAmount)
                    {
                        // The unpaid amount is reduced by the payment in the stored row. For
                        // example, unpaid 100 with a payment of 40 stores 60.
                        var currentInvoice = currentInvoices[invoicePayment.InvoiceId];

                        // Insert EcInvoicePayments
                        new SqlCommandBuilder()
                            .AddObject(new
                            {
                                userId,
                                currentInvoice.Id,
                                esTransactionId,
                                amount = invoicePayment.Amount
                            })
                            .GetInsertCommand("EcInvoicePayments")
                            .ExecuteNonQuery(ConnectionString, transaction);

                        // Update EcInvoices
                        new SqlCommandBuilder()
                            .AddObject(new
                            {
                                id = currentInvoice.Id,
                                amount = invoicePayment.Amount
                            })
                            .GetCommand(@"UPDATE EcInvoices SET UnpaidAmount = UnpaidAmount - @amount WHERE Id = @id")
                            .ExecuteNonQuery(ConnectionString, transaction);
                    }

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Posts a signed manual adjustment to a subscription's ledger as one entry with no invoice
        /// rows.
        /// </summary>
        public void AdjustSubscriptionBalance(int userId, int subscriptionId, decimal amount, string comment,
            int[] attachmentId)
        {
            // Serializable isolation also blocks inserts into the range read by GetTransactionsSum
            // until commit, so no other entry can land between reading the balance and writing
            // this one.
            using (var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.Serializable))
            {
                var connection = unitOfWork.Connection;
                using (var transaction = unitOfWork.Transaction)
                {
                    var transactionSum = GetTransactionsSum(userId, subscriptionId, true, transaction);
                    var esTransaction = new EsTransaction
                    {
                        SubscriptionId = subscriptionId,
                        UserId = userId,
                        Amount = amount,
                        StartBalance = transactionSum,
                        EndBalance = transactionSum + amount,
                        TransactionType = amount < 0 ? EsTransactionType.AdjustmentCredit : EsTransactionType.AdjustmentDebit,
                        Comment = comment,
                        AttachmentId = attachmentId,
                    };
                    CreateTransaction(esTransaction, transaction);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// For each offer quota enabled in a hosting plan: the O365 offer, the offer and stored product
        /// prices, and how many package add-ons are provisioned from the plan.
        /// </summary>
        public List<EcMosOfferLinkRow> GetMosOfferAddonLinks()
        {
            // Rows come back ordered by plan and then offer, one per enabled offer quota in each
            // plan, excluding the plan named 'License Plan'.
            var result = new List<EcMosOfferLinkRow>();
            // The quota name is matched to O365Offers by dropping its 'Mos.O.' prefix. SQL
            // SUBSTRING is 1-based and the prefix is six characters long, so position 7 is the
            // first character of the offer id; 'Mos.O.ABC' yields 'ABC'.
            using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, @"
                SELECT
                    hp.PlanID          AS PlanId,
                    hp.PlanName        AS PlanName,
                    q.QuotaID          AS QuotaId,
                    q.QuotaName        AS QuotaName,
                    hpq.QuotaValue     AS Seats,
                    o.OfferId          AS OfferId,
                    o.DisplayName      AS OfferName,
                    o.IsAddon          AS OfferIsAddon,
                    op.ListPrice       AS ListPrice,
                    op.ErpPrice        AS ErpPrice,
                    ep.Cost            AS StoredCost,
                    (SELECT COUNT(*) FROM PackageAddons pa
                      WHERE pa.PlanID = hp.PlanID) AS ProvisionedPackages
                FROM Quotas q
                JOIN HostingPlanQuotas hpq ON hpq.QuotaID = q.QuotaID AND hpq.QuotaValue <> 0
                JOIN HostingPlans hp ON hp.PlanID = hpq.PlanID
                JOIN O365Offers o ON o.OfferId = SUBSTRING(q.QuotaName, 7, 512)
                LEFT JOIN O365OfferPrice op ON op.OfferId = o.OfferId AND op.Currency = 'USD'
                LEFT JOIN EcProducts ep ON ep.PlanId = hp.PlanID
                WHERE q.GroupId = 50
                  AND q.QuotaName LIKE 'Mos.O.%'
                  AND hp.PlanName <> 'License Plan'
                ORDER BY hp.PlanID, o.OfferId
                "))
            {
                // QuotaValue <> 0 in the join keeps disabled quotas out. The LEFT JOINs let offers
                // with no USD price or plans with no EcProducts row through with null prices and
                // cost, and a plan with more than one EcProducts row produces one row per product.
                // ProvisionedPackages counts add-ons per plan, so it repeats on every offer row of
                // that plan.
                while (reader.Read())
                {
                    result.Add(new EcMosOfferLinkRow
                    {
                        PlanId = (int)reader["PlanId"],
                        PlanName = reader["PlanName"] as string,
                        QuotaId = (int)reader["QuotaId"],
                        QuotaName = reader["QuotaName"] as string,
                        Seats = (int)reader["Seats"],
                        OfferId = reader["OfferId"] as string,
                        OfferName = reader["OfferName"] as string,
                        OfferIsAddon = reader["OfferIsAddon"] != DBNull.Value && Convert.ToBoolean(reader["OfferIsAddon"]),
                        ListPrice = reader["ListPrice"] != DBNull.Value ? Convert.ToDecimal(reader["ListPrice"]) : (decimal?)null,
                        ErpPrice = reader["ErpPrice"] != DBNull.Value ? Convert.ToDecimal(reader["ErpPrice"]) : (decimal?)null,
                        StoredCost = reader["StoredCost"] != DBNull.Value ? Convert.ToDecimal(reader["StoredCost"]) : (decimal?)null,
                        ProvisionedPackages = reader["ProvisionedPackages"] == DBNull.Value ? 0 : Convert.ToInt32(reader["ProvisionedPackages"]),
                    });
                }
                return result;
            }
        }

        /// <summary>
        /// Looks up the current USD ListPrice / ErpPrice and the DisplayName of every offer whose id starts
        /// with one of the given origins followed by "/". Offers without a price row get null prices.
        /// </summary>
        /// <param name="offerIdOrigins">Origins to match.</param>
        /// <returns>OfferId -> (ListPrice, ErpPrice, DisplayName).</returns>
        public Dictionary<string, (decimal? ListPrice, decimal? ErpPrice, string DisplayName)> GetOfferPricesByOrigin(
            IReadOnlyCollection<string> offerIdOrigins)
        {
            // Builds one LIKE condition per origin and joins them with OR. The origins are passed
            // as SQL parameters; only the generated parameter names are spliced into the query
            // text.
            var result = new Dictionary<string, (decimal? ListPrice, decimal? ErpPrice, string DisplayName)>();
            // A null or empty collection returns an empty dictionary without querying, which also
            // avoids an empty WHERE clause.
            if (offerIdOrigins == null || offerIdOrigins.Count == 0)
            {
                return result;
            }

            // The parameters are named by position and match anything under the origin followed by
            // a slash. For origins A and B this gives @o0 = 'A/%' and @o1 = 'B/%', and the clause
            // "o.OfferId LIKE @o0 OR o.OfferId LIKE @o1".
            var parameters = offerIdOrigins
                .Select((o, i) => new SqlParameter($"@o{i}", o + "/%"))
                .ToArray();
            var whereClause = string.Join(" OR ", parameters.Select(p => "o.OfferId LIKE " + p.ParameterName));

            using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, $@"
                SELECT o.OfferId, o.DisplayName, op.ListPrice, op.ErpPrice
                FROM O365Offers o
                LEFT JOIN O365OfferPrice op ON op.OfferId = o.OfferId AND op.Currency = 'USD'
                WHERE {whereClause}
                ", parameters))
            {
                while (reader.Read())
                {
                    // The indexer overwrites rather than adds, so an offer that comes back more
                    // than once keeps only the last row read instead of throwing.
                    result[(string)reader["OfferId"]] = (
                        reader["ListPrice"] != DBNull.Value ? Convert.ToDecimal(reader["ListPrice"]) : (decimal?)null,
                        reader["ErpPrice"] != DBNull.Value ? Convert.ToDecimal(reader["ErpPrice"]) : (decimal?)null,
                        reader["DisplayName"] as string);
                }
                return result;
            }
        }

        /// <summary>
        /// Count of active subscriptions (not canceled, not archived) for each of the given price ids.
        /// </summary>
        public Dictionary<int, int> GetActiveSubscriptionCountsForPrices(IReadOnlyCollection<int> priceIds)
        {
            // A null or empty collection returns an empty dictionary without opening a context.
            if (priceIds == null || priceIds.Count == 0)
            {
                return new Dictionary<int, int>();
            }
            using (var context = _dbContextFactory.Create())
            {
                // Prices with no active subscription are absent from the result rather than mapped
                // to zero, so callers need to treat a missing key as zero. Subscriptions flagged
                // CancelAtEndOfPeriod but not yet canceled still count.
                return context.EcSubscriptions
                    .Where(s => priceIds.Contains(s.PriceId) && s.CanceledAt == null && s.ArchivedAt == null)
                    .GroupBy(s => s.PriceId)
                    .Select(g => new { PriceId = g.Key, Count = g.Count() })
                    .ToDictionary(o => o.PriceId, o => o.Count);
            }
        }

        /// <summary>
        /// True when the user has at least one subscription, parent or add-on, with neither
        /// CanceledAt nor ArchivedAt set. Being flagged to cancel at the end of the period does not
        /// exclude a subscription.
        /// </summary>
        public bool HasActiveSubscriptions(int userId)
        {
            using (var context = _dbContextFactory.Create())
            {
                return context.EcSubscriptions.Any(s => s.UserId == userId && s.CanceledAt == null && s.ArchivedAt == null);
            }
        }

        /// <summary>
        /// Returns the ids of the user's top-level subscriptions (no ParentId) that are not
        /// archived, including canceled ones; add-ons are never included.
        /// </summary>
        public int[] GetNonArchivedParentSubscriptionIds(int userId)
        {
            using (var context = _dbContextFactory.Create())
            {
                return context.EcSubscriptions
                    .Where(s => s.UserId == userId && s.ParentId == null && s.ArchivedAt == null)
                    .Select(s => s.Id)
                    .ToArray();
            }
        }
    }
}
