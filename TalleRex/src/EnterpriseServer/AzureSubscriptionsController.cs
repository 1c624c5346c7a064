/*
 * Manages an organization's Azure subscription through its Microsoft Online Services connection:
 * reading and updating stored Azure offers, listing subscriptions, creating or resuming a
 * subscription, upgrading a tenant to an Azure plan and scheduling that transition as a background
 * task. Offers come from the data provider, while the organization's O365 settings, loaded by item
 * id, hold the OrganizationAzureSettings record that these methods read to choose the offer and
 * subscription and write back after a change. The two ResultObject methods start a task-manager
 * task first and complete it in a finally block, passing the result only when it failed. Remote
 * operations that take time are repeated through Utils.RepeatingRunAttempts with a lambda that
 * reports whether the expected state has been reached.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Scheduling.Helper;
using TalleRex.EnterpriseServer.Data;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.AuxiliaryUtils.Utils;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.HostedSolution.PowerShell;
using TalleRex.EnterpriseServer.Code.Providers.RemoteDesktopServices;
using TalleRex.Extensions;
using Newtonsoft.Json.Linq;
using Utils = TalleRex.CoreBase.Common.Utils;

namespace TalleRex.EnterpriseServer
{
    public partial class AzureSubscriptionsController : IAzureSubscriptionsController
    {
        /// <summary>
        /// Every dependency except the hosting environment is wrapped in Lazy, so it is resolved
        /// only when a method first reads its Value; a method that never touches a dependency never
        /// creates it.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IAzureChartsController> _azureChartsController;
        private readonly Lazy<IFilesController> _filesController;
        private readonly Lazy<ISchedulerTaskHelper> _schedulerTaskHelper;
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<IConfigurationRoot> _configuration;
        private readonly IHostingEnvironment _hostingEnvironment;
        /// <summary>
        /// Only stores the injected wrappers; no dependency is resolved here, so construction
        /// cannot fail because a downstream service is unavailable.
        /// </summary>
        public AzureSubscriptionsController(Lazy<SecurityContext> securityContext, Lazy<IOrganizationController> organizationController, Lazy<ITaskManager> taskManager,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Lazy<IUserController> userController, Lazy<IPackageController> packageController, Lazy<IExchangeServerController> exchangeServerController, Lazy<IAzureChartsController> azureChartsController,
            Lazy<IFilesController> filesController, Lazy<ISchedulerTaskHelper> schedulerTaskHelper, Lazy<ISystemController> systemController, Lazy<IDataProvider> dataProvider, Lazy<IConfigurationRoot> configuration, IHostingEnvironment hostingEnvironment)
        {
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
            _schedulerTaskHelper = schedulerTaskHelper;
            _configuration = configuration;
            _hostingEnvironment = hostingEnvironment;
        }

        /// <summary>
        /// Builds a new SQL Server context on each call; the caller receives a fresh instance and
        /// is responsible for disposing it.
        /// </summary>
        private EnterpriseServerContext CreateDbContext(string connectionString = null)
        {
            // A null argument means use the configured value, read from the
            // ConnectionStrings:EnterpriseServer section.
            if (connectionString == null)
            {
                connectionString = _configuration.Value.GetSection("ConnectionStrings:EnterpriseServer").Get<string>();
            }
            return new EnterpriseServerContext(new DbContextOptionsBuilder<EnterpriseServerContext>().UseSqlServer(connectionString).Options);
        }
        public AzureOffer[] GetAzureOffers()
        {
            // Maps every row returned by the data provider into an AzureOffer and materializes the
            // list as an array.
            return ObjectUtils.CreateListFromDataReader<AzureOffer>(_dataProvider.Value.GetAzureOffers()).ToArray();
        }
        public AzureOffer GetAzureOffer(string offerId)
        {
            // Fills a single AzureOffer from the reader returned for this offer id.
            return ObjectUtils.FillObjectFromDataReader<AzureOffer>(_dataProvider.Value.GetAzureOffer(offerId));
        }
        public ResultObject UpdateAzureOffer(AzureOffer offer, string offerIdBefore)
        {
            // The task is started before the update so any exception below is written into it.
            ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("ORGANIZATION", "UPDATE_AZURE_OFFER", offer.OfferId);

            try
            {
                // Both the edited offer and the id it had before editing go to the data provider.
                _dataProvider.Value.UpdateAzureOffer(offer, offerIdBefore);
            }
            catch (Exception ex)
            {
                // The exception is stored in the result under this key rather than rethrown, so
                // callers must check IsSuccess.
                result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_AZURE_OFFER", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Runs on success and failure alike; the result is handed to the task only when it
                // holds errors.
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }
        public MosSubscription[] GetExistingAzureSubscriptions(int itemId)
        {
            try
            {
                // Resolves the organization, its online services instance and its O365 settings;
                // any failure along this chain lands in the catch below and yields an empty array.
                var org = _organizationController.Value.GetOrganization(itemId);
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
                // Uses whichever offer the data provider returns first; with no offers at all the
                // method returns an empty array instead of querying the service.
                var offerId = GetAzureOffers().FirstOrDefault()?.OfferId;
                if (offerId == null)
                {
                    return new MosSubscription[0];
                }
                var offer = GetAzureOffer(offerId);
                var o365Offer = new O365Offer() { OfferId = offerId, DisplayName = offer.DisplayName, OfferUrl = offer.OfferUrl };
                // Subscriptions in the Deleted state are dropped; suspended or otherwise
                // non-deleted ones are kept.
                return mos.GetMosSubscriptions(o365Settings, o365Offer).Where(s => s.State != MosSubscriptionState.Deleted).ToArray();
            }
            catch (Exception ex)
            {
                // A task is started only on failure so the error has a task to be written to and
                // completed in.
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Subscriptions");
                this.WriteErrorAndCompleteTask(ex);
            }
            return new MosSubscription[0];
        }
        public MosSubscription[] GetAdditionalAzureSubscriptionsOnline(int itemId)
        {
            // The out parameter supplies the organization's O365 settings alongside the service
            // instance.
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);

            // With no stored Azure settings or an empty offer id the null-conditional yields null
            // and the method returns an empty array.
            if (!string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.OfferId))
            {
                var offerId = o365Settings.OrganizationAzureSettings.OfferId;
                var organizationSubscriptionId = o365Settings.OrganizationAzureSettings.SubscriptionId;
                var offer = GetAzureOffer(offerId);
                var o365Offer = new O365Offer() { OfferId = offerId, DisplayName = offer.DisplayName, OfferUrl = offer.OfferUrl };
                // Keeps only Enabled subscriptions and excludes the one recorded as the
                // organization's own, comparing the "D" form of each Guid with EqualsCI; for
                // example, with stored id A and enabled subscriptions A and B, only B is returned.
                return mos.GetMosSubscriptions(o365Settings, o365Offer)
                    .Where(s => s.State == MosSubscriptionState.Enabled && !s.Id.ToString("D")
                    .EqualsCI(organizationSubscriptionId))
                    .ToArray();
            }
            return new MosSubscription[0];
        }
        /// <summary>
        /// Either creates a new subscription when the organization has none that is not Deleted, or
        /// reuses an existing one, resuming it if needed, and records it in
        /// OrganizationAzureSettings.
        /// </summary>
        public ResultObject AddOrAttachAzureSubscription(int itemId, string azureOfferId, int userId, string subscriptionId = "00000000-0000-0000-0000-000000000000")
        {
            ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_AZURE_SUBSCRIPTION_TO_ORG");

            try
            {
                // Policy values are taken for the userId argument: the budget stored with a new
                // subscription and the type that decides which plan is ordered.
                var azurePolicyParameters = new AzurePolicyParameters(userId, _userController.Value);
                var subscriptionBudget = azurePolicyParameters.DefaultBudget;
                var subscriptionType = azurePolicyParameters.SubscriptionType;
                var org = _organizationController.Value.GetOrganization(itemId);
                // A missing organization ends the method early; the finally block still completes
                // the task with this failed result.
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // An offer already stored for the organization takes precedence over the
                // azureOfferId argument; the subscriptionId argument is replaced by the stored one
                // only when the caller left the default value.
                if (!string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.OfferId))
                {
                    azureOfferId = o365Settings.OrganizationAzureSettings.OfferId;
                    subscriptionId = subscriptionId == "00000000-0000-0000-0000-000000000000" ? o365Settings.OrganizationAzureSettings.SubscriptionId : subscriptionId;
                    _taskManager.Value.Write("Used the Previous offer, offerid: " + azureOfferId);
                }
                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
                var offer = GetAzureOffer(azureOfferId);
                var plan = new O365Offer();
                // An AzureSubscription type orders the stored offer with its display name and URL;
                // any other type orders the service's Azure plan catalog item, with only OfferId
                // set.
                if (subscriptionType == SubscriptionType.AzureSubscription)
                {
                    plan.OfferId = azureOfferId;
                    plan.DisplayName = offer.DisplayName;
                    plan.OfferUrl = offer.OfferUrl;
                }
                else
                {
                    plan.OfferId = mos.GetAzurePlanCatalogItemId();
                }
                var mosSubscriptions = mos.GetMosSubscriptions(o365Settings, plan).Where(s => s.State != MosSubscriptionState.Deleted).ToArray();
                // No non-Deleted subscription for this plan means a new one must be ordered.
                if (!mosSubscriptions.Any())
                {
                    // The partner type comes from the effective user of the security context, not
                    // from userId, and an Indirect partner stops the method before any order is
                    // placed.
                    var azurePolicyViaEntParams = new AzurePolicyParameters(_securityContext.Value.User.EffectiveUserId, _userController.Value);
                    if (azurePolicyViaEntParams.PartnerType == CloudSolutionPartnerType.Indirect)
                    {
                        result.IsSuccess = false;
                        result.AddError("Creating Azure Subscription is disabled for In-direct CS Partners");
                        _taskManager.Value.WriteWarning("Creating Azure Subscription is disabled for In-direct CS Partners");
                        return result;
                    }
                    //Create subscription if not exists
                    _taskManager.Value.Write("Creating Azure Subscription order, offerId: " + plan.OfferId);
                    // Places an order for a quantity of 1, handing the call to the retry helper
                    // with 10 attempts and a 5000 ms delay.
                    Utils.RepeatingRunAttempts(attemptCount: 10, delayTimeMs: 5000, action: () =>
                        mos.CreatMosOrder(o365Settings, plan, 1));
                    var subResults = new MosSubscription[0];
                    // Polls the subscription list with up to 50 attempts 6000 ms apart; the lambda
                    // keeps the last list it fetched in subResults and returns true once any entry
                    // is Enabled.
                    Utils.RepeatingRunAttempts(attemptCount: 50, delayTimeMs: 6000,
                        action: () =>
                        {
                            subResults = mos.GetMosSubscriptions(o365Settings, plan);
                            return subResults.Any(s => s.State == MosSubscriptionState.Enabled);

                        });
                    _taskManager.Value.Write("Azure Subscription order created");
                    // Takes the first Enabled subscription returned; when there is none the
                    // method fails with "not added".
                    var mosSubscription = subResults.FirstOrDefault(s => s.State == MosSubscriptionState.Enabled);
                    if (mosSubscription != null)
                    {
                        // The new settings replace any earlier Azure settings object, record the
                        // enabled subscription's id and the offer id, and take the budget from the
                        // userId policy.
                        o365Settings.OrganizationAzureSettings = new OrganizationAzureSettings
                        {
                            SubscriptionId = mosSubscription.Id.ToString(),
                            OfferId = azureOfferId,
                            MosSubscriptionState = MosSubscriptionState.Enabled,
                            CreateResumeDateTime = DateTime.Now,
                            Budget = subscriptionBudget
                        };
                        // Settings are saved before roles are assigned, so
                        // AssignRequiredRolesForNewSubscription reads the record containing the
                        // new subscription.
                        _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                    }
                    else
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Azure Subscription is not added"));
                        return result;
                    }
                    // Role assignment runs only for a newly ordered subscription, not for an
                    // existing one that was reused or resumed.
                    if (result.IsSuccess)
                    {
                        //Assign the required roles in the new subscription
                        AssignRequiredRolesForNewSubscription(itemId, mos);
                    }
                }
                else
                {
                    //Remove suspension if needed
                    if (mosSubscriptions.Where(w => subscriptionId == null || w.Id.ToString("D").EqualsCI(subscriptionId))
                        .All(x => x.State != MosSubscriptionState.Enabled))
                    {
                        _taskManager.Value.Write("Removing suspension");
                        // Resumes with a license quantity of 1, then polls up to 10 times 5000 ms
                        // apart until any subscription for the plan reports Enabled.
                        mos.UpdateOfferLicenseQuantity(o365Settings, plan, 1, SubscriptionStateAction.Resume);
                        Utils.RepeatingRunAttempts(attemptCount: 10, delayTimeMs: 5000,
                            action: () =>
                                mos.GetMosSubscriptions(o365Settings, plan).Any(s => s.State == MosSubscriptionState.Enabled));
                        _taskManager.Value.Write("Suspension removed");

                        // The list is reloaded so that the lookup below sees the states after
                        // resuming.
                        mosSubscriptions = mos.GetMosSubscriptions(o365Settings, plan).Where(s => s.State != MosSubscriptionState.Deleted).ToArray();
                        // Existing settings are marked Enabled, the suspend date is cleared and
                        // the resume time is set to now; when there are no settings, the block
                        // below creates them.
                        if (o365Settings.OrganizationAzureSettings != null)
                        {
                            o365Settings.OrganizationAzureSettings.MosSubscriptionState = MosSubscriptionState.Enabled;
                            o365Settings.OrganizationAzureSettings.CreateResumeDateTime = DateTime.Now;
                            o365Settings.OrganizationAzureSettings.SuspendDateTime = null;
                            _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                        }
                    }
                    if (o365Settings.OrganizationAzureSettings == null)
                    {
                        // Needs an Enabled subscription whose Id equals subscriptionId; First
                        // throws when none matches and new Guid throws on a null or malformed id,
                        // and either exception is caught below and recorded as an error.
                        var subscription = mosSubscriptions.First(s => s.State == MosSubscriptionState.Enabled && s.Id == new Guid(subscriptionId));
                        o365Settings.OrganizationAzureSettings = new OrganizationAzureSettings
                        {
                            SubscriptionId = subscription.Id.ToString("D"),
                            OfferId = azureOfferId,
                            MosSubscriptionState = MosSubscriptionState.Enabled,
                            CreateResumeDateTime = DateTime.Now,
                            Budget = subscriptionBudget
                        };
                        _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including failures from the order, resume or lookup steps,
                // becomes an error on the result instead of propagating.
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_AZURE_SUBSCRIPTION_TO_ORG", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }

            return result;
        }
        /// <summary>
        /// Requires a stored tenant id: reading Value of a null TenantId throws
        /// InvalidOperationException.
        /// </summary>
        public AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
            var tenantId = o365Settings.TenantId.Value.ToString("D");
            return mos.CheckProductUpgradeEligibility(tenantId);
        }
        /// <summary>
        /// The progress indicator advances through four steps: request sent, request status known,
        /// Azure plan subscription search done, settings saved.
        /// </summary>
        public bool AzureProductUpgrade(int itemId)
        {
            _taskManager.Value.IndicatorMaximum = 4;
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
            var tenantId = o365Settings.TenantId.Value.ToString("D");

            // Sends the upgrade request for the tenant; the returned id is needed to poll its
            // status.
            var upgradeId = mos.CreateProductUpgradeRequest(tenantId);
            _taskManager.Value.Write("Upgrade request is sent");
            _taskManager.Value.IndicatorCurrent = 1;
            var result = false;
            var attemptsCount = 0;
            // Polls the request status up to 20 times 30000 ms apart, logging a running attempt
            // number; result keeps the last status returned.
            Utils.RepeatingRunAttempts(attemptCount: 20, delayTimeMs: 30000, action: () =>
            {
                _taskManager.Value.Write(string.Format("Attempt #{0} of checking Upgrade status. upgradeId='{1}'", ++attemptsCount, upgradeId));
                result = mos.CheckStatusProductUpgradeRequest(tenantId, upgradeId);
                return result;
            });
            _taskManager.Value.Write(string.Format("Upgrade request status = {0}", result));
            _taskManager.Value.IndicatorCurrent = 2;
            attemptsCount = 0;
            // The subscription search runs only when the upgrade request reported success, so a
            // failed request leaves result false and skips the later steps.
            if (result)
            {
                Utils.RepeatingRunAttempts(attemptCount: 20, delayTimeMs: 30000,
                    action: () =>
                    {
                        _taskManager.Value.Write(string.Format("Attempt #{0} of getting Subscription", ++attemptsCount));
                        // Takes the first Enabled subscription and keeps polling while there is
                        // none or while SubscriptionIsAzurePlan reports false for it.
                        var subscription = GetExistingAzureSubscriptions(itemId).FirstOrDefault(s => s.State == MosSubscriptionState.Enabled);
                        if (subscription == null)
                        {
                            _taskManager.Value.Write(string.Format("Subscriptions not exists"));
                            return false;
                        }
                        _taskManager.Value.Write(string.Format("SubscriptionId='{0}', OfferUri='{1}'", subscription.Id, subscription.OfferUri));
                        // result is overwritten here, so the method returns true only when an
                        // Azure plan subscription was confirmed.
                        result = SubscriptionIsAzurePlan(itemId, subscription.Id.ToString("D"));
                        return result;
                    });
                _taskManager.Value.Write(result ? "Azure plan subscription is found" : "Azure plan subscription is NOT found");
            }

            _taskManager.Value.IndicatorCurrent = 3;
            if (result)
            {
                // The enabled subscription is fetched again to record its id; nothing is saved
                // when none is found.
                var mosSubscription = GetExistingAzureSubscriptions(itemId).FirstOrDefault(s => s.State == MosSubscriptionState.Enabled);
                if (mosSubscription != null)
                {
                    var azurePlanSubscriptionId = GetAzurePlanSubscription(itemId);
                    // Writes into existing Azure settings without creating them, so
                    // OrganizationAzureSettings must already be present at this point.
                    o365Settings.OrganizationAzureSettings.SubscriptionId = mosSubscription.Id.ToString("D");
                    o365Settings.OrganizationAzureSettings.AzurePlanSubscriptionId = azurePlanSubscriptionId;
                    // The resume time is taken from the subscription's StartDate rather than the
                    // current time.
                    o365Settings.OrganizationAzureSettings.CreateResumeDateTime = mosSubscription.StartDate;
                    _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);
                    _taskManager.Value.Write(string.Format("Azure plan subscriptionId = '{0}'", mosSubscription.Id));
                }
            }
            _taskManager.Value.IndicatorCurrent = 4;
            return result;
        }
        /// <summary>
        /// Queues the Azure plan transition as a one-time scheduled task for the organization's
        /// package and returns the value produced by CreateOneTimeTask.
        /// </summary>
        public int RunAzureTransitionToAzurePlanTask(int itemId)
        {
            var org = _organizationController.Value.GetOrganization(itemId, false);
            var parameters = new[]
            {
                new ScheduleTaskParameterInfo()
                {
                    // Both parameters are integers serialized as strings: the organization item id
                    // and the user id of the current security context, so the task later runs with
                    // the requesting user's id.
                    DataType = ScheduleTaskParameterType.Integer, ParameterId = "ITEM_ID", ParameterValue = itemId.ToString()
                },
                new ScheduleTaskParameterInfo()
                {
                    DataType = ScheduleTaskParameterType.Integer, ParameterId = "RUN_USER_ID", ParameterValue = _securityContext.Value.User.UserId.ToString()
                },
            };
            // The task description includes the organization name for display.
            return _schedulerTaskHelper.Value.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN",
                "Transition existing CSP offers to Azure plan: '" + org.Name + "'",
                parameters);
        }
        /// <summary>
        /// Assigns the roles the service requires in the freshly created subscription, retrying
        /// because a new subscription may not accept role assignments immediately.
        /// </summary>
        private void AssignRequiredRolesForNewSubscription(int itemId, MicrosoftOnlineServices mos)
        {
            var organization = _organizationController.Value.GetOrganizationO365Settings(itemId);

            // Settings are re-read from storage; without Azure settings no attempt is made.
            if (organization?.OrganizationAzureSettings != null)
            {
                const int maxTrys = 30;
                // Up to 30 attempts, each preceded by a 5000 ms sleep, so even the first attempt
                // waits 5 s and all attempts together sleep at most 30 × 5 s = 150 s.
                for (var i = 0; i < maxTrys; i++)
                {
                    System.Threading.Thread.Sleep(5000);
                    try
                    {
                        //try to assign role in new subscription
                        mos.AssignRequiredRolesIfNotExists(organization);
                        // The loop ends on the first call that does not throw; exceptions are
                        // discarded, and after 30 failures the method returns without reporting
                        // anything to its caller.
                        break; //if function don't have exception - break the cycle
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }   
}
