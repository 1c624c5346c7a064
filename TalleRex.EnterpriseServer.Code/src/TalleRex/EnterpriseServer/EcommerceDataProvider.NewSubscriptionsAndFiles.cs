/*
 * Prices and stores new subscriptions for a package and its addons, and keeps files as Base64 text
 * in a Files table. GetNewSubscriptionSurchargeItems prorates each price over the time left until
 * the next billing date and turns it, plus any setup fee, into tax line items. NewSubscription
 * creates the parent subscription unless an existing one is given, then one child per addon; if
 * anything throws, it removes each subscription it created through DeleteSubscriptionById.
 * DeleteSubscriptionById runs each delete step in its own try block, so a failing step only logs a
 * warning.
 */
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Providers.Ecommerce;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.ApplicationBlocks.Data;

namespace TalleRex.EnterpriseServer
{
	public partial class EcommerceDataProvider : DataProviderBase<EcommerceDataProvider>
	{
		public List<TaxJarLineItem> GetNewSubscriptionSurchargeItems(
			int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice,
			DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int activeStatus, int? subscriptionId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Open();
				using (var tran = conn.BeginTransaction(IsolationLevel.RepeatableRead))
				{
					var result = new List<TaxJarLineItem>();
					var amount = 0m;
					// Despite its name, this holds minutes, measured from midnight today, so it
					// has the same unit as cycleDays below.
					var daysLeft = (nextBillingAt - DateTime.Today).TotalMinutes;
					// Only a new package charges the plan itself; when adding to an existing
					// subscription, only the addons are priced.
					if (!subscriptionId.HasValue) //new package
					{
						var price = GetProductPrice(priceId, tran);
						var intervalUnit = price.IntervalUnit;
						// Only one of the three calls moves the date back by the interval, and the
						// others add zero, so the cycle length follows the calendar. For a
						// one-month price ending on a date in May, the cycle is April's 30 days,
						// 43200 minutes.
						var cycleDays = (nextBillingAt - nextBillingAt.AddDays(intervalUnit == PriceIntervalUnit.Day ? -price.Interval : 0)
										 .AddMonths(intervalUnit == PriceIntervalUnit.Month ? -price.Interval : 0)
										 .AddYears(intervalUnit == PriceIntervalUnit.Year ? -price.Interval : 0)).TotalMinutes;

						var product = GetProduct(price.PlanId, false, tran);
						// The price for quantity 1 is scaled by the share of the cycle still left
						// and rounded to cents. With a 30.00 price, 21600 of 43200 minutes gives
						// 15.00.
						amount = (decimal)Math.Round(daysLeft * (double)price.GetPrice(1, overridenPrice: overridenPrice) / cycleDays, 2);
						// A zero or negative amount, for example when nextBillingAt is already
						// past, adds no line.
						if (amount > 0)
						{
							result.Add(new TaxJarLineItem
							{
								Id = price.PlanId,
								Quantity = 1,
								ProductTaxCode = product.TaxCategory,
								UnitPrice = amount
							});
						}

						// An overridden setup fee wins over the product's own; if neither is set,
						// no setup line is added.
						var setupFee = overridenPrice?.SetupFee ?? product.SetupFee ?? 0;
						if (setupFee > 0)
						{
							result.Add(new TaxJarLineItem
							{
								Id = price.PlanId,
								Quantity = 1,
								ProductTaxCode = product.TaxCategorySetup,
								UnitPrice = setupFee
							});
						}
					}

					// Null entries are skipped; First throws if the product has no price with the
					// addon's PriceId.
					foreach (EcAddonInfo addon in addons.Where(a => a != null))
					{
						var product = GetProduct(addon.PlanId, false, tran);
						var price = product.Prices.First(o => o.PriceId == addon.PriceId);

						var intervalUnit = price.IntervalUnit;
						var cycleDays = (nextBillingAt - nextBillingAt.AddDays(intervalUnit == PriceIntervalUnit.Day ? -price.Interval : 0)
										 .AddMonths(intervalUnit == PriceIntervalUnit.Month ? -price.Interval : 0)
										 .AddYears(intervalUnit == PriceIntervalUnit.Year ? -price.Interval : 0)).TotalMinutes;

						// Prorates the price for the whole addon quantity, with the count of
						// private domains passed to the price calculation.
						amount = (decimal)Math.Round(daysLeft * (double)price.GetPrice(addon.Qty, overridenPrice: addon.OverridenPrice, numOfPrivateDomains: addon.Domains?.Count(o => o.IsPrivate) ?? 0)
													 / cycleDays, 2);
						if (amount > 0)
						{
							// Dividing by Qty keeps Quantity times UnitPrice equal to the prorated
							// amount: 10.00 for 4 units gives 2.50 each.
							result.Add(new TaxJarLineItem
							{
								Id = price.PlanId,
								Quantity = addon.Qty,
								ProductTaxCode = product.TaxCategory,
								UnitPrice = amount / addon.Qty
							});
						}

						// Domain transfer fees apply only when neither an overridden nor a product
						// setup fee exists: three transferring domains at a fee of 5 give 15.
						var setupFee = addon.OverridenPrice?.SetupFee ?? product.SetupFee
														  ?? addon.Domains?.Where(o => o.IsTransfer).Sum(
															  o => product.DomainTransferFee ?? 0) ?? 0;
						if (setupFee > 0)
						{
							result.Add(new TaxJarLineItem
							{
								Id = price.PlanId,
								Quantity = 1,
								ProductTaxCode = product.TaxCategorySetup,
								UnitPrice = setupFee
							});
						}
					}

					return result;
				}
			}
		}

