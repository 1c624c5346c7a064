/*
 * Builds license statistics for one Office 365 organization by combining the tenant's assigned
 * licenses, the partner's subscriptions and the package's offer quotas. It also finds active
 * subscriptions nearing their end date across organizations, and it records a ConnectWise
 * opportunity for a mailbox that needs a license. For statistics, licenses are loaded first and
 * then subscriptions, which are matched to licenses by SKU and converted into items; surplus
 * external units are optionally added, and placeholder items are added for quotas that have no
 * item yet. The items are then filtered and sorted, and their assigned values may be corrected
 * from the database. Mailbox opportunities are stored per account id, so later calls reuse the
 * stored opportunity and only refresh its status from ConnectWise.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Management.Automation;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class Office365LicensesController : IOffice365LicensesController
{
	/// <summary>
	/// Returns an empty result when licenses come back null. Any exception is logged through the
	/// task manager and rethrown. withLog dumps the raw provider data as JSON, and
	/// withExternalLicenses adds units that no partner subscription covers.
	/// </summary>
	public O365LicenseStatistics GetO365LicenseStatistics(int itemId, bool withLog = false, bool withExternalLicenses = false)
	{
		using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_LICENSE_STATISTICS"))
		{
			O365LicenseStatistics result = new O365LicenseStatistics();
			try
			{
				Stopwatch statTimer = Stopwatch.StartNew();
				Organization organization = _organizationController.Value.GetOrganization(itemId);
				if (organization == null)
				{
					throw new ItemNotFoundException("Organization not found");
				}
				MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
				// new Guid throws FormatException when the partner id is not a GUID string; the
				// catch below logs and rethrows it.
				Guid customerId = new Guid(_microsoftOnlineServiceUtils.Value.GetPartnerId(organization.PackageId));
				List<QuotaValueInfo> offerQuotas = _microsoftOnlineServicesController.Value.GetO365OffersQuotas(_packageController.Value.GetPackageContext(organization.PackageId, false), organization.Id);
				O365Offer[] offerItems = _microsoftOnlineServicesController.Value.GetO365Offers();
				long previousTime = statTimer.ElapsedMilliseconds;
				// When the customer denies GDAP this is an empty array rather than null, so the
				// method goes on to the subscription-only branch below instead of returning early.
				var licenses = o365Settings.CustomerDeniesGdap ? Array.Empty<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense>() : proxy.GetAllAssignedLicenses(o365Settings)?.ToArray();
				if (withLog)
				{
					_taskManager.Write("Licenses: " + JsonConvert.SerializeObject(licenses, Formatting.Indented));
				}
				// Each timing parameter is the elapsed time since previousTime, not the running
				// total.
				_taskManager.WriteParameter("GetAllAssignedLicenses", $"{(statTimer.ElapsedMilliseconds - previousTime):N0}ms");
				if (licenses == null)
				{
					_taskManager.WriteWarning("Licenses is null..");
					return result;
				}
				previousTime = statTimer.ElapsedMilliseconds;
				// External tenants get no subscriptions at all. Subscriptions without a SkuId are
				// dropped because every later match is by SkuId.
				TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra[] partnerSubscriptions = (o365Settings.IsExternalTenant == true) ? Array.Empty<TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra>() : proxy.GetMosSubscriptionsExtra(o365Settings).Where((TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra s) => !s.SkuId.IsNullOrEmpty()).ToArray();
				_taskManager.WriteParameter("GetMosSubscriptionsExtra", $"{(statTimer.ElapsedMilliseconds - previousTime):N0}ms");
				if (withLog)
				{
					_taskManager.Write("partnerSubscriptions: " + JsonConvert.SerializeObject(partnerSubscriptions, Formatting.Indented));
				}
				if (partnerSubscriptions == null)
				{
					_taskManager.WriteWarning("Subscriptions is null..");
					return result;
				}
				if (withLog)
				{
					_taskManager.Write("GetMosSubscriptions");
					foreach (TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra subscription in partnerSubscriptions)
					{
						_taskManager.Write($"EndDate: {subscription.EndDate}\r\nOfferId: {subscription.OfferId}\r\nOrderId: {subscription.OrderId}\r\n" + $"Quantity: {subscription.Quantity}\r\nQuantityOrigin: {subscription.QuantityOrigin}\r\n" + $"State: {subscription.State}\r\nPayer: {subscription.Payer}\r\n" + $"StartDate: {subscription.StartDate}\r\n");
					}
					_taskManager.Write("Main");
				}
				// With licenses present, only subscriptions whose SkuId matches some license
				// (case-insensitively) produce items here. With no licenses, every subscription is
				// converted with a null license.
				if (licenses.Length != 0)
				{
					foreach (TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense license in licenses)
					{
						// This overwrites the Subscriptions property on the license object itself.
						license.Subscriptions = partnerSubscriptions.Where((TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra s) => license.SkuIdString.EqualsCI(s.SkuId)).ToArray();
						List<O365LicenseStatisticsItem> licenseItems = ConvertToStatisticsItems(license.Subscriptions, license, customerId, offerQuotas, offerItems);
						if (licenseItems.Any())
						{
							result.Items.AddRange(licenseItems);
						}
					}
				}
				else
				{
					List<O365LicenseStatisticsItem> subscriptionItems = ConvertToStatisticsItems(partnerSubscriptions, null, customerId, offerQuotas, offerItems);
					if (subscriptionItems.Count != 0)
					{
						result.Items.AddRange(subscriptionItems);
					}
				}
				if (withExternalLicenses)
				{
					AddExternalLicenses(licenses, partnerSubscriptions, result, offerQuotas);
				}
				// Quota ids already covered by an item; quotas with an id of zero or less are
				// ignored, so they never count as covered.
				HashSet<int> existingQuotaIds = (from i in result.Items
					where i.Quota != null && i.Quota.QuotaId > 0
					select i.Quota.QuotaId).ToHashSet();
				// Every offer quota not yet covered gets a placeholder item whose Assigned is the
				// quota's used value.
				foreach (QuotaValueInfo quota in offerQuotas.Where((QuotaValueInfo q) => !existingQuotaIds.Contains(q.QuotaId)))
				{
					// Strips the first six characters whatever they are, e.g. "Mos.O.ABC" gives
					// "ABC". A name shorter than six characters throws
					// ArgumentOutOfRangeException.
					string offerId = quota.QuotaName.Substring("Mos.O.".Length);
					O365Offer offerItem = Array.Find(offerItems, (O365Offer o) => o.OfferId.EqualsCI(offerId));
					result.Items.Add(new O365LicenseStatisticsItem
					{
						Name = offerItem?.DisplayName ?? offerId,
						NameChain = offerItem?.DisplayName ?? offerId,
						OfferId = offerId,
						OfferIdsChain = offerId.ToUpperInvariant(),
						UnitType = ((!string.IsNullOrEmpty(offerItem?.UnitType)) ? offerItem.UnitType : "Licenses"),
						Quota = quota,
						Assigned = quota.QuotaUsedValue,
						Expired = "0",
						IsNewCommerce = O365Offer.OfferIdIsNewCommerce(offerId)
					});
				}
				// Removes the ", Licenses" text from names, then keeps only new-commerce offers or
				// items with an empty offer id, which lets external items without an offer id
				// survive. Items are ordered non-external first (false before true), then by name,
				// then by larger allocated quota, then by status.
				result.Items = result.Items.Select((O365LicenseStatisticsItem i) =>
					{
						i.Name = i.Name?.Replace(", Licenses", "", StringComparison.InvariantCultureIgnoreCase);
						i.NameChain = i.NameChain?.Replace(", Licenses", "", StringComparison.InvariantCultureIgnoreCase);
						return i;
					})
					.Where((O365LicenseStatisticsItem i) => O365Offer.OfferIdIsNewCommerce(i.OfferId) || i.OfferId.IsNullOrEmpty())
					.OrderBy((O365LicenseStatisticsItem i) => i.IsExternal)
					.ThenBy((O365LicenseStatisticsItem i) => i.Name)
					.ThenByDescending((O365LicenseStatisticsItem i) => i.Quota?.QuotaAllocatedValue)
					.ThenBy((O365LicenseStatisticsItem i) => i.Status)
					.ToList();
				// Runs after sorting, so any corrected assigned values do not change the order.
				ReplaceAssignedValuesIfNeedFromDb(itemId, result);
				_taskManager.WriteParameter($"GetO365LicenseStatistics end. ItemId={itemId}", $"{statTimer.ElapsedMilliseconds:N0}ms");
				statTimer.Reset();
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
			return result;
		}
	}

	/// <summary>
	/// Walks the O365 organizations under the top task's package. An itemId above zero restricts
	/// the walk to that one organization, and external tenants are skipped. termsAndBillings is a
	/// semicolon-separated list of "Annual" and/or "Monthly"; null or empty means every term.
	/// </summary>
	public MosSubscriptionForOrg[] GetMosSubscriptionsNearExpiration(int daysBeforeExpiration, int itemId, string termsAndBillings)
	{
		List<MosSubscriptionForOrg> result = new List<MosSubscriptionForOrg>();
		_microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(_taskManager.TopTask.PackageId, delegate(Organization org, int _, OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos)
		{
			if (itemId > 0 && org.Id != itemId)
			{
				return;
			}
			if (o365Settings.IsExternalTenantBool)
			{
				return;
			}
			_taskManager.Write("Organization: '" + org.Name + "'");
			// "Annual" matches only P1Y terms and "Monthly" only P1M. A list made only of other
			// words matches nothing, so no subscription passes the filter.
			string[] termAndBillingArray = termsAndBillings?.Split(';', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
			TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra[] partnerSubscriptions = mos.GetMosSubscriptionsExtra(o365Settings);
			TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense[] licenses = o365Settings.CustomerDeniesGdap ? Array.Empty<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense>() : mos.GetAllAssignedLicenses(o365Settings)?.ToArray();
			// Keeps Active subscriptions whose end date is on or before today plus the given days,
			// which includes dates already passed. For example, with 30 days an end date 30 days
			// away is included and one 31 days away is not.
			MosSubscriptionForOrg[] nearExpiration = (from s in partnerSubscriptions
				where s.State == TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionState.Active
				where s.EndDate.Date <= DateTime.Today.AddDays(daysBeforeExpiration).Date
				where termAndBillingArray.Length == 0 || termAndBillingArray.Any(termAndBilling => (s.TermDuration == "P1Y" && termAndBilling == "Annual") || (s.TermDuration == "P1M" && termAndBilling == "Monthly"))
				select new MosSubscriptionForOrg
				{
					// AssignedLicenses is the consumed units of the first license with the same
					// SKU, using an exact case-sensitive comparison here, or 0 when there is none.
					Organization = org,
					AssignedLicenses = licenses.FirstOrDefault((TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense l) => l.SkuIdString == s.SkuId)?.ConsumedUnits ?? 0,
					Subscription = s
				}).ToArray();
			_taskManager.Write($"Organization: '{org.Name}'. Subscriptions near expiration: {nearExpiration.Length}");
			result.AddRange(nearExpiration);
		});
		return result.ToArray();
	}

	/// <summary>
	/// Test mode returns an empty info without touching the database or ConnectWise. Otherwise an
	/// opportunity is created only when none is stored for the account, and its status is read
	/// every time.
	/// </summary>
	public async Task<MailboxLicenseOpportunityInfo> SetMailboxLicenseOpportunityAsync(int orgItemId, int packageId, string orgName, int accountId, string mailbox, string reason, bool isTestMode)
	{
		MailboxLicenseOpportunityInfo info = new MailboxLicenseOpportunityInfo();
		if (isTestMode)
		{
			return info;
		}
		ConnectWisePolicySettingsModel settings = _connectWisePolicy.GetSettings();
		// The context is disposed asynchronously in the finally block on every path, including the
		// early returns.
		EnterpriseServerContext db = _dbContextFactory.Create();
		try
		{
			MailboxLicenseOpportunitiesEntity mailboxOpportunity = db.MailboxLicenseOpportunities.FirstOrDefault((MailboxLicenseOpportunitiesEntity o) => o.AccountId == accountId);
			TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport.OpportunitiesReport connectWiseOpportunity;
			if (mailboxOpportunity == null)
			{
				PackageInfo package = _packageController.Value.GetPackage(packageId);
				string connectWiseCompanyId = _userController.Value.GetUser(package.UserId).ConnectWiseCompanyId;
				// Without a ConnectWise company id, the method returns an empty info and nothing
				// is created or stored.
				if (connectWiseCompanyId.IsNullOrEmpty())
				{
					_taskManager.WriteWarning("ConnectWise CompanyID is not set for Organization '" + orgName + "'");
					return info;
				}
				CreateOpportunityOptions options = new CreateOpportunityOptions
				{
					Name = "License required for mailbox " + mailbox,
					Notes = "Mailbox '" + mailbox + "' requires a license. " + reason,
					DefaultSalesRepIdentity = settings.MailboxMaintenanceOpportunitySalesRepDefault,
					ClosedDate = DateTimeOffset.UtcNow
				};
				int opportunityId = await _connectWiseController.CreateOpportunityAsync(options, connectWiseCompanyId);
				mailboxOpportunity = new MailboxLicenseOpportunitiesEntity
				{
					AccountId = accountId,
					OpportunityId = opportunityId,
					OrgItemId = orgItemId
				};
				db.MailboxLicenseOpportunities.Add(mailboxOpportunity);
				// The record is saved right after creation, so the next call for this account
				// finds it and skips creating another opportunity.
				await db.SaveChangesAsync();
				_taskManager.Write($"Opportunity '{opportunityId}' created for mailbox '{mailbox}'");
			}
			// Sales rep and status come from ConnectWise on each call. A null opportunity yields a
			// null rep and the status "Open".
			connectWiseOpportunity = await _connectWiseController.GetOpportunityAsync(mailboxOpportunity.OpportunityId);
			info.OpportunityId = mailboxOpportunity.OpportunityId;
			info.SalesRep = connectWiseOpportunity?.PrimarySalesRep;
			info.Status = MapMailboxOpportunityStatus(connectWiseOpportunity?.Status, settings);
			return info;
		}
		finally
		{
			if (db != null)
			{
				await db.DisposeAsync();
			}
		}
	}

	/// <summary>
	/// Compares case-insensitively with the configured won and lost values. Any other value,
	/// including null or empty, maps to "Open".
	/// </summary>
	private static string MapMailboxOpportunityStatus(string status, ConnectWisePolicySettingsModel settings)
	{
		if (!string.IsNullOrEmpty(status))
		{
			if (status.EqualsCI(settings.MailboxMaintenanceOpportunityWonStatusValue))
			{
				return "Won";
			}
			if (status.EqualsCI(settings.MailboxMaintenanceOpportunityLostStatusValue))
			{
				return "Lost";
			}
		}
		return "Open";
	}

	/// <summary>
	/// For each license, sums QuantityOrigin over the subscriptions with the same SKU. Units above
	/// that sum are reported as an external item. For example, ActiveUnits 25 with subscriptions
	/// totalling 20 gives Total 5, while a sum of 30 gives no item.
	/// </summary>
	private void AddExternalLicenses(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense[] licenses, TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra[] partnerSubscriptions, O365LicenseStatistics result, List<QuotaValueInfo> offerQuotas)
	{
		foreach (TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense license in licenses)
		{
			TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra[] myLicenseSubscriptions = partnerSubscriptions.Where((TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra s) => license.SkuIdString.EqualsCI(s.SkuId)).ToArray();
			int licenseQuantity = myLicenseSubscriptions.Sum((TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionExtra s) => s.QuantityOrigin);
			if (myLicenseSubscriptions.Length == 0 || licenseQuantity != license.ActiveUnits)
			{
				TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense o365License = AddExternalOfferIdToLicenseBySkuId(license);
				// Skips licenses without a resolved name and licenses whose subscriptions cover
				// all active units.
				if (string.IsNullOrEmpty(o365License?.Name) || license.ActiveUnits - licenseQuantity <= 0)
				{
					continue;
				}
				// The quota is looked up through the first matching subscription's offer. With no
				// subscriptions, the name searched is "Mos.O." and an empty QuotaValueInfo is
				// used, although Assigned then takes ConsumedUnits directly.
				string offerId = ((myLicenseSubscriptions.Length != 0) ? myLicenseSubscriptions[0].OfferId : string.Empty);
				QuotaValueInfo quota = offerQuotas.Find((QuotaValueInfo q) => q.QuotaName.EqualsCI("Mos.O." + offerId)) ?? new QuotaValueInfo();
				// Any warning units zero out Valid and set the status to Warning. Assigned
				// subtracts the quota's used value, e.g. 18 consumed minus 15 used gives 3.
				bool warning = license.WarningUnits > 0;
				result.Items.Add(new O365LicenseStatisticsItem
				{
					IsExternal = true,
					Total = license.ActiveUnits - licenseQuantity,
					Valid = (warning ? 0 : license.ActiveUnits - licenseQuantity),
					Assigned = ((myLicenseSubscriptions.Length == 0) ? license.ConsumedUnits : (license.ConsumedUnits - quota.QuotaUsedValue)),
					Info = GetLicenseVerboseInfo(license),
					Name = (o365License.Name ?? license.SkuPartNumber),
					NameChain = (o365License.Name ?? license.SkuPartNumber),
					OfferId = (o365License.OfferId ?? string.Empty),
					UnitType = "Licenses",
					WarningUnits = license.WarningUnits,
					Status = (warning ? "Warning" : "Active")
				});
			}
		}
	}
}
