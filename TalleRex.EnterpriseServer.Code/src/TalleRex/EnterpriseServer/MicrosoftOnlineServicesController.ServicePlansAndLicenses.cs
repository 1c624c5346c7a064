/*
 * Manages Office 365 service plans, user licenses, full-quota subscriptions and user roles for a
 * hosted organization. Most methods resolve the organization by item id, load its O365 settings,
 * and call the MicrosoftOnlineServices provider chosen by the organization's package. Most of them
 * wrap the work in a TaskManager task that is started on entry and completed in a finally block.
 * Full-quota handling is split in two. The Set/Unset methods only queue a schedule task under one
 * shared schedule name. The ...Execute methods do the reconciliation, comparing each offer quota
 * with the partner's subscriptions and adjusting them.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.Providers.Organizations;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.Server.Client;

namespace TalleRex.EnterpriseServer
{
	public partial class MicrosoftOnlineServicesController
	{
		/// <summary>
		/// Works on every user and room mailbox account flagged IsO365Account. For each one it
		/// marks as in use any unused service plan whose name starts with EXCHANGE, skipping
		/// EXCHANGE_S_FOUNDATION, then pushes only the changed licenses. IsSuccess starts true and
		/// this method never changes it; each updated account adds one info message.
		/// </summary>
		public static ResultObject EnableExchangeOnlineServicePlans(int itemId)
		{
			ResultObject resultObject = new ResultObject { IsSuccess = true };
			foreach (ExchangeAccount account in ExchangeServerController.GetAccounts(itemId, ExchangeAccountType.User)
				.Union(ExchangeServerController.GetAccounts(itemId, ExchangeAccountType.RoomMailbox))
				.Where(a => a.IsO365Account))
			{
				List<O365UserLicense> userLicenses = GetUserO365Licenses(itemId, account.AccountId, true, false);

				List<O365UserLicense> modLicenses = new List<O365UserLicense>();
				foreach (O365UserLicense license in userLicenses)
				{
					bool isLicenseModified = false;
					// The prefix check upper-cases the name and the foundation check ignores case,
					// so "exchange_s_foundation" is excluded too. Setting IsInUse changes the
					// license objects in place, and those same objects are sent to
					// UpdateUserO365Licenses.
					foreach (O365LicenseServicePlan lsp in license.ServicePlans.Where(sp => !sp.IsInUse && sp.ServicePlanName.ToUpper().StartsWith("EXCHANGE") &&
						!sp.ServicePlanName.Equals("EXCHANGE_S_FOUNDATION", StringComparison.InvariantCultureIgnoreCase)))
					{
						lsp.IsInUse = true;
						isLicenseModified = true;
					}

					if (isLicenseModified)
					{
						modLicenses.Add(license);
					}
				}
				// Only licenses with at least one plan flipped are collected, so an account whose
				// Exchange plans are all in use already causes no update call and no message.
				if (modLicenses.Any())
				{
					UpdateUserO365Licenses(itemId, account.AccountId, modLicenses);
					resultObject.InfoMessages.Add("Enabled Exchange Online ServicePlan for '" + account.UserPrincipalName + "'");
				}
			}

			return resultObject;
		}

		/// <summary>
		/// Pulls out every GUID that is directly followed by " depends on" (one space) in an error
		/// message and returns them in order of appearance. If nothing matches, it returns an empty
		/// list.
		/// </summary>
		private static List<Guid> GetServicePlansIds(string errorMessage)
		{
			// Accepts optional braces or parentheses and optional hyphens. A match with only some
			// of its hyphens, or with mismatched brackets, is found by the regex but makes the
			// Guid constructor throw FormatException.
			string guidRex = "[{(]?[0-9A-Fa-f]{8}[-]?([0-9A-Fa-f]{4}[-]?){3}[0-9A-Fa-f]{12}[)}]?";
			MatchCollection matches = Regex.Matches(errorMessage, guidRex + " depends on");
			List<Guid> plansIds = new List<Guid>();
			foreach (Match match in matches)
			{
				// The outer match includes the trailing " depends on", so the pattern is run again
				// on that text to isolate just the GUID.
				MatchCollection valueMatches = Regex.Matches(match.Value, guidRex);

				foreach (Match valueMatch in valueMatches)
				{
					plansIds.Add(new Guid(valueMatch.Value));
				}

			}
			return plansIds;
		}

		/// <summary>
		/// True only when the package context has an "Exchange" resource group and the
		/// Exchange2007.Mailboxes quota passes CheckQouta.
		/// </summary>
		internal static bool IsExchangeOnpremiseMailboxesEnabled(Organization org)
		{
			var cntx = PackageController.GetPackageContext(org.PackageId);

			return cntx.Groups.ContainsKey("Exchange") && CheckQouta("Exchange2007.Mailboxes", cntx);
		}

		/// <summary>
		/// A missing key gives false. For QuotaTypeId 1 the quota counts only when its allocated
		/// value is exactly 1. For any other type it counts when the allocated value is positive or
		/// -1. Examples: type 1 with 5 gives false, type 2 with 0 gives false, type 2 with -1 gives
		/// true.
		/// </summary>
		private static bool CheckQouta(string key, PackageContext cntx)
		{
			return cntx.Quotas.ContainsKey(key)
					&& ((cntx.Quotas[key].QuotaAllocatedValue == 1 && cntx.Quotas[key].QuotaTypeId == 1) ||
							(cntx.Quotas[key].QuotaTypeId != 1 && (cntx.Quotas[key].QuotaAllocatedValue > 0 || cntx.Quotas[key].QuotaAllocatedValue == -1)));
		}

		/// <summary>
		/// Removes the stored license rows one by one through DataProvider, without calling the
		/// online service.
		/// </summary>
		public static void DeleteAllUserO365LicensesFromDb(int itemId, int accountId)
		{
			foreach (O365UserLicense license in GetUserO365Licenses(itemId, accountId, false, false))
			{
				DataProvider.DeleteO365UserLicense(license.Id);
			}
		}

		/// <summary>
		/// Deletes each of the account's licenses through Office365LicensesController, passing both
		/// flags through unchanged. If an exception is thrown partway, licenses deleted before it
		/// stay deleted; the error is recorded in the result and not rethrown.
		/// </summary>
		public static ResultObject DeleteAllUserO365Licenses(int itemId, int accountId, bool leaveUserInO365 = false, bool deleteUser = false)
		{
			var res = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "DELETE_ALL_USER_O365_LICENSEs");
			try
			{
				Organization org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					res.IsSuccess = false;
					res.AddError(string.Empty, new NullReferenceException("Organization not found"));
					return res;
				}
				
				foreach (var license in GetUserO365Licenses(itemId, accountId, false, false))
				{
					Office365LicensesController.DeleteUserO365License(itemId, license.Id, leaveUserInO365, deleteUser);
				}
			}
			catch (Exception ex)
			{
				res.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_ALL_USER_O365_LICENSEs", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				// This also runs after the early return for a missing organization. A failed
				// result is handed to CompleteResultTask so its errors reach the task log.
				if (!res.IsSuccess)
					TaskManager.CompleteResultTask(res);
				else
					TaskManager.CompleteResultTask();
			}

			return res;
		}

		#region Global Offers and Subscriptions
		/// <summary>
		/// Indirect Cloud Solution partners, judged by the current effective user, get no schedule
		/// task. Otherwise a task is queued for the organization's package, and the organization id
		/// is put into its description.
		/// </summary>
		public static void SetFullQuotaSubscriptions(int itemId)
		{
			var azurePolicyParameters = new AzurePolicyParameters(SecurityContext.User.EffectiveUserId);

			// Full quota subscription task is disabled for In-direct CS Partners

			if (azurePolicyParameters.PartnerType == CloudSolutionPartnerType.InDirect)
			{
				return;
			}
			string scheduleName = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION";
			Organization organization = OrganizationController.GetOrganization(itemId);
			AddScheduleTask(
					organization.PackageId,
					scheduleName,
					"Set Full Quota Subscriptions (" + organization.OrganizationId + ")");
		}

		/// <summary>
		/// Uses the same schedule name as SetFullQuotaSubscriptions; only the description text
		/// differs.
		/// </summary>
		public static void UnsetFullQuotaSubscriptions(int itemId)
		{
			var azurePolicyParameters = new AzurePolicyParameters(SecurityContext.User.EffectiveUserId);
			// Full quota subscription task is disabled for In-direct CS Partners
			if (azurePolicyParameters.PartnerType == CloudSolutionPartnerType.InDirect)
			{
				return;
			}

			string scheduleName = "SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION";
			Organization organization = OrganizationController.GetOrganization(itemId);
			AddScheduleTask(
					organization.PackageId,
					scheduleName,
					"UnSet Full Quota Subscriptions (" + organization.OrganizationId + ")");
		}


		/// <summary>
		/// Handles each non-add-on offer whose allocated quota is positive and not -1, using only
		/// subscriptions paid by the partner account. If there are none, it creates an order. If
		/// none is active, it activates and then disables at the quota quantity. If any quantity
		/// differs, it updates with the Disable action.
		/// </summary>
		public static ResultObject SetFullQuotaSubscriptionsExecute(int itemId)
		{
			var res = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_FULL_QUOTA_SUBSCRIPTIONS");
			try
			{
				var azurePolicyParameters = new AzurePolicyParameters(SecurityContext.User.EffectiveUserId);
				// Full quota subscription task is disabled for In-direct CS Partners
				if (azurePolicyParameters.PartnerType == CloudSolutionPartnerType.InDirect)
				{
					TaskManager.Write("Task is disabled for In-direct CS Partners");
					return res;
				}
				

				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					res.IsSuccess = false;
					res.AddError(string.Empty, new NullReferenceException("Organization not found"));
					return res;
				}
				
				OrganizationO365Settings o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
				O365Offer[] allO365Offers = GetO365Offers();
				MicrosoftOnlineServices microsoftOnlineService = GetMicrosoftOnlineServices(
					GetMosServiceId(organization.PackageId));
				string partnerAccountId = MicrosoftOnlineServiceUtils.GetPartnerId(organization.PackageId);

				var orgStats = OrganizationController.OrganizationStatisticsSelectively(itemId, false, true, false);
				foreach (O365Offer offer in allO365Offers.Where(o => !o.IsAddOn))
				{
					int maxLicenses = 0;
					QuotaValueInfo offerQuota = GetOfferQuota(orgStats, offer.OfferId);
					
				
					// Allocated -1, 0 or negative values cause no provider call. For example,
					// allocated 25 gives maxLicenses 25.
					if (offerQuota != null && offerQuota.QuotaAllocatedValue != -1)
					{
						maxLicenses = offerQuota.QuotaAllocatedValue;
						if (maxLicenses > 0)
						{
							try
							{
								TaskManager.WriteParameter("offer.DisplayName", offer.DisplayName);
								// The partner id is parsed as a Guid for each subscription it is
								// compared against. A non-GUID partner id throws here and is
								// caught by the per-offer catch.
								var tenantSubs = microsoftOnlineService.GetMosSubscriptions(o365Settings, offer).Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
								if (!tenantSubs.Any())
								{
									microsoftOnlineService.CreatMosOrder(o365Settings, offer, maxLicenses);
								}
								else if (tenantSubs.All(x => x.State != MosSubscriptionState.Active))
								{
									microsoftOnlineService.UpdateOfferLicenseQuantity(o365Settings, offer, maxLicenses, SubscriptionStateAction.Activate);
									// Blocks the thread for five seconds between the Activate call
									// and the follow-up Disable call, and keeps the two calls in
									// that order.
									Thread.Sleep(5000);
									microsoftOnlineService.UpdateOfferLicenseQuantity(o365Settings, offer, maxLicenses, SubscriptionStateAction.Disable);
								}
								else if (tenantSubs.Any(s => s.Quantity != maxLicenses)) //check if the Quantity has already been set to full
								{
									microsoftOnlineService.UpdateOfferLicenseQuantity(o365Settings, offer, maxLicenses, SubscriptionStateAction.Disable);
								}
							}
							catch (Exception ex)
							{
								// Per-offer failures are recorded as warnings, so the remaining
								// offers are still processed.
								res.AddError("MICROSOFT_ONLINE_SERVICES_SET_FULL_QUOTA_SUBSCRIPTIONS", ex);
								TaskManager.WriteWarning(ex.ToString());
							}
						}
						}
				}
			}
			catch (Exception ex)
			{
				res.AddError("MICROSOFT_ONLINE_SERVICES_SET_FULL_QUOTA_SUBSCRIPTIONS", ex);
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				// The task is completed without passing res, even when per-offer errors were
				// added.
				TaskManager.CompleteResultTask();
			}
			return res;
		}


		/// <summary>
		/// Collects the used quota of every non-add-on offer whose allocated value is not 0 (this
		/// includes -1), then matches the partner's subscriptions to that used count. For example,
		/// with allocated 50, used 12 and an active quantity of 50, the quantity is updated to 12
		/// with the Disable action.
		/// </summary>
		public static ResultObject UnsetFullQuotaSubscriptionsExecute(int itemId)
		{

			var res = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UNSET_FULL_QUOTA_SUBSCRIPTIONS");
			
			try
			{
				var azurePolicyParameters = new AzurePolicyParameters(SecurityContext.User.EffectiveUserId);
				// Full quota subscription task is disabled for In-direct CS Partners
				if (azurePolicyParameters.PartnerType == CloudSolutionPartnerType.InDirect)
				{
					TaskManager.Write("Task is disabled for In-direct CS Partners");
					return res;
				}
				
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					res.IsSuccess = false;
					res.AddError(string.Empty, new NullReferenceException("Organization not found"));
					return res;
				}

				OrganizationO365Settings o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
				O365Offer[] allO365Offers = GetO365Offers();
				MicrosoftOnlineServices microsoftOnlineService =GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId));

				string partnerAccountId = MicrosoftOnlineServiceUtils.GetPartnerId(organization.PackageId);

				Dictionary<string, int> tenantSubs = new Dictionary<string, int>();

				var orgStats = OrganizationController.OrganizationStatisticsSelectively(itemId, false, true, false);
				foreach (O365Offer offer in allO365Offers.Where(o => !o.IsAddOn))
				{
					QuotaValueInfo offerQuota = GetOfferQuota(orgStats, offer.OfferId);

					if (offerQuota != null)
					{
						int maxLicenses = offerQuota.QuotaAllocatedValue;
						if (maxLicenses != 0)
						{
							// Offer ids must be unique among non-add-on offers. A duplicate makes
							// Dictionary.Add throw, and the outer catch then rethrows it.
							tenantSubs.Add(offer.OfferId, offerQuota.QuotaUsedValue);
						}
					}
				
				}

				foreach (KeyValuePair<string, int> tenantOffer in tenantSubs)
				{
					TaskManager.WriteParameter("OfferId", tenantOffer.Key);
					var offer = GetO365Offer(tenantOffer.Key);
					// This lookup sits outside the inner try, so a failure here aborts the whole
					// method, whereas update failures below are only logged.
					var tenantSubList = microsoftOnlineService.GetMosSubscriptions(o365Settings, offer).Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
					
					try
					{
						// With nothing in use, active subscriptions are disabled at quantity 1,
						// then deleted at quantity 0 five seconds later. If nothing is active,
						// nothing is done.
						if (tenantOffer.Value == 0)
						{
							if (tenantSubList.Any(x => x.State == MosSubscriptionState.Active))
							{
								microsoftOnlineService.UpdateOfferLicenseQuantity(o365Settings, offer, 1, SubscriptionStateAction.Disable);
								Thread.Sleep(5000);
								microsoftOnlineService.UpdateOfferLicenseQuantity(o365Settings, offer, 0, SubscriptionStateAction.Delete);
							}
						}
						else if (tenantSubList.All(x => x.State != MosSubscriptionState.Active))
						{
							microsoftOnlineService.UpdateOfferLicenseQuantity(o365Settings, offer, tenantOffer.Value, SubscriptionStateAction.Activate);
							Thread.Sleep(5000);
							microsoftOnlineService.UpdateOfferLicenseQuantity(o365Settings, offer, tenantOffer.Value, SubscriptionStateAction.Disable);
						}
						else if (tenantSubList.Any(x => x.Quantity != tenantOffer.Value))
						{
							microsoftOnlineService.UpdateOfferLicenseQuantity(o365Settings, offer, tenantOffer.Value, SubscriptionStateAction.Disable);
						}
					}
					catch (Exception ex)
					{
						TaskManager.WriteError(ex);
						 // ignore errors
					}
				}
			}
			catch (Exception ex)
			{
				res.AddError("MICROSOFT_ONLINE_SERVICES_UNSET_FULL_QUOTA_SUBSCRIPTIONS", ex);
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteResultTask();
			}
			return res;
		}
		#endregion

		#region Licenses
		/// <summary>
		/// Reads licenses live from the provider for the given principal name and object id. It
		/// returns an empty array when the organization is missing, and logs and rethrows any other
		/// failure.
		/// </summary>
		public static O365UserLicense[] GetUserO365Licenses(int itemId, string userPrincipalName, string azureObjectId)
		{
			TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "GET_USER_O365_LICENSES");
			
			try
			{
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					return new O365UserLicense[] {};
				}

				var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

				O365UserLicense[] licenses = GetMicrosoftOnlineServices(
					GetMosServiceId(organization.PackageId)).GetUserO365Licenses(userPrincipalName, azureObjectId, o365Settings);

				// A nameless license takes the display name of its offer, or its OfferId when no
				// offer matches.
				foreach (O365UserLicense license in licenses.Where(license => string.IsNullOrEmpty(license.Name)))
				{
					O365Offer offer = GetO365Offer(license.OfferId);
					license.Name = (offer != null) ? offer.DisplayName : license.OfferId;
				}

				return licenses;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
				throw;
			}
			finally
			{
				TaskManager.CompleteResultTask();
			}
		}

        public static ResultObject UpdateUserO365Licenses(int itemId, int accountId, IEnumerable<O365UserLicense> licenses)
        {
            var res = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UPDATE_USER_O365_LICENSES");
            try
            {
                Organization organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    res.IsSuccess = false;
                    res.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return res;
                }

                // Materialising the sequence once keeps the OfferUrl assignments below on the same
                // objects that are sent to the provider. A lazy sequence enumerated again could
                // yield fresh objects.
                O365UserLicense[] userLicenses = licenses as O365UserLicense[] ?? licenses.ToArray();
                foreach (O365UserLicense license in userLicenses)
                {
                    O365Offer offer = GetO365Offer(license.OfferId);
                    // When no offer matches, OfferUrl is left as it was.
                    if (offer != null) license.OfferUrl = offer.OfferUrl;
                }

                // The account's principal name and Azure object id identify the user to the
                // provider; failures end up in the result instead of being thrown.
                var os = GetAccount(itemId, accountId);
                var settigs = OrganizationController.GetOrganizationO365Settings(itemId);
                GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId))
                    .UpdateUserLicensesServicePlans(os.UserPrincipalName, os.AzureObjectId, settigs, userLicenses);
            }
            catch (Exception ex)
            {
                res.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_USER_O365_LICENSES", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!res.IsSuccess)
                    TaskManager.CompleteResultTask(res);
                else
                    TaskManager.CompleteResultTask();
            }

            return res;
        }
		#endregion

		#region Roles
		/// <summary>
		/// The roles are set online before they are saved through DataProvider, so a provider
		/// failure leaves the stored roles unchanged. Errors are logged and rethrown.
		/// </summary>
		public static void SetUserO365Roles(int itemId, int accountId, O365UserRoles roles)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_USER_O365_ROLES");
			try
			{
				ServiceProviderItem organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				OrganizationUser account = GetAccount(itemId, accountId);

				var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

				GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId)).SetO365UserRoles(o365Settings, account.UserPrincipalName, account.AzureObjectId, roles);
				
				DataProvider.SetO365UserRoles(accountId, itemId, roles);
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Returns O365UserRoles.None without calling the provider when the organization has no
		/// O365 settings or no TenantId.
		/// </summary>
		public static O365UserRoles GetUserO365Roles(int itemId, int accountId)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_USER_O365_ROLES");
			try
			{
				Organization organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				OrganizationUser account = OrganizationController.GetAccount(itemId, accountId);

				var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

				if (o365Settings != null && o365Settings.TenantId != null)
				{
					return GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId)).GetO365UserRoles(o365Settings, account.UserPrincipalName, account.AzureObjectId);
				}

				return O365UserRoles.None;
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}
		#endregion

		/// <summary>
		/// Uses the settings with the decrypted password. The provider check runs under LockObject,
		/// so concurrent checks run one at a time.
		/// </summary>
		public static BoolResult CheckAdminCredentials(int itemId)
		{
			try
			{
				Organization organization = OrganizationController.GetOrganization(itemId);

				// A missing organization gives IsSuccess false without contacting the provider.
				if (organization == null)
					return new BoolResult { IsSuccess = false };

				var o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);

				lock (LockObject)
				{
					return GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId)).CheckAdminCredentials(o365Settings);
				}
			}
			catch (Exception ex) // ignore exceptions
			{
				// A task is opened only here, so only failed checks leave a task log entry. The
				// method then falls through to a default BoolResult.
				TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CHECK_ADMIN_CREDENTIALS");
				TaskManager.WriteError(ex);
				TaskManager.CompleteTask();
			}

			return new BoolResult();
		}

		/// <summary>
		/// Loads each requested account and sends them all to the provider in one call. The
		/// returned pairs come from the provider's user list, so their count and order follow that
		/// list, not accountIds.
		/// </summary>
		public static List<Tuple<int, O365UserRoles>> GetUsersO365Roles(int itemId, int[] accountIds)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_USERS_O365_ROLES");
			try
			{
				ServiceProviderItem organization = OrganizationController.GetOrganization(itemId);
				if (organization == null)
				{
					throw new NullReferenceException("Organization not found");
				}

				var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

				MicrosoftOnlineServices microsoftOnlineServices = GetMicrosoftOnlineServices(
					GetMosServiceId(organization.PackageId));

				List<ExchangeAccount> accs = new List<ExchangeAccount>();
				foreach (int accId in accountIds)
				{
					// The third argument is passed as false for every account; each account is
					// added to the list whatever the lookup returns.
					ExchangeAccount acc = ExchangeServerController.GetAccount(itemId, accId, false);
					accs.Add(acc);
				}

				List<OrganizationUser> orgUsers = microsoftOnlineServices.GetO365UsersRoles(o365Settings, accs.ToArray());
				return orgUsers.Select(r => new Tuple<int, O365UserRoles>(r.AccountId, r.AzureRole)).ToList();
			}
			catch (Exception ex)
			{
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}
	}
}
