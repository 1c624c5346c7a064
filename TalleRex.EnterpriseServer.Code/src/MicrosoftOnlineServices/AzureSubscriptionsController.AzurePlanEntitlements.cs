using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.EnterpriseServer.Base.Azure;
using Rate = TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Rate;
using Meter = TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.Meter;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class AzureSubscriptionsController : IAzureSubscriptionsController
	{
		public PartnerSubscription GetCustomerAzurePlanSubscription(int itemId)
		{
			var org = GetOrganizationById(itemId);
			var mosProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
				_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), itemId);
			var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);
			// Without a tenant or a stored plan an empty subscription is returned rather than
			// null. With a plan, the result is the first subscription of the plan, or null when
			// the plan has none.
			if (o365Settings != null && o365Settings.TenantId.HasValue && o365Settings.OrganizationAzureSettings != null && o365Settings.OrganizationAzureSettings.AzurePlanId != null)
			{
				var tenantId = o365Settings.TenantId.Value;
				var tenantIdStr = tenantId.ToString("D", CultureInfo.InvariantCulture);
				var customerAzurePlanSubscriptions = mosProxy.GetAzurePlanSubscriptionsFullInfo(tenantIdStr, o365Settings.OrganizationAzureSettings.AzurePlanId);
				return customerAzurePlanSubscriptions.FirstOrDefault();
			}
			else
				return new PartnerSubscription();

		}

		public PartnerSubscription[] GetCustomerAzurePlanSubscriptionsById(int itemId, string azurePlanSubscriptionId)
		{
			var org = GetOrganizationById(itemId);
			var mosProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
				_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), itemId);
			var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);
			// Only the tenant is checked: the caller passes the plan id, and without a tenant the
			// result is an empty array.
			if (o365Settings != null && o365Settings.TenantId.HasValue)
			{
				var tenantId = o365Settings.TenantId.Value;
				var tenantIdStr = tenantId.ToString("D", CultureInfo.InvariantCulture);
				var customerAzurePlanSubscriptions = mosProxy.GetAzurePlanSubscriptionsFullInfo(tenantIdStr, azurePlanSubscriptionId);
				return customerAzurePlanSubscriptions.ToArray();
			}
			else
				return [];
		}

		/// <summary>
		/// Tells whether the organization still has Azure subscriptions in use. Entitlements
		/// disabled by a suspend count as in use. With a stored Azure plan, every subscription
		/// of the plan that is neither cancelled nor terminated counts; without one, the active
		/// and pending legacy subscriptions count.
		/// </summary>
		public bool HasActiveAzureSubscriptions(int organizationItemId)
		{
			// Checked first, so a suspended organization counts as in use even when Partner Center
			// shows nothing live.
			if (AzureSuspendRecords.HasDisabledEntitlements(_organizationController.Value, organizationItemId))
			{
				return true;
			}

			var azurePlanId = _organizationController.Value.GetOrganizationO365Settings(organizationItemId)?.OrganizationAzureSettings?.AzurePlanId;
			// An empty stored id is treated like no stored id, so the legacy subscriptions are
			// checked instead.
			if (!string.IsNullOrEmpty(azurePlanId))
			{
				var subscriptions = GetCustomerAzurePlanSubscriptionsById(organizationItemId, azurePlanId);
				// Every status except Cancelled and Terminated counts, so pending and suspended
				// subscriptions keep the organization in use.
				return subscriptions.Any(subscription =>
					subscription.Status != SubscriptionStatus.Cancelled &&
					subscription.Status != SubscriptionStatus.Terminated);
			}

			var legacySubscriptions = GetExistingAzureSubscriptions(organizationItemId);
			return legacySubscriptions.Any(subscription =>
				subscription.State == MosSubscriptionState.Active ||
				subscription.State == MosSubscriptionState.Pending);
		}

		/// <summary>
		/// Lists the live Azure subscriptions on the Azure plan of the organization, with their
		/// friendly name, identifier and state. The plan is the stored one or, when none is
		/// stored, the one resolved from the existing Azure subscriptions.
		/// </summary>
		public LiveAzureEntitlement[] GetLiveAzureEntitlements(int itemId)
		{
			var org = GetOrganizationById(itemId);
			var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

			var azurePlanId = ResolveAzurePlanId(itemId, o365Settings, out _);
			if (azurePlanId == null || o365Settings == null || !o365Settings.TenantId.HasValue)
			{
				return [];
			}

			return GetCustomerAzurePlanSubscriptionsById(itemId, azurePlanId)
				.Where(s => AzureRemovalRules.IsLive(s.Status))
				.Select(s => new LiveAzureEntitlement
				{
					OrganizationId = itemId,
					OrganizationName = org.Name,
					AzurePlanId = azurePlanId,
					EntitlementId = s.Id,
					FriendlyName = s.FriendlyName,
					StatusStr = s.StatusStr
				})
				.ToArray();
		}

		/// <summary>
		/// Cancels the live Azure subscriptions of the organization and stores the Azure plan
		/// the cancellation acted on.
		/// </summary>
		public AzureEntitlementsCancelResult CancelLiveAzureEntitlements(int itemId)
		{
			var result = new AzureEntitlementsCancelResult();
			var org = GetOrganizationById(itemId);
			var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

			var azurePlanId = ResolveAzurePlanId(itemId, o365Settings, out var wasStored);
			if (azurePlanId == null || o365Settings == null || !o365Settings.TenantId.HasValue)
			{
				// Nothing to cancel, so the record of a suspend is cleared.
				ForgetAzureDisabledBySuspend(itemId);
				return result;
			}

			// The live list is read again from Partner Center, so the plan and tenant must already
			// have passed the check above; the same plan is resolved again inside this call.
			var entitlements = GetLiveAzureEntitlements(itemId);

			var mosProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
				_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), itemId);
			var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

			foreach (var entitlement in entitlements)
			{
				var subject = $"organization '{org.Name}', Azure plan {azurePlanId}, " +
					$"subscription '{entitlement.FriendlyName}' ({entitlement.EntitlementId})";

				try
				{
					// Accepted doesn't mean removed: Partner Center removes the subscription
					// asynchronously.
					mosProxy.CancelAzurePlanEntitlement(tenantId, azurePlanId, entitlement.EntitlementId);
					entitlement.Accepted = true;
					result.Accepted.Add(entitlement);
					_taskManager.Write("Azure subscription cancellation accepted: " + subject);
				}
				catch (Exception ex)
				{
					entitlement.Error = ex.Message;
					result.Failed.Add(entitlement);
					_taskManager.WriteError(ex, "Azure subscription cancellation failed: " + subject);
				}
			}

			// A plan that was already stored is never written again. A plan resolved from the
			// legacy subscriptions is stored only when a cancellation was accepted or there was
			// nothing live to cancel, so a run where every cancellation failed leaves nothing
			// stored.
			if (!wasStored)
			{
				// Store the plan the cancellation acted on, so later runs find it without
				// resolving it again.
				if (result.Accepted.Count > 0 || entitlements.Length == 0)
				{
					o365Settings.OrganizationAzureSettings ??= new OrganizationAzureSettings();
					o365Settings.OrganizationAzureSettings.AzurePlanId = azurePlanId;
				}
			}

			if (result.Accepted.Count > 0 && o365Settings.OrganizationAzureSettings != null)
			{
				// The stored subscription ids no longer apply once a cancellation is accepted.
				o365Settings.OrganizationAzureSettings.SubscriptionsIds = [];
			}

			// Saved only when the settings have changed.
			if (result.Accepted.Count > 0 || !wasStored && entitlements.Length == 0)
			{
				_organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
			}

			if (result.Failed.Count == 0)
			{
				// The record of a suspend is kept while any cancellation has failed.
				ForgetAzureDisabledBySuspend(itemId);
			}

			return result;
		}

		/// <summary>
		/// Clears the record of Azure subscriptions disabled by a customer suspend, so activating
		/// the organization does not re-enable them.
		/// </summary>
		private void ForgetAzureDisabledBySuspend(int itemId)
		{
			if (AzureSuspendRecords.Clear(_organizationController.Value, _dataProvider, itemId))
			{
				_taskManager.Write(
					$"Azure subscriptions of organization {itemId} disabled by a customer Suspend are removed for good too: Activate will not re-enable them");
			}
		}

		/// <summary>
		/// The Azure plan of the organization, whether stored earlier or still live in the
		/// customers partnership. <paramref name="wasStored"/> says which.
		/// </summary>
		private string? ResolveAzurePlanId(int itemId, OrganizationO365Settings? o365Settings, out bool wasStored)
		{
			var stored = o365Settings?.OrganizationAzureSettings?.AzurePlanId;
			wasStored = !string.IsNullOrEmpty(stored);
			if (wasStored)
			{
				return stored;
			}

			// No stored plan: take a live one, preferring an Active one over a Pending one.
			var live = (GetExistingAzureSubscriptions(itemId)
					?? throw new InvalidOperationException("The Azure plan of the organization could not be read from Partner Center."))
				.Where(p => p.State == MosSubscriptionState.Active || p.State == MosSubscriptionState.Pending);
			// Sorting on the bool descending puts Active (true) before Pending (false); with
			// several plans of the same state, the first one in the list wins.
			var plan = live.OrderByDescending(p => p.State == MosSubscriptionState.Active).FirstOrDefault();
			return plan?.Id.ToString("D", CultureInfo.InvariantCulture);
		}

		private Organization GetOrganizationById(int itemId)
		{
			var org = _organizationController.Value.GetOrganization(itemId);
			if (org == null)
				throw new NullReferenceException("Organization not found");
			return org;
		}

		public void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName)
		{

			using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CHANGE_AZURE_SUBSCRIPTION_FRIENDLY_NAME"))
			{
				try
				{
					var org = GetOrganizationById(itemId);
					var mosProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
						_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), itemId);
					var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);
					if (o365Settings != null && o365Settings.TenantId.HasValue && o365Settings.OrganizationAzureSettings != null && o365Settings.OrganizationAzureSettings.AzurePlanId != null)
					{
						var tenantId = o365Settings.TenantId.Value;
						var tenantIdStr = tenantId.ToString("D", CultureInfo.InvariantCulture);
						var planId = o365Settings.OrganizationAzureSettings.AzurePlanId;
						// Only the first subscription of the plan is renamed; with several
						// subscriptions, the rest keep their names.
						var subscriptionId = mosProxy.GetAzurePlanSubscriptions(tenantIdStr, planId).FirstOrDefault();
						mosProxy.UpdateSubscriptionFriendlyName(tenantIdStr, subscriptionId, newFriendlyName);
					}

				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		public int RunChangeAzureSubscriptionFriendlyNameTask(int itemId, string friendlyName)
		{
			var org = _organizationController.Value.GetOrganization(itemId, false);
			var orgO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
			// The in-progress flag lets only one rename job per organization be queued at a time;
			// while it is set this returns 0 without queuing.
			if (orgO365Settings.ChangingAzureSubscriptionFriendlyNameInProgress)
				return 0;
			orgO365Settings.ChangingAzureSubscriptionFriendlyNameInProgress = true;
			_organizationController.Value.UpdateOrganizationO365Settings(itemId, orgO365Settings);

			int res = -1;
			try
			{
			res = _schedulerController.Value.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_CHANGE_AZURE_SUBSCRIPTION_FRIENDLY_NAME", "Change Azure Subscription Name. '" + org.Name + "'",
				[
					new()
					{
						DataType = ScheduleTaskParameterType.Int,
						ParameterId = "ORGANIZATION_ITEM_ID",
						ParameterValue = itemId.ToString()
					},
					new()
					{
						DataType = ScheduleTaskParameterType.Int,
						ParameterId = "FRIENDLY_NAME",
						ParameterValue = friendlyName
					},
					new()
					{
						DataType = ScheduleTaskParameterType.String,
						ParameterId = "NOTIFY_EMAIL",
						ParameterValue = _userController.Value.GetUserInternally(_securityContext.User.UserId)!.Email
					}
				], int.MaxValue);
			}
			finally
			{
			// A negative result or a throw means no task was queued, so the flag is reset to let a
			// later call try again. Any other result leaves it set.
			if (res < 0)
			{
				orgO365Settings.ChangingAzureSubscriptionFriendlyNameInProgress = false;
				_organizationController.Value.UpdateOrganizationO365Settings(itemId, orgO365Settings);
			}
			}
			return res;
		}

		/// <summary>
		/// Queues the task that suspends the Azure plan of the organization once all of its
		/// cancelled Azure subscriptions have been removed. The removal of a partner managed
		/// Azure subscription is started by the cancellation and done by Partner Center later,
		/// so the plan is suspended in a later run.
		/// </summary>
		/// <returns>The id of the queued task, or 0 when one is already queued for the
		/// organization.</returns>
		public int RunSuspendAzurePlanAfterCancelTask(int itemId)
		{
			var org = _organizationController.Value.GetOrganization(itemId, false)!;
			var orgO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId)
				?? throw new InvalidOperationException(
					$"Organization {itemId} has no Microsoft 365 settings, so its Azure plan cannot be suspended.");
			// Only one suspend job is queued per organization: while the flag is set, a second
			// call returns 0.
			if (orgO365Settings.SuspendingAzurePlanAfterCancelInProgress)
				return 0;
			orgO365Settings.SuspendingAzurePlanAfterCancelInProgress = true;
			_organizationController.Value.UpdateOrganizationO365Settings(itemId, orgO365Settings);

			// Starting at -1 lets the finally block reset the flag when CreateOneTimeTask throws
			// as well as when it returns a negative id, so a failed queue never leaves the
			// organization blocked.
			int res = -1;
			try
			{
				res = _schedulerController.Value.CreateOneTimeTask(
					org.PackageId,
					"SCHEDULE_TASK_AZURE_PLAN_SUSPEND_AFTER_CANCEL",
					"Suspend Azure plan after cancellation. '" + org.Name + "'",
					[
						new()
						{
							DataType = ScheduleTaskParameterType.Int,
							ParameterId = "ORGANIZATION_ITEM_ID",
							ParameterValue = itemId.ToString()
						},
						new()
						{
							DataType = ScheduleTaskParameterType.String,
							ParameterId = "NOTIFY_EMAIL",
							ParameterValue = _userController.Value.GetUserInternally(_securityContext.User.UserId)!.Email
						}
					], int.MaxValue);
			}
			finally
			{
				if (res < 0)
				{
					orgO365Settings.SuspendingAzurePlanAfterCancelInProgress = false;
					_organizationController.Value.UpdateOrganizationO365Settings(itemId, orgO365Settings);
				}
			}
			return res;
		}

		/// <summary>
		/// Lists a line for each cancelled subscription on the plan. Any failure is logged and
		/// gives an empty list, so the caller's work carries on.
		/// </summary>
		private IEnumerable<string> DescribeCancelledEntitlements(int itemId, string? orgName, string azurePlanId)
		{
			try
			{
				var cancelled = GetCustomerAzurePlanSubscriptionsById(itemId, azurePlanId)
					.Where(s => s.Status == SubscriptionStatus.Cancelled);
				return cancelled
					.Select(s => $"Organization '{orgName}': Azure subscription '{s.FriendlyName}' " +
						$"({s.Id}) is cancelled")
					.ToList();
			}
			catch (Exception ex)
			{
				// Not finding out the state is no reason to fail the main work.
				_taskManager.WriteError(ex, "Could not list the cancelled Azure subscriptions of organization '" + orgName + "'");
				return [];
			}
		}

		public MetersPaged GetAzureRateCadrMetersPaged(string filterColumn, string filterValue,
			string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn)
		{
			var retVal = new MetersPaged();
			var set = _azureDataProvider.GetAzureRateCadrMetersPaged(filterColumn, filterValue,
				filterAdditionalExpression, maximumRows, startRowIndex, sortColumn);
			// The first table holds a single row with the total count; the second table holds the
			// requested page of meters.
			retVal.RecordsCount = (int)set.Tables[0].Rows[0][0];
			var accounts = new List<Meter>();
			ObjectUtils.FillCollectionFromDataView(accounts, set.Tables[1].DefaultView);
			retVal.Meters = [.. accounts];
			return retVal;
		}

		public Rate[] GetAzureRateCardMeteRates(long meterId)
		{
			var set = _azureDataProvider.GetAzureRateCardMeterRates(meterId);
			var accounts = new List<Rate>();
			ObjectUtils.FillCollectionFromDataView(accounts, set.Tables[0].DefaultView);
			return [.. accounts];
		}

		public RateCard[] GetAzureRateCards()
		{
			var set = _azureDataProvider.GetAzureRateCards();
			var accounts = new List<RateCard>();
			ObjectUtils.FillCollectionFromDataView(accounts, set.Tables[0].DefaultView);
			return [.. accounts];
		}

		/// <summary>
		/// useAdditionalSubscriptions is not read; both this method and the V2 one save records the
		/// same way, under different task names.
		/// </summary>
		public void UpdateAzurePlanUtilizationRecords(int packageId, bool useAdditionalSubscriptions = false)
		{
			ProcessAzurePlanUtilizationRecordsV2(packageId, "UPDATE_AZURE_PLAN_UTILIZATION_RECORDS",
				(organizationItemId, utilizationRecords) =>
				{
					_taskManager.InterruptionPoint();
					SaveUtilizationRecordsToDb(utilizationRecords, organizationItemId);
				});
			
		}

		public void UpdateAzurePlanUtilizationRecordsV2(int packageId)
		{
			ProcessAzurePlanUtilizationRecordsV2(packageId, "UPDATE_AZURE_PLAN_UTILIZATION_RECORDS_V2",
				(organizationItemId, utilizationRecords) =>
				{
					_taskManager.InterruptionPoint();
					SaveUtilizationRecordsToDb(utilizationRecords, organizationItemId);
				});
		}

		private void SaveUtilizationRecordsToDb(UtilizationRecordAzurePlan[] utilizationRecords, int organizationItemId)
		{
			var org = _organizationController.Value.GetOrganization(organizationItemId, false)!;
			var count = 0;
			// Records are saved oldest first by usage start time. A record that fails is logged
			// with its fields and skipped, so Count covers only the saved records.
			foreach (var record in utilizationRecords.OrderBy(r => r.UsageStartTimeUtc))
			{
				_taskManager.InterruptionPoint();
				try
				{
					var subCode = GetAzureSubscriptionCode(organizationItemId, record.SubscriptionId);
					_azureDataProvider.AddOrUpdateAzurePlanUtilizationRecord(organizationItemId, subCode, record);
					count += 1;
				}
				catch (Exception ex)
				{
					this._taskManager.WriteError($"AzurePlanUtilizationRecord: {record.UsageStartTimeUtc:O}; {record.SubscriptionId}; {record.UsageEndTimeUtc:O}; {record.ResourceId}; {record.ResourceName}; {record.ResourceUri}; {record.Quantity}; {record.Unit}; {record.RateOfPartnerEarnedCredit}");
					this._taskManager.WriteError(ex);
				}
			}
			this._taskManager.Write($"Organization '{org.Name}' saved to DB. Count={count}");
		}

		/// <summary>
		/// For the current month this gives today's date; for any other month, the last day of that
		/// month. For example, with today in another month, year 2024 and month 2 give 29 February
		/// 2024.
		/// </summary>
		private DateTime GetWorkDate(int year, int month)
		{
			var currentDateUtc = DateTime.Today;
			var day = currentDateUtc.Year == year && currentDateUtc.Month == month ? currentDateUtc.Day : GetLastDayOfMonth(year, month).Day;
			return new DateTime(year, month, day);
		}

		private DateTime GetLastDayOfMonth(int year, int month)
		{
			// last day of a month
			var date = new DateTime(year, month, 1);
			// Going to the first of the next month and back one day handles month lengths and leap
			// years. For example, 1 February 2023 becomes 1 March 2023, then 28 February 2023.
			date = date.AddMonths(1);
			return date.AddDays(-1);
		}
	}
}
