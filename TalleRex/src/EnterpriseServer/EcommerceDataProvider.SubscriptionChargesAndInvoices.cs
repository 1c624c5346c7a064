/*
 * Keeps a SQL billing ledger for subscriptions. It charges subscriptions that are due or newly
 * created, gathers charges that have no invoice into invoices, charges Azure invoices, collects
 * payments and cancels subscriptions together with their add-ons. Charges and cancellations are
 * stored as transactions that carry a running start and end balance, taken from
 * GetTransactionsSum. The GetNeed... queries select the rows that are in the state each step acts
 * on. Most multi-step writes share one RepeatableRead transaction that is committed only at the
 * end, so a return before the commit writes none of that transaction's changes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using Microsoft.WindowsAzure.Storage.Blob;
using TalleRex.Core.Common.Providers.Base.Azure;
using TalleRex.Core.Common.Providers.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Base.ECommerce.SolusVM;
using TalleRex.EnterpriseServer.Code.Common.CreditCards.Authorize;
using TalleRex.EnterpriseServer.Code.Common.CreditCards.SecureCharge;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Data;
using Sodium;
using Exception = System.Exception;

namespace TalleRex.EnterpriseServer
{
    public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
    {
        /// <summary>
        /// Charges one subscription and writes a matching invoice item. When the billing date has
        /// passed, it adds one full price for every elapsed period. When the billing date is still
        /// ahead, it charges a prorated part of one period up to that date. In both cases it then
        /// moves NextBillingAt forward, so a later run does not charge the same periods again.
        /// </summary>
        public void SubscriptionAddCharge(int userId, int id)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // RepeatableRead keeps the rows read here from changing until commit, so the
                // charge, the invoice item and the new NextBillingAt all rest on one consistent
                // read.
                using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    var ecItem = GetEcSubscription(userId, id, transaction);

                    // Cancelled subscriptions, and those waiting to cancel at the end of the
                    // period, get no new charge. The transaction is left uncommitted, so nothing
                    // is written.
                    if (ecItem.CanceledAt.HasValue || ecItem.CancelAtEndOfPeriod)
                    {
                        return;
                    }

                    if (ecItem.ArchivedAt.HasValue)
                    {
                        return;
                    }

                    var productPrice = GetProductPrice(ecItem.PriceId, transaction);

                    // Uses the later of NextBillingAt and CreatedAt, so billing never starts
                    // before the subscription was created.
                    var nextBillingAt = ecItem.NextBillingAt > ecItem.CreatedAt
                        ? ecItem.NextBillingAt
                        : ecItem.CreatedAt;

                    decimal amount = default(decimal);

                    // Add-ons are charged by the quantity stored on their package add-on; a base
                    // subscription counts as quantity 1.
                    var quantity = ecItem.IsAddon()
                        ? GetPackageAddonQuantity(ecItem.PackageAddonId.Value, transaction)
                        : 1;

                    var privateDomainsQuantity = ecItem.IsAddon()
                        ? GetPackageAddonPrivateDomainsQuantity(ecItem.PackageAddonId.Value, transaction)
                        : default(int);

                    var overriddenPrice = GetOverriddenPrice(ecItem.UserId, ecItem.Id, transaction);

                    // A due date charges whole periods; a future date only happens for
                    // subscriptions that GetNeedChargeSubscriptions picked because IsNew is set,
                    // and these get the prorated branch.
                    if (nextBillingAt <= DateTime.Now)
                    {
                        // For example, with a monthly interval of 1, nextBillingAt of March 5 and
                        // now April 20: the first pass adds one price and moves to April 5, the
                        // second adds another and moves to May 5, then the loop stops, giving two
                        // prices.
                        while (nextBillingAt <= DateTime.Now)
                        {
                            amount += productPrice.GetPrice(quantity, overriddenPrice, privateDomainsQuantity);
                            // Date drops the time of day, and only the unit that matches
                            // IntervalUnit gets a non-zero step. The result is exactly one
                            // interval past the previous date.
                            nextBillingAt = nextBillingAt.Date
                                .AddDays(productPrice.IntervalUnit ==
                                    PriceIntervalUnit.Day
                                        ? productPrice.Interval
                                        : 0)
                                .AddMonths(
                                    productPrice.IntervalUnit ==
                                    PriceIntervalUnit.Month
                                        ? productPrice.Interval
                                        : 0)
                                .AddYears(productPrice.IntervalUnit ==
                                          PriceIntervalUnit.Year
                                    ? productPrice.Interval
                                    : 0);
                        }
                    }
                    else
                    {
                        // Counts minutes from the start of the creation day up to the next billing
                        // date; this is the part of the period actually used.
                        var rangeInMinutes = (nextBillingAt - ecItem.CreatedAt.Date).TotalMinutes;
                        // Steps back one interval from the next billing date to find the length of
                        // the full period that the date closes.
                        var prevBillingAt = nextBillingAt
                                                .AddDays(
                                                    productPrice.IntervalUnit ==
                                                        PriceIntervalUnit.Day
                                                            ? -productPrice.Interval
                                                            : 0)
                                                .AddMonths(
                                                    productPrice.IntervalUnit ==
                                                        PriceIntervalUnit.Month
                                                            ? -productPrice.Interval
                                                            : 0)
                                                .AddYears(
                                                    productPrice.IntervalUnit ==
                                                        PriceIntervalUnit.Year
                                                            ? -productPrice.Interval
                                                            : 0);
                        var totalTime = (nextBillingAt - prevBillingAt).TotalMinutes;

                        // Prorates as used minutes over period minutes, rounded to cents. For
                        // example, created January 10, next billing February 1, monthly, price 31:
                        // 22 days over 31 days times 31 gives 22.00. Private domains are passed as
                        // 0 here, unlike the catch-up branch.
                        amount = (decimal) Math.Round(rangeInMinutes *
                            (double) productPrice.GetPrice(quantity, overriddenPrice, 0) / totalTime, 2);
                    }

                    // Records the charge transaction first, because its id is stored on the
                    // invoice item below.
                    var transactionId =
                        SubscriptionAddCharge(ecItem, amount, null, transaction);

                    // The invoice item sets no InvoiceId here. Add-ons start the item at the
                    // current time, while base subscriptions start at the NextBillingAt that was
                    // read before the loop. The item ends at the new billing date.
                    new SqlCommandBuilder()
                        .AddObject(new EcInvoiceItem
                        {
                            UserId = userId,
                            TransactionId = transactionId,
                            Quantity = quantity,
                            Amount = amount,
                            StartDateTime = ecItem.IsAddon() ? DateTime.Now : ecItem.NextBillingAt,
                            EndDateTime = nextBillingAt,
                            TaxCode = GetProduct(productPrice.PlanId, false, transaction).TaxCategory
                        })
                        .GetProcedureCommand("AddEcInvoiceItem")
                        .ExecuteNonQuery(transaction);
                    // Saves the advanced billing date and clears Hidden within the same
                    // transaction as the charge, so the two are committed together or not at all.
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            UserId = userId,
                            Id = id,
                            NextBillingAt = nextBillingAt,
                            Hidden = false
                        })
                        .GetUpdateCommand("EcSubscriptions", "Id", "UserId")
                        .ExecuteNonQuery(transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Creates an invoice for a subscription and sets its totals from the items tied to it. The
        /// return value is always the new invoice id.
        /// </summary>
        public int? SubscriptionAddInvoice(int userId, int id)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // Inserts the invoice row and reads back its identity through SCOPE_IDENTITY
                    // within the same transaction.
                    var invoiceId = new SqlCommandBuilder()
                        .AddObject(new Data.EcInvoice
                        {
                            CreatedAt = DateTime.Now,
                            UserId = userId,
                            SubscriptionId = id
                        })
                        .GetInsertCommand("EcInvoices", "Id")
                        .SelectScopeIdentity(SqlDbType.Int)
                        .ExecuteScalar<int>(transaction);

                    // Passes the subscription, the new invoice id and Unpaid status to the
                    // UpdateEcInvoiceItem procedure before totals are computed, so the sum below
                    // sees the items this procedure ties to the invoice.
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            SubscriptionId = id,
                            UserId = userId,
                            InvoiceId = invoiceId,
                            Status = (int) EcInvoiceItemStatus.Unpaid
                        })
                        .GetProcedureCommand("UpdateEcInvoiceItem")
                        .ExecuteNonQuery(transaction);

                    // Sets both Amount and UnpaidAmount to the sum of the invoice's item amounts
                    // for this user. If no item has the invoice id, the join matches nothing and
                    // the invoice row keeps its inserted values.
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            invoiceId = invoiceId
                        })
                        .GetCommand("UPDATE EcInvoices\n\t                        SET EcInvoices.Amount = EcInvoiceItems.Amount, EcInvoices.UnpaidAmount = EcInvoiceItems.Amount\n\t                        FROM EcInvoices\n\t                        JOIN (SELECT InvoiceId, UserId, SUM(Amount) Amount FROM EcInvoiceItems GROUP BY InvoiceId, UserId) EcInvoiceItems \n                                ON EcInvoiceItems.InvoiceId = EcInvoices.Id AND EcInvoiceItems.UserId = EcInvoices.UserId\n\t                        WHERE EcInvoices.Id = @invoiceId;")
                        .ExecuteNonQuery(transaction);
                    transaction.Commit();

                    return invoiceId;
                }
            }
        }

        /// <summary>
        /// Charges an Azure invoice once: it records a charge transaction for the invoice amount,
        /// with the invoice comment, and one invoice item that points at it.
        /// </summary>
        public void SubscriptionAddAzureInvoiceCharge(int userid, int invoiceId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    var invoice = new SqlCommandBuilder()
                        .AddObject(new
                        {
                            Id = invoiceId,
                            UserId = userid
                        })
                        .GetSelectCommand("EcInvoices")
                        .First<Data.EcInvoice>(transaction);
                    // Any existing item on the invoice means it was already charged. Returning
                    // here without commit makes repeated calls add no second charge, and matches
                    // GetNeedChargeAzureInvoices, which only lists invoices without items.
                    if (new SqlCommandBuilder()
                        .AddObject(new
                        {
                            InvoiceId = invoiceId,
                            UserId = userid
                        })
                        .GetSelectCommand("EcInvoiceItems")
                        .Any(transaction))
                    {
                        return;
                    }
                    // A charge transaction needs a subscription, so an invoice without one is
                    // rejected before anything is written.
                    if (!invoice.SubscriptionId.HasValue)
                    {
                        throw new InvalidOperationException("SubscriptionId is null");
                    }
                    var ecItem = GetEcSubscription(userid, invoice.SubscriptionId.Value);
                    var productPrice = GetProductPrice(ecItem.PriceId, transaction);
                    var product = GetProduct(productPrice.PlanId, false, transaction);
                    // A null invoice amount is charged as 0.
                    var transactionId =
                        SubscriptionAddCharge(ecItem, invoice.Amount.GetValueOrDefault(), invoice.Comment, transaction);
                    // The item is linked to the invoice directly, has quantity 1 and null start
                    // and end dates, and takes its tax code from the product of the subscription's
                    // price.
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            InvoiceId = invoiceId,
                            UserId = userid,
                            TransactionId = transactionId,
                            Quantity = 1,
                            StartDateTime = default(string),
                            EndDateTime = default(string),
                            Amount = invoice.Amount.GetValueOrDefault(),
                            TaxCode = product.TaxCategory
                        })
                        .GetProcedureCommand("AddEcInvoiceItem")
                        .ExecuteNonQuery(transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Takes payment for the positive balance of a subscription through the addPayment
        /// callback. On success it reactivates an inactive package and clears the first-failure
        /// date. On failure it records the date of the first failure, suspends the package once
        /// overdueDays have passed since then, and rethrows.
        /// </summary>
        public void SubscriptionAddPayment(IEcommerceController ecommerceController, int userId, int id,
            int activePackageStatus, int inactivePackageStatus, int overdueDays,
            Action<Subscription, decimal, string> addPayment)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    var ecItem = GetEcSubscription(userId, id, transaction);

                    // Unlike charging, a pending end-of-period cancellation does not stop payment;
                    // only cancelled or archived subscriptions are skipped.
                    if (ecItem.CanceledAt.HasValue || ecItem.ArchivedAt.HasValue)
                    {
                        return;
                    }

                    var oldStatus = GetPackageStatus(ecItem.PackageId, ecItem.PackageAddonId, transaction);
                    // The balance is positive when charges exceed payments; that amount is passed
                    // negated to addPayment as the payment.
                    var depositAmount = GetTransactionsSum(ecItem.UserId, ecItem.Id, true, transaction);
                    // Read with the connection string rather than the open transaction.
                    var firstFailedPaymentDate = new SqlCommandBuilder()
                        .AddObject(new
                        {
                            userId = userId,
                            id = id
                        })
                        .GetCommand("SELECT FirstFailedPaymentDate FROM EcSubscriptions WHERE UserId=@userId AND id=@id")
                        .ExecuteScalar<DateTime?>(ConnectionString);

                    // A zero or negative balance means nothing is owed, and the method ends
                    // without commit.
                    if (depositAmount > decimal.Zero)
                    {
                        try
                        {
                            addPayment(ecItem, -depositAmount, null);
                        }
                        catch (Exception)
                        {
                            // The rollback comes first. The writes that follow pass no
                            // transaction, so the failure date, the suspension and the
                            // notification task are kept even though this transaction is rolled
                            // back.
                            transaction?.Rollback();
                            if (!firstFailedPaymentDate.HasValue)
                            {
                                firstFailedPaymentDate = DateTime.Now;
                                UpdateFirstFailedPaymentDate(userId, id, firstFailedPaymentDate);
                            }

                            // For example, with overdueDays 3 and the first failure on Monday at
                            // 9:00, a failure on Thursday at 9:00 or later suspends the package. A
                            // package that is already inactive is not suspended again or notified
                            // again.
                            if (oldStatus != inactivePackageStatus && DateTime.Now - firstFailedPaymentDate >=  TimeSpan.FromDays(overdueDays))
                            {
                                UpdatePackageStatus(ecItem.PackageId, ecItem.PackageAddonId, inactivePackageStatus);
                                ecommerceController.AddTaskSendEmailPaymentNotification(userId, id, PaymentNotificationType.PackageSuspended, depositAmount);
                            }

                            throw;
                        }

                        // A successful payment brings a suspended package back to the active
                        // status.
                        if (oldStatus == inactivePackageStatus)
                        {
                            UpdatePackageStatus(ecItem.PackageId, ecItem.PackageAddonId, activePackageStatus, transaction);
                        }

                        if (firstFailedPaymentDate.HasValue)
                        {
                            UpdateFirstFailedPaymentDate(userId, id, null, transaction);
                        }

                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Sets FirstFailedPaymentDate for one subscription; null clears it. With no transaction
        /// given, the update stands on its own.
        /// </summary>
        private static void UpdateFirstFailedPaymentDate(int userId, int id, DateTime? firstFailedPaymentDate,
            SqlTransaction transaction = null)
        {
            new SqlCommandBuilder()
                .AddObject(new
                {
                    userId = userId,
                    id = id,
                    FirstFailedPaymentDate = firstFailedPaymentDate
                })
                .GetUpdateCommand("EcSubscriptions", "id", "userId")
                .ExecuteNonQuery(ConnectionString, transaction);
        }

        /// <summary>
        /// Records a charge against a subscription. The start balance is the current sum of its
        /// transactions and the end balance adds the amount, for example 15 plus 10 gives an end
        /// balance of 25. Returns the new transaction id.
        /// </summary>
        private int SubscriptionAddCharge(Subscription item, decimal amount, string comment,
            SqlTransaction transaction)
        {
            var depositAmount = GetTransactionsSum(item.UserId, item.Id, true, transaction);

            return CreateTransaction(new EsTransaction
            {
                SubscriptionId = item.Id,
                UserId = item.UserId,
                Amount = amount,
                StartBalance = depositAmount,
                EndBalance = depositAmount + amount,
                Comment = comment,
                TransactionType = EsTransactionType.Charge
            }, transaction);
        }

        /// <summary>
        /// Azure invoices that have no invoice item yet, which is the state
        /// SubscriptionAddAzureInvoiceCharge leaves behind after it adds its single item.
        /// </summary>
        public Data.EcInvoice[] GetNeedChargeAzureInvoices()
        {
            return new SqlCommandBuilder()
                .GetCommand("SELECT EcInvoices.*\nFROM EcInvoices\nLEFT JOIN EcInvoiceItems ON EcInvoiceItems.InvoiceId = EcInvoices.Id AND EcInvoiceItems.UserId = EcInvoices.UserId\nWHERE\n    EcInvoices.IsAzure = 1\n    AND EcInvoiceItems.Id IS NULL")
                .All<Data.EcInvoice>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Returns top-level subscriptions that have charge transactions whose invoice items have
        /// no InvoiceId. An add-on's charges are counted under its parent through ISNULL(ParentId,
        /// Id), and each subscription appears once because of the GROUP BY.
        /// </summary>
        public Subscription[] GetNeedInvoiceSubscriptions()
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    transactionType = (int) EsTransactionType.Charge
                })
                .GetCommand("SELECT EcSubscriptions.*\n                    FROM EcSubscriptions\n                    JOIN (SELECT EcTransactions.UserId, ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id) as SubscriptionId\n                        FROM EcTransactions\n                        JOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId\n                        JOIN EcInvoiceItems ON EcInvoiceItems.TransactionId=EcTransactions.Id AND EcInvoiceItems.UserId=EcTransactions.UserId \n                        WHERE \n\t                        EcTransactions.TransactionType=@transactionType\n\t                        AND EcInvoiceItems.InvoiceId IS NULL\n                        GROUP BY  EcTransactions.UserId, ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id)) T \n                    ON T.SubscriptionId = EcSubscriptions.Id AND T.UserId = EcSubscriptions.UserId\n                ")
                .All<Subscription>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Lists active subscriptions (not archived, not cancelled) whose billing date has passed,
        /// plus new ones whose date is still ahead, which get prorated. The ORDER BY ranks add-ons
        /// as 0 and parents as 1, so add-ons come first.
        /// </summary>
        public Subscription[] GetNeedChargeSubscriptions()
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    date = DateTime.Now
                })
                .GetCommand("SELECT * \n                        FROM EcSubscriptions \n                        WHERE ArchivedAt IS NULL AND CanceledAt IS NULL \n                            AND (NextBillingAt <= @date OR (NextBillingAt > @date AND IsNew = 1))\n                        ORDER BY CASE WHEN ParentId IS NULL THEN 1 ELSE 0 END")
                .All<Subscription>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Returns top-level subscriptions that have at least one transaction of their own or of
        /// one of their add-ons, regardless of balance.
        /// </summary>
        public Subscription[] GetNeedPaymentSubscriptions()
        {
            return new SqlCommandBuilder()
                .GetCommand("SELECT EcSubscriptions.* \nFROM EcSubscriptions \nJOIN (\n\tSELECT ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id) as SubscriptionId \n\tFROM EcTransactions \n\tJOIN EcSubscriptions ON EcSubscriptions.Id = EcTransactions.SubscriptionId AND EcSubscriptions.UserId = EcTransactions.UserId\n\tGROUP BY ISNULL(EcSubscriptions.ParentId,EcSubscriptions.Id) --HAVING SUM(Amount) > 0\n) T ON T.SubscriptionId=EcSubscriptions.Id\nWHERE EcSubscriptions.ParentId IS NULL\n")
                .All<Subscription>(ConnectionString)
                .ToArray();
        }

        /// <summary>
        /// Cancels a subscription, and for a top-level one also every add-on that is not archived,
        /// then sends a cancellation notification after the commit. The call with endOfPeriod only
        /// goes ahead when the subscription is flagged CancelAtEndOfPeriod.
        /// </summary>
        public void SubscriptionSetCanceled(IEcommerceController ecommerceController, IDomainRegistrarController domainRegistrarController,
            int userid, int id, bool endOfPeriod, int packageInactiveStatus)
        {
            // Runs before, and outside of, the transaction, so it takes effect even when the
            // method returns early below.
            domainRegistrarController.DeleteBySubscriptionId(id);
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    var item = GetEcSubscription(userid, id, transaction);
                    if (endOfPeriod && !item.CancelAtEndOfPeriod)
                    {
                        return;
                    }

                    // Only a subscription without a parent has add-ons. Each add-on is cancelled
                    // in the same transaction before the parent.
                    if (!item.ParentId.HasValue)
                    {
                        var addons = new SqlCommandBuilder()
                            .AddObject(new
                            {
                                parentId = item.Id,
                                ArchivedAt = DBNull.Value
                            })
                            .GetSelectCommand("EcSubscriptions")
                            .All<Subscription>(ConnectionString, transaction);

                        foreach (var addon in addons)
                        {
                            ProcessSubscriptionSetCanceled(userid, addon, packageInactiveStatus, transaction);
                        }
                    }

                    ProcessSubscriptionSetCanceled(userid, item, packageInactiveStatus, transaction);

                    transaction.Commit();
                }

                ecommerceController.SendSubscriptionCancelledNotification(userid, id);
            }
        }

        /// <summary>
        /// Marks one subscription cancelled, sets its package to the inactive status and records a
        /// zero-amount CancelService transaction whose start and end balance both equal the current
        /// balance, so the running balance carries forward unchanged.
        /// </summary>
        private void ProcessSubscriptionSetCanceled(int userid, Subscription item, int packageInactiveStatus,
            SqlTransaction transaction)
        {
            var depositAmount = GetTransactionsSum(userid, item.Id, true, transaction);

            new SqlCommandBuilder()
                .AddObject(new
                {
                    userId = userid,
                    Id = item.Id,
                    CanceledAt = DateTime.Now
                })
                .GetUpdateCommand("EcSubscriptions", "Id", "UserId")
                .ExecuteNonQuery(transaction);

            UpdatePackageStatus(item.PackageId, item.PackageAddonId, packageInactiveStatus, transaction);

            CreateTransaction(new EsTransaction
            {
                SubscriptionId = item.Id,
                UserId = userid,
                Amount = decimal.Zero,
                StartBalance = depositAmount,
                EndBalance = depositAmount,
                TransactionType = EsTransactionType.CancelService,
                Comment = null
            }, transaction);
        }

        /// <summary>
        /// Changes only the package status, outside any transaction. It sets no CanceledAt and
        /// writes no transaction record.
        /// </summary>
        public void InactiveSubscription(UserInfo customer, int subscriptionId, int inactiveStatus)
        {
            var item = GetEcSubscription(customer.UserId, subscriptionId);
            UpdatePackageStatus(item.PackageId, item.PackageAddonId, inactiveStatus);
        }

        /// <summary>
        /// An add-on id selects the PackageAddons table keyed by PackageAddonId; otherwise the
        /// Packages table keyed by PackageId is used. The key column of the other table is passed
        /// as the second argument to AddObject.
        /// </summary>
        private void UpdatePackageStatus(int? packageId, int? packageAddonId, int status,
            SqlTransaction transaction = null)
        {
            new SqlCommandBuilder()
                .AddObject(new
                {
                    PackageId = packageId,
                    StatusID = status,
                    PackageAddonId = packageAddonId
                }, packageAddonId.HasValue ? "PackageId" : "PackageAddonId")
                .GetUpdateCommand((packageAddonId.HasValue ? "PackageAddons" : "Packages"),
                    packageAddonId.HasValue ? "PackageAddonId" : "PackageId")
                .ExecuteNonQuery(ConnectionString, transaction);
        }

        /// <summary>
        /// Reads StatusID from the same table that UpdatePackageStatus would choose, looking it up
        /// by the add-on id when there is one and otherwise by the package id.
        /// </summary>
        private int GetPackageStatus(int? packageId, int? packageAddonId, SqlTransaction transaction)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    Id = packageAddonId ?? packageId
                })
                .GetCommand($"SELECT TOP 1 StatusID FROM {(packageAddonId.HasValue ? "PackageAddons" : "Packages")} " +
                            $"WHERE {(packageAddonId.HasValue ? "PackageAddonId" : "PackageId")}=@id")
                .ExecuteScalar<int>(ConnectionString, transaction);
        }

        /// <summary>
        /// Finds the invoices holding charges that were still unpaid when a payment was made. For
        /// the subscription and its add-ons, it finds the last transaction whose end balance is 0
        /// or less, and keeps only charges after it that have a positive end balance. With
        /// paymentTransactionId given, both searches look only at transactions before that id. For
        /// example, charge 5 ending at 10, payment 7 ending at 0, charge 9 ending at 20, and
        /// payment 12: the cutoff is 7, so only charge 9's invoice is returned.
        /// </summary>
        public IEnumerable<CoreEnterpriseServer.Base.Ecommerce.EcInvoice> GetPaymentInvoices(int userId, int subscriptionId, int? paymentTransactionId)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    userId = userId,
                    subscriptionId = subscriptionId,
                    paymentTransactionId = paymentTransactionId,
                    type = (int) EsTransactionType.Charge
                })
                .GetCommand("SELECT EcInvoices.* \nFROM EcInvoices \nJOIN \n(SELECT DISTINCT\n\tInvoiceId\nFROM EcInvoiceItems\nJOIN EcTransactions  T ON T.Id = EcInvoiceItems.TransactionId\nJOIN  EcSubscriptions S ON S.Id = T.SubscriptionId AND S.UserId=T.UserId\nLEFT JOIN \n\t(SELECT ISNULL(S.ParentId, S.Id) as Id, S.UserId, max(T.Id) as TransactionId\n\tFROM EcTransactions  T\n\tJOIN  EcSubscriptions S ON S.Id = T.SubscriptionId AND S.UserId=T.UserId\n\tWHERE T.EndBalance <= 0 AND (@paymentTransactionId IS NULL OR T.Id < ISNULL(@paymentTransactionId, -1))\n\tGROUP BY ISNULL(S.ParentId, S.Id), S.UserId) ST\tON ST.Id=ISNULL(S.ParentId, S.Id) AND ST.UserId=S.UserId\nWHERE \nT.EndBalance > 0 \nAND T.Id > ISNULL(ST.TransactionId, -1)\nAND (@paymentTransactionId IS NULL OR T.Id < ISNULL(@paymentTransactionId, -1))\nAND T.TransactionType=@type\nAND T.UserId=@userId\nAND ISNULL(S.ParentId, S.Id)=@subscriptionId) T ON T.InvoiceId = EcInvoices.Id")
                .All<CoreEnterpriseServer.Base.Ecommerce.EcInvoice>(ConnectionString);
        }

        /// <summary>
        /// Tax line items for an invoice, produced by the GetEcInvoiceTaxItems procedure.
        /// </summary>
        public IEnumerable<TaxJarLineItem> GetInvoiceTaxItems(int userId, int invoiceId)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    userId = userId,
                    InvoiceId = invoiceId
                })
                .GetProcedureCommand("GetEcInvoiceTaxItems")
                .All<TaxJarLineItem>(ConnectionString);
        }

        /// <summary>
        /// Adds a tax amount to an invoice's total and unpaid amount and records it as a charge on
        /// the subscription. TaxAmount is set to the given value rather than added to. For example,
        /// Amount 100, UnpaidAmount 40 and taxes 8 give 108, 48 and a TaxAmount of 8.
        /// </summary>
        public void AddInvoiceTaxesAmount(int userId, int invoiceId, int subscriptionId, decimal taxesAmount)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    // The invoice is read with the connection string, not inside the open
                    // transaction.
                    var invoice = GetEcInvoice(userId, invoiceId);
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            Id = invoiceId,
                            UserId = userId,
                            Amount = invoice.Amount + taxesAmount,
                            UnpaidAmount = invoice.UnpaidAmount + taxesAmount,
                            TaxAmount = taxesAmount
                        })
                        .GetUpdateCommand("EcInvoices", "Id", "UserId")
                        .ExecuteNonQuery(transaction);

                    var ecItem = GetEcSubscription(userId, subscriptionId, transaction);
                    // The tax charge carries a comment with the invoice id and commits together
                    // with the invoice update.
                    SubscriptionAddCharge(ecItem, taxesAmount, $"Taxes for invoice {invoiceId}", transaction);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Loads one invoice by its id and user id.
        /// </summary>
        public CoreEnterpriseServer.Base.Ecommerce.EcInvoice GetEcInvoice(int userId, int invoiceId)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    UserId = userId,
                    Id = invoiceId
                })
                .GetSelectCommand("EcInvoices")
                .First<CoreEnterpriseServer.Base.Ecommerce.EcInvoice>(ConnectionString);
        }

        /// <summary>
        /// Invoice lines for display, produced by the GetEcInvoiceItems procedure.
        /// </summary>
        public IEnumerable<InvoiceItem> GetInvoiceItems(int userId, int invoiceId)
        {
            return new SqlCommandBuilder()
                .AddObject(new
                {
                    userId = userId,
                    InvoiceId = invoiceId
                })
                .GetProcedureCommand("GetEcInvoiceItems")
                .All<InvoiceItem>(ConnectionString);
        }
    }
}