		public List<EcSavedSubscriptionInfo> NewSubscription(int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice,
			int? paymentProfileId, DateTime nextBillingAt, EcAddonInfo[] addons, int packageId, bool isNewPackage,
			int[] packageAddons, int[] newAddons, int activeStatus, int? subscriptionId, EcSubscriptionBillingAddress address, Func<List<EcSavedSubscriptionInfo>, List<EcSavedSubscriptionInfo>> postAction = null)
		{
			var result = new List<EcSavedSubscriptionInfo>();
			try
			{
				int finalSubscriptionId = 0;
				if (!subscriptionId.HasValue) //new package
				{
					// The parent's NextBillingAt has its time part dropped, while addon children
					// below get the full nextBillingAt.
					finalSubscriptionId = CreateSubscription(new Subscription
					{
						UserId = userId,
						PackageId = packageId,
						NextBillingAt = nextBillingAt.Date,
						PriceId = priceId,
						PaymentProfileId = paymentProfileId
					}, null, null, activeStatus, isNewPackage, null, overriddenPrice: overriddenPrice);
					// Each created subscription goes into result at once, so the catch block can
					// remove it if a later step fails.
					result.Add(new EcSavedSubscriptionInfo { SubscriptionId = finalSubscriptionId, PackageId = packageId });

					if (overriddenPrice?.HasValue == true)
					{
						SetOverriddenPrice(userId, finalSubscriptionId, overriddenPrice);
					}

					if (address != null)
					{
						// Writes to the table named EcSubscriptionBillingAddresses, built from the
						// type name plus "es".
						new SqlCommandBuilder()
						.AddObject(new
						{
							UserId = userId,
							SubscriptionId = finalSubscriptionId,
							City = address.City,
							Country = address.Country,
							State = address.State,
							Street = address.Street,
							Zip = address.Zip,
							Email = address.Email
						})
						.GetInsertCommand(nameof(EcSubscriptionBillingAddress) + "es").ExecuteNonQuery(ConnectionString);
					}
				}
				else //new addons to existing package
				{
					finalSubscriptionId = subscriptionId.Value;
					// Unlike the new-package branch, this call runs even when overriddenPrice is
					// null or has no value.
					SetOverriddenPrice(userId, subscriptionId.Value, overriddenPrice, false);
				}

				// packageAddons and addons are read by the same index, so addons needs at least as
				// many entries, and those used must be non-null.
				for (var i = 0; i < packageAddons.Length; i++)
				{
					// The flag passed to CreateSubscription is true only for addon ids also listed
					// in newAddons.
					var overrideIsNewAddon = newAddons.Contains(packageAddons[i]);
					var privateDomainsNum = addons[i].Domains?.Count(o => o.IsPrivate) ?? 0;
					var newSubscriptionId = CreateSubscription(new Subscription
					{
						UserId = userId,
						PackageId = packageId,
						PackageAddonId = packageAddons[i],
						ParentId = finalSubscriptionId,
						NextBillingAt = nextBillingAt,
						PriceId = addons[i].PriceId,
					}, addons[i].Qty, privateDomainsNum, activeStatus, overrideIsNewAddon, addons[i].Domains, addons[i].OverridenPrice);
					result.Add(new EcSavedSubscriptionInfo { SubscriptionId = newSubscriptionId, PackageAddonId = packageAddons[i], AddonInfo = addons[i] });

					if (addons[i].OverridenPrice?.HasValue == true)
					{
						SetOverriddenPrice(userId, newSubscriptionId, addons[i].OverridenPrice);
					}
				}

				// Returns the created subscriptions when no postAction is given.
				return postAction != null ? postAction(result) : result;
			}
			catch
			{
				// Removes children before parents when ids grow with insertion order; false also
				// removes invoices and transactions. The original exception is then rethrown.
				foreach (var o in result.OrderByDescending(o => o.SubscriptionId))
				{
					DeleteSubscriptionById(userId, o.SubscriptionId, false);
				}

				throw;
			}
		}

