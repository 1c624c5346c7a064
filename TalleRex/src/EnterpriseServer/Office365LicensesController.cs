/*
 * Manages Office 365 licenses for organization accounts. It assigns, changes and removes licenses
 * and service plans through a MicrosoftOnlineServices object, adjusts the partner's subscription
 * quantities against the organization's offer quota, and mirrors assignments as local license
 * records through the data provider. Sync methods reconcile those records with the licenses the
 * service reports, matching them by SkuId. Offer ids may be colon-joined chains: the first segment
 * is the offer and the later segments are its parent offers. Many operations open a task-manager
 * task and complete it in a finally block. The Run...Task methods set a pending flag and schedule
 * a one-time task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.o365;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Scheduling.Helper;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
    public class Office365LicensesController : Singleton<Office365LicensesController>, IOffice365LicensesController
    {
        /// <summary>
        /// Suffix placed after "Error." in a bulk-assign status code when assigning the Skype
        /// Online user plan threw for that account. By that point the license record for the
        /// account has already been stored.
        /// </summary>
        private const string MosAddO365LicenseToUserSkypeonlineUseplan = "MOS_ADD_O365_LICENSE_TO_USER_SKYPEONLINE_USEPLAN";
        /// <summary>
        /// Every collaborator is held as a Lazy and reached through .Value where it is used. None
        /// of them is created when this controller is constructed, only on the first call that
        /// needs it.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Lazy<ISchedulerTaskHelper> _schedulerTaskHelper;
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<ISkypeOnlineController> _skypeOnlineController;
        private readonly Lazy<IOffice365SyncController> _office365SyncController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;
        /// <summary>
        /// Batch size for RunChangeLicenseActionsMultithreaded. It is instance state, not a
        /// parameter: ChangeO365UsersServicePlans writes it just before starting a run, and the run
        /// reads whatever value is current at that moment.
        /// </summary>
        private int _maxThreadsNumber;

        /// <summary>
        /// Only stores the lazy dependencies. No dependency is resolved and no remote or database
        /// call is made here.
        /// </summary>
        public Office365LicensesController(Lazy<SecurityContext> securityContext,
            Lazy<IUserController> userController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Lazy<ISchedulerTaskHelper> schedulerTaskHelper,
            Lazy<ISystemController> systemController,
            Lazy<ITaskManager> taskManager,
            Lazy<IDataProvider> dataProvider,
            Lazy<ISkypeOnlineController> skypeOnlineController,
            Lazy<IOffice365SyncController> office365SyncController)
        {
            _office365SyncController = office365SyncController;
            _skypeOnlineController = skypeOnlineController;
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _userController = userController;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _schedulerTaskHelper = schedulerTaskHelper;
            _systemController = systemController;
        }

        #region update license

        /// <summary>
        /// Applies license actions one after another on the calling thread and returns one result
        /// per action. Per-action failures are caught inside DoChangeLicenseAction and come back as
        /// results with IsSuccess false. So this catch only sees errors raised while sorting, such
        /// as an action string that ChangeLicenseAction cannot parse; those are logged and
        /// rethrown. The task is completed in the finally block on both paths.
        /// </summary>
        public List<ChangeO365LicenseResultObject> ChangeO365UsersLicenses(string[] actionsData, UserInfo selectedUser)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "CHANGE_OFFICE365_USERS_LICENSES");

            var results = new List<ChangeO365LicenseResultObject>();
            try
            {
                // Each string is parsed twice here just to get sort keys. Ordering by account and
                // then by the integer value of ActionType keeps one account's actions together and
                // runs them in the enum's numeric order. For example, actions for accounts 7, 3, 7
                // run as 3 first, then both 7s ordered by action type. LINQ OrderBy is stable, so
                // equal keys keep their input order.
                var sortedActionsData = actionsData
                    .OrderBy(d => new ChangeLicenseAction(d).AccountId)
                    .ThenBy(d => (int)new ChangeLicenseAction(d).ActionType);

                foreach (var actionData in sortedActionsData)
                {
                    var result = DoChangeLicenseAction(actionData, selectedUser);
                    results.Add(result);
                }

                return results;
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Schedules a license-change run instead of performing it. If the organization's
        /// BatchAssignOrChangeLicensesPending flag is already set, it returns -2201 and schedules
        /// nothing. Otherwise it sets and saves the flag before creating the task, and returns
        /// whatever CreateOneTimeTask returns. Nothing in this method clears the flag again.
        /// </summary>
        public int RunChangeO365LicensesTask(int itemId, string[] actionsData, UserInfo selectedUser)
        {
            var orgO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            if (orgO365Settings.BatchAssignOrChangeLicensesPending)
            {
                return -2201;
            }
            else
            {
                orgO365Settings.BatchAssignOrChangeLicensesPending = true;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, orgO365Settings);
                var org = _organizationController.Value.GetOrganization(itemId, false);
                return _schedulerTaskHelper.Value.CreateOneTimeTask(org.PackageId,
                    "SCHEDULE_TASK_CHANGE_O365_LICENSES",
                    "Change O365 Licenses. Organization '" + org.Name + "'",
                    new[]
                    {
                        new ScheduleTaskParameterInfo
                        {
                            // The task carries its inputs as string parameters keyed by
                            // ParameterId: the action strings as a JSON array, the email of the
                            // user in the current security context, the item id and the selected
                            // user's id. The email lookup casts the result of GetUserInternally to
                            // UserInfo, so scheduling only succeeds when that call returns a
                            // UserInfo.
                            DataType = ScheduleTaskParameterType.String,
                            ParameterId = "ACTIONS_DATA_SERIALIZED",
                            ParameterValue = JsonConvert.SerializeObject(actionsData)
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.String,

                            ParameterId = "INITIATOR_EMAIL",
                            ParameterValue = ((UserInfo)_userController.Value.GetUserInternally(_securityContext.Value.User.UserId)).Email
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
                    },
                    int.MaxValue);
            }
        }

        /// <summary>
        /// Changes service plans for several accounts on parallel threads. A positive
        /// maxThreadsNumber sets the batch size; zero or a negative value falls back to the
        /// MaxThreadsNumber entry of the MultithreadingSettings system settings. Unlike the license
        /// methods, no task-manager task is started here. A fresh LockingOperations instance counts
        /// only this run's threads.
        /// </summary>
        public List<ChangeO365LicenseResultObject> ChangeO365UsersServicePlans(string[] actionsData, int maxThreadsNumber = 0)
        {
            var lockingOperations = new LockingOperations();
            _maxThreadsNumber = maxThreadsNumber > 0
                ? maxThreadsNumber
                : _systemController.Value.GetSystemSettings("MultithreadingSettings").GetInt("MaxThreadsNumber");
            return RunChangeLicenseActionsMultithreaded(lockingOperations, actionsData, DoChangeServicePlansAction);
        }

        /// <summary>
        /// Creates one thread per action string and runs the threads in batches of
        /// _maxThreadsNumber. Each batch is started and waited for before the next is built; with
        /// 10 actions and a batch size of 4 the batches are 4, 4 and 2. Results are appended
        /// through lockingOperations as threads finish, so they are in completion order, not input
        /// order. An action that throws is logged and adds no result, so the returned list can be
        /// shorter than actionsData.
        /// </summary>
        private List<ChangeO365LicenseResultObject> RunChangeLicenseActionsMultithreaded(LockingOperations lockingOperations,
            string[] actionsData, Func<string, ChangeO365LicenseResultObject> action)
        {
            var result = new List<ChangeO365LicenseResultObject>();
            var threads = new List<Thread>();

            foreach (var actionData in actionsData)
            {
                // The lambda captures the foreach variable. Since C# 5 each iteration has its own
                // copy, so every thread works on its own action string.
                var thread = new Thread(() =>
                {
                    try
                    {
                        var actionResult = action(actionData);
                        lockingOperations.AddToList(actionResult, result);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(ex);
                    }
                    finally
                    {
                        // The decrement sits in finally because StartThreadsAndWait keeps polling
                        // until the counter is back at zero. A thread that skipped it would leave
                        // that wait loop spinning.
                        lockingOperations.RemoveThread();
                    }
                });
                threads.Add(thread);

                // A batch is flushed as soon as it reaches the batch size. If the size is zero or
                // negative, the count is already at least 1 after each Add, so every action runs
                // alone in its own batch.
                if (threads.Count >= _maxThreadsNumber)
                {
                    StartThreadsAndWait(lockingOperations, threads);
                    threads.Clear();
                }
            }

            // Runs the final, smaller batch left over when the number of actions is not a multiple
            // of the batch size.
            if (threads.Any())
            {
                StartThreadsAndWait(lockingOperations, threads);
                threads.Clear();
            }

            return result;
        }

        /// <summary>
        /// Starts every thread of a batch, incrementing the shared counter before each Start so
        /// that each thread's own decrement has a matching increment. If Start throws, the
        /// increment is undone and the exception propagates, while threads already started keep
        /// running. It then polls once a second until the counter is zero and no thread reports
        /// IsAlive. With a null lockingOperations, only IsAlive is checked.
        /// </summary>
        private void StartThreadsAndWait(LockingOperations lockingOperations, List<Thread> tasks)
        {
            foreach (var task in tasks)
            {
                try
                {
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
                // The sleep comes before the first check, so even a batch whose threads finish
                // instantly costs at least one second.
                Thread.Sleep(1000);
                if (lockingOperations != null && lockingOperations.ThreadsCount > 0)
                    continue;
                if (!tasks.Any(t => t.IsAlive))
                    break;
            }
        }

        /// <summary>
        /// Carries out one license action for one account and returns a result object instead of
        /// throwing; any exception becomes IsSuccess false with the message in ErrorCodes. Remove
        /// and Change act only when the account holds a license whose OfferId equals the action's
        /// old offer id; if none is found, success is returned with nothing changed. A failed
        /// sub-operation returns early through GetChangeO365LicenseResultObject, carrying that
        /// operation's error codes.
        /// </summary>
        private ChangeO365LicenseResultObject DoChangeLicenseAction(string actionData, UserInfo selectedUser)
        {
            var result = new ChangeO365LicenseResultObject { IsSuccess = true };
            try
            {
                var action = new ChangeLicenseAction(actionData);

                result.AccountId = action.AccountId;
                // The null-conditional operator leaves DisplayName null if GetAccount returns
                // null, rather than failing the action.
                result.DisplayName = _exchangeServerController.Value.GetAccount(action.ItemId, action.AccountId)?.DisplayName;

                // The account's current licenses, loaded once and searched by old offer id in both
                // the Remove and Change branches.
                var userLicences = _microsoftOnlineServicesController.Value.GetUserO365Licenses(action.ItemId, action.AccountId);

                if (action.ActionType == ActionType.Remove)
                {
                    result.ActionType = "Remove license";

                    // Only the first license with this offer id is removed. String == is an exact,
                    // case-sensitive comparison.
                    var oldLicense = userLicences.FirstOrDefault(l => l.OfferId == action.OldLicenseOfferId);
                    if (oldLicense != null)
                    {
                        result.LicenseName = oldLicense.Name;
                        var res = DeleteUserO365License(action.ItemId, oldLicense.Id);
                        if (!res.IsSuccess)
                        {
                            return GetChangeO365LicenseResultObject(result, res);
                        }
                    }
                }
                else if (action.ActionType == ActionType.Change)
                {
                    // If GetO365Offer returns null, reading DisplayName throws. The outer catch
                    // then turns the action into a failure before anything is changed remotely.
                    var newLicenseOffer = _microsoftOnlineServicesController.Value.GetO365Offer(action.NewLicenseOfferId);
                    result.ActionType = "Change license";
                    result.NewLicenseName = newLicenseOffer.DisplayName;

                    // The new license is described only by account, item and offer.
                    // ChangeUserO365License fills in its SkuId once the remote change has gone
                    // through.
                    var license = new O365UserLicense
                    {
                        AccountId = action.AccountId,
                        ItemId = action.ItemId,
                        OfferId = action.NewLicenseOfferId
                    };

                    var oldLicense = userLicences.FirstOrDefault(l => l.OfferId == action.OldLicenseOfferId);
                    if (oldLicense != null)
                    {
                        result.LicenseName = oldLicense.Name;
                        var resUpdate = ChangeUserO365License(license, oldLicense.Id);
                        if (!resUpdate.IsSuccess)
                        {
                            return GetChangeO365LicenseResultObject(result, resUpdate);
                        }
                        else
                        {
                            try
                            {
                                // The Skype Online plan is assigned only after the license change
                                // succeeded. A failure here does not undo the change: it is added
                                // to the result's errors and logged as a warning.
                                _skypeOnlineController.Value.AssignSkypeOnlineUserPlanIfNeed(license.OfferId, license.ItemId, license.AccountId, selectedUser);
                            }
                            catch (Exception ex)
                            {
                                result.AddError(ex.Message, ex);
                                _taskManager.Value.WriteWarning(ex.Message);
                            }
                        }
                    }
                }
                else if (action.ActionType == ActionType.Add)
                {
                    var newLicenseOffer = _microsoftOnlineServicesController.Value.GetO365Offer(action.NewLicenseOfferId);
                    result.ActionType = "Add license";
                    result.NewLicenseName = newLicenseOffer.DisplayName;

                    var license = new O365UserLicense
                    {
                        AccountId = action.AccountId,
                        ItemId = action.ItemId,
                        OfferId = action.NewLicenseOfferId
                    };

                    // AddO365LicenseToUser runs its own quota checks, subscription growth and
                    // task. Its ResultObject decides whether this action is reported as failed.
                    var resAdd = AddO365LicenseToUser(license);
                    if (!resAdd.IsSuccess)
                    {
                        return GetChangeO365LicenseResultObject(result, resAdd);
                    }
                    else
                    {
                        try
                        {
                            _skypeOnlineController.Value.AssignSkypeOnlineUserPlanIfNeed(license.OfferId, license.ItemId, license.AccountId, selectedUser);
                        }
                        catch (Exception ex)
                        {
                            result.AddError(ex.Message, ex);
                            _taskManager.Value.WriteWarning(ex.Message);
                        }
                    }
                }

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
        /// Applies service-plan states for one license of one account. The action string is
        /// pipe-separated: item id, account id, offer id, a fourth field that is not read, then one
        /// "planGuid:bool" pair per plan, e.g. "12|34|offerA|x|&lt;guid&gt;:true". Each pair is
        /// appended to the ServicePlans of the matching license, and that license is sent back with
        /// UpdateUserO365Licenses. When the account has no license with that offer id, nothing is
        /// sent and the result stays successful.
        /// </summary>
        private ChangeO365LicenseResultObject DoChangeServicePlansAction(string actionData)
        {
            var result = new ChangeO365LicenseResultObject { IsSuccess = true };
            try
            {
                //0: itemId
                //1: accountId
                //2: offerId
                var actionDataParts = actionData.Split('|');
                var itemId = int.Parse(actionDataParts[0]);
                var accountId = int.Parse(actionDataParts[1]);
                var offerId = actionDataParts[2];

                result.AccountId = accountId;
                // The account is dereferenced directly. A missing account therefore throws and is
                // reported through the catch as a failed action.
                var account = _exchangeServerController.Value.GetAccount(itemId, accountId);
                result.UserPrincipalName = account.UserPrincipalName;
                result.DisplayName = account.DisplayName;

                var userLicences = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId);
                result.ActionType = "Change Service plans";
                var license = userLicences.FirstOrDefault(l => l.OfferId == offerId);
                if (license != null)
                {
                    result.LicenseName = license.Name;

                    //set service plans state
                    for (int i = 4; i < actionDataParts.Length; i++)
                    {
                        var split = actionDataParts[i].Split(':');
                        license.ServicePlans.Add(new O365LicenseServicePlan
                        {
                            IsInUse = Convert.ToBoolean(split[1]),
                            ServicePlanId = new Guid(split[0])
                        });
                    }
                    // Only this one license is passed. The plan entries built above are appended
                    // to whatever ServicePlans it was loaded with.
                    var resUpdate = _microsoftOnlineServicesController.Value.UpdateUserO365Licenses(itemId, accountId, new[] { license });
                    if (!resUpdate.IsSuccess)
                    {
                        return GetChangeO365LicenseResultObject(result, resUpdate);
                    }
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
        /// Copies a sub-operation's outcome into the action's result while keeping the account,
        /// names and action type already filled in. ErrorCodes is assigned by reference, so both
        /// objects share one list afterwards. The timestamp is set here because the early-return
        /// paths skip the one at the end of DoChangeLicenseAction.
        /// </summary>
        private ChangeO365LicenseResultObject GetChangeO365LicenseResultObject(ChangeO365LicenseResultObject result,
            ResultObject result1)
        {
            result.IsSuccess = result1.IsSuccess;
            result.ErrorCodes = result1.ErrorCodes;
            result.DateTime = DateTime.Now;
            return result;
        }
        #endregion

        #region license management
        /// <summary>
        /// Loads the organization's license rows from the data provider. For each row, Name is
        /// replaced with the offer's DisplayName when the offer is known. The account's general
        /// settings are then looked up, and FillLicensesWithExtraData adds details using its
        /// principal name and Azure object id. Each license makes its own offer, settings and fill
        /// calls, so cost grows with the number of licenses.
        /// </summary>
        public List<O365UserLicense> GetOrganizationO365LicensesWithExtraData(int itemId)
        {
            var licenses = _dataProvider.Value.GetO365OrganizationLicenses(itemId);
            var lics = ObjectUtils.CreateListFromDataReader<O365UserLicense>(licenses);

            foreach (var license in lics)
            {
                var offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId);
                if (offer != null)
                    license.Name = offer.DisplayName;

                var account = _organizationController.Value.GetUserGeneralSettings(itemId, license.AccountId);
                _microsoftOnlineServicesController.Value.FillLicensesWithExtraData(itemId, account.UserPrincipalName, account.AzureObjectId, license);
            }
            return lics;
        }

        /// <summary>
        /// Assigns one license to one account and returns errors in the result instead of throwing.
        /// A non-add-on offer must have quota left. Unless the organization uses a full-quota
        /// subscription, the partner subscription is created or grown by one seat, bracketed by two
        /// missed-user checks; add-ons always take this path. The remote assignment may be
        /// attempted several times. The local record is then written, and Exchange Online may be
        /// disabled for the new license.
        /// </summary>
        public ResultObject AddO365LicenseToUser(O365UserLicense license, bool isUserNew = false)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_LICENSE_TO_USER");

            try
            {
                var org = _organizationController.Value.GetOrganization(license.ItemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // Example: "A:B:C" gives offerId "A" and parentOffers looked up for "B" and "C". A
                // plain id yields no parent offers.
                var offerId = license.OfferId.Split(':')[0];
                var parentOffers = license.OfferId.Split(':')
                    .Skip(1)
                    .Select(_microsoftOnlineServicesController.Value.GetO365Offer)
                    .ToArray();

                var licenseOffer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId);

                license.Name = licenseOffer.DisplayName;

                var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(license.ItemId, offerId);

                // Add-ons are not blocked by an exhausted quota; only base offers are.
                if (!licenseOffer.IsAddOn && quota.QuotaExhausted)
                {
                    result.IsSuccess = false;
                    result.AddError("", new Exception("Quota is exhausted"));
                    return result;
                }

                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);
                var settings = _organizationController.Value.GetOrganizationO365Settings(license.ItemId);

                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
                var subscriptions = mos.GetMosSubscriptions(settings, licenseOffer, parentOffers);
                var partnerSubscriptions = GetPartnerSubscriptions(subscriptions, partnerAccountId, false);

                // For a base offer, the first enabled partner subscription is reset to the
                // allocated quota when the organization uses full-quota subscriptions and the two
                // differ. In every other case the call returns without changes.
                if (!licenseOffer.IsAddOn)
                    RepairPossibleInconsistentOfFullQuota(mos, settings.FullQuotaSubscription, quota, settings, partnerSubscriptions, licenseOffer);

                // With a full-quota subscription, a base offer skips subscription changes; add-ons
                // always go through this block. The missed-user check runs before and after
                // growing the subscription and writes into the same result. An error from either
                // check stops the assignment before any license is given.
                if (!settings.FullQuotaSubscription || licenseOffer.IsAddOn) //create subscription
                {
                    if (!licenseOffer.IsAddOn)
                        CheckFailCasesWithLicenses(license, org, partnerSubscriptions, result);

                    if (!result.IsSuccess)
                        return result;

                    AddOrChangeO365SubscriptionCore(mos, quota, settings, partnerSubscriptions, licenseOffer, parentOffers, licenseOffer.IsAddOn);

                    if (!licenseOffer.IsAddOn)
                        CheckFailCasesWithLicenses(license, org, partnerSubscriptions, result);

                    if (!result.IsSuccess)
                        return result;
                }

                // The returned account object supplies UserPrincipalName, AzureObjectId and
                // DisplayName for the remote calls and log lines below.
                var userPrincipalName = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, license.AccountId);
                var azureEntitlements = mos.GetO365Entitlements(settings);
                // Missing entitlements only produce a warning; the assignment still goes ahead.
                if (azureEntitlements == null)
                    _taskManager.Value.WriteWarning("Licenses not found");

                _taskManager.Value.Write($"User principal name: {userPrincipalName.UserPrincipalName} AzureObjectId: '{userPrincipalName.AzureObjectId}'");

                _taskManager.Value.Write($"OfferName: {licenseOffer.DisplayName}\r\n" +
                                         $"OfferId: {licenseOffer.OfferId}\r\n" +
                                         $"OfferUrl: {licenseOffer.OfferUrl}");

                // The user's location attributes are set before the license is assigned.
                mos.SetAadUserLocationAttributes(userPrincipalName.UserPrincipalName, userPrincipalName.AzureObjectId, settings);

                // RepeatingRunAttempts is given 20 and 5000, so the lambda may run several times.
                // attemptsCounter numbers each run in the log, and skuId keeps the value returned
                // by the last run that completed.
                Guid skuId = new Guid();
                int attemptsCounter = 0;
                TalleRex.CoreBase.Common.Utils.RepeatingRunAttempts(20, 5000, () =>
                {
                    _taskManager.Value.Write(string.Format("AddO365LicenseToUser: Account='{0}', '{1}'. Attempt {2}",
                        userPrincipalName.DisplayName, license.Name, ++attemptsCounter));
                    skuId = mos.AssignLicenseToUser(userPrincipalName, settings, licenseOffer);
                });

                // The local record is written only after the remote assignment returned a SKU id.
                // It stores that id so the sync methods can match it against remote licenses by
                // SkuId.
                license.SkuId = skuId;
                _dataProvider.Value.AddO365UserLicense(license);

                // The Exchange Online plan of the new license is disabled when the organization
                // has not opted out and Exchange on-premise mailboxes are enabled. result is
                // replaced by that call's result, so its outcome becomes this method's outcome.
                if (!settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists
                    && _microsoftOnlineServicesController.Value.IsExchangeOnpremiseMailboxesEnabled(org))
                {
                    result = _microsoftOnlineServicesController.Value.DisableExchangeOnlineServicePlan(
                        license, skuId);
                }
            }
            catch (Exception ex)
            {
                // Any failure, remote or local, is recorded under this code and logged. The
                // finally block then closes the task with the failed result.
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_LICENSE_TO_USER", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        /// <summary>
        /// Narrows subscriptions to those paid by the partner account, optionally logging them,
        /// then keeps only Enabled and Suspended ones. When both states are present, only the
        /// Enabled ones remain. Example: Enabled(5), Suspended(2) and one in another state give
        /// [Enabled(5)]; Suspended(2) plus another state gives [Suspended(2)]. partnerAccountId
        /// must parse as a Guid, and it is parsed once per subscription.
        /// </summary>
        private List<MosSubscription> GetPartnerSubscriptions(MosSubscription[] subscriptions, string partnerAccountId,
            bool withLog = true)
        {
            var partnerSubscriptions =
                subscriptions.Where(x => x.Payer == new Guid(partnerAccountId)).ToList();

            if (withLog)
                foreach (var partnerSubscription in partnerSubscriptions)
                {
                    _taskManager.Value.Write("existing partnerSubscriptions: " +
                                             partnerSubscription.OfferUri + "/ " +
                                             $"{partnerSubscription.State}/ {partnerSubscription.Quantity}/ " +
                                             $"{partnerSubscription.Payer}/ {partnerSubscription.SuspensionReason}/ {partnerSubscription.Id}");
                }

            partnerSubscriptions = partnerSubscriptions.Where(x => x.State == MosSubscriptionState.Enabled || x.State == MosSubscriptionState.Suspended).ToList();

            //keep only enabled subscriptions when both enabled and suspended exist
            if (partnerSubscriptions.Any(s => s.State == MosSubscriptionState.Enabled) &&
                partnerSubscriptions.Any(s => s.State == MosSubscriptionState.Suspended))
                partnerSubscriptions = partnerSubscriptions.Where(x => x.State == MosSubscriptionState.Enabled).ToList();

            return partnerSubscriptions;
        }

        /// <summary>
        /// Adds DETECTED_MISSED_USERS_WITH_PARTNER_LICENSE when two things hold for the first
        /// enabled partner subscription: every partner seat is assigned, and the organization has
        /// fewer local records for this offer than partner seats. Example: TotalPartner 10,
        /// Assigned 10 and 8 local records trigger it; Assigned 9 does not. With no enabled
        /// subscription nothing is checked. A null result is replaced by a new successful one, and
        /// the result passed in is returned, so checks can accumulate on one object.
        /// </summary>
        public ResultObject CheckFailCasesWithLicenses(O365UserLicense license, Organization org, List<MosSubscription> partnerSubscriptions, ResultObject result)
        {
            if (result == null)
                result = new ResultObject { IsSuccess = true };

            //check detecting missed license users
            var enabledSubscription = partnerSubscriptions.FirstOrDefault(s => s.State == MosSubscriptionState.Enabled);
            if (enabledSubscription != null)
            {
                // Statistics are fetched fresh on each call. A second call after growing the
                // subscription therefore sees new remote numbers, even though partnerSubscriptions
                // still holds the values read earlier.
                var licenseStatisticsItems = _microsoftOnlineServicesController.Value.GetO365LicenseStatistics
                    (license.ItemId, false).Items.Where(s => s.Id == enabledSubscription.Id.ToString()).ToArray();

                var totalAssigned = licenseStatisticsItems.Sum(s => s.Assigned);
                var totalPartner = licenseStatisticsItems.Sum(s => s.TotalPartner);

                // Local records are matched on the full OfferId, ignoring case.
                var organizationLicenses = _microsoftOnlineServicesController.Value.GetOrganizationO365Licenses(org.Id).Where(l =>
                    license.OfferId.Equals(l.OfferId, StringComparison.InvariantCultureIgnoreCase)).ToList();

                if (organizationLicenses.Count < totalPartner && totalAssigned == totalPartner)
                {
                    var errorCode = "DETECTED_MISSED_USERS_WITH_PARTNER_LICENSE";
                    _taskManager.Value.WriteWarning(errorCode);
                    result.AddError(errorCode, null);
                }
            }
            return result;
        }

        /// <summary>
        /// Makes room for one more license on the partner side. With no partner subscription, a new
        /// order for one seat is placed. With none enabled, the first subscription is resumed.
        /// Otherwise the first enabled subscription gains a seat when the offer is an add-on, or
        /// when the summed quantity of all given subscriptions is below used quota plus one.
        /// Example: quantities 3 and 2 with 5 used gives 5 &lt; 6, so the first goes from 3 to 4;
        /// with 4 used nothing changes. Each remote change is followed by a five-second pause.
        /// </summary>
        public void AddOrChangeO365SubscriptionCore(MicrosoftOnlineServices mos, QuotaValueInfo quota, OrganizationO365Settings settings,
            List<MosSubscription> partnerSubscriptions, O365Offer offer, O365Offer[] parentOffers, bool licenseOfferIsAddOn = false)
        {
            if (!partnerSubscriptions.Any())
            {
                _taskManager.Value.Write("Creatting MOS order, offerid: " + offer.OfferId);
                mos.CreatMosOrder(settings, offer, quantity: 1, parentOffers: parentOffers);
                Thread.Sleep(5 * 1000);
                _taskManager.Value.Write("MOS order created");
            }
            else //increase quota
            {
                if (partnerSubscriptions.All(x => x.State != MosSubscriptionState.Enabled))
                {
                    _taskManager.Value.Write("Removing suspension");
                    var subscriptionId = partnerSubscriptions.First().Id;
                    var subscriptionIdStr = subscriptionId.ToString("D");
                    int subscriptionQuantity = partnerSubscriptions.First().Quantity;
                    // Resuming passes the subscription's current quantity, so this branch adds no
                    // seat.
                    mos.UpdateSubscriptionQuantity(settings, subscriptionIdStr, subscriptionQuantity, SubscriptionStateAction.Resume);
                    Thread.Sleep(5 * 1000);

                    _taskManager.Value.Write("Suspension removed");
                }
                else if (licenseOfferIsAddOn ||
                    partnerSubscriptions.Sum(x => x.Quantity) < quota.QuotaUsedValue + 1)
                {
                    _taskManager.Value.Write("Updating subscription licenses quantity");

                    // For add-ons a seat is added here regardless of the summed quantity.
                    var subscription = partnerSubscriptions.First(x => x.State == MosSubscriptionState.Enabled);
                    var subscriptionId = subscription.Id;
                    var subscriptionIdStr = subscriptionId.ToString("D");
                    var quantity = subscription.Quantity + 1;

                    mos.UpdateSubscriptionQuantity(settings, subscriptionIdStr, quantity, SubscriptionStateAction.NoChange);
                    Thread.Sleep(5 * 1000);

                    _taskManager.Value.Write("Subscription licenses quantity updated");
                }
            }
        }

        /// <summary>
        /// Brings a full-quota subscription back in line with the allocated quota. It returns
        /// without doing anything when the organization is not on full quota, no subscription is
        /// enabled, or the partner type is Indirect. Otherwise it compares the first enabled
        /// subscription's quantity with QuotaAllocatedValue and, when they differ, sets the offer's
        /// license quantity to the allocated value; e.g. 18 against 20 becomes 20. delayRequired
        /// adds a five-second pause; the organization-wide overload passes false.
        /// </summary>
        public void RepairPossibleInconsistentOfFullQuota(MicrosoftOnlineServices mos, bool isFullQuota, QuotaValueInfo quota,
            OrganizationO365Settings settings, List<MosSubscription> subscriptions, O365Offer offer, bool delayRequired = true)
        {
            //check if have possible inconsistent of full quota
            if (!isFullQuota) return;
            if (!subscriptions.Any()) return;
            if (subscriptions.All(x => x.State != MosSubscriptionState.Enabled)) return;
            
            // The partner type is derived from the effective user of the current security context.
            var parameters = new AzurePolicyParameters(_securityContext.Value.User.EffectiveUserId, _userController.Value);
            if (parameters.PartnerType == CloudSolutionPartnerType.Indirect) return;

            var mosSubscription = subscriptions.First(x => x.State == MosSubscriptionState.Enabled);
            if (mosSubscription.Quantity != quota.QuotaAllocatedValue)
            {
                _taskManager.Value.Write("Repair Inconsistent Of Full Quota");

                mos.UpdateOfferLicenseQuantity(
                    settings, 
                    offer,
                    quota.QuotaAllocatedValue, 
                    SubscriptionStateAction.NoChange);

                if (delayRequired)
                {
                    Thread.Sleep(5 * 1000);
                }

                _taskManager.Value.Write("Subscription licenses quantity updated");
            }
        }

        /// <summary>
        /// Assigns one offer to many accounts and returns one status item per account; an empty
        /// StatusCode means the license was stored. Accounts are screened one by one, and the
        /// partner subscription is grown once for the whole valid set. The service then assigns to
        /// all of them in up to three rounds, retrying only the accounts that failed. Unlike the
        /// single-user method, an unknown organization or exhausted quota throws. Two stopwatches
        /// time the whole call and each phase for a summary log line.
        /// </summary>
        public List<BulkAssignResultItem> AddO365LicenseToUsers(O365UserLicense license, List<int> accountIds, UserInfo selectedUser)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_LICENSE_TO_USERS");

            var res = new List<BulkAssignResultItem>();

            var stopwatch1 = new Stopwatch();
            var stopwatch2 = new Stopwatch();
            stopwatch1.Start();

            try
            {
                var org = _organizationController.Value.GetOrganization(license.ItemId);

                stopwatch2.Restart();

                if (org == null)
                {
                    result.IsSuccess = false;
                    NullReferenceException ex = new NullReferenceException("Organization not found");
                    result.AddError("", ex);
                    throw ex;
                }


                // Here the offer id is used whole, without splitting a chain.
                var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(license.ItemId, license.OfferId);

                if (quota.QuotaExhausted)
                {
                    result.IsSuccess = false;
                    ArgumentOutOfRangeException ex2 = new ArgumentOutOfRangeException("Quota is exhausted");
                    result.AddError("", ex2);
                    throw ex2;
                }

                // A QuotaAllocatedValue of -1 is exempt from this check. Otherwise the whole
                // request is judged at once. Example: allocated 10, used 8 and 3 accounts gives 10
                // < 11. Every account without another error is then marked with the -3118 error
                // text, and none is assigned.
                var quotaExceed = quota.QuotaAllocatedValue != -1 &&
                    quota.QuotaAllocatedValue < quota.QuotaUsedValue + accountIds.Count;

                foreach (var accountId in accountIds)
                {
                    var userPrincipalName = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, accountId);


                    // Accounts not yet linked to Office 365 are synchronized first and then
                    // reloaded. The status and country checks below therefore see the updated
                    // account.
                    if (!userPrincipalName.IsO365Account)
                    {
                        _office365SyncController.Value.SetUserSynchronizationWithO365WithExtras(license.ItemId, true, accountId, userPrincipalName);
                        userPrincipalName = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, accountId);
                    }

                    // An empty string from GetUserLicenseStatus means the account can take the
                    // license. A non-empty one is kept as the account's error status.
                    var statuseStr = GetUserLicenseStatus(license, userPrincipalName);

                    var batchResult = new BulkAssignResultItem
                    {
                        UserId = accountId,
                        UserName = userPrincipalName.DisplayName,
                        UserPrincipalName = userPrincipalName.UserPrincipalName,
                        StatusCode = statuseStr,
                        ObjectId = userPrincipalName.AzureObjectId
                    };

                    // A missing country sets this error, replacing any earlier status for the
                    // account.
                    if (string.IsNullOrEmpty(userPrincipalName.Country))
                    {
                        batchResult.StatusCode = "Error.MOS_ADD_O365_LICENSE_TO_USER_COUNTRY";
                        _taskManager.Value.WriteError(batchResult.UserName + " " + batchResult.StatusCode);
                    }

                    if (string.IsNullOrEmpty(batchResult.StatusCode) && quotaExceed)
                    {
                        batchResult.StatusCode = "Error." + BusinessErrorCodes.ToText(-3118);
                        _taskManager.Value.WriteError(batchResult.UserName + " " + batchResult.StatusCode);
                    }
                    res.Add(batchResult);
                }
                // Only accounts still without a status go on to the subscription and assignment
                // steps. The rest keep their error in res.
                var validAccounts = res.Where(x => string.IsNullOrEmpty(x.StatusCode)).ToList();

                stopwatch2.Stop();
                var prepareTime = stopwatch2.ElapsedMilliseconds;
                if (validAccounts.Any())
                {
                    var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                    var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);

                    var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);
                    var settings = _organizationController.Value.GetOrganizationO365Settings(license.ItemId);
                    var offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId);

                    _taskManager.Value.Write("Offer: " + offer.OfferId + ", " + offer.OfferUrl + ", " + offer.DisplayName);

                    stopwatch2.Restart();

                    // Subscriptions are listed for the offer without parent offers.
                    // partnerSubscriptions is filtered by payer only, not by state, and feeds only
                    // the missed-user checks. UpdateLicenseQuantity applies its own filtering to
                    // the full list.
                    var subscriptions = mos.GetMosSubscriptions(settings, offer);

                    stopwatch2.Stop();
                    var getSubscriptionsTime = stopwatch2.ElapsedMilliseconds;
                    var partnerSubscriptions =
                        subscriptions.Where(x => x.Payer == new Guid(partnerAccountId)).ToList();

                    stopwatch2.Restart();

                    var result1 = CheckFailCasesWithLicenses(license, org, partnerSubscriptions, null);

                    stopwatch2.Stop();
                    var checkFailCasesWithLicensesTime = stopwatch2.ElapsedMilliseconds;
                    long assignO365LicensesTime = 0, disableExchangeOnlineServicePlanTime = 0,
                        assignSkypeOnlineUserPlanIfNeedTime = 0, updateSubscriptionQuantityTime = 0;

                    // If the missed-user check fails, every valid account gets its first error
                    // code, and no quantity or license is changed remotely.
                    if (!result1.IsSuccess)
                    {
                        var res1Error = result1.ErrorCodes[0];
                        foreach (var item in validAccounts)
                        {
                            item.StatusCode = "Error." + res1Error;
                        }
                    }
                    else
                    {
                        stopwatch2.Restart();

                        // Seats for the whole valid set are requested in a single quantity update
                        // before the first assignment round.
                        UpdateLicenseQuantity(license, mos, quota, validAccounts.Count, partnerAccountId, settings, offer, subscriptions, null);

                        stopwatch2.Stop();
                        updateSubscriptionQuantityTime = stopwatch2.ElapsedMilliseconds;

                        stopwatch2.Restart();

                        result1 = CheckFailCasesWithLicenses(license, org, partnerSubscriptions, null);

                        stopwatch2.Stop();
                        checkFailCasesWithLicensesTime += stopwatch2.ElapsedMilliseconds;

                        if (!result1.IsSuccess)
                        {
                            var res1Error = result1.ErrorCodes[0];
                            foreach (var item in validAccounts)
                            {
                                item.StatusCode = "Error." + res1Error;
                            }
                        }
                        else
                        {

                            // Runs up to three assignment rounds, with a five-second pause between
                            // them. Each round sends only the accounts that failed in the previous
                            // round. The loop ends early once a round leaves no failures.
                            const int attemptsCount = 3;
                            var skypeOnlineErrors = new List<BulkAssignResultItem>();
                            for (int i = 0; i < attemptsCount; i++)
                            {
                                stopwatch2.Restart();
                                var assignResult = mos.AssignLicenseToUsers(validAccounts.Select(x => new OrganizationUser
                                {
                                    UserPrincipalName = x.UserPrincipalName,
                                    AzureObjectId = x.ObjectId
                                }).ToArray(), settings, offer);

                                stopwatch2.Stop();
                                assignO365LicensesTime += stopwatch2.ElapsedMilliseconds;

                                var validItems = assignResult.Items.Where(x => string.IsNullOrEmpty(x.StatusCode));
                                foreach (var validItem in validItems)
                                {
                                    // The same license object is reused for every stored record:
                                    // SkuId and AccountId are overwritten before each
                                    // AddO365UserLicense. AccountId is found by matching the
                                    // returned principal name, ignoring case, against the screened
                                    // items in res; First throws when there is no match.
                                    license.SkuId = assignResult.SkuId;
                                    license.AccountId = res.First(x => x.UserPrincipalName.Equals(validItem.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase)).UserId;
                                    _dataProvider.Value.AddO365UserLicense(license);

                                    if (!settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists)
                                    {
                                        stopwatch2.Restart();
                                        if (_microsoftOnlineServicesController.Value.IsExchangeOnpremiseMailboxesEnabled(org))
                                        {
                                            _microsoftOnlineServicesController.Value.DisableExchangeOnlineServicePlan(license, license.SkuId);
                                        }
                                        stopwatch2.Stop();
                                        disableExchangeOnlineServicePlanTime += stopwatch2.ElapsedMilliseconds;
                                    }

                                    stopwatch2.Restart();
                                    try
                                    {
                                        // A Skype Online failure does not undo the stored license.
                                        // The account is remembered and marked with the Skype
                                        // Online error after the rounds finish.
                                        _skypeOnlineController.Value.AssignSkypeOnlineUserPlanIfNeed(license.OfferId, license.ItemId, license.AccountId, selectedUser);
                                    }
                                    catch (Exception ex)
                                    {
                                        skypeOnlineErrors.Add(validItem);
                                        _taskManager.Value.WriteError(ex);
                                    }
                                    stopwatch2.Stop();
                                    assignSkypeOnlineUserPlanIfNeedTime += stopwatch2.ElapsedMilliseconds;
                                }
                                // The items that still carry a status become the next round's
                                // input. The successful ones have already been stored above.
                                validAccounts = assignResult.Items.Where(x => !string.IsNullOrEmpty(x.StatusCode)).ToList();

                                if (!validAccounts.Any()) break;
                                Thread.Sleep(5 * 1000);
                            }

                            foreach (var itemsWithSkypeOnlineError in skypeOnlineErrors)
                            {
                                res.First(x => x.UserPrincipalName == itemsWithSkypeOnlineError.UserPrincipalName)
                                    .StatusCode = "Error." + MosAddO365LicenseToUserSkypeonlineUseplan;
                            }

                            // Accounts still failing after the last round get the service's status
                            // copied into res. Without a full-quota subscription, their seats are
                            // given back: a partner subscription of 12 with 2 failures is set to
                            // 10. When the failures are at least the subscription quantity, the
                            // quantity is set to 1 and the subscription is suspended.
                            if (validAccounts.Any())
                            {
                                foreach (var item in validAccounts)
                                {
                                    res.First(x => x.UserPrincipalName == item.UserPrincipalName).StatusCode = item.StatusCode;
                                }

                                if (!settings.FullQuotaSubscription)
                                {
                                    // FirstOrDefault is dereferenced below, so a partner-paid
                                    // subscription has to be in the list at this point.
                                    var partnerSubscription = subscriptions.FirstOrDefault(x => x.Payer == new Guid(partnerAccountId));
                                    mos.UpdateOfferLicenseQuantity(
                                        settings, offer,
                                        partnerSubscription.Quantity > validAccounts.Count
                                            ? partnerSubscription.Quantity - validAccounts.Count
                                            : 1, partnerSubscription.Quantity <= validAccounts.Count
                                            ? SubscriptionStateAction.Suspend
                                            : SubscriptionStateAction.NoChange);
                                }
                            }
                        }
                    }

                    // The sum adds the phase timings collected above. otherTime is the part of the
                    // total spent outside those measured phases.
                    var sum = prepareTime + getSubscriptionsTime + updateSubscriptionQuantityTime + checkFailCasesWithLicensesTime +
                        assignO365LicensesTime + disableExchangeOnlineServicePlanTime + assignSkypeOnlineUserPlanIfNeedTime;

                    stopwatch1.Stop();
                    var totalTime = stopwatch1.ElapsedMilliseconds;

                    var timeStr =
                        $"totalTime={totalTime:N0}ms " +
                        $"prepareTime={prepareTime:N0}ms " +
                        $"getSubscriptionsTime={getSubscriptionsTime:N0}ms " +
                        $"updateSubscriptionQuantityTime={updateSubscriptionQuantityTime:N0}ms " +
                        $"checkFailCasesWithLicensesTime={checkFailCasesWithLicensesTime:N0}ms " +
                        $"assignLicensToUsersTime={assignO365LicensesTime:N0}ms " +
                        $"disableExchangeOnlineServicePlanTime={disableExchangeOnlineServicePlanTime:N0}ms " +
                        $"assignSkypeOnlineUserPlanIfNeedTime={assignSkypeOnlineUserPlanIfNeedTime:N0}ms " +
                        $"otherTime={(totalTime - sum):N0}ms";

                    _taskManager.Value.Write(timeStr);
                }
            }
            catch (Exception ex)
            {
                // The error is recorded, and the exception object returned by WriteError is
                // thrown. Callers therefore get an exception instead of the partial status list,
                // and the finally block still completes the task.
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_LICENSE_TO_USERS", ex);
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                stopwatch2.Reset();
                stopwatch1.Reset();
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return res;
        }

        /// <summary>
        /// Uses the same pattern as RunChangeO365LicensesTask. It returns -2201 when a batch is
        /// already pending. Otherwise it sets and saves the flag and creates a one-time assign
        /// task, with the license and the account ids serialized as JSON.
        /// </summary>
        public int RunAssignO365LicenseTask(int itemId, O365UserLicense license, int[] accountIds, UserInfo selectedUser)
        {
            var orgO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            if (orgO365Settings.BatchAssignOrChangeLicensesPending)
            {
                return -2201;
            }
            else
            {
                orgO365Settings.BatchAssignOrChangeLicensesPending = true;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, orgO365Settings);
                var org = _organizationController.Value.GetOrganization(itemId, false);
                return _schedulerTaskHelper.Value.CreateOneTimeTask(org.PackageId,
                    "SCHEDULE_TASK_ASSIGN_O365_LICENSE",
                    "Assign O365 License. Organization '" + org.Name + "'",
                    new[]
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
                            ParameterValue = ((UserInfo)_userController.Value.GetUserInternally(_securityContext.Value.User.UserId)).Email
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
                    },
                    int.MaxValue);
            }
        }

        /// <summary>
        /// Schedules a service-plan change run with the same pending-flag guard and -2201 result as
        /// the other Run methods. No selected user is passed to this task.
        /// </summary>
        public int RunChangeO365ServicePlansTask(int itemId, string[] actionsData)
        {
            var orgO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            if (orgO365Settings.BatchAssignOrChangeLicensesPending)
            {
                return -2201;
            }
            else
            {
                orgO365Settings.BatchAssignOrChangeLicensesPending = true;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, orgO365Settings);
                var org = _organizationController.Value.GetOrganization(itemId, false);
                return _schedulerTaskHelper.Value.CreateOneTimeTask(org.PackageId,
                    "SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS",
                    "Change O365 Service Plans. Organization '" + org.Name + "'",
                    new[]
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
                            ParameterValue = ((UserInfo)_userController.Value.GetUserInternally(_securityContext.Value.User.UserId)).Email
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.Int,
                            ParameterId = "ITEM_ID",
                            ParameterValue = itemId.ToString()
                        }
                    },
                    int.MaxValue);
            }
        }

        /// <summary>
        /// Returns an empty string when the account may receive the license. A non-Office 365
        /// account gets the text for -3120. An account that already has a local record with exactly
        /// this OfferId gets the text for -3116. Only local records are checked, not the licenses
        /// held remotely.
        /// </summary>
        public string GetUserLicenseStatus(O365UserLicense license, OrganizationUser user)
        {
            var detailCode = "";
            if (!user.IsO365Account)
            {
                detailCode = BusinessErrorCodes.ToText(-3120);
                return detailCode;
            }

            var licenses = _dataProvider.Value.GetO365UserLicenses(user.AccountId);
            var lics = ObjectUtils.CreateListFromDataReader<O365UserLicense>(licenses);
            var existingLicense = lics.FirstOrDefault(l => l.OfferId == license.OfferId);
            if (existingLicense != null)
            {
                detailCode = BusinessErrorCodes.ToText(-3116);
                return detailCode;
            }

            return detailCode;
        }

        /// <summary>
        /// Grows the partner side so that quantity more licenses fit. Full-quota organizations only
        /// get the full-quota repair. Without a partner subscription, a new order is placed for
        /// quantity seats. Otherwise a subscription is resumed first when none is enabled, then the
        /// enabled total is raised if it is below used quota plus quantity. Example: enabled 10,
        /// used 9, quantity 3 gives 10 &lt; 12, so the offer quantity is set to 13. Each remote
        /// change is followed by a five-second pause.
        /// </summary>
        public void UpdateLicenseQuantity(
            O365UserLicense license,
            MicrosoftOnlineServices mos,
            QuotaValueInfo quota,
            int quantity,
            string partnerAccountId,
            OrganizationO365Settings settings,
            O365Offer offer,
            MosSubscription[] subscriptions,
            O365Offer[] parentOffers)
        {
            var partnerSubscriptions =
                GetPartnerSubscriptions(subscriptions, partnerAccountId);

            if (settings.FullQuotaSubscription)
            {
                RepairPossibleInconsistentOfFullQuota(mos, settings.FullQuotaSubscription, quota, settings, partnerSubscriptions, offer);
            }
            else if (!partnerSubscriptions.Any())
            {
                mos.CreatMosOrder(settings, offer, quantity: quantity, parentOffers: parentOffers);
                Thread.Sleep(5 * 1000);
            }
            else //increase quota
            {
                int? subscriptionQuantity = null;

                if (partnerSubscriptions.All(x => x.State != MosSubscriptionState.Enabled))
                {
                    // The resumed subscription's local entry is marked Enabled so the sum below
                    // includes it, and its old quantity is remembered. That quantity is then
                    // subtracted from the target. Example: a resumed subscription of 5, quantity 3
                    // and 4 used gives 5 < 7 and a target of 5 + 3 - 5 = 3. If no id comes back,
                    // subscriptionQuantity stays null and counts as 0.
                    var subscriptionId = mos.UpdateOfferLicenseQuantity(settings, offer, quantity, SubscriptionStateAction.Resume);

                    Thread.Sleep(5 * 1000);
                    if (subscriptionId != null)
                    {
                        partnerSubscriptions.First(x => x.Id == subscriptionId).State =
                            MosSubscriptionState.Enabled;
                        subscriptionQuantity =
                            partnerSubscriptions.First(x => x.Id == subscriptionId).Quantity;
                    }
                }

                var subscriptionsQuantity = partnerSubscriptions.Where(x => x.State == MosSubscriptionState.Enabled).Sum(x => x.Quantity);
                if (subscriptionsQuantity < quota.QuotaUsedValue + quantity)
                {
                    mos.UpdateOfferLicenseQuantity(
                        settings, offer, subscriptionsQuantity + quantity - (subscriptionQuantity ?? 0), SubscriptionStateAction.NoChange);
                    Thread.Sleep(5 * 1000);
                }
            }
        }

        /// <summary>
        /// Reconciles one account's local license records with the licenses the service reports.
        /// Remote licenses are first rewritten into offer chains so their ids line up with local
        /// records. Each remote license whose SkuId has no local record is then stored; for
        /// non-external ones, the partner subscription is adjusted first. Local records with no
        /// remote counterpart are removed, and Skype Online plans are assigned for newly seen
        /// licenses. Errors are returned in the result.
        /// </summary>
        public ResultObject SyncUserO365Licenses(int itemId, int accountId, bool syncingWhenImportUser = false, UserInfo selectedUser = null)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNC_USER_O365_LICENSES");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var account = _microsoftOnlineServicesController.Value.GetAccount(itemId, accountId);

                var orgO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);

                var remoteLicenses = mos.GetUserO365Licenses(account.UserPrincipalName, account.AzureObjectId, orgO365Settings);

                var localLicenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId);
                remoteLicenses = AddOfersChainsToLicenses(remoteLicenses, localLicenses);

                // New licenses are recognised by SkuId, not by offer id. A license whose chain
                // differs but whose SKU is already recorded is therefore left as it is.
                foreach (var remoteLicense in remoteLicenses.Where(rl => localLicenses.All(ll => ll.SkuId != rl.SkuId)))
                {
                    var local = localLicenses.Any(ll =>
                        ll.IsExternal && ll.SkuId == remoteLicense.SkuId);

                    remoteLicense.ItemId = itemId;
                    remoteLicense.AccountId = accountId;

                    if (!local)
                    {
                        if (!remoteLicense.IsExternal &&
                            (syncingWhenImportUser ||
                             localLicenses.All(l => l.SkuId != remoteLicense.SkuId)))
                        {
                            // UpdateSubscriptionQuantityIfNeed runs before the record is added and
                            // may resume or grow the partner subscription.
                            UpdateSubscriptionQuantityIfNeed(
                                remoteLicense,
                                mos,
                                orgO365Settings);
                        }
                        _dataProvider.Value.AddO365UserLicense(remoteLicense);
                    }
                }

                // localLicenses is still the list read before the additions. That is why
                // AssignSkypeOnlineUserPlanIfNeed still picks out the records just added as new.
                RemoveLocalLicensesThatDeletedRemotely(localLicenses, remoteLicenses, result, account);

                AssignSkypeOnlineUserPlanIfNeed(selectedUser, remoteLicenses, localLicenses, result);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_O365_LICENSES", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        /// <summary>
        /// Rewrites add-on license ids into offer chains and returns the array ordered by id
        /// length. For each remote license with a known offer, it takes the first prerequisite
        /// chain whose last offer is held by any remote or local license (ignoring case) and joins
        /// it with colons; offers "X" and "Y" become "X:Y". Add-ons with no matching chain keep
        /// their id; non-add-ons and unknown offers are unchanged. Licenses are changed in place,
        /// but the new order exists only in the returned array.
        /// </summary>
        private O365UserLicense[] AddOfersChainsToLicenses(O365UserLicense[] remoteLicenses, List<O365UserLicense> localLicenses)
        {
            foreach (var remoteLicense in remoteLicenses)
            {
                var mainOffer = _dataProvider.Value.GetO365OfferById(remoteLicense.OfferId);
                if (mainOffer != null)
                {
                    var licenseOffersChain = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer.GetPrerequisiteOffersInfo(mainOffer).FirstOrDefault(offers =>
                        remoteLicenses.Any(rl =>
                            rl.OfferId.Equals(offers.Last().OfferId, StringComparison.OrdinalIgnoreCase)) || localLicenses.Any(ll => ll.OfferId.Equals(offers.Last().OfferId, StringComparison.OrdinalIgnoreCase)));
                    remoteLicense.OfferId = mainOffer.IsAddOn
                        ? (licenseOffersChain?.Aggregate("", (s, o365Offer) => s + o365Offer.OfferId + ":") ?? remoteLicense.OfferId).TrimEnd(':')
                        : remoteLicense.OfferId;
                }
            }
            // A chain is longer than each id it contains, so a chained add-on sorts after any of
            // its component ids present in the array.
            remoteLicenses = remoteLicenses.OrderBy(l => l.OfferId.Length).ToArray();
            return remoteLicenses;
        }

        /// <summary>
        /// Assigns Skype Online user plans only when a selected user is given. It covers
        /// non-external remote licenses whose SkuId is absent from the local list passed in, using
        /// the first chain segment as the offer id. A failure is added to the result and logged,
        /// and the loop carries on with the next license.
        /// </summary>
        private void AssignSkypeOnlineUserPlanIfNeed(UserInfo selectedUser,
            O365UserLicense[] remoteLicenses, List<O365UserLicense> localLicenses, ResultObject result)
        {
            foreach (var remoteLicense in remoteLicenses)
            {
                if (selectedUser != null
                    && !remoteLicense.IsExternal
                    && localLicenses.All(l => l.SkuId != remoteLicense.SkuId))
                {
                    try
                    {
                        _skypeOnlineController.Value.AssignSkypeOnlineUserPlanIfNeed(remoteLicense.OfferId.Split(':')[0],
                            remoteLicense.ItemId,
                            remoteLicense.AccountId,
                            selectedUser);
                    }
                    catch (Exception ex)
                    {
                        result.AddError(ex.Message, ex);
                        _taskManager.Value.WriteError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Checks each non-external license: it logs the license's flags and reads the quota of its
        /// first offer segment. When the allocated value is not -1, used exceeds allocated, and the
        /// license reports IsExternalExists, the local record for that account and SKU is updated
        /// with true. Example: allocated 5 and used 6 qualifies; used 5 does not.
        /// </summary>
        private void AdditionalDiscoveringExternalLicenses(int itemId, O365UserLicense[] remoteLicenses)
        {
            foreach (var remoteLicense in remoteLicenses)
            {
                if (!remoteLicense.IsExternal)
                {
                    _taskManager.Value.Write($"{remoteLicense.Name} IsExternal:{remoteLicense.IsExternal} IsExternalExists:{remoteLicense.IsExternalExists}");

                    var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(itemId, remoteLicense.OfferId.Split(':')[0]);
                    if (quota != null)
                        if (quota.QuotaAllocatedValue != -1 &&
                            quota.QuotaUsedValue - quota.QuotaAllocatedValue > 0 &&
                            remoteLicense.IsExternalExists)
                        {
                            _dataProvider.Value.UpdateO365UserLicense(remoteLicense.AccountId, remoteLicense.SkuId, true);
                        }
                }
            }
        }

        /// <summary>
        /// Deletes local records that the service no longer reports. A SKU absent remotely loses
        /// all its local records. When the SKU is still present but the account has more local
        /// records of it than remote ones, surplus records are deleted in list order until the
        /// counts match. Example: with 3 local and 1 remote for SKU S, the first is deleted (1 &lt;
        /// 3), the second too (1 &lt; 3 - 1), and the third is kept (1 &lt; 3 - 2 is false). Each
        /// deletion adds an info message.
        /// </summary>
        private void RemoveLocalLicensesThatDeletedRemotely(List<O365UserLicense> localLicenses,
            O365UserLicense[] remoteLicenses, ResultObject result, OrganizationUser user)
        {
            var deletedRemoteLicensesMonitor =
                new List<Guid>(); //for possibility restore remote licenses in MOS(undelete) without removing local record

            foreach (var localLicense in localLicenses)
            {
                if (remoteLicenses.All(remoteLicense => remoteLicense.SkuId != localLicense.SkuId))
                {
                    _dataProvider.Value.DeleteO365UserLicense(localLicense.Id);

                    result.InfoMessages.Add($"'{user.UserPrincipalName}'. " +
                                            $"License '{localLicense.Name}' is removed");
                }
                else if (remoteLicenses.Count(license => license.SkuId == localLicense.SkuId) <
                    localLicenses.Count(license => license.SkuId == localLicense.SkuId) -
                    deletedRemoteLicensesMonitor.Count(d => d == localLicense.SkuId))
                {
                    _dataProvider.Value.DeleteO365UserLicense(localLicense.Id);
                    deletedRemoteLicensesMonitor.Add(localLicense.SkuId);

                    result.InfoMessages.Add($"'{user.UserPrincipalName}'. " +
                                            $"License '{localLicense.Name}' is removed");
                }
            }
        }

        /// <summary>
        /// Adjusts the partner subscription for a license found remotely but not locally. It
        /// returns without changes when the offer has no quota, the quota is exhausted, or the
        /// chain does not resolve to exactly one Enabled or Suspended subscription. A suspended
        /// subscription is resumed at its current quantity. An enabled one gets a seat only when
        /// its quantity is below used quota plus one and the statistics show more assigned than
        /// partner seats. Example: quantity 5, used 5, assigned 6, partner 5 gives 6.
        /// </summary>
        private void UpdateSubscriptionQuantityIfNeed(O365UserLicense license, MicrosoftOnlineServices mos, OrganizationO365Settings settings)
        {
            var licenseItemId = license.OfferId.Split(':')[0];
            var parentOffers = license.OfferId.Split(':').Skip(1)
                .Select(id => new O365Offer { OfferId = id }).ToArray();

            var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(license.ItemId, licenseItemId);
            if (quota == null) return;
            if (quota.QuotaExhausted) return; //it's ok if an user's license exists in MOS and is absent locally

            var offer = _microsoftOnlineServicesController.Value.GetO365Offer(licenseItemId);
            // Subscriptions here are narrowed only by state, not by the partner's payer id. The
            // parent offers are built from the chain ids without a catalog lookup.
            var partnerSubscriptions = mos.GetMosSubscriptions(settings, offer, parentOffers).Where(x =>
                x.State == MosSubscriptionState.Enabled || x.State == MosSubscriptionState.Suspended).ToArray();
            if (partnerSubscriptions.Length == 0) return;
            else if (partnerSubscriptions.Length > 1) return; //in this case we can not define the subscription

            var subscription = partnerSubscriptions.First();
            var subscriptionIdStr = subscription.Id.ToString("D");

            if (subscription.State == MosSubscriptionState.Suspended)
            {
                _taskManager.Value.Write("Removing suspension");
                mos.UpdateSubscriptionQuantity(settings, subscriptionIdStr, subscription.Quantity, SubscriptionStateAction.Resume);
                _taskManager.Value.Write("Suspension removed");
            }
            else if (subscription.Quantity < quota.QuotaUsedValue + 1)
            {
                var statistics = _microsoftOnlineServicesController.Value.GetO365LicenseStatistics(license.ItemId, true)
                    .Items
                    .Where(s => s.Id == subscription.Id.ToString())
                    .ToArray();

                var totalAssigned = statistics.Sum(s => s.Assigned);
                var totalPartner = statistics.Sum(s => s.TotalPartner);
                if (totalAssigned > totalPartner)
                {
                    mos.UpdateSubscriptionQuantity(
                        settings, subscriptionIdStr, subscription.Quantity + 1, SubscriptionStateAction.NoChange);
                }
            }
        }

        /// <summary>
        /// Runs the full-quota repair for every offer the partner pays for in this organization. It
        /// returns quietly when GetMosServiceId returns 0, the organization has no O365 settings,
        /// or there is no tenant id. Offers without quota are skipped, and the repair runs without
        /// the five-second delay. Exceptions are only written to the log, not added to result, so
        /// the task is completed through the success branch.
        /// </summary>
        public void RepairPossibleInconsistentOfFullQuota(int itemId)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REPAIR_POSSIBLE_INCONSISTENT_OF_FULL_QUOTA");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return;
                }

                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                if (mosServiceId == 0 || settings == null) return;
                if (!settings.TenantId.HasValue) return;

                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
                var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);

                var subscriptions = mos.GetMosSubscriptions(settings, null, null).Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
                foreach (var subscription in subscriptions)
                {
                    // The offer id is the last path segment of the subscription's OfferUri; e.g.
                    // "a/b/xyz" gives "xyz".
                    var offerName = subscription.OfferUri.Split('/').Last();
                    var offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerName);
                    var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(itemId, offerName);
                    if (quota == null) continue;
                    var subs =
                        mos.GetMosSubscriptions(settings, offer).Where(x => x.Payer == new Guid(partnerAccountId)).ToList()
                            .Where(x => x.State == MosSubscriptionState.Enabled ||
                                        x.State == MosSubscriptionState.Suspended).ToList();
                    RepairPossibleInconsistentOfFullQuota(mos, settings.FullQuotaSubscription, quota, settings, subs,
                        offer, false);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }
        }

        /// <summary>
        /// Reconciles local and remote license records for every Office 365 account of the
        /// organization, or only for the given accountIds. Remote licenses for all Office 365
        /// accounts are fetched in one call, even when accountIds narrows the loop. Per account the
        /// steps follow SyncUserO365Licenses, except that no subscription quantity is adjusted when
        /// a license is stored. Added and removed licenses are reported in InfoMessages. Nothing
        /// happens without a service id, settings or tenant id.
        /// </summary>
        public ResultObject SyncUsersO365Licenses(int itemId, UserInfo selectedUser = null, int[] accountIds = null, bool extendedLogging = false)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES",
                "SYNC_USERS_O365_LICENSES");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var users = _organizationController.Value.GetOrganizationAllUsers(itemId)
                    .Where(x => x.IsO365Account).ToArray();

                var orgO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                if (mosServiceId != 0 && orgO365Settings != null)
                {
                    if (orgO365Settings.TenantId != null)
                    {
                        var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);

                        var remoteO365Licenses = mos.GetUsersO365Licenses(users, orgO365Settings);

                        foreach (var user in users)
                        {
                            if (accountIds != null
                                && accountIds.All(id => id != user.AccountId))
                                continue;

                            var localLicenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, user.AccountId);
                            var remoteLicenses = remoteO365Licenses.Where(l => l.AccountId == user.AccountId)
                                .ToArray();

                            remoteLicenses = AddOfersChainsToLicenses(remoteLicenses, localLicenses);

                            // Extended logging adds both license lists, as indented JSON, to the
                            // result's info messages for each processed account.
                            if (extendedLogging)
                            {
                                var localLicensesJson = JsonConvert.SerializeObject(localLicenses, Formatting.Indented);
                                var remoteLicensesJson = JsonConvert.SerializeObject(remoteLicenses, Formatting.Indented);
                                result.InfoMessages.Add($"User: {user.UserPrincipalName}\n" +
                                                        $"localLicenses:\n{localLicensesJson}\n" +
                                                            $"remoteLicenses:\n{remoteLicensesJson}");

                            }

                            foreach (var remoteLicense in remoteLicenses.Where(rl => localLicenses.All(ll => ll.SkuId != rl.SkuId)))
                            {
                                if (!localLicenses.Any(ll => ll.IsExternal && ll.SkuId == remoteLicense.SkuId))
                                {
                                    // Only ItemId is set before storing. AccountId is already
                                    // carried by the remote record, which was selected for this
                                    // account by AccountId.
                                    remoteLicense.ItemId = itemId;
                                    _dataProvider.Value.AddO365UserLicense(remoteLicense);
                                    result.InfoMessages.Add($"'{user.UserPrincipalName}'. " +
                                                            $"License '{remoteLicense.Name}' is added");
                                }
                            }

                            RemoveLocalLicensesThatDeletedRemotely(localLicenses, remoteLicenses,
                                result, user);

                            AssignSkypeOnlineUserPlanIfNeed(selectedUser, remoteLicenses, localLicenses, result);
                        }

                        // Runs once after the loop for the whole organization, even when
                        // accountIds limits which accounts were processed.
                        _dataProvider.Value.RemovO365UserLicensesForOrphanedUsers(itemId);
                    }
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USERS_O365_LICENSES", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Removes one license record and, unless leaveUserInO365 is true, the license on the
        /// remote account. Child add-on licenses are deleted first through recursive calls; a
        /// failing child stops everything with its result. For a non-external license, the single
        /// partner subscription then loses a seat in three cases: no full quota, an add-on offer,
        /// or deleteUser and leaveUserInO365 both set. Dropping from 1 suspends it and its
        /// non-license add-on subscriptions. The local record is deleted last.
        /// </summary>
        public ResultObject DeleteUserO365License(int itemId, int licenseId, bool leaveUserInO365 = false, bool deleteUser = false) //leaveUserInO365 - remove from db
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "DELETE_USER_O365_LICENSE", licenseId);

            try
            {
                var license = _microsoftOnlineServicesController.Value.GetUserO365LicenseById(licenseId, true);
                // A child is a license whose OfferId ends with ":" plus this license's OfferId and
                // is exactly 37 characters longer: one extra 36-character segment plus its colon
                // in front. Deeper descendants are reached through the recursion.
                foreach (var childLicense in _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, license.AccountId, false, true)
                    .Where(childLicense =>
                        childLicense.OfferId.EndsWith(":" + license.OfferId, StringComparison.OrdinalIgnoreCase) &&
                        childLicense.OfferId.Length - license.OfferId.Length == 36 + 1))
                {
                    result = DeleteUserO365License(itemId, childLicense.Id);
                    if (!result.IsSuccess)
                        return result;
                }

                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);

                var offerIds = license.OfferId.Split(':');
                var parentOffers = offerIds.Skip(1)
                    .Select(id => new O365Offer { OfferId = id }).ToArray();

                // An offer missing from the catalog is replaced by a bare O365Offer carrying the
                // full chain id. Removal then still has an offer to pass, and log lines fall back
                // from OfferUrl to OfferId.
                var offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerIds[0]) ??
                            new O365Offer { OfferId = license.OfferId };

                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);

                var userPrincipalName = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, license.AccountId);

                if (!leaveUserInO365)
                {
                    _taskManager.Value.Write("Removing license, Offer: " + (offer.OfferUrl ?? offer.OfferId));
                    mos.RemoveLicenseFromUser(
                        userPrincipalName.UserPrincipalName,
                        userPrincipalName.AzureObjectId,
                        settings,
                        offer);
                    _taskManager.Value.Write("License removed, Offer: " + (offer.OfferUrl ?? offer.OfferId));
                }

                if (!license.IsExternal)
                {
                    var subscriptions = mos.GetMosSubscriptions(settings, offer, parentOffers);

                    var partnerSubscriptions = GetPartnerSubscriptions(subscriptions, partnerAccountId);

                    // With more than one partner subscription, the quantity is left unchanged and
                    // the method returns after a warning. This return comes before
                    // DeleteO365UserLicense, so the local record is kept as well.
                    if (partnerSubscriptions.Count > 1)
                    {
                        _taskManager.Value.WriteWarning("Several subscriptions for offerId '" + offer.OfferId +
                                                        "' found. " + "Subscription quantity not changed.");
                        return result;
                    }

                    var partnerSubscription = partnerSubscriptions.FirstOrDefault();

                    if (partnerSubscription != null)
                    {
                        if (!settings.FullQuotaSubscription ||
                            (deleteUser && leaveUserInO365) ||
                            offer.IsAddOn)
                        {

                            _taskManager.Value.Write("Updating subscription quantity, Offer: " + (offer.OfferUrl ?? offer.OfferId));

                            // Dropping from 1 to 0 seats suspends the subscription, and the add-on
                            // subscriptions under it are then suspended too. Any larger quantity
                            // just loses one seat; 4 becomes 3.
                            var stateAction = partnerSubscription.Quantity == 1
                                ? SubscriptionStateAction.Suspend
                                : SubscriptionStateAction.NoChange;

                            mos.UpdateSubscriptionQuantity(settings, partnerSubscription.Id.ToString("D"), partnerSubscription.Quantity - 1, stateAction);

                            _taskManager.Value.Write("Subscription quantity updated, Offer: " + (offer.OfferUrl ?? offer.OfferId));

                            if (stateAction == SubscriptionStateAction.Suspend) //suspend child subscriptions
                            {
                                SuspendChildFullQuotaSubscriptions(offer, mos, settings, parentOffers);
                            }
                        }
                    }
                }

                _dataProvider.Value.DeleteO365UserLicense(licenseId);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_USER_O365_LICENSE", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        /// <summary>
        /// Suspends, at their current quantity, every subscription of this offer's add-ons whose
        /// UnitType is not "Licenses". Those subscriptions are listed under a chain of this offer
        /// followed by its parents, and are not filtered by payer.
        /// </summary>
        private void SuspendChildFullQuotaSubscriptions(O365Offer offer, MicrosoftOnlineServices mos,
            OrganizationO365Settings settings, O365Offer[] parentOffers)
        {
            foreach (var childOffer in
                _dataProvider.Value.GetO365OfferAddons(offer.OfferId)
                    .Where(o => o.UnitType != "Licenses"))
            {
                var childAddonSubscriptions = mos.GetMosSubscriptions(settings, childOffer,
                    new[] { offer }.Union(parentOffers).ToArray());
                foreach (var subscription in childAddonSubscriptions)
                {
                    mos.UpdateSubscriptionQuantity(settings, subscription.Id.ToString("D"), subscription.Quantity,
                        SubscriptionStateAction.Suspend);
                }
            }
        }

        /// <summary>
        /// Replaces one license with another on one account. The quota of the new offer is checked
        /// and, without full quota, its partner subscription is prepared first. The remote change
        /// is then tried through ChangeUserLicense. If that ends in an exception, the method adds
        /// the new license and, only if that succeeds, deletes the old one, returning that outcome.
        /// On the direct path, the old subscription shrinks for non-external licenses, the local
        /// records are swapped, and Exchange Online may be disabled.
        /// </summary>
        public ResultObject ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES",
                "CHANGE_LICENSE_OF_USER");

            try
            {
                var org = _organizationController.Value.GetOrganization(licenseToAdd.ItemId, false);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // The quota is read for the full OfferId of the new license, without splitting a
                // chain.
                var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(licenseToAdd.ItemId, licenseToAdd.OfferId);

                if (quota.QuotaExhausted)
                {
                    result.IsSuccess = false;
                    result.AddError("", new Exception("Quota is exhausted"));
                    return result;
                }

                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);

                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);

                var settings = _organizationController.Value.GetOrganizationO365Settings(licenseToAdd.ItemId);

                var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);

                var offerToAdd = AddOrChangeO365Subscription(licenseToAdd, mos, quota, partnerAccountId, settings);

                var account = _microsoftOnlineServicesController.Value.GetAccount(licenseToAdd.ItemId, licenseToAdd.AccountId);

                var licenseToRemove = _microsoftOnlineServicesController.Value.GetUserO365LicenseById(licenseToRemoveId, false);
                var offerToRemove = _microsoftOnlineServicesController.Value.GetO365Offer(licenseToRemove.OfferId);

                Guid addedLicenseSkuId = new Guid();
                int attemptsCounter = 0;
                try
                {
                    // RepeatingRunAttempts is given 10 and 5000 here, so the lambda may run
                    // several times. attemptsCounter numbers each run in the log.
                    TalleRex.CoreBase.Common.Utils.RepeatingRunAttempts(10, 5000, () =>
                    {
                        _taskManager.Value.Write(string.Format("ChangeUserO365License: Account='{0}', '{1}' -> '{2}'. Attempt {3}",
                            account.DisplayName, licenseToRemove.Name, offerToAdd.DisplayName, ++attemptsCounter));
                        addedLicenseSkuId = mos.ChangeUserLicense(
                           account.UserPrincipalName,
                           account.AzureObjectId,
                           settings,
                           offerToAdd,
                           offerToRemove);
                    });
                }
                catch
                {
                    // Any exception from the attempts switches to the two-step path. It runs its
                    // own tasks and subscription logic and keeps the old license if adding the new
                    // one fails.
                    _taskManager.Value.Write($"ChangeUserO365License: Account='{account.DisplayName}', '{licenseToRemove.Name}' -> '{offerToAdd.DisplayName}'. Attemp: 'Add new license'");
                    result = AddO365LicenseToUser(licenseToAdd);
                    if (result.IsSuccess)
                    {
                        _taskManager.Value.Write($"ChangeUserO365License: Account='{account.DisplayName}', '{licenseToRemove.Name}' -> '{offerToAdd.DisplayName}'. Attemp: 'Removing old license'");
                        result = DeleteUserO365License(licenseToAdd.ItemId, licenseToRemoveId);
                    }
                    return result;
                }
                // The new record takes the SKU id returned by the change, so the sync methods can
                // match it by SkuId.
                licenseToAdd.SkuId = addedLicenseSkuId;

                if (!licenseToRemove.IsExternal)
                {
                    DecreaseSubscription(
                        mos, settings, partnerAccountId, offerToRemove);
                }

                // The old record is deleted before the new one is added. Both happen only after
                // the remote change returned.
                _dataProvider.Value.DeleteO365UserLicense(licenseToRemoveId);
                _dataProvider.Value.AddO365UserLicense(licenseToAdd);

                if (!settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists
                    && _microsoftOnlineServicesController.Value.IsExchangeOnpremiseMailboxesEnabled(org))
                {
                    _microsoftOnlineServicesController.Value.DisableExchangeOnlineServicePlan(licenseToAdd, licenseToAdd.SkuId);
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_CHANGE_LICENSE_OF_USER", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        /// <summary>
        /// Looks up the offer for the license's whole OfferId. When the organization is not on full
        /// quota, it makes room for one seat on the Enabled or Suspended partner subscriptions
        /// through AddOrChangeO365SubscriptionCore, without parent offers, and logs how long each
        /// step took. The offer is returned in both cases because ChangeUserO365License passes it
        /// to the remote change.
        /// </summary>
        private O365Offer AddOrChangeO365Subscription(O365UserLicense license, MicrosoftOnlineServices mos, QuotaValueInfo quota, string partnerAccountId, OrganizationO365Settings settings)
        {
            var offer = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId);

            if (!settings.FullQuotaSubscription)
            {
                var stopwatch = Stopwatch.StartNew();
                var subscriptions = mos.GetMosSubscriptions(settings, offer);
                stopwatch.Stop();
                _taskManager.Value.Write($"GetMosSubscriptions = {stopwatch.ElapsedMilliseconds:N0}");

                var partnerSubscriptions =
                    subscriptions.Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
                partnerSubscriptions = partnerSubscriptions.Where(x => x.State == MosSubscriptionState.Enabled || x.State == MosSubscriptionState.Suspended).ToList();

                stopwatch.Restart();
                AddOrChangeO365SubscriptionCore(mos, quota, settings, partnerSubscriptions, offer, null);
                stopwatch.Stop();
                _taskManager.Value.Write($"AddOrChangeO365SubscriptionCore = {stopwatch.ElapsedMilliseconds:N0}");
            }
            return offer;
        }

        /// <summary>
        /// Gives one seat back on the first partner-paid subscription of the removed offer, unless
        /// the organization uses full quota. No state filter applies here. A quantity of 4 becomes
        /// 3; a quantity of 1 becomes 0 and the subscription is suspended. Without a partner
        /// subscription nothing changes.
        /// </summary>
        private void DecreaseSubscription(MicrosoftOnlineServices mos, OrganizationO365Settings settings,
            string partnerAccountId, O365Offer offerToRemove)
        {
            if (settings.FullQuotaSubscription)
                return;
            var expiringPartnerSubscription = mos.GetMosSubscriptions(settings, offerToRemove)
                .Where(x => x.Payer == new Guid(partnerAccountId)).ToList()
                .FirstOrDefault();
            if (expiringPartnerSubscription != null)
                mos.UpdateOfferLicenseQuantity(
                    settings, offerToRemove,
                    expiringPartnerSubscription.Quantity - 1, expiringPartnerSubscription.Quantity == 1
                        ? SubscriptionStateAction.Suspend
                        : SubscriptionStateAction.NoChange);
        }

        /// <summary>
        /// Returns the locally recorded licenses only; no remote call is made.
        /// </summary>
        public O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId)
        {
            return _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId).ToArray();
        }

        /// <summary>
        /// Reads the account's licenses from the service and fills each one's ServicePlans with a
        /// separate remote call per SKU. No task is started and nothing is caught here. A missing
        /// organization or account therefore reaches the caller as an exception.
        /// </summary>
        public O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            var account = _microsoftOnlineServicesController.Value.GetAccount(itemId, accountId);
            var orgO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
            var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
            var licenses = mos.GetUserO365Licenses(account.UserPrincipalName, account.AzureObjectId, orgO365Settings);
            foreach (var license in licenses)
            {
                license.ServicePlans =
                    mos.GetUserO365ServicePlans(account.UserPrincipalName, account.AzureObjectId,
                        orgO365Settings, license.SkuId).ToList();
            }

            return licenses.ToArray();
        }

        /// <summary>
        /// Works like the overload above, but identifies the user only by principal name. Both
        /// remote calls receive null for the Azure object id.
        /// </summary>
        public O365UserLicense[] GetRemoteO365UserLicenses(int itemId, string userPrincipalName)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            var orgO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
            var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
            var licenses = mos.GetUserO365Licenses(userPrincipalName, null, orgO365Settings);
            foreach (var license in licenses)
            {
                license.ServicePlans =
                    mos.GetUserO365ServicePlans(userPrincipalName, null, orgO365Settings, license.SkuId).ToList();
            }

            return licenses.ToArray();
        }

        /// <summary>
        /// Sets the partner subscription of an add-on offer chain to an exact quantity. It returns
        /// successfully without changes when the allocated quota is 0 or less (-1 included), or
        /// when quantity is above it; allocated 10 with quantity 12 does nothing. More than one
        /// Enabled or Suspended partner subscription is an error. With none, an order for quantity
        /// is created. A suspended one is resumed at quantity; an enabled one is updated only when
        /// its quantity differs.
        /// </summary>
        public ResultObject AddOrUpdateFullQuotaSubscriptionForAddon(int itemId, string offerIdChain, int quantity)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES",
                "ADD_FULL_QUOTA_SUBSCRIPTIONS_FOR_ADDON");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }
                var offerId = offerIdChain.Split(':')[0];
                var offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId);
                var parentOffers = offerIdChain.Split(':').Skip(1)
                    .Select(_microsoftOnlineServicesController.Value.GetO365Offer).ToArray();

                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);

                var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);

                // The quota is read for the first chain segment. Its result is dereferenced
                // directly, so GetOfferQuota must return a value here.
                var allocatedQuantity = _microsoftOnlineServicesController.Value.GetOfferQuota(itemId, offer.OfferId).QuotaAllocatedValue;
                if (allocatedQuantity <= 0) return result;
                if (quantity > allocatedQuantity) return result;

                var subscriptions =
                    mos.GetMosSubscriptions(settings, offer, parentOffers).Where(x =>
                        x.Payer == new Guid(partnerAccountId)).Where(x =>
                        x.State == MosSubscriptionState.Enabled || x.State == MosSubscriptionState.Suspended).ToList();
                if (subscriptions.Count > 1)
                {
                    result.IsSuccess = false;
                    result.AddError("", new ApplicationException("Several subscriptins for offerId '" +
                                                                 offerIdChain + "' found. Nothing was changed."));
                    return result;
                }

                var subscription = subscriptions.FirstOrDefault();


                // Errors from the remote change are recorded in the result but logged only as a
                // warning. Failures before this point go to the outer catch and are logged as
                // errors.
                try
                {
                    if (subscription == null)
                    {
                        mos.CreatMosOrder(settings, offer, quantity: quantity, parentOffers: parentOffers);
                    }
                    else
                    {
                        var subscriptionIdStr = subscription.Id.ToString("D");

                        if (subscription.State == MosSubscriptionState.Suspended)
                        {
                            mos.UpdateSubscriptionQuantity(settings, subscriptionIdStr, quantity,
                                SubscriptionStateAction.Resume);
                        }
                        else if (subscription.Quantity != quantity)
                        {
                            mos.UpdateSubscriptionQuantity(settings, subscriptionIdStr, quantity,
                                SubscriptionStateAction.NoChange);
                        }
                    }
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_FULL_QUOTA_SUBSCRIPTIONS_FOR_ADDON", ex);
                    _taskManager.Value.WriteWarning(ex.ToString());
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_FULL_QUOTA_SUBSCRIPTIONS_FOR_ADDON", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // This method closes its task with CompleteTask whatever the outcome and never
                // passes the result to the task manager.
                _taskManager.Value.CompleteTask();
            }

            return result;
        }       
        #endregion
    }
}
