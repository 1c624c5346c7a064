/*
 * Reads and writes the store's ecommerce tables: payment-profile charges, product categories,
 * subscription billing addresses, nexus addresses, invoice terms, and products with their prices
 * and quantity intervals. Each public write opens its own connection and transaction, builds its
 * SQL through SqlCommandBuilder from an object's properties, and commits only as its last step. If
 * anything throws first, leaving the using block disposes the transaction without a commit, so
 * none of its changes stay. The product writes pass their transaction to private price helpers, so
 * a product, its prices and their intervals commit or fail as one unit. Several methods take a
 * callback that runs inside the transaction before the commit, so if the callback throws, the
 * database changes are dropped with it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TalleRex.Core.Common.Providers.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// Records a charge on a payment profile and lets the caller run the payment inside the
        /// same transaction. The callback gets the profile id and the open transaction and returns
        /// an external transaction id, or null. For example, with a current balance of 50 and
        /// amount 20, the row stores StartBalance 50 and EndBalance 70. The new row's TransactionId
        /// starts as null and is only filled in after the callback returns.
        /// </summary>
        public void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment, Func<int, SqlTransaction, string> act)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.Serializable))
                {
                    // The balance is read inside a Serializable transaction, so the rows it
                    // summed and their key range stay locked until commit. StartBalance and
                    // EndBalance then match the sum this charge is based on.
                    var balance = GetPaymentProfileTransactionsSum(userId, id, trans);

                    // The returned int is used below as the new row's Id, so that the external
                    // transaction id can be attached to this exact row.
                    int t = CratePaymentProfileTransaction(new PaymentProfileTransaction()
                    {
                        Id = 0,
                        Amount = amount,
                        AttachmentId = null,
                        Comment = comment,
                        CreatedAt = DateTime.Now,
                        StartBalance = balance,
                        EndBalance = balance + amount,
                        UserId = userId,
                        PaymentProfileId = id,
                        SubscriptionId = null,
                        TransactionId = null,
                        TransactionType = PaymentProfileTransactionType.Charge,
                        TransactionPaymentProfileId = paymentProfileId
                        
                    }, trans);

                    // A null callback gives a null id, and the charge row is committed without a
                    // TransactionId. If the callback throws, Commit is never reached and the
                    // charge row is not kept.
                    var transactionId = act?.Invoke(id, trans);

                    if (transactionId != null)
                    {
                        // The update matches on both Id and UserId, so it only changes the row
                        // just created for this user.
                        new SqlCommandBuilder()
                            .AddObject(new { UserId = userId, Id = t, TransactionId = transactionId })
                            .GetUpdateCommand("EcPaymentProfileTransactions", "Id", "UserId")
                            .ExecuteNonQuery(trans);
                    }

                    trans.Commit();
                }
            }
        }

        #region Products

        #region ProductCategories

        public void CreateEcProductCategory(ProductCategory category)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(category)
                        .GetInsertCommand("EcProductCategories", "Id")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Walks up the ancestor chain from the proposed parent and returns false if it reaches the
        /// category itself. For example, with 2 under 1 and 3 under 2, giving category 1 the parent
        /// 3 checks 3, then 2, then 1, which equals id, so the result is false. A parent equal to
        /// the category's own id fails at once. A null parent means a root category and returns
        /// true.
        /// </summary>
        private bool AllowUpdateParentProductCategory(int id, int? parentid, SqlTransaction trans = null)
        {
            for (; parentid.HasValue; parentid = GetEcProductCategory(parentid.Value, trans).ParentId)
            {
                if (parentid == id) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Before saving, the category's ParentId is checked, so a category can't become its own
        /// ancestor.
        /// </summary>
        public void UpdateEcProductCategory(ProductCategory category)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    if (!AllowUpdateParentProductCategory(category.Id, category.ParentId)) { throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_PLAN_CATEGORY_RECURSION); }

                    new SqlCommandBuilder()
                        .AddObject(category)
                        .GetUpdateCommand("EcProductCategories", "Id")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Deleting a category only removes its own row; its children must be moved or deleted
        /// first.
        /// </summary>
        public void DeleteEcProductCategory(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // The delete is refused when a row in the same table holds this id as
                    // ParentId.
                    if (new SqlCommandBuilder().AddObject(new { ParentId = id }).GetSelectCommand("EcProductCategories").Any(trans))
                    {
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_PLAN_CATEGORY_INTERNAL_ERROR);
                    }

                    new SqlCommandBuilder()
                        .AddObject(new { Id = id })
                        .GetDeleteCommand("EcProductCategories", "Id")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Takes an optional transaction, so the ancestor walk in AllowUpdateParentProductCategory
        /// can make its reads through a caller's transaction.
        /// </summary>
        public ProductCategory GetEcProductCategory(int id, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new { Id = id })
                .GetSelectCommand("EcProductCategories")
                .First<ProductCategory>(ConnectionString, trans);
        }

        /// <summary>
        /// Returns every category owned by the user as a flat array. Rebuilding the tree from
        /// ParentId is left to the caller.
        /// </summary>
        public ProductCategory[] GetEcProductCategories(int userId)
        {
            return new SqlCommandBuilder()
                .AddObject(new { UserId = userId })
                .GetSelectCommand("EcProductCategories")
                .All<ProductCategory>(ConnectionString)
                .ToArray();
        }

        #endregion

        #region BillingAddresses

        /// <summary>
        /// Looks up the billing address for a subscription. An addon uses its parent's address, so
        /// its ParentId is the key. A missing subscription or one that is not an addon is looked up
        /// by the given subscriptionId. If no row matches, the result is null.
        /// </summary>
        public EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int subscriptionId)
        {
            var subscription = GetEcSubscription(userId, subscriptionId, null);

            return
                new SqlCommandBuilder()
                    .AddObject(new
                    {
                        UserId = userId,
                        ServiceId = (subscription?.IsAddon() ?? false) ? subscription.ParentId : subscriptionId
                    })
                    .GetSelectCommand("EcSubscriptionBillingAddresses")
                    .All<EcSubscriptionBillingAddress>(ConnectionString)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Inserts a billing address in a short transaction. Which service the address belongs to
        /// comes from the address object.
        /// </summary>
        public void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var trans = connection.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(address)
                        .GetInsertCommand("EcSubscriptionBillingAddresses", "Id")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Writes the address's properties to the row that matches its Id.
        /// </summary>
        public void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder()
                        .AddObject(address)
                        .GetUpdateCommand("EcSubscriptionBillingAddresses", "Id")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        #endregion

        #region Nexus Addresses

        /// <summary>
        /// Uses First on the single Id match. What happens on an unknown id depends on First.
        /// </summary>
        public TaxJarAddress GetEcNexusAddress(int id)
        {
            return new SqlCommandBuilder()
                .AddObject(new { Id = id })
                .GetSelectCommand("EcNexusAddresses")
                .First<TaxJarAddress>(ConnectionString);
        }

        /// <summary>
        /// No filter object is added, so the select returns every nexus address.
        /// </summary>
        public TaxJarAddress[] GetEcNexusAddresses()
        {
            return new SqlCommandBuilder()
                .GetSelectCommand("EcNexusAddresses")
                .All<TaxJarAddress>(ConnectionString)
                .ToArray();
        }

        public void CreateEcNexusAddress(TaxJarAddress address)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction())
                {
                    // IdString is named to AddObject next to the address, and the update below
                    // names it the same way, so inserts and updates build their columns from the
                    // same set of properties.
                    new SqlCommandBuilder()
                        .AddObject(address, "IdString")
                        .GetInsertCommand("EcNexusAddresses", "Id")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        public void DeleteEcNexusAddress(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // No key column is passed, so the delete is filtered by the anonymous object's
                    // Id.
                    new SqlCommandBuilder()
                        .AddObject(new { Id = id })
                        .GetDeleteCommand("EcNexusAddresses")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        public void UpdateEcNexusAddress(TaxJarAddress address)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder()
                        .AddObject(address, "IdString")
                        .GetUpdateCommand("EcNexusAddresses", "Id")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        #endregion

        #region Invoice Terms

        public void CreateEcInvoiceTerm(InvoiceTerm term)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction())
                {
                    new SqlCommandBuilder()
                        .AddObject(term)
                        .GetInsertCommand("EcInvoiceTerms", "TermId")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Writes only TermId, TermName and TermDays. IsDefault and any other column keep their
        /// stored values, so the default flag can only be changed through SetEcDefaultInvoiceTerm.
        /// </summary>
        public void UpdateEcInvoiceTerm(InvoiceTerm term)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder()
                        .AddObject(new { term.TermId, term.TermName, term.TermDays })
                        .GetUpdateCommand("EcInvoiceTerms", "TermId")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Rewrites IsDefault on every row in one statement: the matching term gets 1 and all
        /// others get 0, so at most one term is the default afterwards. An id that matches no term
        /// leaves no default at all.
        /// </summary>
        public void SetEcDefaultInvoiceTerm(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder()
                        .AddObject(new { Id = id })
                        .GetCommand(@"UPDATE EcInvoiceTerms SET IsDefault = CASE WHEN TermId = @id THEN 1 ELSE 0 END")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Refuses to delete a term that is the current default or that a credit-limit policy
        /// setting points to. Either case throws a business error before anything is deleted.
        /// </summary>
        public void DeleteEcInvoiceTerm(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    if (new SqlCommandBuilder()
                        .AddObject(new { TermId = id, IsDefault = true })
                        .GetSelectCommand("EcInvoiceTerms")
                        .Any(trans))
                    {
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INVOICE_TERM_WAS_DEFAULT);
                    }

                    // PropertyValue is converted to nvarchar(max) before the equality test, and
                    // the id is compared as its decimal string. For example, a setting holding "7"
                    // blocks deleting term 7.
                    if (new SqlCommandBuilder()
                        .AddObject(new { SettingsName = "SettingsEcCreditLimitPolicy", PropertyName = "InvoiceTerms", PropertyValue = id.ToString() })
                        .GetCommand(@"SELECT * FROM UserSettings 
WHERE SettingsName=@SettingsName AND PropertyName=@PropertyName AND CONVERT(nvarchar(max), PropertyValue)=@PropertyValue ")
                        .Any(trans))
                    {
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INVOICE_TERM_LINK_SERTTINGS);
                    }

                    new SqlCommandBuilder()
                        .AddObject(new { TermId = id })
                        .GetDeleteCommand("EcInvoiceTerms")
                        .ExecuteNonQuery(trans);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Returns all invoice terms with no filter. The default can be identified by IsDefault.
        /// </summary>
        public InvoiceTerm[] GetEcInvoiceTerms()
        {
            return new SqlCommandBuilder()
                .GetSelectCommand("EcInvoiceTerms")
                .All<InvoiceTerm>(ConnectionString)
                .ToArray();
        }

        public InvoiceTerm GetEcInvoiceTerm(int id)
        {
            return new SqlCommandBuilder()
                .AddObject(new { TermId = id })
                .GetSelectCommand("EcInvoiceTerms")
                .First<InvoiceTerm>(ConnectionString);
        }

        #endregion

        #endregion

        /// <summary>
        /// Inserts the product and then its prices, all in one RepeatableRead transaction. The
        /// callback runs after the product row exists but before any price is written.
        /// </summary>
        public void CreateProduct(Product product, Action act = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder()
                        .AddObject(product)
                        .GetInsertCommand("EcProducts")
                        .ExecuteNonQuery(trans);

                    act?.Invoke();

                    foreach (var price in product.Prices)
                    {
                        // Each price takes the product's PlanId before it is inserted, so any
                        // PlanId already on the incoming price is overwritten.
                        price.PlanId = product.PlanId;
                        CreateProductPrice(price, trans);
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Syncs the stored prices with product.Prices by PriceId. For example, with stored prices
        /// {1, 2, 3} and incoming prices {2, 3, 0}, price 1 is archived, 2 and 3 are updated, and
        /// the 0 entry is created. An incoming price whose nonzero id is not stored is neither
        /// updated nor created.
        /// </summary>
        public void UpdateProduct(Product product, Action act = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    new SqlCommandBuilder()
                        .AddObject(product)
                        .GetUpdateCommand("EcProducts", "PlanId")
                        .ExecuteNonQuery(trans);

                    var prices = GetProductPrices(product.PlanId, false, trans);



                    // Stored prices missing from the incoming list are archived through
                    // DeleteProductPrice, not removed.
                    foreach (var price in prices.Where(o => product.Prices.All(o1 => o1.PriceId != o.PriceId)))
                    {
                        DeleteProductPrice(price.PriceId, trans);
                    }

                    foreach (var price in product.Prices.Where(o => prices.Any(o1 => o1.PriceId == o.PriceId)))
                    {
                        UpdateProductPrice(price, trans);
                    }

                    // A PriceId of 0 marks a new price. CreateProductPrice writes the new identity
                    // back into the object.
                    foreach (var price in product.Prices.Where(o => o.PriceId == 0))
                    {
                        price.PlanId = product.PlanId;
                        var id = CreateProductPrice(price, trans);

                        // Only a top-level price, one with no ParentPriceId, is copied into the
                        // addon products returned by GetAddonProducts.
                        if (price.ParentPriceId == null)
                        {
                            // Добавление цен в аддоны
                            foreach (var eprod in GetAddonProducts(product.PlanId, true, trans))
                            {
                                // Each copy reuses this same price object, setting the addon's
                                // plan, a zero amount and links back to the new parent price and
                                // plan. CreateProductPrice then gives the object a new PriceId and
                                // writes its intervals under that id.
                                price.PlanId = eprod.PlanId;
                                price.Price = 0;
                                price.ParentPriceId = id;
                                price.ParentPlanId = product.PlanId;
                                CreateProductPrice(price, trans);
                            }
                        }
                    }

                    // Here the callback runs after all price changes. In CreateProduct it runs
                    // before the prices are written.
                    act?.Invoke();
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Refuses to delete a plan while any unarchived subscription uses a package built on it.
        /// Otherwise it deletes the product row and archives every stored price.
        /// </summary>
        public void DeleteProduct(int planId, Action act = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();

                using (var trans = connection.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    if (new SqlCommandBuilder()
                        .AddObject(new { planId })
                        .GetCommand($@"SELECT EcSubscriptions.PackageId
FROM EcSubscriptions
JOIN Packages ON Packages.PackageID = EcSubscriptions.PackageId
WHERE ArchivedAt IS NULL AND Packages.PlanID = @planId")
                        .Any(trans))
                    {
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_PLAN_SUBSCRIPTIONS_EXISTS);
                    }

                    // No key column is passed, so the delete is filtered by the anonymous object's
                    // planId.
                    new SqlCommandBuilder()
                        .AddObject(new { planId })
                        .GetDeleteCommand("EcProducts")
                        .ExecuteNonQuery(trans);


                    foreach (var price in GetProductPrices(planId, false, trans))
                    {
                        DeleteProductPrice(price.PriceId, trans);
                    }

                    act?.Invoke();

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Inserts the price, reads back its new identity through SCOPE_IDENTITY, and stores it in
        /// price.PriceId. This has to happen before UpdateProductPriceQuantityIntervals, which keys
        /// the interval rows on that id. The command runs on the caller's transaction.
        /// </summary>
        private static int CreateProductPrice(ProductPrice price, SqlTransaction transaction)
        {
            price.PriceId = new SqlCommandBuilder()
                .AddObject(price, "ParentPlanName")
                .GetInsertCommand("EcProductPrices", "PriceId")
                .SelectScopeIdentity(SqlDbType.Int)
                .ExecuteScalar<int>(ConnectionString, transaction);

            UpdateProductPriceQuantityIntervals(price, transaction);

            return price.PriceId;
        }

        /// <summary>
        /// Refuses to mark a price Disabled while an unarchived subscription still points to it.
        /// Re-saving an already disabled price is checked the same way. After the row update, the
        /// price's intervals are rebuilt.
        /// </summary>
        private static void UpdateProductPrice(ProductPrice price, SqlTransaction transaction)
        {
            if (price.Disabled && new SqlCommandBuilder()
                .AddObject(new { priceId = price.PriceId })
                .GetCommand($@"SELECT EcSubscriptions.PackageId
FROM EcSubscriptions
WHERE ArchivedAt IS NULL AND PriceID = @priceId")
                .Any(transaction))
            {
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_PLAN_SUBSCRIPTIONS_EXISTS);
            }

            new SqlCommandBuilder()
                .AddObject(price, "PlanId", "ParentPlanName")
                .GetUpdateCommand("EcProductPrices", "PriceId")
                .ExecuteNonQuery(ConnectionString, transaction);

            UpdateProductPriceQuantityIntervals(price, transaction);
        }

        private static void DeleteProductPrice(int priceId, SqlTransaction transaction)
        {

            // A single timestamp is taken so the price and its child rows get the same ArchivedAt
            // value.
            var now = DateTime.Now;
            // Archiving is a soft delete: the row stays and only ArchivedAt is set.
            new SqlCommandBuilder()
                .AddObject(new
                {
                    PriceId = priceId,
                    ArchivedAt = now
                })
                .GetUpdateCommand("EcProductPrices", "PriceId")
                .ExecuteNonQuery(ConnectionString, transaction);

            // Also archives every price whose ParentPriceId is this price, such as the addon
            // copies made in UpdateProduct.
            new SqlCommandBuilder()
                .AddObject(new
                {
                    ParentPriceId = priceId,
                    ArchivedAt = now
                })
                .GetUpdateCommand("EcProductPrices", "ParentPriceId")
                .ExecuteNonQuery(ConnectionString, transaction);
        }

        /// <summary>
        /// Replaces the price's interval rows: every existing row is deleted first, then the
        /// current list is inserted. For example, switching a tiered price to FlatRate, or passing
        /// a null list, leaves the price with no intervals.
        /// </summary>
        private static void UpdateProductPriceQuantityIntervals(ProductPrice price, SqlTransaction transaction)
        {
            new SqlCommandBuilder()
                .AddObject(new { PriceId = price.PriceId })
                .GetDeleteCommand("EcProductPriceQuantityIntervals")
                .ExecuteNonQuery(ConnectionString, transaction);

            if (price.PricingScheme != PricingScheme.FlatRate && price.QuantityIntervals != null)
            {
                foreach (var interval in price.QuantityIntervals)
                {
                    // Each interval is given the price's id before it is inserted, so intervals of
                    // a newly created price point at its fresh identity.
                    interval.PriceId = price.PriceId;
                    new SqlCommandBuilder()
                        .AddObject(interval)
                        .GetInsertCommand("EcProductPriceQuantityIntervals", "IntervalId")
                        .ExecuteNonQuery(ConnectionString, transaction);
                }
            }
        }

        /// <summary>
        /// Returns the products whose hosting plan belongs to the given owner and whose plan addon
        /// flag equals isAddon. The flag selects either addon products or regular products, never
        /// both.
        /// </summary>
        public Product[] GetProducts(int ownerid, bool isAddon)
        {
            return new SqlCommandBuilder()
                .AddObject(new { ownerid, isAddon })
                .GetCommand($@"SELECT EcProducts.* 
FROM EcProducts
JOIN HostingPlans ON HostingPlans.PlanID = EcProducts.PlanId
WHERE HostingPlans.UserID = @ownerid AND HostingPlans.IsAddon=@isAddon")
                .All<Product>(ConnectionString)
                .ToArray();
        }
    }
}
