/*
 * Handles subscription updates, archiving, cancellation flags, full per-user ecommerce cleanup and
 * balance lookups over the Ec* tables, running each statement through SqlCommandBuilder inside one
 * transaction per public write method. UpdateSubscription and its child loop go through
 * ProcessSubscriptionSurcharge, which records charges with SubscriptionAddCharge plus a matching
 * invoice item and then adjusts addon quantities and checks package quotas. DeleteSubscription
 * archives the row, updates package status and records a zero-amount Removal transaction whose
 * balance comes from GetTransactionsSum. Balances are sums of EcTransactions.Amount with
 * TransactionState 2 left out. In every write method the commit is the last step, after all checks
 * that can throw.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using Newtonsoft.Json;
using TalleRex.Core.Server.Client;
using static TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class EcommerceDataProvider : DataProviderBase
    {
        /// <summary>
        /// Bills one subscription change inside the caller's transaction: it validates an addon
        /// quantity change, writes a surcharge and, for new subscriptions, a setup fee as charge
        /// plus invoice item, then stores the new addon quantity and rejects it if the parent
        /// package's quotas are exceeded.
        /// </summary>
        private void ProcessSubscriptionSurcharge(bool isNew, Subscription subscription, int? quantity, int? privateDomainsQuantity, int activeStatus, EcAddonDomainInfo[] domains, ProductOverriddenPrice overriddenPrice, SqlTransaction transaction)
        {
            // A null quantity is billed as 1.
            int surchargeQunatity = quantity ?? 1; // surcharge if quantity is set 1
            //Checking domains and validation
            if (subscription.IsAddon() && !isNew)
            {
                // For an existing addon the quantity becomes the change against the stored addon
                // quantity, e.g. requested 5 with 3 stored gives 2, and a request equal to the
                // stored value gives 0.
                surchargeQunatity -= GetPackageAddonQuantity(subscription.PackageAddonId.Value, transaction);
                if (surchargeQunatity != 0)
                {
                    // Any nonzero change is refused with -4122 when the registrar reports a
                    // top-level domain quota for this addon.
                    if (_domainRegistrar.IsTopLevelDomainQuotaByPackageAddonId(subscription.PackageAddonId.Value))
                    {
                        throw Exception(-4122);
                    }
                }
            }

            //Calculating fee
            var price = GetProductPrice(subscription.PriceId, transaction);
            // The product supplies the tax categories and setup or transfer fees used below.
            var product = GetProduct(price.PlanId, false, transaction);
            // A zero surcharge writes neither a charge nor an invoice item.
            var surcharge = GetSubscriptionSurcharge(isNew, subscription, quantity, privateDomainsQuantity, activeStatus, overriddenPrice, transaction);
            if (surcharge != 0)
            {
                //Adding price change to invoice
                var transactionId = SubscriptionAddCharge(subscription, surcharge, null, transaction);

                // The invoice item is linked to the charge's transaction id and covers the period
                // from now up to NextBillingAt, with the quantity computed above.
                new SqlCommandBuilder().
                    AddObject(new EcInvoiceItem
                    {
                        UserId = subscription.UserId,
                        TransactionId = transactionId,
                        Quantity = surchargeQunatity,
                        Amount = surcharge,
                        StartDateTime = DateTime.Now,
                        EndDateTime = subscription.NextBillingAt,
                        TaxCode = product.TaxCategory
                    }).
                    GetProcedureCommand("AddEcInvoiceItem").
                    ExecuteNonQuery(transaction);
            }

            //Adding setup fee to invoice
            if (isNew)
            {
                // Fee precedence is the overridden setup fee, then the product setup fee, then the
                // product's DomainTransferFee added once per transfer domain, else 0; e.g. no
                // overrides, no product setup fee and three domains of which two are transfers at
                // a fee of 10 give 20, while null domains give 0.
                var setupFee = (overriddenPrice?.SetupFee ?? product.SetupFee ?? domains?.Where(o => o.IsTransfer).Sum(o => product.DomainTransferFee)) ?? 0;
                if (setupFee != 0)
                {
                    // The setup fee is a separate charge with its own invoice item, taxed with the
                    // setup tax category and without an end date.
                    var transactionId = SubscriptionAddCharge(subscription, setupFee, null, transaction);

                    new SqlCommandBuilder().
                        AddObject(new EcInvoiceItem
                        {
                            UserId = subscription.UserId,
                            TransactionId = transactionId,
                            Quantity = 1,
                            Amount = setupFee,
                            StartDateTime = DateTime.Now,
                            Description = "Setup Fee.",
                            TaxCode = product.TaxCategorySetup
                        }).
                        GetProcedureCommand("AddEcInvoiceItem").
                        ExecuteNonQuery(transaction);
                }
            }

            //Changing package addons quantity
            if (subscription.IsAddon() && surchargeQunatity != 0)
            {
                // The stored addon row gets the requested quantity, not the computed change.
                new SqlCommandBuilder().
                    AddObject(new
                    {
                        quantity,
                        subscription.PackageAddonId
                    }).
                    GetUpdateCommand("PackageAddons", "PackageAddonId").
                    ExecuteNonQuery(transaction);

                // Keeps the per-subscription package data in step with the PackageAddons row just
                // updated.
                new SqlCommandBuilder().
                    AddObject(new
                    {
                        SubscriptionId = subscription.Id,
                        Quantity = quantity
                    }).
                    GetCommand("UPDATE EcSubscriptionsPackageData SET PackageAddonQuantity=@Quantity WHERE SubscriptionId=@SubscriptionId").
                    ExecuteNonQuery(transaction);

                // Quotas are checked on the parent of the subscription's package, after the new
                // quantity is already written in this transaction.
                var parentPackageId = new SqlCommandBuilder().
                AddObject(new
                {
                    subscription.PackageId
                }).
                GetCommand("SELECT ParentPackageID FROM Packages WHERE PackageID = @PackageID").
                ExecuteScalar<int>(transaction);
                //Check if not exceeded quota                
                if (new SqlCommandBuilder().
                    AddObject(new { ParentPackageID = parentPackageId }).
                    GetCommand("SELECT * FROM dbo.GetPackageExceedingQuotas(@ParentPackageID) WHERE QuotaValue > 0").
                    Any(transaction))
                {
                    // Thrown before any commit, so the quantity updates written above are not
                    // committed by this method.
                    throw Exception(-305);
                }
            }
        }

        /// <summary>
        /// When sameBillingDates is set on a non-addon subscription whose price changed, its
        /// children without an addon are billed and moved to a price of their own plan with the
        /// parent's new interval, then the subscription itself is billed and saved; everything
        /// commits together at the end.
        /// </summary>
        public void UpdateSubscription(IEcommerceController ecommerceController, Subscription subscription, int? quantity, int? privateDomainsQuantity, int activeStatus, bool sameBillingDates)
        {
            // RepeatableRead keeps rows read during the checks and price lookups from changing
            // until the commit.
            using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
            var conn = uow.Connection;
            var transaction = uow.Transaction;

            if (sameBillingDates && !subscription.IsAddon())
            {
                // The stored row is read to compare the previous PriceId with the incoming one.
                var oldSubscription = GetEcSubscription(subscription.UserId, subscription.Id);
                if (oldSubscription.PriceId != subscription.PriceId)
                {
                    // DBNull.Value is passed for PackageAddonId so that only children without an
                    // addon are moved to the new term.
                    var childSubscription = new SqlCommandBuilder().
                        AddObject(new
                        {
                            ParentId = subscription.Id,
                            PackageAddonId = DBNull.Value
                        }).
                        GetSelectCommand("EcSubscriptions").
                        All<Subscription>(ConnectionString, transaction)
                        .ToList();

                    var newPrice = GetProductPrice(subscription.PriceId);
                    foreach (var sub in childSubscription)
                    {
                        // Each child is billed with its own overridden price and no quantity, so
                        // its surcharge quantity is 1.
                        ProcessSubscriptionSurcharge(false, sub, null, null, activeStatus, null, GetOverriddenPrice(sub.UserId, sub.Id, transaction), transaction);
                        var price = GetProductPrice(sub.PriceId);
                        // Looks up the price of the child's own plan whose Interval and
                        // IntervalUnit match the parent's new price, e.g. a yearly parent moves a
                        // monthly child to that plan's yearly price.
                        var newPriceInAplicableCycle = new SqlCommandBuilder().
                            AddObject(new
                            {
                                newPrice.Interval,
                                newPrice.IntervalUnit,
                                price.PlanId
                            }).
                            GetSelectCommand("EcProductPrices").
                            First<ProductPrice>(ConnectionString, transaction);

                        // Only PriceId is written, keyed by the child's Id and UserId.
                        new SqlCommandBuilder().
                            AddObject(new
                            {
                                sub.Id,
                                sub.UserId,
                                newPriceInAplicableCycle.PriceId
                            }).
                            GetUpdateCommand("EcSubscriptions", "Id", "UserId").
                            ExecuteNonQuery(transaction);
                    }

                    // The notification goes out before the subscription's own surcharge, update
                    // and commit below.
                    ecommerceController.SendSubscriptionTermChangedNotification(subscription.UserId, subscription.Id, newPrice, oldSubscription.PriceId);
                }
            }

            // The edited subscription is billed after its children, against its stored overridden
            // price.
            ProcessSubscriptionSurcharge(false, subscription, quantity, privateDomainsQuantity, activeStatus, null, GetOverriddenPrice(subscription.UserId, subscription.Id, transaction), transaction);

            // Id and UserId serve as update keys and are not in the list, so the listed names are
            // the properties left out of the update; addons also keep their PaymentProfileId, and
            // the null entry applies for non-addons.
            new SqlCommandBuilder().
                AddObject(subscription, "ParentId", "PackageAddonId", "PackageId", "ArchivedAt", "CreatedAt", "NextBillingAt", "MinBillingAt", "CanceledAt", "IsNew", "CancelAtEndOfPeriod", subscription.IsAddon() ? "PaymentProfileId" : null).
                GetUpdateCommand("EcSubscriptions", "Id", "UserId").
                ExecuteNonQuery(transaction);

            // Nothing in this method is committed until this point.
            transaction.Commit();
        }

        /// <summary>
        /// Same as the overload below with no callback.
        /// </summary>
        public void DeleteSubscription(int userid, int id, int packageInactiveStatus)
        {
            DeleteSubscription(userid, id, packageInactiveStatus, null);
        }

        /// <summary>
        /// Archives a subscription after balance and child checks, updates package status, logs a
        /// Removal transaction, runs the optional callback and commits.
        /// </summary>
        public void DeleteSubscription(int userid, int id, int packageInactiveStatus, Action  action)
        {
            using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
            var conn = uow.Connection;
            var transaction = uow.Transaction;

            // The row is read inside the transaction so the checks below see the state that will
            // be archived.
            var subscription = GetEcSubscription(userid, id, transaction);

            // Throws -4111 when the subscription has no addon and a row with its Id, no ParentId
            // and a non-null PackageAddonId is found.
            if (subscription.PackageAddonId == null && new SqlCommandBuilder().
                AddObject(new
                {
                    subscription.Id,
                    ParentId = DBNull.Value,
                    PackageAddonId = DBNotNull.Value
                }).
                GetSelectCommand("EcSubscriptions").
                Any(transaction))
            {
                throw Exception(-4111);
            }

            // A top-level subscription can only be removed when the summed balance of it and its
            // children is zero, else -4115.
            if (subscription.ParentId == null && GetTransactionsSum(userid, id, true, transaction) != 0)
            {
                throw Exception(-4115);
            }

            // This balance is written as both start and end balance of the removal record, since
            // its amount is 0.
            var balance = GetTransactionsSum(userid, id, true, transaction);

            // The row is kept and marked with ArchivedAt rather than deleted.
            new SqlCommandBuilder().
                AddObject(new
                {
                    userId = userid,
                    Id = id,
                    ArchivedAt = DateTime.Now,
                }).
                GetUpdateCommand("EcSubscriptions", "Id", "UserId").
                ExecuteNonQuery(transaction);

            // A top-level subscription changes the status of its whole package, a child with an
            // addon changes only that addon, and a child without an addon changes no status.
            if (subscription.ParentId == null)
            {
                UpdatePackageStatus(subscription.PackageId, null, packageInactiveStatus, transaction);
            }
            else if (subscription.PackageAddonId != null)
            {
                UpdatePackageStatus(subscription.PackageId, subscription.PackageAddonId, packageInactiveStatus, transaction);
            }

            // A zero-amount Removal entry records the removal in the transaction history without
            // changing the balance.
            CreateTransaction(new EsTransaction
            {
                SubscriptionId = id,
                UserId = userid,
                Amount = 0,
                StartBalance = balance,
                EndBalance = balance,
                TransactionType = EsTransactionType.Removal,
                Comment = null
            }, transaction);

            // The callback runs inside the open transaction, so an exception from it prevents the
            // commit.
            if(action != null)
                action();

            transaction.Commit();
        }

        /// <summary>
        /// Deletes every ecommerce record of a user in dependency order, dependent rows before the
        /// rows they point to, within one transaction.
        /// </summary>
        public void DeleteAllSubscriptionsDataForUser(int userId)
        {
            using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
            var conn = uow.Connection;
            using var transaction = uow.Transaction;

            // Product categories are deleted through DeleteEcProductCategory, which is called
            // without this transaction.
            var ecProductCategories = GetEcProductCategories(userId);
            foreach (var ecProdCat in ecProductCategories)
            {
                DeleteEcProductCategory(ecProdCat.Id);
            }

            // Rows tied to Azure invoices are removed by invoice id before the AzureEcInvoices
            // rows themselves.
            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetCommand(@"
                            delete from AzureEcInvoiceItems 
                            where InvoiceId in (select Id from AzureEcInvoices where UserId = @userId)
                            ").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetCommand(@"
                            delete from AzureUtilizationRecordAccountsData 
                            where EcInvoiceId in (select Id from AzureEcInvoices where UserId = @userId)
                            ").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetCommand(@"
                            delete from AzurePlanUtilizationRecordAccountsData 
                            where EcInvoiceId in (select Id from AzureEcInvoices where UserId = @userId)
                            ").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("AzureEcInvoices").
                ExecuteNonQuery(transaction);

            // Attachments go before the payment profile transactions they belong to.
            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcPaymentProfileTransactionAttachments").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcPaymentProfileTransactions").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcCustomers").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcInvoiceItems").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcInvoicePayments").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcInvoices").
                ExecuteNonQuery(transaction);

            // Transaction attachments are removed before EcTransactions.
            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcTransactionAttachments").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcTransactions").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcInvoices").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new 
                {  
                    userId 
                }).
                GetDeleteCommand("EcSubscriptionBillingAddresses").
                ExecuteNonQuery(transaction);
            
            // Package and price data are found through the user's EcSubscriptions rows, so they
            // must be deleted before those rows.
            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetCommand(@"
                            DELETE EcSubscriptionsPackageData
                            WHERE SubscriptionId IN (SELECT Id FROM EcSubscriptions WHERE UserId=@UserId)
                            ").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetCommand(@"
                            DELETE EcSubscriptionsPriceData
                            WHERE SubscriptionId IN (SELECT Id FROM EcSubscriptions WHERE UserId=@UserId)
                            ").
                ExecuteNonQuery(transaction);

            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcSubscriptions").
                ExecuteNonQuery(transaction);
            
            // Payment profiles are removed last.
            new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetDeleteCommand("EcPaymentProfiles").
                ExecuteNonQuery(transaction);

            // All deletions commit together.
            transaction.Commit();
        }

        /// <summary>
        /// Sums transaction amounts for one subscription or, with whole set, for its whole family
        /// of root and children, optionally limited to the given types; rows with TransactionState
        /// 2 are never counted.
        /// </summary>
        public decimal GetTransactionsSum(int userId, int subscriptionId, bool whole, SqlTransaction transaction = null, params EsTransactionType[] types)
        {
            // No types means no type filter; types with values 1 and 3 add AND TransactionType IN
            // (1, 3), built from the enum's integer values.
            var transactionWhere = types.Length == 0 ? "" : $"AND TransactionType IN ({string.Join(", ", types.Select(o => ((int)o).ToString()))})";
            // ISNULL(ParentId, Id) resolves the root, so for child 12 of root 10 the join matches
            // 10 and every subscription whose ParentId is 10; reads use NOLOCK.
            return new SqlCommandBuilder().
                AddObject(new
                {
                    userId,
                    subscriptionId
                }).
                GetCommand(@"SELECT SUM(Amount) as val
                    FROM EcTransactions t WITH (NOLOCK)
                    " + (whole ? @"JOIN EcSubscriptions s ON  s.Id = t.SubscriptionId AND s.UserId = t.UserId
                            JOIN (SELECT ISNULL(ParentId, Id) as Id FROM EcSubscriptions WHERE UserId = @userId AND Id=@subscriptionId) ps 
                                ON s.Id=ps.Id OR s.ParentId=ps.Id
                            WHERE " : " WHERE t.SubscriptionId=@subscriptionId AND ") + @"
                    t.UserId = @userId AND t.TransactionState <> 2 " + transactionWhere).
                ExecuteScalar<decimal>(ConnectionString, transaction);
        }

        public bool IsExistsTransactionsForUser(int userId)
        {
            return IsExistsTransactionsForUser(userId, null);
        }

        /// <summary>
        /// True when the user has at least one row in EcTransactions, whatever its state.
        /// </summary>
        public bool IsExistsTransactionsForUser(int userId, SqlTransaction transaction)
        {
            return new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetCommand("SELECT Count(*) FROM EcTransactions WHERE UserId = @userId").
                ExecuteScalar<int>(ConnectionString, transaction) > 0;
        }

        /// <summary>
        /// Picks the top-level subscription that is not archived, cancelled or set to cancel at
        /// period end and has the earliest NextBillingAt.
        /// </summary>
        public Subscription GetNextBillingSubscriptionForUser(int userId)
        {
            return new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetCommand(@"SELECT * FROM EcSubscriptions
                    WHERE UserId  = @userId AND ParentId IS NULL
	                    AND ArchivedAt IS NULL 	AND CanceledAt IS NULL AND CancelAtEndOfPeriod = 0
                    ORDER BY NextBillingAt").
                First<Subscription>(ConnectionString);
        }

        /// <summary>
        /// Adds up the parent's and children's prices for each billing cycle from NextBillingAt
        /// until a cycle date passes now, so overdue cycles are summed too; the do-while always
        /// counts at least one cycle.
        /// </summary>
        public decimal GetNextBillingAmountForSubscription(Subscription subscription)
        {
            var result = 0m;
            using var conn = new SqlConnection(ConnectionString);
            conn.Open();
            using var transaction = conn.BeginTransaction();
            var price = GetProductPrice(subscription.PriceId, transaction);
            // Children without an addon and not yet cancelled are priced along with the parent in
            // every cycle.
            var childSubscription = new SqlCommandBuilder().
                AddObject(new
                {
                    ParentId = subscription.Id,
                    PackageAddonId = DBNull.Value,
                    CanceledAt = DBNull.Value
                }).
                GetSelectCommand("EcSubscriptions").
                All<Subscription>(ConnectionString, transaction)
                .ToList();
            var nextBillingAt = subscription.NextBillingAt;
            do
            {
                // The parent's price quantity comes from GetPackageAddonQuantity, called with
                // PackageAddonId or 1 when that is null.
                var quantity = subscription.PackageAddonId ?? 1;
                var dinamicQuantity = GetPackageAddonQuantity(quantity, transaction);

                // Skip cancelled at endo of period
                if (!subscription.CancelAtEndOfPeriod && !subscription.CanceledAt.HasValue)
                    result += price.GetPrice(dinamicQuantity, GetOverriddenPrice(subscription.UserId, subscription.Id, transaction));

                // Adding all child Subscription
                foreach (var childSub in childSubscription)
                {
                    // Skip cancelled at endo of period
                    if (childSub.CancelAtEndOfPeriod)
                        continue;

                    // Child quantity and private domain quantity are looked up the same way and
                    // passed to the child's price.
                    var childQuantity = childSub.PackageAddonId ?? 1;
                    dinamicQuantity = GetPackageAddonQuantity(childQuantity, transaction);
                    var dinamicPrivateDomainsQuantity = GetPackageAddonPrivateDomainsQuantity(childQuantity, transaction);
                    var childPrice = GetProductPrice(childSub.PriceId, transaction);
                    // The child's overridden price is applied to its own price row.
                    result += childPrice.GetPrice(dinamicQuantity, GetOverriddenPrice(childSub.UserId, childSub.Id, transaction), dinamicPrivateDomainsQuantity);
                }

                //Next billing cycle
                nextBillingAt = nextBillingAt.AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? price.Interval : 0)
                                             .AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? price.Interval : 0)
                                             .AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? price.Interval : 0);

            } while (nextBillingAt <= DateTime.Now);
            // The transaction only holds reads; committing ends it.
            transaction.Commit();
            return result;
        }

        /// <summary>
        /// Same as the overload below with no transaction.
        /// </summary>
        public decimal GetCurrentBalanceForUser(int userId)
        {
            return GetCurrentBalanceForUser(userId, null);
        }

        /// <summary>
        /// Sums all of the user's transactions across subscriptions, excluding TransactionState 2,
        /// without the NOLOCK hint used by GetTransactionsSum.
        /// </summary>
        public decimal GetCurrentBalanceForUser(int userId, SqlTransaction transaction)
        {
            return new SqlCommandBuilder().
                AddObject(new
                {
                    userId
                }).
                GetCommand(@"
                    SELECT SUM(Amount) as val
                    FROM EcTransactions t
                    WHERE t.UserId = @userId AND t.TransactionState <> 2").
                ExecuteScalar<decimal>(ConnectionString, transaction);
        }

        /// <summary>
        /// Sets or clears CancelAtEndOfPeriod on a subscription, and for a top-level one also on
        /// its live children.
        /// </summary>
        public void SetSubscriptionCancelAtEndOfPeriod(int userId, int id, bool atEndOfPeriod)
        {
            using var conn = new SqlConnection(ConnectionString);
            conn.Open();
            using var transaction = conn.BeginTransaction();

            var subscription = GetEcSubscription(userId, id, transaction);

            // A subscription that is already cancelled cannot be resumed (-4126).
            if (!atEndOfPeriod)
            {
                if (subscription.CanceledAt.HasValue)
                {
                    throw Exception(-4126);
                }
            }

            // A child cannot be resumed while its unarchived parent is cancelled or set to cancel
            // at period end (-4113).
            if (subscription.ParentId.HasValue && !atEndOfPeriod &&
                new SqlCommandBuilder().
                    AddObject(new
                    {
                        Id = subscription.ParentId
                    }).
                    GetCommand("SELECT * FROM EcSubscriptions WHERE Id=@Id AND  ArchivedAt IS NULL AND (CancelAtEndOfPeriod = 1 OR CanceledAt IS NOT NULL)").
                    Any(transaction))
            {
                throw Exception(-4113);
            }

            // Only children with no ArchivedAt and no CanceledAt take the parent's flag, matched
            // by userId and ParentId with the DBNull values as keys.
            if (!subscription.ParentId.HasValue)
            {
                new SqlCommandBuilder().
                    AddObject(new
                    {
                        userId,
                        ParentId = subscription.Id,
                        ArchivedAt = DBNull.Value,
                        CanceledAt = DBNull.Value,
                        CancelAtEndOfPeriod = atEndOfPeriod
                    }).
                    GetUpdateCommand("EcSubscriptions", "userId", "ParentId", "ArchivedAt", "CanceledAt").
                    ExecuteNonQuery(ConnectionString, transaction);
            }

            // The subscription itself is updated last, keyed by userId and id.
            new SqlCommandBuilder().
                AddObject(new
                {
                    userId,
                    id,
                    CancelAtEndOfPeriod = atEndOfPeriod
                }).
                GetUpdateCommand("EcSubscriptions", "userId", "id").
                ExecuteNonQuery(ConnectionString, transaction);

            // Checks and both updates commit together.
            transaction.Commit();
        }
    }
}
