/*
 * Manages Azure subscriptions for hosted organizations. It reads and edits Azure offers, and it
 * creates, resumes, suspends and upgrades customer subscriptions through the
 * MicrosoftOnlineServices provider. It also collects utilization records into the database and
 * turns stored usage into consumption reports, Excel files and e-commerce invoices. Most public
 * entry points resolve the organization, its package's MOS service id and the stored O365
 * settings, call the provider, and write changed OrganizationAzureSettings back through
 * OrganizationController. Invoicing runs as a pipeline: records are grouped into billing periods,
 * priced per resource, netted against earlier invoice items and saved per organization inside a
 * repeatable-read unit of work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.OperatingSystem;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.CRM;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Scheduling.Helper;
using TalleRex.EnterpriseServer.Data.Common;
using TalleRex.Providers.OS;


namespace TalleRex.EnterpriseServer
{
	public static class AzureSubscriptionsController
    {
        /// <summary>
        /// Loads every stored Azure offer in the order the data provider returns them, which
        /// matters to GetExistingAzureSubscriptions because it uses the first entry.
        /// </summary>
        public static AzureOffer[] GetAzureOffers()
        {
            return ObjectUtils.CreateListFromDataReader<AzureOffer>(DataProvider.GetAzureOffers()).ToArray();
        }

        /// <summary>
        /// Maps the first row of the reader to an AzureOffer. Callers dereference the result
        /// without a null check, so an unknown offerId surfaces as an exception inside their own
        /// try blocks.
        /// </summary>
        public static AzureOffer GetAzureOffer(string offerId)
        {
            return ObjectUtils.FillObjectFromDataReader<AzureOffer>(DataProvider.GetAzureOffer(offerId));
        }

        /// <summary>
        /// Saves the edited offer, handing the data layer the previous id as well as the new
        /// values. Failures are collected in the returned result rather than thrown.
        /// </summary>
        public static ResultObject UpdateAzureOffer(AzureOffer offer, string offerIdBefore)
        {
            ResultObject res = TaskManager.StartResultTask<ResultObject>("ORGANIZATION", "UPDATE_AZURE_OFFER", offer.OfferId);
            try
            {
                DataProvider.UpdateAzureOffer(offer, offerIdBefore);
            }
            catch (Exception ex)
            {
                res.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_AZURE_OFFER", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                // The result task is closed with the result only when it carries errors, so
                // failures are recorded on the task and successes close it plainly. The same
                // pattern recurs in every ResultObject method below.
                if (!res.IsSuccess)
                {
                    TaskManager.CompleteResultTask(res);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return res;
        }

        /// <summary>
        /// Lists the organization's non-deleted subscriptions under the first stored Azure offer,
        /// not the offer saved in the organization's settings. Returns an empty array when no offer
        /// exists or when anything fails.
        /// </summary>
        public static MosSubscription[] GetExistingAzureSubscriptions(int itemId)
        {
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);

                int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
                var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
                // With no offers configured there is nothing to query, so an empty array is
                // returned before any provider call.
                var offerId = GetAzureOffers().FirstOrDefault()?.OfferId;
                if (offerId == null)
                {
                    return new MosSubscription[0];
                }
                AzureOffer offer = GetAzureOffer(offerId);
                var o365Offer = new O365Offer { OfferId = offerId, DisplayName = offer.DisplayName, OfferUrl = offer.OfferUrl };
                var subscriptions = mos.GetMosSubscriptions(o365Settings, o365Offer);
                return subscriptions.Where(s => s.State != MosSubscriptionState.Deleted).ToArray();
            }
            catch (Exception ex)
            {
                // A task is opened here only so that WriteErrorAndCompleteTask has one to write
                // the error into and close.
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Subscriptions");
                WriteErrorAndCompleteTask(ex);
            }
            return new MosSubscription[0];
        }

        /// <summary>
        /// Returns the organization's other active subscriptions under its stored offer: only those
        /// in Succeeded state whose D-format id differs from the stored main SubscriptionId.
        /// Organizations with no stored offer get an empty array.
        /// AddOrUpdateAzureAdditionalSubscriptions uses this result to register extra
        /// subscriptions.
        /// </summary>
        public static MosSubscription[] GetAdditionalAzureSubscriptionsOnline(int itemId)
        {
            HostedSolution.OrganizationO365Settings o365Settings;
            var mos = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out o365Settings, itemId);
            if (!string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.OfferId))
            {
                var offerId = o365Settings.OrganizationAzureSettings.OfferId;
                var subscriptionId = o365Settings.OrganizationAzureSettings.SubscriptionId;
                AzureOffer offer = GetAzureOffer(offerId);
                var o365Offer = new O365Offer {OfferId = offerId, DisplayName = offer.DisplayName, OfferUrl = offer.OfferUrl};
                var subscriptions = mos.GetMosSubscriptions(o365Settings, o365Offer);
                return subscriptions.Where(s =>  s.State == MosSubscriptionState.Succeeded &&
                    !s.Id.ToString("D").EqualsCI(subscriptionId)).ToArray();
            }
            return new MosSubscription[0];
        }

        /// <summary>
        /// Attaches an Azure subscription to the organization. It orders a new one when none exists
        /// under the chosen offer, or lifts a suspension when the matching ones are not active. The
        /// outcome is reported through the ResultObject; exceptions, including a missing offer or a
        /// malformed subscription id, are caught and recorded as task errors.
        /// </summary>
        public static ResultObject AddOrAttachAzureSubscription(int itemId, string azureOfferId, int userId, string subscriptionId = "00000000-0000-0000-0000-000000000000")
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_AZURE_SUBSCRIPTION_TO_ORG");
            try
            {
                // Budget and subscription type come from the policy of the userId argument. A
                // second policy read further down uses the effective user instead and is consulted
                // only for the partner type.
                var policyParameters = new AzurePolicyParameters(userId);
                var defaultBudget = policyParameters.DefaultBudget;
                var subscriptionType = policyParameters.SubscriptionType;

                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
                var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                // An organization that already has an offer keeps it: the azureOfferId argument is
                // replaced by the stored offer. The stored SubscriptionId is used unless the
                // caller passed a subscriptionId other than the parameter's default.
                if (!string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.OfferId))
                {
                    azureOfferId = o365Settings.OrganizationAzureSettings.OfferId;
                    subscriptionId = subscriptionId == "00000000-0000-0000-0000-000000000000"
                        ? o365Settings.OrganizationAzureSettings.SubscriptionId
                        : subscriptionId;
                }
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
                AzureOffer offer = GetAzureOffer(azureOfferId);
                var o365Offer = new O365Offer();
                // Direct subscriptions are looked up under the stored offer's id, display name and
                // URL. Any other type uses the provider's Azure plan catalog item id with no name
                // or URL. GetAzureOffer still runs first in both cases.
                if (subscriptionType == SubscriptionType.Direct)
                {
                    o365Offer.OfferId = azureOfferId;
                    o365Offer.DisplayName = offer.DisplayName;
                    o365Offer.OfferUrl = offer.OfferUrl;
                }
                else
                {
                    o365Offer.OfferId = mos.GetAzurePlanCatalogItemId();
                }

                var subscriptions = mos.GetMosSubscriptions(o365Settings, o365Offer).Where(s => s.State != MosSubscriptionState.Deleted).ToArray();

                // No live subscription under this offer means a new order is placed.
                if (!subscriptions.Any())
                {
                    // make order
                    policyParameters = new AzurePolicyParameters(SecurityContext.User.EffectiveUserId);
                    // Partners of type IndirectResellerAndReseller may not create subscriptions,
                    // so the method stops with an error and a task warning before any order is
                    // sent.
                    if (policyParameters.PartnerType == CloudSolutionPartnerType.IndirectResellerAndReseller)
                    {
                        result.IsSuccess = false;
                        result.AddError("Creating Azure Subscription is disabled for In-direct CS Partners", null);
                        TaskManager.WriteWarning("Creating Azure Subscription is disabled for In-direct CS Partners");
                        return result;
                    }

                    TaskManager.Write("Creating Azure Subscription order, offerId: " + o365Offer.OfferId);
                    // The order call is handed to Utils.RepeatingRunAttempts with arguments 10 and
                    // 5000.
                    Utils.RepeatingRunAttempts(10, 5000,
                        () => mos.CreatMosOrder(o365Settings, o365Offer));

                    var mosSubscriptions = new MosSubscription[0];

                    // The subscription list is re-read repeatedly until one entry reaches
                    // Succeeded. The list from the last attempt stays in mosSubscriptions, and the
                    // null check below decides success rather than the helper's return value.
                    Utils.RepeatingRunAttempts(50, 6000,
                        () =>
                        {
                            mosSubscriptions = mos.GetMosSubscriptions(o365Settings, o365Offer);
                            return mosSubscriptions.Any(s => s.State == MosSubscriptionState.Succeeded);
                        });

                    TaskManager.Write("Azure Subscription order created");

                    // The first Succeeded entry of the last poll becomes the organization's
                    // subscription; null here means polling ended without one.
                    var subscription = mosSubscriptions.FirstOrDefault(s => s.State == MosSubscriptionState.Succeeded);
                    if (subscription != null)
                    {
                        // The new settings replace any previous OrganizationAzureSettings object
                        // wholesale. They record azureOfferId rather than the plan catalog id used
                        // for the order, and the default budget from the userId policy.
                        o365Settings.OrganizationAzureSettings = new OrganizationAzureSettings
                        {
                            SubscriptionId = subscription.Id.ToString(),
                            OfferId = azureOfferId,
                            MosSubscriptionState = MosSubscriptionState.Succeeded,
                            CreateResumeDateTime = DateTime.Now,
                            Budget = defaultBudget
                        };
                        OrganizationController.UpdateOrganizationO365Settings(itemId, o365Settings);
                    }
                    else
                    {
                        result.IsSuccess = false;
                        result.AddError(string.Empty, new NullReferenceException("Azure Subscription is not added"));
                        return result;
                    }

                    // On this path the result is still successful here, because every failure
                    // above returned early. Roles are then assigned with the polling loop in
                    // AssignRequiredRolesForNewSubscription.
                    if (result.IsSuccess)
                    {
                        AssignRequiredRolesForNewSubscription(itemId, mos);
                    }
                }
                else
                {
                    // Subscriptions exist. With a null subscriptionId every one is considered;
                    // otherwise only the one whose D-format id matches. When none of those is
                    // Succeeded (All is also true for an empty selection), the suspension is
                    // removed on the offer with a license quantity of 1.
                    if (subscriptions.Where(s => subscriptionId == null || s.Id.ToString("D").EqualsCI(subscriptionId)).All(x => x.State != MosSubscriptionState.Succeeded))
                    {
                        TaskManager.Write("Removing suspension");
                        mos.UpdateOfferLicenseQuantity(o365Settings, o365Offer, 1, SubscriptionStateAction.RemoveSuspension);

                        Utils.RepeatingRunAttempts(
                            10,
                            5000,
                            () =>
                                mos.GetMosSubscriptions(o365Settings, o365Offer)
                                    .Any(s => s.State == MosSubscriptionState.Succeeded));

                        TaskManager.Write("Suspension removed");

                        // The list is re-read after resuming so that the attach step below sees
                        // the new states.
                        subscriptions = mos.GetMosSubscriptions(o365Settings, o365Offer).Where(s => s.State != MosSubscriptionState.Deleted).ToArray();

                        // Settings already on record are updated in place: state Succeeded, a
                        // fresh resume time and the suspension time cleared.
                        if (o365Settings.OrganizationAzureSettings != null)
                        {
                            o365Settings.OrganizationAzureSettings.MosSubscriptionState = MosSubscriptionState.Succeeded;
                            o365Settings.OrganizationAzureSettings.CreateResumeDateTime = DateTime.Now;
                            // Delete suspension date time
                            o365Settings.OrganizationAzureSettings.SuspendDateTime = null;
                            OrganizationController.UpdateOrganizationO365Settings(itemId, o365Settings);
                        }
                    }
                    // An organization without Azure settings gets them from the Succeeded
                    // subscription whose id equals subscriptionId. First throws when none matches,
                    // and new Guid throws on a null or malformed id; the catch below turns either
                    // into a task error.
                    if (o365Settings.OrganizationAzureSettings == null)
                    {
                        var subscription = subscriptions.First(s => s.State == MosSubscriptionState.Succeeded && s.Id == new Guid(subscriptionId));

                        o365Settings.OrganizationAzureSettings = new OrganizationAzureSettings
                        {
                            SubscriptionId = subscription.Id.ToString("D"),
                            OfferId = azureOfferId,
                            MosSubscriptionState = MosSubscriptionState.Succeeded,
                            CreateResumeDateTime = DateTime.Now,
                            Budget = defaultBudget
                        };
                        OrganizationController.UpdateOrganizationO365Settings(itemId, o365Settings);
                    }
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_AZURE_SUBSCRIPTION_TO_ORG", ex);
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
        /// Asks the provider whether the tenant can be upgraded. TenantId.Value throws when the
        /// stored tenant id is null.
        /// </summary>
        public static AzureProductUpgradesEligibility CheckAzureProductUpgradeEligibility(int itemId)
        {
            HostedSolution.OrganizationO365Settings settings;
            var mos = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out settings, itemId);

            return mos.CheckProductUpgradeEligibility(settings.TenantId.Value.ToString("D"));
        }

        /// <summary>
        /// Runs a product upgrade in four progress steps: send the request, poll its status, poll
        /// until a Succeeded subscription is an Azure plan, then store the new ids. Returns true
        /// only when both polls ended positively.
        /// </summary>
        public static bool AzureProductUpgrade(int itemId)
        {
            // Progress is reported as IndicatorCurrent out of 4, advanced to 1, 2, 3 and 4 at the
            // end of each stage.
            TaskManager.IndicatorMaximum = 4;
            HostedSolution.OrganizationO365Settings settings;
            var mos = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out settings, itemId);

            var tenantId = settings.TenantId.Value.ToString("D");

            var upgradeId = mos.CreateProductUpgradeRequest(tenantId);

            TaskManager.Write("Upgrade request is sent");
            TaskManager.IndicatorCurrent = 1;

            // result carries state between stages. It first holds the last status returned by the
            // request poll and is then overwritten by the last plan check. So the subscription
            // stage runs only after a positive status, and the save stage only after a positive
            // plan check.
            bool result = false;
            int attemptsCount = 0;
            Utils.RepeatingRunAttempts(
                20,
                30000,
                () =>
                {
                    // The lambda captures attemptsCount only for the log text; it is reset to 0
                    // before the second poll.
                    TaskManager.Write(string.Format("Attempt #{0} of checking Upgrade status. upgradeId='{1}'", ++attemptsCount, upgradeId));
                    result = mos.CheckStatusProductUpgradeRequest(tenantId, upgradeId);
                    return result;
                });

            TaskManager.Write(string.Format("Upgrade request status = {0}", result));
            TaskManager.IndicatorCurrent = 2;

            attemptsCount = 0;
            if (result)
            {
                Utils.RepeatingRunAttempts(
                    20,
                    30000,
                    () =>
                    {
                        TaskManager.Write(string.Format("Attempt #{0} of getting Subscription", ++attemptsCount));
                        // Each attempt re-reads subscriptions through
                        // GetExistingAzureSubscriptions, which uses the first stored offer and
                        // returns an empty array instead of throwing.
                        var subscription = GetExistingAzureSubscriptions(itemId).FirstOrDefault(s => s.State == MosSubscriptionState.Succeeded);
                        if (subscription == null)
                        {
                            TaskManager.Write("Subscriptions not exists");
                            return false;
                        }

                        TaskManager.Write(string.Format("SubscriptionId='{0}', OfferUri='{1}'", subscription.Id, subscription.OfferUri));
                        result = SubscriptionIsAzurePlan(itemId, subscription.Id.ToString("D"));
                        return result;
                    });
                TaskManager.Write(result ? "Azure plan subscription is found" : "Azure plan subscription is NOT found");
            }
            TaskManager.IndicatorCurrent = 3;

            if (result)
            {
                // The subscription is read once more before saving. If none is Succeeded at this
                // point the settings are left unchanged, but true is still returned.
                var subscription = GetExistingAzureSubscriptions(itemId).FirstOrDefault(s => s.State == MosSubscriptionState.Succeeded);
                if (subscription != null)
                {
                    // GetAzurePlanSubscription may itself save settings it read separately; the
                    // values set below on the copy loaded at the start are then written over them.
                    var azurePlanSubscription = GetAzurePlanSubscription(itemId);
                    // settings.OrganizationAzureSettings must exist here, because the method
                    // dereferences it without a check.
                    settings.OrganizationAzureSettings.SubscriptionId = subscription.Id.ToString("D");
                    settings.OrganizationAzureSettings.AzurePlanSubscriptionId = azurePlanSubscription;
                    settings.OrganizationAzureSettings.CreateResumeDateTime = subscription.StartDate;
                    OrganizationController.UpdateOrganizationO365Settings(itemId, settings);
                    TaskManager.Write(string.Format("Azure plan subscriptionId = '{0}'", subscription.Id));
                }
            }
            TaskManager.IndicatorCurrent = 4;

            return result;
        }

        /// <summary>
        /// Schedules the Azure plan transition as a one-time task on the organization's package. It
        /// passes the organization item id and the current user id as integer parameters and
        /// returns whatever CreateOneTimeTask returns.
        /// </summary>
        public static int RunAzureTransitionToAzurePlanTask(int itemId)
        {
            var organization = OrganizationController.GetOrganization(itemId, false);

            var taskParams = new ScheduleTaskParameterInfo[]
            {
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Integer, ParameterId = "ITEM_ID", ParameterValue = itemId.ToString() },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Integer, ParameterId = "RUN_USER_ID", ParameterValue = SecurityContext.User.UserId.ToString() }
            };

            return SchedulerTaskHelper.CreateOneTimeTask(organization.PackageId, "SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN",
                $"Transition CSP offers to Azure plan: '{organization.Name}'", taskParams, int.MaxValue);
        }

        /// <summary>
        /// Waits for a freshly created subscription to accept role assignment: up to 30 tries, each
        /// preceded by a 5-second sleep, so at most about 150 seconds. The first success ends the
        /// loop. Exceptions are swallowed, and after the last failure the method returns silently.
        /// </summary>
        private static void AssignRequiredRolesForNewSubscription(int itemId, MicrosoftOnline.MicrosoftOnlineServices mos)
        {

            // Settings are re-read from the store so that the SubscriptionId the caller has just
            // saved is included.
            var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
            if (o365Settings?.OrganizationAzureSettings != null)
            {
                // waits AutoApprove
                int attempts = 0;
                while (attempts < 30)
                {
                    System.Threading.Thread.Sleep(5000);
                    try
                    {
                        mos.AssignRequiredRolesIfNotExists(o365Settings);
                        break;
                    }
                    catch (Exception)
                    { }
                    attempts++;
                }
            }
        }

        /// <summary>
        /// Creates a billing usage application for the tenant and grants the subscriptions
        /// contributor role to the tenant admin. It then saves the application id together with its
        /// secret in encrypted form. Settings are written only when the role assignment succeeds.
        /// </summary>
        [Obsolete]
        public static ResultObject SetPermissionsToAzureSubscription(int itemId)
        {
            ResultObject res = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_AZURE_SUBSCRIPTION_PERMISSIONS");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    res.IsSuccess = false;
                    res.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return res;
                }

                int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
                var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                // A random salt serves as the new secret. It stays plain text in memory and is
                // encrypted just before saving. OrganizationAzureSettings must already exist.
                o365Settings.OrganizationAzureSettings.BillingApplicationSecret = PasswdHelper.GetRandomSalt();

                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);

                var billingApplicationId = mos.CreateCSPBillingUsageApplicationForTenant(o365Settings);

                // A null application id ends the method with an error before anything is saved.
                if (billingApplicationId.HasValue)
                {
                    o365Settings.OrganizationAzureSettings.BillingApplicationId = billingApplicationId.ToString();
                    // The role result replaces IsSuccess outright. A failed assignment therefore
                    // leaves the result unsuccessful without an error entry and skips the save.
                    res.IsSuccess = mos.AssignSubscriptionsContributorRoleToTenantAdmin(o365Settings).IsSuccess;

                    if (res.IsSuccess)
                    {
                        o365Settings.OrganizationAzureSettings.BillingApplicationSecret = CryptoUtils.Encrypt(o365Settings.OrganizationAzureSettings.BillingApplicationSecret);
                        OrganizationController.UpdateOrganizationO365Settings(itemId, o365Settings);
                    }
                }
                else
                {
                    res.IsSuccess = false;
                    res.AddError(string.Empty, new NullReferenceException("CreateCSPBillingUsageApplicationForTenant failed"));
                    return res;
                }
            }
            catch (Exception ex)
            {
                res.AddError("MICROSOFT_ONLINE_SERVICES_SET_AZURE_SUBSCRIPTION_PERMISSIONS", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!res.IsSuccess)
                {
                    TaskManager.CompleteResultTask(res);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return res;
        }
        /// <summary>
        /// Suspends the organization's subscription under its stored offer and records state
        /// Suspended with the suspension time; the task is named DELETE_AZURE_SUBSCRIPTION. A
        /// missing organization or offer is reported in the result. Other failures are logged and
        /// rethrown, and finally still closes the task.
        /// </summary>
        public static ResultObject SuspendAzureSubscription(int itemId)
        {
            ResultObject res = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "DELETE_AZURE_SUBSCRIPTION");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    res.IsSuccess = false;
                    res.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return res;
                }
                var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                if (string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.OfferId))
                {
                    res.IsSuccess = false;
                    res.AddError(string.Empty, new NullReferenceException("Organization has no Azure subscription"));
                    return res;
                }
                var offerId = o365Settings.OrganizationAzureSettings.OfferId;
                AzureOffer offer = GetAzureOffer(offerId);
                var o365Offer = new O365Offer { OfferId = offerId, DisplayName = offer.DisplayName, OfferUrl = offer.OfferUrl };

                int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);

                var subscriptions = mos.GetMosSubscriptions(o365Settings, o365Offer);
                // Any subscription under the offer, in any state, triggers the suspension. With
                // none, the method succeeds without changing settings.
                if (subscriptions.FirstOrDefault() != null)
                {
                    TaskManager.Write("Adding suspension");
                    mos.UpdateOfferLicenseQuantity(o365Settings, o365Offer, 1, SubscriptionStateAction.AddSuspension);
                    // A fixed 5-second pause separates the suspension call from recording the new
                    // state; the provider's actual state is not read back.
                    System.Threading.Thread.Sleep(5000);
                    TaskManager.Write("Suspension added");
                    o365Settings.OrganizationAzureSettings.MosSubscriptionState = MosSubscriptionState.Suspended;
                    o365Settings.OrganizationAzureSettings.SuspendDateTime = DateTime.Now;
                    OrganizationController.UpdateOrganizationO365Settings(itemId, o365Settings);
                }

            }
            catch (Exception ex)
            {
                res.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_AZURE_SUBSCRIPTION", ex);
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                if (!res.IsSuccess)
                {
                    TaskManager.CompleteResultTask(res);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return res;
        }

        /// <summary>
        /// Reads the customer's subscription from the provider and adds the security contact emails
        /// when the API app holds the Contributor role on it. An organization without settings,
        /// tenant or subscription id gets a blank Subscription. A missing organization throws.
        /// </summary>
        public static Subscription GetCustomerAzureSubscription(int itemId)
        {
            var organization = GetOrganizationById(itemId);

            int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
            var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
            var o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
            if (o365Settings != null)
            {
                if (o365Settings.TenantId != null &&
                    o365Settings.OrganizationAzureSettings?.SubscriptionId != null)
                {
                    var result = mos.GetCustomerSubscription(o365Settings.TenantId.ToString(),
                        o365Settings.OrganizationAzureSettings.SubscriptionId);

                    // Failures while reading the security policy are logged and only clear
                    // SecurityEmails, so the subscription data is still returned.
                    try
                    {
                        if (mos.IsAssignApiAppWithRoleToSubscription(
                            o365Settings,
                            "Contributor"))
                        {
                            result.SecurityEmails = mos.GetSecurityPolicy(o365Settings)?.Properties?.SecurityContactConfiguration?.SecurityContactEmails;
                        }
                    }
                    catch (Exception e)
                    {
                        TaskManager.WriteError(e);
                        result.SecurityEmails = null;
                    }


                    return result;
                }

            }

            return new Subscription();
        }

        /// <summary>
        /// Throws NullReferenceException rather than returning null, so callers can use the
        /// organization directly.
        /// </summary>
        private static Organization GetOrganizationById(int itemId)
        {
            var organization = OrganizationController.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }
            return organization;
        }

        /// <summary>
        /// Renames the subscription at the provider. Does nothing when settings, tenant or
        /// subscription id are absent.
        /// </summary>
        public static void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName)
        {
            var organization = GetOrganizationById(itemId);

            int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
            var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
            var o365Settings = MicrosoftOnlineServiceUtils.GetO365SettingsWithDecryptedPassword(itemId);
            if (o365Settings != null)
            {
                if (o365Settings.TenantId != null &&
                    o365Settings.OrganizationAzureSettings?.SubscriptionId != null)
                {
                    mos.UpdateSubscriptionFriendlyName(o365Settings.TenantId.ToString(),
                        o365Settings.OrganizationAzureSettings.SubscriptionId, newFriendlyName);
                }

            }
        }

        /// <summary>
        /// Refreshes stored rate cards for every package under packageId that has a
        /// MicrosoftOnlineServices service. Each currency and region pair from a package's partner
        /// billing profile is downloaded at most once. Failures are logged per pair, and the task
        /// is always completed.
        /// </summary>
        public static void UpdateAzureRateCards(int packageId)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "UPDATE_AZURE_RATE_CARDS");
            try
            {
                // get packages
                var packages = PackageController.GetPackagePackages(packageId, true);
                var rateInfos = new List<KeyValuePair<string, string>>();
                // foreach package
                foreach (var package in packages)
                {
                    int mosServiceId = PackageController.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");

                    // A service id of 0 means the package has no MicrosoftOnlineServices service,
                    // so it is skipped.
                    if (mosServiceId == 0) continue;

                    var pbp = MicrosoftOnlineServicesController.GetPartnerBillingProfileFromServiceSettings(package.PackageId);

                    var currency = pbp.BillingCurrency;
                    var region = pbp.Country;

                    var rateInfo = new KeyValuePair<string, string>(currency, region);
                    // rateInfos records pairs already loaded. KeyValuePair compares by key and
                    // value, so two packages billed in the same currency and country share one
                    // download.
                    if (rateInfos.Contains(rateInfo)) continue;

                    var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
                    TaskManager.Write(string.Format("packageId={0}; mosServiceId={1}", package.PackageId, mosServiceId));
                    // get rate card
                    try
                    {
                        var result = mos.GetAzureRateCard(currency, region);
                        // A rate card row is added first, and each meter is then attached to its
                        // id.
                        var rateCardId = Common.Singleton<AzureDataProvider>.Inst.AddAzureRateCard(currency, region);

                        foreach (var meter in result.Meters)
                        {
                            Common.Singleton<AzureDataProvider>.Inst.AddAzureRateCardMeter(rateCardId, meter);
                        }

                        TaskManager.Write("RateCard updated. Region: '" + region + "', Currency: '" + currency + "'");
                        // A pair is remembered only after a successful load, so a pair that failed
                        // for one package is tried again for the next package that uses it.
                        rateInfos.Add(rateInfo);
                    }
                    catch (Exception ex)
                    {
                        TaskManager.WriteError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Loads one rate card for an explicit currency and region, using the first package in the
        /// tree that has a MicrosoftOnlineServices service, then returns. Unlike the overload
        /// above, errors are logged and rethrown.
        /// </summary>
        public static void UpdateAzureRateCards(int packageId, string currency, string region)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "UPDATE_AZURE_RATE_CARDS");
            try
            {
                var packages = PackageController.GetPackagePackages(packageId, true);

                foreach (var pack in packages)
                {
                    int mosServiceId = PackageController.GetPackageServiceId(pack.PackageId, "MicrosoftOnlineServices");
                    if (mosServiceId == 0) continue;

                    var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
                    var result = mos.GetAzureRateCard(currency, region);
                    var rateCardId = Common.Singleton<AzureDataProvider>.Inst.AddAzureRateCard(currency, region);

                    foreach (var meter in result.Meters)
                    {
                        Common.Singleton<AzureDataProvider>.Inst.AddAzureRateCardMeter(rateCardId, meter);
                    }

                    return;
                }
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
        /// Returns one page of stored meters. The first cell of the first table is the total record
        /// count, and the second table holds the rows of the page.
        /// </summary>
        public static MetersPaged GetAzureRateCadrMetersPaged(string filterColumn, string filterValue,
            string filterAdditionalExpression, int maximumRows, int startRowIndex, string sortColumn)
        {
            var result = new MetersPaged();
            var ds = Common.Singleton<AzureDataProvider>.Inst.GetAzureRateCadrMetersPaged(filterColumn, filterValue, filterAdditionalExpression, maximumRows, startRowIndex, sortColumn);

            result.RecordsCount = (int)ds.Tables[0].Rows[0][0];

            var items = new List<Meter>();
            ObjectUtils.FillCollectionFromDataView(items, ds.Tables[1].DefaultView);
            result.Meters = items.ToArray();

            return result;
        }

        public static Rate[] GetAzureRateCardMeteRates(long meterId)
        {
            var ds = Common.Singleton<AzureDataProvider>.Inst.GetAzureRateCardMeterRates(meterId);

            var items = new List<Rate>();
            ObjectUtils.FillCollectionFromDataView(items, ds.Tables[0].DefaultView);
            return items.ToArray();
        }

        public static RateCard[] GetAzureRateCards()
        {
            var ds = Common.Singleton<AzureDataProvider>.Inst.GetAzureRateCards();

            var items = new List<RateCard>();
            ObjectUtils.FillCollectionFromDataView(items, ds.Tables[0].DefaultView);
            return items.ToArray();
        }

        /// <summary>
        /// Collects classic utilization records for all organizations under packageId and stores
        /// them in order of usage end time. A record that fails is logged with its fields and
        /// skipped, so the rest of the batch is still stored. Afterwards the chart caches for the
        /// affected months are recalculated.
        /// </summary>
        public static void UpdateAzureUtilizationRecords(int packageId, DateTime startTimeUtc, DateTime endTimeUtc,
            UtilizationGranularity utilizationGranularity, bool useAdditionalSubscriptions = false)
        {
            ProcessAzureUtilizationRecords(packageId, startTimeUtc, endTimeUtc, utilizationGranularity,
                "UPDATE_AZURE_UTILIZATION_RECORDS",
                (organizationItemId, subscriptionCode, utilizationRecords) =>
                {
                    foreach (var utilizationRecord in utilizationRecords.OrderBy(r => r.UsageEndTimeUtc))
                    {
                        try
                        {
                            Common.Singleton<AzureDataProvider>.Inst.AddOrUpdateAzureUtilizationRecord(organizationItemId, subscriptionCode, utilizationRecord);
                        }
                        catch (Exception ex)
                        {                            
                            TaskManager.WriteError(
                                $"AzureUtilizationRecord: {utilizationRecord.UsageStartTimeUtc:O}; " +
                                $"{utilizationRecord.UsageEndTimeUtc:O}; " +
                                $"{utilizationRecord.ResourceId}; " +
                                $"{utilizationRecord.ResourceName}; " +
                                $"{utilizationRecord.ResourceUri}; " +
                                $"{utilizationRecord.Quantity}; " +
                                $"{utilizationRecord.Unit}");
                            TaskManager.WriteError(ex);
                        }
                    }
                    TaskManager.Write($"organizationItemId: {organizationItemId}. Saved in DB");

                    TaskManager.Write($"organizationItemId: {organizationItemId}. Start Cache refreshing");
                    CalculateForCacheRefreshing(utilizationRecords, organizationItemId);
                    TaskManager.Write($"organizationItemId: {organizationItemId}. Finish Cache refreshing");
                },
                useAdditionalSubscriptions);
        }


        /// <summary>
        /// Collects Azure plan utilization records for every Azure plan organization and stores
        /// them in order of usage start. Each record is saved under the subscription code of its
        /// own SubscriptionId, which is created on first use. A failing record is logged and
        /// skipped.
        /// </summary>
        public static void UpdateAzurePlanUtilizationRecords(int packageId, bool useAdditionalSubscriptions = false)
        {
            ProcessAzurePlanUtilizationRecords(packageId,
                "UPDATE_AZURE_PLAN_UTILIZATION_RECORDS",
                (organizationItemId, utilizationRecords) =>
                {
                    foreach (var utilizationRecord in utilizationRecords.OrderBy(r => r.UsageStartTimeUtc))
                    {
                        // The code lookup runs outside the try, so an unparsable SubscriptionId
                        // throws out of the action, and ProcessAzurePlanUtilizationRecords logs it
                        // for the whole organization.
                        var subscriptionCode = GetAzureSubscriptionCode(organizationItemId, utilizationRecord.SubscriptionId);
                        try
                        {
                            Common.Singleton<AzureDataProvider>.Inst.AddOrUpdateAzurePlanUtilizationRecord(organizationItemId, subscriptionCode, utilizationRecord);
                        }
                        catch (Exception ex)
                        {
                            TaskManager.WriteError(
                                $"AzurePlanUtilizationRecord: {utilizationRecord.UsageStartTimeUtc:O}; " +
                                $"{utilizationRecord.UsageEndTimeUtc:O}; " +
                                $"{utilizationRecord.ResourceId}; " +
                                $"{utilizationRecord.ResourceName}; " +
                                $"{utilizationRecord.ResourceUri}; " +
                                $"{utilizationRecord.Quantity}; " +
                                $"{utilizationRecord.Unit}; " +
                                $"{utilizationRecord.RateOfPartnerEarnedCredit}");
                            TaskManager.WriteError(ex);
                        }
                    }
                    TaskManager.Write($"organizationItemId: {organizationItemId}. Saved in DB");
                },
                useAdditionalSubscriptions);
        }

        /// <summary>
        /// Recomputes chart data month by month, from the earliest record's month through the
        /// current month; a batch reaching back three months triggers four months of recalculation.
        /// Does nothing for an empty batch.
        /// </summary>
        private static void CalculateForCacheRefreshing(UtilizationRecord[] utilizationRecords, int organizationItemId)
        {
            if (utilizationRecords.Any())
            {
                var firstRecordDate = utilizationRecords
                    .Min(r => r.UsageStartTimeUtc)
                    .ToLocalTime();
                // The loop bound is midnight on the last day of the current month, while
                // firstRecordDate keeps the record's time of day and advances one calendar month
                // per pass.
                var lastMonth = GetLastDayOfMonth(DateTime.Today.Year, DateTime.Today.Month);
                while (firstRecordDate <= lastMonth)
                {
                    // For the current month the work date is today, otherwise the month's last
                    // day. Each month gets burn rate and per-resource data for both values of the
                    // boolean flag, each call passing an empty string array and a final true.
                    var workDate = GetWorkDate(firstRecordDate.Year, firstRecordDate.Month);
                    // Per day graph: daily burn rate, calculate monthly total
                    AzureChartsController.GetAzureBurnRateData(organizationItemId, workDate.Year, workDate.Month, workDate.Day, false, new string[0], true);
                    AzureChartsController.GetAzureBurnRateData(organizationItemId, workDate.Year, workDate.Month, workDate.Day, true, new string[0], true);
                    AzureChartsController.GetAzurePerDayPerResourceData(organizationItemId, workDate.Year, workDate.Month, workDate.Day, false, new string[0], true);
                    AzureChartsController.GetAzurePerDayPerResourceData(organizationItemId, workDate.Year, workDate.Month, workDate.Day, true, new string[0], true);
                    firstRecordDate = firstRecordDate.AddMonths(1);
                }
            }
        }

        /// <summary>
        /// Picks the day charts are computed for: today within the current month, otherwise the
        /// month's last day, so a past February resolves to its 28th or 29th.
        /// </summary>
        private static DateTime GetWorkDate(int year, int month)
        {
            var today = DateTime.Today;
            var workDay = year == today.Year && month == today.Month
                ? today.Day
                : GetLastDayOfMonth(year, month).Day;
            var workDate = new DateTime(year, month, workDay);
            return workDate;
        }

        /// <summary>
        /// Adds one month to the first of the month and steps back a day, which handles month
        /// lengths and leap years. For April it yields day 30; for December the step crosses into
        /// January of the next year and comes back to December 31.
        /// </summary>
        private static DateTime GetLastDayOfMonth(int year, int month)
        {
            var workDate = new DateTime(year, month, 1);
            workDate = workDate.AddMonths(1);
            workDate = workDate.AddDays(-1);

            return workDate;
        }

        /// <summary>
        /// Re-downloads classic records for the window and stores only those not already present.
        /// Matching uses organization, subscription code, start and end times, resource id and
        /// resource URI. Additional subscriptions are never included, because false is passed.
        /// </summary>
        public static void RestoreMissedAzureUtilizationRecords(int packageId, DateTime startTimeUtc, DateTime endTimeUtc,
            UtilizationGranularity utilizationGranularity)
        {
            ProcessAzureUtilizationRecords(packageId, startTimeUtc, endTimeUtc, utilizationGranularity, "RESTORE_MISSED_AZURE_UTILIZATION_RECORDS",
                (organizationItemId, subscriptionCode, utilizationRecords) =>
                {
                    int countOfMissedRecords = 0;
                    // One context serves the existence checks for the whole batch, while inserts
                    // go through AzureDataProvider.
                    using (var db = new EnterpriseServerContext())
                    {
                        foreach (var utilizationRecord in utilizationRecords.OrderBy(r => startTimeUtc))
                        {
                            try
                            {
                                // A record counts as missing only when no stored row matches all
                                // six fields. Quantity and unit are not compared, so a changed
                                // amount on an existing row is left as stored.
                                if (!db.AzureUtilizationRecords.Any(r =>
                                    r.OrganizationItemId == organizationItemId &&
                                    r.SubscriptionCode == subscriptionCode &&
                                    r.UsageStartTimeUtc == utilizationRecord.UsageStartTimeUtc &&
                                    r.UsageEndTimeUtc == utilizationRecord.UsageEndTimeUtc &&
                                    r.ResourceId == utilizationRecord.ResourceId &&
                                    r.ResourceUri == utilizationRecord.ResourceUri))
                                {
                                    // The update path uses the same call; here it is reached only
                                    // for rows found missing.
                                    Common.Singleton<AzureDataProvider>.Inst
                                        .AddOrUpdateAzureUtilizationRecord(organizationItemId, subscriptionCode,
                                            utilizationRecord);
                                    countOfMissedRecords++;
                                }
                            }
                            catch (Exception)
                            {
                                TaskManager.WriteError(
                                    $"{utilizationRecord.UsageStartTimeUtc}; " +
                                    $"{utilizationRecord.UsageEndTimeUtc}; " +
                                    $"{utilizationRecord.ResourceId}; " +
                                    $"{utilizationRecord.ResourceName}; " +
                                    $"{utilizationRecord.ResourceUri}; " +
                                    $"{utilizationRecord.Quantity}; " +
                                    $"{utilizationRecord.Unit}");
                                // Unlike the update path, a failing record is rethrown after
                                // logging, which stops the batch.
                                // ProcessUtilizationRecordsForSubscription catches it, so cache
                                // refreshing below is skipped for this subscription.
                                throw;
                            }
                        }
                    }
                    CalculateForCacheRefreshing(utilizationRecords, organizationItemId);
                    // A warning, rather than an informational line, flags organizations where
                    // records had to be restored.
                    if (countOfMissedRecords > 0)
                    {
                        TaskManager.WriteWarning(
                            $"Processed Organization ItemId: {organizationItemId}; " +
                            $"Number of restored records = {countOfMissedRecords}");
                    }
                    else
                    {
                        TaskManager.Write(
                            $"Processed Organization ItemId: {organizationItemId}; " +
                            $"There are no missed records.");
                    }
                },
                false);
        }

        /// <summary>
        /// Walks every package under packageId that has a MicrosoftOnlineServices service, and
        /// every organization there with a tenant and an Azure subscription. It fetches utilization
        /// records for the window and hands them to action with the organization id and
        /// subscription code. Errors for one organization are logged and the walk continues; errors
        /// outside that loop are logged and rethrown, and the task is always completed.
        /// </summary>
        public static void ProcessAzureUtilizationRecords(int packageId, DateTime startTimeUtc, DateTime endTimeUtc,
            UtilizationGranularity utilizationGranularity, string taskName,
            Action<int, int, UtilizationRecord[]> action, bool useAdditionalSubscriptions = false)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", taskName);
            try
            {
                // get packages
                var selectedPacks = PackageController.GetPackagePackages(packageId, true);

                // foreach package
                foreach (PackageInfo pack in selectedPacks)
                {
                    int mosServiceId = PackageController.GetPackageServiceId(pack.PackageId, "MicrosoftOnlineServices");

                    if (mosServiceId == 0) continue;

                    // get organizations and collect records
                    var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);

                    foreach (var organization in OrganizationController.GetOrganizations(pack.PackageId, true))
                    {
                        int itemId = organization.Id;
                        var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                        try
                        {
                            // Organizations without settings, tenant or stored subscription id are
                            // skipped silently.
                            if (settings != null)
                            {
                                if (settings.TenantId != null &&
                                    settings.OrganizationAzureSettings?.SubscriptionId != null)
                                {
                                    // Query customer records
                                    var customerId = settings.TenantId.ToString();
                                    // Subscription ids are upper-cased here, while the Azure plan
                                    // lookup below receives them lower-cased.
                                    var subscriptionId = settings.OrganizationAzureSettings.SubscriptionId.ToUpper();

                                    // For an Azure plan the records live under an inner
                                    // subscription, so the id is replaced with the first one the
                                    // provider lists for it. If none is found, the organization is
                                    // skipped.
                                    if (SubscriptionIsAzurePlan(organization.Id, subscriptionId))
                                    {
                                        Utils.RepeatingRunAttempts(5, 10000,
                                            () => subscriptionId = mos.GetAzurePlanSubscriptions(customerId, subscriptionId.ToLower()).FirstOrDefault()?.ToLower());
                                        if (subscriptionId == null)
                                        {
                                            continue;
                                        }
                                        TaskManager.Write($"Organization '{organization.Name}'. Data will be collected for Azure plan inside subscription.");
                                    }

                                    // Records for the main subscription are filed under the
                                    // organization's own item id.
                                    ProcessUtilizationRecordsForSubscription(startTimeUtc, endTimeUtc,
                                        utilizationGranularity, action, mos, customerId, itemId,
                                        subscriptionId);

                                    // Additional subscriptions are first synchronised into the
                                    // database. Each is then processed under its own
                                    // OrgItemIdForAdditionalSubscription, so its records and code
                                    // stay separate from the main subscription.
                                    if (useAdditionalSubscriptions)
                                    {
                                        TaskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES",
                                            "COLLECT_UTILIZATION_RECORDS_FOR_ADDITIONAL_SUBSCRIPTIONS",
                                            () =>
                                            {
                                                AddOrUpdateAzureAdditionalSubscriptions(itemId);
                                                using (var db = new EnterpriseServerContext())
                                                {
                                                    foreach (var subscription in db.AzureAdditionalSubscriptions
                                                        .Where(s => s.OrgItemId == itemId))
                                                    {
                                                        var additionalSubscriptionId =
                                                            subscription.AdditionalSubscriptionId
                                                                .ToString("D").ToUpper();
                                                        ProcessUtilizationRecordsForSubscription(startTimeUtc,
                                                            endTimeUtc,
                                                            utilizationGranularity, action, mos,
                                                            customerId,
                                                            subscription.OrgItemIdForAdditionalSubscription,
                                                            additionalSubscriptionId);
                                                    }
                                                }
                                            });
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            TaskManager.WriteError(ex, $"OrganizationItemId: {itemId}. Missed by exception.");
                        }
                    }
                }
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
        /// Returns the inner Azure plan subscription id. It uses the value saved in settings when
        /// there is one; otherwise it asks the provider and saves the first id listed. Returns null
        /// without a tenant, without Azure settings, or when the provider lists none.
        /// </summary>
        public static string GetAzurePlanSubscription(int itemId)
        {
            var mos = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out var o365Settings, itemId);

            if (o365Settings.TenantId == null)
            {
                return null;
            }

            // A stored id short-circuits the provider call, so after the first successful lookup
            // the provider is not asked again.
            if (o365Settings.OrganizationAzureSettings?.AzurePlanSubscriptionId != null)
            {
                return o365Settings.OrganizationAzureSettings.AzurePlanSubscriptionId;
            }

            if (o365Settings.OrganizationAzureSettings == null)
            {
                return null;
            }

            var customerId = o365Settings.TenantId.Value.ToString("D");
            var subscriptionId = mos.GetAzurePlanSubscriptions(customerId, o365Settings.OrganizationAzureSettings.SubscriptionId).FirstOrDefault();

            if (subscriptionId.IsNullOrEmpty())
            {
                return null;
            }

            o365Settings.OrganizationAzureSettings.AzurePlanSubscriptionId = subscriptionId;
            OrganizationController.UpdateOrganizationO365Settings(itemId, o365Settings);

            return subscriptionId;
        }

        /// <summary>
        /// Decides whether the organization's subscription is an Azure plan. No tenant means false,
        /// and a saved AzurePlanSubscriptionId means true whatever subscriptionId is passed.
        /// Otherwise the order id of the given subscription is checked.
        /// </summary>
        public static bool SubscriptionIsAzurePlan(int itemId, string subscriptionId)
        {
            var mos = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out var o365Settings, itemId);

            if (o365Settings.TenantId == null)
            {
                return false;
            }

            if (o365Settings.OrganizationAzureSettings?.AzurePlanSubscriptionId != null)
            {
                return true;
            }

            // TenantId was checked above, so Value does not throw here.
            return SubscriptionIsAzurePlan(o365Settings.TenantId.Value.ToString("D"), subscriptionId, mos);
        }

        /// <summary>
        /// An order id that does not parse as a Guid, including a null or empty one, counts as an
        /// Azure plan.
        /// </summary>
        private static bool SubscriptionIsAzurePlan(string customerId, string subscriptionId, MicrosoftOnline.MicrosoftOnlineServices mos)
        {
            // CSP subscription: orderId is a Guid
            // Azure plan subscription: orderId is not a Guid
            return !Guid.TryParse(mos.GetCustomerSubscription(customerId, subscriptionId).OrderId, out Guid orderIdGuid);
        }

        /// <summary>
        /// Runs action twice for every O365 organization whose subscription is an Azure plan: once
        /// with records for the current invoice period and once for the next. CSP subscriptions are
        /// skipped. Errors for one organization are logged and the rest continue; other errors are
        /// logged and rethrown, and the task is always completed.
        /// </summary>
        public static void ProcessAzurePlanUtilizationRecords(int rootPackageId, string taskName,
            Action<int, UtilizationRecordAzurePlan[]> action, bool useAdditionalSubscriptions = false)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", taskName);
            try
            {
                // The helper supplies each organization together with its package id, O365
                // settings and provider instance.
                MicrosoftOnlineServiceUtils.ProcessActionForAllO365Organizations(rootPackageId,
                    (organization, packageId, o365Settings, mos) =>
                    {
                        var partnerBillingProfile = MicrosoftOnlineServicesController.GetPartnerBillingProfileFromServiceSettings(packageId);
                        var currency = partnerBillingProfile.BillingCurrency;
                        var customerId = o365Settings.TenantId.ToString();
                        // The helper is relied on to supply settings with a tenant and an Azure
                        // subscription, since both are dereferenced without checks.
                        var subscriptionId = o365Settings.OrganizationAzureSettings.SubscriptionId.ToUpper();
                        
                        if (!SubscriptionIsAzurePlan(organization.Id, subscriptionId))
                        {
                            // Skip CSP subscriptions
                            return;
                        }

                        UtilizationRecordAzurePlan[] utilizationRecords;

                        try
                        {
                            // utilizationRecords starts as an empty array, so the action has a
                            // defined value even if the retry helper never assigns one.
                            utilizationRecords = new UtilizationRecordAzurePlan[0];

                            Utils.RepeatingRunAttempts(5, 30000,
                                () => utilizationRecords =
                                    mos.GetAzurePlanUtilizationRecords(customerId, currency,
                                        AzurePlanInvoicePeriod.Current));
                            // Records for the current period reach the action before the next
                            // period is fetched, so a failure fetching the next period still
                            // leaves the current ones processed.
                            action?.Invoke(organization.Id, utilizationRecords);

                            Utils.RepeatingRunAttempts(5, 30000,
                                () => utilizationRecords =
                                    mos.GetAzurePlanUtilizationRecords(customerId, currency,
                                        AzurePlanInvoicePeriod.Next));
                            // The same array variable is reused to hold the next period's records.
                            action?.Invoke(organization.Id, utilizationRecords);
                        }
                        catch (Exception ex)
                        {
                            TaskManager.WriteError(ex, $"Organization '{organization.Name}' itemId={organization.Id} ");
                        }
                    });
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
        /// Adds a row for each additional online subscription not yet stored for the organization,
        /// saving after each insert. Rows are only added, never removed or renamed, so a
        /// subscription that disappears online keeps its row.
        /// </summary>
        private static void AddOrUpdateAzureAdditionalSubscriptions(int itemId)
        {
            var additionalCspSubscriptions = GetAdditionalAzureSubscriptionsOnline(itemId);
            if (additionalCspSubscriptions.Any())
            {
                using (var db = new EnterpriseServerContext())
                {
                    foreach (var additionalSubscription in additionalCspSubscriptions)
                    {
                        if (!db.AzureAdditionalSubscriptions.Any(s =>
                            s.OrgItemId == itemId && s.AdditionalSubscriptionId == additionalSubscription.Id))
                        {
                            db.AzureAdditionalSubscriptions.Add(new AzureAdditionalSubscription
                                {AdditionalSubscriptionId = additionalSubscription.Id, OrgItemId = itemId, FriendlyName = additionalSubscription.FriendlyName});
                            db.SaveChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps an organization and subscription id to its numeric code, inserting a new
        /// AzureSubscription row when none exists; the Code read back after SaveChanges is whatever
        /// the save populated. new Guid throws FormatException for a string that is not a Guid,
        /// before any row is touched.
        /// </summary>
        private static int GetAzureSubscriptionCode(int itemId, string subscriptionId)
        {
            using (var db = new EnterpriseServerContext())
            {
                var azureSubscription = db.AzureSubscriptions.FirstOrDefault(subscription =>
                    subscription.OrganizationItemId == itemId &&
                    subscription.SubscriptionId == new Guid(subscriptionId));
                if (azureSubscription != null)
                {
                    return azureSubscription.Code;
                }

                azureSubscription =
                    new AzureSubscription {OrganizationItemId = itemId, SubscriptionId = new Guid(subscriptionId)};
                db.AzureSubscriptions.Add(azureSubscription);
                db.SaveChanges();

                return azureSubscription.Code;
            }
        }

        /// <summary>
        /// Fetches records for one subscription, retrying failed calls after a 10-second pause. It
        /// then passes them, with the subscription code, to action and logs the count and the time
        /// span of the last record. Any exception, including one from action, is logged with the
        /// item id and not rethrown.
        /// </summary>
        private static void ProcessUtilizationRecordsForSubscription(DateTime startTimeUtc, DateTime endTimeUtc,
            UtilizationGranularity utilizationGranularity, Action<int, int, UtilizationRecord[]> action, MicrosoftOnline.MicrosoftOnlineServices mos, string customerId,
            int itemId, string subscriptionId)
        {
            int attemptCount = 0;
            const int maxAttempts = 5;
            int countOfUtilizationRecords = 0;
            DateTime timeOfUsageStartOfLastRecordLocal = default(DateTime);
            DateTime timeOfUsageEndOfLastRecordLocal = default(DateTime);
            try
            {
                UtilizationRecord[] utilizationRecords;
                while (true)
                {
                    try
                    {
                        utilizationRecords = mos.GetAzureUtilizationRecords(customerId, subscriptionId,
                            startTimeUtc, endTimeUtc, utilizationGranularity);
                        attemptCount++;
                        break;
                    }
                    catch (Exception)
                    {
                        // attemptCount is raised before the comparison. With maxAttempts 5, the
                        // first three failures retry and the fourth rethrows, giving at most four
                        // calls.
                        if (++attemptCount > maxAttempts - 1)
                        {
                            throw;
                        }

                        System.Threading.Thread.Sleep(10000);

                        TaskManager.Write(string.Format("OrganizationItemId: {0}. Next Attempt #{1}", itemId, attemptCount));
                    }
                }

                // The count is taken before the action runs, so the log still reports the fetched
                // number if the action fails.
                countOfUtilizationRecords += utilizationRecords.Length;
                // The code is created on demand, so the first fetch for a subscription also
                // registers it.
                var code = GetAzureSubscriptionCode(itemId, subscriptionId);
                action(itemId, code, utilizationRecords);
                var lastRecord = utilizationRecords
                    .OrderBy(r => startTimeUtc)
                    .LastOrDefault();
                if (lastRecord != null)
                {
                    // The last record's start and end are converted to local time only for the log
                    // line.
                    timeOfUsageStartOfLastRecordLocal = TimeHelper.ConvertToLocal(lastRecord.UsageStartTimeUtc);
                    timeOfUsageEndOfLastRecordLocal = TimeHelper.ConvertToLocal(lastRecord.UsageEndTimeUtc);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, string.Format("OrganizationItemId: {0}", itemId));
            }

            // The time span of the last record is logged only when records were fetched; otherwise
            // both values would still be default DateTime.
            if (countOfUtilizationRecords > 0)
            {
                TaskManager.Write(string.Format("Processed Organization ItemId: {0}; ", itemId)
                    + string.Format("{0} Utilization Records;\n", countOfUtilizationRecords)
                    + string.Format("Last Record Time region: {0:s} - {1:s}", timeOfUsageStartOfLastRecordLocal, timeOfUsageEndOfLastRecordLocal));
            }
            else
            {
                TaskManager.Write(string.Format("Processed Organization ItemId: {0}; ", itemId)
                    + string.Format("{0} Utilization Records; ", countOfUtilizationRecords));
            }
        }

        /// <summary>
        /// Builds the Excel consumption report for packageId, optionally limited to one
        /// organization, inside its own task. Errors are logged and rethrown.
        /// </summary>
        public static MemoryStream GetOrganizationsAzureConsumedReportExcelData(int packageId, int customerItemId, int billingYear,
            int billingMonth, int billingPeriodStartDay, bool isAdminFormat = true)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_CONSUMED_REPORT");
            try
            {
                var reports = GetAzureConsumedReports(billingYear, billingMonth, billingPeriodStartDay,
                    packageId, customerItemId);
                return GetOrganizationsAzureConsumedReportExcelData(isAdminFormat, reports);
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
        /// Turns prepared reports into a single-sheet workbook named ConsumedReport, with columns
        /// in admin or customer layout.
        /// </summary>
        public static MemoryStream GetOrganizationsAzureConsumedReportExcelData(bool isAdminFormat, List<ConsumedReport> reports)
        {
            var columns = ReportsManager.GenerateConsumedReportExcelData(reports, isAdminFormat);

            var excelGenerator = new ExcelReportGenerator(new List<ExcelSheetReportData>
            {
                new ExcelSheetReportData {Name = "ConsumedReport", Columns = columns}
            });

            return excelGenerator.Generate();
        }

        /// <summary>
        /// Builds the report for one organization and the given month. The billing period start day
        /// comes from the first field of the package owner's AzureBillingPolicy, and int.Parse
        /// throws if that field is missing or not a number. An organization without a report yields
        /// an empty ConsumedReport.
        /// </summary>
        public static ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId)
        {
            var organization = OrganizationController.GetOrganization(organizationItemId, false);
            var userSettings = UserController.GetUserSettings(
                PackageController.GetPackageOwner(organization.PackageId).UserId, "AzurePolicy");
            var billingPeriodStartDay = int.Parse(userSettings["AzureBillingPolicy"].Split(';')[0]);

            var reports = GetAzureConsumedReports(billingYear, billingMonth, billingPeriodStartDay,
                organization.PackageId, organizationItemId);

            return reports.FirstOrDefault() ?? new ConsumedReport();
        }

        /// <summary>
        /// Collects consumption reports for all packages under packageId, limited to customerItemId
        /// when that is not 0. Packages without a MicrosoftOnlineServices service, or without a
        /// rate card for their currency and country, produce nothing. Provider or report failures
        /// are logged per organization and skipped.
        /// </summary>
        public static List<ConsumedReport> GetAzureConsumedReports(int billingYear, int billingMonth, int billingPeriodStartDay, int packageId, int customerItemId = 0)
        {
            var reports = new List<ConsumedReport>();
            //get package
            var package = PackageController.GetPackage(packageId);
            //for all child packages + current package
            var selectedPacks = PackageController.GetPackagePackages(package.PackageId, true);
            if (selectedPacks.Count == 0)
            {
                // When the tree lists no packages, the root package itself is processed.
                selectedPacks = new List<PackageInfo> {package};
            }
            foreach (PackageInfo pack in selectedPacks)
            {
                //get user
                UserInfo user = PackageController.GetPackageOwner(pack.PackageId);
                //get user's full name
                string userName = user.FirstName + " " + user.LastName;
                // Joining the names with a space gives " " when both are empty, which
                // IsNullOrWhiteSpace catches, so the login name is used instead.
                if (string.IsNullOrWhiteSpace(userName))
                {
                    userName = user.UserName;
                }
                //get user's company name
                string companyName = user.CompanyName;
                int mosServiceId = PackageController.GetPackageServiceId(pack.PackageId, "MicrosoftOnlineServices");
                if (mosServiceId != 0)
                {
                    // get pbp
                    var pbp = MicrosoftOnlineServicesController.GetPartnerBillingProfileFromServiceSettings(pack.PackageId);
                    string currency = pbp.BillingCurrency;
                    string region = pbp.Country;

                    // Quota values are turned into text and parsed, so a quota that does not read
                    // as an integer throws here for the whole call.
                    int marginPercent = int.Parse(PackageController
                        .GetPackageQuota(pack.PackageId, "Mos.AzureMarginPercent")
                        .QuotaAllocatedValue.ToString());

                    int warningPercentage = int.Parse(PackageController
                        .GetPackageQuotaWithoutRefreshLicense(pack.PackageId, "Mos.AzureBudgetWarningPercentage")
                        .QuotaAllocatedValue.ToString());
                    int suspendPercentage = int.Parse(PackageController
                        .GetPackageQuotaWithoutRefreshLicense(pack.PackageId, "Mos.AzureBudgetSuspensionPercentage").
                        QuotaAllocatedValue.ToString());
                    // Automatic suspension is on only when the quota value is exactly 1.
                    bool automaticallySuspendSubscription = PackageController
                        .GetPackageQuotaWithoutRefreshLicense(pack.PackageId, "Mos.AutomaticallySuspendAzureSubscription")
                        .QuotaAllocatedValue == 1;

                    // The default budget comes from the second AzureBillingPolicy field of the
                    // root package's owner, not each child package's owner, and is 0 when absent.
                    int defaultBudget =
                        UserController.GetUserSettings(package.UserId, "AzurePolicy")
                            .GetIntArrayElementOrZero("AzureBillingPolicy", ';', 1);

                    //get provider
                    var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
                    //get azure rate card
                    var rateCards = new List<RateCard>();
                    // All rate cards are loaded, and the one matching this package's currency and
                    // country is picked.
                    ObjectUtils.FillCollectionFromDataSet(rateCards, Common.Singleton<AzureDataProvider>.Inst.GetAzureRateCards());
                    var rateCard = rateCards.FirstOrDefault(r => r.Currency == currency && r.Region == region);
                    if (rateCard != null)
                    {
                        // Read once per package so that every organization in it follows the same
                        // naming and extra-subscription rule.
                        var useAdditionalSubscriptions = UseAdditionalSubscriptions();
                        foreach (var organization in OrganizationController.GetOrganizations(pack.PackageId, true))
                        {
                            // A customerItemId of 0 means every organization in the package.
                            if (customerItemId != 0 && organization.Id != customerItemId) continue;

                            var o365Settings =
                                OrganizationController.GetOrganizationO365Settings(organization.Id);

                            if (o365Settings?.TenantId != null &&
                                o365Settings.OrganizationAzureSettings?.SubscriptionId != null)
                            {
                                // Query customer records
                                var customerId = o365Settings.TenantId.ToString();
                                // The upper-cased id is used for the provider call, in report
                                // names and in log text.
                                var subscriptionId = o365Settings.OrganizationAzureSettings.SubscriptionId.ToUpper();

                                try
                                {
                                    var subscription = mos.GetCustomerSubscription(customerId, subscriptionId);
                                    // With additional subscriptions on, every report name carries
                                    // its subscription id so that main and extra subscriptions can
                                    // be told apart.
                                    var organizationName = useAdditionalSubscriptions
                                        ? $"{organization.Name} (subscription: {subscriptionId})"
                                        : organization.Name;

                                    var organizationItemId = organization.Id;
                                    var report = GetConsumedReportForSubscription(billingYear, billingMonth, billingPeriodStartDay,
                                        organizationItemId,
                                        rateCard, marginPercent, organizationName, userName, companyName,
                                        subscription, o365Settings,
                                        defaultBudget, user, warningPercentage, suspendPercentage, automaticallySuspendSubscription,
                                        currency);
                                    reports.Add(report);

                                    if (useAdditionalSubscriptions)
                                    {
                                        // The closure reuses subscription, organizationName,
                                        // organizationItemId and report for each additional
                                        // subscription, so each report is built and added before
                                        // these are overwritten in the next pass.
                                        TaskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES",
                                            "GENERATE_CONSUMPTION_REPORT_FOR_ADDITIONAL_SUBSCRIPTIONS",
                                            () =>
                                            {
                                                AddOrUpdateAzureAdditionalSubscriptions(organizationItemId);
                                                using (var db = new EnterpriseServerContext())
                                                {
                                                    foreach (var subscriptionItem in
                                                        db.AzureAdditionalSubscriptions.Where(s => s.OrgItemId == organizationItemId))
                                                    {
                                                        var additionalSubscriptionId =
                                                            subscriptionItem.AdditionalSubscriptionId.ToString("D").ToUpper();
                                                        Utils.RepeatingRunAttempts(5, 10000,
                                                            () => subscription = mos.GetCustomerSubscription(customerId, additionalSubscriptionId));
                                                        organizationName = $"{organization.Name} (subscription: {additionalSubscriptionId})";
                                                        // Extra subscriptions are reported under their own
                                                        // OrgItemIdForAdditionalSubscription, matching where
                                                        // ProcessAzureUtilizationRecords stored their
                                                        // records. Budget and state still come from the main
                                                        // organization's o365Settings.
                                                        organizationItemId = subscriptionItem.OrgItemIdForAdditionalSubscription;

                                                        report = GetConsumedReportForSubscription(billingYear, billingMonth,
                                                            billingPeriodStartDay,
                                                            organizationItemId, rateCard, marginPercent,
                                                            organizationName,
                                                            userName,
                                                            companyName, subscription, o365Settings, defaultBudget,
                                                            user, warningPercentage, suspendPercentage,
                                                            automaticallySuspendSubscription, currency);
                                                        reports.Add(report);
                                                    }
                                                }
                                            });
                                    }
                                }
                                catch (Exception ex)
                                {
                                    TaskManager.WriteError(ex,
                                        $"OrganizationItemId: {organization.Id} customerId='{customerId}' subscriptionId='{subscriptionId}' ");
                                }

                                TaskManager.Write("GetConsumptionReports processed. Organization ItemId: " + organization.Id);
                            }
                        }
                    }
                }
            }
            return reports;
        }

        /// <summary>
        /// Reads the tenth AzureBillingPolicy field of user 1. Fewer than ten fields mean false,
        /// and bool.Parse throws on text other than true or false.
        /// </summary>
        public static bool UseAdditionalSubscriptions()
        {
            var userSettings = UserController.GetUserSettings(1, "AzurePolicy");
            var policyParts = userSettings.GetStringArray("AzureBillingPolicy", ';');
            return policyParts.Length > 9 && bool.Parse(policyParts[9]);
        }

        /// <summary>
        /// Loads the stored report for the organization and period, priced with rateCard, and
        /// stamps marginPercent on every rate. It then fills in names, subscription, budget,
        /// thresholds, state and notification fields. Budget falls back to defaultBudget when the
        /// organization has none. Failures are logged in a task of their own and rethrown.
        /// </summary>
        private static ConsumedReport GetConsumedReportForSubscription(int billingYear, int billingMonth, int billingPeriodStartDay,
            int organizationItemId, RateCard rateCard, int marginPercent, string organizationName, string userName, string companyName, Subscription subscription,
            HostedSolution.OrganizationO365Settings o365Settings,
            int defaultBudget, UserInfo user, int warningPercentage, int suspendPercentage,
            bool automaticallySuspendSubscription, string currency)
        {
            try
            {
                var report = Common.Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(organizationItemId, rateCard.Id,
                    billingYear, billingMonth, billingPeriodStartDay);

                foreach (var reportItem in report.ReportItems)
                {
                    foreach (var rateWithMaxValue in reportItem.RatesWithMaxValue)
                    {
                        rateWithMaxValue.MarginPercent = marginPercent;
                    }
                }

                report.OrganizationName = organizationName;
                report.CustomerName = userName;
                report.CompanyName = companyName;
                report.SubscriptionId = subscription.Id;
                report.SubscriptionFriendlyName = subscription.FriendlyName;
                report.Budget = o365Settings.OrganizationAzureSettings.Budget ?? defaultBudget;
                report.EmailForNotifications = user.Email;
                report.WarningPercentage = warningPercentage;
                report.SuspendPercentage = suspendPercentage;
                report.AutomaticallySuspendSubscription = automaticallySuspendSubscription;
                report.SubscriptionState = o365Settings.OrganizationAzureSettings.MosSubscriptionState;
                report.Currency = currency;

                report.CustomerEmail = o365Settings.EmailAddressesToNotify;
                report.NeedSendReportToCustomer = o365Settings.OrganizationAzureSettings.SendConsumptionReport;

                return report;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CONSUMPTION_REPORT");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Adds margins to month-to-date values position by position: values 10 and 20 with margins
        /// 1 and 2 give 11 and 22. MonthToDateMargins must be at least as long as
        /// MonthToDateValues.
        /// </summary>
        internal static IEnumerable<double> GetExtCostMarginsValues(BurnRateData burnRateData)
        {
            var result = new List<double>();
            for (var i = 0; i < burnRateData.MonthToDateValues.Count; i++)
            {
                result.Add(burnRateData.MonthToDateValues[i] + burnRateData.MonthToDateMargins[i]);
            }

            return result;
        }

        /// <summary>
        /// The same position-by-position sum, applied to forecast values and forecast margins.
        /// </summary>
        internal static IEnumerable<double> GetForecastExtCostMarginsValues(BurnRateData burnRateData)
        {
            var result = new List<double>();
            for (var i = 0; i < burnRateData.ForecastValues.Count; i++)
            {
                result.Add(burnRateData.ForecastValues[i] + burnRateData.ForecastMargins[i]);
            }

            return result;
        }

        /// <summary>
        /// Reads the first AzureBillingPolicy field as the billing period start day. Any failure,
        /// such as missing settings or non-numeric text, leaves the default of 1.
        /// </summary>
        internal static int GetAzureBillingPeriodStartDay(int userId)
        {
            int result = 1;
            try
            {
                var userSettings = UserController.GetUserSettings(userId, "AzurePolicy");
                var policyParts = userSettings["AzureBillingPolicy"].Split(';');
                result = int.Parse(policyParts[0]);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Writes the consumption workbook to directory/file in the package's file space, creating
        /// the folder and file first and appending the bytes in one chunk. It does not apply the
        /// administrator check that GenerateConsumptionReportData performs.
        /// </summary>
        public static void GenerateConsumptionReportFile(int itemId, int packageId, string directory, string file,
            int billingYear, int billingMonth, bool isAdminFormat)
        {
            var result = GenerateConsumptionReportDataInternal(itemId, packageId, billingYear, billingMonth,
                isAdminFormat);
            FilesController.CreateFolder(packageId, directory);
            var fileFullName = Path.Combine(directory, file);
            FilesController.CreateFile(packageId, fileFullName);
            FilesController.AppendFileBinaryChunk(packageId, fileFullName, result);
        }

        /// <summary>
        /// Only users whose effective account has the Administrator role get the report bytes;
        /// others get an exception.
        /// </summary>
        public static byte[] GenerateConsumptionReportData(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
        {
            if (UserController.GetUser(SecurityContext.User.EffectiveUserId).Role != UserRole.Administrator)
            {
                throw new Exception("Only serveradmin has access.");
            }

            return GenerateConsumptionReportDataInternal(itemId, packageId, billingYear, billingMonth, isAdminFormat);
        }

        /// <summary>
        /// Takes the billing start day from the package owner's first AzureBillingPolicy field,
        /// treating 0 (missing or zero) as 1, and returns the workbook as a byte array.
        /// </summary>
        private static byte[] GenerateConsumptionReportDataInternal(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
        {
            var adminUserId = PackageController.GetPackage(packageId).UserId;
            var userSettings = UserController.GetUserSettings(adminUserId, "AzurePolicy");
            var billingPeriodStartDay = userSettings.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 0);
            if (billingPeriodStartDay == 0)
            {
                billingPeriodStartDay = 1;
            }

            var result = GetOrganizationsAzureConsumedReportExcelData(packageId, itemId,
                billingYear, billingMonth, billingPeriodStartDay, isAdminFormat).ToArray();
            return result;
        }

        /// <summary>
        /// Pushes the organization's stored budget to the provider when it differs from the
        /// provider's value by at least 0.01. For example, 100.00 against 100.004 is left alone,
        /// while 100 against 150 is updated and reported in InfoMessages. Organizations without a
        /// tenant or a budget are left untouched. Errors are added to the result by message and
        /// logged.
        /// </summary>
        public static ResultObject SyncAzureCustomerBudget(int itemId)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_AZURE_CUSTOMER_BUDGET");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new ApplicationException("Organization not found");
                }

                int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
                var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);

                if (o365Settings.TenantId != null &&
                    o365Settings.OrganizationAzureSettings?.Budget != null)
                {
                    var csOrgBudget = (decimal)o365Settings.OrganizationAzureSettings.Budget;

                    var csPackageMarginPercent = int.Parse(PackageController
                        .GetPackageQuota(organization.PackageId, "Mos.AzureMarginPercent")
                        .QuotaAllocatedValue.ToString());

                    decimal oldCspValue = mos.GetCustomerBudget(o365Settings.TenantId.Value);
                    decimal newCspValue = csOrgBudget;
                    var message = string.Format("Azure budget for Org '{0}': oldValue {1:F} new value {2:F}",
                        organization.DistinguishedName, oldCspValue, newCspValue);
                    TaskManager.Write(message);
                    if (Math.Abs(oldCspValue - newCspValue) >= 0.01m)
                    {
                        message = string.Format("Azure budget for Org '{0}' was changed from {1:F} to {2:F}",
                            organization.DistinguishedName, oldCspValue, newCspValue);
                        TaskManager.Write(message);
                        result.InfoMessages.Add(message);
                        mos.SetCustomerBudget(o365Settings.TenantId.Value, newCspValue);
                    }
                }
            }
            catch (Exception ex)
            {
                result.AddError(ex.Message, null);
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }

            return result;
        }

        /// <summary>
        /// Returns the latest stored usage end time, in local time, for one organization, or for
        /// all organizations when itemId is 0. The cast to DateTime? makes Max return null on an
        /// empty set instead of throwing.
        /// </summary>
        public static DateTime? GetAzureUtilizationRecordsLastTime(int itemId)
        {
            using (var db = new EnterpriseServerContext())
            {
                var lastTime = db.AzureUtilizationRecords
                    .Where(u => itemId == 0 || u.OrganizationItemId == itemId)
                    .Max(record => (DateTime?)record.UsageEndTimeUtc)?
                    .ToLocalTime();
                return lastTime;
            }
        }

        /// <summary>
        /// Returns the id of the package owner's first e-commerce subscription with the
        /// Mos.EnableAzureSubscriptions quota enabled, or 0 when there is none; callers treat 0 as
        /// no subscription.
        /// </summary>
        public static int GetEcSubscriptionIdForOrganization(int organizationItemId)
        {
            var package = PackageController.GetPackage(OrganizationController.GetOrganization(organizationItemId).PackageId);
            var subscription = Common.Singleton<EcommerceDataProvider>.Inst
                .GetEcSubscriptionsWithEnabledBooleanQuota(package.UserId, package.PackageId, "Mos.EnableAzureSubscriptions")
                .FirstOrDefault();
            // The null-conditional with ?? turns a missing subscription into 0.
            return subscription?.Id ?? 0;
        }

        /// <summary>
        /// Stores the earliest usage time to bill for every organization in the package that has a
        /// tenant and Azure settings. PrepareDataForCreateInvoices passes this value on so that
        /// earlier records are excluded.
        /// </summary>
        public static void SetMinAzureBillingDate(int packageId, DateTime minAzureBillingDate)
        {
            foreach (var organization in OrganizationController.GetOrganizations(packageId, true))
            {
                var o365Settings = OrganizationController.GetOrganizationO365Settings(organization.Id);
                if (o365Settings != null)
                {
                    if (o365Settings.TenantId != null &&
                        o365Settings.OrganizationAzureSettings != null)
                    {
                        o365Settings.OrganizationAzureSettings.MinUsageStartTime = minAzureBillingDate;
                        OrganizationController.UpdateOrganizationO365Settings(organization.Id, o365Settings);
                    }
                }
            }
        }

        /// <summary>
        /// Creates Azure invoices for all packages under packageId, grouped by owning user so that
        /// each user's organizations share one credit check. Returns the created invoices keyed by
        /// organization. A failure for one user is logged, and the next user is processed.
        /// </summary>
        public static Dictionary<Organization, List<AzureEcInvoice>> CreateECommerceInvoices(int packageId, bool forAzurePlan)
        {
            var dict = new Dictionary<Organization, List<AzureEcInvoice>>();

            foreach (var keyValuePair in PackageController.GetPackagePackages(packageId, true)
                .GroupBy(packageInfo => packageInfo.UserId)
                .Select(infos => new {UserId = infos.Key, Packages = infos}))
            {
                var userInfo = UserController.GetUser(keyValuePair.UserId);
                var inputDataForInvoicesCalck = new List<InitialDataForInvoicesCalc>();
                // Holds the last package that contributed an organization. Its
                // Mos.AzureCreditInterval quota is used for the user's credit check, and it stays
                // 0 when nothing qualified.
                var newPackageIdForParrent = 0;

                foreach (var package in keyValuePair.Packages)
                {
                    int mosServiceId = PackageController.GetPackageServiceId(package.PackageId,
                        "MicrosoftOnlineServices");
                    if (mosServiceId == 0)
                    {
                        continue;
                    }

                    var pbp = MicrosoftOnlineServicesController.GetPartnerBillingProfileFromServiceSettings(package.PackageId);
                    string currency = pbp.BillingCurrency;
                    string region = pbp.Country;

                    // get rate card
                    var rateCards = new List<RateCard>();
                    // For classic billing a package needs a rate card for its currency and
                    // country. Azure plan billing proceeds without one.
                    ObjectUtils.FillCollectionFromDataSet(rateCards, Common.Singleton<AzureDataProvider>.Inst.GetAzureRateCards());
                    var rateCard = rateCards.FirstOrDefault(r => r.Currency == currency && r.Region == region);

                    var marginPercent = PackageController.GetPackageQuota(package.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue;

                    if (rateCard == null && !forAzurePlan)
                    {
                        continue;
                    }

                    foreach (var organization in OrganizationController.GetOrganizations(package.PackageId, true))
                    {
                        var o365Settings = OrganizationController.GetOrganizationO365Settings(organization.Id);

                        if (o365Settings?.TenantId == null ||
                            o365Settings.OrganizationAzureSettings?.SubscriptionId == null)
                        {
                            continue;
                        }

                        // Organizations without an e-commerce subscription are skipped with a
                        // warning, because invoices are created against that subscription.
                        var subscriptionId = GetEcSubscriptionIdForOrganization(organization.Id);
                        if (subscriptionId == 0)
                        {
                            TaskManager.WriteWarning($"Organization '{organization.Name}' is missed because has no CYNEDEX Subscription.");
                            continue;
                        }

                        newPackageIdForParrent = package.PackageId;

                        // RateCardId is 0 when no rate card was found, which only gets this far
                        // for Azure plan billing.
                        inputDataForInvoicesCalck.Add(new InitialDataForInvoicesCalc
                        {
                            OrganizationItemId = organization.Id,
                            Currency = currency,
                            MarginPercent = marginPercent,
                            RateCardId = rateCard?.Id ?? 0
                        });
                    }
                }

                try
                {
                    // Results are grouped by the Organization object returned with each invoice,
                    // and every invoice id is loaded back as a full AzureEcInvoice.
                    foreach (var newInvoiceForOrgGroup in CreateECommerceInvoices(userInfo.Id, newPackageIdForParrent, inputDataForInvoicesCalck, forAzurePlan).GroupBy(invoiceResult => invoiceResult.Organization, invoiceResult => invoiceResult))
                    {
                        dict[newInvoiceForOrgGroup.Key] = newInvoiceForOrgGroup
                            .Select(resultForOrg => Common.Singleton<AzureDataProvider>.Inst.GetAzureEcInvoice((int)resultForOrg.InvoiceId))
                            .ToList();
                    }
                }
                catch (Exception ex)
                {
                    TaskManager.WriteError(ex, $"UserId: {keyValuePair.UserId}");
                }
                // dict accumulates across users, so the count logged is the total number of
                // organizations so far.
                TaskManager.Write(
                    $"CreateECommerceInvoices processed. " +
                    $"UserId: {userInfo.UserId}. " +
                    $"Number of processed Organizations: {dict.Count}");
            }

            return dict;
        }

        /// <summary>
        /// Wraps invoice creation in its own task, reading the user's billing period start day
        /// first. Errors are logged and rethrown.
        /// </summary>
        private static List<CreateInvoiceResult> CreateECommerceInvoices(int userId, int packageId, List<InitialDataForInvoicesCalc> inputDataForInvoicesCalc, bool forAzurePlan)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_ECOMMERCE_INVOICES");
            List<CreateInvoiceResult> newInvoices;
            try
            {
                int billingPeriodStartDay = GetAzureBillingPeriodStartDay(userId);
                
                newInvoices = CreateECommerceInvoicesInternal(userId, packageId, billingPeriodStartDay, inputDataForInvoicesCalc, forAzurePlan);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }

            return newInvoices;
        }

        /// <summary>
        /// Intermediate result for one organization and billing period: the period start, the
        /// amount to invoice, the records it covers and the invoice items.
        /// </summary>
        private class MiddleDataForInvoicesCalc
        {
            public DateTime Period { get; set; }
            public decimal Amount { get; set; }
            public List<UtilizationRecord> NotInvoicedRecords { get; set; }
            public List<AzureEcInvoiceItem> InvoiceItems { get; set; }
            public int OrganizationItemId { get; set; }
        }

        /// <summary>
        /// Per-organization input gathered before invoicing: the currency, margin and rate card to
        /// price with.
        /// </summary>
        private struct InitialDataForInvoicesCalc
        {
            public int OrganizationItemId;
            public string Currency;
            public int MarginPercent;
            public int RateCardId;
        }

        /// <summary>
        /// Pairs a created invoice id with its organization.
        /// </summary>
        private struct CreateInvoiceResult
        {
            public Organization Organization;
            public decimal InvoiceId;
        }

        /// <summary>
        /// Creates the invoices for one user in two passes. A first pass over all organizations,
        /// without a unit of work, sums every pending amount for the credit check. Each
        /// organization is then recomputed and invoiced inside its own repeatable-read unit of
        /// work, committed on success, and rolled back and rethrown on failure.
        /// </summary>
        private static List<CreateInvoiceResult> CreateECommerceInvoicesInternal(int userId, int packageId,
            int billingPeriodStartDay, List<InitialDataForInvoicesCalc> inputDataForInvoicesCalc, bool forAzurePlan)
        {
            var listForEcInvoicesCreation = new List<CreateInvoiceResult>();
            
            // This first pass only sums amounts; nothing from it is saved.
            var allInvoiceItems = PrepareDataForCreateInvoices(null, inputDataForInvoicesCalc, billingPeriodStartDay, forAzurePlan);

            var totalInvoicesAmountForCustomer = allInvoiceItems.Sum(r => r.Amount);

            // The package quota gives the credit interval unless the user's Azure policy sets a
            // positive one, which takes precedence.
            decimal creditInterval = PackageController
                .GetPackageQuotaWithoutRefreshLicense(packageId, "Mos.AzureCreditInterval")
                .QuotaAllocatedValue;
            var azurePolicyParameters = AzurePolicyParameters.Inst(userId);
            var userCreditInterval = azurePolicyParameters.AzureCreditInterval;
            if (userCreditInterval > 0)
            {
                creditInterval = userCreditInterval;
            }

            TaskManager.Write(
                $"packageId={packageId}, creditInterval={creditInterval}, totalInvoicesAmountForCustomer={totalInvoicesAmountForCustomer}");

            foreach (var inputData in inputDataForInvoicesCalc)
            {
                var organization = OrganizationController.GetOrganization(inputData.OrganizationItemId, false);

                var azureAddonSubscriptionId = GetEcSubscriptionIdForOrganization(organization.Id);

                TaskManager.Write($"organization.Id={organization.Id}, azureAddonSubscriptionId={azureAddonSubscriptionId}");
                // Each organization gets its own unit of work, so a failure rolls back only that
                // organization's invoices before the exception leaves the loop.
                using (var unitOfWork = new Data.UnitOfWork(IsolationLevel.RepeatableRead))
                {
                    try
                    {
                        //prepare data for creating invoices
                        var invoicesInitialData = PrepareDataForCreateInvoices(unitOfWork,
                            new List<InitialDataForInvoicesCalc> { inputData }, billingPeriodStartDay, forAzurePlan);

                        // With a credit interval, every pending period is invoiced, including the
                        // latest, but only when the customer's total reaches the interval. With an
                        // interval of 100, a total of 80 creates nothing and a total of 120
                        // invoices all periods.
                        if (creditInterval != 0)
                        {
                            if (totalInvoicesAmountForCustomer >= creditInterval)
                            {
                                //Create all invoices
                                foreach (var invoice in invoicesInitialData)
                                {
                                    // The comment text is the organization name, a comma and the
                                    // period as yyyy-MMM. GetAzureInvoice reads the billing period
                                    // back from after the last comma.
                                    var id = Common.Singleton<AzureDataProvider>.Inst.CreateEcInvoice(userId, inputData.OrganizationItemId, invoice.Amount, invoice.InvoiceItems, inputData.Currency,
                                        $"{organization.Name}, {invoice.Period:yyyy-MMM}", invoice.NotInvoicedRecords, unitOfWork, azureAddonSubscriptionId, forAzurePlan);
                                    listForEcInvoicesCreation.Add(new CreateInvoiceResult { InvoiceId = id, Organization = organization });
                                }
                            }
                        }
                        else //the behavior without credit check
                        {
                            // Without a credit interval the last entry is held back, which is the
                            // latest period given the ascending grouping order. Three periods
                            // create two invoices; one or zero periods create none.
                            for (int i = invoicesInitialData.Count - 1, j = 0; j < i; j++)
                            {
                                //Except latest invoices
                                var id = Common.Singleton<AzureDataProvider>.Inst.CreateEcInvoice(userId, inputData.OrganizationItemId, invoicesInitialData[j].Amount, invoicesInitialData[j].InvoiceItems, inputData.Currency,
                                    $"{organization.Name}, {invoicesInitialData[j].Period:yyyy-MMM}", invoicesInitialData[j].NotInvoicedRecords, unitOfWork, azureAddonSubscriptionId, forAzurePlan);
                                listForEcInvoicesCreation.Add(new CreateInvoiceResult { InvoiceId = id, Organization = organization });
                            }
                        }

                        // The commit also runs when no invoice was created.
                        unitOfWork.Commit();
                    }
                    catch (Exception)
                    {
                        unitOfWork.Rollback();
                        throw;
                    }
                }
            }

            return listForEcInvoicesCreation;
        }

        /// <summary>
        /// Turns each organization's uninvoiced records into one entry per billing period. Classic
        /// subscriptions are priced from the consumption report minus earlier invoice items; Azure
        /// plan records are priced from their own billing totals. unitOfWork may be null for the
        /// pass that only computes totals.
        /// </summary>
        private static List<MiddleDataForInvoicesCalc> PrepareDataForCreateInvoices(Data.UnitOfWork unitOfWork,
            List<InitialDataForInvoicesCalc> inputDataForInvoicesCalc, int billingPeriodStartDay, bool forAzurePlan)
        {
            var listForInvoiceCreation = new List<MiddleDataForInvoicesCalc>();

            foreach (var inputData in inputDataForInvoicesCalc)
            {

                // The organization must have Azure settings. MinUsageStartTime is optional and is
                // converted to UTC for the record queries.
                var minUsageStartTimeUtc = OrganizationController.GetOrganizationO365Settings(inputData.OrganizationItemId)
                    .OrganizationAzureSettings.MinUsageStartTime?.ToUniversalTime();

                if (!forAzurePlan)
                {
                    // Classic records are grouped by billing period, and each period is priced
                    // from the consumption report for that period's year and month.
                    var groupedRecordsByPeriod = GroupAzureUtilizationRecordsByPeriods(
                        Common.Singleton<AzureDataProvider>.Inst.GetAzureUtilizationRecordsNotInvoiced(
                            inputData.OrganizationItemId, unitOfWork, minUsageStartTimeUtc), billingPeriodStartDay);
                    foreach (var kvp in groupedRecordsByPeriod)
                    {
                        var period = kvp.Key;
                        var notInvoicedRecordsForPeriod = kvp.Value;

                        // The consumption report is requested with forAzurePlan false on this
                        // classic path.
                        var newInvoiceItems =
                            CalcNewInvoiceItemsWithUsingConsumptionReport(unitOfWork, billingPeriodStartDay, false, inputData, period, minUsageStartTimeUtc);
                        AddInvoicesDataToMiddleResult(newInvoiceItems, listForInvoiceCreation, period, notInvoicedRecordsForPeriod, inputData);
                    }
                    continue;
                }

                var groupedAzurePlanRecordsByPeriod = GroupAzurePlanUtilizationRecordsByPeriods(
                    Common.Singleton<AzureDataProvider>.Inst.GetAzurePlanUtilizationRecordsNotInvoiced(
                            inputData.OrganizationItemId, unitOfWork, minUsageStartTimeUtc), billingPeriodStartDay);
                foreach (var kvp in groupedAzurePlanRecordsByPeriod)
                {
                    var period = kvp.Key;
                    var notInvoicedRecordsUtilizationRecordsForPeriod = kvp.Value;

                    var newInvoiceItemsAzurePlan =
                        CalcNewInvoiceItemsUsingUtilizationRecords(notInvoicedRecordsUtilizationRecordsForPeriod);
                    // Azure plan records are passed on as base UtilizationRecord values so that
                    // both paths share MiddleDataForInvoicesCalc.
                    AddInvoicesDataToMiddleResult(newInvoiceItemsAzurePlan, listForInvoiceCreation, period, notInvoicedRecordsUtilizationRecordsForPeriod.Select(r => r as UtilizationRecord).ToList(), inputData);
                }
            }
            return listForInvoiceCreation;
        }

        /// <summary>
        /// Appends one period entry whose amount is the sum of the items' rounded costs, so the
        /// credit check and the invoice total use the same figures.
        /// </summary>
        private static void AddInvoicesDataToMiddleResult(List<AzureEcInvoiceItem> newInvoiceItems,
            List<MiddleDataForInvoicesCalc> middleDataForInvoicesCalc, DateTime period,
            List<UtilizationRecord> notInvoicedRecordsForPeriod, InitialDataForInvoicesCalc organizationDataForCalc)
        {
            var newInvoicesTotalPrice = newInvoiceItems.Sum(i => i.CostRounded);
            middleDataForInvoicesCalc.Add(new MiddleDataForInvoicesCalc
            {
                Period = period,
                Amount = newInvoicesTotalPrice,
                NotInvoicedRecords = notInvoicedRecordsForPeriod,
                InvoiceItems = newInvoiceItems,
                OrganizationItemId = organizationDataForCalc.OrganizationItemId
            });
        }

        /// <summary>
        /// Reads the period's consumption report with the organization's margin applied, together
        /// with the invoice items already issued for the period, then nets them so that only usage
        /// not yet billed remains.
        /// </summary>
        private static List<AzureEcInvoiceItem> CalcNewInvoiceItemsWithUsingConsumptionReport(Data.UnitOfWork unitOfWork, int billingPeriodStartDay, bool forAzurePlan,
            InitialDataForInvoicesCalc dataForCalc, DateTime period, DateTime? minUsageStartTimeUtc)
        {
            //Get Consumed Report For Current Month From DB 
            var consumedReport = Common.Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(dataForCalc.OrganizationItemId,
                                dataForCalc.RateCardId, period.Year, period.Month, billingPeriodStartDay, marginPercent: dataForCalc.MarginPercent, unitOfWork: unitOfWork, minUsageStartTimeUtc: minUsageStartTimeUtc, forAzurePlan: forAzurePlan);

            var consumedReportTotalAmountWithMargin = consumedReport.ReportItems.Sum(i => i.ExternalPriceRounded);

            //get invoice items earlier added for current period
            var existingInvoiceItemsForPeriod = Common.Singleton<AzureDataProvider>.Inst.GetInvoiceItemsForPeriod(dataForCalc.OrganizationItemId,
                period.Year, period.Month, billingPeriodStartDay, unitOfWork, minUsageStartTimeUtc, forAzurePlan);

            //newInvoiceItems = Consumed report - invoice items earlier added for period
            return CalcNewInvoiceItemsUsingConsumptionReport(consumedReport, existingInvoiceItemsForPeriod);
        }

        /// <summary>
        /// Nets the report against earlier invoice items per resource: report items count positive
        /// and earlier items negative, grouped by lower-cased resource id and URI. If a resource's
        /// report shows 12.50 and 10.00 was already invoiced, the new item costs 2.50. Resources
        /// that net to exactly 0 are dropped, and a negative sum remains when more was invoiced
        /// than the report shows.
        /// </summary>
        private static List<AzureEcInvoiceItem> CalcNewInvoiceItemsUsingConsumptionReport(ConsumedReport consumptionReport,
            List<AzureEcInvoiceItem> existingInvoiceItemsForPeriod)
        {
            // GroupBy keeps elements in sequence order with report items first. So Last() takes
            // names and unit from an earlier invoice item when the resource was billed before,
            // otherwise from the report. The start time is the latest one, and earlier items
            // contribute their end time as their start.
            return consumptionReport.ReportItems.Select(
                    item =>
                        new AzureEcInvoiceItem
                        {
                            ResourceId = item.ResourceId.ToLower(),
                            ResourceUri = item.ResourceUri.ToLower(),
                            ResourceCategory = item.ResourceCategory ?? String.Empty, // Without IIF
                            ResourceSubcategory = item.ResourceSubcategory ?? String.Empty, // Without IIF
                            ResourceName = item.ResourceName ?? String.Empty, // Without IIF
                            Unit = item.Unit,
                            Currency = item.Currency,
                            ConsumedBillable = item.Billable,
                            CostRounded = item.ExternalPriceRounded,
                            StartDateTime = item.StartDateTime,
                            EndDateTime = item.EndDateTime
                        })
                .Union(
                    existingInvoiceItemsForPeriod.Select(item => new AzureEcInvoiceItem
                    {
                        ResourceId = item.ResourceId.ToLower(),
                        ResourceUri = item.ResourceUri.ToLower(),
                        ResourceCategory = item.ResourceCategory,
                        ResourceSubcategory = item.ResourceSubcategory,
                        ResourceName = item.ResourceName,
                        Unit = item.Unit,
                        Currency = item.Currency,
                        ConsumedBillable = -item.ConsumedBillable,
                        CostRounded = -item.CostRounded,
                        StartDateTime = item.EndDateTime,
                        EndDateTime = item.EndDateTime
                    }))
                .GroupBy(item => new
                {
                    item.ResourceId,
                    item.ResourceUri
                })
                .Select(items => new AzureEcInvoiceItem
                {
                    ResourceId = items.Key.ResourceId,
                    ResourceUri = items.Key.ResourceUri,
                    ResourceCategory = items.Last().ResourceCategory,
                    ResourceSubcategory = items.Last().ResourceSubcategory,
                    ResourceName = items.Last().ResourceName,
                    Unit = items.Last().Unit,
                    Currency = items.Last().Currency,
                    ConsumedBillable = items.Sum(item => item.ConsumedBillable),
                    CostRounded = items.Sum(item => item.CostRounded),
                    StartDateTime = items.Max(item => item.StartDateTime),
                    EndDateTime = items.Max(item => item.EndDateTime)
                })
                .Where(item => item.CostRounded != 0m)
                .ToList();
        }

        /// <summary>
        /// Sums Azure plan records per lower-cased resource id and URI. Quantity and billing total
        /// are added up, and the time span runs from the earliest start to the latest end. Groups
        /// with a zero total are dropped.
        /// </summary>
        private static List<AzureEcInvoiceItem> CalcNewInvoiceItemsUsingUtilizationRecords(
            IEnumerable<UtilizationRecordAzurePlan> notInvoicedUtilizationRecords)
        {
            return notInvoicedUtilizationRecords.Select(
                    item =>
                        new AzureEcInvoiceItem
                        {
                            ResourceId = item.ResourceId.ToLower(),
                            ResourceUri = item.ResourceUri.ToLower(),
                            ResourceCategory = item.ResourceCategory,
                            ResourceSubcategory = item.ResourceSubcategory,
                            ResourceName = item.ResourceName,
                            Unit = item.Unit,
                            Currency = item.Currency,
                            ConsumedBillable = item.Quantity,
                            CostRounded = (decimal) item.BillingTotal,
                            StartDateTime = item.UsageStartTimeUtc,
                            EndDateTime = item.UsageEndTimeUtc
                        })
                .GroupBy(item => new
                {
                    item.ResourceId,
                    item.ResourceUri
                })
                .Select(items => new AzureEcInvoiceItem
                {
                    ResourceId = items.Key.ResourceId,
                    ResourceUri = items.Key.ResourceUri,
                    ResourceCategory = items.Last().ResourceCategory,
                    ResourceSubcategory = items.Last().ResourceSubcategory,
                    ResourceName = items.Last().ResourceName,
                    Unit = items.Last().Unit,
                    Currency = items.Last().Currency,
                    ConsumedBillable = items.Sum(item => item.ConsumedBillable),
                    CostRounded = items.Sum(item => item.CostRounded),
                    StartDateTime = items.Min(item => item.StartDateTime),
                    EndDateTime = items.Max(item => item.EndDateTime)
                })
                .Where(item => item.CostRounded != 0m)
                .ToList();
        }

        /// <summary>
        /// Sorts records by local start time and buckets them by billing period start. ToLookup
        /// keeps that order, so each period's list is chronological and periods are added in
        /// ascending order.
        /// </summary>
        public static Dictionary<DateTime, List<UtilizationRecord>> GroupAzureUtilizationRecordsByPeriods(
            List<UtilizationRecord> utilizationRecords, int billingPeriodStartDay)
        {
            return utilizationRecords
                .OrderBy(record => record.UsageStartTimeUtc.ConvertToLocal())
                .ToLookup(record => GetBillingPeriodForDate(record.UsageStartTimeUtc.ConvertToLocal(), billingPeriodStartDay), record => record)
                .ToDictionary(records => records.Key, records => records.ToList());
        }

        /// <summary>
        /// The same grouping, applied to Azure plan records.
        /// </summary>
        public static Dictionary<DateTime, List<UtilizationRecordAzurePlan>> GroupAzurePlanUtilizationRecordsByPeriods(
            List<UtilizationRecordAzurePlan> utilizationRecords, int billingPeriodStartDay)
        {
            return utilizationRecords
                .OrderBy(record => record.UsageStartTimeUtc.ConvertToLocal())
                .ToLookup(record => GetBillingPeriodForDate(record.UsageStartTimeUtc.ConvertToLocal(), billingPeriodStartDay), record => record)
                .ToDictionary(records => records.Key, records => records.ToList());
        }

        /// <summary>
        /// Maps a local date to the first of the month its billing period began in. With start day
        /// 15, day 20 of a month maps to the first of that month and day 10 to the first of the
        /// previous month; in January the step back lands in December of the previous year. A start
        /// day of 1 keeps every date in its own month.
        /// </summary>
        private static DateTime GetBillingPeriodForDate(DateTime dateTime, int billingPeriodStartDay)
        {
            if (dateTime.Day >= billingPeriodStartDay)
            {
                return new DateTime(dateTime.Year, dateTime.Month, 1);
            }

            dateTime = dateTime.AddMonths(-1);
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        /// <summary>
        /// Returns a sample PDF from DemoPdfGenerator.
        /// </summary>
        public static byte[] GetDemoPdfDocument()
        {
            var pdfGenerator = new DemoPdfGenerator();
            return pdfGenerator.GenerateDocument();
        }

        /// <summary>
        /// Builds a printable invoice from a stored Azure e-commerce invoice. BillingPeriod is the
        /// text after the last comma of the invoice comment, which CreateECommerceInvoicesInternal
        /// writes as name, comma and period, so it keeps the leading space. Only items with a
        /// positive cost are shown, with quantities rounded to 6 decimals.
        /// </summary>
        public static Invoice GetAzureInvoice(int invoiceId, int userId)
        {
            var azureEcInvoiceId = Common.Singleton<AzureDataProvider>.Inst.GetAzureEcInvoiceIdForInvoiceId(invoiceId);
            var customer = UserController.GetUser(userId);
            var azureInvoice = Common.Singleton<AzureDataProvider>.Inst.GetAzureEcInvoice(azureEcInvoiceId);

            return new Invoice
            {
                IsAzureInvoice = true,
                InvoiceMessage = UserController.GetUserSettings(userId, "SettingsEcommercePolicy")["InvoiceMessage"],
                BillingPeriod = azureInvoice.Comment.Split(',').Last(),
                Customer = customer,
                Currency = azureInvoice.Currency,
                Date = azureInvoice.AddingTime.Date,
                Number = "Azure-" + invoiceId,
                ShowUnitColumn = true,
                Items = azureInvoice.Items.Where(i => i.CostRounded > 0).Select(i => new InvoiceItem
                {
                    Unit = i.Unit,
                    Name = i.ResourceCategory + "/" + i.ResourceSubcategory,
                    StartDateTime = i.StartDateTime,
                    EndDateTime = i.EndDateTime,
                    Description = azureInvoice.Comment + ": " + i.ResourceName + "/" + i.ResourceGroup + "/" + i.Resource,
                    Quantity = (decimal)Math.Round(i.ConsumedBillable, 6),
                    Amount = i.CostRounded,
                    Price = (decimal)i.Rate,
                }).ToList()
            };
        }

        /// <summary>
        /// Creates an Azure AD Domain Service through the provider. A missing organization is
        /// reported in the result; provider errors are logged and rethrown, and finally still
        /// closes the task.
        /// </summary>
        public static ResultObject CreateAzureADDomainService(int itemId, string azureLocation,
            string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace,
            string domainServiceSubnetName, string workloadSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            ResultObject result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_ADDomainService");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
                var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
                mos.CreateAzureADDomainService(o365Settings, azureLocation, managedDomain, resourceGroupName,
                    virtualNetworkName, virtualNetworkAddressSpace, domainServiceSubnetName, workloadSubnetName,
                    domainServiceSubnetAddressRange, workloadSubnetAddressRange);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_CREATE_AZURE_ADDomainService", ex);
                TaskManager.WriteError(ex);
                throw;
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
        /// Returns the domain service resource, or null after logging an error.
        /// </summary>
        public static AzureResource GetAzureADDomainService(int itemId)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                return mos.GetAzureADDomainService(o365Settings);
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ADDomainService");
                WriteErrorAndCompleteTask(ex1);
            }

            return null;
        }

        /// <summary>
        /// Resolves the provider for the organization's package and returns its O365 settings,
        /// handing the provider back through mos; a missing organization throws
        /// ApplicationException. The Azure resource methods below use this shared setup.
        /// </summary>
        internal static HostedSolution.OrganizationO365Settings CreateMicrosoftOnlineService(int itemId, out MicrosoftOnline.MicrosoftOnlineServices mos)
        {
            var organization = (ServiceProviderItem)OrganizationController.GetOrganization(itemId);
            if (organization == null)
            {
                throw new ApplicationException("Organization not found");
            }

            int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
            var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
            mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
            return o365Settings;
        }

        /// <summary>
        /// Removes the domain service, optionally together with its virtual network and resource
        /// group. Errors are recorded in the result rather than thrown.
        /// </summary>
        public static ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup)
        {
            ResultObject result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REMOVE_AZURE_ADDomainService");
            try
            {
                var organization = OrganizationController.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
                var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
                mos.RemoveAzureADDomainService(o365Settings, removeVirtualNetwotkAndResourceGroup);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_AZURE_ADDomainService", ex);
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
        /// Returns the locations supported for the domain service, or an empty array after logging
        /// an error.
        /// </summary>
        public static AzureLocation[] GetAzureDomainServiceLocations(int itemId)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                return mos.GetAzureDomainServiceLocations(o365Settings);
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_DOMAINSERVICE_LOCATIONS");
                WriteErrorAndCompleteTask(ex1);
            }

            return new AzureLocation[0];
        }

        /// <summary>
        /// Returns locations for a resource type. A positive itemId uses that organization;
        /// otherwise the first organization of user 1 with a tenant and an Azure subscription is
        /// used. An empty array is returned if none exists or an error occurs.
        /// </summary>
        public static AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace, string resourceTypeName)
        {
            try
            {
                if (itemId > 0)
                {
                    HostedSolution.OrganizationO365Settings o365Settings;
                    MicrosoftOnline.MicrosoftOnlineServices mos;
                    o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                    return mos.GetAzureLocationsForResourceType(o365Settings, providerNameSpace, resourceTypeName);
                }

                var result = CallFunctionForFirstOrganizations(1,
                        (orgItemId, orgUserId) =>
                        {
                            HostedSolution.OrganizationO365Settings o365Settings;
                            MicrosoftOnline.MicrosoftOnlineServices mos;
                            o365Settings = CreateMicrosoftOnlineService(orgItemId, out mos);
                            return mos.GetAzureLocationsForResourceType(o365Settings, providerNameSpace,
                                resourceTypeName);
                        }) as AzureLocation[];

                if (result != null)
                {
                    return result;
                }
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_LOCATIONS");
                WriteErrorAndCompleteTask(ex1);
            }

            return new AzureLocation[0];
        }

        /// <summary>
        /// Walks the user's packages and their Exchange organizations and calls action for the
        /// first qualifying one, returning its result, or null when none qualifies. The second
        /// argument passed to action is the package owner's user id.
        /// </summary>
        private static object CallFunctionForFirstOrganizations(int userId, Func<int, int, object> action)
        {
            var userInfo = MicrosoftOnlineServiceUtils.GetUser(userId);
            var packages = PackageController.GetMyPackages(userInfo.Id);

            foreach (var package in packages)
            {
                foreach (var org in ExchangeServerController.GetExchangeOrganizations(package.PackageId, true))
                {
                    var o365Settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                    var packageInfo = PackageController.GetPackage(org.PackageId);

                    if (o365Settings != null)
                    {
                        // Only organizations with a tenant id and a non-empty subscription id
                        // qualify.
                        if (o365Settings.TenantId.HasValue && !string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.SubscriptionId))
                        {
                            return action(org.Id, packageInfo.UserId);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the subscription's resource groups, or an empty array after logging an error.
        /// </summary>
        public static AzureResourceGroup[] GetAzureResourceGroups(int itemId)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                return mos.GetAzureResourceGroups(o365Settings);
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_RESOURCEGROUPS");
                WriteErrorAndCompleteTask(ex1);
            }

            return new AzureResourceGroup[0];
        }

        /// <summary>
        /// Returns the virtual networks in the resource group, or an empty array after logging an
        /// error.
        /// </summary>
        public static AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                return mos.GetAzureVirtualNetworks(o365Settings, resourceGroupName);
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_VIRTUAL_NETWORKS");
                WriteErrorAndCompleteTask(ex1);
            }

            return new AzureVirtualNetwork[0];
        }

        /// <summary>
        /// Schedules domain service removal as a one-time task on the organization's package,
        /// passing the domain, item id and removal flag as typed parameters.
        /// </summary>
        public static int RunAzureADDomainServiceRemoveTask(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup)
        {
            Organization org = OrganizationController.GetOrganization(itemId, false);

            var taskParams = new ScheduleTaskParameterInfo[]
            {
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "MANAGED_DOMAIN", ParameterValue = managedDomain },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Integer, ParameterId = "ITEM_ID", ParameterValue = itemId.ToString() },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Boolean, ParameterId = "REMOVE_VN_AND_RESOURCEGROUP", ParameterValue = removeVirtualNetwotkAndResourceGroup.ToString() }
            };

            return SchedulerTaskHelper.CreateOneTimeTask(
                org.PackageId, "SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE", string.Format("Remove Azure AD Domain Service: {0}", managedDomain),
                taskParams, int.MaxValue);
        }

        /// <summary>
        /// Schedules domain service creation, passing its settings as string parameters and the
        /// item id as an integer.
        /// </summary>
        public static int RunAzureADDomainServiceCreateTask(int itemId, string azureLocation, string managedDomain,
            string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName,
            string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            Organization org = OrganizationController.GetOrganization(itemId, false);

            var taskParams = new ScheduleTaskParameterInfo[]
            {
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "AZURE_LOCATION", ParameterValue = azureLocation },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "MANAGED_DOMAIN", ParameterValue = managedDomain },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Integer, ParameterId = "ITEM_ID", ParameterValue = itemId.ToString() },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "RESOURCE_GROUP_NAME", ParameterValue = resourceGroupName },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "VN_NAME", ParameterValue = virtualNetworkName },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "VN_ADDRESS_SPACE", ParameterValue = virtualNetworkAddressSpace },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "DS_SUBNET_NAME", ParameterValue = domainServiceSubnetName },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "DS_SUBNET_ADDRESS_RANGE", ParameterValue = domainServiceSubnetAddressRange },
                new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.String, ParameterId = "WL_SUBNET_ADDRESS_RANGE", ParameterValue = workloadSubnetAddressRange },
            };

            return SchedulerTaskHelper.CreateOneTimeTask(
                org.PackageId, "SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE", string.Format("Create Azure AD Domain Service: {0}", managedDomain),
                taskParams, int.MaxValue);
        }

        /// <summary>
        /// Ensures the required roles on the organization's subscription; organizations without a
        /// SubscriptionId are left alone. With logError true, failures are logged in a task of
        /// their own; with false, they are rethrown to the caller. logError is also passed to
        /// GetOrganization.
        /// </summary>
        public static void AssignRequiredRolesIfNotExists(int itemId, bool logError = true)
        {
            try
            {
                var organization = (ServiceProviderItem)OrganizationController.GetOrganization(itemId, logError);
                if (organization == null)
                {
                    throw new ApplicationException("Organization not found");
                }

                int mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
                var o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

                if (string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.SubscriptionId)) return;

                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId);
                mos.AssignRequiredRolesIfNotExists(o365Settings);
            }
            catch (Exception ex1)
            {
                if (logError)
                {
                    TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ASSIGN_REQUIRED_ROLES");
                    WriteErrorAndCompleteTask(ex1);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Orders role names so that names other than Owner, Contributor and Reader come first and
        /// those three last, each group in ordinal order. Comparing Owner with Backup gives 1, so
        /// Owner sorts after Backup.
        /// </summary>
        public class RoleComparer : IComparer<string>
        {
            private readonly string[] _specRoles = { "Owner", "Contributor", "Reader" };

            public int Compare(string x, string y)
            {
                var xSpec = _specRoles.Any(r => r == x);
                var ySpec = _specRoles.Any(r => r == y);
                // Exactly one of the two names is special here, and the special one is placed
                // after the other.
                if (xSpec != ySpec) return xSpec ? 1 : -1;
                return string.Compare(x, y, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Assigns a role to a user in the subscription. Errors are logged, not thrown.
        /// </summary>
        public static void AssignAzureRoleToUser(int itemId, string userPrincipalName, string objectId, string roleName)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                mos.AssignAzureRoleToUser(o365Settings, userPrincipalName, objectId, roleName);
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ASSIGN_AZURE_ROLE_TO_USER");
                WriteErrorAndCompleteTask(ex1);
            }
        }

        /// <summary>
        /// Removes a role from a user. Errors are logged, not thrown.
        /// </summary>
        public static void DeleteAzureRoleFromUser(int itemId, string userPrincipalName, string objectId, string roleName)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                mos.DeleteAzureRoleFromUser(o365Settings, userPrincipalName, objectId, roleName);
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_AZURE_ROLE_FROM_USER");
                WriteErrorAndCompleteTask(ex1);
            }
        }

        /// <summary>
        /// Returns role definitions with Owner, Contributor and Reader first and the rest after,
        /// each group sorted by name; OrderBy on a bool puts false before true. Returns an empty
        /// array after logging an error.
        /// </summary>
        public static AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                string[] specRoles = { "Owner", "Contributor", "Reader" };
                return mos.GetAzureRoleDefinitions(o365Settings).ToList()
                   .OrderBy(role => specRoles.All(r => r != role.RoleName))
                   .ThenBy(role => role.RoleName)
                   .ToArray();
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ROLE_DEFINITIONS");
                WriteErrorAndCompleteTask(ex1);
                return new AzureRoleDefinition[0];
            }
        }

        /// <summary>
        /// Returns the subscription's user role assignments, or an empty array after logging an
        /// error.
        /// </summary>
        public static AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                return mos.GetAzureUserRoleAssignments(o365Settings);
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_USER_ROLE_ASSIGNMENTS");
                WriteErrorAndCompleteTask(ex1);
                return new AzureUserRoleAssignment[0];
            }
        }

        /// <summary>
        /// Writes the error and completes the current task; the finally block closes the task even
        /// if writing the error throws.
        /// </summary>
        internal static void WriteErrorAndCompleteTask(Exception ex)
        {
            try
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Creates or updates the OMS workspace with the given retention, event logs and SKU.
        /// Errors are recorded in the result.
        /// </summary>
        public static ResultObject CreateOrUpdateAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName, string azureLocation,
            int retentionInDays, string[] windowsEventLogNames, SkuNameEnum sku)
        {
            ResultObject result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_OMSWorkspace");
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                mos.CreateOrUpdateAzureOMSWorkspace(o365Settings, resourceGroupName,
                                                                  workspaceName, azureLocation, retentionInDays, windowsEventLogNames, sku);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_CREATE_AZURE_OMSWorkspace", ex);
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
        /// Removes the named workspace. Errors are recorded in the result.
        /// </summary>
        public static ResultObject RemoveAzureOMSWorkspace(int itemId, string resourceGroupName, string workspaceName)
        {
            ResultObject result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REMOVE_AZURE_OMSWorkspace");
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                mos.RemoveAzureOMSWorkspace(o365Settings, resourceGroupName, workspaceName);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_AZURE_OMSWorkspace", ex);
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
        /// Returns the first workspace the provider lists, or null when there is none or after an
        /// error is logged.
        /// </summary>
        public static AzureOMSWorkspace GetAzureOMSWorkspace(int itemId)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                return mos.GetAzureOMSWorkspaces(o365Settings).FirstOrDefault();
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_OMSWorkspace");
                WriteErrorAndCompleteTask(ex1);
            }

            return null;
        }

        /// <summary>
        /// Returns the workspace's shared keys, or null after logging an error.
        /// </summary>
        public static AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(int itemId, string resourceGroupName, string workspaceName)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                return mos.GetAzureOmsWorkspaceSharedKeys(o365Settings, resourceGroupName, workspaceName);
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GetAzureOmsWorkspaceSharedKeys");
                WriteErrorAndCompleteTask(ex1);
            }

            return null;
        }

        /// <summary>
        /// Turns collection of one event log on or off for the workspace. Errors are logged, not
        /// thrown.
        /// </summary>
        public static void SetupAzureOmsWorkspaceEventLog(int itemId, string resourceGroupName, string workspaceName, string eventLog, bool on)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                mos.SetupAzureOmsWorkspaceEventLog(o365Settings, resourceGroupName, workspaceName, eventLog, on);
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SetupAzureOmsWorkspaceEventLog");
                WriteErrorAndCompleteTask(ex1);
            }
        }

        /// <summary>
        /// Returns all workspaces, or null rather than an empty array after logging an error.
        /// </summary>
        public static AzureOMSWorkspace[] GetAzureOMSWorkspaces(int itemId)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                return mos.GetAzureOMSWorkspaces(o365Settings).ToArray();
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_OMSWorkspaces");
                WriteErrorAndCompleteTask(ex1);
            }

            return null;
        }

        /// <summary>
        /// Returns activity alerts from the workspace, or null after logging an error.
        /// </summary>
        public static AzureActivityItem[] QueryAzureActivityAlerts(int itemId, string resourceGroupName, string workspaceName)
        {
            try
            {
                HostedSolution.OrganizationO365Settings o365Settings;
                MicrosoftOnline.MicrosoftOnlineServices mos;
                o365Settings = CreateMicrosoftOnlineService(itemId, out mos);
                return mos.QueryAzureActivityAlerts(o365Settings, resourceGroupName, workspaceName).ToArray();
            }
            catch (Exception ex1)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_QueryAzureActivityAlerts");
                WriteErrorAndCompleteTask(ex1);
            }

            return null;
        }
    }
}
