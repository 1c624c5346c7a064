/*
 * Reads subscription records from EcSubscriptions and related tables with SQL built by
 * SqlCommandBuilder, lists packages and add-ons with or without subscriptions, computes prorated
 * surcharges and creates new subscriptions. GetSubscriptionsDataSource builds a display table and
 * calls itself once for each top-level row to gather that row's child add-ons. The surcharge path
 * runs from GetReactivationSurcharge to GetSubscriptionSurcharge, which adds a base proration to
 * the add-on quantity proration from GetAddonQuantitySurcharge. CreateSubscription writes the
 * subscription row and then snapshot rows of its package and price data, all inside one
 * RepeatableRead transaction.
 */
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using System;
using System.Data;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Data
{
    using SqlCmd = SqlCommandBuilder;

    public partial class EcommerceDataProvider : DataProviderBase
    {
        /// <summary>
        /// With parentId null this returns top-level subscriptions, newest first; with a parentId
        /// it returns that subscription's children, ordered by product name. Archived rows are
        /// always excluded, and canceled picks either only canceled or only non-canceled rows.
        /// </summary>
        public DataTable GetSubscriptionsDataSource(int userId, int? parentId = null, bool canceled = false)
        {
            // ISNULL(ParentId, -1) = ISNULL(@parentId, -1) lets a null parentId match rows whose
            // ParentId is NULL, which a plain equality would never match in SQL. Balance sums
            // non-failed transactions grouped under ISNULL(ParentId, Id), so a parent row's
            // balance includes its children's transactions. Price is the newest overridden
            // Price-type value (highest Id) for that subscription and user, otherwise the price
            // snapshot in EcSubscriptionsPriceData. Quantity comes from a LEFT JOIN and is NULL
            // for rows without an add-on.
            var r = new SqlCmd()
                .AddObject(new { userId, parentId })
                .GetCommand($@"
                {GetDeclarationsForEcPaymentProfilesDecrypted()}
                SELECT 
	                subscriptions.*,
	                sprd.Name as Term,
	                CASE WHEN subscriptions.PackageAddonId IS NULL THEN spd.PackagePlanName ELSE spd.PackageAddonPlanName END 
                        + dbo.GetSubscriptonProductNameSuffix(subscriptions.Id) as Product,
                    {GetPaymentProfileExpression("EcPaymentProfiles")} as PaymentProfileName,
                    pa.Quantity AS Quantity,
                    ISNULL(balance.Amount, 0.0) as Balance,
                    ISNULL((SELECT TOP 1 Price FROM EcSubscriptionOverriddenPrice WHERE SubscriptionId=subscriptions.Id AND UserId=subscriptions.UserId AND ValueType={(int)ProductPriceValueType.Price} ORDER BY Id DESC), sprd.Price) 
                        as Price,
                    spd.PackagePlanName AS PackageName
                FROM EcSubscriptions subscriptions
                    JOIN EcSubscriptionsPackageData spd ON subscriptions.Id = spd.SubscriptionId
                    JOIN EcSubscriptionsPriceData sprd ON subscriptions.Id = sprd.SubscriptionId
                    LEFT JOIN @EcPaymentProfiles EcPaymentProfiles ON EcPaymentProfiles.Id = subscriptions.PaymentProfileId AND EcPaymentProfiles.UserId = subscriptions.UserId
                    LEFT JOIN (
                            SELECT SUM(Amount) as Amount, ISNULL(s.ParentId, s.Id) as SubscriptionId 
                            FROM EcTransactions t JOIN EcSubscriptions s ON s.Id = t.SubscriptionId 
                            WHERE t.TransactionState <> {(int)EsTransactionState.Failed} 
                            GROUP BY ISNULL(s.ParentId, s.Id)
                        ) balance ON balance.SubscriptionId=subscriptions.Id
                    LEFT JOIN PackageAddons pa on subscriptions.PackageAddonId = pa.PackageAddonId
                WHERE 
                    subscriptions.ArchivedAt IS NULL
                    AND subscriptions.UserId=@userid
                    AND ISNULL(subscriptions.ParentId, -1)= ISNULL(@parentId, -1)
                    AND {(canceled
                        ? $"subscriptions.CanceledAt IS NOT NULL"
                        : $"subscriptions.CanceledAt IS NULL")}
                ORDER BY {(!parentId.HasValue ? "CreatedAt DESC" : "Product ASC")}")
                .FillDataTable(ConnectionString);

            // Only top-level tables get the extra Addons and Organizations columns; child tables
            // from the recursive call below do not.
            if (!parentId.HasValue)
            {
                r.Columns.Add("Addons");
                r.Columns.Add("Organizations");
                // One context serves every row, but each row still runs its own child query and
                // its own ServiceItems query.
                using (var db = _dbContextFactory.Create())
                {
                    foreach (DataRow row in r.Rows)
                    {
                        // The recursive call always passes canceled false, so canceled add-ons
                        // never appear in the Addons text even when listing canceled parents.
                        DataTable dt = GetSubscriptionsDataSource(userId, (int)row["Id"], false);
                        // Each child becomes "Product: Quantity" and the parts are joined with ",
                        // "; two children give "A: 2, B: 1", and a row with no children gets an
                        // empty string.
                        row["Addons"] = string.Join(", ", dt.Rows.Cast<DataRow>().Select(o => $"{o["Product"]?.ToString()}: {o["Quantity"]?.ToString()}"));
                        // Items with ItemTypeID 29 in the row's package are collected, and their
                        // names are joined with ", ".
                        var organizations = db.ServiceItems
                            .Where(i => i.ItemTypeID == 29 && i.PackageID == (int)row["PackageId"])
                            .ToArray();
                        row["Organizations"] = string.Join(", ", organizations.Select(o => o.ItemName));
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Convenience overload that runs the lookup without a transaction.
        /// </summary>
        public Subscription GetEcSubscription(int userId, int id) => GetEcSubscription(userId, id, null);
        /// <summary>
        /// Both userId and id must match. For a child subscription, the first two columns take
        /// PaymentProfileId and CustomerPo from its parent, which is joined only when it belongs to
        /// the same user.
        /// </summary>
        public Subscription GetEcSubscription(int userId, int id, Microsoft.Data.SqlClient.SqlTransaction transaction)
        {
            var s = new SqlCmd()
                .AddObject(new { id, userId })
                .GetCommand(@"
SELECT 
CASE WHEN s.ParentId IS NOT NULL THEN p.PaymentProfileId ELSE s.PaymentProfileId END as PaymentProfileId,
CASE WHEN s.ParentId IS NOT NULL THEN p.CustomerPo ELSE s.CustomerPo END as CustomerPo,
s.*
FROM EcSubscriptions s
LEFT JOIN EcSubscriptions p ON p.Id=s.ParentId AND p.UserId=s.UserId
WHERE s.Id=@id AND s.UserId=@userId
")
                .First<Subscription>(ConnectionString, transaction);

            return s;
        }

        /// <summary>
        /// Finds the package-level subscription (no add-on) for the package that is neither
        /// archived nor canceled.
        /// </summary>
        public int? GetEcSubscriptionIdByPackageId(int packageId)
        {
            var s = new SqlCmd()
                .AddObject(new { packageId })
                .GetCommand(@"
SELECT 
Id
FROM EcSubscriptions
WHERE PackageID=@packageId AND PackageAddonId IS NULL AND ArchivedAt IS NULL AND CanceledAt IS NULL
")
                .First<int?>(ConnectionString);

            return s;
        }

        /// <summary>
        /// Canceled subscriptions are included; non-archived rows sort first, then the highest Id,
        /// so an archived row is only chosen when no live one exists.
        /// </summary>
        public int GetEcSubscriptionId(int packageAddonId)
        {
            var s = new SqlCmd()
                .AddObject(new { packageAddonId })
                .GetCommand(@"SELECT s.Id
                    FROM EcSubscriptions s
                    WHERE s.PackageAddonId=@packageAddonId
                    ORDER BY CASE WHEN s.ArchivedAt IS NULL THEN 0 ELSE 1 END, s.Id DESC
                    ")
                .ExecuteScalar<int>(ConnectionString);

            return s;
        }
        
        /// <summary>
        /// True when at least one subscription for the add-on is neither archived nor canceled.
        /// </summary>
        public bool HasActiveSubscriptionForPackageAddon(int packageAddonId)
        {
            return new SqlCmd()
                .AddObject(new { packageAddonId })
                .GetCommand(@"SELECT s.Id
                    FROM EcSubscriptions s
                    WHERE s.PackageAddonId=@packageAddonId
                      AND s.ArchivedAt IS NULL
                      AND s.CanceledAt IS NULL
                    ")
                .Any(ConnectionString);
        }

        public Subscription[] GetEcSubscriptionsByUserId(int userId, int? parentId = null)
        {
            return new SqlCmd()
                .AddObject(new { userId, parentId })
                .GetSelectCommand("EcSubscriptions")
                .All<Subscription>(ConnectionString)
                .ToArray();
        }

        public Subscription[] GetEcSubscriptions(int userId, int packageId)
        {
            return new SqlCmd()
                .AddObject(new { userId, packageId })
                .GetSelectCommand("EcSubscriptions")
                .All<Subscription>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// The LEFT JOIN with EcSubscriptions.PackageId IS NULL keeps only packages of this plan
        /// and user that have no non-archived package-level subscription; a canceled but unarchived
        /// subscription still counts as existing.
        /// </summary>
        public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid)
        {
            var packages = new SqlCmd()
                .AddObject(new { planid, userId })
                .GetCommand(@"SELECT Packages.* 
FROM Packages
LEFT JOIN EcSubscriptions ON EcSubscriptions.PackageId = Packages.PackageId AND EcSubscriptions.PackageAddonId IS NULL AND EcSubscriptions.ArchivedAt IS NULL 
WHERE Packages.PlanID = @planid AND Packages.UserId=@userId AND EcSubscriptions.PackageId IS NULL")
                .All<PackageInfo>(ConnectionString)
                .ToArray();

            // PackageComments is overwritten with the names of the package's type-29 items joined
            // by ", ", one query per package.
            using (var db = _dbContextFactory.Create())
            {
                foreach (var package in packages)
                {
                    var organizations = db.ServiceItems
                        .Where(i => i.ItemTypeID == 29 && i.PackageID == package.PackageId);
                    package.PackageComments = string.Join(", ", organizations.Select(o => o.ItemName));
                }
            }

            return packages;
        }

        /// <summary>
        /// The plan used is the add-on's plan for add-on subscriptions, otherwise the package's
        /// plan. A subscription is returned only if that plan has the named quota with QuotaTypeID
        /// 1 and value 1. Archived rows are excluded, but canceled ones are not.
        /// </summary>
        public Subscription[] GetEcSubscriptionsWithEnabledBooleanQuota(int userId, int packageId, string quotaName)
        {
            var subscriotions = new SqlCmd()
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
                ")
                .All<Subscription>(ConnectionString)
                .ToArray();
            return subscriotions;
        }

        /// <summary>
        /// Uses the same quota test as GetEcSubscriptionsWithEnabledBooleanQuota, but over all
        /// hosting plans.
        /// </summary>
        public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName)
        {
            return new SqlCmd()
                .AddObject(new { quotaName })
                .GetCommand(@"
                    SELECT hpq.PlanID 
                    FROM HostingPlanQuotas hpq
	                    JOIN Quotas q ON hpq.QuotaID = q.QuotaID
                    WHERE q.QuotaName = @quotaName
	                    AND q.QuotaTypeID = 1
	                    AND hpq.QuotaValue = 1
                ")
                .All<int>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Anti-join: add-ons of the package and plan that have no non-archived subscription.
        /// </summary>
        public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId)
        {
            return new SqlCmd()
                .AddObject(new { planId, packageId })
                .GetCommand(@"SELECT PackageAddons.*, HostingPlans.PlanName, HostingPlans.PlanDescription 
FROM PackageAddons
JOIN HostingPlans ON PackageAddons.PlanID = HostingPlans.PlanID
LEFT JOIN EcSubscriptions ON EcSubscriptions.PackageAddonId = PackageAddons.PackageAddonId  AND EcSubscriptions.ArchivedAt IS NULL 
WHERE PackageAddons.PlanID = @planId AND PackageAddons.PackageId=@packageId AND EcSubscriptions.PackageAddonId IS NULL ")
                .All<PackageAddonInfo>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Opposite of GetPackageAddonsWithoutSubscriptions: only add-ons that do have a
        /// non-archived subscription.
        /// </summary>
        public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId)
        {
            return new SqlCmd()
                .AddObject(new { planId, packageId })
                .GetCommand(@"SELECT PackageAddons.*, HostingPlans.PlanName, HostingPlans.PlanDescription 
FROM PackageAddons
JOIN HostingPlans ON PackageAddons.PlanID = HostingPlans.PlanID
LEFT JOIN EcSubscriptions ON EcSubscriptions.PackageAddonId = PackageAddons.PackageAddonId  AND EcSubscriptions.ArchivedAt IS NULL 
WHERE PackageAddons.PlanID = @planId AND PackageAddons.PackageId=@packageId AND EcSubscriptions.PackageAddonId IS NOT NULL ")
                .All<PackageAddonInfo>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// The loaded subscription gets the new NextBillingAt and PriceId in memory only and is
        /// never saved here. Quantities are read only for add-ons, and isNew is passed as true, so
        /// the base proration is always charged.
        /// </summary>
        public decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt, int activeStatus, Microsoft.Data.SqlClient.SqlTransaction transaction = null)
        {
            var subscription = GetEcSubscription(userId, subscriptionId, transaction);
            subscription.NextBillingAt = nextBillingAt;
            subscription.PriceId = priceId;
            int? quantity = subscription.IsAddon() ? GetPackageAddonQuantity(subscription.PackageAddonId.Value, transaction) : null,
                privateDomainsQuantity = subscription.IsAddon() ? GetPackageAddonPrivateDomainsQuantity(subscription.PackageAddonId.Value, transaction) : null;

            return GetSubscriptionSurcharge(true, subscription, quantity, privateDomainsQuantity, activeStatus, GetOverriddenPrice(subscription.UserId, subscription.Id, transaction), transaction);
        }

        /// <summary>
        /// The base part runs only when isNew is true, and the add-on part runs only for add-ons.
        /// For add-ons, quantity must be non-null, because quantity.Value is read.
        /// </summary>
        public decimal GetSubscriptionSurcharge(bool isNew, Subscription subscription, int? quantity, int? privateDomainsQuantity, int activeStatus, ProductOverriddenPrice overriddenPrice, Microsoft.Data.SqlClient.SqlTransaction transaction = null)
        {
            decimal res = 0;
            if (isNew)
            {
                var price = GetProductPrice(subscription.PriceId, transaction);
                // A MinBillingAt in the future moves the start of the charged span forward, while
                // a past or missing one means charging from today.
                DateTime minBillingAt = subscription.MinBillingAt is null || subscription.MinBillingAt <= DateTime.Today ? DateTime.Today : subscription.MinBillingAt.Value.Date;
                //get siac count in minutes
                double minutes = (subscription.NextBillingAt - minBillingAt).TotalMinutes,
                    totalMinutes = (subscription.NextBillingAt - subscription.NextBillingAt
                        .AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? -price.Interval : 0)
                        .AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? -price.Interval : 0)
                        .AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? -price.Interval : 0)
                        ).TotalMinutes;
                // A null quantity is priced as 1 and a null domain count as 0.
                decimal interval = price.GetPrice(quantity ?? 1, overriddenPrice, privateDomainsQuantity ?? 0);
                //base surcharge
                double value = Math.Round(minutes * (double)interval / totalMinutes, 2);
                // A NextBillingAt already past gives a negative value, which is clamped to 0.
                res = (decimal)(value > 0 ? value : 0);
            }
            //addon surcharge
            if (subscription.IsAddon() && subscription.PackageAddonId.HasValue)
            {
                //Use cached NextBillingAt while creating subscription
                DateTime nextBillingAt = subscription.Id == 0
                    ? subscription.NextBillingAt
                    : new SqlCommandBuilder().AddObject(new { subscription.Id, subscription.UserId }).GetCommand("SELECT NextBillingAt FROM EcSubscriptions WHERE Id=@Id AND UserId=@UserId").ExecuteScalar<DateTime>(ConnectionString, transaction);

                // An Id of 0 means the row is not inserted yet, so the in-memory date is used.
                // Otherwise the stored NextBillingAt is read again, so a date set only in memory,
                // as by GetReactivationSurcharge, does not affect this part.
                res += GetAddonQuantitySurcharge(subscription.PackageAddonId.Value, overriddenPrice,
                    quantity.Value, privateDomainsQuantity ?? 0, subscription.PriceId, nextBillingAt.Date, activeStatus, transaction);
            }
            return res;
        }

        /// <summary>
        /// Returns 0 unless the add-on's package status equals activeStatus and the requested
        /// quantity differs from the stored one. A change in the private-domain count alone, with
        /// the same quantity, adds nothing.
        /// </summary>
        private decimal GetAddonQuantitySurcharge(int packageAddonId, ProductOverriddenPrice overridenPrice, 
            int quantity, int privateDomainsQuantity, int priceId, DateTime nextBillingAt, int activeStatus, Microsoft.Data.SqlClient.SqlTransaction transaction)
        {
            decimal res = 0;
            if (GetPackageStatus(null, packageAddonId, transaction) == activeStatus)
            {
                int currentQuantity = GetPackageAddonQuantity(packageAddonId, transaction),
                    currentDomainsQuantity = GetPackageAddonPrivateDomainsQuantity(packageAddonId, transaction);
                if (currentQuantity != quantity)
                {
                    var price = GetProductPrice(priceId, transaction);
                    // Old and new totals use the same price and overridden price, so only the
                    // quantity and domain counts differ.
                    decimal oldAddonPrice = price.GetPrice(currentQuantity, overridenPrice, currentDomainsQuantity),
                        newAddonPrice = price.GetPrice(quantity, overridenPrice, privateDomainsQuantity);
                    // Only an increase is charged; a decrease gives 0 rather than a credit.
                    if (newAddonPrice > oldAddonPrice)
                    {
                        decimal diff = newAddonPrice - oldAddonPrice;
                        //get siac count in minutes
                        double nextBillingCycleInMinutes = (nextBillingAt - nextBillingAt
                            .AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? -price.Interval : 0)
                            .AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? -price.Interval : 0)
                            .AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? -price.Interval : 0)
                            ).TotalMinutes;
                        double minutesUntilNextBillingCycle = (nextBillingAt - DateTime.Now.Date).TotalMinutes;

                        // Difference prorated from today's date to nextBillingAt over one
                        // interval. Old total 10, new total 30, monthly, nextBillingAt Apr 30,
                        // today Apr 15: 15 days / 31 days * 20 = 9.677, rounded to 9.68.
                        double value = Math.Round(minutesUntilNextBillingCycle * (double)diff / nextBillingCycleInMinutes, 2);
                        res += (decimal)(value > 0 ? value : 0);
                    }
                }
            }
            return res;
        }

        public int CreateSubscription(Subscription subscription, int? quantity, int? privateDomainsQuantity, int activeStatus, EcAddonDomainInfo[] domains, ProductOverriddenPrice overriddenPrice)
        {
            using (var unitOfWork = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead))
            {
                _ = unitOfWork.Connection;
                using (var transaction = unitOfWork.Transaction)
                {
                    // CreatedAt uses local server time.
                    subscription.CreatedAt = DateTime.Now;
                    // For add-ons, PaymentProfileId joins ArchivedAt, CanceledAt and
                    // CancelAtEndOfPeriod in the names passed after the object. The new identity
                    // is written back to subscription.Id so the snapshot inserts and the return
                    // value use it.
                    subscription.Id = new SqlCmd().AddObject(subscription, nameof(subscription.ArchivedAt), nameof(subscription.CanceledAt), nameof(subscription.CancelAtEndOfPeriod), subscription.IsAddon() ? nameof(subscription.PaymentProfileId) : null)
                        .GetInsertCommand("EcSubscriptions", nameof(subscription.Id))
                        .SelectScopeIdentity(SqlDbType.Int)
                        .ExecuteScalar<int>(transaction);

                    // Snapshots plan names, descriptions and add-on quantity at creation. The
                    // Packages and HostingPlans joins are inner, so if either lookup fails no row
                    // is inserted. INSERT without a column list depends on the table's column
                    // order.
                    new SqlCmd()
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
                        .ExecuteNonQuery(transaction);
                    // The stored Price is per unit, the total divided by quantity: quantity 3 with
                    // a total of 30 stores 10. A null quantity counts as 1, and a quantity of 0
                    // throws DivideByZeroException.
                    var priceData = GetProductPrice(subscription.PriceId, transaction);
                    new SqlCmd()
                        .AddObject(new
                        {
                            subscription.Id,
                            priceData.Name,
                            Price = priceData.GetPrice(quantity ?? 1, overriddenPrice, privateDomainsQuantity ?? 0) / (quantity ?? 1)
                        })
                        .GetCommand(@"
                            INSERT INTO EcSubscriptionsPriceData
                            SELECT @Id, @Name, @Price
                            ")
                        .ExecuteNonQuery(transaction);

                    // Commit runs only after all three inserts succeed. An exception before this
                    // point leaves none of them committed.
                    transaction.Commit();
                }

                // Returns the identity assigned by the insert above.
                return subscription.Id;
            }
        }
    }
}
