/*
 * Reads and writes billing data for one user: the payments on an invoice, the invoices a
 * transaction paid, and subscriptions together with their add-ons, pro-rated surcharges and
 * creation. Every query is built with SqlCommandBuilder, which turns the members of an anonymous
 * object into SQL parameters; results are mapped to typed rows or a DataTable. Surcharges run in a
 * chain: GetReactivationSurcharge calls GetSubscriptionSurcharge, which calls
 * GetAddonQuantitySurcharge for add-ons. Each step pro-rates a price by the share of the billing
 * interval left before NextBillingAt. CreateSubscription writes the subscription row and its
 * package and price snapshots inside one transaction, so the three inserts are committed together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        #region "Invoice"
        /// <summary>
        /// Lists the payments booked against one invoice. Both filters use userId, so an invoice id
        /// that belongs to another user returns nothing. Transaction types outside the CASE list
        /// are labelled '-'. For type 8 the reference shown is the check number; for every other
        /// type it is the transaction id.
        /// </summary>
        public IEnumerable<InvoicePaymentItem> GetInvoicePaymentItems(int userId, int invoiceId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { userId, invoiceId })
                .GetCommand(@"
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
                WHERE P.UserId = @userId AND P.InvoiceId = @invoiceId")
                .All<InvoicePaymentItem>(ConnectionString);
        }

        /// <summary>
        /// Lists the invoices that one transaction paid, with the amount applied to each. The join
        /// also matches UserId, so a payment row can only pair with an invoice of the same user.
        /// </summary>
        public IEnumerable<ReceiptPaymentItem> GetReceiptPaymentItems(int userId, int transactionId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { userId, transactionId })
                .GetCommand(@"
                SELECT 
                  InvoiceId = EcInvoices.Id,
                  InvoiceAmount = EcInvoices.Amount,
                  CreatedAt = EcInvoices.CreatedAt,
                  Amount = EcInvoicePayments.Amount
                FROM [EcInvoicePayments] 
                  JOIN [EcInvoices] ON (EcInvoicePayments.InvoiceId = EcInvoices.Id AND EcInvoicePayments.UserId = EcInvoices.UserId)
                WHERE EcInvoicePayments.UserId = @userId AND EcInvoicePayments.TransactionId = @transactionId")
                .All<ReceiptPaymentItem>(ConnectionString);
        }

        #endregion

        #region Subscriptions

        /// <summary>
        /// Returns top-level subscriptions when parentId is null, or the add-ons of one
        /// subscription otherwise. The ISNULL(..., -1) comparison is what lets a null parentId
        /// match rows whose ParentId is null. The balance subquery groups transactions by
        /// ISNULL(ParentId, Id), so an add-on's transactions add up into its parent's balance.
        /// Price is the newest overridden price with this value type, falling back to the stored
        /// price snapshot. The canceled flag picks either canceled rows or active rows, never both.
        /// </summary>
        public DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled)
        {
            // Written into the SQL text as a literal rather than passed as a parameter; it selects
            // which overridden-price rows count.
            const int PaymentByCustomerType = 0;

            var subscriptions = new SqlCommandBuilder()
                .AddObject(new { userId, parentId })
                .GetCommand($@"
                {GetDeclarationsForEcPaymentProfilesDecrypted()}
                SELECT 
	                subscriptions.*,
	                sprd.Name as Term,
	                CASE WHEN subscriptions.PackageAddonId IS NULL THEN spd.PackagePlanName ELSE spd.PackageAddonPlanName END 
                        + dbo.GetSubscriptonProductNameSuffix(subscriptions.Id) as Product,
                    {GetPaymentProfileExpression("EcPaymentProfiles")} as PaymentProfileName,
                    spd.PackageAddonQuantity AS Quantity,
                    ISNULL(balance.Amount, 0.0) as Balance,
                    ISNULL((SELECT TOP 1 Price FROM EcSubscriptionOverriddenPrice WHERE SubscriptionId=subscriptions.Id AND UserId=subscriptions.UserId AND ValueType={PaymentByCustomerType} ORDER BY Id DESC), sprd.Price) 
                        as Price,
                    spd.PackagePlanName AS PackageName
                FROM EcSubscriptions subscriptions
                    JOIN EcSubscriptionsPackageData spd ON subscriptions.Id = spd.SubscriptionId
                    JOIN EcSubscriptionsPriceData sprd ON subscriptions.Id = sprd.SubscriptionId
                    LEFT JOIN @EcPaymentProfiles EcPaymentProfiles ON EcPaymentProfiles.Id = subscriptions.PaymentProfileId AND EcPaymentProfiles.UserId = subscriptions.UserId
                    LEFT JOIN (SELECT SUM(Amount) as Amount, ISNULL(s.ParentId, s.Id) as SubscriptionId FROM EcTransactions t JOIN EcSubscriptions s ON s.Id = t.SubscriptionId GROUP BY ISNULL(s.ParentId, s.Id)) balance ON balance.SubscriptionId=subscriptions.Id
                WHERE 
                    subscriptions.ArchivedAt IS NULL
                    AND subscriptions.UserId=@userid
                    AND ISNULL(subscriptions.ParentId, -1)= ISNULL(@parentId, -1)
                    AND {(canceled ? "subscriptions.CanceledAt IS NOT NULL" : "subscriptions.CanceledAt IS NULL")}
                ORDER BY {(!parentId.HasValue ? "CreatedAt DESC" : "Product ASC")}");

            // The DataTable's columns come straight from the SELECT, so this includes every
            // EcSubscriptions column plus the computed ones.
            var subscriptionsData = subscriptions.FillDataTable(ConnectionString);

            // Only top-level rows get the Addons column. The recursive call passes a parentId, so
            // recursion stops after one level. It also passes canceled = false, so canceled
            // add-ons are never listed. This costs one extra query per top-level row.
            if (!parentId.HasValue)
            {
                subscriptionsData.Columns.Add("Addons");

                foreach (DataRow subscriptonData in subscriptionsData.Rows)
                {
                    var addonsData = GetSubscriptionsDataSource(userId, (int)subscriptonData["Id"], false);

                    // Builds text of the form "Product: Quantity" joined by ", ", for example
                    // "Extra storage: 2, Backup: 1". The result is an empty string when the
                    // subscription has no active add-ons.
                    subscriptonData["Addons"] = string.Join(", ", addonsData.Rows.Cast<DataRow>()
                        .Select(o => o["Product"]?.ToString() + ": " + o["Quantity"]?.ToString()));
                }
            }

            return subscriptionsData;
        }

        /// <summary>
        /// The optional transaction lets callers read the row inside an open transaction, as the
        /// surcharge code does. For an add-on (ParentId set), the parent's PaymentProfileId is
        /// selected first in place of the row's own value. This pairs with CreateSubscription,
        /// which leaves PaymentProfileId out when it inserts an add-on.
        /// </summary>
        public Subscription GetEcSubscription(int userId, int id, SqlTransaction transaction = null)
        {
            SqlCommandBuilder commandBuilder = new SqlCommandBuilder()
                .AddObject(new { id, userId });
            string command = @"SELECT 
CASE WHEN s.ParentId IS NOT NULL THEN p.PaymentProfileId ELSE s.PaymentProfileId END as PaymentProfileId,
s.*
FROM EcSubscriptions s
LEFT JOIN EcSubscriptions p ON p.Id=s.ParentId AND p.UserId=s.UserId
WHERE s.Id=@id AND s.UserId=@userId
";

            return commandBuilder.GetCommand(command)
                .First<Subscription>(ConnectionString, transaction);
        }

        /// <summary>
        /// Finds the live main subscription of a package: add-on rows, archived rows and canceled
        /// rows are all excluded. The result type is nullable for packages that have no such
        /// subscription.
        /// </summary>
        public int? GetEcSubscriptionIdByPackageId(int packageId)
        {
            SqlCommandBuilder commandBuilder = new SqlCommandBuilder()
                .AddObject(new { packageId });
            string command = @"SELECT 
Id
FROM EcSubscriptions
WHERE PackageID=@packageId AND PackageAddonId IS NULL AND ArchivedAt IS NULL AND CanceledAt IS NULL
";

            return commandBuilder.GetCommand(command).First<int?>(ConnectionString);
        }

        /// <summary>
        /// Unlike the package lookup above, this query does not filter out archived or canceled
        /// rows.
        /// </summary>
        public int GetEcSubscriptionId(int packageAddonId)
        {
            SqlCommandBuilder commandBuilder = new SqlCommandBuilder()
                .AddObject(new { packageAddonId });
            string command = @"SELECT s.Id
                    FROM EcSubscriptions s
                    WHERE s.PackageAddonId=@packageAddonId
                    ";

            return commandBuilder.GetCommand(command).ExecuteScalar<int>(ConnectionString);
        }

        /// <summary>
        /// Filtering is left to GetSelectCommand, working from the userId and parentId values added
        /// here.
        /// </summary>
        public Subscription[] GetEcSubscriptionsByUserId(int userId, int? parentId)
        {
            SqlCommandBuilder commandBuilder = new SqlCommandBuilder()
                .AddObject(new { userId, parentId });

            return commandBuilder.GetSelectCommand("EcSubscriptions")
                .All<Subscription>(ConnectionString).ToArray();
        }

        /// <summary>
        /// Same pattern as the lookup above, with packageId as the second filter value in place of
        /// parentId.
        /// </summary>
        public Subscription[] GetEcSubscriptions(int userId, int packageId)
        {
            SqlCommandBuilder commandBuilder = new SqlCommandBuilder()
                .AddObject(new { userId, packageId });

            return commandBuilder.GetSelectCommand("EcSubscriptions")
                .All<Subscription>(ConnectionString).ToArray();
        }

        /// <summary>
        /// Anti-join: keeps packages of the plan and user that have no non-archived main
        /// subscription. A canceled but unarchived subscription still counts, so its package is
        /// excluded.
        /// </summary>
        public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid)
        {
            return new SqlCommandBuilder()
                .AddObject(new { planid, userId })
                .GetCommand(
                    @"SELECT Packages.* 
FROM Packages
LEFT JOIN EcSubscriptions ON EcSubscriptions.PackageId = Packages.PackageId AND EcSubscriptions.PackageAddonId IS NULL AND EcSubscriptions.ArchivedAt IS NULL 
WHERE Packages.PlanID = @planid AND Packages.UserId=@userId AND EcSubscriptions.PackageId IS NULL")
                .All<PackageInfo>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Each subscription's plan is the add-on's plan when it has one, otherwise its package's
        /// plan. A subscription is kept only when that plan has the named quota with type 1 and
        /// value 1. Archived subscriptions are skipped; canceled ones are not.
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
                ")
                .All<Subscription>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Returns every hosting plan whose named quota has type 1 and value 1, with no user or
        /// package filter.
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
                ")
                .All<int>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Returns the package's add-ons on this plan that have no non-archived subscription. It is
        /// the complement of the method below.
        /// </summary>
        public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId)
        {
            return new SqlCommandBuilder()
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
        /// Returns the add-ons that do have a non-archived subscription. An add-on with more than
        /// one such subscription appears once per subscription because of the join.
        /// </summary>
        public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId)
        {
            return new SqlCommandBuilder()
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
        /// Changes NextBillingAt and PriceId only on the loaded object; nothing is saved. isNew is
        /// passed as true, so the full remaining-period charge is always included. Add-ons take
        /// their quantities from the package add-on, and main subscriptions pass null so the price
        /// uses a quantity of 1.
        /// </summary>
        public decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt, int activeStatus, SqlTransaction transaction)
        {
            Subscription subscription = GetEcSubscription(userId, subscriptionId, transaction);
            subscription.NextBillingAt = nextBillingAt;
            subscription.PriceId = priceId;
            int? quantity = subscription.IsAddon() ? GetPackageAddonQuantity(subscription.PackageAddonId.Value, transaction) : (int?)null;
            int? privateDomainsQuantity = subscription.IsAddon() ? GetPackageAddonPrivateDomainsQuantity(subscription.PackageAddonId.Value, transaction) : (int?)null;
            return GetSubscriptionSurcharge(true, subscription, quantity, privateDomainsQuantity, activeStatus, GetOverriddenPrice(subscription.UserId, subscription.Id, transaction), transaction);
        }

        /// <summary>
        /// Adds a pro-rated charge for the whole product when isNew is set, then, for add-ons that
        /// have a package addon, a pro-rated charge for any quantity increase. Such callers must
        /// pass a quantity, since quantity.Value is read for them.
        /// </summary>
        public decimal GetSubscriptionSurcharge(bool isNew, Subscription subscription, int? quantity, int? privateDomainsQuantity, int activeStatus, ProductOverriddenPrice overriddenPrice, SqlTransaction transaction)
        {
            // Accumulates the two charges, whole product and then add-on quantity, into one total.
            decimal surcharge = 0;
            if (isNew)
            {
                var price = GetProductPrice(subscription.PriceId, transaction);

                // Multiplies the price by the minutes left until NextBillingAt and divides by the
                // minutes in one interval ending at NextBillingAt. For example, a monthly price of
                // 30, a 30-day month and 15 days left give 30 * 15 / 30 = 15.00. Only the interval
                // unit that matches adds or subtracts anything; the other two shifts use 0.
                var newSubscriptionSurcharge = (subscription.NextBillingAt - DateTime.Today).TotalMinutes * (double)price.GetPrice(quantity ?? 1, overriddenPrice, privateDomainsQuantity ?? 0)
                / (subscription.NextBillingAt - subscription.NextBillingAt.AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? -price.Interval : 0).AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? -price.Interval : 0).AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? -price.Interval : 0)).TotalMinutes;

                // Rounds to cents and clamps at zero, so a NextBillingAt already in the past adds
                // nothing rather than a credit.
                surcharge += (decimal)(Math.Round(newSubscriptionSurcharge, 2) > 0 ? Math.Round(newSubscriptionSurcharge, 2) : 0);
            }

            if (subscription.IsAddon() && subscription.PackageAddonId.HasValue)
            {
                // An unsaved subscription (Id 0) uses its in-memory date. A saved one reads
                // NextBillingAt from the database, so a value set only in memory, as in
                // GetReactivationSurcharge, is not used for the add-on part.
                var subscriptonNextBillingDate = subscription.Id == 0 ? subscription.NextBillingAt : new SqlCommandBuilder()
                .AddObject(new { subscription.Id, subscription.UserId })
                .GetCommand("SELECT NextBillingAt FROM EcSubscriptions WHERE Id=@Id AND UserId=@UserId")
                .ExecuteScalar<DateTime>(ConnectionString, transaction: transaction);

                // The date is cut to midnight, matching the DateTime.Now.Date used in the
                // pro-rating below.
                surcharge += GetAddonQuantitySurcharge(subscription.PackageAddonId.Value, overriddenPrice, quantity.Value, privateDomainsQuantity ?? 0, subscription.PriceId, subscriptonNextBillingDate.Date, activeStatus, transaction: transaction);
            }
            return surcharge;
        }

        /// <summary>
        /// Charges only when the add-on's package status equals activeStatus and the quantity
        /// differs from the stored one. A change in private domains alone, with the same quantity,
        /// yields zero. A decrease also yields zero, because only a higher new price is charged.
        /// </summary>
        private decimal GetAddonQuantitySurcharge(int packageAddonId, ProductOverriddenPrice overridenPrice, int quantity, int privateDomainsQuantity, int priceId, DateTime nextBillingAt, int activeStatus, SqlTransaction transaction)
        {
            decimal surcharge = 0;

            if (GetPackageStatus(default(int?), packageAddonId, transaction) == activeStatus)
            {
                int currentQuantity = GetPackageAddonQuantity(packageAddonId, transaction);
                int currentPrivateDomainsQuantity = GetPackageAddonPrivateDomainsQuantity(packageAddonId, transaction);
                if (currentQuantity != quantity)
                {
                    var price = GetProductPrice(priceId, transaction);
                    decimal currentPrice = price.GetPrice(currentQuantity, overridenPrice, currentPrivateDomainsQuantity);
                    decimal newPrice = price.GetPrice(quantity, overridenPrice, privateDomainsQuantity);
                    if (newPrice > currentPrice)
                    {
                        decimal diff = newPrice - currentPrice;

                        // Length of one billing interval, in minutes, ending at nextBillingAt.
                        var surchargeVal = (nextBillingAt - nextBillingAt.AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? -price.Interval : 0).AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? -price.Interval : 0).AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? -price.Interval : 0)).TotalMinutes;
                        // The price difference is pro-rated by the time left until next billing.
                        // For example, a diff of 10, a 365-day yearly interval and 73 days left
                        // give 10 * 73 / 365 = 2.00. The value is the total for the remaining
                        // period, not a daily figure.
                        var surchargePerDay = Math.Round((nextBillingAt - DateTime.Now.Date).TotalMinutes * (double)diff / surchargeVal, 2);
                        surcharge += (decimal)(surchargePerDay > 0 ? surchargePerDay : 0);
                    }
                }
            }
            return surcharge;
        }

        /// <summary>
        /// RepeatableRead keeps rows read inside the transaction, such as the price and package
        /// data, from changing before commit. CreatedAt is set from the local clock. ArchivedAt,
        /// CanceledAt and CancelAtEndOfPeriod are left out of the insert; for add-ons
        /// PaymentProfileId is also left out, so they rely on the parent's profile. The new
        /// identity is written back onto the passed object.
        /// </summary>
        public int CreateSubscription(Subscription subscription, int? quantity, int? privateDomainsQuantity, int activeStatus, bool isNew, EcAddonDomainInfo[] domains, ProductOverriddenPrice overriddenPrice)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {

                    subscription.CreatedAt = DateTime.Now;
                    subscription.Id = new SqlCommandBuilder()
                        .AddObject(subscription, "ArchivedAt", "CanceledAt", "CancelAtEndOfPeriod", subscription.IsAddon() ? "PaymentProfileId" : null)
                        .GetInsertCommand("EcSubscriptions", "Id")
                        .SelectScopeIdentity(SqlDbType.Int)
                        .ExecuteScalar<int>(transaction);

                    // Takes a snapshot of the plan names and add-on quantity, so later plan edits
                    // do not change what the subscription lists show. Because Packages and
                    // HostingPlans are inner joins, no row is inserted if the package or its plan
                    // is missing.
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
                        .ExecuteNonQuery(transaction);

                    // Stores a unit price: the total for the quantity divided by the quantity. For
                    // example, a total of 45 for 3 units is stored as 15. A null quantity counts
                    // as 1.
                    var price = GetProductPrice(subscription.PriceId, transaction);
                    new SqlCommandBuilder()
                        .AddObject(new { subscription.Id, price.Name, Price = price.GetPrice(quantity ?? 1, overriddenPrice, privateDomainsQuantity ?? 0) / (quantity ?? 1) })
                        .GetCommand(@"
                            INSERT INTO EcSubscriptionsPriceData
                            SELECT @Id, @Name, @Price
                            ")
                        .ExecuteNonQuery(transaction);

                    // If any earlier step throws, this line is not reached and disposing the
                    // transaction rolls all three inserts back.
                    transaction.Commit();
                }

                // The same id has already been set on the subscription argument, so callers can
                // read it from either place.
                return subscription.Id;
            }
        }
        #endregion
    }
}
