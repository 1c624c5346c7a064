/*
 * Queues and performs Office 365 license work for an organization item, using the online services
 * proxy and the database. The two task starters refuse to run while a license-processing schedule
 * task is active; otherwise they create a one-time scheduled task whose parameters carry
 * JSON-serialized inputs and the initiator's email. SyncUserO365Licenses compares one account's
 * remote licenses with its stored licenses, resolves offer ids for the new ones, adjusts
 * subscription quantity where needed, stores them, and then removes stored licenses that are gone
 * remotely. SyncUsersO365Licenses runs that per user and then re-links stored licenses that lack
 * an offer. Subscription quantity increases run under a lock keyed by item and offer, and the wait
 * for the new quantity happens after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using TalleRex.Base;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        /// <summary>
        /// Returns -2201 when a license-processing task is already active, otherwise whatever
        /// CreateOneTimeTask returns. selectedUser must not be null because its Id is read while
        /// the parameters are built.
        /// </summary>
        public int RunAssignO365LicenseTask(int itemId, O365UserLicense license, int[] accountIds, UserInfo selectedUser)
        {
            // RunChangeO365ServicePlansTask calls the same check, so an assign task and a
            // service-plan task cannot be queued at the same time for one item.
            if (CheckExistenceActiveScheduleTaskForProcessLicenses(itemId))
                return -2201; // Blocking creation of a new thread if a thread already exists.

            // The organization supplies the PackageId that owns the task and the Name shown in the
            // task title. The result is used without a null check.
            var org = _organizationController.Value.GetOrganization(itemId, false);

            return _schedulerController.Value.CreateOneTimeTask(
                org.PackageId,
                "SCHEDULE_TASK_ASSIGN_O365_LICENSE",
                $"Assign O365 License. Organization '{org.Name}'",
                new[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        // Every parameter value is text. The license and the account id array
                        // travel as JSON for the task handler to deserialize, and the Int
                        // parameters are passed as their ToString form.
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
                        ParameterValue = _userController.Value.GetUserInternally(_securityContext.User.UserId).Email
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
                    },
                },
                int.MaxValue,
                0 // Immediate execution
            );
        }

        /// <summary>
        /// Follows the same pattern as RunAssignO365LicenseTask but has no selected-user parameter.
        /// The actions are passed through untouched as one serialized string array.
        /// </summary>
        public int RunChangeO365ServicePlansTask(int itemId, string[] actionsData)
        {
            if (CheckExistenceActiveScheduleTaskForProcessLicenses(itemId))
                return -2201; // Blocking creation of a new thread if a thread already exists.

            var org = _organizationController.Value.GetOrganization(itemId, false);

            return _schedulerController.Value.CreateOneTimeTask(
                org.PackageId,
                "SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS",
                $"Change O365 Service Plans. Organization '{org.Name}'",
                new[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        // Json.NET writes a null array as the text null, so a null actionsData
                        // still produces a parameter value.
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "ACTIONS_DATA_SERIALIZED",
                        ParameterValue = JsonConvert.SerializeObject(actionsData)
                    },
                    new ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "INITIATOR_EMAIL",
                        ParameterValue = _userController.Value.GetUserInternally(_securityContext.User.UserId).Email
                    },
                    new ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.Int,
                        ParameterId = "ITEM_ID",
                        ParameterValue = itemId.ToString()
                    }
                },
                int.MaxValue,
                0 // Immediate execution
            );
        }

        /// <summary>
        /// Returns an empty string when the action may proceed, or otherwise the name of a business
        /// error. Accounts that are not O365 accounts get the -3120 name for every action type.
        /// Delete actions on O365 accounts always pass, and add or change actions fail with -3116
        /// when the account already holds a license with the same OfferId.
        /// </summary>
        private string GetUserLicenseStatus(O365UserLicense license, OrganizationUser user, ActionType actionType)
        {
            ArgumentNullException.ThrowIfNull(user, "user");
            ArgumentNullException.ThrowIfNull(license, "license");

            // Regular account
            if (!user.IsO365Account)
                return BusinessErrorCodes.GetName(-3120);

            // For adding or changing
            if (actionType != ActionType.DELETE)
            {
                // Reads the account's stored licenses straight from the data provider's reader
                // rather than through the controller.
                var userLicensesList = ObjectUtils.CreateListFromDataReader<O365UserLicense>(_dataProvider.GetO365UserLicenses(user.AccountId));
                // The duplicate test compares OfferId only, so two licenses that share a SKU but
                // belong to different offers do not count as duplicates.
                var existLicense = userLicensesList.Find(l => l.OfferId == license.OfferId);

                return existLicense == null ? string.Empty : BusinessErrorCodes.GetName(-3116); // The user already has a license for this type
            }

            return string.Empty;
        }



        /// <summary>
        /// Returns an error message, which is empty on success, together with the quantity it set.
        /// A quantity comes back only when one existing subscription is updated. Full-quota mode,
        /// subscription creation, the multiple-subscription case and any exception all return null,
        /// which tells IncreaseSubscriptionQuantityWithLock not to wait.
        /// </summary>
        private (string, int?) IncreaseSubscriptionQuantity(
    MicrosoftOnlineServicesProxy mos,
    QuotaValueInfo quota,
    int quantityDelta,
    string partnerAccountId,
    OrganizationO365Settings settings,
    O365Offer offer,
    MosSubscription[] subscriptions,
    int itemId)
        {
            ArgumentNullException.ThrowIfNull(settings, "settings");
            ArgumentNullException.ThrowIfNull(mos, "mos");
            ArgumentNullException.ThrowIfNull(quota, "quota");

            try
            {
                // The subscriptions are narrowed to those belonging to the given partner account
                // before any decision is made.
                var partnerSubscriptions = GetPartnerSubscriptions(subscriptions, partnerAccountId);

                // In full-quota mode the repair routine does all the quantity handling with its
                // final flag set to true, and no quantity is reported back.
                if (settings.FullQuotaSubscription)
                {
                    RepairPossibleInconsistentOfFullQuota(mos, settings.FullQuotaSubscription, quota,
                        settings, partnerSubscriptions, offer, itemId, partnerAccountId, true);
                    return (string.Empty, null);
                }

                // With no partner subscription for the offer, a new one is created and
                // quantityDelta is its initial quantity.
                if (!partnerSubscriptions.Any())
                {
                    _subscriptionQuantityService.CreateSubscription(mos, settings, itemId, offer.OfferId, offer, quantityDelta, quota.QuotaAllocatedValue);
                    return (string.Empty, null);
                }

                // Combining quantities across multiple subscriptions is a possible future
                // enhancement but out of scope: skip rather than spread the seats across them.
                if (partnerSubscriptions.Count > 1)
                {
                    var multipleWarning = $"'{offer.DisplayName}'/{offer.OfferId}: {partnerSubscriptions.Count} " +
                                          "partner subscriptions exist for this offer - quantity management is not " +
                                          "supported for multiple subscriptions, so no seats were added.";
                    _taskManager.WriteWarning(multipleWarning);
                    return (multipleWarning, null);
                }

                // Exactly one partner subscription remains at this point, so TrueForAll below
                // tests only this subscription.
                var subscription = partnerSubscriptions[0];

                // ALWAYS reactivate first if deactivated
                if (partnerSubscriptions.TrueForAll(IsSubscriptionDeactivated))
                {
                    // Reactivation is sent with quantityDelta as the quantity. The local State is
                    // then set to Enabled so that the First lookup below finds this subscription
                    // without fetching it again.
                    SetSubscriptionQuantity(mos, settings, itemId, offer, subscription, quantityDelta,
                        SubscriptionStateAction.Reactivate, quota.QuotaAllocatedValue);
                    subscription.State = MosSubscriptionState.Enabled;
                }

                // If the single subscription is in any state other than Enabled, First throws
                // InvalidOperationException, and the general catch turns it into the returned
                // message.
                subscription = partnerSubscriptions.First(s => s.State == MosSubscriptionState.Enabled);

                // Partner Center may lag behind, so use the higher of the recorded baseline
                // and the quantity required by the current usage.
                var pcQuantity = subscription.Quantity;
                // A mismatch between the two quantities is only logged. The value actually sent is
                // computed below.
                if (pcQuantity != quota.QuotaUsedValue)
                {
                    _taskManager.WriteWarning($"Subscription quantity drift on '{offer.DisplayName}'/{offer.OfferId}: " +
                                              $"Partner Center holds {pcQuantity}, TalleRex usage is {quota.QuotaUsedValue}.");
                }

                // The target is the total seat count, not an increment. For example, if the
                // baseline resolves to 10, usage is 12 and the delta is 1, the result is Max(10,
                // 13) = 13. With usage 8 and a delta of 2, the same baseline gives Max(10, 10) =
                // 10.
                var quantityForAdding = Math.Max(
                    ResolveBaselineQuantity(itemId, offer.OfferId, pcQuantity),
                    quota.QuotaUsedValue + quantityDelta);

                // Update sends the absolute quantity computed above, and the allocated quota value
                // is passed along with it.
                SetSubscriptionQuantity(mos, settings, itemId, offer, subscription,
                    quantityForAdding, SubscriptionStateAction.Update, quota.QuotaAllocatedValue);

                return (string.Empty, quantityForAdding);
            }
            catch (BusinessErrorException ex)
            {
                // Errors are logged and returned instead of thrown, so the caller always gets a
                // tuple. For business errors, the first listed error's message is preferred over
                // the exception text.
                _taskManager.WriteError(ex);
                var errorMessage = ex.Errors.FirstOrDefault()?.Message ?? ex.Message;
                return (errorMessage, null);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return (ex.Message, null);
            }
        }


        /// <summary>
        /// The subscription list is fetched inside the lock, so the quantity decision uses the
        /// state current at the moment of the change. Waiting for Partner Center happens after the
        /// lock is released. The ResultObject is successful unless the wait reports otherwise.
        /// </summary>
        private (string, ResultObject) IncreaseSubscriptionQuantityWithLock(
    MicrosoftOnlineServicesProxy mos,
    QuotaValueInfo quota,
    int quantityDelta,
    string partnerAccountId,
    OrganizationO365Settings settings,
    O365Offer offer,
    int itemId)
        {
            var (errorMessage, subscriptionQuantity) = _subscriptionLockService.ExecuteWithSubscriptionLock(
                itemId,
                offer.OfferId,
                () =>
                {
                    var subscriptions = mos.GetMosSubscriptions(settings, offer);
                    return IncreaseSubscriptionQuantity(mos, quota, quantityDelta, partnerAccountId, settings,
                        offer, subscriptions, itemId);
                });

            ResultObject ro = new ResultObject { IsSuccess = true };
            // The wait runs only when there is no error and a concrete quantity was set. Creation
            // and full-quota paths skip it.
            if (string.IsNullOrEmpty(errorMessage) && subscriptionQuantity.HasValue)
            {
                ro = WaitTillSubscriptionQuantityUpdated(mos, settings, offer, partnerAccountId, subscriptionQuantity.Value, itemId);
            }

            return (errorMessage, ro);
        }


        /// <summary>
        /// Errors go into the returned result rather than being thrown, except for cancellation.
        /// selectedUser is only forwarded to the Teams plan assignment.
        /// </summary>
        public ResultObject SyncUserO365Licenses(int itemId, int accountId, bool syncingWhenImportUser = false, UserInfo selectedUser = null)
        {
            var result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SYNC_USER_O365_LICENSES"))
            {
                try
                {
                    // load organization
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    // A missing organization ends the sync with one error and makes no remote
                    // calls.
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    // load account
                    OrganizationUser account = _microsoftOnlineServicesController.Value.GetAccount(itemId, accountId);

                    // load organization settings
                    OrganizationO365Settings organizationO365Settings =
                        _organizationController.Value.GetOrganizationO365Settings(itemId);

                    // create service REST provider
                    int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                    // The proxy is built for the MOS service of the organization's package and is
                    // reused for every remote call in this sync.
                    MicrosoftOnlineServicesProxy mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId, itemId);

                    // Get user licenses
                    O365UserLicense[] remoteLicensesAll = mos.GetUserO365LicensesSimple(
                        account.UserPrincipalName,
                        account.AzureObjectId,
                        organizationO365Settings);

                    // Logs the identifiers used for the remote lookup, and then each license list
                    // as a series of "Name SkuId;" entries built by Aggregate.
                    _taskManager.WriteParameter("account.UserPrincipalName", account.UserPrincipalName);
                    _taskManager.WriteParameter("account.AzureObjectId", account.AzureObjectId);
                    _taskManager.Write("remoteLicenses: " + remoteLicensesAll.Aggregate("", (s, license) => $"{s}{license.Name} {license.SkuId};"));

                    // load all user licenses
                    //   Local licenses coming from the database must not come from the cache. 
                    //   they may be modified by other operation.
                    List<O365UserLicense> localLicenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(
                        itemId,
                        accountId, false, false);
                    _taskManager.Write("localLicenses: " + localLicenses.Aggregate("", (s, license) => $"{s}{license.Name} {license.SkuId};"));

                    // Only remote SKUs that are absent locally go on. Each of them is then
                    // resolved to an offer, and any license with no resolvable offer is dropped.
                    // For example, with remote SKUs A, B and C, local SKU B and no offer for C,
                    // only A is processed.
                    O365UserLicense[] remoteLicenses = remoteLicensesAll
                        .Where(rl => localLicenses.All(ll => ll.SkuId != rl.SkuId))
                        .Select(rl => AddOfferIdToLicense(mos, account, rl, organizationO365Settings))
                        .Where(rl => rl != null).ToArray();
                    // Each iteration starts with an interruption point, so a cancelled task stops
                    // between licenses rather than in the middle of storing one.
                    for (var iLicense = 0; iLicense < remoteLicenses.Length; iLicense++)
                    {
                        var remoteLicense = remoteLicenses[iLicense];
                        // evaluate interruption point
                        _taskManager.InterruptionPoint();

                        // fill fields that are not set by getting info from provider
                        remoteLicense.ItemId = itemId;
                        // The provider does not set these owner fields, and AddO365UserLicense
                        // needs them to store the row against this item and account.
                        remoteLicense.AccountId = accountId;

                        // add to database only external licenses
                        if (!localLicenses.Any(localLicense => localLicense.IsExternal && localLicense.SkuId == remoteLicense.SkuId))
                        {
                            // For non-external license, in the production service the subscription's Quantity represents the number of licensed user accounts.
                            // To update consumed quantity, Quantity of the subscription must be managed correspondingly.
                            if (!remoteLicense.IsExternal)
                            {
                                if (syncingWhenImportUser || localLicenses.All(l => l.SkuId != remoteLicense.SkuId))
                                {
                                    // main flow
                                    UpdateSubscriptionQuantityIfNeed(remoteLicense, mos, organizationO365Settings);
                                }
                            }
                            // The license is stored before the Teams plan assignment. The
                            // assignment receives only this license plus the list of stored
                            // licenses, and it reports into the same result.
                            _dataProvider.AddO365UserLicense(remoteLicense);
                            AssignTeamsOnlineUserPlanIfNeed(selectedUser, new[] { remoteLicense }, localLicenses, result);
                        }
                    }

                    // remove deleted licenses
                    RemoveLocalLicensesThatDeletedRemotely(localLicenses, remoteLicensesAll, result, account);
                    // Once the licenses change, the four identity protection settings for the
                    // account are refreshed one after another.
                    _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(itemId, accountId);
                    _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(itemId, accountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(itemId, accountId);
                    _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(itemId, accountId);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so that an interrupted task is not recorded as an
                    // ordinary sync error.
                    throw;
                }
                catch (Exception ex)
                {
                    // Other failures are added under this code and logged, and the method still
                    // returns the result.
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_O365_LICENSES", ex);
                    _taskManager.WriteError(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the provider for the license details of this SKU, using the hyphenated "D" Guid
        /// format. If the provider gives no OfferId, gives the all-zero Guid, or throws, the
        /// SKU-based fallback runs instead. Null means no offer could be found.
        /// </summary>
        private O365UserLicense AddOfferIdToLicense(MicrosoftOnlineServicesProxy mos, OrganizationUser account, O365UserLicense rl, OrganizationO365Settings settings)
        {
            try
            {
                var lic = mos.GetUserO365LicenseExtra(account.UserPrincipalName, account.AzureObjectId, rl.SkuId.ToString("D"), settings);
                if (lic.OfferId.IsNullOrEmpty() || lic.OfferId == Guid.Empty.ToString("D"))
                {
                    return AddExternalOfferIdToLicenseBySkuId(rl);
                }

                return lic;
            }
            catch (Exception)
            {
                return AddExternalOfferIdToLicenseBySkuId(rl);
            }
        }

        /// <summary>
        /// Links a license whose offer could not be resolved to an offer with the same SKU id.
        /// Returns null if no such offer exists.
        /// </summary>
        private O365UserLicense AddExternalOfferIdToLicenseBySkuId(O365UserLicense rl)
        {
            // The full offer list is loaded on each call, and the same license object is returned
            // after it has been updated in place.
            return !ApplyExternalOfferBySkuId(_microsoftOnlineServicesController.Value.GetO365Offers(), rl) ? null : rl;
        }

        /// <summary>
        /// True for licenses whose OfferId is missing or the all-zero Guid — i.e. not resolved
        /// to a real Microsoft offer.
        /// </summary>
        internal static bool HasNoOffer(O365UserLicense license)
        {
            // Serves as the filter in RepairLocalLicensesWithoutOffer.
            return string.IsNullOrEmpty(license.OfferId) || license.OfferId == Guid.Empty.ToString("D");
        }

        /// <summary>
        /// Re-links <paramref name="license"/> to an offer with the same SKU id, preferring the one
        /// marked IsExternal. Sets OfferId and Name from that offer. Returns false if no such offer exists.
        /// </summary>
        internal static bool ApplyExternalOfferBySkuId(IEnumerable<O365Offer> offers, O365UserLicense license)
        {
            // The "D" format is hyphenated with no braces. The suffix test below ignores case, so
            // offer URLs written in either case still match.
            var skuId = license.SkuId.ToString("D");
            // When offers is null, the conditional access makes offer null, and the method returns
            // false.
            var offer = offers?
                .Where(o => o.OfferUrl != null && o.OfferUrl.EndsWith(skuId, StringComparison.InvariantCultureIgnoreCase))
                .OrderByDescending(o => o.IsExternal) // Prefer the IsExternal offer definition for the sku.
                .FirstOrDefault();

            if (offer == null)
            {
                return false;
            }

            // Only the first two slash-separated segments of the offer id are kept. For example,
            // "a/b/c" becomes "a/b", and an id with no slash is kept whole.
            license.OfferId = string.Join("/", offer.OfferId.Split('/').Take(2));
            license.Name = offer.DisplayName;

            return true;
        }

        /// <summary>
        /// Goes through every partner-paid subscription that has an offer quota for this item, and
        /// hands each one to the overload with the subscriptions for the same offer that are
        /// Enabled or in Warning. It returns quietly when there is no service, no settings or no
        /// tenant id, and logs errors without rethrowing them.
        /// </summary>
        public void RepairPossibleInconsistentOfFullQuota(int itemId)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "REPAIR_POSSIBLE_INCONSISTENT_OF_FULL_QUOTA"))
            {
                try
                {
                    // load organization
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return;
                    }

                    // load organization settings
                    OrganizationO365Settings organizationO365Settings =
                        _organizationController.Value.GetOrganizationO365Settings(itemId);

                    int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);

                    // A service id of 0 means the package has no MOS service, and nothing is
                    // repaired.
                    if (serviceId == 0 || organizationO365Settings == null || !organizationO365Settings.TenantId.HasValue)
                    {
                        return;
                    }

                    // create service REST provider
                    MicrosoftOnlineServicesProxy mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId, itemId);
                    string partnerId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);

                    // A partner id that is not a valid Guid makes the constructor throw
                    // FormatException, which the catch below logs.
                    var partnerGuid = new Guid(partnerId);
                    // Only subscriptions paid by this partner are considered, both for the loop
                    // and for the per-offer grouping below.
                    var subscriptions = mos.GetMosSubscriptions(organizationO365Settings).Where(x => x.Payer == partnerGuid).ToList();


                    foreach (var sub in subscriptions)
                    {
                        _taskManager.InterruptionPoint();

                        // The subscription's OfferId is the key for both the offer lookup and the
                        // quota lookup.
                        var sku = sub.OfferId;

                        var offer = _microsoftOnlineServicesController.Value.GetO365Offer(sku, false);
                        // Offers with no quota for this item are skipped.
                        var offerQuota = _microsoftOnlineServicesController.Value.GetOfferQuota(itemId, sku);
                        if (offerQuota != null)
                        {
                            //select all subscriptions
                            //choose the subscriptions of the partner
                            //choose the subscriptions whose OfferId matches the TalleRex OfferId
                            var partnerSubscriptions = subscriptions.Where(x => string.Equals(x.OfferId, sku,
                                StringComparison.OrdinalIgnoreCase) && (x.State == MosSubscriptionState.Enabled || x.State == MosSubscriptionState.Warning)).ToList();

                            // The final flag is false here, whereas IncreaseSubscriptionQuantity
                            // passes true to the same overload.
                            RepairPossibleInconsistentOfFullQuota(mos, organizationO365Settings.FullQuotaSubscription, offerQuota,
                                organizationO365Settings, partnerSubscriptions, offer, itemId, partnerId, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Syncs each listed user, or every user when accountIds is null, and merges each user's
        /// result into one. Afterwards it re-links stored licenses across the whole item that have
        /// no offer. Cancellation is rethrown and other errors are recorded.
        /// </summary>
        public async Task<ResultObject> SyncUsersO365Licenses(int itemId, UserInfo selectedUser = null, int[] accountIds = null,
            bool extendedLogging = false)
        {
            ResultObject result = new() { IsSuccess = true };

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SYNC_USERS_O365_LICENSES"))
            {
                try
                {
                    // load organization
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException(OrganizationNotFound));
                        return result;
                    }

                    // The user list drives the loop, and accountIds only filters it, so ids that
                    // are not among the organization's users are ignored.
                    List<OrganizationUser> users = _organizationController.Value.GetOrganizationUsers(itemId);

                    foreach (OrganizationUser user in users)
                    {
                        // evaluate interruption point
                        _taskManager.InterruptionPoint();

                        // skip account
                        if (accountIds != null && accountIds.All(t => t != user.AccountId))
                            continue;

                        // sync licenses
                        result.Join(SyncUserO365Licenses(itemId, user.AccountId, true, selectedUser));
                    }

                    List<O365UserLicense> localLicenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, 0, false, extendedLogging); // accountId 0 = every account of the item
                    var offers = _microsoftOnlineServicesController.Value.GetO365Offers();
                    // No single user applies here, so the info messages show an empty quoted name.
                    RepairLocalLicensesWithoutOffer(offers, localLicenses, result, null);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USERS_O365_LICENSES", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Each stored license with a missing or all-zero OfferId is matched to an offer by SKU.
        /// Licenses with no match stay unchanged and produce no message.
        /// </summary>
        private void RepairLocalLicensesWithoutOffer(O365Offer[] offers, List<O365UserLicense> localLicenses, ResultObject result, OrganizationUser user)
        {
            foreach (var license in localLicenses.Where(HasNoOffer))
            {
                if (ApplyExternalOfferBySkuId(offers, license))
                {
                    // Both the new OfferId and the offer's display name are written back, so the
                    // stored row matches the in-memory license.
                    _dataProvider.UpdateO365UserLicenseOffer(license.Id, license.OfferId, license.Name);
                    result.InfoMessages.Add($"'{user?.UserPrincipalName}'. License '{license.Name}' (SKU {license.SkuId}) is matched to offer '{license.OfferId}'");
                }
            }
        }
    }
}
