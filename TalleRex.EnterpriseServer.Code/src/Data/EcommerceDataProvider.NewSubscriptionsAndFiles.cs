/*
 * Builds tax line items for a new subscription and its add-ons, creates and rolls back
 * subscription rows, and stores and reads uploaded files kept as Base64 text. The two line-item
 * methods price the plan and each add-on through GetProductPrice, GetProduct and the price's
 * GetPrice. The surcharge variant also prorates from the start date to the next billing date,
 * using GetWholePricePeriodInMinutes as the divisor. NewSubscription writes a parent subscription,
 * then one child per package add-on, and on any exception calls DeleteSubscriptionById on every
 * row it created before rethrowing. The file methods each run their own queries against the Files
 * table and its referencing tables.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Data;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class EcommerceDataProvider : DataProviderBase
    {
        #region Subscription

        /// <summary>
        /// Get taxjar line items for new subscription, without setup fee.
        /// </summary>
        public List<TaxJarLineItem> GetNewSubscriptionPriceItems(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, int? subscriptionId)
        {
            // Every product and price lookup below passes this transaction, so the reads share one
            // repeatable-read snapshot and cannot see prices change partway through.
            using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
            var param = uow.Connection;
            using var trans = uow.Transaction;
            var lineItems = new List<TaxJarLineItem>();
            var amountExact = default(decimal);

            var price = GetProductPrice(priceId, trans);
            // The plan line is added only for a brand-new subscription. When an existing
            // subscription id is given, only the add-ons produce line items.
            if (subscriptionId == null)
            {
                //planId
                amountExact = price!.GetPrice(1, overridenPrice);
                // Zero or negative amounts produce no line item, so a free plan or add-on adds
                // nothing to the tax request.
                if (amountExact > 0)
                    lineItems.Add(new()
                    {
                        Id = planId,
                        Quantity = 1,
                        ProductTaxCode = GetProduct(price.PlanId, transaction: trans)!.TaxCategory,
                        UnitPrice = amountExact
                    });
            }

            foreach (var addon in addons)
            {
                var addonPlan = GetProduct(addon.PlanId, transaction: trans);
                // First throws if the add-on's PriceId is not among the product's prices, which
                // aborts the whole calculation.
                var tprice = addonPlan.Prices.First(o => o.PriceId == addon.PriceId);
                // GetPrice receives the quantity, any per-add-on override and the number of
                // private domains. The result is the total for all units, not a unit price.
                amountExact = tprice.GetPrice(addon.Qty, addon.OverridenPrice, addon.Domains?.Where(o => o.IsPrivate).Count() ?? 0);
                if (amountExact > 0)
                    lineItems.Add(new()
                    {
                        Id = addonPlan.PlanId,
                        Quantity = addon.Qty,
                        ProductTaxCode = addonPlan.TaxCategory,
                        UnitPrice = amountExact / addon.Qty
                    });
            }
            return lineItems;
        }

        public List<TaxJarLineItem> GetNewSubscriptionSurchargeItems(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, DateTime startBillingAt,
            int packageId, EcAddonInfo[] addons, int activeStatus, int? parentSubscriptionId)
        {
            using var uow = new UnitOfWork(ConnectionString, IsolationLevel.RepeatableRead);
            var param = uow.Connection;
            using var trans = uow.Transaction;
            var lineItems = new List<TaxJarLineItem>();
            decimal amountExact;
            decimal amountToPay;
            var invoicesCount = 0d;
            var billingAt = startBillingAt;
            // With a parent subscription, the add-on is billed up to the parent's next billing
            // date. Without one, a start date in the past is rolled forward by whole intervals
            // until it is after today.
            if (parentSubscriptionId > 0)
            {
                // A user with no transactions yet gets no surcharge items at all for an add-on on
                // an existing subscription.
                if (!IsExistsTransactionsForUser(userId, trans))
                    return lineItems;
                billingAt = GetEcSubscription(userId, parentSubscriptionId.Value).NextBillingAt;
            }
            else if (startBillingAt <= DateTime.Today)
            {
                var price = GetProductPrice(priceId, trans);
                while (billingAt <= DateTime.Today)
                {
                    // Only the call that matches the interval unit moves the date, because the
                    // other two add zero. For example, a start 65 days ago with a 30-day interval
                    // steps forward three times, leaving billingAt 25 days from today and
                    // invoicesCount at 3.
                    billingAt = billingAt.AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? price.Interval : 0)
                                        .AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? price.Interval : 0)
                                        .AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? price.Interval : 0);
                    invoicesCount++;
                }
            }
            // This is the span being charged now. It is zero when there is no parent and the start
            // date is in the future, because the loop never ran and billingAt still equals
            // startBillingAt.
            var minutesToPay = (billingAt - startBillingAt).TotalMinutes;

            if (parentSubscriptionId == null)
            {
                //planId
                var price = GetProductPrice(priceId, trans);
                // The divisor is the length of the single interval that ends at billingAt, so one
                // whole period of minutes is worth exactly one price.
                var wholeMinutes = GetWholePricePeriodInMinutes(billingAt, price);
                var product = GetProduct(price.PlanId, transaction: trans);

                var priceAmount = (double)price.GetPrice(1, overridenPrice);
                // Monthly prices with elapsed invoices are charged a flat count times the price,
                // which sidesteps months of different lengths. Other cases are prorated by
                // minutes. For example, a 7-day price of 10 with three elapsed weeks gives 21 days
                // over 7 days, times 10, which is 30.00.
                amountExact = price.IntervalUnit != PriceIntervalUnit.Month || invoicesCount == 0
                                ? (decimal)Math.Round(minutesToPay * priceAmount / wholeMinutes, 2) : (decimal)Math.Round(invoicesCount * priceAmount, 2);
                if (amountExact > 0)
                    lineItems.Add(new()
                    {
                        Id = price.PlanId,
                        Quantity = 1,
                        ProductTaxCode = product.TaxCategory,
                        UnitPrice = amountExact
                    });

                // An override object that carries a setup fee wins, otherwise the product's setup
                // fee is used. If both are null the fee is 0 and no setup line is added.
                amountExact = (overridenPrice?.SetupFee ?? product.SetupFee).GetValueOrDefault();
                if (amountExact > 0)
                    lineItems.Add(new TaxJarLineItem
                    {
                        Id = price.PlanId,
                        Quantity = 1,
                        ProductTaxCode = product.TaxCategorySetup,
                        UnitPrice = amountExact

                    });
            }

            // Null entries in the add-on array are skipped here. The add-on list is read in array
            // order, and each add-on gets its own product and price lookup.
            foreach (var addon in addons.Where(a => a != null))
            {
                var product = GetProduct(addon.PlanId, transaction: trans);
                var tprice = product.Prices.First(o => o.PriceId == addon.PriceId);

                var wholeMinutes = GetWholePricePeriodInMinutes(billingAt, tprice);
                var priceAmount = (double)tprice.GetPrice(addon.Qty, addon.OverridenPrice, addon.Domains?.Where(o => o.IsPrivate).Count() ?? 0);

                // An add-on whose minimum billing date is still in the future gets no recurring
                // charge now. Its setup fee below is still evaluated.
                if (addon.MinBillingAt == null || addon.MinBillingAt.Value.Date <= DateTime.Today)
                {
                    // This is the same flat-count-or-prorate choice as the plan. It uses the
                    // add-on price's own interval unit and shares the plan's invoicesCount and
                    // minutesToPay.
                    amountExact = tprice.IntervalUnit != PriceIntervalUnit.Month || invoicesCount == 0
                        ? (decimal)Math.Round(minutesToPay * priceAmount / wholeMinutes, 2)
                        : (decimal)Math.Round(invoicesCount * priceAmount, 2);
                    if (amountExact > 0)
                        lineItems.Add(new()
                        {
                            Id = tprice.PlanId,
                            Quantity = addon.Qty,
                            ProductTaxCode = product.TaxCategory,
                            UnitPrice = amountExact / addon.Qty
                        });
                }

                // The setup fee is taken in this order: the override's fee, then the product's
                // fee, then the product's transfer fee once per domain marked for transfer. For
                // example, two transfer domains with a fee of 12 give 24, but only when neither
                // setup fee is set.
                amountExact = addon.OverridenPrice?.SetupFee ?? product.SetupFee ?? addon.Domains?.Where(o => o.IsTransfer).Sum(o => product.DomainTransferFee.GetValueOrDefault()) ?? 0;
                if (amountExact > 0)
                    lineItems.Add(new TaxJarLineItem
                    {
                        Id = tprice.PlanId,
                        Quantity = 1,
                        ProductTaxCode = product.TaxCategorySetup,
                        UnitPrice = amountExact
                    });
            }
            return lineItems;
        }

        /// <summary>
        /// Steps back one interval from billingAt and returns the gap in minutes. Monthly and
        /// yearly periods therefore vary in length; a one-month step across a 28-day month gives
        /// 40320 minutes, while a 31-day month gives 44640.
        /// </summary>
        private double GetWholePricePeriodInMinutes(DateTime billingAt, ProductPrice price)
        {
            var returnDateTime = billingAt;

            var previousDate = billingAt.AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? -price.Interval : 0)
                                        .AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? -price.Interval : 0)
                                        .AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? -price.Interval : 0);

            return (returnDateTime - previousDate).TotalMinutes;
        }

        /// <summary>
        /// Create package subscriptions for new packages.
        /// </summary>
        public List<EcSavedSubscriptionInfo> NewSubscription(int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, int? paymentProfileId,
            DateTime startBillingAt, EcAddonInfo[] addons, int packageId, bool isNewPackage, int[] packageAddons, int[] newAddons, int activeStatus,
            int? parentSubscriptionId, EcSubscriptionBillingAddress address, ITaskManager taskManager, SecurityContext securityContext, Func<List<EcSavedSubscriptionInfo>, List<EcSavedSubscriptionInfo>> postAction)
        {
            // This list records every subscription created so far. The catch block relies on it to
            // know which rows to remove.
            var list = new List<EcSavedSubscriptionInfo>();

            try
            {
                var subId = 0;
                // A new package gets its own top-level subscription. An existing parent is reused,
                // and add-ons are attached to it instead.
                if (parentSubscriptionId == null)
                {
                    subId = CreateSubscription(new()
                    {
                        UserId = userId,
                        PackageId = packageId,
                        NextBillingAt = startBillingAt.Date,
                        PriceId = priceId,
                        PaymentProfileId = paymentProfileId
                    }, null, null, activeStatus, null, overriddenPrice);

                    list.Add(new EcSavedSubscriptionInfo
                    {
                        SubscriptionId = subId,
                        PackageId = packageId
                    });

                    // The override is saved only when it carries a value, after the subscription
                    // id exists to attach it to.
                    if (overriddenPrice?.HasValue == true)
                        SetOverriddenPrice(userId, subId, overriddenPrice, true, securityContext);

                    // A billing address is stored against the new subscription only when one is
                    // supplied. It is written outside any transaction, so it is removed only if
                    // later deletion covers that table.
                    if (address != null)
                        new SqlCommandBuilder()
                            .AddObject(new
                            {
                                userId,
                                subscriptionId = subId,
                                address.City,
                                address.Country,
                                address.State,
                                address.Street,
                                address.Zip,
                                address.Email
                            })
                            .GetInsertCommand("EcSubscriptionBillingAddresses")
                            .ExecuteNonQuery(ConnectionString, null);

                }
                else
                {
                    subId = parentSubscriptionId.Value;
                    // Add-ons on an existing parent inherit its next billing date, so they bill on
                    // the parent's cycle rather than the supplied start date.
                    startBillingAt = GetEcSubscription(userId, subId).NextBillingAt;
                    SetOverriddenPrice(userId, parentSubscriptionId.Value, overriddenPrice, false, securityContext);
                }

                // packageAddons and addons are read by the same index, so addons must hold at
                // least as many entries as packageAddons, and entry i of each must describe the
                // same add-on.
                for (var i = 0; i < packageAddons.Length; i++)
                {
                    // The count of private domains is passed separately from the ordered quantity
                    // when the child subscription is created.
                    var qty = addons[i].Domains?.Where(o => o.IsPrivate).Count() ?? 0;
                    var subscription = new Subscription
                    {
                        UserId = userId,
                        PackageId = packageId,
                        PackageAddonId = packageAddons[i],
                        ParentId = subId,
                        NextBillingAt = addons[i].MinBillingAt?.Date ?? startBillingAt.Date,
                        MinBillingAt = addons[i].MinBillingAt?.Date,
                        PriceId = addons[i].PriceId
                    };
                    var spId = CreateSubscription(subscription, addons[i].Qty, qty, activeStatus, addons[i].Domains, addons[i].OverridenPrice);

                    list.Add(new EcSavedSubscriptionInfo
                    {
                        SubscriptionId = spId,
                        PackageAddonId = packageAddons[i],
                        AddonInfo = addons[i]
                    });

                    if (addons[i].OverridenPrice?.HasValue == true)
                        SetOverriddenPrice(userId, spId, addons[i].OverridenPrice, true, securityContext);
                }
                // The caller's postAction decides the return value. When no postAction is given,
                // the method returns null even though subscriptions were created.
                return postAction?.Invoke(list);
            }
            catch
            {
                // Rows are removed highest id first. The false flag makes each deletion also
                // remove its transactions and invoices, not just mark the row.
                foreach (var item in list.OrderByDescending(o => o.SubscriptionId))
                {
                    DeleteSubscriptionById(userId, item.SubscriptionId, false, taskManager);
                }
                // The original exception is rethrown after cleanup, so callers still see the
                // failure.
                throw;
            }
        }

        /// <summary>
        /// Runs each stage in its own try block and only logs failures. A failed stage does not
        /// stop later ones, so a partial deletion can leave some rows behind.
        /// </summary>
        public void DeleteSubscriptionById(int userId, int id, bool paymentProcessed, ITaskManager taskManager)
        {
            try
            {
                new SqlCommandBuilder()
                    .AddObject(new
                    {
                        SubscriptionId = id
                    })
                    .GetDeleteCommand("EcSubscriptionsPackageData")
                    .ExecuteNonQuery(ConnectionString, null);
            }
            catch (Exception ex)
            {
                taskManager.WriteWarning($"Failed to delete EcSubscriptionsPackageData by SubscriptionId {id}: {ex}");
            }

            // Invoice items and payments are found through EcTransactions, so they must be deleted
            // before EcTransactions itself or the subquery would match nothing.
            if (!paymentProcessed)
                try
                {
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            SubscriptionId = id,
                            userId
                        })
                        .GetCommand("DELETE FROM EcInvoiceItems WHERE UserId = @userId AND TransactionId in (select id from EcTransactions where SubscriptionId=@SubscriptionId)")
                        .ExecuteNonQuery(ConnectionString, null);

                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            SubscriptionId = id,
                            userId
                        })
                        .GetCommand("DELETE FROM EcInvoicePayments WHERE UserId = @userId AND TransactionId in (select id from EcTransactions where SubscriptionId=@SubscriptionId)")
                        .ExecuteNonQuery(ConnectionString, null);
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            SubscriptionId = id,
                            userId
                        })
                        .GetDeleteCommand("EcInvoices")
                        .ExecuteNonQuery(ConnectionString, null);

                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            SubscriptionId = id,
                            userId
                        })
                        .GetDeleteCommand("EcTransactions")
                        .ExecuteNonQuery(ConnectionString, null);
                }
                catch (Exception ex)
                {
                    taskManager.WriteWarning($"Failed to delete EcTransactions by SubscriptionId {id}: {ex}");
                }

            try
            {
                // If no payment was processed, the subscription row is deleted outright. Otherwise
                // it is kept, and only its statusChanged time is updated, matched on id and
                // userId.
                if (!paymentProcessed)
                {
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            id,
                            userId
                        })
                        .GetDeleteCommand("EcSubscriptions")
                        .ExecuteNonQuery(ConnectionString, null);
                }
                else
                {
                    new SqlCommandBuilder()
                        .AddObject(new
                        {
                            id,
                            userId,
                            statusChanged = DateTime.Now
                        })
                        .GetUpdateCommand("EcSubscriptions", new[] { "id", "userId" })
                        .ExecuteNonQuery(ConnectionString, null);
                }
            }
            catch (Exception ex)
            {
                taskManager.WriteWarning($"Failed to delete EcSubscriptions by id {id}: {ex}");
            }
        }

        /// <summary>
        /// The two updates run as separate commands with no shared transaction. Each lowers its
        /// quantity by exactly one: the package add-on's total and this subscription's package
        /// data.
        /// </summary>
        public void DecreaseSubscriptionQuantity(int subscriptionId, int packageAddonId)
        {
            new SqlCommandBuilder()
                .AddObject(new
                {
                    packageAddonId
                })
                .GetCommand("UPDATE PackageAddons SET Quantity=Quantity-1 WHERE PackageAddonID=@packageAddonId")
                .ExecuteNonQuery(ConnectionString, null);

            new SqlCommandBuilder()
                .AddObject(new
                {
                    subscriptionId
                })
                .GetCommand("UPDATE EcSubscriptionsPackageData SET PackageAddonQuantity=PackageAddonQuantity-1 WHERE SubscriptionId=@subscriptionId")
                .ExecuteNonQuery(ConnectionString, null);
        }

     
        #region Files
        /// <summary>
        /// Inserts a file with base64 content and name. Returns the new identifier of the added file.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="ownerUserId">Optional owner user id; null for shared/admin files (e.g. product images).</param>
        /// <returns></returns>
        public int AddFile(BrilalinFileInfo file, int? ownerUserId = null)
        {
            // SCOPE_IDENTITY returns a numeric value that arrives as decimal, hence the cast
            // through decimal to int. A null owner is stored as DBNull.
            return (int)(decimal)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                "INSERT INTO Files (Base64, Name, OwnerUserId) VALUES(@Base64, @Name, @OwnerUserId);SELECT SCOPE_IDENTITY();",
                new Microsoft.Data.SqlClient.SqlParameter("@Base64", file.Base64),
                new Microsoft.Data.SqlClient.SqlParameter("@Name", file.Name),
                new Microsoft.Data.SqlClient.SqlParameter("@OwnerUserId", (object)ownerUserId ?? global::System.DBNull.Value));
        }

        /// <summary>Returns file access/ownership info, or null when the file does not exist.</summary>
        public FileAccessInfo? GetFileAccessInfo(int id)
        {
            FileAccessInfo? info;
            // The first query reads the owner and flags the file as a catalog image when any
            // product or product category uses it as ImageId. No row means the file does not
            // exist.
            using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT f.OwnerUserId,\r\n                         CASE WHEN EXISTS (SELECT 1 FROM EcProducts WHERE ImageId = @id)\r\n                                OR EXISTS (SELECT 1 FROM EcProductCategories WHERE ImageId = @id) THEN 1 ELSE 0 END AS IsCatalogImage\r\n                  FROM Files f WHERE f.FileId = @id",
                new Microsoft.Data.SqlClient.SqlParameter("@id", id)))
            {
                if (!reader.Read())
                    return null;
                info = new FileAccessInfo
                {
                    OwnerUserId = reader["OwnerUserId"] != global::System.DBNull.Value ? (int?)reader["OwnerUserId"] : null,
                    IsCatalogImage = (int)reader["IsCatalogImage"] == 1
                };
            }
            // UNION merges user ids from transaction attachments, payment profile attachments and
            // user thumbnail or photo columns, dropping duplicates. A user who references the file
            // in several places is therefore listed once.
            using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT UserId FROM EcTransactionAttachments WHERE FileId = @id\r\n                  UNION SELECT UserId FROM EcPaymentProfileTransactionAttachments WHERE FileId = @id\r\n                  UNION SELECT UserID FROM Users WHERE ThumbnailFileId = @id OR PhotoFileId = @id",
                new Microsoft.Data.SqlClient.SqlParameter("@id", id)))
            {
                while (reader.Read())
                {
                    info.ReferencingUserIds.Add((int)reader[0]);
                }
            }
            return info;
        }

        /// <summary>
        /// Returns the file with specified identifier.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BrilalinFileInfo GetFile(int id)
        {
            // A missing file returns null. A NULL Base64 or Name column comes back as an empty
            // string, because DBNull.ToString returns one.
            using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, "SELECT * FROM Files WHERE FileId=@id",
                new Microsoft.Data.SqlClient.SqlParameter("id", id)))
            {
                if (reader.Read())
                {
                    return new BrilalinFileInfo
                    {
                        FileId = id,
                        Base64 = reader["Base64"].ToString(),
                        Name = reader["Name"].ToString()
                    };
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the name of the file with the specified identifier.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetFileName(int id)
        {
            using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, "SELECT Name FROM Files WHERE FileId=@id",
                new Microsoft.Data.SqlClient.SqlParameter("id", id)))
            {
                if (reader.Read())
                {
                    return reader["Name"].ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the name and size of the file with the specified identifier.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BrilalinFileInfo GetFileNameSize(int id)
        {
            // The size is estimated from the Base64 text length in SQL integer arithmetic, without
            // reading the content. For example, a DATALENGTH of 400 gives 400*3/4 = 300.
            using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, "SELECT Name, DATALENGTH(Base64)*3/4 as Size FROM Files WHERE FileId=@id",
                new Microsoft.Data.SqlClient.SqlParameter("id", id)))
            {
                if (reader.Read())
                {
                    return new BrilalinFileInfo
                    {
                        FileId = id,
                        Name = reader["Name"].ToString(),
                        Size = Convert.ToInt32(reader["Size"])
                    };
                }
                return null;
            }
        }
        #endregion

        #endregion

    }
}
