/*
 * Data access for ecommerce catalog and billing records: product categories, subscription billing
 * addresses, tax nexus addresses, invoice terms, and products with their prices and quantity
 * tiers. Every public write opens its own connection and transaction, most at RepeatableRead,
 * builds its SQL with SqlCommandBuilder from an object's properties, and commits at the end. A
 * business check that throws before the commit leaves the transaction uncommitted, so disposing it
 * rolls the work back. Product writes pass their transaction down to the static price helpers, so
 * a product and all its price, interval and addon-price rows commit or roll back together.
 * Removing a price does not delete the row: it sets archivedAt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using static TalleRex.EnterpriseServer.SqlCommandBuilder;
using System.Data.Common;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        #region Categories
        /// <summary>
        /// The cycle check runs inside the transaction before the update. If it fails, nothing is
        /// written and the error code is thrown.
        /// </summary>
        public void UpdateEcProductCategory(ProductCategory category)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    if (!AllowUpdateParentProductCategory(category.Id, category.ParentId, null))
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CLIENT_PRODUCT_CATEGORY_CYCLED);
                    new SqlCommandBuilder().AddObject(category).GetUpdateCommand("EcProductCategories", "Id").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// A category that is still some row's ParentId cannot be removed, so child categories
        /// never point at a deleted parent. The existence check and the delete share one
        /// RepeatableRead transaction.
        /// </summary>
        public void DeleteEcProductCategory(int id)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    if (new SqlCommandBuilder().AddObject(new { ParentId = id }).GetSelectCommand("EcProductCategories").Any(tr))
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CLIENT_PRODUCT_CLIENT_HAS_SUBCATEGORIES);
                    new SqlCommandBuilder().AddObject(new { Id = id }).GetDeleteCommand("EcProductCategories", "Id").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// The lookup runs on the caller's transaction when one is given, so it can see rows that
        /// transaction has not yet committed.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory GetEcProductCategory(int id, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder().AddObject(new { Id = id }).GetSelectCommand("EcProductCategories").First<ProductCategory>(ConnectionString, trans);
        }
        /// <summary>
        /// Returns only the categories whose userId column matches the given id.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[] GetEcProductCategories(int userId)
        {
            return new SqlCommandBuilder().AddObject(new { userId }).GetSelectCommand("EcProductCategories").All<ProductCategory>(ConnectionString).ToArray();
        }
        #endregion

        /// <summary>
        /// An addon subscription uses its parent's billing address. If the subscription is missing
        /// or is not an addon, its own id is the lookup key. Example: addon 15 with ParentId 9 is
        /// looked up with parentId 9. Returns null when no row matches.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int subscriptionId)
        {
            var subscription = GetEcSubscription(userId, subscriptionId);
            int? parentId = subscription != null && subscription.IsAddon() ? subscription.ParentId : subscriptionId;
            return new SqlCommandBuilder().AddObject(new { userId, parentId }).GetSelectCommand("EcSubscriptionBillingAddresses").All<EcSubscriptionBillingAddress>(ConnectionString).FirstOrDefault();
        }
        public void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction())
                {
                    new SqlCommandBuilder().AddObject(address).GetInsertCommand("EcSubscriptionBillingAddresses", "Id").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        public void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder().AddObject(address).GetUpdateCommand("EcSubscriptionBillingAddresses", "Id").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// The row is selected by Id and mapped straight into the provider's TaxJarAddress type.
        /// </summary>
        public TalleRex.Providers.Ecommerce.TaxJarAddress GetEcNexusAddress(int id)
        {
            return new SqlCommandBuilder().AddObject(new { Id = id }).GetSelectCommand("EcNexusAddresses").First<TalleRex.Providers.Ecommerce.TaxJarAddress>(ConnectionString);
        }
        public TalleRex.Providers.Ecommerce.TaxJarAddress[] GetEcNexusAddresses()
        {
            return new SqlCommandBuilder().GetSelectCommand("EcNexusAddresses").All<TalleRex.Providers.Ecommerce.TaxJarAddress>(ConnectionString).ToArray();
        }
        /// <summary>
        /// IdString is left out of the object's properties, so it never becomes an insert column.
        /// </summary>
        public void CreateEcNexusAddress(TalleRex.Providers.Ecommerce.TaxJarAddress address)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction())
                {
                    new SqlCommandBuilder().AddObject(address, "IdString").GetInsertCommand("EcNexusAddresses", "Id").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        public void DeleteEcNexusAddress(int id)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder().AddObject(new { Id = id }).GetDeleteCommand("EcNexusAddresses").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// As with the insert, IdString is left out, and Id is named as the key for the UPDATE.
        /// </summary>
        public void UpdateEcNexusAddress(TalleRex.Providers.Ecommerce.TaxJarAddress address)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder().AddObject(address, "IdString").GetUpdateCommand("EcNexusAddresses", "Id").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }

        public void CreateEcInvoiceTerm(InvoiceTerm term)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction())
                {
                    new SqlCommandBuilder().AddObject(term).GetInsertCommand("EcInvoiceTerms", "TermId").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Only TermName and TermDays are written, keyed by TermId. IsDefault can be changed only
        /// through SetEcDefaultInvoiceTerm.
        /// </summary>
        public void UpdateEcInvoiceTerm(InvoiceTerm term)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder().AddObject(new { term.TermId, term.TermName, term.TermDays }).GetUpdateCommand("EcInvoiceTerms", "TermId").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// A single UPDATE rewrites IsDefault on every row, so at most one term ends up marked
        /// default. Example: with terms 1, 2 and 3 and id 2, the flags become 0, 1, 0. An id that
        /// matches no term clears the default from all rows.
        /// </summary>
        public void SetEcDefaultInvoiceTerm(int id)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder().AddObject(new { id })
                        .GetCommand(@"UPDATE EcInvoiceTerms SET IsDefault = CASE WHEN TermId = @id THEN 1 ELSE 0 END")
                        .ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        /// <summary>
        /// Deletion is refused in two cases: the term is the default, or a credit-limit policy
        /// setting refers to it. Both checks and the delete run in one RepeatableRead transaction.
        /// </summary>
        public void DeleteEcInvoiceTerm(int id)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    if (new SqlCommandBuilder().AddObject(new { TermId = id, IsDefault = true }).GetSelectCommand("EcInvoiceTerms").Any(tr))
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CLIENT_IS_DEFAULT_INVOICE_TERM);

                    var settingsName = "SettingsEcCreditLimitPolicy";
                    var propertyName = "InvoiceTerms";
                    var propertyValue = id.ToString();
                    // The stored setting value is converted to nvarchar(max) and must equal the
                    // whole id string. Example: id 7 matches only a value of exactly "7".
                    if (new SqlCommandBuilder()
                        .AddObject(new { SettingsName = settingsName, PropertyName = propertyName, PropertyValue = propertyValue})
                        .GetCommand(@"SELECT * FROM UserSettings 
WHERE SettingsName=@SettingsName AND PropertyName=@PropertyName AND CONVERT(nvarchar(max), PropertyValue)=@PropertyValue ")
                        .Any(tr))
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CLIENT_IS_INVOICE_TERM_USED_IN_CREDIT_LIMIT_POLICY);
                    new SqlCommandBuilder().AddObject(new { TermId = id }).GetDeleteCommand("EcInvoiceTerms").ExecuteNonQuery(tr);
                    tr.Commit();
                }
            }
        }
        public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[] GetEcInvoiceTerms()
        {
            return new SqlCommandBuilder().GetSelectCommand("EcInvoiceTerms").All<InvoiceTerm>(ConnectionString).ToArray();
        }
        public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm GetEcInvoiceTerm(int id)
        {
            return new SqlCommandBuilder().AddObject(new { TermId = id }).GetSelectCommand("EcInvoiceTerms").First<InvoiceTerm>(ConnectionString);
        }

        /// <summary>
        /// The insert names no identity column, so the product's PlanId must already be set. The
        /// optional callback runs inside the transaction after the product row is written and
        /// before its prices. If it throws, nothing is committed.
        /// </summary>
        public void CreateProduct(Product product, Action act = null)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder().AddObject(product)
                        .GetInsertCommand("EcProducts")
                        .ExecuteNonQuery(tr);

                    if (act != null)
                        act();

                    // Each price is tied to this product's PlanId before insert.
                    // CreateProductPrice also writes the new PriceId back onto the price object.
                    foreach (var price in product.Prices)
                    {
                        price.PlanId = product.PlanId;
                        CreateProductPrice(price, tr);
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Incoming prices are reconciled against the unarchived prices in the database. Stored
        /// prices missing from the list are archived, stored prices that are listed are updated,
        /// and prices with PriceId 0 are created.
        /// </summary>
        public void UpdateProduct(Product product, Action act = null)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder().AddObject(product)
                        .GetUpdateCommand("EcProducts", "PlanId")
                        .ExecuteNonQuery(tr);

                    // The stored list is loaded once, before any archiving, so both the delete and
                    // update filters compare against the same snapshot.
                    var prices = GetProductPrices(product.PlanId, false, tr);

                    // Example: stored ids 1, 2, 3 and incoming ids 2, 3, 0. Price 1 is archived, 2
                    // and 3 are updated, and the entry with id 0 is inserted in the next loop.
                    foreach(var price in prices.Where(o => !product.Prices.Any(o1 => o1.PriceId == o.PriceId)))
                        DeleteProductPrice(price.PriceId, tr);
                    
                    foreach (var price in product.Prices.Where(o => prices.Any(o1 => o1.PriceId == o.PriceId)))
                        UpdateProductPrice(price, tr);

                    foreach (var price in product.Prices.Where(o => o.PriceId == 0))
                    {
                        price.PlanId = product.PlanId;
                        var priceId = CreateProductPrice(price, tr);
                        // A new top-level price also gets a zero-priced child price on every addon
                        // product linked to this plan. Each child points back through
                        // ParentPriceId and ParentPlanId. Price objects that already have a parent
                        // are not propagated.
                        if(!price.ParentPriceId.HasValue)
                            foreach (var addonProduct in GetAddonProducts(product.PlanId, true, tr))
                            {
                                price.PlanId = addonProduct.PlanId;
                                var addonPrice = price;
                                addonPrice.Price = 0;
                                addonPrice.ParentPriceId = priceId;
                                addonPrice.ParentPlanId = product.PlanId;
                                CreateProductPrice(addonPrice, tr);
                            }
                    }

                    
                    // Unlike CreateProduct, the callback here runs after all price changes, just
                    // before commit.
                    if (act != null)
                        act();

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// A product cannot be removed while any unarchived subscription uses a package on its
        /// plan. After the product row is deleted, its unarchived prices are archived. The callback
        /// runs last, inside the same transaction.
        /// </summary>
        public void DeleteProduct(int planId, Action act = null)
        {
            using (var cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    if (new SqlCommandBuilder().AddObject(new { planId })
                            .GetCommand(@"SELECT EcSubscriptions.PackageId
FROM EcSubscriptions
JOIN Packages ON Packages.PackageID = EcSubscriptions.PackageId
WHERE ArchivedAt IS NULL AND Packages.PlanID = @planId")
                            .Any(tr))
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CANT_DELETE_PRODUCT_ALREADY_IN_USE);

                    new SqlCommandBuilder().AddObject(new { planId })
                        .GetDeleteCommand("EcProducts")
                        .ExecuteNonQuery(tr);

                    foreach (var price in GetProductPrices(planId, false, tr))
                        DeleteProductPrice(price.PriceId, tr);

                    if (act != null)
                        act();

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Inserts the price without ParentPlanName and reads the new identity back through
        /// SCOPE_IDENTITY. It then stores that id on the object before rebuilding quantity
        /// intervals, which need the id.
        /// </summary>
        static int CreateProductPrice(ProductPrice price, SqlTransaction transaction)
        {
            price.PriceId = new SqlCommandBuilder().AddObject(price, "ParentPlanName").GetInsertCommand("EcProductPrices", "PriceId")
                .SelectScopeIdentity(System.Data.SqlDbType.Int)
                .ExecuteScalar<int>(ConnectionString, transaction);
            UpdateProductPriceQuantityIntervals(price, transaction);
            return price.PriceId;
        }

        /// <summary>
        /// Disabling a price that an unarchived subscription still uses throws the same in-use
        /// error as product deletion. An enabled price is updated without that check.
        /// </summary>
        static void UpdateProductPrice(ProductPrice price, SqlTransaction transaction)
        {
            if (price.Disabled && new SqlCommandBuilder().AddObject(new { priceId = price.PriceId }).GetCommand(@"SELECT EcSubscriptions.PackageId
FROM EcSubscriptions
WHERE ArchivedAt IS NULL AND PriceID = @priceId").Any(transaction))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CANT_DELETE_PRODUCT_ALREADY_IN_USE);

            // PlanId and ParentPlanName are left out of the update, so a price stays on the plan
            // it was created for.
            new SqlCommandBuilder().AddObject(price, "PlanId", "ParentPlanName").GetUpdateCommand("EcProductPrices", "PriceId")
                    .ExecuteNonQuery(ConnectionString, transaction);
            UpdateProductPriceQuantityIntervals(price, transaction);
        }

        /// <summary>
        /// This is a soft delete. The price and every child price whose ParentPriceId is this id
        /// get the same local-time archivedAt stamp.
        /// </summary>
        static void DeleteProductPrice(int priceId, SqlTransaction transaction)
        {
            var now = DateTime.Now;

            new SqlCommandBuilder().AddObject(new { priceId = priceId, archivedAt = now }).GetUpdateCommand("EcProductPrices", "PriceId")
                    .ExecuteNonQuery(ConnectionString, transaction);

            new SqlCommandBuilder().AddObject(new { parentPriceId = priceId, archivedAt = now }).GetUpdateCommand("EcProductPrices", "ParentPriceId")
                    .ExecuteNonQuery(ConnectionString, transaction);
        }

        /// <summary>
        /// Intervals are replaced, not merged: all rows for the price are deleted first, then the
        /// current list is inserted. With PricingScheme.None or a null list, the price ends up with
        /// no intervals.
        /// </summary>
        static void UpdateProductPriceQuantityIntervals(ProductPrice price, SqlTransaction transaction)
        {
            new SqlCommandBuilder().AddObject(new { price.PriceId }).GetDeleteCommand("EcProductPriceQuantityIntervals").ExecuteNonQuery(ConnectionString, transaction);
            if (price.PricingScheme != PricingScheme.None && price.QuantityIntervals != null)
                foreach (var quantityInterval in price.QuantityIntervals)
                {
                    quantityInterval.PriceId = price.PriceId;
                    new SqlCommandBuilder().AddObject(quantityInterval).GetInsertCommand("EcProductPriceQuantityIntervals", "IntervalId")
                        .ExecuteNonQuery(ConnectionString, transaction);
                }
        }

        /// <summary>
        /// Returns products whose hosting plan belongs to the given owner, limited to either addon
        /// plans or non-addon plans.
        /// </summary>
        public Product[] GetProducts(int ownerid, bool isAddon)
        {
            return new SqlCommandBuilder().AddObject(new {ownerid, isAddon})
                    .GetCommand(@"SELECT EcProducts.* 
FROM EcProducts
JOIN HostingPlans ON HostingPlans.PlanID = EcProducts.PlanId
WHERE HostingPlans.UserID = @ownerid AND HostingPlans.IsAddon=@isAddon")
                    .All<Product>(ConnectionString).ToArray();
        }

        /// <summary>
        /// Finds addon products linked to the plan: addon plans that own a price whose parent price
        /// belongs to planId. DISTINCT collapses duplicates when one addon has several linked
        /// prices. When all is false, plans with a nonzero DomainRegistrar.TopLevelDomains quota
        /// are excluded, using the same test as IsDomainProduct.
        /// </summary>
        public Product[] GetAddonProducts(int planId, bool all, SqlTransaction transaction = null)
        {
            return new SqlCommandBuilder().AddObject(new { planId })
                    .GetCommand(@"SELECT DISTINCT EcProducts.* 
FROM EcProducts
JOIN HostingPlans ON HostingPlans.PlanID = EcProducts.PlanId
JOIN EcProductPrices ON EcProductPrices.PlanID = EcProducts.PlanId
JOIN EcProductPrices AS ParentEcProductPrices ON EcProductPrices.ParentPriceId = ParentEcProductPrices.PriceId
WHERE HostingPlans.IsAddon=1 AND ParentEcProductPrices.PlanId = @planId
" + (all ? "" : @"AND EcProducts.PlanId NOT IN (SELECT
    DISTINCT pq.PlanId
    FROM HostingPlanQuotas pq
    JOIN Quotas q ON q.QuotaID = pq.QuotaID
    WHERE
        q.QuotaName='DomainRegistrar.TopLevelDomains'
        AND ISNULL(pq.QuotaValue, 0) <> 0
    )") + @"
")
                    .All<Product>(ConnectionString, transaction).ToArray();
        }

        /// <summary>
        /// True when the plan has the DomainRegistrar.TopLevelDomains quota set to a nonzero value.
        /// A NULL quota value counts as 0.
        /// </summary>
        public bool IsDomainProduct(int planId)
        {
            return new SqlCommandBuilder().AddObject(new { planId })
                    .GetCommand(@"SELECT
    DISTINCT pq.PlanId
    FROM HostingPlanQuotas pq
    JOIN Quotas q ON q.QuotaID = pq.QuotaID
    WHERE
        q.QuotaName='DomainRegistrar.TopLevelDomains'
        AND pq.PlanId = @planId
        AND ISNULL(pq.QuotaValue, 0) <> 0
")
                    .Any(ConnectionString);
        }

        /// <summary>
        /// Prices are loaded only when a product row is found. Otherwise null is returned as is.
        /// </summary>
        public Product GetProduct(int planId, bool includeArchivedPrices = false, SqlTransaction transaction = null)
        {
            Product product = new SqlCommandBuilder().AddObject(new { planId })
                    .GetSelectCommand("EcProducts")
                    .First<Product>(ConnectionString, transaction);

            if (product != null)
                product.Prices = GetProductPrices(planId, includeArchivedPrices, transaction);

            return product;
        }

        /// <summary>
        /// The archivedAt = NULL filter is added only when archived prices are excluded. Quantity
        /// intervals are loaded only for prices whose scheme is not None, using the same
        /// transaction.
        /// </summary>
        public List<ProductPrice> GetProductPrices(int planId, bool includeArchivedPrices, SqlTransaction transaction)
        {
            var prices = new SqlCommandBuilder()
             .AddObject(new { planId })
             .AddObjectIf(new { archivedAt = DBNull.Value }, () => !includeArchivedPrices)
             .GetSelectCommand("EcProductPrices")
                 .All<ProductPrice>(ConnectionString, transaction);

            foreach (var price in prices)
                if (price.PricingScheme != PricingScheme.None)
                    price.QuantityIntervals = GetProductPriceQunaitytIntervals(price.PriceId, transaction);

            return prices;
        }
    }
}
