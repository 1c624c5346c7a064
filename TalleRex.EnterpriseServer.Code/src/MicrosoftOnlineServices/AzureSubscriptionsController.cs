/*
 * Manages Azure Plan subscriptions for hosted organizations through a Microsoft Online Services
 * proxy, and stores the outcome in each organization's O365 settings. The add, order and attach
 * paths all resolve the organization, its service id, its O365 settings and the proxy first. They
 * then either place a new order and poll until a Pending subscription appears, or reactivate a
 * suspended existing one. Finally they record the plan id, Pending state, timestamp and default
 * budget through UpdateOrganizationO365Settings. Several operations run inside a task-manager
 * task, and failures are either written to that task and rethrown or recorded in a ResultObject.
 */
using Microsoft.AspNetCore.Hosting;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using Utils = TalleRex.Base.Common.Utils;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;
using NodaTime;
using System;
using System.Globalization;
using System.Linq;
using AzurePolicyParameters = TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices.AzurePolicyParameters;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        /// <summary>
        /// Controller dependencies wrapped in Defer are only stored by the constructor and are read
        /// through .Value at the moment a method needs them.
        /// </summary>
        private readonly Defer<IAzureChartsController> _azureChartsController;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IFilesController> _filesController;
        private readonly IWebHostEnvironment _hostingEnvironment;
        private readonly AzureDataProvider _azureDataProvider;
        private readonly EcommerceDataProvider _ecommerceDataProvider;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<ISystemController> _systemController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        /// <summary>
        /// Supplies the current instant that becomes CreateResumeDateTime, converted through
        /// DateTimeOffset to a local DateTime.
        /// </summary>
        private readonly IClock _clock;
        private readonly Defer<ISchedulerController> _schedulerController;
        /// <summary>
        /// Places the new subscription order inside CreateAzureSubscription.
        /// </summary>
        private readonly ISubscriptionQuantityService _subscriptionQuantityService;
        private const int SuspendAfterCancelAttempts = 30;

        /// <summary>
        /// Only assigns the dependencies; no service is called and no Defer value is read here.
        /// </summary>
        public AzureSubscriptionsController(SecurityContext securityContext,
            Defer<IOrganizationController> organizationController,
            ITaskManager taskManager,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Defer<IUserController> userController,
            Defer<IPackageController> packageController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IAzureChartsController> azureChartsController,
            Defer<IFilesController> filesController,
            Defer<ISystemController> systemController,
            IDataProvider dataProvider,
            IDbContextFactory dbContextFactory,
            IWebHostEnvironment hostingEnvironment,
            AzureDataProvider azureDataProvider,
            EcommerceDataProvider ecommerceDataProvider,
            IClock clock,
            Defer<ISchedulerController> schedulerController,
            ISubscriptionQuantityService subscriptionQuantityService)
        {
            _subscriptionQuantityService = subscriptionQuantityService;
            _dataProvider = dataProvider;
            _systemController = systemController;
            _filesController = filesController;
            _securityContext = securityContext;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _userController = userController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _taskManager = taskManager;
            _azureChartsController = azureChartsController;
            _dbContextFactory = dbContextFactory;
            _hostingEnvironment = hostingEnvironment;
            _azureDataProvider = azureDataProvider;
            _ecommerceDataProvider = ecommerceDataProvider;
            _clock = clock;
            _schedulerController = schedulerController;
        }

        public AzureOffer[] GetAzureOffers()
        {
            // Each row of the offers reader becomes one AzureOffer in the returned array.
            return ObjectUtils.CreateListFromDataReader<AzureOffer>(_dataProvider.GetAzureOffers()).ToArray();
        }

        public AzureOffer GetAzureOffer(string offerId)
        {
            // Fills a single AzureOffer from the reader for the given offer id.
            return ObjectUtils.FillObjectFromDataReader<AzureOffer>(_dataProvider.GetAzureOffer(offerId));
        }

        public ResultObject UpdateAzureOffer(AzureOffer offer, string offerIdBefore)
        {
            var res = new ResultObject
            {
                IsSuccess = true
            };
            // The task is keyed with the new OfferId and stays open until the return inside the
            // using block.
            using (_taskManager.StartTask("ORGANIZATION", "UPDATE_AZURE_OFFER", offer.OfferId))
            {
                try
                {
                    // Only OfferId, DisplayName and OfferUrl are copied into the provider-level
                    // offer type, and offerIdBefore is passed separately from the new OfferId.
                    _dataProvider.UpdateAzureOffer(new TalleRex.Providers.MicrosoftOnlineServices.Office365.AzureOffer { OfferId = offer.OfferId, DisplayName = offer.DisplayName, OfferUrl = offer.OfferUrl }, offerIdBefore);
                }
                catch (Exception ex)
                {
                    // Failures are not rethrown: the exception goes into the result under this
                    // code and into the task log, and the result is still returned.
                    res.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_AZURE_OFFER", ex);
                    _taskManager.WriteError(ex);
                }
                return res;
            }
        }

        /// <summary>
        /// Lists the organization's Azure Plan subscriptions from the proxy, using the catalog item
        /// id from GetAzurePlanCatalogItemId as the offer and leaving out subscriptions still in
        /// Processing state.
        /// </summary>
        public MosSubscription[] GetExistingAzureSubscriptions(int itemId, bool logError = false)
        {
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, itemId);
                var o365Offer = new O365Offer {OfferId = mos.GetAzurePlanCatalogItemId()};
                var existingAzureSubscriptions =
                    mos.GetMosSubscriptions(o365Settings, o365Offer)
                        .Where(s => s.State != MosSubscriptionState.Processing)
                        .ToArray();

                return existingAzureSubscriptions;
            }
            catch (Exception e)
            {
                // With logError false a failure returns null; with logError true the exception is
                // handed to WriteErrorAndCompleteTask inside a newly started task, and execution
                // falls through to the empty-array return.
                if (logError)
                {
                    using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Subscriptions"))
                    {
                        WriteErrorAndCompleteTask(e);
                    }
                }
                else
                {
                    return null;
                }
            }
            // Reached only after the logging branch, because the success path returns inside the
            // try and the silent branch returns null.
            return Array.Empty<MosSubscription>();
        }

        /// <summary>
        /// If the tenant lists no non-Processing plan subscription, a new one is ordered, which
        /// Indirect partners are refused. Otherwise the subscription matching subscriptionId is
        /// reactivated when suspended and then attached. Required subscription roles are assigned
        /// afterwards.
        /// </summary>
        public ResultObject AddOrAttachAzureSubscription(int itemId, string azureOfferId, int userId, string subscriptionId = "00000000-0000-0000-0000-000000000000")
        {
            var res = new ResultObject
            {
                IsSuccess = true
            };
            var azureSubscriptionId = subscriptionId;

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADD_AZURE_SUBSCRIPTION_TO_ORG"))
            {
                try
                {
                    // The calling user's policy supplies the default budget and the partner type
                    // used below.
                    var azurePolicyParams = new AzurePolicyParameters(userId, _userController.Value);
                    var defaultBudget = azurePolicyParams.DefaultBudget;
                    var organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        res.IsSuccess = false;
                        // A missing organization is reported in the result rather than thrown.
                        res.AddError(string.Empty, new NullReferenceException("Organization not found"));
                        return res;
                    }
                    var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, itemId);
                    var o365Offer = new O365Offer {OfferId = mos.GetAzurePlanCatalogItemId()};
                    _taskManager.Write($"Before mos.GetMosSubscriptions. o365Offer.OfferId = {o365Offer.OfferId}");
                    var existingAzureSubscriptions =
                        mos.GetMosSubscriptions(o365Settings, o365Offer)
                           .Where(s => s.State != MosSubscriptionState.Processing)
                           .ToArray();
                    // Only Processing entries were filtered out, so a subscription in any other
                    // state, Suspended included, counts as existing and leads to the attach path.
                    if (existingAzureSubscriptions.Length == 0)
                    {
                        // Indirect partners are stopped before any order is placed and receive an
                        // unsuccessful result.
                        if (azurePolicyParams.PartnerType == CloudSolutionPartnerType.Indirect)
                        {
                            res.IsSuccess = false;
                            res.AddError("Creating Azure Subscription is disabled for In-direct CS Partners", null);
                            _taskManager.WriteWarning("Creating Azure Subscription is disabled for In-direct CS Partners");
                            return res;
                        }

                        CreateAzureSubscription(itemId, o365Offer, mos, o365Settings, defaultBudget, res);
                        if (!res.IsSuccess)
                        {
                            return res;
                        }

                        // Settings are re-read after CreateAzureSubscription stored the new plan
                        // through the organization controller, so azureSubscriptionId now holds
                        // the created plan id instead of the parameter.
                        o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                        azureSubscriptionId = o365Settings.OrganizationAzureSettings.AzurePlanId;
                    }
                    else
                    {
                        // Here subscriptionId is passed unchanged; AttachAzureSubscription parses
                        // it as a GUID and looks for a listed subscription with that Id.
                        AttachAzureSubscription(itemId, azureSubscriptionId, existingAzureSubscriptions, mos,
                            o365Settings, o365Offer, defaultBudget);
                    }

                    // For an Azure Plan id, roles are assigned only if GetAzurePlanSubscriptions
                    // returns at least one subscription; for any other id they are assigned
                    // unconditionally.
                    if (SubscriptionIsAzurePlan(itemId, azureSubscriptionId))
                    {
                        var plans = GetAzurePlanSubscriptions(itemId);
                        if (plans.Length != 0)
                        {
                            AssignRequiredSubscriptionRolesIfNotExists(itemId, true);
                        }
                    }
                    else
                    {
                        AssignRequiredSubscriptionRolesIfNotExists(itemId, true);
                    }
                }
                catch (Exception e)
                {
                    // Unexpected exceptions are logged to the task and rethrown, so only the
                    // organization-not-found, Indirect and failed-create cases come back as an
                    // unsuccessful result.
                    _taskManager.WriteError(e);
                    throw;
                }
                return res;
            }
        }

        /// <summary>
        /// Always places a new Azure Plan order without looking at existing subscriptions, then
        /// assigns required roles. Unlike AddOrAttachAzureSubscription, the Indirect check runs
        /// before the settings and proxy are loaded.
        /// </summary>
        public ResultObject OrderNewAzurePlan(int itemId, int userId)
        {
            var result = new ResultObject { IsSuccess = true };
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ORDER_NEW_AZURE_PLAN"))
            {
                try
                {
                    var azurePolicyParams = new AzurePolicyParameters(userId, _userController.Value);
                    var defaultBudget = azurePolicyParams.DefaultBudget;
                    var organization = _organizationController.Value.GetOrganization(itemId);
                    if (organization == null)
                    {
                        result.IsSuccess = false;
                        result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                        return result;
                    }
                    if (azurePolicyParams.PartnerType == CloudSolutionPartnerType.Indirect)
                    {
                        result.IsSuccess = false;
                        result.AddError("Creating Azure Subscription is disabled for In-direct CS Partners", null);
                        _taskManager.WriteWarning("Creating Azure Subscription is disabled for In-direct CS Partners");
                        return result;
                    }

                    var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, itemId);
                    var o365Offer = new O365Offer { OfferId = mos.GetAzurePlanCatalogItemId() };

                    _taskManager.Write($"OrderNewAzurePlan: placing new Azure Plan order, offerId: {o365Offer.OfferId}");
                    // CreateAzureSubscription marks the result unsuccessful instead of throwing,
                    // so this check is what stops role assignment after a failed order.
                    CreateAzureSubscription(itemId, o365Offer, mos, o365Settings, defaultBudget, result);
                    if (!result.IsSuccess)
                    {
                        return result;
                    }

                    AssignRequiredSubscriptionRolesIfNotExists(itemId, true);
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                    throw;
                }
                return result;
            }
        }

        /// <summary>
        /// Reactivates the subscription matching subscriptionId when all of its matches are
        /// Suspended, reloads the listing, and records the plan in O365 settings. Existing Azure
        /// settings get Pending state, a new resume time and a cleared suspend time, while missing
        /// settings are built from the matching subscription with the default budget.
        /// </summary>
        private void AttachAzureSubscription(int itemId, string subscriptionId, MosSubscription[] subscriptions, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings, O365Offer o365Offer, int defaultBudget)
        {
            // Runs only when at least one listed subscription has an Id equal to subscriptionId
            // and every such subscription is Suspended. Guid.Parse throws FormatException if
            // subscriptionId is not a GUID.
            if (subscriptions.Any(x => x.Id == Guid.Parse(subscriptionId))
                && subscriptions.Where(x => x.Id == Guid.Parse(subscriptionId))
                             .All(x => x.State == MosSubscriptionState.Suspended))
            {
                _taskManager.Write("Removing suspension");

                // Becomes true once any unsuspend call has returned, and the first catch filter
                // uses it to treat a later ineligible response as only a warning.
                bool removedSuspension = false;
                try
                {
                    // Without a TenantId no unsuspend call is made, but the quantity update below
                    // still runs.
                    if (o365Settings.TenantId.HasValue)
                    {
                        foreach (var subscription in subscriptions.Where(x => x.Id == Guid.Parse(subscriptionId))
                                                                  .Where(x => x.State == MosSubscriptionState.Suspended))
                        {
                            // The Guid is formatted with the "D" specifier (hyphenated, no braces)
                            // under the invariant culture before it is sent.
                            var subscriptionIdString = subscription.Id.ToString("D", CultureInfo.InvariantCulture);
                            _taskManager.Write($"Unsuspending subscription {subscriptionIdString}");
                            mos.UnsuspendSubscription(o365Settings.TenantId.Value, subscriptionIdString);
                            removedSuspension = true;
                        }
                    }

                    // After unsuspending, the offer quantity is set to 1 with the Activate action.
                    mos.UpdateOfferSubscriptionsQuantity(o365Settings, o365Offer, 1,
                                                         SubscriptionStateAction.Activate);
                }
                catch (Exception ex) when (removedSuspension && IsAzurePlanReactivationIneligible(ex))
                {
                    // Catch filters are tried in order, so an ineligible response after at least
                    // one unsuspend lands here, only warns, and lets execution continue to the
                    // retried update below.
                    _taskManager.WriteWarning(
                        $"The Azure Plan is active again, but Partner Center refused to turn its auto-renew on: {ex.Message}");
                }
                catch (Exception ex) when (IsAzurePlanReactivationIneligible(ex))
                {
                    // With nothing unsuspended, the ineligible response becomes an
                    // AZURE_PLAN_UNAVAILABLE business error that leaves this method; exceptions
                    // matching neither filter propagate unchanged.
                    _taskManager.WriteWarning($"Azure Plan reactivation rejected by Partner Center as ineligible: {ex.Message}");
                    // A missing TenantId shows as "(unknown)" in the error message.
                    var tenantId = o365Settings.TenantId?.ToString("D", CultureInfo.InvariantCulture) ?? "(unknown)";
                    throw new BusinessErrorException(new[]
                    {
                        new BusinessError
                        {
                            Code = "AZURE_PLAN_UNAVAILABLE",
                            Message = $"Azure Plan for tenant {tenantId} exists in Partner Center but Microsoft refuses " +
                                      $"to reactivate it (response: {ex.Message}). The plan is at end-of-term or otherwise " +
                                      "terminally Suspended. Resolve by either (a) reactivating it manually in Partner Center, " +
                                      "or (b) ordering a new Azure Plan offer for this customer, then retry Create Subscription."
                        }
                    });
                }

                // Retried since the action can fail.
                Utils.RepeatingRunAttempts(retryCount: 10, timeoutMs: 5000, () =>
                    mos.UpdateOfferSubscriptionsQuantity(o365Settings, o365Offer, 1,
                                                         SubscriptionStateAction.Activate));

                _taskManager.Write("Suspension removed");

                // The listing is refreshed so that the attach step below sees the states after
                // reactivation; Processing entries are dropped as before.
                subscriptions = mos.GetMosSubscriptions(o365Settings, o365Offer)
                                   .Where(s => s.State != MosSubscriptionState.Processing)
                                   .ToArray();

                // Only update the state if plan already exists
                if (o365Settings.OrganizationAzureSettings != null)
                {
                    o365Settings.OrganizationAzureSettings.MosSubscriptionState = MosSubscriptionState.Pending;
                    // SuspendDateTime is cleared because the plan has just been taken out of
                    // suspension.
                    o365Settings.OrganizationAzureSettings.CreateResumeDateTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;
                    o365Settings.OrganizationAzureSettings.SuspendDateTime = null;
                    _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                }
            }

            // Attach to the matching subscription if no plan exists yet
            if (o365Settings.OrganizationAzureSettings == null)
            {
                // First throws InvalidOperationException when no listed subscription has this Id,
                // and Guid.Parse throws FormatException when subscriptionId is not a GUID.
                var subscription = subscriptions.First(x => x.Id == Guid.Parse(subscriptionId));
                o365Settings.OrganizationAzureSettings = new OrganizationAzureSettings
                {
                    AzurePlanId = subscription.Id.ToString("D", CultureInfo.InvariantCulture),
                    SubscriptionsIds = Array.Empty<string>(),
                    MosSubscriptionState = MosSubscriptionState.Pending,
                    CreateResumeDateTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime,
                    Budget = defaultBudget
                };

                _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
            }
        }

        /// <summary>
        /// Orders one Azure Plan subscription, polls the listing until a Pending one shows up, and
        /// stores it as the organization's plan. When no subscription is listed at all, the failure
        /// is written into result instead of being thrown.
        /// </summary>
        private void CreateAzureSubscription(int itemId, O365Offer o365Offer, MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings o365Settings, int defaultBudget, ResultObject result)
        {
            _taskManager.Write($"Creating Azure Subscription order, offerId: {o365Offer.OfferId}");

            // The order call is wrapped in RepeatingRunAttempts with retryCount 10 and timeoutMs
            // 5000, requesting quantity 1 for the Azure Plan offer.
            Utils.RepeatingRunAttempts(retryCount: 10, timeoutMs: 5000,
                action: () => _subscriptionQuantityService.CreateSubscription(
                    mos, o365Settings, itemId, o365Offer.OfferId, o365Offer, 1, -1));

            _taskManager.Write($"Azure Subscription order created");

            var mosSubscriptions = Array.Empty<MosSubscription>();
            // The lambda stores each listing in mosSubscriptions and returns whether any entry is
            // Pending. After polling, the variable holds the last listing fetched, whether or not
            // it contains a Pending entry.
            Utils.RepeatingRunAttempts(retryCount: 50, timeoutMs: 6000, () =>
            {
                mosSubscriptions = mos.GetMosSubscriptions(o365Settings, o365Offer);

                return Array.Exists(mosSubscriptions, s => s.State == MosSubscriptionState.Pending);
            });

            // The first Pending subscription found while polling is taken. If the polling gave up,
            // this falls back to the first listed subscription, which can be any or nothing.
            var containAzureSubscription = mosSubscriptions.FirstOrDefault(s => s.State == MosSubscriptionState.Pending)
                                           ?? mosSubscriptions.FirstOrDefault();
            if (containAzureSubscription != null)
            {
                // Guid.ToString() uses the "D" format, so AzurePlanId has the same shape as the
                // ids written in AttachAzureSubscription.
                o365Settings.OrganizationAzureSettings = new OrganizationAzureSettings
                {
                    AzurePlanId = containAzureSubscription.Id.ToString(),
                    SubscriptionsIds = Array.Empty<string>(),
                    MosSubscriptionState = MosSubscriptionState.Pending,
                    CreateResumeDateTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime,
                    Budget = defaultBudget
                };

                _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
            }
            else
            {
                // An empty final listing leaves the settings untouched and marks the result
                // unsuccessful.
                result.IsSuccess = false;
                result.AddError(string.Empty, new NullReferenceException("Azure Subscription is not added"));
            }
        }

        /// <summary>
        /// Returns a new, empty eligibility object without reading the organization or calling any
        /// service.
        /// </summary>
        [Obsolete("This method is deprecated and will be removed in future versions.")]
        public AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId)
        {
            return new AzureProductUpgradesEligibility();
        }

        [Obsolete("This method is deprecated and will be removed in future versions.")]
        public bool AzureProductUpgrade(int itemId)
        {
            return true;
        }

        /// <summary>
        /// Schedules a one-time transition task on the organization's package instead of running
        /// the transition inline, and returns the new task id. The task receives the item id and
        /// the current user's id as Int-typed parameters holding their string forms.
        /// </summary>
        public int RunAzureTransitionToAzurePlanTask(int itemId)
        {
            var organization = _organizationController.Value.GetOrganization(itemId, false);
            var taskId = _schedulerController.Value.CreateOneTimeTask(organization.PackageId,
                                                                      "SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN",
                                                                      $"Transition existing CSP offers to Azure plan: '{organization.Name}'",
                                                                      new ScheduleTaskParameterInfo[]
                                                                      {
                                                                          new()
                                                                          {
                                                                              DataType = ScheduleTaskParameterType.Int,
                                                                              ParameterId = "ITEM_ID",
                                                                              ParameterValue = itemId.ToString()
                                                                          },
                                                                          new()
                                                                          {
                                                                              DataType = ScheduleTaskParameterType.Int,
                                                                              ParameterId = "RUN_USER_ID",
                                                                              ParameterValue = _securityContext.User.UserId.ToString()
                                                                          }
                                                                      });

            return taskId;
        }

        /// <summary>
        /// Returns the partner-side subscription for the organization's Azure Plan, adding security
        /// contact emails where possible. Without O365 settings, a TenantId or an AzurePlanId it
        /// returns a new, empty PartnerSubscription.
        /// </summary>
        public PartnerSubscription GetCustomerAzureSubscription(int itemId)
        {
            var org = GetOrganizationById(itemId);
            var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
            var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, itemId);

            var o365Settings = _microsoftOnlineServiceUtils.Value.GetO365Settings(itemId);
            if(o365Settings != null)
            {
                if (o365Settings.TenantId != null && o365Settings.OrganizationAzureSettings?.AzurePlanId != null)
                {
                    // This lookup sits outside the try, so its exceptions reach the caller; only
                    // the security-email step below is guarded.
                    var partnerSubscription =
                        mos.GetCustomerSubscription(o365Settings.TenantId.ToString(),
                                                    o365Settings.OrganizationAzureSettings.AzurePlanId);

                    try
                    {
                        var azureSubscription =
                            GetCustomerAzurePlanSubscriptionsById(itemId,
                                                                  o365Settings.OrganizationAzureSettings.AzurePlanId)
                                .FirstOrDefault();

                        // Emails are read only when the plan subscription is Active and the API
                        // app holds the Contributor role; otherwise SecurityEmails stays as the
                        // lookup returned it.
                        if (azureSubscription is { Status: SubscriptionStatus.Active })
                        {
                            bool contributorRoleAssigned = mos.IsAssignApiAppWithRoleToSubscription(o365Settings, "Contributor");
                            if (contributorRoleAssigned)
                            {
                                // Null-conditional access sets SecurityEmails to null when the
                                // policy or any nested part of it is missing.
                                partnerSubscription.SecurityEmails = mos.GetSecurityPolicy(o365Settings)?.Properties?.SecurityContactConfiguration?.SecurityContactEmails;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading emails is logged as a warning and clears
                        // SecurityEmails, but the subscription is still returned.
                        _taskManager.WriteWarning(ex.Message ?? "");
                        partnerSubscription.SecurityEmails = null;
                    }

                    return partnerSubscription;
                }
            }
            return new PartnerSubscription();
        }
    }
}
