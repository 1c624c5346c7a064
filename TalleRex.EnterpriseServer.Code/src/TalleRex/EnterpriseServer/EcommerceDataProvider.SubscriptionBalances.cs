/*
 * Reads and writes the per-user subscription ledger: it deletes a user's ecommerce data, sums
 * EcTransactions amounts into balances, estimates the next bill, changes cancellation and
 * reactivation state, records payments and adjustments, and prices new purchases as tax line
 * items. Balances are never stored separately; they are recomputed by summing EcTransactions, and
 * each new ledger row stores StartBalance from GetTransactionsSum with whole set to true and
 * EndBalance as that sum plus the amount. Most methods open one connection and transaction and
 * pass it to every helper so that the reads and writes commit together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// Removes a user's product categories, ledger, invoices, subscriptions and payment
        /// profiles in one RepeatableRead transaction. Attachment, item and payment rows are
        /// deleted before the transaction, invoice and subscription rows they go with, and payment
        /// profiles go last; keep new tables in that order.
        /// </summary>
        public void DeleteAllSubscriptionsDataForUser(int userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    // Each category the user owns is removed by id through
                    // DeleteEcProductCategory.
                    var productCategories = GetEcProductCategories(userId);
                    foreach (var cat in productCategories)
                    {
                        DeleteEcProductCategory(cat.Id);
                    }

                    // GetDeleteCommand targets the table named by nameof, and the anonymous
                    // object's property supplies the UserId filter.
                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcPaymentProfileTransactionAttachments)}")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcPaymentProfileTransactions)}")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserID = userId })
                            .GetDeleteCommand($"{nameof(EcCustomers)}")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcInvoiceItems)}")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcInvoicePayments)}")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcInvoices)}")
                        .ExecuteNonQuery(transaction);


                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcTransactionAttachments)}")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcTransactions)}")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcInvoices)}")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcSubscriptionBillingAddresses)}")
                        .ExecuteNonQuery(transaction);

                    // EcSubscriptionsPackageData has no UserId, so its rows are found through the
                    // user's subscription ids; this and the price-data delete must run before
                    // EcSubscriptions is emptied, or the subquery would match nothing and these
                    // rows would remain.
                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetCommand(@"
                            DELETE EcSubscriptionsPackageData
                            WHERE SubscriptionId IN (SELECT Id FROM EcSubscriptions WHERE UserId=@UserId)
                            ")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetCommand(@"
                            DELETE EcSubscriptionsPriceData
                            WHERE SubscriptionId IN (SELECT Id FROM EcSubscriptions WHERE UserId=@UserId)
                            ")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcSubscriptions)}")
                        .ExecuteNonQuery(transaction);

                    new SqlCommandBuilder()
                            .AddObject(new { UserId = userId })
                            .GetDeleteCommand($"{nameof(EcPaymentProfiles)}")
                        .ExecuteNonQuery(transaction);
                    // Any exception before this point leaves the transaction uncommitted, and
                    // disposing it rolls back every delete above.
                    transaction.Commit();
                }
            }
        }


        /// <summary>
        /// Sums Amount over the user's EcTransactions. With whole false, only rows of
        /// subscriptionId count; with whole true, the subquery maps the subscription to its root
        /// (ISNULL(ParentId, Id)) and the join takes the root and every child of that root.
        /// Example: add-on 7 with ParentId 3 gives ps.Id 3, so rows for subscription 3 and all
        /// subscriptions with ParentId 3 are summed. No types means every transaction type is
        /// included.
        /// </summary>
        public decimal GetTransactionsSum(int userId, int subscriptionId, bool whole, SqlTransaction transaction = null, params EsTransactionType[] types)
        {
            // Types are cast to their integer values before joining, so two types become a clause
            // such as "AND TransactionType IN (2, 5)".
            var typesSql = types.Length == 0 ? "" : "AND TransactionType IN (" + string.Join(", ", types.Select(o => ((int)o).ToString())) + ")";

            return new SqlCommandBuilder()
                    .AddObject(new { userId, subscriptionId })
                    .GetCommand($@"SELECT SUM(Amount) as val
                    FROM EcTransactions t
                    {(whole ? @"JOIN EcSubscriptions s ON  s.Id = t.SubscriptionId AND s.UserId = t.UserId
                            JOIN (SELECT ISNULL(ParentId, Id) as Id FROM EcSubscriptions WHERE UserId = @userId AND Id=@subscriptionId) ps 
                                ON s.Id=ps.Id OR s.ParentId=ps.Id
                            WHERE " : " WHERE t.SubscriptionId=@subscriptionId AND ")}
                    t.UserId = @userId {typesSql}")
                    .ExecuteScalar<decimal>(ConnectionString, transaction);
        }

        /// <summary>
        /// Picks the user's root subscription (ParentId null) with the earliest NextBillingAt,
        /// leaving out archived, canceled and cancel-at-end-of-period rows.
        /// </summary>
        public Subscription GetNextBillingSubscriptionForUser(int userId)
        {
            return new SqlCommandBuilder().AddObject(new { userId }).GetCommand(@"SELECT * FROM EcSubscriptions
                    WHERE UserId  = @userId AND ParentId IS NULL
	                    AND ArchivedAt IS NULL 	AND CanceledAt IS NULL AND CancelAtEndOfPeriod = 0
                    ORDER BY NextBillingAt")
                .First<Subscription>(ConnectionString);
        }

        /// <summary>
        /// Totals the base price plus every non-archived add-on for one billing period, then
        /// repeats for each further period until the billing date passes now. Example: a monthly
        /// price with NextBillingAt 40 days ago adds one period, moves the date about 10 days back
        /// (still not after now), adds a second period, then moves it 20 days ahead and stops. The
        /// loop is do-while, so a future NextBillingAt still yields one period.
        /// </summary>
        public decimal GetNextBillingAmountForSubscription(Subscription subscription)
        {
            decimal result = 0;
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    var price = GetProductPrice(subscription.PriceId, transaction);
                    // Add-ons are child rows whose ParentId is this subscription and whose
                    // ArchivedAt is null; they are read inside the same transaction as the prices.
                    var addons = new SqlCommandBuilder()
                            .AddObject(new { ParentId = subscription.Id, ArchivedAt = DBNull.Value })
                            .GetSelectCommand($"{nameof(EcSubscriptions)}")
                        .All<Subscription>(ConnectionString, transaction);

                    var nextBillingDate = subscription.NextBillingAt;
                    do
                    {
                        // The base plan is priced at quantity 1 with no private domains, using any
                        // override stored for this subscription.
                        result += price.GetPrice(1, GetOverriddenPrice(subscription.UserId, subscription.Id, transaction), 0);
                        foreach (var addon in addons)
                        {
                            // PackageAddonId is cast from a nullable value, so an add-on row
                            // without one throws InvalidOperationException here.
                            int qty = GetPackageAddonQuantity((int)addon.PackageAddonId, transaction);
                            int privateDomainsQty = GetPackageAddonPrivateDomainsQuantity((int)addon.PackageAddonId, transaction);
                            var addonPrice = GetProductPrice(addon.PriceId, transaction);
                            result += addonPrice.GetPrice(qty, GetOverriddenPrice(addon.UserId, addon.Id, transaction), privateDomainsQty);
                        }
                        // Only the branch matching IntervalUnit adds a nonzero step; the other two
                        // add zero, so exactly one interval is added per pass.
                        nextBillingDate = nextBillingDate.AddDays(price.IntervalUnit == PriceIntervalUnit.Days ? price.Interval : 0)
                                            .AddMonths(price.IntervalUnit == PriceIntervalUnit.Months ? price.Interval : 0)
                                            .AddYears(price.IntervalUnit == PriceIntervalUnit.Years ? price.Interval : 0);
                    } while (nextBillingDate <= DateTime.Now);

                    // Only reads happened; the commit just ends the transaction.
                    transaction.Commit();
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike GetTransactionsSum, this sums every transaction of the user across all
        /// subscriptions.
        /// </summary>
        public decimal GetCurrentBalanceForUser(int userId, SqlTransaction transaction = null)
        {
            var balance = new SqlCommandBuilder().AddObject(new { userId }).GetCommand(@"
                    SELECT SUM(Amount) as val
                    FROM EcTransactions t
                    WHERE t.UserId = @userId")
                    .ExecuteScalar<decimal>(ConnectionString, transaction);

            return balance;
        }


        /// <summary>
        /// Sets or clears cancel-at-end-of-period. An add-on cannot have the flag cleared while its
        /// parent is live but canceled or set to cancel; that raises business error -4113.
        /// </summary>
        public void SetSubscriptionCancelAtEndOfPeriod(int userId, int id, bool atEndOfPeriod)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    var ecSubscription = GetEcSubscription(userId, id, transaction);
                    if (ecSubscription.ParentId.HasValue && !atEndOfPeriod && new SqlCommandBuilder()
                            .AddObject(new { Id = ecSubscription.ParentId })
                            .GetCommand("SELECT * FROM EcSubscriptions WHERE Id=@Id AND " +
                                " ArchivedAt IS NULL AND (CancelAtEndOfPeriod = 1 OR CanceledAt IS NOT NULL)")
                            .Any(transaction)
                        )
                    {
                        throw BusinessErrorCodes.Throw(-4113, false);
                    }

                    // For a root subscription, the flag is first copied to its add-ons that are
                    // neither archived nor canceled. The names after the table are the WHERE
                    // columns, so only CancelAtEndOfPeriod is set.
                    if (!ecSubscription.ParentId.HasValue)
                    {
                        new SqlCommandBuilder()
                                .AddObject(new { userId, ParentId = ecSubscription.Id, ArchivedAt = DBNull.Value, CanceledAt = DBNull.Value, CancelAtEndOfPeriod = atEndOfPeriod })
                                .GetUpdateCommand($"{nameof(EcSubscriptions)}", "userId", "ParentId", "ArchivedAt", "CanceledAt")
                            .ExecuteNonQuery(ConnectionString, transaction);
                    }
                    // The subscription itself, matched by userId and id, gets the same flag.
                    new SqlCommandBuilder()
                            .AddObject(new { userId, id, CancelAtEndOfPeriod = atEndOfPeriod })
                            .GetUpdateCommand($"{nameof(EcSubscriptions)}", "userId", "id")
                        .ExecuteNonQuery(ConnectionString, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Reactivates a subscription with a new price and, for root subscriptions only, a new
        /// payment profile. It resets cancellation and NextBillingAt, updates package status,
        /// writes a zero-amount Reactivate ledger row and adds any surcharge as a charge, all in
        /// one RepeatableRead transaction.
        /// </summary>
        public void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt, int activeStatus)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    var ecSubscription = GetEcSubscription(userId, id, transaction);

                    // Unlike the cancel toggle, this rejects any add-on whose parent is live but
                    // canceled or cancelling, with the same -4113 error.
                    if (ecSubscription.ParentId.HasValue && new SqlCommandBuilder()
                            .AddObject(new { Id = ecSubscription.ParentId })
                            .GetCommand("SELECT * FROM EcSubscriptions WHERE Id=@Id AND " +
                                " ArchivedAt IS NULL AND (CancelAtEndOfPeriod = 1 OR CanceledAt IS NOT NULL)")
                            .Any(transaction)
                        )

                    {
                        throw BusinessErrorCodes.Throw(-4113, false);
                    }

                    ecSubscription.PriceId = priceId;
                    // An add-on keeps its payment profile: PaymentProfileId is left unchanged
                    // here, and it is named as excluded in the update below.
                    if (!ecSubscription.IsAddon())
                        ecSubscription.PaymentProfileId = paymentProfileId;
                    //Reactivate
                    new SqlCommandBuilder()
                            .AddObject(new { ecSubscription.Id, ecSubscription.UserId, ecSubscription.PriceId, ecSubscription.PaymentProfileId },
                                ecSubscription.IsAddon() ? "PaymentProfileId" : null)
                            .GetUpdateCommand($"{nameof(EcSubscriptions)}", "Id", "UserId")
                        .ExecuteNonQuery(transaction);

                    // For add-ons, the requested quantity is written to the PackageAddons row
                    // keyed by PackageAddonId.
                    if (ecSubscription.IsAddon())
                    {
                        new SqlCommandBuilder()
                            .AddObject(new { Quantity = quantity, ecSubscription.PackageAddonId })
                            .GetUpdateCommand("PackageAddons", "PackageAddonId")
                        .ExecuteNonQuery(transaction);
                    }
                    //Reactivation surcharge

                    var surcharge = GetReactivationSurcharge(userId, id, ecSubscription.PriceId, nextBillingAt, activeStatus, transaction);

                    // whole is true, so the balance covers the root subscription and all its
                    // add-ons.
                    var previousBalance = GetTransactionsSum(userId, id, true, transaction);

                    // Clears both cancellation markers and stores the new NextBillingAt for the
                    // subscription matched by userId and id.
                    new SqlCommandBuilder()
                            .AddObject(new { userId, Id = id, CancelAtEndOfPeriod = false, CanceledAt = DBNull.Value, NextBillingAt = nextBillingAt })
                            .GetUpdateCommand($"{nameof(EcSubscriptions)}", "userId", "Id")
                        .ExecuteNonQuery(transaction);

                    UpdatePackageStatus(ecSubscription.PackageId, ecSubscription.PackageAddonId, activeStatus, transaction);
                    // Amount is 0, so StartBalance equals EndBalance; the row only marks the
                    // reactivation in the ledger.
                    CreateTransaction(new EsTransaction
                    {
                        SubscriptionId = id,
                        UserId = userId,
                        Amount = 0,
                        StartBalance = previousBalance,
                        EndBalance = previousBalance,
                        TransactionType = EsTransactionType.Reactivate,
                        Comment = null
                    }, transaction
                    );

                    // A surcharge of zero or less adds no charge; a positive one is charged after
                    // the Reactivate marker.
                    if (surcharge > 0)
                        SubscriptionAddCharge(ecSubscription, surcharge, null, transaction);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Records a payment of amount against the subscription group's balance and spreads it over
        /// invoices: each entry in invoiceAmount links the payment to an invoice and reduces that
        /// invoice's UnpaidAmount.
        /// </summary>
        public void ProcessEcSubscriptionOfflinePayment(int userId, int subscriptionId, int? paymentProfileId, decimal amount,
            List<EcInvoicePayments> invoiceAmount, string comment, int[] attachmentId, EsTransactionType transactionType,
            string checkNumber, bool offlineMode)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    // The new row's EndBalance is this group balance plus amount, e.g. a balance
                    // of -50 and a payment of 30 gives -20.
                    var previousBalance = GetTransactionsSum(userId, subscriptionId, true, transaction);
                    var paymentTransaction =
                        new EsTransaction
                        {
                            SubscriptionId = subscriptionId,
                            PaymentProfileId = paymentProfileId,
                            UserId = userId,
                            Amount = amount,
                            StartBalance = previousBalance,
                            EndBalance = previousBalance + amount,
                            TransactionType = transactionType,
                            Comment = comment,
                            AttachmentId = attachmentId,
                            CheckNumber = checkNumber
                        };

                    // With a payment profile and offlineMode false, the transaction is created
                    // through EcommerceController; otherwise it is written directly inside this
                    // SQL transaction. Either way, the returned id is what the invoice payments
                    // reference.
                    int? transactionExternalId = paymentProfileId.HasValue && !offlineMode ?
                        Singleton<EcommerceController>.Inst.CreateTransaction(paymentTransaction) :
                        (int?)CreateTransaction(paymentTransaction, transaction);

                    foreach (var item in invoiceAmount)
                    {
                        var invoice = GetEcInvoice(userId, item.InvoiceId);
                        new SqlCommandBuilder()
                                .AddObject(new { UserId = userId, InvoiceId = invoice.Id, TransactionId = transactionExternalId, item.Amount })
                                .GetInsertCommand($"{nameof(EcInvoicePayments)}")
                            .ExecuteNonQuery(ConnectionString, transaction);

                        // UnpaidAmount is reduced by this item's amount, e.g. 100 unpaid and an
                        // item of 30 leaves 70.
                        new SqlCommandBuilder()
                                .AddObject(new { invoice.Id, UnpaidAmount = invoice.UnpaidAmount -  item.Amount })
                                .GetUpdateCommand($"{nameof(EcInvoices)}", "Id")
                            .ExecuteNonQuery(ConnectionString, transaction);
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Posts a manual adjustment: a negative amount is recorded as a Fee and zero or a positive
        /// amount as a Credit. Example: a group balance of 40 and an amount of -15 gives a Fee row
        /// from 40 to 25.
        /// </summary>
        public void AdjustSubscriptionBalance(int userId, int subscriptionId, decimal amount, string comment, int[] attachmentId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // Serializable isolation keeps other transactions from inserting rows into the
                // range read by the balance sum until commit, so StartBalance stays consistent
                // with the new row.
                using (var transaction = conn.BeginTransaction(System.Data.IsolationLevel.Serializable))
                {

                    var previousBalance = GetTransactionsSum(userId, subscriptionId, true, transaction);
                    CreateTransaction(new EsTransaction
                    {
                        SubscriptionId = subscriptionId,
                        UserId = userId,
                        Amount = amount,
                        StartBalance = previousBalance,
                        EndBalance = previousBalance + amount,
                        TransactionType = amount < 0 ? EsTransactionType.Fee : EsTransactionType.Credit,
                        Comment = comment,
                        AttachmentId = attachmentId
                    }, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Builds tax line items for a purchase. The plan line is added only when subscriptionId is
        /// null; when buying add-ons for an existing subscription, only add-on lines appear. Lines
        /// whose price is zero or less are left out.
        /// </summary>
        public List<TaxJarLineItem> GetNewSubscriptionPriceItems(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, int? subscriptionId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(System.Data.IsolationLevel.RepeatableRead))
                {
                    var result = new List<TaxJarLineItem>();

                    decimal price = 0;
                    var priceObject = GetProductPrice(priceId, transaction);

                    if (!subscriptionId.HasValue)
                    {
                        // The plan line's Id is the planId argument, while its tax code comes from
                        // the product of the price's own PlanId.
                        price = priceObject.GetPrice(1, overridenPrice, 0);
                        if (price > 0)
                            result.Add(new TaxJarLineItem
                            {
                                Id = planId,
                                Quantity = 1,
                                ProductTaxCode = GetProduct(priceObject.PlanId, false, transaction).TaxCategory,
                                UnitPrice = price
                            });
                    }

                    foreach (var addon in addons)
                    {
                        var addonPlan = GetProduct(addon.PlanId, false, transaction);
                        // First throws if the add-on's PriceId is not among its plan's prices.
                        var addonPrice = addonPlan.Prices.First(o => o.PriceId == addon.PriceId);
                        // Private domains are counted from addon.Domains, and a null list counts
                        // as 0.
                        price = addonPrice.GetPrice(addon.Qty, addon.OverridenPrice, addon.Domains?.Count(o => o.IsPrivate) ?? 0 );
                        if (price > 0)
                            result.Add(new TaxJarLineItem
                            {
                                Id = addonPlan.PlanId,
                                Quantity = addon.Qty,
                                ProductTaxCode = addonPlan.TaxCategory,
                                UnitPrice = price / (decimal)addon.Qty
                            });
                    }

                    // The transaction is disposed without a commit; only reads were made, so the
                    // rollback loses nothing.
                    return result;
                }
            }
        }
    }


}
