/*
 * Reads and writes ecommerce subscription rows for hosting packages and package add-ons, and works
 * out the charges when they change. The query methods build parameterized SQL with
 * SqlCommandBuilder from anonymous objects and map the rows to Subscription, PackageInfo or
 * PackageAddonInfo arrays. Pricing runs from GetReactivationSurcharge or
 * ProcessSubscriptionSurcharge into GetSubscriptionSurcharge, which prorates a price over the time
 * left in the billing interval and adds GetAddonQuantitySurcharge for a raised add-on quantity.
 * CreateSubscription, UpdateSubscription and DeleteSubscription each open their own connection and
 * a RepeatableRead transaction, and pass it to the helpers they call so that all their reads and
 * writes commit or roll back together. A subscription counts as archived once ArchivedAt is set,
 * and several queries here skip such rows.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common;
using SqlTransaction = System.Data.SqlClient.SqlTransaction;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// The query has no ArchivedAt condition, so an add-on whose subscription was archived can
        /// still yield an Id.
        /// </summary>
        public int GetEcSubscriptionId(int packageAddonId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { packageAddonId })
                .GetCommand(@"SELECT s.Id
                    FROM EcSubscriptions s
                    WHERE s.PackageAddonId=@packageAddonId
                    ").ExecuteScalar<int>(ConnectionString, null);
        }

        /// <summary>
        /// The WHERE clause comes from the anonymous object's properties, so rows must match both
        /// UserId and ParentId; no ArchivedAt condition is passed.
        /// </summary>
        public Subscription[] GetEcSubscriptionsByUserId(int userId, int? parentId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { UserId = userId, ParentId = parentId })
                .GetSelectCommand("EcSubscriptions")
                .All<Subscription>(ConnectionString, null, null).ToArray();
        }

        /// <summary>
        /// Same select pattern keyed on UserId and PackageId; PackageAddonId is not constrained, so
        /// both the base and the add-on subscriptions of the package come back.
        /// </summary>
        public Subscription[] GetEcSubscriptions(int userId, int packageId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { UserId = userId, PackageId = packageId })
                .GetSelectCommand("EcSubscriptions")
                .All<Subscription>(ConnectionString, null, null).ToArray();
        }

        /// <summary>
        /// Anti-join: the LEFT JOIN matches only a live base subscription (PackageAddonId IS NULL,
        /// ArchivedAt IS NULL), and the WHERE keeps the packages with no match. A package that has
        /// only add-on subscriptions is therefore still returned.
        /// </summary>
        public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid)
        {
            return new SqlCommandBuilder()
                .AddObject(new { planid, userId })
                .GetCommand(@"SELECT Packages.* 
FROM Packages
LEFT JOIN EcSubscriptions ON EcSubscriptions.PackageId = Packages.PackageId AND EcSubscriptions.PackageAddonId IS NULL AND EcSubscriptions.ArchivedAt IS NULL 
WHERE Packages.PlanID = @planid AND Packages.UserId=@userId AND EcSubscriptions.PackageId IS NULL").All<PackageInfo>(ConnectionString, null, null).ToArray();
        }

        /// <summary>
        /// The inner query picks one plan per subscription: an add-on subscription uses its
        /// add-on's PlanID, and a base subscription falls back to the package's PlanID through
        /// ISNULL. The outer inner joins then drop every row whose plan has no quota of that name
        /// with QuotaTypeID = 1 and QuotaValue = 1.
        /// </summary>
        public Subscription[] GetEcSubscriptionsWithEnabledBooleanQuota(int userId, int packageId, string quotaName)
        {
            return new SqlCommandBuilder()
                .AddObject(new { userId, packageId, quotaName })
                .GetCommand(@"
                    SELECT S.* 
                    FROM
	                    (SELECT
		                    es.*,
		                    isnull(pa.PlanID, p.PlanID) AS PlanID
	                    FROM EcSubscriptions es
		                    LEFT OUTER JOIN PackageAddons pa on es.PackageAddonId = pa.PackageAddonID
		                    LEFT OUTER JOIN HostingPlans hpa on pa.PlanID = hpa.PlanID
		                    LEFT OUTER JOIN Packages p on es.PackageId = p.PackageID
		                    LEFT OUTER JOIN HostingPlans hpp on pa.PlanID = hpp.PlanID
	                    WHERE es.ArchivedAt IS NULL
		                    AND es.UserId = @userId
		                    AND es.PackageId = @packageId
	                    ) S
	                    JOIN HostingPlanQuotas hpq ON S.PlanID = hpq.PlanID
	                    JOIN Quotas q ON hpq.QuotaID = q.QuotaID
                    WHERE q.QuotaName = @quotaName
	                    AND q.QuotaTypeID = 1
	                    AND hpq.QuotaValue = 1
                ").All<Subscription>(ConnectionString, null, null).ToArray();
        }

        /// <summary>
        /// Same quota filter as the previous query, with no subscription side; a plan id repeats
        /// only if HostingPlanQuotas holds several matching rows for it.
        /// </summary>
        public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName)
        {
            return new SqlCommandBuilder()
                .AddObject(new { quotaName })
                .GetCommand(@"
                    SELECT hpq.PlanID 
                    FROM HostingPlanQuotas hpq
	                    JOIN Quotas q ON hpq.QuotaID = q.QuotaID
                    WHERE q.QuotaName = @quotaName
	                    AND q.QuotaTypeID = 1
	                    AND hpq.QuotaValue = 1
                ").All<int>(ConnectionString, null, null).ToArray();
        }

        /// <summary>
        /// Lists the package's add-ons on the given plan that have no non-archived subscription.
        /// The inner JOIN on HostingPlans drops add-ons whose PlanID has no plan row.
        /// </summary>
        public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { planId, packageId })
                .GetCommand(@"SELECT PackageAddons.*, HostingPlans.PlanName, HostingPlans.PlanDescription 
FROM PackageAddons
JOIN HostingPlans ON PackageAddons.PlanID = HostingPlans.PlanID
LEFT JOIN EcSubscriptions ON EcSubscriptions.PackageAddonId = PackageAddons.PackageAddonId  AND EcSubscriptions.ArchivedAt IS NULL 
WHERE PackageAddons.PlanID = @planId AND PackageAddons.PackageId=@packageId AND EcSubscriptions.PackageAddonId IS NULL ").All<PackageAddonInfo>(ConnectionString, null, null).ToArray();
        }

        /// <summary>
        /// Mirror of the previous query using IS NOT NULL; an add-on with several live
        /// subscriptions appears once per subscription.
        /// </summary>
        public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { planId, packageId })
                .GetCommand(@"SELECT PackageAddons.*, HostingPlans.PlanName, HostingPlans.PlanDescription 
FROM PackageAddons
JOIN HostingPlans ON PackageAddons.PlanID = HostingPlans.PlanID
LEFT JOIN EcSubscriptions ON EcSubscriptions.PackageAddonId = PackageAddons.PackageAddonId  AND EcSubscriptions.ArchivedAt IS NULL 
WHERE PackageAddons.PlanID = @planId AND PackageAddons.PackageId=@packageId AND EcSubscriptions.PackageAddonId IS NOT NULL ").All<PackageAddonInfo>(ConnectionString, null, null).ToArray();
        }

        /// <summary>
        /// Changes NextBillingAt and PriceId on the loaded object only and writes nothing back. It
        /// then prices the subscription as new. For a base subscription, quantity and private
        /// domains are null, which GetSubscriptionSurcharge treats as 1 and 0.
        /// </summary>
        public decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt, int activeStatus, SqlTransaction transaction)
        {
            Subscription subscription = GetEcSubscription(userId, subscriptionId, transaction);
            subscription.NextBillingAt = nextBillingAt;
            subscription.PriceId = priceId;
            // For an add-on, the stored quantity is passed. The quantity comparison in
            // GetAddonQuantitySurcharge then finds no change, and only the prorated price remains.
            int? quantity = subscription.IsAddon() ? (int?)this.GetPackageAddonQuantity(subscription.PackageAddonId.Value, transaction) : null;
            int? privateDomainsQuantity = subscription.IsAddon() ?
                (int?)this.GetPackageAddonPrivateDomainsQuantity(subscription.PackageAddonId.Value, transaction) : null;
            return this.GetSubscriptionSurcharge(true, subscription, quantity, privateDomainsQuantity, activeStatus,
                this.GetOverriddenPrice(subscription.UserId, subscription.Id, transaction), transaction);
        }

        /// <summary>
        /// Sums two parts. When isNew is set, the first is the unit price prorated over the time
        /// left until NextBillingAt. For an add-on, the second is the cost of a quantity increase.
        /// Each part is clamped at zero before it is added, so the result is never negative.
        /// </summary>
        public decimal GetSubscriptionSurcharge(bool isNew, Subscription subscription, int? quantity, int? privateDomainsQuantity,
            int activeStatus, ProductOverriddenPrice overriddenPrice, SqlTransaction transaction)
        {
            decimal surcharge = 0;

            if (isNew)
            {
                var productPrice = this.GetProductPrice(subscription.PriceId, transaction);

                // Despite the name, this is the time in minutes from today's midnight to
                // NextBillingAt.
                double dayInterval = (subscription.NextBillingAt - DateTime.Today).TotalMinutes;
                // Only the Add call matching IntervalUnit steps back by Interval; the other two
                // add 0. One month back from 31 March lands on the last day of February, so that
                // period is 28 or 29 days long, not 31.
                double dayPeriod = (subscription.NextBillingAt - subscription.NextBillingAt
                    .AddDays(productPrice.IntervalUnit == PriceIntervalUnit.Day ? -productPrice.Interval : 0)
                    .AddMonths(productPrice.IntervalUnit == PriceIntervalUnit.Month ? -productPrice.Interval : 0)
                    .AddYears(productPrice.IntervalUnit == PriceIntervalUnit.Year ? -productPrice.Interval : 0))
                    .TotalMinutes;
                // A missing quantity prices one unit, and a missing private-domain count prices
                // zero domains.
                decimal unitPrice = productPrice.GetPrice(quantity ?? 1, overriddenPrice, privateDomainsQuantity ?? 0);
                // Example: a 30-day period (43200 minutes) with 10 days left (14400 minutes) and a
                // unit price of 12.00 gives 14400 * 12 / 43200 = 4.00. A NextBillingAt before
                // today gives a negative value, which the next line turns into 0.
                double sub = Math.Round((dayInterval * ((double)unitPrice) / dayPeriod), 2);
                surcharge += sub > 0 ? (decimal)sub : 0;
            }

            // Callers must pass a quantity for add-on subscriptions, because quantity.Value below
            // throws on null.
            if (subscription.IsAddon() && subscription.PackageAddonId.HasValue)
            {
                DateTime nextBillingAt;
                // An unsaved subscription (Id 0) uses its in-memory date. A stored one reads
                // NextBillingAt from the database, so the add-on part ignores an in-memory change
                // such as the one made by GetReactivationSurcharge.
                if (subscription.Id == 0)
                {
                    nextBillingAt = subscription.NextBillingAt;
                }
                else
                {
                    nextBillingAt = new SqlCommandBuilder()
                        .AddObject(new { subscription.Id, subscription.UserId })
                        .GetCommand("SELECT NextBillingAt FROM EcSubscriptions WHERE Id=@Id AND UserId=@UserId")
                        .ExecuteScalar<DateTime>(ConnectionString, transaction);
                }
                // The billing date is truncated to midnight, so the proration below counts whole
                // days.
                surcharge += GetAddonQuantitySurcharge(subscription.PackageAddonId.Value, overriddenPrice,
                    quantity.Value, privateDomainsQuantity ?? 0, subscription.PriceId, nextBillingAt.Date,
                    activeStatus, transaction);
            }

            return surcharge;
        }

        /// <summary>
        /// Charges only when the add-on package's status equals activeStatus and the requested
        /// quantity differs from the stored one. A change in private domains alone gives 0. Both
        /// quantities are priced with the same price and override, and only a rise in price is
        /// prorated.
        /// </summary>
        private decimal GetAddonQuantitySurcharge(int packageAddonId, ProductOverriddenPrice overridenPrice,
            int quantity, int privateDomainsQuantity, int priceId, DateTime nextBillingAt, int activeStatus, SqlTransaction transaction)
        {
            decimal surcharge = 0;
            if (this.GetPackageStatus(null, packageAddonId, transaction) == activeStatus)
            {
                var currentQuantity = this.GetPackageAddonQuantity(packageAddonId, transaction);
                var usedPrivateDomainsQuantity = this.GetPackageAddonPrivateDomainsQuantity(packageAddonId, transaction);
                if (currentQuantity != quantity)
                {
                    var productPrice = this.GetProductPrice(priceId, transaction);
                    decimal currentPrice = productPrice.GetPrice(currentQuantity, overridenPrice, usedPrivateDomainsQuantity);
                    decimal newPrice = productPrice.GetPrice(quantity, overridenPrice, privateDomainsQuantity);
                    if (newPrice > currentPrice)
                    {
                        decimal difference = newPrice - currentPrice;
                        double dayPeriod = (nextBillingAt - nextBillingAt
                            .AddDays(productPrice.IntervalUnit == PriceIntervalUnit.Day ? -productPrice.Interval : 0)
                            .AddMonths(productPrice.IntervalUnit == PriceIntervalUnit.Month ? -productPrice.Interval : 0)
                            .AddYears(productPrice.IntervalUnit == PriceIntervalUnit.Year ? -productPrice.Interval : 0)).TotalMinutes;
                        // Example: a difference of 6.00, a one-month period of 30 days (43200
                        // minutes) and 15 days left (21600 minutes) give 21600 * 6 / 43200 = 3.00.
                        // Past billing dates give a negative result, which is clamped to 0.
                        double sub = Math.Round((nextBillingAt - DateTime.Now.Date).TotalMinutes * ((double)difference) / dayPeriod, 2);
                        surcharge += sub < 0 ? 0 : (decimal)sub;
                    }
                }
            }
            return surcharge;
        }

        /// <summary>
        /// Inserts the subscription and two snapshot rows in one transaction and returns the new
        /// Id. The snapshots keep the plan names, the descriptions, the add-on quantity and the
        /// per-unit price as they stood at creation.
        /// </summary>
        public int CreateSubscription(Subscription subscription, int? quantity, int? privateDomainsQuantity,
            int activeStatus, bool isNew, EcAddonDomainInfo[] domains, ProductOverriddenPrice overriddenPrice)
        {
            using (var conn = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    // Written onto the caller's object, so the caller sees the creation time along
                    // with the new Id.
                    subscription.CreatedAt = DateTime.Now;
                    // The named columns are left out of the INSERT. For an add-on,
                    // PaymentProfileId is left out as well; otherwise null stands in its place.
                    // The identity from SelectScopeIdentity is stored in subscription.Id before
                    // the snapshot inserts, which key on it.
                    subscription.Id = new SqlCommandBuilder()
                        .AddObject(subscription, "ArchivedAt",
                        "CanceledAt", "CancelAtEndOfPeriod", subscription.IsAddon() ? "PaymentProfileId" : null)
                        .GetInsertCommand("EcSubscriptions", "Id")
                        .SelectScopeIdentity(System.Data.SqlDbType.Int)
                        .ExecuteScalar<int>(tran);

                    // Reads the row just inserted, which is visible inside the same transaction.
                    // The INSERT has no column list, so it relies on the table's column order. The
                    // inner joins write no row if the package or its plan is missing. The LEFT
                    // JOINs leave the add-on columns null for a base subscription.
                    new SqlCommandBuilder()
                    .AddObject(new { subscription.Id })
                    .GetCommand(@"
                            INSERT INTO EcSubscriptionsPackageData
                            SELECT s.Id, php.PlanName AS PackagePlanName, php.PlanDescription AS PackagePlanDescription,
	                            pahp.PlanName AS PackageAddonPlanName, pahp.PlanDescription AS PackageAddonPlanDescription, 
	                            pa.Quantity AS PackageAddonQuantity
                            FROM EcSubscriptions s
	                            JOIN Packages p ON s.PackageId = p.PackageID
	                            JOIN HostingPlans php ON p.PlanID = php.PlanID
	                            LEFT OUTER JOIN PackageAddons pa ON s.PackageAddonId = pa.PackageAddonID
	                            LEFT OUTER JOIN HostingPlans pahp ON pa.PlanID = pahp.PlanID
                            WHERE s.Id = @Id
                            ")
                    .ExecuteNonQuery(tran);
                    ProductPrice productPrice = this.GetProductPrice(subscription.PriceId, tran);
                    // Stores an average unit price: a total of 30.00 for 3 units stores 10.00.
                    // With a null quantity, both the pricing and the divisor use 1. A quantity of
                    // 0 makes the decimal division throw DivideByZeroException.
                    new SqlCommandBuilder()
                    .AddObject(new
                    {
                        subscription.Id,
                        productPrice.Name,
                        Price = productPrice.GetPrice(quantity ?? 1,
                            overriddenPrice, privateDomainsQuantity ?? 0) / (quantity ?? 1)
                    })
                    .GetCommand(@"
                            INSERT INTO EcSubscriptionsPriceData
                            SELECT @Id, @Name, @Price
                            ")
                    .ExecuteNonQuery(tran);

                    // If any earlier step throws, the transaction is disposed without a commit and
                    // the inserts roll back.
                    tran.Commit();
                }
                return subscription.Id;
            }
        }

        /// <summary>
        /// Books the charges for a subscription change and applies the add-on quantity, all inside
        /// the caller's transaction. Every throw here leaves that transaction uncommitted, so the
        /// caller's writes are undone as well.
        /// </summary>
        private void ProcessSubscriptionSurcharge(bool isNew,
            Subscription subscription, int? quantity, int? privateDomainsQuantity,
            int activeStatus, EcAddonDomainInfo[] domains, ProductOverriddenPrice overriddenPrice, SqlTransaction transaction)
        {
            // count is the change in units: the full quantity (1 if null) for a new or base
            // subscription, otherwise the new quantity minus the stored one.
            int count = quantity ?? 1;
            if (subscription.IsAddon() && !isNew)
            {
                // Example: 5 stored units and a new quantity of 8 give 3; a new quantity of 3
                // gives -2. Any change to an add-on flagged by
                // IsTopLevelDomainQuotaByPackageAddonId throws -4122.
                count -= this.GetPackageAddonQuantity(subscription.PackageAddonId.Value, transaction);
                if (count != 0 && Singleton<DomainRegistrarDataProvider>.Inst.IsTopLevelDomainQuotaByPackageAddonId(
                    subscription.PackageAddonId.Value))
                {
                    throw BusinessErrorCodes.Throw(-4122, false);
                }
            }

            var productPrice = this.GetProductPrice(subscription.PriceId, transaction);
            var product = this.GetProduct(productPrice.PlanId, false, transaction);

            decimal surcharge = this.GetSubscriptionSurcharge(isNew, subscription, quantity, privateDomainsQuantity, activeStatus, overriddenPrice, transaction);
            // The prorated surcharge becomes a charge transaction plus an invoice item from now
            // until the in-memory NextBillingAt, quantity count, using the product's TaxCategory.
            if (surcharge != 0)
            {
                int tranId;

                tranId = this.SubscriptionAddCharge(subscription, surcharge, null, transaction);

                new SqlCommandBuilder().AddObject(new EcInvoiceItem()
                {
                    UserId = subscription.UserId,
                    TransactionId = tranId,
                    Quantity = count,
                    Amount = surcharge,
                    StartDateTime = DateTime.Now,
                    EndDateTime = subscription.NextBillingAt,
                    TaxCode = product.TaxCategory,
                }).GetProcedureCommand("AddEcInvoiceItem").ExecuteNonQuery(transaction);
            }
            if (isNew)
            {
                // Precedence: the override's SetupFee, then the product's SetupFee, and only when
                // both are null the transfer fee once per transfer domain. Example: no setup fees
                // and two transfer domains with a DomainTransferFee of 8 give 16. Null domains
                // give 0.
                var setupFeeSurcharge = overriddenPrice?.SetupFee ?? product.SetupFee ??
                    domains?.Where(o => o.IsTransfer).Sum(o => product.DomainTransferFee) ?? 0;
                if (setupFeeSurcharge != 0)
                {
                    int tranId = this.SubscriptionAddCharge(subscription, setupFeeSurcharge, null, transaction);
                    new SqlCommandBuilder().AddObject(new EcInvoiceItem()
                    {
                        UserId = subscription.UserId,
                        TransactionId = tranId,
                        Quantity = 1,
                        Amount = setupFeeSurcharge,
                        StartDateTime = DateTime.Now,
                        Description = "Setup Fee.",
                        TaxCode = product.TaxCategorySetup,
                    }).GetProcedureCommand("AddEcInvoiceItem").ExecuteNonQuery(transaction);
                }
            }
            // Writes the requested quantity only when units changed. It then checks the parent of
            // the add-on's package with GetPackageExceedingQuotas, and any row with QuotaValue > 0
            // throws -305.
            if (subscription.IsAddon() && count != 0)
            {
                new SqlCommandBuilder().AddObject(new { Quantity = quantity, subscription.PackageAddonId })
                    .GetUpdateCommand("PackageAddons", "PackageAddonId")
                    .ExecuteNonQuery(transaction);
                int parentId = new SqlCommandBuilder().AddObject(new { subscription.PackageId })
                            .GetCommand("SELECT ParentPackageID FROM Packages WHERE PackageID = @PackageID")
                            .ExecuteScalar<int>(transaction);
                if (new SqlCommandBuilder().AddObject(new { ParentPackageID = parentId })
                    .GetCommand("SELECT * FROM dbo.GetPackageExceedingQuotas(@ParentPackageID) WHERE QuotaValue > 0").Any(transaction))
                {
                    throw BusinessErrorCodes.Throw(-305, false);
                }
            }
        }

        /// <summary>
        /// Runs in one RepeatableRead transaction. It may re-price child add-ons, then books this
        /// subscription's charges, then writes its editable columns.
        /// </summary>
        public void UpdateSubscription(Subscription subscription, int? quantity, int? privateDomainsQuantity, int activeStatus, bool sameBillingDates)
        {
            using (var conn = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    // Runs only for a base subscription whose PriceId changed while the billing
                    // dates stay the same. The subscription's non-archived add-ons (ArchivedAt
                    // matched with DBNull.Value) are moved to new prices.
                    if (sameBillingDates && !subscription.IsAddon())
                    {
                        var original = this.GetEcSubscription(subscription.UserId, subscription.Id, null);
                        if (original.PriceId != subscription.PriceId)
                        {
                            var addons = new SqlCommandBuilder()
                            .AddObject(new { ParentId = subscription.Id, ArchivedAt = DBNull.Value })
                            .GetSelectCommand("EcSubscriptions")
                            .All<Subscription>(ConnectionString, tran, null);
                            var productPrice = this.GetProductPrice(subscription.PriceId, null);
                            foreach (var addon in addons)
                            {
                                // Passing the stored quantities makes count 0 and the quantity
                                // surcharge 0, so no charge or quantity write results here.
                                this.ProcessSubscriptionSurcharge(false, addon,
                                    this.GetPackageAddonQuantity(addon.PackageAddonId.Value, tran),
                                    this.GetPackageAddonPrivateDomainsQuantity(addon.PackageAddonId.Value, tran),
                                    activeStatus, null,
                                    this.GetOverriddenPrice(addon.UserId, addon.Id, tran), tran);
                                var addonProductPrice = this.GetProductPrice(addon.PriceId, null);
                                // Picks the add-on plan's price with the same Interval and
                                // IntervalUnit as the new base price. First requires such a price
                                // to exist.
                                ProductPrice addonSamePrice =
                                    new SqlCommandBuilder()
                                    .AddObject(new { productPrice.Interval, productPrice.IntervalUnit, addonProductPrice.PlanId })
                                    .GetSelectCommand("EcProductPrices")
                                    .First<ProductPrice>(ConnectionString, tran, null);
                                new SqlCommandBuilder()
                                    .AddObject(new { addon.Id, addon.UserId, addonSamePrice.PriceId })
                                    .GetUpdateCommand("EcSubscriptions", "Id", "UserId")
                                    .ExecuteNonQuery(tran);
                            }
                            // The old PriceId goes with the new price so the notification can show
                            // both terms.
                            Singleton<EcommerceController>.Inst.SendSubscriptionTermChangedNotification(subscription.UserId, subscription.Id, productPrice, original.PriceId);
                        }
                    }
                    // With isNew false, only the add-on quantity part can be charged. A base
                    // subscription gets no charge, and no quantity write, from this call.
                    this.ProcessSubscriptionSurcharge(false, subscription, quantity, privateDomainsQuantity,
                        activeStatus, null,
                        this.GetOverriddenPrice(subscription.UserId, subscription.Id, tran), tran);
                    // Leaves out the columns that only creation, archiving, cancellation or
                    // billing set. The row must match both Id and UserId.
                    new SqlCommandBuilder().AddObject(subscription, "ParentId", "PackageAddonId",
                    "PackageId", "ArchivedAt", "CreatedAt", "NextBillingAt", "CanceledAt", "CancelAtEndOfPeriod", subscription.IsAddon() ? "PaymentProfileId" : null)
                        .GetUpdateCommand("EcSubscriptions", "Id", "UserId")
                        .ExecuteNonQuery(tran);
                    tran.Commit();
                }
            }
        }

        /// <summary>
        /// Archives rather than deletes, by setting ArchivedAt to now. An optional action runs
        /// inside the transaction before the commit; if it throws, the archiving rolls back.
        /// </summary>
        public void DeleteSubscription(int userid, int id, Action action = null)
        {
            using (var conn = new System.Data.SqlClient.SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    var subscription = this.GetEcSubscription(userid, id, tran);
                    // A base subscription that still has non-archived add-ons with a NextBillingAt
                    // (matched with DBNotNull.Value) throws -4111.
                    if (!subscription.PackageAddonId.HasValue &&
                        new SqlCommandBuilder()
                        .AddObject(new { ParentId = subscription.Id, ArchivedAt = DBNull.Value, NextBillingAt = DBNotNull.Value })
                        .GetSelectCommand("EcSubscriptions")
                        .Any(tran))
                    {
                        throw BusinessErrorCodes.Throw(-4111, false);
                    }
                    // A subscription without a parent whose GetTransactionsSum is non-zero throws
                    // -4115, so the archiving never happens.
                    if (!subscription.ParentId.HasValue &&
                        this.GetTransactionsSum(userid, id, true, tran) != 0)
                    {
                        throw BusinessErrorCodes.Throw(-4115, false);
                    }
                    new SqlCommandBuilder()
                        .AddObject(new { UserId = userid, Id = id, ArchivedAt = DateTime.Now })
                        .GetUpdateCommand("EcSubscriptions", "Id", "UserId")
                        .ExecuteNonQuery(tran);
                    if (action != null)
                    {
                        action();
                    }
                    tran.Commit();
                }
            }
        }
    }
}
