/*
 * Builds compliance report data for each organization under a package tree, or for one customer
 * organization, and turns MFA user data into Excel bytes. GenerateReportData gets packages from
 * GetPackages and organizations from GetOrganizations, then fills one EmsComplianceReportData per
 * organization, asking only for the sub-reports that the input flags turn on. The result list and
 * the o365EnabledOrgs list are built in the main loop and read again afterwards. Risky-user data
 * is attached after that loop, onto entries that already exist, and then the compliance data
 * columns are synced. The two Generate…ForAdmin/ForCustomer methods take that output and pass it
 * to UsersStrongAuthenticationReportManager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TalleRex.Base.Defer;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using OpenAI.Chat;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        /// <summary>
        /// Returns one entry per organization that has O365 settings and whose generation did not
        /// throw. Errors in one organization or package are logged and skipped, but
        /// OperationCanceledException is always rethrown so that cancellation stops the whole run.
        /// </summary>
        public List<EmsComplianceReportData> GenerateReportData(EmsComplianceReportInputDataModel inputData)
        {
            var result = new List<EmsComplianceReportData>();

            var connectWisePolicySettingsModel = _connectWisePolicy.Value.GetSettings();
            // The client is created only when the incidents flag is set. Otherwise null is passed
            // to the recommendations and incidents calls below, even when the EMS flag enables
            // those calls.
            var cwClient = inputData.IncludeIncidentsReport ? GetConnectWiseApiClient(connectWisePolicySettingsModel) : null;

            // The async controller call is waited on synchronously through Task.Run. The levels
            // are indexed by Id for the lookup in the report initializer, and ToDictionary throws
            // if two levels share an Id.
            var orgsServiceLevels = Task.Run(async () =>
            {
                return await _organizationController.Value.GetOrganizationServiceLevels();
            }).Result.ToDictionary(x => x.Id, x => x);

            var securityCompliancePolicySettingsModel = _userController.Value.GetSecurityCompliancePolicySettingsInternal();
            // A missing policy does not stop generation. It stays null on every entry and also
            // disables the baseline sync step further down.
            if (securityCompliancePolicySettingsModel == null)
            {
                _taskManager.WriteWarning("Baseline Policy Settings State will not be synced because security compliance policy is empty.");
            }
            // Keyed by organization item id. The first list holds profile names, and the second
            // holds account display names, despite its tuple name.
            Dictionary<int, (List<string> DistinctAgentlessProfilesNames, List<string> DistinctExchangeAccountsNames)> intuneOrgUsersData;

            using (var dbContext = _dbContextFactory.Create())
            {
                // The query is read-only, so change tracking is turned off. It covers only
                // provisioning-type Intune apps that are not deleted.
                var intuneAppsOrgsQuery = dbContext.IntuneAppsOrgs
                    .AsNoTracking()
                    .Where(ao => ao.IntuneApp.Type == (int)IntuneApplicationType.Provisioning && !ao.IntuneApp.IsDeleted);

                // The projection runs in the database at ToList, and the grouping runs in memory.
                // Several app rows for the same organization are merged, so rows for org 7 with
                // profiles [A, B] and [B] give the distinct list [A, B].
                intuneOrgUsersData = intuneAppsOrgsQuery
                    .Select(ao => new
                    {
                        OrgItemId = ao.OrgItemId,
                        ProfileNames = ao.Profile.Select(p => p.Name).ToList(),
                        UserNames = ao.Account.Select(a => a.DisplayName).ToList()
                    })
                    .ToList()
                    .GroupBy(x => x.OrgItemId)
                    .ToDictionary(g => g.Key, g =>
                    {
                        var distinctProfileNames = g.SelectMany(x => x.ProfileNames).Distinct().ToList();
                        var distinctUserNames = g.SelectMany(x => x.UserNames).Distinct().ToList();

                        return (distinctProfileNames, distinctUserNames);
                    });
            }

            // Collects every organization that passed the O365 check, even if its later generation
            // fails. The risky-users step walks only this list.
            var o365EnabledOrgs = new List<Organization>();

            // GetPackages sits outside the try blocks, so an exception from it reaches the caller.
            foreach (var package in GetPackages(inputData))
            {
                _taskManager.InterruptionPoint();

                try
                {
                    var packageOwner = _userController.Value.GetUser(package.UserId);
                    // A non-blank ConnectWise company id on the package owner marks the package as
                    // ConnectWise-billed. The recommendations and incidents calls receive this
                    // flag.
                    var isConnectWiseBilling = !string.IsNullOrWhiteSpace(packageOwner.ConnectWiseCompanyId);
                    foreach (var org in GetOrganizations(package.PackageId, inputData))
                    {
                        try
                        {
                            // This line is logged before the duplicate check, so a skipped
                            // duplicate still logs a start.
                            _taskManager.Write($"Start generation for organization id:{org.Id}");

                            // An organization returned under more than one package is processed
                            // once, for the first package that yields it. This linear scan runs
                            // once per organization.
                            if (result.Any(x => x.Organization.Id == org.Id))
                            {
                                continue;
                            }

                            bool isAzureSubscriptionExists;
                            // Organizations without O365 settings are left out of the result and
                            // out of the risky-users step. The out value tells whether an Azure
                            // subscription exists.
                            if (!_organizationController.Value.IsO365SettingsSetUp(org.Id, out isAzureSubscriptionExists))
                            {
                                _taskManager.Write($"O365 settings doesn't setup for organization id:{org.Id}.");
                                continue;
                            }
                            else
                            {
                                o365EnabledOrgs.Add(org);
                            }

                            OrganizationAzureSecuritySettings orgAzureSettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(org.Id);
                            // A missing settings record is replaced with a default instance, so
                            // later calls and the report always get a non-null object.
                            if (orgAzureSettings == null)
                            {
                                _taskManager.Write($"Azure Security settings doesn't exists for organization id:{org.Id}. Default values will be used.");
                                orgAzureSettings = new OrganizationAzureSecuritySettings();
                            }

                            var orgGeneralSettings = _organizationController.Value.GetOrganizationGeneralSettings(org.Id);
                            if (orgGeneralSettings == null)
                            {
                                _taskManager.Write($"General settings doesn't exists for organization id:{org.Id}. Default values will be used.");
                                orgGeneralSettings = new OrganizationGeneralSettings();
                            }

                            var orgMicrosoft365SecuritySettings = _organizationController.Value.GetOrganizationMicrosoft365SecuritySettings(org.Id);
                            if (orgMicrosoft365SecuritySettings == null)
                            {
                                _taskManager.Write($"Microsoft365 Security settings doesn't exists for organization id:{org.Id}. Default values will be used.");
                                orgMicrosoft365SecuritySettings = new EsOrganizationMicrosoft365SecuritySettingsModel();
                            }

                            // The check is per package but runs once per organization. A missing
                            // Exchange Online is only logged, and the flag is stored on the entry.
                            var isExchangeOnlineExists = _exchangeOnlineController.Value.IsExchangeOnlineExists(package.PackageId);
                            if (!isExchangeOnlineExists)
                            {
                                _taskManager.Write($"Exchange Online doesn't exist for package id:'{package.PackageId}'. Org id:'{org.Id}'.");
                            }

                            // OrganizationServiceLevel is null when the settings hold no level id
                            // or the id is not among the loaded levels. Given profiles [P1, P2]
                            // and no users, IntuneAutopilotDeploymentStatus reads "Profiles: P1,
                            // P2. Users: None". An organization with no provisioning app rows gets
                            // "Not Added in Intune".
                            var reportData = new EmsComplianceReportData()
                            {
                                Organization = org,
                                OrganizationGeneralSettings = orgGeneralSettings,
                                AzureSecuritySettings = orgAzureSettings,
                                OrganizationServiceLevel =
                                    orgGeneralSettings.OrganizationServiceLevelId != null && orgsServiceLevels.TryGetValue((int)orgGeneralSettings.OrganizationServiceLevelId, out var organizationServiceLevel)
                                        ? organizationServiceLevel
                                        : null,
                                Microsoft365SecuritySettings = orgMicrosoft365SecuritySettings,
                                SecurityCompliancePolicySettings = securityCompliancePolicySettingsModel,
                                PackageOwner = packageOwner,
                                IsAzureSubscriptionExists = isAzureSubscriptionExists,
                                IsExchangeOnlineExists = isExchangeOnlineExists,
                                UserlessLongExpKeySetting = _organizationController.Value.GetWindowsAgentIntuneDeploySettings(org.Id),
                                IntuneAutopilotDeploymentStatus = intuneOrgUsersData.TryGetValue(org.Id, out var orgData) ? $"Profiles: {(orgData.DistinctAgentlessProfilesNames.Count > 0 ? string.Join(", ", orgData.DistinctAgentlessProfilesNames) : "None")}. Users: {(orgData.DistinctExchangeAccountsNames.Count > 0 ? string.Join(", ", orgData.DistinctExchangeAccountsNames) : "None")}" : "Not Added in Intune"
                            };

                            // IncludeEmsComplianceReport turns on every sub-report below along
                            // with its own individual flag.
                            if (inputData.IncludeUsersMFAReport || inputData.IncludeEmsComplianceReport)
                            {
                                reportData.UsersMFAReportData = GetStrongAuthenticationData(package.PackageId, org.Id, orgAzureSettings, inputData.IncludeUsersMFAReportAllUsers, securityCompliancePolicySettingsModel);
                            }

                            // Device checks are collected first, so GetDevicesReportData runs once
                            // with all requested tasks. It is skipped when the list is empty. The
                            // EMS flag adds three checks that no other flag requests.
                            var reportDataTasks = new List<DevicesReportParametersTask>();
                            if (inputData.IncludeIntuneNotJoinedReport || inputData.IncludeEmsComplianceReport)
                            {
                                reportDataTasks.Add(DevicesReportParametersTask.NOT_JOINED_TO_INTUNE);
                            }

                            if (inputData.IncludeIntuneNotCompliantReport || inputData.IncludeEmsComplianceReport)
                            {
                                reportDataTasks.Add(DevicesReportParametersTask.NOT_COMPLIANT_IN_INTUNE);
                            }

                            if (inputData.IncludeNotJoinedOfAzureAdReport || inputData.IncludeEmsComplianceReport)
                            {
                                reportDataTasks.Add(DevicesReportParametersTask.NOT_JOINED_TO_AAD);
                            }

                            if (inputData.IncludeEmsComplianceReport)
                            {
                                reportDataTasks.Add(DevicesReportParametersTask.INTUNE_APP_NOT_INSTALLED);
                                reportDataTasks.Add(DevicesReportParametersTask.INTUNE_NOT_SYNCED_FOR_AT_LEAST_5_DAYS);
                                reportDataTasks.Add(DevicesReportParametersTask.CONDITIONAL_ACCESS_FAIL_DEVICE);
                            }

                            if (reportDataTasks.Count > 0)
                            {
                                reportData.DevicesReportData = GetDevicesReportData(org.Id, reportDataTasks, orgAzureSettings);
                            }


                            if (inputData.IncludeEmsComplianceReport)
                            {
                                reportData.EmsComplianceReportAdditionalData = GetEmsComplianceAdditionalReportData(packageOwner, package.PackageId, org.Id, orgAzureSettings,
                                    isAzureSubscriptionExists, orgMicrosoft365SecuritySettings, isExchangeOnlineExists);
                            }

                            if (inputData.IncludeSecurityRecommendationsReport || inputData.IncludeEmsComplianceReport)
                            {
                                // cwClient may be null here, as noted where it is created.
                                reportData.SecurityRecommendationsReportData = GetSecurityRecommendationsReportDataInternal(package.PackageId, org.Id, inputData.SecurityRecommendationsSeverityThresholds, isConnectWiseBilling, cwClient);
                            }

                            if (inputData.IncludeIncidentsReport || inputData.IncludeEmsComplianceReport)
                            {
                                reportData.IncidentsReportData = GetIncidentsReportData(package.PackageId, org.Id, isConnectWiseBilling, cwClient);
                            }

                            // This step needs all three conditions, and it runs after the
                            // sub-report fields above have been set on reportData.
                            if (inputData.IncludeEmsComplianceReport && inputData.BaselinePolicySyncEnabled && securityCompliancePolicySettingsModel != null)
                            {
                                SyncBaselinePolicySettingsState(securityCompliancePolicySettingsModel, reportData);
                            }

                            // The entry is added only when every step above succeeded. An
                            // organization that failed stays in o365EnabledOrgs, so the
                            // risky-users step later logs that it is missing from the report data.
                            result.Add(reportData);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            // A per-organization failure is logged, and the loop moves on to the
                            // next organization.
                            _taskManager.WriteError(ex, $"Error on generation report data for organization id:{org.Id}");
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Catches failures that happen outside the organization loop, such as loading
                    // the owner or the organization list. The remaining packages are still
                    // processed.
                    _taskManager.WriteError(ex, $"Error on get organizations for package id:{package.PackageId}");
                }
                finally
                {
                    // Runs after every package, whether it succeeded or failed.
                    _taskManager.Write($"End generation for package id:{package.PackageId}");
                }
            }

            if (inputData.IncludeRiskyUsersReport)
            {
                try
                {
                    _taskManager.Write($"Start GetRiskyUsersReportData multithreaded.");

                    // Each organization in o365EnabledOrgs is passed to RunActionsMultithreaded.
                    // The action only searches result and sets a property on the matching entry.
                    var multithreadedTaskManager = new TaskManagerForMultiActions(_taskManager, _systemController);
                    multithreadedTaskManager.RunActionsMultithreaded(o365EnabledOrgs, (org) =>
                    {
                        _taskManager.InterruptionPoint();

                        var riskyUsersReportData = GetRiskyUsersReportData(org.PackageId, org.Id, inputData.GetRiskyDataStartWithinLastXDays);
                        // Matched by organization id. Organizations that failed in the main loop
                        // have no entry and are only logged.
                        var orgData = result.FirstOrDefault(x => x.Organization.Id == org.Id);
                        if (orgData != null)
                        {
                            orgData.RiskyUsersReportData = riskyUsersReportData;
                        }
                        else
                        {
                            _taskManager.Write($"Organization id:{org.Id} doesn't exists in report data.");
                        }
                    });
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any failure in this step is logged as a warning, and the data gathered so
                    // far is still returned.
                    _taskManager.WriteWarning($"Warning: GetRiskyUsersReportData unexpected error. Details: {ex}");
                }
                finally
                {
                    _taskManager.Write($"End GetRiskyUsersReportData multithreaded.");
                }
            }

            if (inputData.IncludeEmsComplianceReport)
            {
                // Column definitions are synced only for package-level reports. Column values are
                // then synced for every EMS report from the final result list.
                if (!inputData.IsCustomerLevelReport)
                {
                    // Wait blocks until the sync finishes. Its exceptions are not caught here, so
                    // they reach the caller wrapped in an AggregateException.
                    Task.Run(async () =>
                    {
                        await SyncSecurityComplianceDataColumns();
                    }).Wait();
                }

                Task.Run(async () =>
                {
                    await SyncSecurityComplianceDataColumnsValues(result);
                }).Wait();
            }

            return result;
        }

        /// <summary>
        /// A customer-level report yields a single package: the one that owns the requested
        /// organization. Otherwise the packages come from GetPackagePackages for the input package
        /// id.
        /// </summary>
        private IEnumerable<PackageInfo> GetPackages(EmsComplianceReportInputDataModel inputData)
        {
            if (inputData.IsCustomerLevelReport)
            {
                var org = _organizationController.Value.GetOrganization(inputData.OrganizationId);
                var package = _packageController.Value.GetPackage(org.PackageId);

                return new List<PackageInfo> { package };
            }

            return _packageController.Value.GetPackagePackages(inputData.PackageId, true);
        }

        private IEnumerable<Organization> GetOrganizations(int packageId, EmsComplianceReportInputDataModel inputData)
        {
            // For a customer-level report, the package's organizations are narrowed to the
            // requested id, which leaves zero or one.
            var result = _organizationController.Value.GetOrganizations(packageId, true);
            if (inputData.IsCustomerLevelReport)
            {
                result = result.Where(x => x.Id == inputData.OrganizationId).ToList();
            }

            return result;
        }

        /// <summary>
        /// Organizations whose MFA user list is null or empty are left out of the workbook. The
        /// true argument marks this as the admin version, unlike the customer method below.
        /// </summary>
        public byte[] GenerateUsersMFAReportForAdmin(List<EmsComplianceReportData> reportData)
        {
            var usersData = new Dictionary<Organization, List<EMSReportUserMFAData>>();
            foreach (var d in reportData)
            {
                if (d.UsersMFAReportData.UsersData != null && d.UsersMFAReportData.UsersData.Count > 0)
                {
                    usersData.Add(d.Organization, d.UsersMFAReportData.UsersData);
                }
            }

            var manager = new UsersStrongAuthenticationReportManager();
            return manager.GetReportExcelData(usersData, true);
        }

        public byte[] GenerateUsersMFAReportForCustomer(Organization organization, List<EMSReportUserMFAData> usersMFAReportData)
        {
            // The single organization is always included, even when its user list is empty.
            var usersData = new Dictionary<Organization, List<EMSReportUserMFAData>>
            {
                { organization, usersMFAReportData },
            };

            var manager = new UsersStrongAuthenticationReportManager();
            return manager.GetReportExcelData(usersData, false);
        }
    }
}
