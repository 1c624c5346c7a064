/*
 * Checks and changes the e-commerce side of hosting plans and their subscriptions, mostly by
 * handing calls to the e-commerce data provider. ClassifyReconciliation takes one add-on row that
 * is already filled with its bound offers, price rows and stored cost. It appends issue codes and
 * readable notes, and fills in the expected interval, cost, retail figures and the row on sale.
 * The price-row methods load the hosting plan first and refuse callers who are neither
 * administrators nor allowed to reach the plan owner. They do this before any data is read or
 * written.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;

using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
	public partial class EcommerceController : IEcommerceController
	{
		/// <summary>
		/// Classifies one reconciliation row: records its issues, and notes that explain them.
		/// </summary>
		private static void ClassifyReconciliation(EcMosAddonReconciliation item, Dictionary<string, (decimal? StoredCost, decimal? Msrp, string OfferName)> siblings)
		{
			// Without an e-commerce product only the usage notes apply; none of the price checks
			// below run, because there is no price row to judge.
			if (item.HasEcommerceProduct == false)
			{
				if (item.ProvisionedPackages == 0)
				{
					item.Issues.Add("NoEcommerceProduct");
					item.Notes.Add("Bound to a Microsoft offer by quota, has no e-commerce product, and is provisioned on no hosting space - nothing uses this binding.");
					return;
				}
				item.Notes.Add($"Provisioned on {item.ProvisionedPackages} hosting space(s) without an "
					+ "e-commerce product: assigned by hand rather than sold. The quota is licensing those customers - do not remove it.");
				return;
			}

			// Each offer maps to one expected interval. When they all agree, that single value
			// becomes the row's expected interval; otherwise it is left as it was and reported.
			var cadences = item.Offers.Select(o => o.ExpectedInterval).Distinct().ToArray();
			if (cadences.Length > 1)
			{
				item.Issues.Add("OffersDisagreeOnCadence");
				item.Notes.Add("Bound offers do not share one billing cadence ("
					+ String.Join(", ", item.Offers.Select(o => o.OfferId + " -> " + o.ExpectedInterval)) + "), so no single price row can be correct for all of them.");
			}
			else
			{
				item.ExpectedInterval = cadences.FirstOrDefault();
			}

			// A single unpriced offer blocks both totals, which leaves ExpectedCspCost null and
			// ends the checks before the price comparisons.
			if (item.Offers.Any(o => o.CspCost == null || o.Msrp == null))
			{
				item.Issues.Add("OfferPriceUnavailable");
				item.Notes.Add("At least one bound offer has no USD price, so its figures cannot be checked.");
			}
			else
			{
				// Totals are unit figures times seats, rounded to cents; for example offers at
				// 3.50 x 2 and 1.25 x 1 give 8.25.
				item.ExpectedCspCost = decimal.Round(item.Offers.Sum(o => o.CspCost!.Value * o.Seats), 2);
				item.ExpectedMsrp = decimal.Round(item.Offers.Sum(o => o.Msrp!.Value * o.Seats), 2);
			}

			// Disabled rows are ignored from here on, because only enabled rows can be bought.
			var enabled = item.PriceRows.Where(o => o.Disabled == false).ToList();

			if (enabled.Count == 0)
			{
				item.Issues.Add("NoIntervalEnabled");
				item.Notes.Add("No price row is enabled, so the add-on cannot be purchased.");
				return;
			}

			if (enabled.Count > 1)
			{
				item.Issues.Add("MultipleIntervalsEnabled");
				item.Notes.Add("More than one interval is on sale (" + String.Join(", ", enabled.Select(o => o.Name + " @ " + o.Price)) + "); a customer may choose either.");
			}

			// Judge the figures against the interval that is actually on sale.
			var row = enabled.FirstOrDefault(o => o.Name == item.ExpectedInterval) ?? enabled.First();
			// The enabled row that matches the expected interval is preferred. If none matches,
			// the first enabled row is used so the row on sale is still reported.
			item.EnabledInterval = row.Name;
			item.EnabledPrice = row.Price;

			// This is true only when a cadence is known and no enabled row carries it; an unknown
			// cadence is never reported as wrong.
			var wrongInterval = item.ExpectedInterval != null && enabled.All(o => o.Name != item.ExpectedInterval);

			if (wrongInterval)
			{
				item.Issues.Add("WrongIntervalEnabled");
				item.Notes.Add($"Selling on '{row.Name}' but the bound offers bill {item.Offers.First().BillingPlan}, which requires '{item.ExpectedInterval}'. "
					+ $"The {row.Price:N2} on '{row.Name}' covers a different period from the "
					+ "offer's figures, so it is not judged against them until the interval is fixed.");
			}

			// Without a computed cost there is nothing to compare, so the stored-cost check is
			// skipped too.
			if (item.ExpectedCspCost == null)
			{
				return;
			}

			// The price comparisons below are skipped when the interval is wrong, but the
			// stored-cost check at the end still runs.
			if (wrongInterval == false)
			{
				// Only the first matching case of zero price, below cost and above retail is
				// recorded. Each test allows half a cent, so against a cost of 10.00 a price of
				// 9.99 is below cost but 9.996 is not.
				if (row.Price == 0m && item.ExpectedCspCost > 0m)
				{
					item.Issues.Add("ZeroPriceWithCost");
					item.Notes.Add($"Priced at 0.00 while Microsoft charges {item.ExpectedCspCost:N2}.");
				}
				else if (row.Price < item.ExpectedCspCost - 0.005m)
				{
					item.Issues.Add("BelowCost");
					item.Notes.Add($"Sells at {row.Price:N2}, below the {item.ExpectedCspCost:N2} CSP cost.");
				}
				else if (item.ExpectedMsrp != null && row.Price > item.ExpectedMsrp + 0.005m)
				{
					item.Issues.Add("AboveMsrp");
					item.Notes.Add($"Sells at {row.Price:N2}, above the {item.ExpectedMsrp:N2} Microsoft retail.");
				}

				// Price-swap check. When an add-on bound to a single offer is priced away from that
				// offer's retail figure, look for another variant from the same source whose figures
				// the price matches. Either the quota or the price is then on the wrong variant, and
				// the data cannot tell which.
				if (item.Offers.Count == 1 && item.ExpectedMsrp != null && Math.Abs(row.Price - item.ExpectedMsrp.Value) > 0.005m)
				{
					var bound = item.Offers[0];
					// Only siblings from the same source as the bound offer are candidates, and
					// the bound offer itself is skipped.
					var boundSeller = OfferOrigin(bound.OfferId);

					foreach (var sibling in siblings)
					{
						if (sibling.Key == bound.OfferId || OfferOrigin(sibling.Key) != boundSeller)
						{
							continue;
						}

						// The sibling's stored figures go through PerPeriod before they are
						// compared with the row price and the stored cost.
						var siblingCost = PerPeriod(sibling.Value.StoredCost, sibling.Key);
						var siblingMsrp = PerPeriod(sibling.Value.Msrp, sibling.Key);

						if (siblingMsrp == null || Math.Abs(row.Price - siblingMsrp.Value) > 0.005m)
						{
							continue;
						}

						// Report it only when the stored cost fits this variant as well.
						if (item.StoredCost != null && siblingCost != null && Math.Abs(item.StoredCost.Value - siblingCost.Value) <= 0.005m)
						{
							item.Issues.Add("PriceMatchesDifferentVariant");
							item.Notes.Add($"The {row.Price:N2} on '{row.Name}' is exactly the figure for {sibling.Key} "
								+ $"({OfferTerm(sibling.Key)}/{OfferBillingPlan(sibling.Key)}), not the bound {bound.OfferId}. "
								+ "Either the quota is on the wrong variant or the price came "
								+ "from the wrong one - confirm which before changing either.");
							// The search stops at the first sibling that matches, so at most one
							// such issue is added per row.
							break;
						}
					}
				}
			}

			CheckStoredCost(item);
		}

		/// <summary>
		/// Adds StoredCostMismatch when the stored cost and the computed offer cost differ by more
		/// than half a cent; nothing is checked when either value is null.
		/// </summary>
		private static void CheckStoredCost(EcMosAddonReconciliation item)
		{
			if (item.StoredCost != null && item.ExpectedCspCost != null)
			{
				if (Math.Abs(item.StoredCost.Value - item.ExpectedCspCost.Value) > 0.005m)
				{
					item.Issues.Add("StoredCostMismatch");
					item.Notes.Add($"Stored cost {item.StoredCost:N2} does not match the {item.ExpectedCspCost:N2} CSP cost of the bound offers.");
				}
			}
		}

		/// <summary>
		/// Lists every price row of the plan, including disabled ones, with its count of active
		/// subscriptions so a caller can see what withdrawing a row would affect.
		/// </summary>
		public List<EcPriceRowUsage> GetEcPriceRowUsage(int planId)
		{
			var plan = _packageController.Value.GetHostingPlan(planId)
				?? throw new ArgumentException($"Hosting plan {planId} was not found.", nameof(planId));

			if (!_securityContext.User.IsInRole("Administrator") &&
				!_securityContext.HasAccessToUserId(plan.UserId))
			{
				throw BusinessErrorCodes.Exception(-4100);
			}

			var prices = _ecommerceDataProvider.GetProductPrices(planId, false);

			var counts = _ecommerceDataProvider.GetActiveSubscriptionCountsForPrices(
				prices.Select(o => o.PriceId).ToArray());

			// A missing price is shown as 0, and a row without an entry in the counts is shown
			// with 0 subscriptions.
			return prices.Select(o => new EcPriceRowUsage
			{
				PriceId = o.PriceId,
				Name = o.Name,
				Price = o.Price ?? 0,
				Disabled = o.Disabled,
				ActiveSubscriptions = counts.TryGetValue(o.PriceId, out var active) ? active : 0,
			}).ToList();
		}

		/// <summary>
		/// Sets the enabled or disabled state of the given price rows and returns what the data
		/// provider reports as changed. An empty or null list is rejected, and so is a PriceId
		/// given twice.
		/// </summary>
		public List<EcPriceRowChange> SetEcPriceRowsEnabled(int planId, EcPriceRowState[] rows, bool allowDisableWithActiveSubscriptions = false)
		{
			if (rows == null || rows.Length == 0)
			{
				throw new ArgumentException("At least one price row is required.", nameof(rows));
			}

			if (rows.Select(o => o.PriceId).Distinct().Count() != rows.Length)
			{
				throw new ArgumentException("The same PriceId appears more than once.", nameof(rows));
			}

			var plan = _packageController.Value.GetHostingPlan(planId)
				?? throw new ArgumentException($"Hosting plan {planId} was not found.", nameof(planId));

			if (!_securityContext.User.IsInRole("Administrator") &&
				!_securityContext.HasAccessToUserId(plan.UserId))
			{
				throw BusinessErrorCodes.Exception(-4100);
			}

			// Refused by default: price rows that still have active subscriptions are not withdrawn
			// unless the caller asks for it. This is checked before anything is changed.
			if (allowDisableWithActiveSubscriptions == false)
			{
				// Only rows being disabled are counted; enabling a row never needs this check.
				var disabling = rows.Where(o => o.Disabled).Select(o => o.PriceId).ToArray();

				if (disabling.Length > 0)
				{
					var subscribed = _ecommerceDataProvider.GetActiveSubscriptionCountsForPrices(disabling)
						.Where(o => o.Value > 0)
						.ToArray();

					// One subscribed row refuses the whole request, and the message lists each
					// such row with its count.
					if (subscribed.Length > 0)
					{
						throw new ArgumentException(
							"These price rows still have active subscriptions: " + String.Join(", ", subscribed.Select(o => $"priceId {o.Key} ({o.Value})"))
							+ ". Check them with GetEcPriceRowUsage; pass allowDisableWithActiveSubscriptions to withdraw them anyway.");
					}
				}
			}

			// The task is started only after every check has passed, so a refused request leaves
			// no task log.
			var task = _taskManager.StartTask("ECOMMERCE", "SetEcPriceRowsEnabled", planId);

			try
			{
				var changes = _ecommerceDataProvider.SetProductPriceRowsEnabled(planId, rows);

				foreach (var change in changes)
				{
					// One log line per changed row records the old and new state, for example
					// "enabled -> disabled".
					_taskManager.Write($"SetEcPriceRowsEnabled (planId: {planId}, priceId: {change.PriceId}, {change.Name} @ {change.Price}): {(change.OldDisabled ? "disabled" : "enabled")} -> {(change.NewDisabled ? "disabled" : "enabled")}");
				}

				return changes.Select(o => new EcPriceRowChange
				{
					PriceId = o.PriceId,
					Name = o.Name,
					Price = o.Price,
					WasDisabled = o.OldDisabled,
					IsDisabled = o.NewDisabled,
				}).ToList();
			}
			finally
			{
				task?.Dispose();
			}
		}

		/// <summary>
		/// Throws a business error for the first rule a product breaks: no prices, or, when the
		/// first price has no parent, two prices with the same interval and scheme or the same
		/// name. Each price with a pricing scheme also needs quantity ranges, and each price
		/// without one needs a fixed price.
		/// </summary>
		private void ValidateProduct(Product product)
		{
			if (product.Prices == null || product.Prices.Count == 0)
			{
				throw BusinessErrorCodes.Exception(-4101);
			}

			if (product.Prices.First().ParentPriceId == null)
			{
				if (product.Prices.GroupBy(o => new { o.IntervalUnit, o.Interval, o.PricingScheme }).Count() != product.Prices.Count)
				{
					throw BusinessErrorCodes.Exception(-4102);
				}

				if (product.Prices.Select(o => o.Name).Distinct().Count() != product.Prices.Count)
				{
					throw BusinessErrorCodes.Exception(-4103);
				}
			}

			foreach (var price in product.Prices)
			{
				if (price.PricingScheme != PricingScheme.NoPricing)
				{
					if (price.QuantityIntervals == null || price.QuantityIntervals.Count == 0)
					{
						throw BusinessErrorCodes.Exception(-4107);
					}

					// An open start counts as 1 and an open end as int.MaxValue, so an empty end
					// reaches every larger quantity.
					var intervals = price.QuantityIntervals.Select(o => new
					{
						start = o.StartingQuantity ?? 1,
						end = o.EndingQuantity ?? int.MaxValue,
					}).ToArray();

					if (intervals.Any(o => o.end < o.start))
					{
						throw BusinessErrorCodes.Exception(-4108);
					}

					foreach (var item in intervals)
					{
						// Two ranges overlap when one starts inside the other; for example 1-10
						// and 5-20 fail because 5 lies in 1-10. Identical ranges also fail,
						// because each range is a separate object.
						if (intervals.Any(o => !ReferenceEquals(o, item) && item.start >= o.start && item.start <= o.end))
						{
							throw BusinessErrorCodes.Exception(-4110);
						}
					}
				}
				else
				{
					if (price.Price == null)
					{
						throw BusinessErrorCodes.Exception(-4109);
					}
				}
			}
		}

		public void DeleteEcProduct(int planId)
		{
			_ecommerceDataProvider.DeleteProduct(planId);
		}

		public bool IsSameBillingDates(int userid)
		{
			return true;
		}

		public int GetActivePackageStatus(int userId)
		{
			var result = 1;

			return result;
		}

		public int GetInactivePackageStatus(int userId)
		{
			return 2;
		}

		public DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled)
		{
			// The OwnerIsEcommerceOwner check runs before the data source is read, and a failed
			// check raises error -4100.
			if (!OwnerIsEcommerceOwner(userId))
			{
				throw BusinessErrorCodes.Exception(-4100);
			}

			return _ecommerceDataProvider.GetSubscriptionsDataSource(userId, parentId, canceled);
		}

		public Subscription GetEcSubscription(int userId, int id)
		{
			return _ecommerceDataProvider.GetEcSubscription(userId, id);
		}

		public ProductPrice GetSubscriptionPrice(int subscriptionId)
		{
			return _ecommerceDataProvider.GetSubscriptionPrice(subscriptionId);
		}

		public Subscription[] GetEcSubscriptionsByUserId(int userId)
		{
			return _ecommerceDataProvider.GetEcSubscriptionsByUserId(userId);
		}

		public Subscription[] GetEcSubscriptionAddons(int userId, int parentId)
		{
			// Add-ons are returned only when IsEcommerceCustomer accepts the user; otherwise error
			// -4100 is thrown.
			if (!IsEcommerceCustomer(userId))
			{
				throw BusinessErrorCodes.Exception(-4100);
			}

			return _ecommerceDataProvider.GetEcSubscriptionsByUserId(userId, parentId);
		}

		public int? GetEcSubscriptionIdByPackageId(int packageId)
		{
			return _ecommerceDataProvider.GetEcSubscriptionIdByPackageId(packageId);
		}

		public bool HasActiveSubscriptionForPackageAddon(int packageAddonId)
		{
			return _ecommerceDataProvider.HasActiveSubscriptionForPackageAddon(packageAddonId);
		}

		public string GetEcSubscriptionCaption(int userId, int id)
		{
			// Id 0 means there is no subscription, so an empty caption is returned without any
			// lookup.
			if (id == 0)
			{
				return String.Empty;
			}

			var subscription = GetEcSubscription(userId, id);

			// The caption is the product name, found through the subscription's price and that
			// price's plan, followed by a suffix for this subscription.
			return _ecommerceDataProvider.GetProduct(_ecommerceDataProvider.GetProductPrice(subscription.PriceId).PlanId).Name
				+ _ecommerceDataProvider.GetSubscriptonProductNameSuffix(subscription.Id);
		}

		public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid)
		{
			return _ecommerceDataProvider.GetPackagesWithoutSubscriptions(userId, planid);
		}

		public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId)
		{
			return _ecommerceDataProvider.GetPackageAddonsWithoutSubscriptions(packageId, planId);
		}

		public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId)
		{
			return _ecommerceDataProvider.GetPackageAddonsWithSubscriptions(packageId, planId);
		}

		public decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt)
		{
			return _ecommerceDataProvider.GetReactivationSurcharge(userId, subscriptionId, priceId, nextBillingAt, GetActivePackageStatus(userId));
		}

		public decimal GetSubscriptionSurcharge(Subscription subscription, int? quantity)
		{
			// The first argument is true only for a subscription that has no Id yet and is not yet
			// bound to anything: either it has no package, or it is an add-on with no package
			// add-on. The private-domain quantity is passed only for add-ons that have a package
			// add-on, and null otherwise.
			return _ecommerceDataProvider.GetSubscriptionSurcharge(subscription.Id == 0 && ((subscription.PackageId ?? 0) == 0 || subscription.IsAddon() && (subscription.PackageAddonId ?? 0) == 0), subscription, quantity,
																   subscription.IsAddon() && subscription.PackageAddonId.HasValue ? _ecommerceDataProvider.GetPackageAddonPrivateDomainsQuantity(subscription.PackageAddonId.Value) : null,
																   GetActivePackageStatus(subscription.UserId), _ecommerceDataProvider.GetOverriddenPrice(subscription.UserId, subscription.Id));
		}
	}
}