		public void DeleteSubscriptionById(int userId, int id, bool paymentProcessed)
		{
			try
			{
				// Package data is removed whether or not payment was processed.
				new SqlCommandBuilder()
					.AddObject(new
					{
						SubscriptionId = id
					})
					.GetDeleteCommand("EcSubscriptionsPackageData").ExecuteNonQuery(ConnectionString);
			}
			catch (Exception ex)
			{
				TaskManager.WriteWarning(
					$"Failed to delete EcSubscriptionsPackageData by SubscriptionId {id}: {ex}");
			}

			// Invoice items and payments find their rows through EcTransactions, so they are
			// deleted before the transactions themselves.
			if (!paymentProcessed)
			{
				try
				{
					new SqlCommandBuilder()
						.AddObject(new
						{
							SubscriptionId = id,
							UserId = userId
						})
						.GetCommand(
							"DELETE FROM EcInvoiceItems WHERE UserId = @userId AND TransactionId in (select id from EcTransactions where SubscriptionId=@SubscriptionId)")
						.ExecuteNonQuery(ConnectionString);

					new SqlCommandBuilder()
						.AddObject(new
						{
							SubscriptionId = id,
							UserId = userId
						})
						.GetCommand(
							"DELETE FROM EcInvoicePayments WHERE UserId = @userId AND TransactionId in (select id from EcTransactions where SubscriptionId=@SubscriptionId)")
						.ExecuteNonQuery(ConnectionString);

					new SqlCommandBuilder()
						.AddObject(new
						{
							SubscriptionId = id,
							UserId = userId
						})
						.GetDeleteCommand("EcInvoices").ExecuteNonQuery(ConnectionString);

					new SqlCommandBuilder()
						.AddObject(new
						{
							SubscriptionId = id,
							UserId = userId
						})
						.GetDeleteCommand("EcTransactions").ExecuteNonQuery(ConnectionString);
				}
				catch (Exception ex)
				{
					TaskManager.WriteWarning(
						$"Failed to delete EcTransactions by SubscriptionId {id}: {ex}");
				}
			}

			try
			{
				if (!paymentProcessed)
				{
					// Without a processed payment, the subscription row is deleted outright.
					new SqlCommandBuilder()
						.AddObject(new
						{
							id,
							UserId = userId
						})
						.GetDeleteCommand("EcSubscriptions")
						.ExecuteNonQuery(ConnectionString);
				}
				else
				{
					// With a processed payment, the row stays and is only marked cancelled at
					// local time, matched by both id and userId.
					new SqlCommandBuilder()
						.AddObject(new
						{
							id,
							UserId = userId,
							CancelledAt = DateTime.Now
						}).GetUpdateCommand("EcSubscriptions", "id", nameof(userId)).ExecuteNonQuery(ConnectionString);
				}
			}
			catch (Exception ex)
			{
				TaskManager.WriteWarning(
					$"Failed to delete EcSubscriptions by id {id}: {ex}");
			}
		}

		public void DecreaseSubscriptionQuantity(int subscriptionId, int packageAddonId)
		{
			// The two updates run as separate commands with no shared transaction, so the first
			// stays applied if the second fails.
			new SqlCommandBuilder()
				.AddObject(new { packageAddonId = packageAddonId })
				.GetCommand("UPDATE PackageAddons SET Quantity=Quantity-1 WHERE PackageAddonID=@packageAddonId")
				.ExecuteNonQuery(ConnectionString);

			new SqlCommandBuilder()
				.AddObject(new { subscriptionId = subscriptionId })
				.GetCommand("UPDATE EcSubscriptionsPackageData SET PackageAddonQuantity=PackageAddonQuantity-1 WHERE SubscriptionId=@subscriptionId")
				.ExecuteNonQuery(ConnectionString);
		}

		public int AddFile(BrilalinFileInfo file)
		{
			// SCOPE_IDENTITY returns a numeric value, which arrives as decimal and is then
			// narrowed to int.
			return (int)(decimal)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
				"INSERT INTO Files (Base64, Name) VALUES(@Base64, @Name);SELECT SCOPE_IDENTITY();",
				new SqlParameter("@Base64", file.Base64),
				new SqlParameter("@Name", file.Name));
		}

		public BrilalinFileInfo GetFile(int id)
		{
			// Returns null when no row matches the id.
			using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
				"SELECT * FROM Files WHERE FileId=@id",
				new SqlParameter("id", id)))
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
			}

			return null;
		}

		public string GetFileName(int id)
		{
			using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
				"SELECT Name FROM Files WHERE FileId=@id",
				new SqlParameter("id", id)))
			{
				if (reader.Read())
				{
					return reader["Name"].ToString();
				}
			}

			return null;
		}

		public BrilalinFileInfo GetFileNameSize(int id)
		{
			using (var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
				"SELECT Name, DATALENGTH(Base64)*3/4 as Size FROM Files WHERE FileId=@id",
				new SqlParameter("id", id)))
			{
				if (reader.Read())
				{
					return new BrilalinFileInfo
					{
						FileId = id,
						Name = reader["Name"].ToString(),
						Size = (int)reader["Size"]
					};
				}
			}

			return null;
		}
	}
}
