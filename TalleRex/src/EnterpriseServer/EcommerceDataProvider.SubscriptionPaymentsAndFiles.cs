/*
 * Records payments and balance adjustments against a subscription, prices new plans and addons as
 * tax line items, creates subscriptions and removes them again on failure, and stores files as
 * base64 text. The payment and adjustment methods read the running balance with GetTransactionsSum
 * inside a database transaction and then write a transaction row whose StartBalance and EndBalance
 * bracket the amount. NewSubscription creates the parent plan first and then one addon
 * subscription per package addon, with ParentId set to the plan. If any step throws, it passes
 * every record created so far to DeleteSubscriptionById.
 */
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.Core.Common.Providers.Base.Ecommerce;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce.Invoice;
using TalleRex.CoreEnterpriseServer.Base.Attachment;

namespace TalleRex.EnterpriseServer
{
	public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
	{
		/// <summary>
		/// Creates one transaction row for the payment, then splits it over invoices. Each
		/// EcInvoicePayments row is linked to the new transaction through the id that the creation
		/// step returns.
		/// </summary>
		public void ProcessEcSubscriptionOfflinePayment(IEcommerceController ecommerceController, int userId, int subscriptionId,
			int? paymentProfileId, decimal amount, List<EcInvoicePayments> invoiceAmount, string comment,
			int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();
				// RepeatableRead keeps the balance rows read here unchanged until commit, so
				// StartBalance still matches when the new row is written.
				using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					// Example: a balance of 100 and an amount of 25 give StartBalance 100 and
					// EndBalance 125.
					var balance = this.GetTransactionsSum(userId, subscriptionId, true, transaction);

					var transactionDetails = new EsTransaction
					{
						SubscriptionId = subscriptionId,
						PaymentProfileId = paymentProfileId,
						UserId = userId,
						Amount = amount,
						StartBalance = balance,
						EndBalance = balance + amount,
						TransactionType = transactionType,
						Comment = comment,
						AttachmentId = attachmentId,
						CheckNumber = checkNumber
					};



					// With a payment profile and offlineMode false, the controller creates the
					// transaction. Otherwise this provider inserts it inside the local
					// transaction.
					var createPaymentResult =
						paymentProfileId != null && !offlineMode
							? ecommerceController.CreateTransaction(transactionDetails)
							: this.CreateTransaction(transactionDetails, transaction);

					// For each allocation, a payment link is inserted and the invoice's
					// UnpaidAmount is lowered. The new value is computed from the amount read, not
					// decremented in SQL. Example: unpaid 80 with an allocation of 30 is stored as
					// 50.
					foreach (var invoiceAmountRecord in invoiceAmount)
					{
						var invoice = this.GetEcInvoice(userId, invoiceAmountRecord.InvoiceId);
						new SqlCommandBuilder()
							.AddObject(new
							{
								userId = userId,
								invoiceId = invoice.Id,
								TransactionId = createPaymentResult,
								Amount = invoiceAmountRecord.Amount
							})
							.GetInsertCommand("EcInvoicePayments")
							.ExecuteNonQuery(ConnectionString, transaction);

						new SqlCommandBuilder()
							.AddObject(new
							{
								id = invoice.Id,
								unpaidAmount = invoice.UnpaidAmount - invoiceAmountRecord.Amount
							})
							.GetUpdateCommand("EcInvoices", "Id")
							.ExecuteNonQuery(ConnectionString, transaction);
					}

					// Nothing is kept unless this line is reached, because disposing an
					// uncommitted SqlTransaction rolls it back.
					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// Records a manual balance change. The sign of amount picks the type: -10 becomes a
		/// Withdrawal, and 0 or any positive value becomes a Deposit.
		/// </summary>
		public void AdjustSubscriptionBalance(int userId, int subscriptionId, decimal amount, string comment,
			int[] attachmentId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();
				using (var transaction = conn.BeginTransaction(IsolationLevel.Serializable))
				{
					var balance = this.GetTransactionsSum(userId, subscriptionId, true, transaction);

					this.CreateTransaction(
						new EsTransaction
						{
							SubscriptionId = subscriptionId,
							UserId = userId,
							Amount = amount,
							StartBalance = balance,
							EndBalance = balance + amount,
							TransactionType = amount < 0 ? EsTransactionType.Withdrawal : EsTransactionType.Deposit,
							Comment = comment,
							AttachmentId = attachmentId
						},
						transaction);
					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// Returns one full-period price line for the plan and one for each addon, with no
		/// proration. Lines whose price is zero or negative are left out.
		/// </summary>
		public List<TaxJarLineItem> GetNewSubscriptionPriceItems(int userId, int planId, int priceId,
			ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, int? subscriptionId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();

				using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					var result = new List<TaxJarLineItem>();
					decimal priceWithSurcharge = 0;

					var price = GetProductPrice(priceId, transaction);

					// The plan line is priced only for a new subscription. When subscriptionId is
					// given, only addon lines are returned.
					if (!subscriptionId.HasValue)
					{
						priceWithSurcharge = price.GetPrice(1, overridenPrice);

						if (priceWithSurcharge > 0)
							result.Add(new TaxJarLineItem
							{
								Id = planId,
								Quantity = 1,
								ProductTaxCode = GetProduct(price.PlanId, false, transaction).TaxCategory,
								UnitPrice = priceWithSurcharge
							});
					}


					foreach (var addon in addons)
					{
						var product = GetProduct(addon.PlanId, false, transaction);

						// First throws InvalidOperationException if the product has no price with
						// the addon's PriceId.
						var productPrice = product.Prices.First(o => o.PriceId == addon.PriceId);

						// GetPrice returns the total for the whole quantity, so UnitPrice divides
						// it back by Qty. Example: a total of 30 for Qty 3 gives UnitPrice 10.
						priceWithSurcharge =
						productPrice.GetPrice(addon.Qty, addon.OverridenPrice, addon.Domains?.Count(o => o.IsPrivate) ?? 0);

						if (priceWithSurcharge > 0)
							result.Add(new TaxJarLineItem
							{
								Id = product.PlanId,
								Quantity = addon.Qty,
								ProductTaxCode = product.TaxCategory,
								UnitPrice = priceWithSurcharge / addon.Qty
							});
					}

					return result;
				}
			}
		}

		/// <summary>
		/// Returns prorated charges for the time from today until nextBillingAt, plus a setup fee
		/// line for the plan and for each addon, for tax calculation.
		/// </summary>
		public List<TaxJarLineItem> GetNewSubscriptionSurchargeItems(int userId, int planId, int priceId,
			ProductOverriddenPrice overridenPrice, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int activeStatus, int? subscriptionId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();

				using (var transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					var result = new List<TaxJarLineItem>();
					decimal priceWithSurcharge = 0;

					// Counted in minutes from midnight today, because DateTime.Today has no time
					// part.
					var dateDiff = (nextBillingAt - DateTime.Today).TotalMinutes;

					if (!subscriptionId.HasValue)
					{
						var priceBase = GetProductPrice(priceId, transaction);
						// Length in minutes of one billing interval that ends at nextBillingAt,
						// found by stepping back Interval units of the price's IntervalUnit.
						var intervalAplitude =
						(nextBillingAt - nextBillingAt.AddDays(priceBase.IntervalUnit == PriceIntervalUnit.Day ? -priceBase.Interval : 0).AddMonths(
						priceBase.IntervalUnit == PriceIntervalUnit.Month ? -priceBase.Interval : 0).AddYears(
						priceBase.IntervalUnit == PriceIntervalUnit.Year ? -priceBase.Interval : 0)).TotalMinutes;

						var product = GetProduct(priceBase.PlanId, false, transaction);

						// Prorated price = remaining minutes × full price ÷ interval minutes,
						// rounded to 2 places. Example: a 30-day interval is 43200 minutes. With
						// 15 days left (21600 minutes) and a price of 60, the charge is 30.00.
						priceWithSurcharge = (decimal)(Math.Round(dateDiff * (double)priceBase.GetPrice(1, overridenPrice) / intervalAplitude, 2));

						if (priceWithSurcharge > 0)
							result.Add(new TaxJarLineItem
							{
								Id = priceBase.PlanId,
								Quantity = 1,
								ProductTaxCode = product.TaxCategory,
								UnitPrice = priceWithSurcharge
							});

						// Precedence: the override's SetupFee, then the product's SetupFee, then
						// 0. An override whose SetupFee is null still falls through to the
						// product.
						priceWithSurcharge = overridenPrice?.SetupFee ?? product.SetupFee ?? 0;
						if (priceWithSurcharge > 0)
							result.Add(new TaxJarLineItem
							{
								Id = priceBase.PlanId,
								Quantity = 1,
								ProductTaxCode = product.TaxCategorySetup,
								UnitPrice = priceWithSurcharge
							});
					}
				
					// Null entries in addons are skipped.
					foreach (var addon in addons.Where(a=>a!=null))
					{
						var product = GetProduct(addon.PlanId, false, transaction);

						var productPrice = product.Prices.First(o => o.PriceId == addon.PriceId);

						var intervalAplitude =
							(nextBillingAt - nextBillingAt.AddDays(productPrice.IntervalUnit == PriceIntervalUnit.Day ? -productPrice.Interval : 0).AddMonths(
								productPrice.IntervalUnit == PriceIntervalUnit.Month ? -productPrice.Interval : 0).AddYears(
									productPrice.IntervalUnit == PriceIntervalUnit.Year ? -productPrice.Interval : 0)).TotalMinutes;

						priceWithSurcharge = (decimal)Math.Round(dateDiff * (double)productPrice.GetPrice(addon.Qty, addon.OverridenPrice,
											 	addon.Domains?.Count(o => o.IsPrivate) ?? 0) / intervalAplitude, 2);
						if (priceWithSurcharge > 0)
							result.Add(new TaxJarLineItem
							{
								Id = productPrice.PlanId,
								Quantity = addon.Qty,
								ProductTaxCode = product.TaxCategory,
								UnitPrice = priceWithSurcharge / addon.Qty
							});

						// Precedence: the override's SetupFee, then the product's SetupFee, then
						// DomainTransferFee summed over the domains marked IsTransfer. Example:
						// two transfer domains with a fee of 15 give 30.
						priceWithSurcharge = addon.OverridenPrice?.SetupFee ?? (product.SetupFee ?? (addon.Domains?.Sum(o => o.IsTransfer ? (product.DomainTransferFee ?? 0) : 0) ?? 0));
						if (priceWithSurcharge > 0)
							result.Add(new TaxJarLineItem
							{
								Id = productPrice.PlanId,
								Quantity = 1,
								ProductTaxCode = product.TaxCategorySetup,
								UnitPrice = priceWithSurcharge
							});
					}

					return result;
				}
			}
		}

		/// <summary>
		/// Creates the plan subscription, or reuses subscriptionId, and then one child subscription
		/// per package addon. It returns whatever postAction returns, or null when postAction is
		/// null. On any exception it deletes what it created and rethrows.
		/// </summary>
		public List<EcSavedSubscriptionInfo> NewSubscription(
			int userId,
			int planId,
			int priceId,
			ProductOverriddenPrice overriddenPrice,
			int? paymentProfileId,
			DateTime nextBillingAt,
			EcAddonInfo[] addons,
			int packageId,
			bool isNewPackage,
			int[] packageAddons,
			int[] newAddons,
			int activeStatus,
			int? subscriptionId,
			EcSubscriptionBillingAddress address,
			Lazy<ITaskManager> taskManager,
			Lazy<SecurityContext> securityContext,
			Func<List<EcSavedSubscriptionInfo>, List<EcSavedSubscriptionInfo>> postAction
			)
		{
			List<EcSavedSubscriptionInfo> result = new List<EcSavedSubscriptionInfo>();
			try
			{
				var idPlan = 0;

				if (!subscriptionId.HasValue)
				{
					idPlan = CreateSubscription(new Subscription()
						{
							UserId = userId,
							PackageId = packageId,
							NextBillingAt = nextBillingAt.Date,
							PriceId = priceId,
							PaymentProfileId = paymentProfileId
						}
						, activeStatus: activeStatus, isNewPackage: isNewPackage, overridenPrice: overriddenPrice);
					// Each record added here becomes a deletion target if a later step throws.
					result.Add(new EcSavedSubscriptionInfo { SubscriptionId = idPlan, PackageId = packageId });

					if (overriddenPrice?.HasValue == true)
					{
						this.SetOverriddenPrice(userId, idPlan, overriddenPrice, true, securityContext);
					}

					// The billing address is written with its own command, outside any
					// transaction.
					if (address != null)
					{
						new SqlCommandBuilder()
							.AddObject(new
							{
								UserId = userId,
								SubscriptionId = idPlan,
								address.City,
								address.Country,
								address.State,
								address.Street,
								address.Zip,
								address.Email,
							})
							.GetInsertCommand("EcSubscriptionBillingAddresses")
							.ExecuteNonQuery(ConnectionString);
					}
				}
				else
				{
					idPlan = subscriptionId.Value;
					// For an existing subscription the override is passed through with the flag
					// false, even when it is null.
					this.SetOverriddenPrice(userId, subscriptionId.Value, overriddenPrice, false, securityContext);
				}

				// save adds
				for (var i = 0; i < packageAddons.Length; i++)
				{
					var isNewAddon = newAddons.Contains(packageAddons[i]);
					// The count of private domains is passed as domainQty.
					var qty = addons[i].Domains?.Count(o => o.IsPrivate) ?? 0;

					var idAddon = this.CreateSubscription(new Subscription()
					{
						UserId = userId,
						PackageId = packageId,
						PackageAddonId = packageAddons[i],
						ParentId = idPlan,
						NextBillingAt = nextBillingAt,
						PriceId = addons[i].PriceId
					}, guestNumber: addons[i].Qty,
						domainQty: qty,
						activeStatus: activeStatus,
						isNewAddon: isNewAddon,
						domains: addons[i].Domains,
						overridenPrice: addons[i].OverridenPrice);

					result.Add(new EcSavedSubscriptionInfo { SubscriptionId = idAddon, PackageAddonId = packageAddons[i], AddonInfo = addons[i] });

					if (addons[i].OverridenPrice?.HasValue ?? false)
					{
						this.SetOverriddenPrice(userId, idAddon, addons[i].OverridenPrice, true, securityContext);
					}
				}

				if (postAction != null)
					return postAction(result);
				return null;
			}
			catch
			{
				// Deletes the created records, highest SubscriptionId first, with paymentProcessed
				// false. The throw then rethrows the original exception with its stack trace kept.
				foreach (var item in result.OrderByDescending(o => o.SubscriptionId))
				{
					this.DeleteSubscriptionById(userId, item.SubscriptionId, false, taskManager);
				}
				throw;
			}
		}
		
		/// <summary>
		/// Every step has its own try block. A failure is logged as a warning through taskManager
		/// and does not stop the later steps. When paymentProcessed is true, transactions and
		/// invoices are kept and the subscription is marked Cancelled instead of being deleted.
		/// </summary>
		public void DeleteSubscriptionById(int userId, int id, bool paymentProcessed, Lazy<ITaskManager> taskManager)
		{
			try
			{
				new SqlCommandBuilder()
					.AddObject(new
					{
						SubscriptionId = id
					})
					.GetDeleteCommand("EcSubscriptionsPackageData")
					.ExecuteNonQuery(ConnectionString);
			}
			catch(Exception ex)
			{
				taskManager.Value.WriteWarning($"Failed to delete EcSubscriptionsPackageData by SubscriptionId {id}: {ex}");
			}
			if (paymentProcessed == false)
			{
				try
				{
					// Invoice items and payments that point at this subscription's transactions
					// are removed before the EcInvoices and EcTransactions rows themselves.
					new SqlCommandBuilder()
						.AddObject(new
						{
							SubscriptionId = id,
							userId = userId
						})
						.GetCommand("DELETE FROM EcInvoiceItems WHERE UserId = @userId AND TransactionId in (select id from EcTransactions where SubscriptionId=@SubscriptionId)")
						.ExecuteNonQuery(ConnectionString);

					new SqlCommandBuilder()
						.AddObject(new
						{
							SubscriptionId = id,
							userId = userId
						})
						.GetCommand("DELETE FROM EcInvoicePayments WHERE UserId = @userId AND TransactionId in (select id from EcTransactions where SubscriptionId=@SubscriptionId)")
						.ExecuteNonQuery(ConnectionString);

					new SqlCommandBuilder()
						.AddObject(new
						{
							SubscriptionId = id,
							userId = userId
						})
						.GetDeleteCommand("EcInvoices")
						.ExecuteNonQuery(ConnectionString);

					new SqlCommandBuilder()
						.AddObject(new
						{
							SubscriptionId = id,
							userId = userId
						})
						.GetDeleteCommand("EcTransactions")
						.ExecuteNonQuery(ConnectionString);
				}
				catch (Exception ex)
				{
					taskManager.Value.WriteWarning($"Failed to delete EcTransactions by SubscriptionId {id}: {ex}");
				}
			}

			try
			{
				if (paymentProcessed == false)
				{
					new SqlCommandBuilder()
						.AddObject(new
						{
							id = id,
							userId = userId
						})
						.GetDeleteCommand("EcSubscriptions")
						.ExecuteNonQuery(ConnectionString);
				}
				else
				{
					// Updates the row keyed on both id and userId, setting Cancelled to the local
					// time.
					new SqlCommandBuilder()
						.AddObject(new
						{
							id = id,
							userId = userId,
							Cancelled = DateTime.Now
						})
						.GetUpdateCommand("EcSubscriptions", "id", "userId")
						.ExecuteNonQuery(ConnectionString);
				}
			}
			catch(Exception ex)
			{
				taskManager.Value.WriteWarning($"Failed to delete EcSubscriptions by id {id}: {ex}");
			}
		}

		/// <summary>
		/// Lowers by one both the package addon's Quantity and this subscription's
		/// PackageAddonQuantity, using two separate commands outside a transaction.
		/// </summary>
		public void DecreaseSubscriptionQuantity(int subscriptionId, int packageAddonId)
		{
			new SqlCommandBuilder()
				.AddObject(new { packageAddonId })
				.GetCommand("UPDATE PackageAddons SET Quantity=Quantity-1 WHERE PackageAddonID=@packageAddonId")
				.ExecuteNonQuery(ConnectionString);
			new SqlCommandBuilder()
				.AddObject(new { subscriptionId })
				.GetCommand("UPDATE EcSubscriptionsPackageData SET PackageAddonQuantity=PackageAddonQuantity-1 WHERE SubscriptionId=@subscriptionId")
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// SCOPE_IDENTITY() returns a numeric value, which ADO.NET gives back as decimal. It has to
		/// be unboxed as decimal before it can be converted to int.
		/// </summary>
		public int AddFile(BrilalinFileInfo file) => (int)(decimal)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, @"INSERT INTO Files (Base64, Name) VALUES(@Base64, @Name);SELECT SCOPE_IDENTITY();",
						new SqlParameter("@Base64", file.Base64),
						new SqlParameter("@Name", file.Name));
		/// <summary>
		/// Returns null when no row has this FileId. A DBNull column becomes an empty string
		/// through ToString.
		/// </summary>
		public BrilalinFileInfo GetFile(int id)
		{
			using (var dr = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, @"SELECT * FROM Files WHERE FileId=@id", new SqlParameter("id", id)))
			{
				if (dr.Read())
				{
					return new BrilalinFileInfo()
					{
						FileId = id,
						Base64 = dr["Base64"].ToString(),
						Name = dr["Name"].ToString()
					};
				}
				return null;
			}
		}
		/// <summary>
		/// Reads only the Name column. It returns null when no row has this FileId.
		/// </summary>
		public string GetFileName(int id)
		{
			using (var dr = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, @"SELECT Name FROM Files WHERE FileId=@id", new SqlParameter("id", id)))
			{
				if (dr.Read())
				{
					return dr["Name"].ToString();
				}
				return null;
			}
		}
	}
}
