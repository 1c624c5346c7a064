/*
 * Runs operations against a Microsoft Online Services provider on behalf of organizations:
 * queueing an Azure AD user import as a scheduled task, listing free reseller contracts, checking
 * quota and user availability, reading and updating Azure security policies, device and role
 * queries, and suspending or resuming subscriptions. Most methods load the organization, resolve
 * its package's service id with GetMosServiceId, build a fresh proxy with
 * GetMicrosoftOnlineServices and call it with the organization's O365 settings. Suspend and resume
 * walk organizations through RunActionForAllOrganizations, collect per-step failures in a shared
 * list, run the Azure plan step after all organizations, and throw the collected failures at the
 * end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Core.Server.Client;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Queues the import as a one-time scheduled task and returns what CreateOneTimeTask
        /// returns. If the organization's O365 settings already show an import as pending, it
        /// returns -2201 and queues nothing. On success the pending flag stays set when this method
        /// returns.
        /// </summary>
        public int RunImportAADUsersTask(int itemId, List<ExchangeAccount> accounts, int locationId, int serviceLevelId, UserInfo selectedUser, bool forceResetPassword)
        {
            OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            if (organizationO365Settings.AADUsersImportPending)
            {
                return -2201;
            }

            // The flag is stored before the task is created, so a second call arriving meanwhile
            // sees it and gets -2201. If the organization, the initiator or the task creation
            // throws, the flag is cleared again before the exception goes on.
            organizationO365Settings.AADUsersImportPending = true;
            _organizationController.Value.UpdateOrganizationO365Settings(itemId, organizationO365Settings);
            try
            {
                // If GetOrganization returns null, reading PackageId throws, and the catch below
                // clears the pending flag.
                Organization organization = _organizationController.Value.GetOrganization(itemId);

                return _schedulerController.Value.CreateOneTimeTask(organization.PackageId, "SCHEDULE_TASK_IMPORT_AZURE_AD_USERS", "Import AAD Users. Organization '" + organization.Name + "'",
                    new ScheduleTaskParameterInfo[]
                    {
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.String,
                            ParameterId = "EXCHANE_ACCOUNTS_SERIALIZED",
                            ParameterValue = JsonConvert.SerializeObject(accounts.Select(a => new AzureADImportedUser()
                            {
                                UserPrincipalName = a.UserPrincipalName,
                                DisplayName = a.DisplayName
                            }).ToArray())
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.String,
                            ParameterId = "INITIATOR_EMAIL",
                            ParameterValue = _userController.Value.GetUserInternally(_securityContext.User.UserId).Email
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "ITEM_ID",
                            ParameterValue = itemId.ToString()
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "LOCATION_ID",
                            ParameterValue = locationId.ToString()
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "SERVICE_LEVEL_ID",
                            ParameterValue = serviceLevelId.ToString()
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "SELECTED_USER_ID",
                            ParameterValue = selectedUser.Id.ToString()
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.Boolean,
                            ParameterId = "FORCE_RESET_PASSWORD",
                            ParameterValue = forceResetPassword.ToString()
                        }
                    }, Int32.MaxValue);
            }
            catch
            {
                // The cleared flag is saved before the bare throw, which rethrows the original
                // exception with its stack trace.
                organizationO365Settings.AADUsersImportPending = false;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, organizationO365Settings);
                throw;
            }
        }

        /// <summary>
        /// Returns the reseller's AAD contracts whose tenant is not already bound to any
        /// organization. Failures are reported inside the result instead of being thrown. The
        /// result starts with IsSuccess set to true and is changed only on the paths below.
        /// </summary>
        public O365ContractsResult GetResellerFreeContracts(int itemId)
        {
            var result = new O365ContractsResult
            {
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_RESELLER_FREE_CONTRACTS"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        // A missing organization is reported with an empty error key, and the
                        // method returns before any provider call.
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    O365ContractsResult response = GetMicrosoftOnlineServices(
                        GetMosServiceId(org.PackageId),
                        itemId).GetResellerContracts();

                    if (!response.IsSuccess)
                    {
                        // Only the first error code is carried over. If the list of codes is
                        // empty, indexing it throws, and the catch below still records that
                        // exception.
                        throw new BasePanelException(response.ErrorCodes[0]);
                    }

                    IEnumerable<OrganizationO365Settings> o365Settings = _organizationController.Value
                        .GetAllOrganizationSettings<OrganizationO365Settings>("O365Settings");
                    // The query is lazy, so Contains below enumerates all settings again for each
                    // contract. Example: if tenants A and B are used and the contracts are A
                    // (AAD), C (AAD) and D (another type), only C is kept.
                    IEnumerable<Guid?> usedTenantIds = o365Settings.Where(z => z.TenantId.HasValue).Select(x => x.TenantId);

                    result.Value = response.Value.Where(x => !usedTenantIds.Contains(x.TenantId) && x.Type == O365ContractTypes.AAD).ToList();
                }
                catch (Exception e)
                {
                    // The exception is added to the result and written to the task log, and the
                    // result is still returned normally.
                    result.AddError("MICROSOFT_ONLINE_SERVICES_GET_RESELLER_FREE_CONTRACTS", e);
                    _taskManager.WriteError(e);
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the package's service id for the MicrosoftOnlineServices group.
        /// RunActionForAllOrganizations treats a value that is not above zero as "no such service".
        /// </summary>
        public int GetMosServiceId(int packageId)
        {
            return _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
        }

        /// <summary>
        /// Every call builds and initializes a new proxy. Additional settings are read for this
        /// service and item pair, and callers that work on a service rather than an organization
        /// pass 0 as the item id.
        /// </summary>
        public MicrosoftOnlineServicesProxy GetMicrosoftOnlineServices(int serviceId, int itemId)
        {
            var proxy = new MicrosoftOnlineServicesProxy();
            StringDictionary mosServiceAdditionalSettings = _microsoftOnlineServiceUtils.Value.GetMsolServiceAdditionalSettings(serviceId, itemId);

            ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId, mosServiceAdditionalSettings);

            return proxy;
        }

        /// <summary>
        /// Resolves the service from the organization's package and then builds the proxy the same
        /// way as the other overload. A null organization throws on PackageId.
        /// </summary>
        public MicrosoftOnlineServicesProxy GetMicrosoftOnlineServices(int orgItemId)
        {
            Organization org = _organizationController.Value.GetOrganization(orgItemId);
            int mosServiceId = GetMosServiceId(org.PackageId);

            var proxy = new MicrosoftOnlineServicesProxy();
            StringDictionary mosServiceAdditionalSettings = _microsoftOnlineServiceUtils.Value.GetMsolServiceAdditionalSettings(mosServiceId, orgItemId);

            ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, mosServiceId, mosServiceAdditionalSettings);

            return proxy;
        }

        /// <summary>
        /// Method checks whether O365 users quota allows to add new user to the Organization
        /// </summary>
        /// <param name="itemId"> Org item id </param>
        /// <returns>True if new user can be created</returns>
        public bool CheckO365UserQuota(int itemId, int newUsersCount = 1, bool withLog = false)
        {
            // Returns false when no statistics are available and true when the allocation is -1.
            // Otherwise it checks that the current O365 user count plus the new users fits the
            // allocation. Example: with 9 users and 10 allocated, newUsersCount 1 gives 10 <= 10,
            // which is true, while 2 gives false.
            OrganizationStatisticsSelectively orgStats = _organizationController.Value.OrganizationStatisticsSelectively(itemId, true, false, false);

            if (orgStats == null)
            {
                return false;
            }

            if (orgStats.AllocatedO365Users == -1)
            {
                return true;
            }

            var result = orgStats.O365Users + newUsersCount <= orgStats.AllocatedO365Users;

            return result;
        }

        /// <summary>
        /// Any exception, including a missing organization, is written to the task log and turned
        /// into false. A false result can therefore mean the name is taken or that the check
        /// failed.
        /// </summary>
        public bool CheckO365UserAvailability(int itemId, string userPrincipalName)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "CheckO365UserAvailability"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);

                    if (org == null)
                    {
                        throw new NullReferenceException("Organization not found");
                    }

                    OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    // The availability check is made by the provider with the organization's
                    // stored O365 settings.
                    return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).CheckO365UserAvailability(organizationO365Settings, userPrincipalName);
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                }
            }

            return false;
        }

        /// <summary>
        /// Checks a service by its id alone, passing 0 as the item id when building the proxy.
        /// </summary>
        public IntResult VerifyServiceSettings(int serviceId)
        {
            return GetMicrosoftOnlineServices(serviceId, 0).VerifyServiceSettings();
        }

        /// <summary>
        /// Returns the subscription's policy from the provider. On failure, a task is opened only
        /// to log the exception, which is then rethrown to the caller.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy GetSecurityPolicy(int itemId, string subscriptionId, string tenantId)
        {
            try
            {
                Organization org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).GetSecurityPolicy(organizationO365Settings, subscriptionId);

            }
            catch (Exception e)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_AZURE_SECURITY_POLICY"))
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes the emails to the Azure policy first and then stores them in the organization's
        /// settings. If the provider update throws, the local settings stay unchanged.
        /// </summary>
        public void UpdateSubscriptionSecurityPolicySecurityContactEmails(int itemId, string subscriptionId, List<string> securityEmails, string tenantId)
        {
            try
            {
                Organization org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // one proxy is used for both reading and updating the policy
                MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                var securityPolicy = mos.GetSecurityPolicy(organizationO365Settings, subscriptionId);

                if (securityPolicy == null)
                {
                    throw new NullReferenceException("Security policy for subscription " + subscriptionId + " not found");
                }

                // When the policy has no contact configuration, the policy is sent back unchanged,
                // yet the local settings below still receive the new emails.
                if (securityPolicy.Properties?.SecurityContactConfiguration != null)
                {
                    securityPolicy.Properties.SecurityContactConfiguration.SecurityContactEmails = securityEmails;
                }

                mos.UpdateSubscriptionSecurityPolicy(organizationO365Settings, securityPolicy);

                // Re-read fresh settings (not cached) right before updating
                OrganizationO365Settings settingsNoCache = _organizationController.Value.GetOrganizationO365SettingsWithoutCache(itemId);
                // Settings are saved only when Azure settings exist. Updating the uncached copy
                // keeps the save from overwriting changes with stale cached values.
                if (settingsNoCache.OrganizationAzureSettings != null)
                {
                    settingsNoCache.OrganizationAzureSettings.SecurityContactEmails = securityEmails;
                    _organizationController.Value.UpdateOrganizationO365Settings(itemId, settingsNoCache);
                }
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "UPDATE_AZURE_SECURITY_POLICY"))
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Also throws when the organization has no O365 settings. Every exception is logged in a
        /// task and rethrown.
        /// </summary>
        public bool IsAssignApiAppWithRoleToSubscription(int itemId, string role)
        {
            try
            {
                Organization org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                if (organizationO365Settings == null)
                {
                    throw new NullReferenceException("Organization settings not found");
                }

                return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).IsAssignApiAppWithRoleToSubscription(organizationO365Settings, role);
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "IS_ASSIGN_ROLE_TO_AZURE_APP"))
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Suspends the renewing Microsoft 365 subscriptions of every organization under the given
        /// packages, then disables their Azure subscriptions. The Azure plans gathered from all
        /// organizations are suspended only after every organization is done. Failures from all
        /// steps are thrown together at the end.
        /// </summary>
        public void SuspendMicrosoftOnlineSubscriptions(List<PackageInfo> packages)
        {
            var failures = new List<Exception>();
            var azurePlans = new List<OrganizationAzurePlan>();

            RunActionForAllOrganizations(packages, failures, (mos, o365Settings, itemId) =>
            {
                // This stays null if reading the subscriptions fails, and the check below uses
                // that to skip the Azure step.
                MosSubscription[] subscriptions = null;

                RunForOrganization(itemId, "Microsoft 365 subscriptions", failures, () =>
                {
                    subscriptions = mos.GetMosSubscriptions(o365Settings);

                    // the Azure plan is skipped: it is handled together with
                    // the Azure subscriptions below, which suspend it at the end instead
                    foreach (MosSubscription subscription in subscriptions.Where(s => !s.FriendlyName.EqualsCI(AzurePlan)
                        && s.AutoRenewEnabled && s.QuantityOrigin > 0))
                    {
                        // QuantityOrigin is passed both as the quantity and as the last argument,
                        // so the subscription keeps its quantity while its state is set to
                        // Suspend.
                        _subscriptionQuantityService.SetQuantity(mos, o365Settings, itemId, subscription.OfferId,
                            subscription.Id.ToString("D", global::System.Globalization.CultureInfo.InvariantCulture),
                            subscription.QuantityOrigin, SubscriptionStateAction.Suspend,
                            subscription.QuantityOrigin);
                    }
                });

                if (subscriptions == null)
                {
                    // the subscriptions were not read, so the Azure step is skipped
                    return;
                }

                RunForOrganization(itemId, "Azure subscriptions", failures, () =>
                {
                    // Returns the organization's Azure plan, or null when there is none to
                    // suspend. Plans are gathered here and suspended after all organizations.
                    OrganizationAzurePlan azurePlan = DisableAzureSubscriptionsForSuspend(mos, o365Settings, itemId, subscriptions);
                    if (azurePlan != null)
                    {
                        azurePlans.Add(azurePlan);
                    }
                });
            });

            // This runs after the loop, so Azure plans are suspended only once every
            // organization's subscriptions have been handled.
            SuspendAzurePlans(azurePlans, failures);

            // Throws once if any organization, package or plan step recorded a failure.
            ThrowIfAnyFailed(failures, "suspending the customer's Microsoft subscriptions");
        }

        /// <summary>
        /// Does the reverse of suspend. It picks subscriptions with auto-renew turned off,
        /// excluding the Azure plan, and unsuspends only those whose offer matches one of the
        /// organization's licenses. It then resumes the Azure plan and restores missing
        /// subscriptions, and reactivates Azure subscriptions after all organizations are done.
        /// </summary>
        public void ResumeMicrosoftOnlineSubscriptions(List<PackageInfo> packages)
        {
            var failures = new List<Exception>();
            var azurePlans = new List<OrganizationAzurePlan>();

            RunActionForAllOrganizations(packages, failures, (mos, o365Settings, itemId) =>
            {
                MosSubscription[] subscriptions = null;

                RunForOrganization(itemId, "Microsoft 365 subscriptions", failures, () =>
                {
                    subscriptions = mos.GetMosSubscriptions(o365Settings);

                    // the Azure plan is skipped: it is handled together with
                    // the Azure subscriptions below
                    IEnumerable<MosSubscription> mosSubscriptions = subscriptions.Where(s => !s.FriendlyName.EqualsCI(AzurePlan) && !s.AutoRenewEnabled);

                    // Licenses are loaded once per organization, before the loop, and matched by
                    // offer id without regard to case.
                    List<O365UserLicense> licenses = GetOrganizationO365Licenses(itemId);

                    foreach (MosSubscription subscription in mosSubscriptions)
                    {
                        // resume only subscriptions whose offer the organization has a license for
                        if (licenses.Exists(l => l.OfferId.EqualsCI(subscription.OfferId)))
                        {
                            // unsuspend the subscription with its full original quantity
                            _subscriptionQuantityService.SetQuantity(mos, o365Settings, itemId, subscription.OfferId,
                                subscription.Id.ToString("D", global::System.Globalization.CultureInfo.InvariantCulture),
                                subscription.QuantityOrigin, SubscriptionStateAction.Unsuspend,
                                subscription.QuantityOrigin);
                        }
                    }
                });

                if (subscriptions == null)
                {
                    // the subscriptions were not read, so the Azure step is skipped
                    return;
                }

                RunForOrganization(itemId, "Azure plan", failures, () =>
                {
                    // The failure list is passed in as well, so the plan step can record its own
                    // failures.
                    OrganizationAzurePlan azurePlan = ResumeAzurePlan(mos, o365Settings, itemId, subscriptions, failures);
                    if (azurePlan != null)
                    {
                        azurePlans.Add(azurePlan);
                    }
                });

                // Restoring missing subscriptions is a separate step with its own label, so
                // failures are reported under that label.
                RunForOrganization(itemId, "missing Microsoft 365 subscriptions", failures, () =>
                {
                    _office365LicensesController.Value.RestoreMissingSubscriptionsOnUnsuspend(itemId);
                });
            });

            // Azure subscriptions are reactivated only for the plans gathered from all
            // organizations, and only after the loop.
            ReactivateAzureSubscriptions(azurePlans, failures);

            ThrowIfAnyFailed(failures, "activating the customer's Microsoft subscriptions");
        }

        /// <summary>
        /// Calls the action once per organization with that organization's proxy, O365 settings and
        /// item id. Package ids are de-duplicated, packages without a MicrosoftOnlineServices
        /// service are skipped, and a package whose lookup fails is recorded and skipped.
        /// </summary>
        private void RunActionForAllOrganizations(List<PackageInfo> packages, List<Exception> failures, Action<MicrosoftOnlineServicesProxy, OrganizationO365Settings, int> action)
        {
            // An organization reached through more than one package is still acted on only once,
            // because HashSet.Add returns false for a repeat.
            var processedOrganizations = new HashSet<int>();

            foreach (var packageId in packages.Select(p => p.PackageId).Distinct())
            {
                int mosServiceId;
                List<int> organizationIds;

                try
                {
                    mosServiceId = _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
                    // A service id that is not above zero leaves organizationIds null, so the
                    // package is skipped without reading its organizations.
                    organizationIds = mosServiceId > 0
                        ? _organizationController.Value.GetOrganizations(packageId, false).Select(o => o.Id).ToList()
                        : null;
                }
                catch (Exception e) when (!IsTaskStopping(e))
                {
                    // The filter lets task-stopping exceptions pass through unchanged, which ends
                    // the whole run. Any other exception is recorded for this package, and the
                    // loop moves on to the next one.
                    AddFailure(failures, e, $"Hosting space {packageId}: reading its organizations", "the other hosting spaces still run");
                    continue;
                }

                if (organizationIds == null)
                {
                    continue;
                }

                foreach (int itemId in organizationIds)
                {
                    if (processedOrganizations.Add(itemId))
                    {
                        // The proxy and settings are built inside the organization step, so a
                        // failure while building them is recorded against that organization.
                        RunForOrganization(itemId, "Microsoft subscriptions", failures, () =>
                            action(GetMicrosoftOnlineServices(mosServiceId, itemId),
                                _organizationController.Value.GetOrganizationO365Settings(itemId), itemId));
                    }
                }
            }
        }

        public ServiceInfo[] GetAllMsolServices(int userId)
        {
            // Flattens the services of all servers and keeps those whose provider name matches
            // exactly, with case taken into account.
            return _serverController.Value.GetServersWithServices()
                .SelectMany(s => s.ServiceInfos).Where(s => s.ProviderName == "MicrosoftOnlineServices").ToArray();
        }

        public bool IsMfaEnabled(string userPrincipalName)
        {
            try
            {
                // Uses the first MicrosoftOnlineServices service with item id 0. When there is no
                // service, or its id is 0, the method returns false.
                int? serviceId = _dataProvider.GetFirstServiceId("MicrosoftOnlineServices");
                if (!serviceId.HasValue || serviceId.Value == 0)
                {
                    return false;
                }

                var mos = GetMicrosoftOnlineServices(serviceId.Value, 0);

                if (mos == null)
                {
                    return false;
                }

                return mos.IsMfaEnabled(userPrincipalName);
            }
            catch (Exception e)
            {
                // Any failure is logged in a task and reported as false, so false can also mean
                // the lookup failed.
                using (_taskManager.StartTask(MicrosoftOnlineServices, "IsMfaEnabled"))
                {
                    _taskManager.WriteError(e);
                    return false;
                }
            }

        }

        public void UpdateO365UserOffice(Organization org, ExchangeAccount user, string office)
        {
            // Runs inside a task. Accounts that are not O365 accounts return before anything is
            // logged or sent.
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "UPDATE_O365_USER_ATTRIBUTE_OFFICE", () =>
            {
                if (!user.IsO365Account)
                {
                    return;
                }

                _taskManager.WriteParameter("UserPrincipalName", user.UserPrincipalName);

                var orgSettings = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                // The user is passed by both UPN and Azure object id, along with the
                // organization's settings.
                GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), org.Id).SyncUserOffice(orgSettings, user.UserPrincipalName, user.AzureObjectId, office);
            });
        }

        public DeviceRegistrationServicePolicy GetADDDeviceRegistrationServicePolicy(int itemId, bool suppressErrorLog = false)
        {
            // Stays null unless the action below completes and assigns it. suppressErrorLog is
            // passed on to the task runner.
            DeviceRegistrationServicePolicy result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_ADD_DEVICE_REGISTRATION_SERVICE_POLICY", () =>
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                var orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                result = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).GetADDDeviceRegistrationServicePolicy(orgSettings);
            }, suppressErrorLog);

            return result;
        }

        public void SetDeviceRegistrationQuota(int itemId, int quota)
        {
            // Loads the organization and its settings inside the task, and then sets the quota
            // through the provider.
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "SET_DEVICE_REGISTRATION_QUOTA", () =>
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                var orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).SetDeviceRegistrationQuota(orgSettings, quota);
            });
        }

        public List<MsolRoleMember> GetAADRoleMembersById(int itemId, Guid roleObjectId, bool suppressErrorLog = false)
        {
            // Starts as an empty list, but the null-conditional ToList sets it to null when the
            // provider returns null.
            var result = new List<MsolRoleMember>();

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_ADD_ROLE_MEMBERS_BY_ID", () =>
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                var orgSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                result = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId)
                    .GetAADRoleMembersById(orgSettings, roleObjectId)?.ToList();
            }, suppressErrorLog);

            return result;
        }
    }
}
