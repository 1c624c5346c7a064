/*
 * Subscription changes and billing balances, read and written against SQL Server through
 * SqlCommandBuilder. Each public method that writes opens its own connection and transaction,
 * loads the stored subscription, and checks business rules that throw coded errors. It then writes
 * its updates and commits last, so a rule that throws leaves nothing applied.
 * ProcessSubscriptionSurcharge is the shared step that charges for a price or quantity change,
 * records invoice items and, for add-ons, stores the new quantity and checks the parent package's
 * quotas. Balances are sums of EcTransactions amounts, taken per subscription, across a main
 * subscription and its add-ons, or per user.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Base;

namespace TalleRex.EnterpriseServer
{
	public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
	{
		/// <summary>
		/// Runs inside the caller's transaction and does not commit. For an existing add-on,
		/// addonQuantity becomes the change from the stored quantity. For example, stored 3 and
		/// requested 5 gives 2, and a null request gives 1 - 3 = -2. For anything else it is the
		/// requested quantity, or 1.
		/// </summary>
		private void ProcessSubscriptionSurcharge(bool isNew, Subscription subscription, int? quantity, int? privateDomainsQuantity, int activeStatus, EcAddonDomainInfo[] domains, ProductOverriddenPrice overriddenPrice, SqlTransaction transaction)
		{
			var addonQuantity = quantity ?? 1;
			if (subscription.IsAddon() && !isNew)
			{
				addonQuantity = addonQuantity - GetPackageAddonQuantity(subscription.PackageAddonId.Value, transaction);

				// An add-on tied to a top-level-domain quota cannot change quantity, so any
				// nonzero difference throws -4122.
				if (addonQuantity != 0 && Code.Common.Singleton<DomainRegistrarDataProvider>.Inst.IsTopLevelDomainQuotaByPackageAddonId(subscription.PackageAddonId.Value))
					throw BusinessErrorCodes.Throw(-4122);
			}

			var price = GetProductPrice(subscription.PriceId, transaction);
			var product = GetProduct(price.PlanId, false, transaction);
			// A surcharge of zero writes no charge and no invoice item; otherwise the item runs
			// from now to the next billing date, with the quantity computed above.
			var surcharge = GetSubscriptionSurcharge(isNew, subscription, quantity, privateDomainsQuantity, activeStatus, overriddenPrice, transaction);
			if (surcharge != 0)
			{
				var transactionId = SubscriptionAddCharge(subscription, surcharge, null, transaction);
				new SqlCommandBuilder()
					.AddObject(new EcInvoiceItem
					{
						UserId = subscription.UserId,
						TransactionId = transactionId,
						Quantity = addonQuantity,
						Amount = surcharge,
						StartDateTime = DateTime.Now,
						EndDateTime = subscription.NextBillingAt,
						TaxCode = product.TaxCategory
					})
					.GetProcedureCommand("AddEcInvoiceItem")
					.ExecuteNonQuery(transaction);
			}
			if (isNew)
			{
				// The first non-null source wins: the overridden setup fee, then the product setup
				// fee, then one DomainTransferFee per domain marked as a transfer, else zero. With
				// no override, no product fee and two domains of which one is a transfer, the fee
				// is one DomainTransferFee.
				var setupSurcharge = overriddenPrice?.SetupFee ?? product.SetupFee ?? domains?.Where(o => o.IsTransfer).Sum(o => product.DomainTransferFee) ?? decimal.Zero;
				if (setupSurcharge != 0)
				{
					var transactionId = SubscriptionAddCharge(subscription, setupSurcharge, null, transaction);
					new SqlCommandBuilder()
						.AddObject(new EcInvoiceItem
						{
							UserId = subscription.UserId,
							TransactionId = transactionId,
							Quantity = 1,
							Amount = setupSurcharge,
							StartDateTime = DateTime.Now,
							Description = "Setup Fee.",
							TaxCode = product.TaxCategorySetup
						})
						.GetProcedureCommand("AddEcInvoiceItem")
						.ExecuteNonQuery(transaction);
				}
			}
			// Skipped when the add-on quantity did not change. Note that the raw quantity argument
			// is stored, not addonQuantity.
			if (subscription.IsAddon() && addonQuantity != 0)
			{
				new SqlCommandBuilder()
					.AddObject(new { quantity = quantity, subscription.PackageAddonId })
					.GetUpdateCommand("PackageAddons", nameof(subscription.PackageAddonId))
					.ExecuteNonQuery(transaction);
				// Quotas are checked on the parent of the add-on's package. Any quota that the new
				// quantity pushes over its limit throws -305, which rolls back everything done in
				// this transaction.
				var parentPackageId = new SqlCommandBuilder().AddObject(new { subscription.PackageId })
					.GetCommand("SELECT ParentPackageID FROM Packages WHERE PackageID = @PackageID")
					.ExecuteScalar<int>(transaction);

				if (new SqlCommandBuilder().AddObject(new { ParentPackageID = parentPackageId }).GetCommand("SELECT * FROM dbo.GetPackageExceedingQuotas(@ParentPackageID) WHERE QuotaValue > 0").Any(transaction))
					throw BusinessErrorCodes.Throw(-305);
			}
		}
		/// <summary>
		/// Uses RepeatableRead so that the rows read for the surcharge and checks cannot change
		/// before commit. The add-on pass runs only for a main subscription whose price id differs
		/// from the stored one.
		/// </summary>
		public void UpdateSubscription(IEcommerceController ecommerceController, Subscription subscription, int? quantity, int? privateDomainsQuantity, int activeStatus,bool sameBillingDates)
		{
			using (var connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				using (var transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					if (sameBillingDates && !subscription.IsAddon())
					{
						// The stored row is needed to detect a price change; the incoming object
						// already carries the new PriceId.
						var oldSubscription = GetEcSubscription(subscription.UserId, subscription.Id);
						if(oldSubscription.PriceId != subscription.PriceId)
						{
							// apply same billing date logic for the addons
							var addons = new SqlCommandBuilder()
								.AddObject(new { subscription.Id, ParentId = DBNull.Value })
								.GetSelectCommand("EcSubscriptions")
								.All<Subscription>(ConnectionString, transaction);
							// Despite its name, this is the price the subscription is moving to,
							// since subscription.PriceId already holds the new id.
							var oldProductPrice = GetProductPrice(subscription.PriceId);
							foreach (var addon in addons)
							{
								// Passing the add-on's stored quantities makes its quantity
								// difference zero. The top-level-domain check, the PackageAddons
								// write and the quota check are then skipped, and only a nonzero
								// surcharge is charged.
								ProcessSubscriptionSurcharge(
									false,
									addon,
									GetPackageAddonQuantity(addon.PackageAddonId.Value, transaction),
									GetPackageAddonPrivateDomainsQuantity(addon.PackageAddonId.Value, transaction),
									activeStatus,
									null,
									GetOverriddenPrice(addon.UserId, addon.Id, transaction),
									transaction
								);
								var productPrice = GetProductPrice(addon.PriceId);
								// Picks the price in the add-on's own plan that has the same
								// Interval and IntervalUnit as the main subscription's new price,
								// keeping the add-on on the same billing cycle.
								var newPrice = new SqlCommandBuilder()
									.AddObject(new { oldProductPrice.Interval, oldProductPrice.IntervalUnit, productPrice.PlanId })
									.GetSelectCommand("EcProductPrices")
									.First<ProductPrice>(ConnectionString, transaction);
								// The add-on's PriceId is replaced with the matching price found
								// above.
								new SqlCommandBuilder().AddObject(new
								{
									addon.Id,
									addon.UserId,
									newPrice.PriceId
								})
								.GetUpdateCommand("EcSubscriptions", "Id", "UserId")
								.ExecuteNonQuery(transaction);
							}
							// Receives the new price object and the previous price id.
							ecommerceController.SendSubscriptionTermChangedNotification(subscription.UserId, subscription.Id, oldProductPrice, oldSubscription.PriceId);
						}
					}
					// The main subscription is charged after its add-ons. The names passed with
					// the object are columns left out of the update, so parent links, package
					// links and billing dates stay as stored; add-ons also keep their payment
					// profile.
					ProcessSubscriptionSurcharge(false, subscription, quantity, privateDomainsQuantity, activeStatus, null, GetOverriddenPrice(subscription.UserId, subscription.Id, transaction), transaction);
					new SqlCommandBuilder()
						.AddObject(subscription, "ParentId", "PackageAddonId", "PackageId", "ArchivedAt", "CreatedAt", "NextBillingAt", "CanceledAt", "CancelAtEndOfPeriod", subscription.IsAddon() ? "PaymentProfileId" : null)
						.GetUpdateCommand("EcSubscriptions", "Id", "UserId")
						.ExecuteNonQuery(transaction);
					transaction.Commit();
				}
			}
		}
		/// <summary>
		/// Deletion is soft: the row gets an ArchivedAt time and stays in EcSubscriptions. The
		/// balance rule applies only to top-level subscriptions and sums across the whole family
		/// through GetTransactionsSum with whole set to true.
		/// </summary>
		public void DeleteSubscription(int userid, int id, Action action = null)
		{
			using (var connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				using (var transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					var sub = GetEcSubscription(userid, id, transaction);

                    // addons can only be deleted when the main subscription is deleted
                    if (!sub.PackageAddonId.HasValue && new SqlCommandBuilder().AddObject(new { sub.Id, ParentId = DBNull.Value, PackageAddonId = DBNotNull.Value }).GetSelectCommand("EcSubscriptions").Any(transaction))
                        throw BusinessErrorCodes.Throw(-4111);

					// you cannot delete subscription if transactions exsists.
					if (!sub.ParentId.HasValue && GetTransactionsSum(userid, id, true, transaction) != 0)
						throw BusinessErrorCodes.Throw(-4115);

                    // set archived date
                    new SqlCommandBuilder()
						.AddObject(new { UserId = userid, Id = id, ArchivedAt = DateTime.Now})
						.GetUpdateCommand("EcSubscriptions", "Id", "UserId")
						.ExecuteNonQuery(transaction);

					// The callback runs before commit, so if it throws, the archive date is rolled
					// back with everything else.
					if (action != null)
						action();

					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// Hard-deletes all ecommerce data for a user in dependency order. Attachments go before
		/// their transactions, and invoice items and payments before invoices. Subscription package
		/// and price data go before subscriptions, which go before payment profiles.
		/// </summary>
		public void DeleteAllSubscriptionsDataForUser(int userId)
		{
			using (var connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				using (var transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
				{
                    // delete all categories
                    var ecProductCategories = GetEcProductCategories(userId);
                    // Categories are removed one at a time through DeleteEcProductCategory before
                    // the table deletes below.
                    foreach (var ecProductCategory in ecProductCategories)
                    {
                        DeleteEcProductCategory(ecProductCategory.Id);
                    }

                    new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcPaymentProfileTransactionAttachments")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcPaymentProfileTransactions")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcCustomers")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcInvoiceItems")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcInvoicePayments")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcInvoices")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcTransactionAttachments")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcTransactions")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcInvoices")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcSubscriptionBillingAddresses")
						.ExecuteNonQuery(transaction);
					// These rows are keyed by SubscriptionId, not UserId, so they are matched
					// through the user's subscriptions. They must be deleted before
					// EcSubscriptions is emptied, because afterwards nothing links them to the
					// user.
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
						.GetDeleteCommand("EcSubscriptions")
						.ExecuteNonQuery(transaction);
					new SqlCommandBuilder()
						.AddObject(new { UserId = userId })
						.GetDeleteCommand("EcPaymentProfiles")
						.ExecuteNonQuery(transaction);
					transaction.Commit();
				}
			}
		}
		/// <summary>
		/// With whole false, only rows of the given subscription are summed. With whole true, the
		/// subscription is resolved to its top-level id through ISNULL(ParentId, Id), and rows of
		/// that id and of every subscription whose ParentId is that id are summed. For add-on 7
		/// under parent 5, this covers 5, 7 and every other child of 5.
		/// </summary>
		public decimal GetTransactionsSum(int userId, int subscriptionId, bool whole, SqlTransaction transaction = null, params EsTransactionType[] types)
		{
			// An empty types list adds no filter. Otherwise the enum values are written as
			// integers into an IN list, for example "AND TransactionType IN (1, 3)".
			var criteria1 = types.Length == 0 ? "" : "AND TransactionType IN (" + string.Join(", ", types.Select(o => ((int)o).ToString())) + ")";
			return new SqlCommandBuilder()
				.AddObject(new { userId, subscriptionId })
				.GetCommand(@"SELECT SUM(Amount) as val
                    FROM EcTransactions t
                    " + (whole ? @"JOIN EcSubscriptions s ON  s.Id = t.SubscriptionId AND s.UserId = t.UserId
                            JOIN (SELECT ISNULL(ParentId, Id) as Id FROM EcSubscriptions WHERE UserId = @userId AND Id=@subscriptionId) ps 
                                ON s.Id=ps.Id OR s.ParentId=ps.Id
                            WHERE " : " WHERE t.SubscriptionId=@subscriptionId AND ") + @"
                    t.UserId = @userId " + criteria1
				)
				.ExecuteScalar<decimal>(ConnectionString, transaction);
		}
		/// <summary>
		/// Returns the top-level subscription billed soonest among those neither archived, canceled
		/// nor set to cancel at the end of the period.
		/// </summary>
		public Subscription GetNextBillingSubscriptionForUser(int userId)
		{
			return new SqlCommandBuilder()
				.AddObject(new { userId })
				.GetCommand(@"SELECT * FROM EcSubscriptions
                    WHERE UserId  = @userId AND ParentId IS NULL
	                    AND ArchivedAt IS NULL 	AND CanceledAt IS NULL AND CancelAtEndOfPeriod = 0
                    ORDER BY NextBillingAt").First<Subscription>(ConnectionString);
		}
		/// <summary>
		/// Adds up the main price, at quantity 1 with its overridden price and no private domains,
		/// and each add-on's price at its stored quantities. It does this once per billing period
		/// from NextBillingAt until the date passes now. The transaction only groups the reads.
		/// </summary>
		public decimal GetNextBillingAmountForSubscription(Subscription subscription)
		{
			var total = decimal.Zero;
			using (var connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				using (var transaction = connection.BeginTransaction())
				{
					var price = GetProductPrice(subscription.PriceId, transaction);
					var addons = new SqlCommandBuilder()
					.AddObject(new { subscription.Id, ParentId = DBNull.Value })
					.GetSelectCommand("EcSubscriptions")
					.All<Subscription>(ConnectionString, transaction);
					// Only the main price's interval advances the date; add-ons are priced again
					// on each pass. Being a do-while, it counts at least one period even when
					// NextBillingAt is in the future.
					var nextDate = subscription.NextBillingAt;
					// also include all the subscriptions that should have been billed in the past,
					// because the system did not run for a certain period of time
					do
					{
						total += price.GetPrice(1, GetOverriddenPrice(subscription.UserId, subscription.Id, transaction), 0);
						foreach (var addon in addons)
						{
							var quantity = GetPackageAddonQuantity((int)addon.PackageAddonId, transaction);
							var privateDomainsQuantity = GetPackageAddonPrivateDomainsQuantity((int)addon.PackageAddonId, transaction);
							var addonPrice = GetProductPrice(addon.PriceId, transaction);
							total += addonPrice.GetPrice(quantity, GetOverriddenPrice(addon.UserId, addon.Id, transaction), privateDomainsQuantity);
						}
						// Only the part matching IntervalUnit is nonzero. For a monthly price due
						// two months and a day ago, the loop counts due dates at that time, a
						// month later and a day ago, then stops once the date lies in the future,
						// giving three periods.
						nextDate = nextDate.AddDays(price.IntervalUnit == PriceIntervalUnit.Day ? price.Interval : 0)
							.AddMonths(price.IntervalUnit == PriceIntervalUnit.Month ? price.Interval : 0)
							.AddYears(price.IntervalUnit == PriceIntervalUnit.Year ? price.Interval : 0);
					} while (nextDate <= DateTime.Now);
					transaction.Commit();
				}
				return total;
			}
		}
		/// <summary>
		/// The balance is the sum of every transaction amount for the user, across all
		/// subscriptions.
		/// </summary>
		public decimal GetCurrentBalanceForUser(int userId, SqlTransaction transaction = null)
		{
			return new SqlCommandBuilder()
				.AddObject(new { userId })
				.GetCommand(@"
                    SELECT SUM(Amount) as val
                    FROM EcTransactions t
                    WHERE t.UserId = @userId")
				.ExecuteScalar<decimal>(ConnectionString, transaction);
		}
		/// <summary>
		/// An add-on cannot be set back to renew while its parent is live but canceled or
		/// cancelling; that throws -4113. Setting the flag on an add-on is always allowed.
		/// </summary>
		public void SetSubscriptionCancelAtEndOfPeriod(int userId, int id, bool atEndOfPeriod)
		{
			using (var connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				using (var transaction = connection.BeginTransaction())
				{
					var subscription = GetEcSubscription(userId, id, transaction);
					if (subscription.ParentId != null && !atEndOfPeriod && new SqlCommandBuilder()
                            .AddObject(new { Id = subscription.ParentId })
                            .GetCommand("SELECT * FROM EcSubscriptions WHERE Id=@Id AND  ArchivedAt IS NULL AND (CancelAtEndOfPeriod = 1 OR CanceledAt IS NOT NULL)")
                            .Any(transaction))
                        throw BusinessErrorCodes.Throw(-4113);

					// For a main subscription, the flag is first copied to its add-ons that are
					// neither archived nor canceled; the null-valued columns are part of the
					// match.
					if(subscription.ParentId == null)
						new SqlCommandBuilder()
							.AddObject(new { UserId = userId, ParentId = subscription.Id, ArchivedAt = DBNull.Value, CanceledAt = DBNull.Value, CancelAtEndOfPeriod = atEndOfPeriod, })
							.GetUpdateCommand("EcSubscriptions", "userId", "ParentId", "ArchivedAt", "CanceledAt")
							.ExecuteNonQuery(ConnectionString, transaction);

					new SqlCommandBuilder()
						.AddObject(new { userId, id, CancelAtEndOfPeriod = atEndOfPeriod })
						.GetUpdateCommand("EcSubscriptions", "userId", "id")
						.ExecuteNonQuery(ConnectionString, transaction);

					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// Reactivation is refused with -4113 for an add-on whose live parent is canceled or
		/// cancelling. The payment profile is replaced only for main subscriptions, while add-ons
		/// get their quantity written to PackageAddons.
		/// </summary>
		public void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt, int activeStatus)
		{
			using (var connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				using (var transaction = connection.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					var subscription = GetEcSubscription(userId, id, transaction);

                    if (subscription.ParentId != null && new SqlCommandBuilder()
                        .AddObject(new { Id = subscription.ParentId })
                        .GetCommand("SELECT * FROM EcSubscriptions WHERE Id=@Id AND  ArchivedAt IS NULL AND (CancelAtEndOfPeriod = 1 OR CanceledAt IS NOT NULL)")
                        .Any(transaction))
                        throw BusinessErrorCodes.Throw(-4113);

                    subscription.PriceId = priceId;
					if (!subscription.IsAddon())
						subscription.PaymentProfileId = paymentProfileId;
					new SqlCommandBuilder()
						.AddObject(new { subscription.Id, subscription.UserId, subscription.PriceId, subscription.PaymentProfileId }, subscription.IsAddon() ? "PaymentProfileId" : null)
						.GetUpdateCommand("EcSubscriptions", "Id", "UserId")
						.ExecuteNonQuery(transaction);
					if (subscription.IsAddon())
					{
						new SqlCommandBuilder()
							.AddObject(new { quantity = quantity, subscription.PackageAddonId })
							.GetUpdateCommand("PackageAddons", nameof(subscription.PackageAddonId))
							.ExecuteNonQuery(transaction);
					}

					// The surcharge and the family balance are read before the cancel fields and
					// billing date are reset. The balance is also read before any new charge, so
					// the zero-amount SubscriptionEvent transaction records it unchanged as both
					// start and end.
					var surcharge = GetReactivationSurcharge(userId, id, subscription.PriceId, nextBillingAt, activeStatus, transaction);
					var sum = GetTransactionsSum(userId, id, true, transaction);

					new SqlCommandBuilder()
						.AddObject(new { userId, id, CancelAtEndOfPeriod = false, CanceledAt = DBNull.Value, NextBillingAt = nextBillingAt })
						.GetUpdateCommand("EcSubscriptions", "userId", "Id")
						.ExecuteNonQuery(transaction);

					// The package, or package add-on, is set to the given active status in the
					// same transaction.
					UpdatePackageStatus(subscription.PackageId, subscription.PackageAddonId, activeStatus, transaction);
					CreateTransaction(new EsTransaction { SubscriptionId = id, UserId = userId, Amount = 0, StartBalance = sum, EndBalance = sum, TransactionType = EsTransactionType.SubscriptionEvent, Comment = null }, transaction);

					// Only a positive surcharge is charged; zero or negative values add no
					// transaction.
					if (surcharge > 0)
						SubscriptionAddCharge(subscription, surcharge, null, transaction);
					transaction.Commit();
				}
			}
		}
	}
}
