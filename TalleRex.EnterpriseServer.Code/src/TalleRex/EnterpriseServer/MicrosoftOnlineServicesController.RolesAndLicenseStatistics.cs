/*
 * Builds Office 365 license statistics for an organization item and saves user role data, with the
 * sync and statistics methods running inside TaskManager tasks that are completed in finally
 * blocks. GetO365LicenseStatistics loads the organization, its settings, its offer quotas and the
 * offer catalog. It then reads the licenses assigned on the client side and the partner
 * subscriptions from the provider. For each license it splits the subscriptions into client-only
 * ones and partner-known ones and converts both kinds into statistics rows. Last, it sorts the
 * rows, sets row spans per name and attaches add-on offers that still have quota left.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Organization = TalleRex.Providers.HostedSolution.Organization;

namespace TalleRex.EnterpriseServer
{
	public partial class MicrosoftOnlineServicesController
	{
		#region Sync

		/// <summary>
		/// Fetches one account's roles, saves them with SetO365UserRoles and returns them in
		/// result.Value. A failure is added to the result and logged instead of thrown, so callers
		/// must check IsSuccess.
		/// </summary>
		public static O365UserRolesResult SyncUserO365Roles(int itemId, int accountId)
		{
			O365UserRolesResult result = TaskManager.StartResultTask<O365UserRolesResult>("MICROSOFT_ONLINE_SERVICES", "SYNC_USER_O365_ROLES");

			try
			{
				O365UserRoles roles = GetUserO365Roles(itemId, accountId);
				DataProvider.SetO365UserRoles(accountId, itemId, roles);
				result.Value = roles;
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_O365_ROLES", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				// Passing the result hands its errors to the task record; on success the task is
				// closed without it.
				if (!result.IsSuccess)
					TaskManager.CompleteResultTask(result);
				else
					TaskManager.CompleteResultTask();
			}

			return result;
		}

		/// <summary>
		/// Item1 of each tuple is the account id and Item2 its roles. An exception stops the loop,
		/// so accounts saved before it stay saved and later ones are skipped. Errors reach only the
		/// task log because nothing is returned.
		/// </summary>
		public static void SyncUsersO365Roles(int itemId, int[] accountIds)
		{
			O365UserRolesResult result = TaskManager.StartResultTask<O365UserRolesResult>("MICROSOFT_ONLINE_SERVICES", "SYNC_USERS_O365_ROLES");

			try
			{
				foreach (var roles in GetUsersO365Roles(itemId, accountIds))
				{
					DataProvider.SetO365UserRoles(roles.Item1, itemId, roles.Item2);
				}
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USERS_O365_ROLES", ex);
				TaskManager.WriteError(ex, $"itemId {itemId}");
			}
			finally
			{
				if (!result.IsSuccess)
					TaskManager.CompleteResultTask(result);
				else
					TaskManager.CompleteResultTask();
			}
		}

		public static List<QuotaValueInfo> GetO365OffersQuotas(PackageContext cntx, int orgItemId)
		{
			// Keeps offer quotas that have an allocation, either a positive value or -1.
			var quotas = Array.FindAll(cntx.QuotasArray, x => x.QuotaName.Contains("Mos.O.")).Where(x => x.QuotaAllocatedValue > 0 || x.QuotaAllocatedValue == -1).ToList();
			// Groups on the full offer id and only then cuts it at the first ':', so "abc:xyz" is
			// reported as "abc".
			var licenses = GetOrganizationO365Licenses(orgItemId, false)
				.GroupBy(l => new { l.ItemId, l.OfferId })
				.Select(g => new { g.Key.ItemId, OfferId = g.Key.OfferId.Split(':')[0], LicensesCount = g.Count() })
				.ToList();

			foreach (var quota in quotas)
			{
				// Reset first so a quota with no matching license reports zero usage instead of a
				// stale value.
				quota.QuotaUsedValueCurrentOrganization = 0;
				// Matches by a case-insensitive suffix: quota "Mos.O.ABC" matches offer id "abc".
				// The first matching group wins.
				var license = licenses.FirstOrDefault(l => quota.QuotaName.EndsWith(l.OfferId, StringComparison.InvariantCultureIgnoreCase));
				if (license != null)
					quota.QuotaUsedValueCurrentOrganization = license.LicensesCount;
			}

			return quotas;
		}

		#endregion

		public static QuotaValueInfo GetOfferQuota(int itemId, string offerId)
		{
			// Loads organization statistics for the item, then searches them with the overload
			// below.
			return GetOfferQuota(OrganizationController.OrganizationStatisticsSelectively(itemId, false, true, false), offerId);
		}

		public static QuotaValueInfo GetOfferQuota(OrganizationStatisticsSelectively stats, string offerId)
		{
			// The quota name must equal "Mos.O." plus the offer id, ignoring case. Returns null
			// when none matches.
			return stats.O365Offers.FirstOrDefault(x => x.QuotaName.Equals("Mos.O." + offerId, StringComparison.InvariantCultureIgnoreCase));
		}

		public static O365LicenseStatistics GetO365LicenseStatistics(int itemId, bool withLog = true)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_LICENSE_STATISTICS");

			O365LicenseStatistics statistics = new O365LicenseStatistics();
			try
			{
				Organization org = OrganizationController.GetOrganization(itemId);

				// A missing organization becomes an exception, which the catch block logs and
				// rethrows.
				if (org == null)
					throw new NullReferenceException("Organization not found");

				int packageId = org.PackageId;
				int serviceId = GetMosServiceId(packageId);
				OrganizationO365Settings settings = OrganizationController.GetOrganizationO365Settings(itemId);

				MicrosoftOnlineServices mos = GetMicrosoftOnlineServices(serviceId, 0);
				ServerController.GetServiceSettings(serviceId);
				// The partner id text must parse as a Guid or the constructor throws. Rows use it
				// to tell which subscriptions the partner pays for.
				Guid partnerAccountId = new Guid(MicrosoftOnlineServiceUtils.GetPartnerId(packageId));

				List<QuotaValueInfo> offerQuotas = GetO365OffersQuotas(PackageController.GetPackageContext(packageId), org.Id);
				O365Offer[] offers = GetO365Offers();

				MsolAccountLicense[] clientLicenses = mos.GetAllAssignedLicenses(settings);

				// Returns an empty statistics object; the finally block still completes the task.
				if (clientLicenses == null)
				{
					TaskManager.WriteWarning("Licenses is null..");
					return statistics;
				}

				if (withLog)
				{
					TaskManager.Write("GetAllAssignedLicenses");
					foreach (var item in clientLicenses)
					{
						TaskManager.Write(string.Format("AccountName: {0}\r\nAccountObjectId: {1}\r\nAccountSkuId: {2}\r\nActiveUnits: {3}\r\nConsumedUnits: {4}\r\n LockedOutUnits: {5}\r\nSkuId: {6}\r\nSkuPartNumber: {7}\r\nSubscriptionIds: {8}\r\nSuspendedUnits: {9}\r\nTargetClass: {10}\r\nWarningUnits: {11}\r\n", item.AccountName, item.AccountObjectId, item.AccountSkuId, item.ActiveUnits, item.ConsumedUnits, item.LockedOutUnits, item.SkuId, item.SkuPartNumber, string.Join(", ", item.Subscriptions.Select(s => s.OcpSubscriptionId)), item.SuspendedUnits, item.TargetClass, item.WarningUnits));
					}

					TaskManager.Write("GetAllAssignedSubscriptions");
					foreach (var subscription in clientLicenses.SelectMany(l => l.Subscriptions))
					{
						TaskManager.Write(string.Format("ObjectId: {0}\r\n Status: {1}\r\n TotalLicenses: {2}\r\n DateCreated: {3}\r\n IsTrial: {4}\r\n SkuId: {5}\r\n SkuPartNumber: {6}\r\n OcpSubscriptionId: {7}",
							subscription.ObjectId,
							subscription.Status,
							subscription.TotalLicenses,
							subscription.DateCreated,
							subscription.IsTrial,
							subscription.SkuId,
							subscription.SkuPartNumber,
							subscription.OcpSubscriptionId));
					}
				}

				// Partner-side subscriptions, matched to each license below by subscription id.
				var subscriptions = mos.GetMosSubscriptions(settings, (O365Offer)null, (O365Offer[])null);

				if (subscriptions == null)
				{
					TaskManager.WriteWarning("Subscriptions is null..");
					return statistics;
				}

				if (withLog)
				{
					TaskManager.Write("GetMosSubscriptions");
					foreach (var subscription in subscriptions)
					{
						TaskManager.Write(string.Format("EndDate: {0}\r\nOfferUri: {1}\r\nOrderId: {2}\r\nQuantity: {3}\r\nState: {4}\r\n nPayer: {5}\r\nStartDate: {6}\r\n",
							subscription.EndDate,
							subscription.OfferUri,
							subscription.OrderId,
							subscription.Quantity,
							subscription.State,
							subscription.Payer,
							subscription.StartDate));
					}
					TaskManager.Write("Main");
				}

				foreach (var license in clientLicenses)
				{
					// A license subscription is client-only when no partner subscription has its
					// id. The partner list holds the partner subscriptions whose id appears in
					// this license.
					var clientSubscriptions = license.Subscriptions.Where(s => subscriptions.All(ps => ps.Id != s.OcpSubscriptionId)).ToArray();

					var partnerSubscriptions = subscriptions.Where(s => license.Subscriptions.Any(ls => ls.OcpSubscriptionId == s.Id)).ToArray();

					var clientItems = ConvertToStatisticsItems(clientSubscriptions, license);

					var items = ConvertToStatisticsItems(partnerSubscriptions, license,
						partnerAccountId, offerQuotas, offers);

					if (items.Any())
						statistics.Items.AddRange(items);

					// Client-only rows take the name and quota of the first partner row of the
					// same license, so the sort below groups them with that row.
					if (clientItems.Any() && items.Any())
					{
						foreach (var item in clientItems)
						{
							item.Name = items.First().Name;
							item.NameChain = item.Name;
							item.Quota = items.First().Quota;
						}
					}

					if (clientItems.Any())
						statistics.Items.AddRange(clientItems);
				}

				// Sorting on name plus status keeps rows with the same name together. The first
				// row of each name gets RowSpan equal to that name's row count: three "E3" rows
				// give the first one RowSpan 3.
				statistics.Items = statistics.Items.OrderBy(i => i.Name + i.Status).ToList();
				foreach (var name in statistics.Items.Select(i => i.Name).Distinct())
					statistics.Items.First(i => i.Name == name).RowSpan = statistics.Items.Count(i => i.Name == name);

				// Runs after Items is final because it checks the rows for add-ons that are
				// already active.
				AddChildAddonOffersToSubscriptions(itemId, statistics);

				return statistics;
			}
			catch (Exception ex)
			{
				// WriteError returns the exception so it can be rethrown here.
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Only enabled rows with an offer chain are used, which skips client-only rows because
		/// their chain is empty. Add-ons whose unit type is "Licenses" and add-ons already active
		/// are dropped. Each remaining add-on either gets an encoded offer id or is removed.
		/// </summary>
		private static void AddChildAddonOffersToSubscriptions(int itemId, O365LicenseStatistics result)
		{
			var stats = OrganizationController.OrganizationStatisticsSelectively(itemId, false, true, false);
			foreach (var licenseStatisticsItem in result.Items.Where(item => item.Status == "Enabled" && !string.IsNullOrEmpty(item.OfferIdsChain)))
			{
				var offerId = licenseStatisticsItem.OfferIdsChain.Split(':')[0];
				var addons = GetO365OfferAddons(offerId);
				licenseStatisticsItem.ChildOffers = addons.Where(offer => offer.UnitType != "Licenses")
					.Where(offer => CheckThatAddonNotActiveAlready(result, offer, licenseStatisticsItem))
					.ToArray();
				foreach (var childOffer in licenseStatisticsItem.ChildOffers)
				{
					// Needs a quota that is not exhausted.
					var offerStats = stats.O365Offers.FirstOrDefault(o => !o.QuotaExhausted && o.QuotaName.Equals("Mos.O." + childOffer.OfferId, StringComparison.OrdinalIgnoreCase));
					// Sums the partner-paid quantity of enabled rows whose chain starts with the
					// add-on id, that is, the part of its quota already used.
					var child = result.Items.Where(statisticsItem => statisticsItem.Status == "Enabled" && statisticsItem.OfferIdsChain.StartsWith(childOffer.OfferId, StringComparison.OrdinalIgnoreCase)).Sum(statisticsItem => statisticsItem.TotalPartner);
					// With 10 allocated and 4 used, the id becomes "addon:chain#6"; with 4
					// allocated and 4 used it becomes null.
					if (offerStats != null && offerStats.QuotaAllocatedValue - child > 0)
						childOffer.OfferId = $"{childOffer.OfferId}:{licenseStatisticsItem.OfferIdsChain}#{offerStats.QuotaAllocatedValue - child}";
					else
						childOffer.OfferId = null;
				}
				// Removes the add-ons whose id was set to null above.
				licenseStatisticsItem.ChildOffers = licenseStatisticsItem.ChildOffers.Where(o => !string.IsNullOrEmpty(o.OfferId)).ToArray();
			}
		}

		/// <summary>
		/// Returns true when no enabled row has the chain "addonId:itemChain", compared without
		/// case.
		/// </summary>
		private static bool CheckThatAddonNotActiveAlready(O365LicenseStatistics result, O365Offer offer, O365LicenseStatisticsItem item)
		{
			return !result.Items.Any(
				statisticsItem => !string.IsNullOrEmpty(statisticsItem.OfferIdsChain)
								&& statisticsItem.OfferIdsChain.Equals(offer.OfferId + ":" + item.OfferIdsChain, StringComparison.OrdinalIgnoreCase)
								&& statisticsItem.Status == "Enabled");
		}

		/// <summary>
		/// Rows for client-only subscriptions, which are never partner-paid, so TotalPartner is 0.
		/// The provider's status text sets the counts, and both "Enabled" and "Warning" count as
		/// valid.
		/// </summary>
		private static List<O365LicenseStatisticsItem> ConvertToStatisticsItems(MsolAccountSubsctiption[] clientSubscriptions, MsolAccountLicense license)
		{
			var items = new List<O365LicenseStatisticsItem>();

			foreach (var clientSubscription in clientSubscriptions)
			{
				O365LicenseStatisticsItem statisticsItem = new O365LicenseStatisticsItem();
				var enabled = (clientSubscription.Status == "Enabled" || clientSubscription.Status == "Warning");
				var suspended = clientSubscription.Status == "Suspended";
				var expired = clientSubscription.Status == "Expired";

				statisticsItem.Name = clientSubscription.SkuPartNumber;
				statisticsItem.NameChain = statisticsItem.Name;
				statisticsItem.OfferIdsChain = string.Empty;
				statisticsItem.UnitType = "Licenses";
				statisticsItem.Id = clientSubscription.OcpSubscriptionId.ToString();
				statisticsItem.Total = clientSubscription.TotalLicenses;
				statisticsItem.Valid = enabled ? clientSubscription.TotalLicenses : 0;
				statisticsItem.TotalPartner = 0;
				statisticsItem.Suspended = suspended ? clientSubscription.TotalLicenses : 0;
				// Empty for a suspended subscription, the total for an expired one, "0" otherwise.
				statisticsItem.Expired = suspended ? string.Empty : expired ? clientSubscription.TotalLicenses.ToString() : "0";
				statisticsItem.Status = clientSubscription.Status;
				statisticsItem.SuspensionReason = string.Empty;
				statisticsItem.Assigned = license.ConsumedUnits;
				statisticsItem.Quota = new QuotaValueInfo();
				statisticsItem.IsTrial = clientSubscription.IsTrial;
				statisticsItem.Info = GetLicenseVerboseInfo(license);

				items.Add(statisticsItem);
			}

			return items;
		}

		/// <summary>
		/// Rows for partner subscriptions. The status comes from the subscription state and its end
		/// date.
		/// </summary>
		private static List<O365LicenseStatisticsItem> ConvertToStatisticsItems(MosSubscription[] partnerSubscriptions,
			MsolAccountLicense license, Guid partnerAccountId, List<QuotaValueInfo> offerQuotas, O365Offer[] offers)
		{
			var items = new List<O365LicenseStatisticsItem>();

			foreach (var subscription in partnerSubscriptions)
			{
				// Always finds a match because the caller selected these subscriptions by that id.
				var licenseSubscription = license.Subscriptions.First(s => s.OcpSubscriptionId == subscription.Id);
				O365LicenseStatisticsItem statisticsItem = new O365LicenseStatisticsItem();
				// The offer id is the last segment of OfferUri in lower case: ".../ABC" gives
				// "abc".
				var offerId = subscription.OfferUri.Split('/').Last().ToLower();
				var suspended = subscription.State == MosSubscriptionState.Disabled;
				var enabled = (subscription.State == MosSubscriptionState.Enabled);
				var expired = DateTime.UtcNow > subscription.EndDate;
				// Warning means enabled but ending within the next 7 days.
				var warning = enabled && DateTime.UtcNow.AddDays(7) > subscription.EndDate;
				var offer = offers.FirstOrDefault(o => EqualsIC(o.OfferId, offerId));

				// Offers of the "Licenses" type show their display name, or the id when there is
				// none; other offers show the subscription's name chain.
				statisticsItem.Name = offer?.UnitType == "Licenses" ?
					(offer.DisplayName ?? offerId) : subscription.NameChain;
				statisticsItem.NameChain = subscription.NameChain;
				statisticsItem.OfferIdsChain = subscription.OfferIdsChain.ToLower();
				statisticsItem.UnitType = offer?.UnitType ?? "Licenses";
				statisticsItem.Id = subscription.Id.ToString();
				statisticsItem.Total = subscription.Quantity;
				// Suspended or expired subscriptions have no valid units.
				statisticsItem.Valid = (suspended) || (expired) ? 0 : subscription.Quantity;
				// Counts the quantity only when the partner is the payer.
				statisticsItem.TotalPartner = subscription.Payer == partnerAccountId ? subscription.Quantity : 0;
				statisticsItem.Suspended = suspended ? subscription.Quantity : 0;
				statisticsItem.Expired = expired ? subscription.Quantity.ToString() : "0";
				statisticsItem.ExpiredDate = subscription.EndDate.ToString("d");
				// Warning takes precedence over Enabled; any other state uses its enum name.
				statisticsItem.Status = warning ? "Warning" : enabled ? "Enabled" : subscription.State.ToString();
				statisticsItem.SuspensionReason = subscription.SuspensionReason;
				statisticsItem.Assigned = license.ConsumedUnits;
				// Falls back to an empty quota so Quota is never null.
				statisticsItem.Quota = offerQuotas.FirstOrDefault(q => EqualsIC(q.QuotaName, "Mos.O." + offerId)) ?? new QuotaValueInfo();
				statisticsItem.IsTrial = licenseSubscription.IsTrial;
				statisticsItem.Info = GetLicenseVerboseInfo(license);

				items.Add(statisticsItem);
			}

			return items;
		}

		private static string GetLicenseVerboseInfo(MsolAccountLicense license)
		{
			return string.Format("ActiveUnits: {0}\r\nWarningUnits: {1}\r\nSuspendedUnits: {2}\r\nLockedOutUnits: {3}\r\nConsumedUnits: {4}", license.ActiveUnits, license.WarningUnits, license.SuspendedUnits, license.LockedOutUnits, license.ConsumedUnits);
		}

		private static bool EqualsIC(string str1, string str2)
		{
			return string.Equals(str1, str2, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Null offers are ignored. Prices are appended to the existing list and the resource
		/// groups are replaced.
		/// </summary>
		private static void FillOfferWithExtraData(O365Offer offer)
		{
			if (offer == null)
				return;

			offer.Prices.AddRange(GetO365OfferPrices(offer.OfferId));
			offer.ResourceGroups = GetO365OfferResourceGroups(offer.OfferId);
		}

		/// <summary>
		/// Applies the per-license overload to each license in turn.
		/// </summary>
		public static void FillLicensesWithExtraData(int itemId, string upn, string objectId, IEnumerable<O365UserLicense> licenses)
		{
			foreach (O365UserLicense o365UserLicense in licenses)
			{
				FillLicensesWithExtraData(itemId, upn, objectId, o365UserLicense);
			}
		}
	}
}
