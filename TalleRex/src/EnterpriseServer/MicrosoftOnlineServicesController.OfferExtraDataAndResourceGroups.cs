/*
 * Builds license statistics rows and add-on offer suggestions from Microsoft Online subscription
 * data, and also fills offers and user licenses with extra data, manages offer resource groups and
 * schedules a one-time quota task. The two ConvertToStatisticsItems overloads turn client or
 * partner subscriptions into O365LicenseStatisticsItem rows. AddChildAddonOffersToSubscriptions
 * then reads those rows back to decide which add-ons can still be bought and how many units remain
 * under quota. GetHealth and SaveO365ResourceGroups run inside a task-manager task, which is
 * always completed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
	public partial class MicrosoftOnlineServicesController : TalleRex.CoreEnterpriseServer.Code.Common.BaseDbContextController, TalleRex.CoreEnterpriseServer.Base.IMicrosoftOnlineServicesController
	{
		/// <summary>
		/// Attaches buyable add-on offers to each enabled row that has an offer chain; each
		/// surviving add-on's OfferId is rewritten to carry its parent chain and the remaining
		/// quota. The statistics are loaded once up front with only the flag for offer quotas set,
		/// and every row shares them.
		/// </summary>
		private void AddChildAddonOffersToSubscriptions(int itemId, TalleRex.CoreEnterpriseServer.O365LicenseStatistics result)
		{
			TalleRex.CoreEnterpriseServer.Base.HostedSolution.OrganizationStatisticsSelectively value = this._organizationController.Value.OrganizationStatisticsSelectively(itemId, false, true, false);
			foreach (TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem current in from item in result.Items
			where item.Status == "Enabled" && !string.IsNullOrEmpty(item.OfferIdsChain)
			select item)
			{
				// The base offer is the first ':'-separated segment. For a chain such as
				// "addon:base", this gives "addon", so add-ons are looked up for the leftmost
				// offer of the chain.
				string baseOffer = current.OfferIdsChain.Split(new char[]
				{
					':'
				})[0];
				// Excludes license-type offers and any add-on already enabled as "offerId:chain"
				// on this row. ToArray runs this filter before the loop below rewrites OfferId, so
				// the check still sees the plain offer ids.
				current.ChildOffers = (from offer in this.GetO365OfferAddons(baseOffer)
				where offer.UnitType != "Licenses"
				where this.CheckThatAddonNotActiveAlready(result, offer, current)
				select offer).ToArray<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer>();
				TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer[] childOffers = current.ChildOffers;
				for (int i = 0; i < childOffers.Length; i++)
				{
					TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer childOffer = childOffers[i];
					// Uses only a non-exhausted quota named "Mos.O." plus the add-on id, compared
					// case-insensitively.
					TalleRex.CoreEnterpriseServer.QuotaValueInfo quotaValueInfo = value.O365Offers.FirstOrDefault((TalleRex.CoreEnterpriseServer.QuotaValueInfo o) => !o.QuotaExhausted && o.QuotaName.Equals("Mos.O." + childOffer.OfferId, StringComparison.OrdinalIgnoreCase));
					// Units already used are the partner-paid quantities of enabled rows whose
					// chain begins with the add-on id. Rows from client subscriptions have an
					// empty chain and TotalPartner 0, so they add nothing.
					int num = (from statisticsItem in result.Items
					where statisticsItem.Status == "Enabled" && statisticsItem.OfferIdsChain.StartsWith(childOffer.OfferId, StringComparison.OrdinalIgnoreCase)
					select statisticsItem).Sum((TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem statisticsItem) => statisticsItem.TotalPartner);
					// Trace: add-on "abc" on chain "base" with 10 allocated and 3 used becomes
					// "abc:base#7". With no quota, or when used units reach the allocation, the
					// OfferId is set to null instead.
					childOffer.OfferId = ((quotaValueInfo != null && quotaValueInfo.QuotaAllocatedValue - num > 0) ? string.Format("{0}:{1}#{2}", childOffer.OfferId, current.OfferIdsChain, quotaValueInfo.QuotaAllocatedValue - num) : null);
				}
				// Drops the add-ons whose OfferId was nulled above, so ChildOffers keeps only
				// those with units left.
				current.ChildOffers = (from o in current.ChildOffers
				where !string.IsNullOrEmpty(o.OfferId)
				select o).ToArray<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer>();
			}
		}

		/// <summary>
		/// Returns false when any enabled row's chain equals the add-on id joined by ':' to the
		/// item's chain, compared case-insensitively. Rows with an empty chain never match.
		/// </summary>
		private bool CheckThatAddonNotActiveAlready(TalleRex.CoreEnterpriseServer.O365LicenseStatistics result, TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer offer, TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem item)
		{
			return !result.Items.Any((TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem statisticsItem) => !string.IsNullOrEmpty(statisticsItem.OfferIdsChain) && statisticsItem.OfferIdsChain.Equals(offer.OfferId + ":" + item.OfferIdsChain, StringComparison.OrdinalIgnoreCase) && statisticsItem.Status == "Enabled");
		}

		/// <summary>
		/// Maps client-side subscriptions to rows that carry no offer chain, no partner quantity
		/// and an empty quota. Every row gets the same license-wide Assigned count and Info text.
		/// </summary>
		private List<TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem> ConvertToStatisticsItems(TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountSubsctiption[] clientSubscriptions, TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense license)
		{
			List<TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem> list = new List<TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem>();
			TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountSubsctiption[] array = clientSubscriptions;
			for (int i = 0; i < array.Length; i++)
			{
				TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountSubsctiption s = array[i];
				TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem o365LicenseStatisticsItem = new TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem();
				// "Warning" counts as valid just like "Enabled". Any other status leaves Valid at
				// 0.
				bool flag = s.Status == "Enabled" || s.Status == "Warning";
				bool flag2 = s.Status == "Suspended";
				bool flag3 = s.Status == "Expired";
				o365LicenseStatisticsItem.Name = s.SkuPartNumber;
				o365LicenseStatisticsItem.NameChain = o365LicenseStatisticsItem.Name;
				o365LicenseStatisticsItem.OfferIdsChain = "";
				o365LicenseStatisticsItem.UnitType = "Licenses";
				o365LicenseStatisticsItem.Id = s.OcpSubscriptionId.ToString();
				o365LicenseStatisticsItem.Total = s.TotalLicenses;
				o365LicenseStatisticsItem.Valid = (flag ? s.TotalLicenses : 0);
				o365LicenseStatisticsItem.TotalPartner = 0;
				o365LicenseStatisticsItem.Suspended = (flag2 ? s.TotalLicenses : 0);
				// Expired is an empty string for suspended subscriptions. For expired ones it
				// holds the license total as text, and for every other status it is "0".
				o365LicenseStatisticsItem.Expired = (flag2 ? "" : (flag3 ? s.TotalLicenses.ToString() : "0"));
				o365LicenseStatisticsItem.Status = s.Status;
				o365LicenseStatisticsItem.SuspensionReason = "";
				o365LicenseStatisticsItem.Assigned = license.ConsumedUnits;
				o365LicenseStatisticsItem.Quota = new TalleRex.CoreEnterpriseServer.QuotaValueInfo();
				o365LicenseStatisticsItem.IsTrial = s.IsTrial;
				o365LicenseStatisticsItem.Info = this.GetLicenseVerboseInfo(license);
				list.Add(o365LicenseStatisticsItem);
			}
			return list;
		}

		/// <summary>
		/// Maps partner subscriptions to rows. Each subscription must have an account subscription
		/// with the same OcpSubscriptionId, or First throws InvalidOperationException.
		/// </summary>
		private List<TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem> ConvertToStatisticsItems(TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription[] partnerSubscriptions, TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense license, Guid partnerAccountId, List<TalleRex.CoreEnterpriseServer.QuotaValueInfo> offerQuotas, TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer[] offers)
		{
			List<TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem> list = new List<TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem>();
			TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription[] array = partnerSubscriptions;
			for (int i = 0; i < array.Length; i++)
			{
				TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MosSubscription subscription = array[i];
				TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountSubsctiption accountSubscription = license.Subscriptions.First((TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountSubsctiption s) => s.OcpSubscriptionId == subscription.Id);
				TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem o365LicenseStatisticsItem = new TalleRex.CoreEnterpriseServer.O365LicenseStatisticsItem();
				// The offer id is the last '/'-separated segment of OfferUri, lowercased. A URI
				// ending in "/ABC" gives "abc".
				string offerId = subscription.OfferUri.Split(new char[]
				{
					'/'
				}).Last<string>().ToLower();
				bool flag = subscription.State == TalleRex.Core.Common.HostedSolution.MosSubscriptionState.Suspended;
				bool flag2 = subscription.State == TalleRex.Core.Common.HostedSolution.MosSubscriptionState.Active;
				// A subscription counts as expired once the current UTC time passes EndDate.
				// Warning applies only to active subscriptions whose EndDate falls within the next
				// 7 days.
				bool flag3 = DateTime.UtcNow > subscription.EndDate;
				bool flag4 = flag2 && DateTime.UtcNow.AddDays(7.0) > subscription.EndDate;
				TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer o365Offer = offers.FirstOrDefault((TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer o) => this.EqualsIC(o.OfferId, offerId));
				// A known license-type offer shows its display name, or the offer id when that
				// name is null. Add-ons and unknown offers show the subscription's NameChain.
				o365LicenseStatisticsItem.Name = ((o365Offer == null || !(o365Offer.UnitType == "Licenses")) ? subscription.NameChain : (o365Offer.DisplayName ?? offerId));
				o365LicenseStatisticsItem.NameChain = subscription.NameChain;
				o365LicenseStatisticsItem.OfferIdsChain = subscription.OfferIdsChain.ToLower();
				o365LicenseStatisticsItem.UnitType = o365Offer?.UnitType ?? "Licenses";
				o365LicenseStatisticsItem.Id = subscription.Id.ToString();
				o365LicenseStatisticsItem.Total = subscription.Quantity;
				// Valid is zero for suspended or expired subscriptions, even when the state is
				// still active.
				o365LicenseStatisticsItem.Valid = ((flag || flag3) ? 0 : subscription.Quantity);
				// Counts the quantity toward partner usage only when the partner account is the
				// payer. AddChildAddonOffersToSubscriptions sums this value.
				o365LicenseStatisticsItem.TotalPartner = ((subscription.Payer == partnerAccountId) ? subscription.Quantity : 0);
				o365LicenseStatisticsItem.Suspended = (flag ? subscription.Quantity : 0);
				o365LicenseStatisticsItem.Expired = (flag3 ? subscription.Quantity.ToString() : "0");
				o365LicenseStatisticsItem.ExpiredDate = subscription.EndDate.ToString("d");
				// A near-expiry warning takes precedence over "Enabled". States other than active
				// keep their enum name.
				o365LicenseStatisticsItem.Status = (flag4 ? "Warning" : (flag2 ? "Enabled" : subscription.State.ToString()));
				o365LicenseStatisticsItem.SuspensionReason = subscription.SuspensionReason;
				o365LicenseStatisticsItem.Assigned = license.ConsumedUnits;
				// Falls back to an empty QuotaValueInfo when no quota matches "Mos.O." plus the
				// offer id.
				o365LicenseStatisticsItem.Quota = (offerQuotas.FirstOrDefault((TalleRex.CoreEnterpriseServer.QuotaValueInfo q) => this.EqualsIC(q.QuotaName, "Mos.O." + offerId)) ?? new TalleRex.CoreEnterpriseServer.QuotaValueInfo());
				o365LicenseStatisticsItem.IsTrial = accountSubscription.IsTrial;
				o365LicenseStatisticsItem.Info = this.GetLicenseVerboseInfo(license);
				list.Add(o365LicenseStatisticsItem);
			}
			return list;
		}

		/// <summary>
		/// Produces five "Name: value" lines joined with CRLF, one for each unit counter of the
		/// license.
		/// </summary>
		private string GetLicenseVerboseInfo(TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD.MsolAccountLicense license)
		{
			return string.Format("ActiveUnits: {0}\r\nWarningUnits: {1}\r\nSuspendedUnits: {2}\r\nLockedOutUnits: {3}\r\nConsumedUnits: {4}", new object[]
			{
				license.ActiveUnits,
				license.WarningUnits,
				license.SuspendedUnits,
				license.LockedOutUnits,
				license.ConsumedUnits
			});
		}

		/// <summary>
		/// Compares with invariant-culture case folding. Two nulls compare equal, and a single null
		/// compares unequal.
		/// </summary>
		private bool EqualsIC(string str1, string str2)
		{
			return string.Equals(str1, str2, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// A null offer is ignored. Prices are appended to the existing list, so a second call
		/// duplicates them. Resource groups are replaced.
		/// </summary>
		private void FillOfferWithExtraData(TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer offer)
		{
			if (offer == null)
			{
				return;
			}
			offer.Prices.AddRange(this.GetO365OfferPrices(offer.OfferId));
			offer.ResourceGroups = this.GetO365OfferResourceGroups(offer.OfferId);
		}

		/// <summary>
		/// Fills each license in turn with the same tenant arguments.
		/// </summary>
		public void FillLicensesWithExtraData(int itemId, string upn, string objectId, IEnumerable<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense> licenses)
		{
			foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense license in licenses)
			{
				this.FillLicensesWithExtraData(itemId, upn, objectId, license);
			}
		}

		/// <summary>
		/// The organization is resolved from the license's ItemId, while the O365 settings come
		/// from the itemId argument. If no organization is found, the method returns and
		/// ServicePlans stays unchanged.
		/// </summary>
		public void FillLicensesWithExtraData(int itemId, string upn, string objectId, TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense license)
		{
			TalleRex.Core.Common.HostedSolution.Organization organization = this._organizationController.Value.GetOrganization(license.ItemId);
			if (organization == null)
			{
				return;
			}
			int mosServiceId = this.GetMosServiceId(organization.PackageId);
			TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices microsoftOnlineServices = this.GetMicrosoftOnlineServices(mosServiceId, 0);
			TalleRex.Core.Common.HostedSolution.OrganizationO365Settings organizationO365Settings = this._organizationController.Value.GetOrganizationO365Settings(itemId);
			// Replaces ServicePlans with the plans the service returns for this user and SKU.
			license.ServicePlans = microsoftOnlineServices.GetUserO365ServicePlans(upn, objectId, organizationO365Settings, license.SkuId).ToList<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365LicenseServicePlan>();
		}

		/// <summary>
		/// Adds the one-time full-quota schedule under package 1 unless a schedule with that task
		/// id already exists. Any exception during the check or the add is swallowed, so callers
		/// never see a failure.
		/// </summary>
		public void StartSetFullQuotaTask(int packageId)
		{
			string text = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION";
			try
			{
				if (!this.CheckScheduleTaskRun(1, text))
				{
					this.AddScheduleTask(1, text, "Set Full Quota Subscriptions (Quota changed)", new TalleRex.CoreEnterpriseServer.ScheduleTaskParameterInfo[0]);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns true as soon as any schedule of the package has exactly this task id, compared
		/// ordinally and case-sensitively.
		/// </summary>
		private bool CheckScheduleTaskRun(int packageId, string taskId)
		{
			List<TalleRex.CoreEnterpriseServer.ScheduleInfo> list = new List<TalleRex.CoreEnterpriseServer.ScheduleInfo>();
			ObjectUtils.FillCollectionFromDataSet<TalleRex.CoreEnterpriseServer.ScheduleInfo>(list, this._schedulerController.Value.GetSchedules(packageId));
			foreach (TalleRex.CoreEnterpriseServer.ScheduleInfo current in list)
			{
				if (current.TaskId == taskId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Creates an enabled one-time schedule that starts one minute from now in local time. It
		/// returns the value AddSchedule gives back.
		/// </summary>
		private int AddScheduleTask(int packageId, string taskId, string taskName, params TalleRex.CoreEnterpriseServer.ScheduleTaskParameterInfo[] scheduleTaskParameters)
		{
			int result = 0;
			TalleRex.CoreEnterpriseServer.ScheduleInfo info = new TalleRex.CoreEnterpriseServer.ScheduleInfo
			{
				PackageId = packageId,
				TaskId = taskId,
				ScheduleName = taskName,
				ScheduleTypeId = "OneTime",
				FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
				ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
				Interval = 3600,
				StartTime = DateTime.Now.AddMinutes(1.0),
				MaxExecutionTime = 3600,
				PriorityId = "Normal",
				Enabled = true,
				WeekMonthDay = 1,
				HistoriesNumber = 0
			};
			result = this._schedulerController.Value.AddSchedule(info);
			return result;
		}

		/// <summary>
		/// Returns true on the first offer whose resource groups contain one with exactly this
		/// name. It runs one lookup per offer until a match, and returns false for an empty
		/// sequence.
		/// </summary>
		public bool CheckMosOfferResourceGroup(string resourceGroup, IEnumerable<string> offerIds)
		{
			foreach (string current in offerIds)
			{
				if (this.GetO365OfferResourceGroups(current).Any((TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup x) => x.Name == resourceGroup))
				{
					return true;
				}
			}
			return false;
		}

		public List<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup> GetAllO365ResourceGroups()
		{
			return ObjectUtils.CreateListFromDataSet<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup>(this._dataProvider.Value.GetAllO365ResourceGroups());
		}

		public List<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup> GetO365OfferResourceGroups(string offerId)
		{
			return ObjectUtils.CreateListFromDataSet<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup>(this._dataProvider.Value.GetO365OfferResourceGroups(offerId));
		}

		/// <summary>
		/// Replaces an offer's resource groups: all existing links are removed first, then one link
		/// is added per group Id. An empty list therefore leaves the offer with none.
		/// </summary>
		public void SaveO365ResourceGroups(string offerId, List<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup> resourceGroups)
		{
			this._taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "SAVE_O365OFFER_RESOURCE_GROUPS");
			try
			{
				if (offerId == null)
				{
					// Thrown inside the try, so a null offer id is also recorded through
					// WriteError.
					throw new ArgumentNullException("offerId");
				}
				this._dataProvider.Value.RemoveAllO365OfferResourceGroups(offerId);
				foreach (TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup current in resourceGroups)
				{
					this._dataProvider.Value.AddO365OfferResourceGroup(offerId, current.Id);
				}
			}
			catch (Exception ex)
			{
				// Rethrows whatever WriteError returns for the exception. The finally block still
				// completes the task.
				throw this._taskManager.Value.WriteError(ex);
			}
			finally
			{
				this._taskManager.Value.CompleteTask();
			}
		}

		/// <summary>
		/// Builds one health item per distinct service name reported for the tenant, each listing
		/// the incidents that affect that service. A missing organization throws, and like any
		/// other failure it is logged and rethrown.
		/// </summary>
		public TalleRex.CoreEnterpriseServer.O365Health GetHealth(int itemId)
		{
			this._taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_HEALTH");
			TalleRex.CoreEnterpriseServer.O365Health result;
			try
			{
				TalleRex.Core.Common.HostedSolution.Organization organization = this._organizationController.Value.GetOrganization(itemId);
				if (organization == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				TalleRex.Core.Common.HostedSolution.OrganizationO365Settings organizationO365Settings = this._organizationController.Value.GetOrganizationO365Settings(itemId);
				// The proxy calls and the building of the result all happen under LockObject. The
				// lazy incident query is enumerated by the ToArray calls before the lock is
				// released.
				lock (this.LockObject)
				{
					TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices microsoftOnlineServices = this.GetMicrosoftOnlineServices(this.GetMosServiceId(organization.PackageId), itemId);
					TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.ServiceInformationList serviceInformationForTenant = microsoftOnlineServices.GetServiceInformationForTenant(organizationO365Settings, "en-US");
					TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.TenantDomainEventList eventsForTenant = microsoftOnlineServices.GetEventsForTenant(organizationO365Settings, new TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.EventType[]
					{
						TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.EventType.Incident
					}, 7, "en-US");
					// Flattens the service names from every information block and removes
					// duplicates.
					IEnumerable<string> enumerable = (from i in serviceInformationForTenant.Infos
					from info in i.ServiceInformations
					select info.ServiceName).Distinct<string>();
					// Flattens the incidents of all events and keeps the first incident per Id, so
					// an incident reported in several events appears once.
					IEnumerable<TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.Incident> incidents = (from g in (from e in eventsForTenant.Events
					select e.Incidents).SelectMany((TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.Incident[] e) => e).GroupBy((TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.Incident e) => e.Id)
					select g.First<TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.Incident>()).Cast<TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.Incident>();
					result = new TalleRex.CoreEnterpriseServer.O365Health
					{
						Items = (from n in enumerable
						select new TalleRex.CoreEnterpriseServer.O365HealthItem
						{
							// Services with no matching incident still appear, with an empty
							// array. The incidents that do match are ordered newest StartTime
							// first.
							ServiceName = n,
							Incidents = (from i in incidents
							where i.AffectedServiceHealthStatus.Any((TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.ServiceHealthStatus s) => s.ServiceName == n)
							orderby i.StartTime descending
							select i).ToArray<TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService.Incident>()
						}).ToArray<TalleRex.CoreEnterpriseServer.O365HealthItem>()
					};
				}
			}
			catch (Exception ex)
			{
				this._taskManager.Value.WriteError(ex);
				throw;
			}
			finally
			{
				this._taskManager.Value.CompleteTask();
			}
			return result;
		}
	}
}
