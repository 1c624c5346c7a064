/*
 * Lets callers read and change a Microsoft 365 tenant's security, identity, Defender, Intune and
 * branding settings for one organization, identified by itemId. Most methods follow one pattern:
 * run inside a named task through _taskManager, resolve a MicrosoftOnlineServicesProxy together
 * with the OrganizationO365Settings for itemId, skip the remote call when no proxy comes back, and
 * otherwise pass the settings on to the matching proxy method. The result lives in a local that
 * the task lambda assigns, so callers get its starting value (null, false or an empty sequence)
 * whenever no proxy is found. A few methods add their own logic: the extended password reset model
 * joins the first enabled group to an Exchange Online security-group account, recommendation
 * severity is mapped against thresholds, the Entra license level is picked from SKU flags, license
 * errors are recognized in error JSON, and the hunting query throws tagged errors instead of
 * returning a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Base.MvcWebApi;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Builds the extended password reset model from the base model given by
        /// GetPasswordResetPoliciesModel and adds the matching Exchange Online security-group
        /// account for the first enabled group. The model is assigned only after every step has
        /// run, so an exception caught by the outer catch makes the method return null, as does a
        /// null base model.
        /// </summary>
        public EsPasswordResetPolicyModel GetPasswordResetPoliciesModelExtended(int itemId)
        {
            using (_taskManager.StartTask(
                       MicrosoftOnlineServices,
                       "GET_PASSWORD_RESET_POLICIES_MODEL_EXTENDED"))
            {
                EsPasswordResetPolicyModel esPasswordResetPolicyModel = null;
                try
                {
                    // A null base model ends the method early with null, before any group lookup.
                    PasswordResetPoliciesModel passwordResetPoliciesModel = GetPasswordResetPoliciesModel(itemId, false);

                    if (passwordResetPoliciesModel == null)
                    {
                        return null;
                    }

                    UserAdInfoModel selectedGroup = null;
                    ExchangeAccount selectedGroupAccount = null;

                    // Only the first enabled group is used and the rest are ignored. When
                    // EnabledGroups is null or empty, SelectedGroup and SelectedGroupAccount both
                    // stay null, but the model is still built from EnabledStatus.
                    if (passwordResetPoliciesModel.EnabledGroups != null &&
                        passwordResetPoliciesModel.EnabledGroups.Any())
                    {
                        selectedGroup = passwordResetPoliciesModel.EnabledGroups.First();

                        // This inner try keeps a failed account lookup from discarding the whole
                        // model: the error is logged, and the model is still returned with the
                        // group set and the account left null.
                        try
                        {
                            // Fetches the organization's accounts of type SecurityGroup, with the
                            // enum's numeric value passed as a string, and keeps the first account
                            // whose AzureObjectId equals the group Id. FirstOrDefault gives null
                            // when nothing matches.
                            selectedGroupAccount = _exchangeOnlineController.Value
                                .GetExchangeOnlineAccounts(itemId, ((int)ExchangeAccountType.SecurityGroup).ToString())
                                .Where(x => x.AzureObjectId == selectedGroup.Id)
                                .FirstOrDefault();
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex, $"Error on getting account by azure object id:'{selectedGroup.Id}'.");
                        }
                    }

                    esPasswordResetPolicyModel = new EsPasswordResetPolicyModel()
                    {
                        EnabledStatus = passwordResetPoliciesModel.EnabledStatus,
                        SelectedGroup = selectedGroup,
                        SelectedGroupAccount = selectedGroupAccount
                    };
                }
                catch (Exception ex)
                {
                    // An error here is logged, and esPasswordResetPolicyModel is still null, so
                    // callers see null.
                    _taskManager.WriteError(ex);
                }

                return esPasswordResetPolicyModel;
            }
        }

        /// <summary>
        /// Returns whatever the proxy reports, or false when no proxy is found or any step throws.
        /// A null updateModel throws when its members are read, and that exception is logged here
        /// as well.
        /// </summary>
        public bool UpdatePasswordResetPolicy(int itemId, EsPasswordResetPolicyUpdateModel updateModel)
        {
            using (_taskManager.StartTask(
                       MicrosoftOnlineServices,
                       "UPDATE_PASSWORD_RESET_POLICIES"))
            {
                bool ok = false;
                try
                {
                    MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        string accountId = null;
                        // With no selected account, accountId stays null and is sent as
                        // SelectedGroupId; the update still goes ahead with only EnabledStatus
                        // set.
                        if (updateModel.SelectedGroupAccount != null)
                        {
                            accountId = updateModel.SelectedGroupAccount.AzureObjectId;
                        }

                        ok = proxy.UpdatePasswordResetPolicy(settings,
                            new PasswordResetPoliciesUpdateModel()
                            {
                                SelectedGroupId = accountId,
                                EnablementType = updateModel.EnabledStatus
                            });
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                return ok;
            }
        }

        /// <summary>
        /// Returns null when no proxy is found. suppressErrorLog is handed to the task runner
        /// rather than used here.
        /// </summary>
        public MdmApplicationModel GetMdmApplication(int itemId, string appId, bool suppressErrorLog = false)
        {
            MdmApplicationModel result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_MDM_APPLICATION",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    result = proxy?.GetMdmApplication(settings, appId);
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// result starts as an empty list, but the null-conditional read below can replace it with
        /// null when the proxy returns no response. An empty list therefore only means that no
        /// proxy was found.
        /// </summary>
        public List<SecureScoreModel> GetSecureScores(int itemId, int? top, bool suppressErrorLog = false)
        {
            var result = new List<SecureScoreModel>();
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_SECURE_SCORES",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        result = proxy.GetSecureScores(settings, top)?.SecureScores;
                    }
                },
                suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Returns null when no proxy is found. Unlike most readers here, it takes no
        /// suppressErrorLog argument.
        /// </summary>
        public MicrosoftDefenderIncidentsCountModel GetMicrosoftDefenderUnresolvedIncidentsCount(int itemId)
        {
            MicrosoftDefenderIncidentsCountModel result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_MICROSOFT_DEFENDER_UNRESOLVED_INCIDENTS_COUNT",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        result = proxy.GetMicrosoftDefenderUnresolvedIncidentsCount(settings);
                    }
                });

            return result;
        }

        /// <summary>
        /// A null status is passed on to the proxy unchanged. The result is null both when no proxy
        /// is found and when the proxy returns no response.
        /// </summary>
        public List<WindowsDefenderRecommendation> GetWindowsDefenderRecommendations(int itemId, WindowsDefenderRecommendationStatusEnum? status, bool suppressErrorLog = false)
        {
            List<WindowsDefenderRecommendation> result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_WINDOWS_DEFENDER_RECOMMENDATIONS",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        result = proxy.GetWindowsDefenderRecommendations(settings, status)?.Recommendations;
                    }
                },
                suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Pairs each recommendation with its computed severity and keeps the input order. A null
        /// list makes LINQ's Select throw ArgumentNullException, while null elements or null
        /// thresholds give Unknown through CalculateSecurityRecommendationSeverity.
        /// </summary>
        public List<EMSSecurityRecommendation> BuildEMSSecurityRecommendations(List<WindowsDefenderRecommendation> windowsDefenderRecommendations, EMSSecurityRecommendationsSeverityThresholds securityRecommendationsSeverityThresholds)
        {
            return windowsDefenderRecommendations.Select(x => new EMSSecurityRecommendation(x, CalculateSecurityRecommendationSeverity(x, securityRecommendationsSeverityThresholds)))
                .ToList();
        }

        /// <summary>
        /// Checks the levels from high to low, and the first threshold that ExposureImpact reaches
        /// decides the result. A null threshold skips its level. For example, with High=7 and
        /// Medium=4, impact 8 gives High and 5 gives Medium; if High is null, impact 9 with
        /// Medium=4 gives Medium.
        /// </summary>
        private EMSSecurityRecommendationSeverityEnum CalculateSecurityRecommendationSeverity(WindowsDefenderRecommendation recommendation, EMSSecurityRecommendationsSeverityThresholds securityRecommendationsSeverityThresholds)
        {
            if (recommendation == null || securityRecommendationsSeverityThresholds == null)
            {
                // Without thresholds no level can be chosen, so every recommendation is rated
                // Unknown.
                return EMSSecurityRecommendationSeverityEnum.Unknown;
            }

            // The order of these checks matters: an impact that reaches High also reaches Medium
            // and Low, so testing a lower level first would rate it too low.
            if (securityRecommendationsSeverityThresholds.High != null && recommendation.ExposureImpact >= securityRecommendationsSeverityThresholds.High)
            {
                return EMSSecurityRecommendationSeverityEnum.High;
            }

            if (securityRecommendationsSeverityThresholds.Medium != null && recommendation.ExposureImpact >= securityRecommendationsSeverityThresholds.Medium)
            {
                return EMSSecurityRecommendationSeverityEnum.Medium;
            }

            // Low uses "at or above" like the other levels. With Low=2 and Medium=4, impact 3 gives
            // Low, while impact 1 reaches none of the branches and gives Unknown.
            if (securityRecommendationsSeverityThresholds.Low != null && recommendation.ExposureImpact >= securityRecommendationsSeverityThresholds.Low)
            {
                return EMSSecurityRecommendationSeverityEnum.Low;
            }
            
            return EMSSecurityRecommendationSeverityEnum.Unknown;
        }

        /// <summary>
        /// Returns null when no proxy is found; otherwise it returns whatever the proxy gives for
        /// incidentId.
        /// </summary>
        public MicrosoftDefenderIncident GetMicrosoftDefenderIncident(int itemId, long incidentId)
        {
            MicrosoftDefenderIncident result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_MICROSOFT_DEFENDER__INCIDENT",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        result = proxy.GetMicrosoftDefenderIncident(settings, incidentId);
                    }
                });

            return result;
        }

        /// <summary>
        /// The wrapper is built whenever a proxy exists, even if the proxy returns null, so a
        /// non-null result does not mean any incidents were read. startWithinLastXDays is passed on
        /// unchanged.
        /// </summary>
        public EsMicrosoftDefenderIncidents GetMicrosoftDefenderIncidents(int itemId, int? startWithinLastXDays)
        {
            EsMicrosoftDefenderIncidents result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_MICROSOFT_DEFENDER_INCIDENTS",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        MicrosoftDefenderIncidentsModel microsoftDefenderIncidentsModel =
                            proxy.GetMicrosoftDefenderIncidents(settings, startWithinLastXDays);
                        result = new EsMicrosoftDefenderIncidents(microsoftDefenderIncidentsModel);
                    }
                });

            return result;
        }

        /// <summary>
        /// Works like GetMicrosoftDefenderIncidents, but the proxy chooses the unresolved incidents
        /// and there is no day window. suppressErrorLog goes to the task runner.
        /// </summary>
        public EsMicrosoftDefenderIncidents GetMicrosoftDefenderUnresolvedIncidents(int itemId, bool suppressErrorLog = false)
        {
            EsMicrosoftDefenderIncidents result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_MICROSOFT_DEFENDER_UNRESOLVED_INCIDENTS",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        MicrosoftDefenderIncidentsModel microsoftDefenderIncidentsModel =
                            proxy.GetMicrosoftDefenderUnresolvedIncidents(settings);
                        result = new EsMicrosoftDefenderIncidents(microsoftDefenderIncidentsModel);
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Returns nothing, so a missing proxy leaves the call as a silent no-op that callers
        /// cannot tell apart from success.
        /// </summary>
        public void AddMicrosoftDefenderIncidentComment(int itemId, long incidentId, string comment)
        {
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "ADD_MICROSOFT_DEFENDER_INCIDENT_COMMENT",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    proxy?.AddMicrosoftDefenderIncidentComment(settings, incidentId, comment);
                });
        }

        /// <summary>
        /// As with adding a comment, a missing proxy means the status change is skipped without any
        /// signal to the caller.
        /// </summary>
        public void UpdateMicrosoftDefenderIncidentStatus(int itemId, long incidentId, MicrosoftDefenderIncidentStatusEnum status)
        {
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "UPDATE_MICROSOFT_DEFENDER_INCIDENT_STATUS",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    proxy?.UpdateMicrosoftDefenderIncidentStatus(settings, incidentId, status);
                });
        }

        /// <summary>
        /// Returns null when no proxy is found.
        /// </summary>
        public OrganizationBranding GetOrganizationBrandingDefault(int itemId, bool suppressErrorLog = false)
        {
            OrganizationBranding result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_ORGANIZATION_BRANDING_DEFAULT",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        result = proxy.GetOrganizationBrandingDefault(settings);
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Reads SKU info only after three checks pass in order: a proxy exists, the O365 settings
        /// are set up, and the tenant application is provisioned. Because &amp;&amp;
        /// short-circuits, IsTenantApplicationProvisioned is only called when the first two checks
        /// succeed. If any check fails, the method returns null without logging anything.
        /// </summary>
        public TenantSkuInfoModel GetTenantSkuInfo(int itemId, bool suppressErrorLog = false)
        {
            TenantSkuInfoModel result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_TENANT_SKU_INFO",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null && _organizationController.Value.IsO365SettingsSetUp(settings) && IsTenantApplicationProvisioned(settings, itemId))
                    {
                        // A failed read is logged only as a warning with the exception message and
                        // leaves result null, so callers such as GetAzureADLicense treat it like
                        // an unlicensed or unset tenant.
                        try
                        {
                            result = proxy.GetTenantSkuInfo(settings);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteWarning($"Could not read the Microsoft Entra licensing of Organization Id:'{itemId}'. {ex.Message}");
                        }
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Runs without a task on the success path and opens one only in the catch, to give the
        /// warning a context. It returns false when the tenant application is not provisioned, when
        /// the profile is null, when the P2 flag is not set, or when anything throws. That includes
        /// reading TenantId.Value when TenantId has no value, which throws
        /// InvalidOperationException.
        /// </summary>
        public bool CheckAzurePremiumP2License(int itemId)
        {
            try
            {
                MicrosoftOnlineServicesProxy proxy =
                    _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                if (!IsTenantApplicationProvisioned(settings, itemId))
                {
                    return false;
                }

                O365Profile profile = proxy.GetOrganizationDetails(settings.TenantId.Value);
                return profile != null && profile.IsPremiumP2LicenseAssigned;
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(
                           MicrosoftOnlineServices,
                           "CHECK_AZURE_PREMIUM_P2_LICENSE"))
                {
                    _taskManager.WriteWarning("Error on check azure premium p2 license. " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Maps the tenant's SKU flags to one license level by priority: P2, then P1, Basic,
        /// AadBasicEdu, Unauthorized, and finally Free. For example, if both AadPremium and
        /// AadPremiumP2 are true, the result is P2. The result is null whenever GetTenantSkuInfo
        /// gives null. That call runs its own task inside this one.
        /// </summary>
        public AzureADLicenseEnum? GetAzureADLicense(int itemId, bool suppressErrorLog = false)
        {
            AzureADLicenseEnum? result = null;

            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_AZURE_AD_LICENSE",
                () =>
                {
                    TenantSkuInfoModel tenantSkuInfo = GetTenantSkuInfo(itemId, suppressErrorLog);
                    if (tenantSkuInfo != null)
                    {
                        if (tenantSkuInfo.AadPremiumP2)
                        {
                            result = AzureADLicenseEnum.P2;
                        }
                        else if (tenantSkuInfo.AadPremium)
                        {
                            result = AzureADLicenseEnum.P1;
                        }
                        else if (tenantSkuInfo.AadPremiumBasic)
                        {
                            result = AzureADLicenseEnum.Basic;
                        }
                        else if (tenantSkuInfo.AadBasicEdu)
                        {
                            result = AzureADLicenseEnum.AadBasicEdu;
                        }
                        else if (tenantSkuInfo.Unauthorized)
                        {
                            result = AzureADLicenseEnum.Unauthorized;
                        }
                        else
                        {
                            // Free is the fallback when SKU info exists but no flag is set.
                            result= AzureADLicenseEnum.Free;
                        }
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Returns false when no proxy is found; otherwise it returns the proxy's answer.
        /// </summary>
        public bool UpdateDirectoriesProperties(int itemId, DirectoriesPropertiesUpdateModel updateModel, bool suppressErrorLog = false)
        {
            bool result = false;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "UPDATE_DIRECTORIES_PROPERTIES",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        result = proxy.UpdateDirectoriesProperties(settings, updateModel);
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Ignores both arguments, blocks the calling thread for 3000 ms, and then returns a new,
        /// empty OrganizationUser without contacting any service.
        /// </summary>
        public OrganizationUser GetInfoForTestPurpose(int itemId, int accountId)
        {
            global::System.Threading.Thread.Sleep(3000);
            return new OrganizationUser();
        }

        /// <summary>
        /// Returns null when no proxy is found.
        /// </summary>
        public SystemPreferredMfaPolicy GetSystemPreferredMfaPolicy(int itemId, bool suppressErrorLog = false)
        {
            SystemPreferredMfaPolicy result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_SYSTEM_PREFERRED_MFA_POLICY",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetSystemPreferredMfaPolicy(settings);
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Skipped silently when no proxy is found.
        /// </summary>
        public void UpdateSystemPreferredMfaPolicy(int itemId, SystemPreferredMfaPolicy policy)
        {
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "UPDATE_SYSTEM_PREFERRED_MFA_POLICY",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);

                    proxy?.UpdateSystemPreferredMfaPolicy(settings, policy);
                });
        }

        #region Security

        /// <summary>
        /// result starts as an empty sequence, but a null proxy response turns it into null through
        /// the null-conditional read. The day window, vendor and status filters are passed on
        /// unchanged.
        /// </summary>
        public IEnumerable<SecurityAlert> GetSecurityAlerts(int itemId, int? startWithinLastXDays, string vendorProvider, SecurityAlertStatus? status)
        {
            IEnumerable<SecurityAlert> result = Enumerable.Empty<SecurityAlert>();
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_SECURITY_ALERTS",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        result = proxy.GetSecurityAlerts(settings, startWithinLastXDays, vendorProvider, status)?.SecurityAlerts;
                    }
                });

            return result;
        }

        /// <summary>
        /// Returns null when no proxy is found.
        /// </summary>
        public SecurityAlert GetSecurityAlertById(int itemId, string alertId)
        {
            SecurityAlert result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_SECURITY_ALERT",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    if (proxy != null)
                    {
                        result = proxy.GetSecurityAlertById(settings, alertId);
                    }
                });

            return result;
        }

        /// <summary>
        /// Skipped silently when no proxy is found.
        /// </summary>
        public void UpdateSecurityAlertStatus(int itemId, SecurityAlertUpdateStatusModel securityAlertUpdateStatusModel)
        {
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "UPDATE_SECURITY_ALERT_STATUS",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    proxy?.UpdateSecurityAlertStatus(settings, securityAlertUpdateStatusModel);
                });
        }

        /// <summary>
        /// Reports whether an error body from the security API is one of two known license errors.
        /// It returns true only if the JSON parses, error.code equals "Unauthorized" ignoring case,
        /// and the trimmed message matches one of the known messages ignoring case and trailing
        /// periods. Blank input and malformed JSON both give false.
        /// </summary>
        internal static bool IsAzureSecurityApiLicenseError(string errorResponseContent)
        {
            string[] licenseIssues = new[]
            {
                "Unauthorized request - No active license found",
                "Unauthorized request - Account is not provisioned."
            };

            if (string.IsNullOrWhiteSpace(errorResponseContent))
            {
                return false;
            }

            AzureSecurityApiErrorContent errorContent;
            try
            {
                // Only JsonException is caught, so invalid JSON counts as "not a license error"
                // instead of failing the caller.
                errorContent = JsonConvert.DeserializeObject<AzureSecurityApiErrorContent>(errorResponseContent);
            }
            catch (JsonException)
            {
                return false;
            }

            // Both a missing error object and any code other than Unauthorized rule out a license
            // error before the message is looked at.
            if (errorContent?.Error == null || !string.Equals(errorContent.Error.Code, "Unauthorized", StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            // Whitespace is trimmed first and trailing periods second, and the known messages also
            // lose their trailing period. So "  unauthorized request - no active license found.  "
            // becomes "unauthorized request - no active license found", which matches the first
            // entry. A null message stays null and matches neither entry.
            string normalizedMessage = errorContent.Error.Message?.Trim().TrimEnd('.');
            return licenseIssues.Any(message =>
                string.Equals(normalizedMessage, message.TrimEnd('.'), StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns null when no proxy is found, so null means "unknown" rather than any MFA state.
        /// </summary>
        public UserMfaStateEnum? GetUserMfaState(int itemId, string userAzureObjectId, bool suppressErrorLog = false)
        {
            UserMfaStateEnum? result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_USER_MFA_STATE",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetUserMfaState(settings, userAzureObjectId);
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Skipped silently when no proxy is found.
        /// </summary>
        public void UpdateUserMfaState(int itemId, string userAzureObjectId, UserMfaStateEnum mfaState)
        {
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "UPDATE_USER_MFA_STATE",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                    proxy?.UpdateUserMfaState(settings, userAzureObjectId, mfaState);
                });
        }

        /// <summary>
        /// Returns null when no proxy is found. Unlike GetUserMfaState, it takes no
        /// suppressErrorLog argument.
        /// </summary>
        public UserStrongAuthentication GetAADUserStrongAuthenticationData(int itemId, string userAzureObjectId)
        {
            UserStrongAuthentication result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_USER_MFA_STATE",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetAADUserStrongAuthenticationData(settings, userAzureObjectId);
                    }
                });

            return result;
        }

        #endregion

        #region Intune Apple MDM - Vpp Tokens

        /// <summary>
        /// Returns null both when no proxy is found and when the proxy response is null.
        /// </summary>
        public IEnumerable<IntuneAppleVppToken> GetIntuneAppleVppTokens(int itemId, bool suppressErrorLog = false)
        {
            IEnumerable<IntuneAppleVppToken> result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_INTUNE_APPLE_VPP_TOKENS",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetIntuneAppleVppTokens(settings)?.Tokens;
                    }
                }, suppressErrorLog);

            return result;
        }

        #endregion

        /// <summary>
        /// Unlike the other methods, this one throws instead of returning a default value. The
        /// query is written to the task log first, then both a missing proxy and a missing tenant
        /// raise an error. Every failure is logged and rethrown, and some are first tagged with a
        /// status code through CallerFacingError.Mark.
        /// </summary>
        public string ExecuteDefenderHuntingQuery(int itemId, string query)
        {
            using (_taskManager.StartTask(
                       MicrosoftOnlineServices,
                       "EXECUTE_DEFENDER_HUNTING_QUERY",
                       itemId))
            {
                try
                {
                    _taskManager.Write($"query: {query}");

                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);

                    // settings?.TenantId == null covers both a null settings object and a TenantId
                    // with no value. Either case gets the code 403.
                    if (proxy == null || settings?.TenantId == null)
                    {
                        throw CallerFacingError.Mark(new InvalidOperationException(
                            $"Defender Advanced Hunting is unavailable for organization {itemId}: " +
                            "no Microsoft 365 tenant is configured."), 403);
                    }

                    return proxy.ExecuteDefenderHuntingQuery(settings, query);
                }
                catch (Exception ex)
                {
                    // ArgumentException, including subclasses such as ArgumentNullException, is
                    // tagged 400. The 403 error raised above is an InvalidOperationException, so
                    // it keeps its own tag.
                    if (ex is ArgumentException)
                    {
                        CallerFacingError.Mark(ex, 400);
                    }

                    _taskManager.WriteError(ex, $"Defender hunting query failed for organization {itemId}.");
                    // A bare throw rethrows the same exception object with its stack trace, so the
                    // tag set on it reaches the caller.
                    throw;
                }
            }
        }

        #region Intune Windows Autopilot

        /// <summary>
        /// Returns null when no proxy is found or the proxy returns no count response.
        /// </summary>
        public long? GetWindowsAutopilotProfilesCount(int itemId, bool suppressErrorLog = false)
        {
            long? result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_WINDOWS_AUTOPILOT_PROFILES_COUNT",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetWindowsAutopilotProfilesCount(settings)?.Count;
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// includeAssignments is passed on unchanged. The method returns null when no proxy is
        /// found.
        /// </summary>
        public IntuneWindowsAutopilotProfile[] GetWindowsAutopilotProfiles(int itemId, bool includeAssignments)
        {
            IntuneWindowsAutopilotProfile[] result = null;
            _taskManager.RunActionInsideTask(
                MicrosoftOnlineServices,
                "GET_WINDOWS_AUTOPILOT_PROFILES",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetWindowsAutopilotProfiles(settings, includeAssignments);
                    }
                });

            return result;
        }

        #endregion
    }
}
