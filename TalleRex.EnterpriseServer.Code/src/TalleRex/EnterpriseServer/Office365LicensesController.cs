/*
 * Manages Office 365 user licenses for hosted organizations. It assigns, changes and removes
 * licenses for one user or many, edits service plans, syncs local license records with the remote
 * tenant, and keeps partner subscription quantities in step with quotas. Single-user operations
 * run inside a TaskManager result task: they look up the organization, its O365 settings and the
 * MicrosoftOnlineServices provider, adjust or create the partner's subscription, call the remote
 * service, and only then write to DataProvider. Bulk entry points either schedule a one-time task
 * after setting the organization's BatchAssignOrChangeLicensesPending flag, or process encoded
 * action strings one by one or in thread batches. Offer ids may be colon-joined chains whose first
 * segment is the offer used for quota and display and whose remaining segments are passed on as
 * parent offers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Scheduling.Helper;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;
using ServiceProviderItem = TalleRex.Providers.ServiceProviderItem;
using static TalleRex.EnterpriseServer.MicrosoftOnlineServicesController;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Holds the instance bulk-change helpers; most operations are static and touch no instance
	/// state, and _maxThreadsNumber is read only by the threaded service-plan path.
	/// </summary>
	public class Office365LicensesController : Singleton<Office365LicensesController>
	{
		/// <summary>
		/// Batch size for RunChangeLicenseActionsMultithreaded. ChangeO365UsersServicePlans sets it
		/// before each run, from its argument or from the MultithreadingSettings system setting.
		/// </summary>
		private int _maxThreadsNumber;

		/// <summary>
		/// Status code written after "Error." for bulk-assign users whose license was stored but
		/// whose Skype Online user plan step threw.
		/// </summary>
		private const string MosAddO365LicenseToUserSkypeonlineUseplan =
			"MOS_ADD_O365_LICENSE_TO_USER_SKYPEONLINE_USEPLAN";

		#region Bulk actions

		/// <summary>
		/// Applies encoded license actions one after another for the given initiator and returns
		/// one result object per action. Per-action failures are captured in the results instead of
		/// being thrown.
		/// </summary>
		public List<ChangeO365LicenseResultObject> ChangeO365UsersLicenses(string[] actionsData, UserInfo selectedUser)
		{
			// start task
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CHANGE_OFFICE365_USERS_LICENSES");
			var result = new List<ChangeO365LicenseResultObject>();
			try
			{
				// OrderBy is lazy, so the ChangeLicenseAction parsing runs when the foreach first
				// enumerates, and every entry is sorted before any action runs. One malformed
				// string therefore throws into the catch below, is logged and rethrown, and no
				// action is applied. Sorting by AccountId, then by the numeric ActionType, keeps
				// each account's actions together in enum order.
				var actions = actionsData.OrderBy(item => new ChangeLicenseAction(item).AccountId)
					.ThenBy(item => (int)new ChangeLicenseAction(item).ActionType);
				foreach (var actionData in actions)
				{
					// DoChangeLicenseAction catches its own exceptions, so a failing action yields
					// a result with IsSuccess false and the loop goes on.
					var changeLicenseResult = DoChangeLicenseAction(actionData, selectedUser);
					result.Add(changeLicenseResult);
				}
				return result;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
				throw;
			}
			finally
			{
				// Runs on both success and rethrow, closing the task opened by StartTask.
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Queues the license actions as a one-time scheduled task instead of running them now.
		/// Returns the id from CreateOneTimeTask, or -2201 when the organization's pending flag is
		/// already set.
		/// </summary>
		public int RunChangeO365LicensesTask(int itemId, string[] actionsData, UserInfo selectedUser)
		{
			var settings = OrganizationController.GetOrganizationO365Settings(itemId);
			// The pending flag guards the organization: it is set and saved before the task is
			// created, and nothing in this method clears it. While it stays set, this method,
			// RunAssignO365LicenseTask and RunChangeO365ServicePlansTask all return -2201.
			if (settings.BatchAssignOrChangeLicensesPending)
			{
				return -2201;
			}
			settings.BatchAssignOrChangeLicensesPending = true;
			OrganizationController.UpdateOrganizationO365Settings(itemId, settings);
			
			var org = OrganizationController.GetOrganization(itemId, false);
			// All parameters travel as strings. The actions array is JSON-serialized, and the
			// initiator's email is read from the current SecurityContext user at scheduling time
			// and stored with the task.
			var taskParams = new[]
			{
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.String,
					ParameterId = "ACTIONS_DATA_SERIALIZED",
					ParameterValue = JsonConvert.SerializeObject(actionsData)
				},
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.String,
					ParameterId = "INITIATOR_EMAIL",
					ParameterValue = UserController.GetUserInternally(SecurityContext.User.UserId).Email
				},
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.Int,
					ParameterId = "ITEM_ID",
					ParameterValue = itemId.ToString()
				},
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.Int,
					ParameterId = "SELECTED_USER_ID",
					ParameterValue = selectedUser.Id.ToString()
				}
			};
			return SchedulerTaskHelper.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_CHANGE_O365_LICENSES",
				$"Change O365 Licenses. Organization '{org.Name}'",
				taskParams, int.MaxValue);
		}

		/// <summary>
		/// Runs service-plan actions in parallel batches. A positive maxThreadsNumber overrides the
		/// MaxThreadsNumber value of the MultithreadingSettings system settings.
		/// </summary>
		public List<ChangeO365LicenseResultObject> ChangeO365UsersServicePlans(string[] actionsData, int maxThreadsNumber = 0)
		{
			// A fresh LockingOperations per call supplies the thread counting (AddThread,
			// RemoveThread, ThreadsCount) and the list appends (AddToList) used by the workers.
			var locks = new LockingOperations();
			_maxThreadsNumber = maxThreadsNumber > 0 ? maxThreadsNumber : SystemController.GetSystemSettings("MultithreadingSettings").GetInt("MaxThreadsNumber");
			return RunChangeLicenseActionsMultithreaded(locks, actionsData, DoChangeServicePlansAction);
		}

		/// <summary>
		/// Splits actionsData into batches of _maxThreadsNumber threads, starts each batch and
		/// waits for it to finish before building the next. Example: 10 actions with a limit of 4
		/// run as batches of 4, 4 and 2. With a limit of 0 or less the count check never passes, so
		/// each action runs in a batch of one.
		/// </summary>
		private List<ChangeO365LicenseResultObject> RunChangeLicenseActionsMultithreaded(LockingOperations lockingOperations, string[] actionsData,
			Func<string, ChangeO365LicenseResultObject> action)
		{
			var result = new List<ChangeO365LicenseResultObject>();
			var threads = new List<Thread>();
			foreach (var actionData in actionsData)
			{
				// Each worker runs one action. Exceptions are logged, not rethrown, so a failing
				// action adds no result and does not end the process, and RemoveThread in finally
				// balances the AddThread done before Start.
				var thread = new Thread(() =>
				{
					try
					{
						var resultActionData = action(actionData);
						// Workers add their results to the shared list through lockingOperations
						// instead of calling List.Add directly.
						lockingOperations.AddToList(resultActionData, result);
					}
					catch (Exception ex)
					{
						TaskManager.WriteError(ex);
					}
					finally
					{
						lockingOperations.RemoveThread();
					}
				});
				threads.Add(thread);

				if (threads.Count < _maxThreadsNumber)
				{
					continue;
				}

				StartThreadsAndWait(lockingOperations, threads);
				threads.Clear();
			}
			// Starts the last partial batch, if there is one.
			if (threads.Any())
			{
				StartThreadsAndWait(lockingOperations, threads);
				threads.Clear();
			}
			return result;
		}

		/// <summary>
		/// Starts every thread, then polls once per second until the lockingOperations counter is
		/// back to zero and no thread is alive. With a null lockingOperations the null-conditional
		/// comparison is false, so only IsAlive decides.
		/// </summary>
		private static void StartThreadsAndWait(LockingOperations lockingOperations, List<Thread> tasks)
		{
			foreach (var task in tasks)
			{
				try
				{
					// The counter is raised before Start. If Start throws, the counter is lowered
					// again and the exception propagates, leaving the remaining threads of the
					// batch unstarted.
					lockingOperations?.AddThread();
					task.Start();
				}
				catch (Exception)
				{
					lockingOperations?.RemoveThread();
					throw;
				}
			}
			while (true)
			{
				// The sleep comes before the first check, so even a batch of instant actions takes
				// at least one second.
				Thread.Sleep(1000);
				if (lockingOperations?.ThreadsCount > 0)
				{
					continue;
				}
				if (!tasks.Any(t => t.IsAlive))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Parses one action string and applies it to one account: remove, change or add an O365
		/// license, and for change and add also try to assign the Skype Online user plan. Any
		/// exception gives IsSuccess false with the message in ErrorCodes. A Skype failure is
		/// recorded through AddError and a warning, and the action still returns normally.
		/// </summary>
		private ChangeO365LicenseResultObject DoChangeLicenseAction(string actionData, UserInfo selectedUser)
		{
			var result = new ChangeO365LicenseResultObject
			{
				IsSuccess = true
			};
			try
			{
				var action = new ChangeLicenseAction(actionData);
				result.AccountId = action.AccountId;
				// The account lookup only supplies the display name; a null account leaves
				// DisplayName null and does not stop the action.
				var accountTitle = ExchangeServerController.GetAccount(action.ItemId, action.AccountId, false);
				result.DisplayName = accountTitle?.DisplayName;
				// Current local license records; the old license is found among them by exact
				// OfferId match.
				var accountLicenses = GetUserO365Licenses(action.ItemId, action.AccountId, false, false);
				switch (action.ActionType)
				{
					case ActionType.DeleteLicense:
						result.ActionType = "Remove license";
						// When the account holds no license with OldLicenseOfferId, this case does
						// nothing and still reports success.
						var lic = accountLicenses.FirstOrDefault(l => l.OfferId == action.OldLicenseOfferId);
						if (lic != null)
						{
							result.LicenseName = lic.Name;
							var deleteResult = DeleteUserO365License(action.ItemId, lic.Id);
							// On failure, GetChangeO365LicenseResultObject copies the inner status
							// and error codes into the per-action result and stamps the time.
							if (!deleteResult.IsSuccess) return GetChangeO365LicenseResultObject(result, deleteResult);
						}
						break;
					case ActionType.ChangeLicense:
						var newLicOffer = GetO365Offer(action.NewLicenseOfferId);
						result.ActionType = "Change license";
						result.NewLicenseName = newLicOffer.DisplayName;
						// The new license record is built from the action. ChangeUserO365License
						// swaps it in for the old license by Id, and nothing happens when the old
						// offer is not found on the account.
						var newLic = new O365UserLicense { AccountId = action.AccountId, ItemId = action.ItemId, OfferId = action.NewLicenseOfferId };
						var oldLicense = accountLicenses.FirstOrDefault(l => l.OfferId == action.OldLicenseOfferId);
						if (oldLicense != null)
						{
							result.LicenseName = oldLicense.Name;
							var changeResult = ChangeUserO365License(newLic, oldLicense.Id);
							if (!changeResult.IsSuccess) return GetChangeO365LicenseResultObject(result, changeResult);
							try
							{
								// Runs only after the change succeeded, so a failure here leaves
								// the new license in place.
								SkypeOnlineController.Inst.AssignSkypeOnlineUserPlanIfNeed(newLic.OfferId, newLic.ItemId, newLic.AccountId, selectedUser);
							}
							catch (Exception ex)
							{
								result.AddError(ex.Message, ex);
								TaskManager.WriteWarning(ex.Message);
							}
						}
						break;
					case ActionType.AddLicense:
						var lOffer = GetO365Offer(action.NewLicenseOfferId);
						result.ActionType = "Add license";
						result.NewLicenseName = lOffer.DisplayName;
						var nLic = new O365UserLicense { AccountId = action.AccountId, ItemId = action.ItemId, OfferId = action.NewLicenseOfferId };
						// AddO365LicenseToUser performs the quota checks, subscription adjustments
						// and remote assignment, and returns a failed ResultObject for the cases
						// it checks.
						var addResult = AddO365LicenseToUser(nLic);
						if (!addResult.IsSuccess) return GetChangeO365LicenseResultObject(result, addResult);
						try
						{
							SkypeOnlineController.Inst.AssignSkypeOnlineUserPlanIfNeed(nLic.OfferId, nLic.ItemId, nLic.AccountId, selectedUser);
						}
						catch (Exception ex)
						{
							result.AddError(ex.Message, ex);
							TaskManager.WriteWarning(ex.Message);
						}
						break;
				}

				// Only the successful path sets the time here. Early-return failures get it from
				// GetChangeO365LicenseResultObject, and the catch path sets none.
				result.DateTime = DateTime.Now;
				return result;
			}
			catch (Exception ex)
			{
				result.IsSuccess = false;
				result.ErrorCodes.Add(ex.Message);
				return result;
			}
		}

		/// <summary>
		/// Applies one service-plan action string of the form
		/// itemId|accountId|offerId|…|planGuid:isInUse|…, where the fields from index 4 on are plan
		/// entries. The plans are appended to the matching local license and pushed with
		/// UpdateUserO365Licenses. A license that is not found makes the action a successful no-op.
		/// </summary>
		private ChangeO365LicenseResultObject DoChangeServicePlansAction(string actionData)
		{
			var result = new ChangeO365LicenseResultObject
			{
				IsSuccess = true
			};
			try
			{
				// int.Parse, bool.Parse and the Guid constructor throw on malformed fields, and
				// the catch turns that into a failed result holding the exception message.
				var actionDataParts = actionData.Split('|');
				var itemId = int.Parse(actionDataParts[0]);
				var accountId = int.Parse(actionDataParts[1]);
				var licOfferId = actionDataParts[2];
				result.AccountId = accountId;

				// Unlike DoChangeLicenseAction, a null account throws here and fails the action.
				var account = ExchangeServerController.GetAccount(itemId, accountId, false);
				result.UserPrincipalName = account.UserPrincipalName;
				result.DisplayName = account.DisplayName;
				var accountLicenses = GetUserO365Licenses(itemId, accountId, false, false);

				result.ActionType = "Change Service plans";

				var lic = accountLicenses.FirstOrDefault(l => l.OfferId == licOfferId);
				if (lic != null)
				{
					result.LicenseName = lic.Name;
					for (var i = 4; i < actionDataParts.Length; i++)
					{
						// Each plan entry must contain a colon, otherwise indexing [1] throws.
						// Example: "<guid>:false" adds a plan with that ServicePlanId and IsInUse
						// false.
						var servicePlanKeyAndValue = actionDataParts[i].Split(':');
						lic.ServicePlans.Add(new O365LicenseServicePlan
						{
							IsInUse = bool.Parse(servicePlanKeyAndValue[1]),
							ServicePlanId = new Guid(servicePlanKeyAndValue[0])
						});
					}

					var updateResult = UpdateUserO365Licenses(itemId, accountId, new[] { lic });
					if (!updateResult.IsSuccess) return GetChangeO365LicenseResultObject(result, updateResult);
				}

				return result;
			}
			catch (Exception ex)
			{
				result.IsSuccess = false;
				result.ErrorCodes.Add(ex.Message);
				return result;
			}
		}

		/// <summary>
		/// Overwrites the status and error codes of the per-action result with those of an inner
		/// ResultObject, stamps the current time, and returns the same instance.
		/// </summary>
		private static ChangeO365LicenseResultObject GetChangeO365LicenseResultObject(ChangeO365LicenseResultObject result,
			ResultObject result1)
		{
			result.IsSuccess = result1.IsSuccess;
			result.ErrorCodes = result1.ErrorCodes;
			result.DateTime = DateTime.Now;
			return result;
		}

		/// <summary>
		/// Loads the organization's license rows and replaces each Name with the offer's
		/// DisplayName when the offer exists. It then passes the account's UPN and Azure object id
		/// to FillLicensesWithExtraData for each license. GetUserGeneralSettings is called once per
		/// license, so an account with several licenses is looked up several times.
		/// </summary>
		public List<O365UserLicense> GetOrganizationO365LicensesWithExtraData(int itemId)
		{
			var result = ObjectUtils.CreateListFromDataReader<O365UserLicense>(DataProvider.GetO365OrganizationLicenses(itemId));
			foreach (var license in result)
			{
				var offer = GetO365Offer(license.OfferId);
				if (offer != null)
				{
					license.Name = offer.DisplayName;
				}
				var account = OrganizationController.GetUserGeneralSettings(itemId, license.AccountId);
				FillLicensesWithExtraData(itemId, account.UserPrincipalName, account.AzureObjectId, license);
			}
			return result;
		}
		#endregion

		#region Assign single office license to single user
		/// <summary>
		/// Assigns one license to one user. It validates the organization and quota, brings the
		/// partner subscription in line (repair, create, resume or grow by one), checks for missing
		/// licensed users, assigns remotely with repeats, stores the local record and may disable
		/// Exchange Online. Exceptions are recorded in the result and logged, not thrown.
		/// </summary>
		public static ResultObject AddO365LicenseToUser(O365UserLicense license, 
			bool isUserNew = false)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_LICENSE_TO_USER");

            try
            {
				// check input params
				var org = OrganizationController.GetOrganization(license.ItemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

				// check if quota is exhausted
				var firstOrDichotomyOfferId = license.OfferId.Split(':')[0];
				// OfferId may be a colon chain. Example: "A:B:C" gives offer A, whose quota and
				// DisplayName are used, and parent offers B and C, which are passed to the
				// subscription calls.
				var parentOffers = license.OfferId.Split(':').Skip(1).Select(GetO365Offer).ToArray();
				var licenseOffer = GetO365Offer(firstOrDichotomyOfferId);
				license.Name = licenseOffer.DisplayName;
				var quota = GetOfferQuota(license.ItemId, firstOrDichotomyOfferId);
				// Add-ons skip the quota check. For other offers, an exhausted quota ends the call
				// before anything changes remotely.
				if (!licenseOffer.IsAddOn && quota.QuotaExhausted)
				{
					result.IsSuccess = false;
					result.AddError("", new Exception("Quota is exhausted"));
					return result;
				}

				var mosServiceId = GetMosServiceId(org.PackageId);
				var partnerId = MicrosoftOnlineServiceUtils.GetPartnerId(org.PackageId);
				var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(license.ItemId);
				var mos = GetMicrosoftOnlineServices(mosServiceId, 0);

				// Keeps only subscriptions paid by this package's partner that are Active or
				// Suspended, and drops the Suspended ones when any is Active.
				var partnerSubscriptions =
					GetPartnerSubscriptions(mos.GetMosSubscriptions(organizationO365Settings, licenseOffer, parentOffers), partnerId, false);

				if (!licenseOffer.IsAddOn)
				{
					// On full-quota organizations, the partner subscription is resized to the
					// allocated quota instead of growing by one per user.
					RepairPossibleInconsistentOfFullQuota(mos, organizationO365Settings.FullQuotaSubscription, quota,
						organizationO365Settings, partnerSubscriptions, licenseOffer, true);
				}

				// Per-user subscription growth happens only when the organization is not on full
				// quota, and always for add-ons.
				if (!organizationO365Settings.FullQuotaSubscription || licenseOffer.IsAddOn)
				{
					if (!licenseOffer.IsAddOn)
					{
						// The same check runs before and after AddOrChangeO365SubscriptionCore.
						// The subscription list is not re-read in between, but the statistics
						// inside the check are fetched again. The check only inspects an Active
						// subscription, so it adds nothing when none is active.
						CheckFailCasesWithLicenses(license, org, partnerSubscriptions, result);
					}
					if (!result.IsSuccess)
					{
						return result;
					}

					AddOrChangeO365SubscriptionCore(mos, quota, organizationO365Settings, partnerSubscriptions,
						licenseOffer, parentOffers, licenseOffer.IsAddOn);

					if (!licenseOffer.IsAddOn)
					{
						CheckFailCasesWithLicenses(license, org, partnerSubscriptions, result);
					}
					if (!result.IsSuccess)
					{
						return result;
					}
				}
				// Supplies the UPN, Azure object id and display name used by the remote calls and
				// the log lines.
				var accountDetails = GetAccount(license.ItemId, license.AccountId);

				var licenses = mos.GetO365Entitlements(organizationO365Settings);
				if (licenses == null)
				{
					TaskManager.WriteWarning("Licenses not found");
				}

				TaskManager.Write("User principal name: " + accountDetails.UserPrincipalName + " AzureObjectId: '" + accountDetails.AzureObjectId + "'");

				TaskManager.Write("OfferName: {0}\r\nOfferId: {1}\r\nOfferUrl: {2}", licenseOffer.DisplayName, licenseOffer.OfferId, licenseOffer.OfferUrl);

				mos.SetAadUserLocationAttributes(accountDetails.UserPrincipalName, accountDetails.AzureObjectId,
					organizationO365Settings);

				// The lambda may run more than once. skuId keeps the value of the last run that
				// set it, and attemptsCounter only numbers the log lines. The local record is
				// written only after this call returns.
				var skuId = new Guid();
				var attemptsCounter = 0;
				Utils.RepeatingRunAttempts(20, 5000, () =>
				{
					TaskManager.Write($"AddO365LicenseToUser: Account='{accountDetails.DisplayName}', '{license.Name}'. Attempt {++attemptsCounter}");
					skuId = mos.AssignLicenseToUser(accountDetails, organizationO365Settings, licenseOffer);
				});
				license.SkuId = skuId;

				DataProvider.AddO365UserLicense(license);

                // Unless the organization opts out, a tenant with on-premise Exchange mailboxes
                // gets Exchange Online disabled in the new license. The returned ResultObject
                // replaces result, so its outcome decides how the task completes.
                if (!organizationO365Settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists)
                {
	                if (IsExchangeOnpremiseMailboxesEnabled(org))
	                {
		                result = DisableExchangeOnlineServicePlan(license, skuId);
	                }
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_LICENSE_TO_USER", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                // A failed result is handed to CompleteResultTask; a successful one uses the
                // parameterless overload.
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }
			return result;
		}

		/// <summary>
		/// Filters subscriptions to those paid by the partner; partnerAccountId is parsed as a
		/// Guid, so a malformed id throws. It optionally logs them, keeps Active and Suspended
		/// ones, and drops Suspended ones whenever at least one is Active. Example: {Active,
		/// Suspended, other} yields {Active}; {Suspended, other} yields {Suspended}.
		/// </summary>
		private static List<MosSubscription> GetPartnerSubscriptions(MosSubscription[] subscriptions, string partnerAccountId, bool withLog = true)
		{
			var partnerSubscriptions = subscriptions.Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
			
			if (withLog)
			{
				foreach (var s in partnerSubscriptions)
				{
					TaskManager.Write("existing partnerSubscriptions: " + s.OfferUri + "/ " + $"{s.State}/ {s.Quantity}/ " + $"{s.Payer}/ {s.SuspensionReason}/ {s.Id}");
				}
			}

			partnerSubscriptions = partnerSubscriptions.Where(x =>
				x.State == MosSubscriptionState.Active || 
				x.State == MosSubscriptionState.Suspended
			).ToList();

			if (partnerSubscriptions.Any(s => s.State == MosSubscriptionState.Active))
			{
				if (partnerSubscriptions.Any(s => s.State == MosSubscriptionState.Suspended))
				{
					partnerSubscriptions = partnerSubscriptions
						.Where(x =>	x.State == MosSubscriptionState.Active).ToList();
				}
			}
			return partnerSubscriptions;
		}

		/// <summary>
		/// Looks for partner licenses held by users with no local record. For the first Active
		/// subscription it sums Assigned and TotalPartner from the license statistics and counts
		/// local organization licenses with the same OfferId, ignoring case. Example: 3 local
		/// records with TotalPartner 5 and Assigned 5 adds
		/// DETECTED_MISSED_USERS_WITH_PARTNER_LICENSE. A null result is replaced by a fresh
		/// successful one, which the bulk path relies on.
		/// </summary>
		internal static ResultObject CheckFailCasesWithLicenses(
			O365UserLicense license,
            Organization org,
			List<MosSubscription> partnerSubscriptions,
			ResultObject result)
		{
			if (result == null)
			{
				result = new ResultObject
				{
					IsSuccess = true
				};
			}
			var subscription = partnerSubscriptions.FirstOrDefault(s => s.State == MosSubscriptionState.Active);
			if (subscription != null)
			{
				var subscriptionStat = GetO365LicenseStatistics(license.ItemId, false).Items
					.Where(s => s.Id == subscription.Id.ToString()).ToArray();
				var assigned = subscriptionStat.Sum(s => s.Assigned);
				var subscriptionTotal = subscriptionStat.Sum(s => s.Total);
				var subscriptionTotalPartner = subscriptionStat.Sum(s => s.TotalPartner);
				var linseses = GetOrganizationO365Licenses(org.Id, false)
					.Where(l => license.OfferId.Equals(l.OfferId, StringComparison.InvariantCultureIgnoreCase))
					.ToList();
				if (linseses.Count < subscriptionTotalPartner && assigned == subscriptionTotalPartner)
				{
					var errorCode = "DETECTED_MISSED_USERS_WITH_PARTNER_LICENSE";
					TaskManager.WriteWarning(errorCode);
					result.AddError(errorCode, null);
				}
			}
			return result;
		}

		/// <summary>
		/// Makes room for one more license on the partner subscription. With no subscription it
		/// orders quantity 1; if none is Active it resumes the first at its current quantity.
		/// Otherwise, for add-ons or when the total quantity is below used quota plus one, it
		/// raises the first Active subscription by one. Example: a total of 5 with QuotaUsedValue 5
		/// gives 5 &lt; 6, so a unit is added. Every remote change is followed by a five-second
		/// sleep.
		/// </summary>
		internal static void AddOrChangeO365SubscriptionCore(
			MicrosoftOnlineServices mos,
			QuotaValueInfo quota,
			OrganizationO365Settings organizationO365Settings,
			List<MosSubscription> partnerSubscriptions,
			O365Offer offer,
			O365Offer[] parentOffers,
			bool licenseOfferIsAddOn = false)
		{
			if (!partnerSubscriptions.Any())
			{
				TaskManager.Write("Creatting MOS order, offerid: " + offer.OfferId);
				mos.CreatMosOrder(organizationO365Settings, offer, 1, parentOffers);
				Thread.Sleep(5000);
				TaskManager.Write("MOS order created");
			}
			else
			{
				// Licenses were suspended in the "remove suspensions" case
				if (partnerSubscriptions.All(x => x.State != MosSubscriptionState.Active))
				{
					TaskManager.Write("Removing suspension");
					// Resuming uses the first subscription's id and keeps its existing quantity.
					var subscriptionId = partnerSubscriptions.First().Id;
					var subscriptionGuid = subscriptionId.ToString("D");
					var quantity = partnerSubscriptions.First().Quantity;
					mos.UpdateSubscriptionQuantity(organizationO365Settings, subscriptionGuid, quantity,
						SubscriptionStateAction.Resumed);
					Thread.Sleep(5000);
					TaskManager.Write("Suspension removed");
				}
				else if (licenseOfferIsAddOn || partnerSubscriptions.Sum(x => x.Quantity) < quota.QuotaUsedValue + 1)
				{
					TaskManager.Write("Updating subscription licenses quantity");
					var partnerSubscription = partnerSubscriptions.First(x => x.State == MosSubscriptionState.Active);
					var subscriptionId = partnerSubscription.Id;
					var subscriptionGuid = subscriptionId.ToString("D");
					mos.UpdateSubscriptionQuantity(organizationO365Settings, subscriptionGuid,
						partnerSubscription.Quantity + 1, SubscriptionStateAction.None);
					Thread.Sleep(5000);
					TaskManager.Write("Subscription licenses quantity updated");
				}
			}
		}

		/// <summary>
		/// On full-quota organizations, resizes the offer to QuotaAllocatedValue when the first
		/// Active partner subscription's quantity differs from it. Returns early for non-full
		/// quota, no subscriptions, none Active, or an Azure partner type. Example: allocated 25
		/// and quantity 20 sets the offer quantity to 25. delayRequired adds a five-second pause
		/// after the update.
		/// </summary>
		internal static void RepairPossibleInconsistentOfFullQuota(
			MicrosoftOnlineServices mos,
			bool isFullQuota,
			QuotaValueInfo quota,
			OrganizationO365Settings settings,
			List<MosSubscription> subscriptions, O365Offer offer, bool delayRequired = true)
		{
			if (!isFullQuota) return;
			if (!subscriptions.Any()) return;
			if (subscriptions.All(x => x.State != MosSubscriptionState.Active)) return;
			// The partner type is taken from the current SecurityContext user's effective id, not
			// from the organization.
			var aParameters = new AzurePolicyParameters(SecurityContext.User.EffectiveUserId);
			if (aParameters.PartnerType == CloudSolutionPartnerType.Azure) return;
			var subscriptionFromPartner = subscriptions.First(x => x.State == MosSubscriptionState.Active);
            if (subscriptionFromPartner.Quantity != quota.QuotaAllocatedValue)
			{
				TaskManager.Write("Repair Inconsistent Of Full Quota");

				mos.UpdateOfferLicenseQuantity(settings, offer, quota.QuotaAllocatedValue, SubscriptionStateAction.None);
				if (delayRequired)
				{
					Thread.Sleep(5000);
				}
				TaskManager.Write("Subscription licenses quantity updated");
			}
        }
		#endregion

		#region Bulk assign
		/// <summary>
		/// Assigns one offer to many accounts in one batch. Per-user checks build a status row per
		/// account, and the subscription quantity is raised once for all valid users. Licenses are
		/// then assigned in up to three rounds, each retrying only the users that failed. Returns
		/// one BulkAssignResultItem per account, where an empty StatusCode means success.
		/// Organization and quota failures, and any other exception, are rethrown after logging.
		/// </summary>
		public static List<BulkAssignResultItem> AddO365LicenseToUsers(O365UserLicense license, List<int> accountIds, UserInfo selectedUser)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_LICENSE_TO_USERS");
			var resultItems = new List<BulkAssignResultItem>();
			var totalStopwatch = new Stopwatch();
			var actionStopwatch = new Stopwatch();
			totalStopwatch.Start();

			try
			{
				// check input params
				var org = OrganizationController.GetOrganization(license.ItemId);
				// The prepare timer covers the per-user checks, from here to the computation of
				// validResultItems.
				actionStopwatch.Restart();
				if (org == null)
				{
					result.IsSuccess = false;
					var orgNotFound =
						new NullReferenceException("Organization not found");
					result.AddError(string.Empty, orgNotFound);
					// Throwing here lands in the outer catch, which rethrows, so the caller gets
					// an exception instead of result items.
					throw orgNotFound;
				}

				// check if quota is exhausted
				var quota = GetOfferQuota(license.ItemId, license.OfferId);
				if (quota.QuotaExhausted)
				{
					result.IsSuccess = false;
					var quotaExhausted = new ArgumentOutOfRangeException("Quota is exhausted");
					result.AddError(string.Empty, quotaExhausted);
					throw quotaExhausted;
				}

				// An allocated value of -1 skips this check. Example: allocated 10, used 8 and 3
				// accounts gives 10 < 11, so every otherwise valid user is marked with the -3118
				// error text and nobody is assigned.
				var quotaWillBeExhaustedAfterAdd = quota.QuotaAllocatedValue != -1 &&
					quota.QuotaAllocatedValue < (quota.QuotaUsedValue + accountIds.Count);

				// check license status for each user
				foreach (var accountId in accountIds)
				{
					// Accounts not yet synchronized with O365 are synced first and then read
					// again, so their status reflects the refreshed account.
					var user = GetAccount(license.ItemId, accountId);
					if (!user.IsO365Account)
					{
						Office365SyncController.Inst.SetUserSynchronizationWithO365WithExtras(license.ItemId, true, accountId, user);
						user = GetAccount(license.ItemId, accountId);
					}
					// An empty status means the user may receive the license. A missing country
					// overrides any status, and the quota error is applied only when the status is
					// still empty.
					var userLicenseStatus = GetUserLicenseStatus(license, user);
					var item = new BulkAssignResultItem
					{
						UserId = accountId,
						UserName = user.DisplayName,
						UserPrincipalName = user.UserPrincipalName,
						StatusCode = userLicenseStatus,
						ObjectId = user.AzureObjectId
					};
					if (string.IsNullOrEmpty(user.Country))
					{
						item.StatusCode = "Error.MOS_ADD_O365_LICENSE_TO_USER_COUNTRY";
						TaskManager.WriteError($"{item.UserName} {item.StatusCode}");
					}
					if (String.IsNullOrEmpty(item.StatusCode) && quotaWillBeExhaustedAfterAdd)
					{
						item.StatusCode = "Error." + BusinessErrorCodes.ToText(-3118);
						TaskManager.WriteError($"{item.UserName} {item.StatusCode}");
					}
					resultItems.Add(item);
				}

				var validResultItems = resultItems.Where(x => String.IsNullOrEmpty(x.StatusCode)).ToList();
				actionStopwatch.Stop();
				var prepareTime = actionStopwatch.ElapsedMilliseconds;
				var updateSubscriptionQuantityTime = 0L;
				long assignLicenseToUsersTime = 0L, checkFailCasesWithLicensesTime = 0L, disableExchangeOnlineServicePlanTime = 0L,
					assignSkypeOnlineUserPlanIfNeedTime = 0L, getSubscriptionsTime = 0L;
				if (validResultItems.Any())
				{
					// all fail cases will break process except assign error which handled below
					var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), 0);
					var partnerAccountId = MicrosoftOnlineServiceUtils.GetPartnerId(org.PackageId);
					var adminCredentials = OrganizationController.GetOrganizationO365Settings(license.ItemId);
					var offer = GetO365Offer(license.OfferId);
					TaskManager.Write("Offer: " + offer.OfferId + ", " + offer.OfferUrl + ", " + offer.DisplayName);
					actionStopwatch.Restart();
					var subscriptions = mos.GetMosSubscriptions(adminCredentials, offer);
					actionStopwatch.Stop();
					getSubscriptionsTime = actionStopwatch.ElapsedMilliseconds;
					// Unlike GetPartnerSubscriptions, this keeps partner subscriptions in every
					// state for the fail check. UpdateLicenseQuantity receives the full array and
					// does its own filtering.
					var partnerSubscriptions = subscriptions.Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
					
					actionStopwatch.Restart();
					var failChecks = CheckFailCasesWithLicenses(license, org, partnerSubscriptions, null);
					actionStopwatch.Stop();
					checkFailCasesWithLicensesTime = actionStopwatch.ElapsedMilliseconds;

					// A failed check marks every valid user with the first error code and skips
					// assignment entirely.
					if (!failChecks.IsSuccess)
					{
						var failStatus = failChecks.ErrorCodes[0];
						foreach (var validResultItem in validResultItems)
						{
							validResultItem.StatusCode = "Error." + failStatus;
						}
					}
					else
					{
						// update licenses
						actionStopwatch.Restart();
						// Creates, resumes or grows the subscription for validResultItems.Count
						// licenses at once, or only repairs its size on full quota; parentOffers
						// is null here.
						UpdateLicenseQuantity(license, mos, quota, validResultItems.Count, partnerAccountId, adminCredentials, offer, subscriptions, null);
						actionStopwatch.Stop();
						updateSubscriptionQuantityTime = actionStopwatch.ElapsedMilliseconds;
						actionStopwatch.Restart();
						// The check runs again after the quantity change and can still block the
						// whole batch.
						failChecks = CheckFailCasesWithLicenses(license, org, partnerSubscriptions, null);
						actionStopwatch.Stop();
						checkFailCasesWithLicensesTime += actionStopwatch.ElapsedMilliseconds;

						if (!failChecks.IsSuccess)
						{
							var failStatus = failChecks.ErrorCodes[0];
							foreach (var validResultItem in validResultItems)
							{
								validResultItem.StatusCode = "Error." + failStatus;
							}
						}
						else
						{
							// Each round assigns all pending users in one remote call. Items with
							// an empty StatusCode succeeded and are stored, validResultItems is
							// then replaced by the failed items, and the next round follows five
							// seconds later.
							const int maxRetry = 3;
							var itemsWithError = new List<BulkAssignResultItem>();
							for (var i = 0; i < maxRetry; i++)
							{
								actionStopwatch.Restart();
								var batchResult = mos.AssignLicenseToUsers(validResultItems.Select(x => new Providers.HostedSolution.OrganizationUser
								{
									UserPrincipalName = x.UserPrincipalName,
									AzureObjectId = x.ObjectId
								}).ToArray(), adminCredentials, offer);
								actionStopwatch.Stop();
								assignLicenseToUsersTime += actionStopwatch.ElapsedMilliseconds;
								foreach (var validItem in batchResult.Items.Where(x => String.IsNullOrEmpty(x.StatusCode)))
								{
									// One license instance is reused: its SkuId and AccountId are
									// overwritten for each successful user before storing. The
									// account is found by a case-insensitive UPN match against the
									// original rows.
									license.SkuId = batchResult.SkuId;
									license.AccountId = resultItems.First(x => x.UserPrincipalName.Equals(validItem.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase)).UserId;
									DataProvider.AddO365UserLicense(license);
									if (!adminCredentials.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists)
									{
										actionStopwatch.Restart();
                                        if (IsExchangeOnpremiseMailboxesEnabled(org))
                                        {
                                            DisableExchangeOnlineServicePlan(license, license.SkuId);
                                        }
										actionStopwatch.Stop();
										disableExchangeOnlineServicePlanTime += actionStopwatch.ElapsedMilliseconds;
                                    }
									actionStopwatch.Restart();
									try
									{
										// A Skype Online failure does not undo the stored license;
										// the user is remembered and later gets the Skype error
										// status.
										SkypeOnlineController.Inst.AssignSkypeOnlineUserPlanIfNeed(license.OfferId, license.ItemId, license.AccountId, selectedUser);
									}
									catch (Exception ex)
									{
										itemsWithError.Add(validItem);
										TaskManager.WriteError(ex);
									}
									actionStopwatch.Stop();
									assignSkypeOnlineUserPlanIfNeedTime += actionStopwatch.ElapsedMilliseconds;
								}
								// From here on validResultItems holds the items that failed this
								// round, not the valid ones.
								validResultItems = batchResult.Items.Where(x => !string.IsNullOrEmpty(x.StatusCode)).ToList();
								if (!validResultItems.Any())
								{
									break;
								}
								Thread.Sleep(5000);
							}

							// Skype errors replace the empty status of users whose license was
							// assigned.
							foreach (var itemsWithSkypeOnlineError in itemsWithError)
							{
								resultItems.First(x => x.UserPrincipalName == itemsWithSkypeOnlineError.UserPrincipalName)
									.StatusCode = "Error." + MosAddO365LicenseToUserSkypeonlineUseplan;
							}

							// Users still failing after the last round get the status code
							// returned by the remote call.
							if (validResultItems.Any())
							{
								foreach (var item in validResultItems)
								{
									resultItems.First(x => x.UserPrincipalName == item.UserPrincipalName).StatusCode =
										item.StatusCode;
								}

								// Without full quota, the subscription shrinks by the number of
								// users that never got a license. Example: quantity 4 with 2
								// failures sets 2 with no state change; quantity 2 with 2 failures
								// sets 1 and suspends. The first partner subscription is used
								// whatever its state, with the quantity read before it was raised.
								if (!adminCredentials.FullQuotaSubscription)
								{
									var subscription = subscriptions.FirstOrDefault(x => x.Payer == new Guid(partnerAccountId));
									mos.UpdateOfferLicenseQuantity(adminCredentials, offer, 
										subscription.Quantity > validResultItems.Count ? subscription.Quantity - validResultItems.Count : 1, 
										subscription.Quantity <= validResultItems.Count ? SubscriptionStateAction.Suspended : SubscriptionStateAction.None);
								}
							}
						}
					}

					// otherTime is the part of the total not covered by the measured steps.
					totalStopwatch.Stop();
					var totalTime = totalStopwatch.ElapsedMilliseconds;
					var sum = prepareTime + getSubscriptionsTime + assignSkypeOnlineUserPlanIfNeedTime + assignLicenseToUsersTime +
						checkFailCasesWithLicensesTime + updateSubscriptionQuantityTime + disableExchangeOnlineServicePlanTime;
					var otherTime = totalTime - sum;
					TaskManager.Write(
						$"totalTime={totalTime:N0}ms " +
						$"prepareTime={prepareTime:N0}ms " +
						$"getSubscriptionsTime={getSubscriptionsTime:N0}ms " +
						$"updateSubscriptionQuantityTime={updateSubscriptionQuantityTime:N0}ms " +
						$"checkFailCasesWithLicensesTime={checkFailCasesWithLicensesTime:N0}ms " +
						$"assignLicensToUsersTime={assignLicenseToUsersTime:N0}ms " +
						$"disableExchangeOnlineServicePlanTime={disableExchangeOnlineServicePlanTime:N0}ms " +
						$"assignSkypeOnlineUserPlanIfNeedTime={assignSkypeOnlineUserPlanIfNeedTime:N0}ms " +
						$"otherTime={otherTime:N0}ms");
				}
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_LICENSE_TO_USERS", ex);
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				// Also runs after the rethrow. The stopwatches are reset, and the task completes
				// with the failed result when IsSuccess is false.
				totalStopwatch.Reset();
				actionStopwatch.Reset();
				if (!result.IsSuccess)
				{
					TaskManager.CompleteResultTask(result);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}

			return resultItems;
		}

		/// <summary>
		/// Schedules the bulk assignment in the same way as RunChangeO365LicensesTask. Returns
		/// -2201 when a batch is pending; otherwise it sets and saves the flag, serializes the
		/// license and account ids to JSON, and returns the created task's id.
		/// </summary>
		public static int RunAssignO365LicenseTask(int itemId, O365UserLicense license, int[] accountIds, UserInfo selectedUser)
		{
			var settings = OrganizationController.GetOrganizationO365Settings(itemId);
			if (settings.BatchAssignOrChangeLicensesPending)
			{
				return -2201;
			}
			settings.BatchAssignOrChangeLicensesPending = true;
			OrganizationController.UpdateOrganizationO365Settings(itemId, settings);
			var org = OrganizationController.GetOrganization(itemId, false);
			var taskParams = new[]
			{
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.String,
					ParameterId = "LICENSE_SERIALIZED",
					ParameterValue = JsonConvert.SerializeObject(license)
				},
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.String,
					ParameterId = "ACCOUNT_IDS_SERIALIZED",
					ParameterValue = JsonConvert.SerializeObject(accountIds)
				},
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.String,
					ParameterId = "INITIATOR_EMAIL",
					ParameterValue = UserController.GetUserInternally(SecurityContext.User.UserId).Email
				},
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.Int,
					ParameterId = "ITEM_ID",
					ParameterValue = itemId.ToString()
				},
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.Int,
					ParameterId = "SELECTED_USER_ID",
					ParameterValue = selectedUser.Id.ToString()
				}
			};
			return SchedulerTaskHelper.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_ASSIGN_O365_LICENSE",
				$"Assign O365 License. Organization '{org.Name}'",
				taskParams, int.MaxValue);
		}

		/// <summary>
		/// Same guard and scheduling for service-plan actions. No selected user is stored, matching
		/// ChangeO365UsersServicePlans, which takes none.
		/// </summary>
		public static int RunChangeO365ServicePlansTask(int itemId, string[] actionsData)
		{
			var settings = OrganizationController.GetOrganizationO365Settings(itemId);
			if (settings.BatchAssignOrChangeLicensesPending)
			{
				return -2201;
			}
			settings.BatchAssignOrChangeLicensesPending = true;
			OrganizationController.UpdateOrganizationO365Settings(itemId, settings);
			var org = OrganizationController.GetOrganization(itemId, false);
			var taskParams = new[]
			{
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.String,
					ParameterId = "ACTIONS_DATA_SERIALIZED",
					ParameterValue = JsonConvert.SerializeObject(actionsData)
				},
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.String,
					ParameterId = "INITIATOR_EMAIL",
					ParameterValue = UserController.GetUserInternally(SecurityContext.User.UserId).Email
				},
				new ScheduleTaskParameterInfo
				{
					DataType = ScheduleTaskParameterType.Int,
					ParameterId = "ITEM_ID",
					ParameterValue = itemId.ToString()
				}
			};
			return SchedulerTaskHelper.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS",
				$"Change O365 Service Plans. Organization '{org.Name}'", taskParams, int.MaxValue);
		}

		/// <summary>
		/// Returns an empty string when the user may receive the offer, otherwise error text. One
		/// code is returned for accounts not synchronized with O365, another when a local record
		/// with the same OfferId already exists (exact, case-sensitive match).
		/// </summary>
		internal static string GetUserLicenseStatus(O365UserLicense license, OrganizationUser user)
		{
			var status = "";
			if (!user.IsO365Account)
			{
				return BusinessErrorCodes.ToText(-3120);
			}
			var userLicenses = ObjectUtils.CreateListFromDataReader<O365UserLicense>(DataProvider.GetO365UserLicenses(user.AccountId));
			if(userLicenses.FirstOrDefault(l => l.OfferId == license.OfferId) != null)
			{
				return BusinessErrorCodes.ToText(-3116);
			}
			return status;
		}

        /// <summary>
        /// Prepares the partner subscription for quantity new licenses; on full quota it only
        /// repairs the size and returns. Otherwise it orders quantity licenses when there is no
        /// partner subscription, resumes one when none is Active, then tops up when the Active
        /// quantity is below used plus new. Example: active 5, used 4, quantity 3 gives 5 &lt; 7
        /// and sets 5 + 3 - 0 = 8.
        /// </summary>
        internal static void UpdateLicenseQuantity(O365UserLicense license, 
			MicrosoftOnlineServices mos, 
			QuotaValueInfo quota, 
			int quantity, 
			string partnerAccountId, 
			OrganizationO365Settings settings,
			O365Offer offer,
			MosSubscription[] subscriptions,
            O365Offer[] parentOffers)
		{
			var partnerSubscriptions = GetPartnerSubscriptions(subscriptions, partnerAccountId);

			if (settings.FullQuotaSubscription)
			{
				RepairPossibleInconsistentOfFullQuota(mos, settings.FullQuotaSubscription, quota,
					settings, partnerSubscriptions, offer);
				return;
			}

			// IF
			// There is no subscription in tenant -> create new subscription
			// ELSE
			// There is at least one subscription in tenant -> try to update license quantity
			if (!partnerSubscriptions.Any())
			{
				mos.CreatMosOrder(settings, offer, quantity, parentOffers);
				Thread.Sleep(5000);
			}
			else
			{
				var newQuantityAccepted = 0;

			    // If subscription was in suspended status -> we have to remove the status
				if (partnerSubscriptions.All(x => x.State != MosSubscriptionState.Active))
				{
					// When the resume returns an id, the local copy is marked Active and its
					// listed quantity is kept in newQuantityAccepted, which the top-up below
					// subtracts.
					var subscriptionId = mos.UpdateOfferLicenseQuantity(settings, offer, quantity,
						SubscriptionStateAction.Resumed);
					Thread.Sleep(5000);
					if (subscriptionId != null)
					{
						// set status
						partnerSubscriptions.First(x => x.Id == subscriptionId).State = MosSubscriptionState.Active;
						newQuantityAccepted = partnerSubscriptions.First(x => x.Id == subscriptionId).Quantity;
					}
				}

				// Increase subscription quantity if compensation required
				var currentQuantity = partnerSubscriptions.Where(x => x.State == MosSubscriptionState.Active).Sum(x => x.Quantity);
                if (currentQuantity < quota.QuotaUsedValue + quantity)
				{
					mos.UpdateOfferLicenseQuantity(settings, offer, currentQuantity
						+ quantity - newQuantityAccepted, SubscriptionStateAction.None);
					Thread.Sleep(5000);
				}
			}
		}

		/// <summary>
		/// Reconciles one user's local license records with the remote tenant. New remote licenses
		/// are stored, and non-external ones first get a subscription quantity check. Local records
		/// missing remotely or in excess are deleted, and Skype Online plans are assigned for new
		/// licenses when selectedUser is given. Errors are recorded in the result, not thrown.
		/// </summary>
		public static ResultObject SyncUserO365Licenses(int itemId, int accountId, bool syncingWhenImportUser = false, UserInfo selectedUser = null)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNC_USER_O365_LICENSES");

			try
			{
				//check input params
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}
                var account = GetAccount(itemId, accountId);
				var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

				var mosServiceId = GetMosServiceId(org.PackageId);
				var mos = GetMicrosoftOnlineServices(mosServiceId, 0);

				var remoteLicenses = mos.GetUserO365Licenses(account.UserPrincipalName, account.AzureObjectId,
                    organizationO365Settings);

				var localLicenses = GetUserO365Licenses(itemId, accountId, false, false);

				// Rewrites add-on OfferIds into colon chains built from the licenses already
				// known, so they can be compared with local OfferIds.
				remoteLicenses = AddOfersChainsToLicenses(remoteLicenses, localLicenses);

				//check for new licenses
				foreach (var remoteLicense in remoteLicenses.Where(rl => localLicenses.All(ll => ll.SkuId != rl.SkuId)))
				{
					// Only remote licenses whose SkuId has no local record get here; each is tied
					// to this item and account before being stored.
					remoteLicense.ItemId = itemId;
					remoteLicense.AccountId = accountId;

					// External license was added should not check quotaused = 0
					var localLicense = localLicenses.Any(ll => ll.IsExternal && ll.SkuId == remoteLicense.SkuId);
					if (!localLicense)
					{
						if (!remoteLicense.IsExternal)
						{
							if (syncingWhenImportUser || localLicenses.All(l => l.SkuId != remoteLicense.SkuId))
							{
								// May resume the partner subscription or grow it by one so the new
								// license is covered; see UpdateSubscriptionQuantityIfNeed.
								UpdateSubscriptionQuantityIfNeed(remoteLicense, mos, organizationO365Settings);
							}
						}

						DataProvider.AddO365UserLicense(remoteLicense);
					}
				}
				// Deletions are computed against the original localLicenses list, so records just
				// added above are not considered.
				RemoveLocalLicensesThatDeletedRemotely(localLicenses, remoteLicenses, result, account);

				// Also uses the pre-sync local list, so it targets the licenses that are new in
				// this sync.
				AssignSkypeOnlineUserPlanIfNeed(selectedUser, remoteLicenses, localLicenses, result);
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_O365_LICENSES", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
				{
					TaskManager.CompleteResultTask(result);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return result;
		}

		/// <summary>
		/// For each remote license whose offer is stored and is an add-on, picks the first
		/// prerequisite chain whose last offer the user holds remotely or locally, and rewrites
		/// OfferId as the chain's ids joined by colons. Example: chain [X, Y] gives "X:Y". With no
		/// matching chain, or for non-add-ons, the OfferId stays as it was.
		/// </summary>
		private static O365UserLicense[] AddOfersChainsToLicenses(O365UserLicense[] remoteLicenses, List<O365UserLicense> localLicenses)
		{
			foreach (var remoteLicense in remoteLicenses)
			{
				var isParentOfferExists = DataProvider.GetO365OfferById(remoteLicense.OfferId);
				if (isParentOfferExists != null)
				{
					// find parents (only one or null)
					var offerChains = O365Offer.GetPrerequisiteOffersInfo(isParentOfferExists)
						.FirstOrDefault(offers => remoteLicenses.Any(rl =>
							rl.OfferId.Equals(offers.Last().OfferId, StringComparison.OrdinalIgnoreCase) ||
							localLicenses.Any(ll =>
								ll.OfferId.Equals(offers.Last().OfferId, StringComparison.OrdinalIgnoreCase))));

					// Aggregate leaves a trailing colon, so "X:Y:" becomes "X:Y" after TrimEnd.
					remoteLicense.OfferId = isParentOfferExists.IsAddOn
						? (offerChains?.Aggregate("", (s, o365Offer) => s + o365Offer.OfferId + ":")
							?? remoteLicense.OfferId).TrimEnd(':')
						: remoteLicense.OfferId;
				}
			}

            // Ordering by OfferId length puts single offers ahead of the longer add-on chains, so
            // the sync loops store parents before the add-ons that extend them.
            remoteLicenses = remoteLicenses.OrderBy(l => l.OfferId.Length).ToArray(); // if len 36.. add in parent offer
			return remoteLicenses;
		}

		/// <summary>
		/// Assigns the Skype Online user plan for each non-external remote license that is new to
		/// this user, using the first segment of its OfferId. Nothing happens when selectedUser is
		/// null. Each failure is added to result and logged, and the loop goes on.
		/// </summary>
		private static void AssignSkypeOnlineUserPlanIfNeed(UserInfo selectedUser, O365UserLicense[] remoteLicenses, List<O365UserLicense> localLicenses, ResultObject result)
		{
			//assign SkypeOnline UserPlan if needed for new offers
			foreach (var remoteLicense in remoteLicenses)
			{
				if (selectedUser != null && !remoteLicense.IsExternal && localLicenses.All(l => l.SkuId != remoteLicense.SkuId))
				{
					try
					{
						SkypeOnlineController.Inst.AssignSkypeOnlineUserPlanIfNeed(remoteLicense.OfferId.Split(':')[0],
							remoteLicense.ItemId, remoteLicense.AccountId, selectedUser);
					}
					catch (Exception ex)
					{
						result.AddError(ex.Message, ex);
						TaskManager.WriteError(ex);
					}
				}
			}
		}

		private static void AdditionalDiscoveringExternalLicenses(int itemId, O365UserLicense[] remoteLicenses)
		{
			foreach (var remoteLicense in remoteLicenses)
			{
				if (!remoteLicense.IsExternal)
				{
					TaskManager.Write(
						$"{remoteLicense.Name} IsExternal:{remoteLicense.IsExternal} IsExternalExists:{remoteLicense.IsExternalExists}");
					var quota = GetOfferQuota(itemId, remoteLicense.OfferId.Split(':')[0]);
					if (quota != null)
					{
						if (quota.QuotaAllocatedValue != -1)
						{
							if (quota.QuotaUsedValue - quota.QuotaAllocatedValue > 0)
							{
								if (remoteLicense.IsExternalExists)
								{
									DataProvider.UpdateO365UserLicense(remoteLicense.AccountId, remoteLicense.SkuId, true);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes local records that remote licenses do not back. A SkuId absent remotely deletes
		/// every local record with it. When the SkuId is present but fewer remote licenses than
		/// local records hold it, extra local records are deleted until the counts match. Example:
		/// two local records and one remote license for SkuId S: the first record compares 1 &lt; 2
		/// - 0 and is deleted; the second compares 1 &lt; 2 - 1 and stays.
		/// </summary>
		private static void RemoveLocalLicensesThatDeletedRemotely(List<O365UserLicense> localLicenses, O365UserLicense[] remoteLicenses,
			ResultObject result, OrganizationUser user)
		{
			var deletedSkuids = new List<Guid>();
			foreach (var localLicense in localLicenses)
			{
				if (remoteLicenses.All(remoteLicense => remoteLicense.SkuId != localLicense.SkuId))
				{
					DataProvider.DeleteO365UserLicense(localLicense.Id);
					result.InfoMessages.Add($"'{user.UserPrincipalName}'. License '{localLicense.Name}' is removed");
				}
				else if (remoteLicenses.Count(license => license.SkuId == localLicense.SkuId)
				         < localLicenses.Count(license => license.SkuId == localLicense.SkuId) - deletedSkuids.Count(d => d == localLicense.SkuId))
				{
					DataProvider.DeleteO365UserLicense(localLicense.Id);
					deletedSkuids.Add(localLicense.SkuId);
					result.InfoMessages.Add($"'{user.UserPrincipalName}'. License '{localLicense.Name}' is removed");
				}
			}
		}

		/// <summary>
		/// Covers one newly found license on the partner side, using the first segment of the
		/// OfferId. It stops when there is no quota, the quota is exhausted, or there is not
		/// exactly one Active or Suspended subscription; these subscriptions are not filtered by
		/// payer. A Suspended one is resumed at its quantity. An Active one below used plus one is
		/// raised by one only when Assigned exceeds TotalPartner in the statistics.
		/// </summary>
		private static void UpdateSubscriptionQuantityIfNeed(O365UserLicense license, MicrosoftOnlineServices mos, OrganizationO365Settings settings)
		{
			var firstOrDichotomyOfferId = license.OfferId.Split(':')[0];
			var parentOffers = license.OfferId.Split(':').Skip(1).Select(id => new O365Offer {OfferId = id}).ToArray();
			var quota = GetOfferQuota(license.ItemId, firstOrDichotomyOfferId);
			if (quota == null) return;
			if (quota.QuotaExhausted)
			{
				return;
			}
			var offer = GetO365Offer(firstOrDichotomyOfferId);
			var subscriptions = mos.GetMosSubscriptions(settings, offer, parentOffers)
				.Where(x => x.State == MosSubscriptionState.Active || x.State == MosSubscriptionState.Suspended).ToArray();

			if (subscriptions.Length == 0 || subscriptions.Length > 1)
			{
				return;
			}
			var subscription = subscriptions.First();
			var subscriptionGuid = subscription.Id.ToString("D");
			if (subscription.State == MosSubscriptionState.Suspended)
			{
				TaskManager.Write("Removing suspension");
				mos.UpdateSubscriptionQuantity(settings, subscriptionGuid, subscription.Quantity,
					SubscriptionStateAction.Resumed);
				TaskManager.Write("Suspension removed");
				return;
			}
			if (subscription.Quantity < quota.QuotaUsedValue + 1)
			{
				var statistics = GetO365LicenseStatistics(license.ItemId, true).Items
					.Where(s => s.Id == subscription.Id.ToString()).ToArray();
				var assigned = statistics.Sum(s => s.Assigned);
				var subscriptionTotalPartner = statistics.Sum(s => s.TotalPartner);
				if (assigned > subscriptionTotalPartner)
				{
					mos.UpdateSubscriptionQuantity(settings, subscriptionGuid, subscription.Quantity + 1,
						SubscriptionStateAction.None);
				}
			}
		}

		/// <summary>
		/// Walks every partner subscription in the tenant and runs the full-quota repair for its
		/// offer, without the five-second delay. Returns quietly when the organization has no MOS
		/// service, no settings, or no TenantId. Exceptions are only logged, and the result is not
		/// marked failed.
		/// </summary>
		internal static void RepairPossibleInconsistentOfFullQuota(int itemId)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES",
				"REPAIR_POSSIBLE_INCONSISTENT_OF_FULL_QUOTA");

			try
			{
				//check input params
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return;
				}
				var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

				var mosServiceId = GetMosServiceId(org.PackageId);
				if (mosServiceId == 0 || organizationO365Settings == null)
				{
					return;
				}
				var tenantCreationRequired = !(organizationO365Settings.TenantId != null);
				if (tenantCreationRequired)
				{
					return;
				}

				var mos = GetMicrosoftOnlineServices(mosServiceId, 0);
				var partnerId = MicrosoftOnlineServiceUtils.GetPartnerId(org.PackageId);
				var subscriptions = mos.GetMosSubscriptions(organizationO365Settings);
				var partnerSubscriptions = subscriptions.Where(x => x.Payer == new Guid(partnerId)).ToList();
				foreach (var sp in partnerSubscriptions)
				{
					// The offer id is taken from the last path segment of the subscription's
					// OfferUri.
					var firstOrDichotomyOfferId = sp.OfferUri.Split('/').Last();
					var spOffer = GetO365Offer(firstOrDichotomyOfferId);
					var quota = GetOfferQuota(itemId, firstOrDichotomyOfferId);
					if (quota != null)
					{
						// The offer's subscriptions are read again and filtered by payer and by
						// Active or Suspended state before the repair.
						var subs = mos.GetMosSubscriptions(organizationO365Settings, spOffer)
							.Where(x => x.Payer == new Guid(partnerId))
							.Where(x => x.State == MosSubscriptionState.Active || x.State == MosSubscriptionState.Suspended)
							.ToList();
						RepairPossibleInconsistentOfFullQuota(mos, organizationO365Settings.FullQuotaSubscription, quota,
							organizationO365Settings, subs, spOffer, false);
					}
				}
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
				{
					TaskManager.CompleteResultTask(result);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
		}

		/// <summary>
		/// Reconciles licenses for all O365-synced users of an organization, or only for the
		/// accountIds given; remote licenses for all such users are fetched in one call before that
		/// filter. For each user, add-on chains are rebuilt, new SkuIds are stored, surplus local
		/// records are removed and Skype plans are assigned. Rows of orphaned users are then
		/// removed for the whole item. extendedLogging adds both lists as indented JSON to
		/// InfoMessages.
		/// </summary>
		public static ResultObject SyncUsersO365Licenses(int itemId, UserInfo selectedUser = null, int[] accountIds = null, bool extendedLogging = false)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNC_USERS_O365_LICENSES");

			try
			{
				//check input params
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}
				var users = OrganizationController.GetOrganizationAllUsers(itemId).Where(x => x.IsO365Account).ToArray();
				var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

				var mosServiceId = GetMosServiceId(org.PackageId);
				if (mosServiceId == 0 || organizationO365Settings == null)
				{
					return result;
				}

				var tenantCreationRequired = !(organizationO365Settings.TenantId != null);
				if (tenantCreationRequired)
				{
					return result;
				}
				
				var mos = GetMicrosoftOnlineServices(mosServiceId, 0);

				var remoteLicenses = mos.GetUsersO365Licenses(users, organizationO365Settings);
				foreach (var user in users)
				{
					if (accountIds != null && accountIds.All(id => id != user.AccountId))
					{
						continue;
					}

					var localLicenses = GetUserO365Licenses(itemId, user.AccountId, false, false);

					var licenses = remoteLicenses.Where(l => l.AccountId == user.AccountId).ToArray();
					
					licenses = AddOfersChainsToLicenses(licenses, localLicenses);
					if (extendedLogging)
					{
						var localLicensesInJson = JsonConvert.SerializeObject(localLicenses, Formatting.Indented);
						var remoteLicensesInJson = JsonConvert.SerializeObject(licenses, Formatting.Indented);
						result.InfoMessages.Add($"User: {user.UserPrincipalName}\nlocalLicenses:\n{localLicensesInJson}\nremoteLicenses:\n{remoteLicensesInJson}");
					}

					//check for new licenses
					foreach (var remoteLicense in licenses.Where(rl => localLicenses.All(ll => ll.SkuId != rl.SkuId)))
					{
						// Unlike SyncUserO365Licenses, no subscription quantity is adjusted here,
						// and AccountId is kept as the remote license returned it.
						remoteLicense.ItemId = itemId;
						DataProvider.AddO365UserLicense(remoteLicense);
						result.InfoMessages.Add($"'{user.UserPrincipalName}'. License '{remoteLicense.Name}' is added");
					}

					RemoveLocalLicensesThatDeletedRemotely(localLicenses, licenses, result, user);

					AssignSkypeOnlineUserPlanIfNeed(selectedUser, licenses, localLicenses, result);
				}
				// Runs after the loop, so it applies to the whole item even when accountIds limits
				// the user set.
				DataProvider.RemovO365UserLicensesForOrphanedUsers(itemId);
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USERS_O365_LICENSES", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
				{
					TaskManager.CompleteResultTask(result);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return result;
		}

		/// <summary>
		/// Removes one license. Child add-on licenses are deleted recursively first, and a failed
		/// child deletion returns its result and stops. The license is then removed remotely unless
		/// leaveUserInO365, the single partner subscription shrinks by one when the rules below
		/// allow, and the local row is deleted.
		/// </summary>
		public static ResultObject DeleteUserO365License(int itemId, int licenseId, bool leaveUserInO365 = false, bool deleteUser = false)
		{
			ResultObject result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "DELETE_USER_O365_LICENSE", licenseId);

			try
			{
				var license = GetUserO365LicenseById(licenseId, true);

				// remove child licenses like Exchange Online,
				var childLicenses = GetUserO365Licenses(itemId, license.AccountId, false, true)
					.Where(childLicense => childLicense.OfferId.EndsWith(":" + license.OfferId, StringComparison.OrdinalIgnoreCase)
					           && (childLicense.OfferId.Length - license.OfferId.Length) == 37);
				// Children are licenses whose OfferId is this OfferId with one extra 36-character
				// segment and a colon in front, 37 characters longer in total, so only direct
				// children match and each recursion handles its own.
				foreach (var childLicense in childLicenses)
				{
					// Each child deletion runs as its own task, and its ResultObject becomes this
					// call's result.
					result = DeleteUserO365License(itemId, childLicense.Id);
					if (!result.IsSuccess)
					{
						return result;
					}
				}

				// check input params
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}
				var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
				
				var mosServiceId = GetMosServiceId(org.PackageId);
				var partnerId = MicrosoftOnlineServiceUtils.GetPartnerId(org.PackageId);
				var offersIds = license.OfferId.Split(':');
				var offerIdChain = offersIds.Skip(1).Select(o => new O365Offer { OfferId = o }).ToArray();
				// When the first segment is not a stored offer, the fallback offer carries the
				// whole chain id.
				var firstOrDichotomyOffer = GetO365Offer(offersIds[0]) ?? new O365Offer { OfferId = license.OfferId };

				var mos = GetMicrosoftOnlineServices(mosServiceId, 0);
				var account = GetAccount(license.ItemId, license.AccountId);
				if (!leaveUserInO365)
				{
					TaskManager.Write("Removing license, Offer: " + (firstOrDichotomyOffer.OfferUrl ?? firstOrDichotomyOffer.OfferId));
					mos.RemoveLicenseFromUser(account.UserPrincipalName, account.AzureObjectId, organizationO365Settings, firstOrDichotomyOffer);
					TaskManager.Write("License removed, Offer: " + (firstOrDichotomyOffer.OfferUrl ?? firstOrDichotomyOffer.OfferId));
				}

				// Do not remove license if remote license has been removed by another way
				if (!license.IsExternal)
				{
					// External licenses skip the subscription change. With more than one partner
					// subscription the method returns before the local row is deleted, after the
					// remote license has already been removed.
					var subscriptions = GetPartnerSubscriptions(mos.GetMosSubscriptions(organizationO365Settings, firstOrDichotomyOffer, offerIdChain),
						partnerId, true);

					if (subscriptions.Count > 1)
					{
						TaskManager.WriteWarning("Several subscriptions for offerId '" + firstOrDichotomyOffer.OfferId + "' found. " +
							"Subscription quantity not changed.");
						return result;
					}
					var subscription = subscriptions.FirstOrDefault();
					if (subscription != null)
					{
						// && binds tighter than ||, so the quantity is cut when the organization
						// is not on full quota, when the user is deleted while left in O365, or
						// for add-ons. Example: quantity 1 becomes 0 with Suspended, which also
						// suspends the offer's full-quota add-on subscriptions.
						if (!organizationO365Settings.FullQuotaSubscription || deleteUser && leaveUserInO365 ||
							firstOrDichotomyOffer.IsAddOn)
						{
							TaskManager.Write("Updating subscription quantity, Offer: " + (firstOrDichotomyOffer.OfferUrl ?? firstOrDichotomyOffer.OfferId));
							var operation = subscription.Quantity == 1 ? SubscriptionStateAction.Suspended : SubscriptionStateAction.None;
							mos.UpdateSubscriptionQuantity(organizationO365Settings, subscription.Id.ToString("D"),
								subscription.Quantity - 1, operation);
							TaskManager.Write("Subscription quantity updated, Offer: " + (firstOrDichotomyOffer.OfferUrl ?? firstOrDichotomyOffer.OfferId));
							if (operation == SubscriptionStateAction.Suspended)
							{
								SuspendChildFullQuotaSubscriptions(firstOrDichotomyOffer, mos, organizationO365Settings, offerIdChain);
							}
						}
					}
				}

				DataProvider.DeleteO365UserLicense(licenseId);
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_USER_O365_LICENSE", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
				{
					TaskManager.CompleteResultTask(result);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return result;
		}

		/// <summary>
		/// Suspends, at their current quantity, every subscription for this offer's add-ons whose
		/// UnitType is not "Licenses". The lookup uses the offer itself followed by its parent
		/// chain.
		/// </summary>
		private static void SuspendChildFullQuotaSubscriptions(O365Offer offer, MicrosoftOnlineServices mos, OrganizationO365Settings settings, O365Offer[] parentOffers)
		{
			var fullQuotaAddons = DataProvider.GetO365OfferAddons(offer.OfferId).Where(o => o.UnitType != "Licenses");
			foreach (var fullQuotaAddon in fullQuotaAddons)
			{
				var all = mos.GetMosSubscriptions(settings, fullQuotaAddon, new[] { offer }.Union(parentOffers).ToArray());
				foreach (var subscription in all)
				{
					mos.UpdateSubscriptionQuantity(settings, subscription.Id.ToString("D"), subscription.Quantity, SubscriptionStateAction.Suspended);
				}
			}
		}
		#endregion

		#region Change user license
		/// <summary>
		/// Swaps one of a user's licenses for another: a quota check on the new OfferId,
		/// subscription growth for it, then a remote change with repeats. If the repeated change
		/// throws, it adds the new license and, only if that succeeds, deletes the old one,
		/// returning that outcome. Otherwise the old subscription shrinks unless the old license is
		/// external, the local rows are swapped, and Exchange Online may be disabled.
		/// </summary>
		public static ResultObject ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CHANGE_LICENSE_OF_USER");

			try
			{
				// check input params
				var org = OrganizationController.GetOrganization(licenseToAdd.ItemId, false);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}
				// check if quota is exhausted
				var quota = GetOfferQuota(licenseToAdd.ItemId, licenseToAdd.OfferId);
				if (quota.QuotaExhausted)
				{
					result.IsSuccess = false;
					result.AddError("", 
                        new Exception("Quota is exhausted"));
					return result;
				}

				var mosServiceId = GetMosServiceId(org.PackageId);
				var mos = GetMicrosoftOnlineServices(mosServiceId, 0);
				var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(licenseToAdd.ItemId);
				var partnerId = MicrosoftOnlineServiceUtils.GetPartnerId(org.PackageId);

				// Grows or creates the subscription for the new offer before the change so a unit
				// is available. On full quota it only resolves the offer.
				var offerToAdd = AddOrChangeO365Subscription(licenseToAdd, mos, quota, partnerId, organizationO365Settings);

				var user = GetAccount(licenseToAdd.ItemId, licenseToAdd.AccountId);
				var licenseToRemove = GetUserO365LicenseById(licenseToRemoveId, false);
				var offerToRemove = GetO365Offer(licenseToRemove.OfferId);
				var addedLicenseSkuId = new Guid();
				var attemptsCounter = 0;
                try
				{
					Utils.RepeatingRunAttempts(10, 5000, () =>
					{
						TaskManager.Write($"ChangeUserO365License: Account='{user.DisplayName}', '{licenseToRemove.Name}' -> '{offerToAdd.DisplayName}'. Attempt {++attemptsCounter}");
						addedLicenseSkuId = mos.ChangeUserLicense(user.UserPrincipalName, user.AzureObjectId, organizationO365Settings, offerToAdd, offerToRemove);
					});
                }
				catch
				{
					// The fallback runs both steps as separate tasks, and their ResultObjects
					// replace this one.
					TaskManager.Write($"ChangeUserO365License: Account='{user.DisplayName}', '{licenseToRemove.Name}' -> '{offerToAdd.DisplayName}'. Attemp: 'Add new license'");
					result = AddO365LicenseToUser(licenseToAdd);
					if (result.IsSuccess)
					{
						TaskManager.Write($"ChangeUserO365License: Account='{user.DisplayName}', '{licenseToRemove.Name}' -> '{offerToAdd.DisplayName}'. Attemp: 'Remove old license'");
						result = DeleteUserO365License(licenseToAdd.ItemId, licenseToRemoveId);
					}
					return result;
				}
				licenseToAdd.SkuId = addedLicenseSkuId;

				if (!licenseToRemove.IsExternal)
				{
					DecreaseSubscription(mos, organizationO365Settings, partnerId, offerToRemove);
				}
				// The old row is deleted before the new one is added.
				DataProvider.DeleteO365UserLicense(licenseToRemoveId);
				DataProvider.AddO365UserLicense(licenseToAdd);
                if (!organizationO365Settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists)
                {
                    if (IsExchangeOnpremiseMailboxesEnabled(org))
                    {
						DisableExchangeOnlineServicePlan(licenseToAdd, licenseToAdd.SkuId);
                    }
                }
            }
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_CHANGE_LICENSE_OF_USER", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
				{
					TaskManager.CompleteResultTask(result);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves the offer to add. When the organization is not on full quota, it adjusts that
		/// offer's Active or Suspended partner subscriptions through
		/// AddOrChangeO365SubscriptionCore with no parent offers, and logs how long each step took.
		/// </summary>
		private static O365Offer AddOrChangeO365Subscription(O365UserLicense license, MicrosoftOnlineServices mos,
			QuotaValueInfo quota, string partnerAccountId, OrganizationO365Settings settings)
		{
			var offerToAdd = GetO365Offer(license.OfferId);
			if (!settings.FullQuotaSubscription)
			{
				var stopwatch = Stopwatch.StartNew();
				var subscriptions = mos.GetMosSubscriptions(settings, offerToAdd);
				stopwatch.Stop();
				TaskManager.Write($"GetMosSubscriptions = {stopwatch.ElapsedMilliseconds:N0}");
				var allMosSubscriptions = subscriptions
					.Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
				allMosSubscriptions = allMosSubscriptions.Where(x =>
					x.State == MosSubscriptionState.Active || x.State == MosSubscriptionState.Suspended).ToList();
				stopwatch.Restart();
				AddOrChangeO365SubscriptionCore(mos, quota, settings, allMosSubscriptions, offerToAdd, null);
				stopwatch.Stop();
				TaskManager.Write($"AddOrChangeO365SubscriptionCore = {stopwatch.ElapsedMilliseconds:N0}");
			}

			return offerToAdd;
		}

		/// <summary>
		/// Lowers the first partner subscription for the offer by one, suspending it when the
		/// quantity was 1. Does nothing on full quota or when no partner subscription exists; the
		/// subscription's state is not checked.
		/// </summary>
		private static void DecreaseSubscription(MicrosoftOnlineServices mos,
			OrganizationO365Settings settings,
			string partnerAccountId,
			O365Offer offerToRemove)
		{
			if (settings.FullQuotaSubscription) return;

			var subscription = mos.GetMosSubscriptions(settings, offerToRemove)
				.Where(x => x.Payer == new Guid(partnerAccountId)).ToList().FirstOrDefault();
			if (subscription != null)
			{
				mos.UpdateOfferLicenseQuantity(settings, offerToRemove, subscription.Quantity - 1,
					subscription.Quantity == 1 ? SubscriptionStateAction.Suspended : SubscriptionStateAction.None);
			}
		}
		#endregion

		#region Get user O365 licenses
		/// <summary>
		/// Returns the stored records only, with no remote call.
		/// </summary>
		public O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId)
		{
			return GetUserO365Licenses(itemId, accountId, false, false).ToArray();
		}

		/// <summary>
		/// Reads the user's licenses from the tenant and fills each with its service plans, one
		/// remote call per license; nothing is written locally.
		/// </summary>
		public O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId)
		{
			var org = OrganizationController.GetOrganization(itemId);
			var user = GetAccount(itemId, accountId);
			var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

			var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), 0);
			var licenses = mos.GetUserO365Licenses(user.UserPrincipalName, user.AzureObjectId, organizationO365Settings);
			foreach (var license in licenses)
			{
				license.ServicePlans = mos
					.GetUserO365ServicePlans(user.UserPrincipalName, user.AzureObjectId, organizationO365Settings, license.SkuId).ToList();
			}
			return licenses.ToArray();
		}

		/// <summary>
		/// Same as the account-id overload, but identifies the user by UPN alone and passes null
		/// for the Azure object id.
		/// </summary>
		public O365UserLicense[] GetRemoteO365UserLicenses(int itemId, string userPrincipalName)
		{
			var org = OrganizationController.GetOrganization(itemId);
			var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

			var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), 0);
			var licenses = mos.GetUserO365Licenses(userPrincipalName, null, organizationO365Settings);
			foreach (var license in licenses)
			{
				license.ServicePlans = mos
					.GetUserO365ServicePlans(userPrincipalName, null, organizationO365Settings, license.SkuId).ToList();
			}
			return licenses.ToArray();
		}

		/// <summary>
		/// Sets the single partner subscription for an add-on chain to quantity: creates it,
		/// resumes it at quantity, or resizes it when the quantity differs. Runs only when the
		/// first offer's allocated quota is positive and quantity does not exceed it. Example:
		/// allocated 10 with quantity 12 changes nothing and returns the untouched result. More
		/// than one subscription fails with nothing changed.
		/// </summary>
		public static ResultObject AddOrUpdateFullQuotaSubscriptionForAddon(int itemId, string offerIdChain, int quantity)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_FULL_QUOTA_SUBSCRIPTIONS_FOR_ADDON");

			try
			{
				// check input params
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}

				var firstOrDichotomyOffer = GetO365Offer(offerIdChain.Split(':')[0]);
				var parentOffers = offerIdChain.Split(':').Skip(1).Select(GetO365Offer).ToArray();
				var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
				var mosServiceId = GetMosServiceId(org.PackageId);
				var partnerId = MicrosoftOnlineServiceUtils.GetPartnerId(org.PackageId);
				var mos = GetMicrosoftOnlineServices(mosServiceId, 0);
				var offerQuotaShared = GetOfferQuota(itemId, firstOrDichotomyOffer.OfferId).QuotaAllocatedValue;

				if (offerQuotaShared > 0 && quantity <= offerQuotaShared)
				{
					var subscriptions = mos.GetMosSubscriptions(organizationO365Settings, firstOrDichotomyOffer, parentOffers).Where(
							x => x.Payer == new Guid(partnerId)).Where(
							x => x.State == MosSubscriptionState.Active || x.State == MosSubscriptionState.Suspended)
						.ToList();
					if (subscriptions.Count > 1)
					{
						result.IsSuccess = false;
						result.AddError("", new ApplicationException("Several subscriptins for offerId '" + offerIdChain + "' found. Nothing was changed."));
						return result;
					}

					var subscription = subscriptions.FirstOrDefault();
					try
					{
						// IF
						// There is no subscription in tenant -> create new subscription
						// ELSE
						// There is at least one subscription in tenant -> try to update license quantity
						if (subscription == null)
						{
							mos.CreatMosOrder(organizationO365Settings, firstOrDichotomyOffer, quantity, parentOffers);
						}
						else
						{
							var subscriptionGuid = subscription.Id.ToString("D");
							if (subscription.State == MosSubscriptionState.Suspended)
							{
								mos.UpdateSubscriptionQuantity(organizationO365Settings, subscriptionGuid, quantity, SubscriptionStateAction.Resumed);
							}
							else if (subscription.Quantity != quantity)
							{
								mos.UpdateSubscriptionQuantity(organizationO365Settings, subscriptionGuid, quantity, SubscriptionStateAction.None);
							}
						}
					}
					catch (Exception ex)
					{
						// Remote errors are recorded in the result but logged only as a warning.
						result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_FULL_QUOTA_SUBSCRIPTIONS_FOR_ADDON", ex);
						TaskManager.WriteWarning(ex.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_FULL_QUOTA_SUBSCRIPTIONS_FOR_ADDON", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				// Completes with CompleteTask, not CompleteResultTask, so the result is not passed
				// to the task.
				TaskManager.CompleteTask();
			}
			return result;
		}
		#endregion
	}
}
