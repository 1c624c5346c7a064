/*
 * Lets the enterprise server read and change one organization's Microsoft online tenant data:
 * Defender incidents, security alerts, user MFA state, strong authentication data, directory
 * branding, Intune Apple VPP tokens and the Windows Autopilot profile count. Each method passes
 * its work as a lambda to ExecuteAction. Inside, it resolves a proxy and the organization's O365
 * settings from itemId through _microsoftOnlineServiceUtils, and calls the proxy only when both
 * exist and the settings carry a TenantId. Read methods keep a captured result that stays null or
 * false unless the call succeeds. API error responses are mostly logged through _taskManager;
 * GetSecurityAlertById instead throws for errors other than not found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.Providers.Base.Automation;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.Web;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Returns null when the organization has no proxy, settings or TenantId, when the proxy
        /// returns no response, or when the response reports an error. startWithinLastXDays is
        /// forwarded unchanged, including null.
        /// </summary>
        public EsMicrosoftDefenderIncidents GetMicrosoftDefenderIncidents(int itemId, int? startWithinLastXDays)
        {
            // The lambda captures this local and assigns it only on the success path, so every
            // early return leaves the method returning null.
            EsMicrosoftDefenderIncidents result = null;
            ExecuteAction(() =>
            {

                // The settings come back through the out parameter, and both they and the proxy
                // must be non-null before any API work is done.
                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    // With a null TenantId no proxy call is made and the result stays null, the
                    // same outcome as a missing proxy.
                    if (oO365Settings.TenantId != null)
                    {
                        var response = mos.GetMicrosoftDefenderIncidents(oO365Settings, startWithinLastXDays);

                        if (response == null)
                        {
                            // This return leaves only the lambda, not the method, which then
                            // returns the still-null result.
                            return;
                        }

                        // No Defender security license or other error;
                        if (response.HasErrors)
                        {
                            // A 403 whose body passes IsAzureSecurityApiLicenseError is treated as
                            // an expected missing license and logged as plain information. A 403
                            // without that marker falls through to the warning below.
                            if (response.ErrorStatusCode == HttpStatusCode.Forbidden && IsAzureSecurityApiLicenseError(response.ErrorResponseContent))
                            {
                                _taskManager.Write($"License for Microsoft Defender Incidents doesn't exist. Org id:'{itemId}'.");
                                return;
                            }

                            // Every other error is logged as a warning with the URL, the numeric
                            // status code and the body. The caller still receives null, so it
                            // cannot tell this case from a missing license.
                            _taskManager.WriteWarning($"Error on execute api call: '{response.ApiUrl}' for Organization Id:'{itemId}'. " +
                                                      $"Status Code: '{(int)response.ErrorStatusCode}'. " +
                                                      $"Error Content: '{response.ErrorResponseContent}'.");
                            return;
                        }


                        // Count and Incidents are copied from the response as given, with no
                        // filtering or recount.
                        result = new EsMicrosoftDefenderIncidents()
                        {
                            Count = response.Count,
                            Incidents = response.Incidents
                        };

                    }
                }


            }); // ExecuteAction

            return result;
        }

        /// <summary>
        /// Follows the same steps and outcomes as GetMicrosoftDefenderIncidents but takes no time
        /// window, leaving the choice of unresolved incidents to the proxy call.
        /// </summary>
        public EsMicrosoftDefenderIncidents GetMicrosoftDefenderUnresolvedIncidents(int itemId)
        {
            EsMicrosoftDefenderIncidents result = null;
            ExecuteAction(() =>
            {

                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        var response = mos.GetMicrosoftDefenderUnresolvedIncidents(oO365Settings);

                        if (response == null)
                        {
                            return;
                        }

                        // No Defender security license or other error;
                        if (response.HasErrors)
                        {
                            // Same license rule as above: only a 403 with a license-error body is
                            // logged as information rather than as a warning.
                            if (response.ErrorStatusCode == HttpStatusCode.Forbidden && IsAzureSecurityApiLicenseError(response.ErrorResponseContent))
                            {
                                _taskManager.Write($"License for Microsoft Defender Incidents doesn't exist. Org id:'{itemId}'.");
                                return;
                            }

                            _taskManager.WriteWarning($"Error on execute api call: '{response.ApiUrl}' for Organization Id:'{itemId}'. " +
                                                      $"Status Code: '{(int)response.ErrorStatusCode}'. " +
                                                      $"Error Content: '{response.ErrorResponseContent}'.");
                            return;
                        }


                        result = new EsMicrosoftDefenderIncidents()
                        {
                            Count = response.Count,
                            Incidents = response.Incidents
                        };

                    }
                }


            }); // ExecuteAction

            return result;
        }

        /// <summary>
        /// Nothing is returned, and nothing is logged when the organization is not linked. Any
        /// value or error the proxy reports is not inspected here.
        /// </summary>
        public void AddMicrosoftDefenderIncidentComment(int itemId, long incidentId, string comment)
        {
            ExecuteAction(() =>
            {

                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        mos.AddMicrosoftDefenderIncidentComment(oO365Settings, incidentId, comment);
                    }
                }


            }); // ExecuteAction
        }

        /// <summary>
        /// Sends the new status for one incident. The call is skipped without notice when the
        /// proxy, the settings or the TenantId is missing.
        /// </summary>
        public void UpdateMicrosoftDefenderIncidentStatus(int itemId, long incidentId,
            MicrosoftDefenderIncidentStatusEnum status)
        {
            ExecuteAction(() =>
            {

                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        mos.UpdateMicrosoftDefenderIncidentStatus(oO365Settings, incidentId, status);
                    }
                }


            }); // ExecuteAction

        }

        /// <summary>
        /// Returns whatever the proxy's default-branding call gives, or null when the organization
        /// is not linked.
        /// </summary>
        public OrganizationBranding GetOrganizationBranding(int itemId)
        {
            OrganizationBranding result = null;
            ExecuteAction(() =>
            {

                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        result = mos.GetOrganizationBrandingDefault(oO365Settings);
                    }
                }


            }); // ExecuteAction

            return result;
        }

        /// <summary>
        /// Passes on the proxy's boolean result. A false return also covers an unlinked
        /// organization, where the update is never attempted.
        /// </summary>
        public bool UpdateDirectoryBrandingProperties(int itemId, DirectoriesPropertiesUpdateModel updateModel)
        {
            var result = false;
            ExecuteAction(() =>
            {

                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        result = mos.UpdateDirectoriesProperties(oO365Settings, updateModel);
                    }
                }


            }); // ExecuteAction


            return result;
        }

        #region Services Information

        /// <summary>
        /// Forwards the window, the vendor and the status filters unchanged. Unlike the incident
        /// methods, the license check here looks only at the error body, whatever the status code.
        /// </summary>
        public IEnumerable<SecurityAlert> GetSecurityAlerts(int itemId, int? startWithinLastXDays, string vendorProvider,
            SecurityAlertStatus? status)
        {
            IEnumerable<SecurityAlert> result = null;
            ExecuteAction(() =>
            {
                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        var securityAlertsModel = mos.GetSecurityAlerts(oO365Settings, startWithinLastXDays, vendorProvider, status);

                        // No Defender security license or other error;
                        if (securityAlertsModel.HasErrors)
                        {
                            // Defender license doesn't exist;
                            if (IsAzureSecurityApiLicenseError(securityAlertsModel.ErrorResponseContent))
                            {
                                // A missing Defender license is logged as information, and the
                                // method returns null.
                                _taskManager.Write($"No Microsoft Defender license; security alerts skipped. Org id:'{itemId}'.");
                                return;
                            }


                            // Any other error is logged as a warning and likewise leaves the
                            // result null.
                            _taskManager.WriteWarning($"Error on execute api call: '{securityAlertsModel.ApiUrl}' for Organization Id:'{itemId}'. " +
                                                      $"Status Code: '{(int)securityAlertsModel.ErrorStatusCode}'. Error Content: '{securityAlertsModel.ErrorResponseContent}'.");
                            return;
                        }


                        // The null-conditional call turns a missing alert list into a null result
                        // rather than an empty sequence, which looks the same to the caller as a
                        // failure.
                        result = securityAlertsModel.SecurityAlerts?.AsEnumerable();
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Returns one alert, or null when the organization is not linked, the proxy returns
        /// nothing, or the alert is not found.
        /// </summary>
        public SecurityAlert GetSecurityAlertById(int itemId, string alertId)
        {
            SecurityAlert result = null;
            ExecuteAction(() =>
            {
                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        var securityAlert = mos.GetSecurityAlertById(oO365Settings, alertId);

                        if (securityAlert == null)
                        {
                            // A null proxy response is treated like a missing alert: null is
                            // returned and nothing is logged.
                            return;
                        }

                        // No Defender security license or other error;
                        if (securityAlert.HasErrors)
                        {
                            // A 404 is an expected outcome here and is logged only as information,
                            // so asking for a deleted or wrong id returns null.
                            if (securityAlert.ErrorStatusCode == HttpStatusCode.NotFound)
                            {
                                _taskManager.Write($"Security alert with id {alertId} not found. Org id:'{itemId}'.");
                                return;
                            }

                            // Every non-404 error is thrown from inside the lambda with the URL,
                            // the status code and the body in the message. What the caller finally
                            // sees depends on how ExecuteAction handles it.
                            throw new Exception($"Error on execute api call: '{securityAlert.ApiUrl}' for Organization Id:'{itemId}'. " +
                                                $"Status Code: '{(int)securityAlert.ErrorStatusCode}'. " +
                                                $"Error Content: '{securityAlert.ErrorResponseContent}'.");
                        }

                        
                        // On success the response object itself is returned, including its
                        // error-related properties.
                        result = securityAlert;
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Passes the whole update model to the proxy. Nothing is returned, and the proxy's outcome
        /// is not checked.
        /// </summary>
        public void UpdateSecurityAlertStatus(int itemId, SecurityAlertUpdateStatusModel securityAlertUpdateStatusModel)
        {
            ExecuteAction(() =>
            {
                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        mos.UpdateSecurityAlertStatus(oO365Settings, securityAlertUpdateStatusModel);
                    }
                }
            });
        }

        #region UserMfaState

        /// <summary>
        /// The result is nullable, so null means either an unlinked organization or a null value
        /// from the proxy.
        /// </summary>
        public UserMfaStateEnum? GetUserMfaState(int itemId, string userAzureObjectId)
        {
            UserMfaStateEnum? result = null;
            ExecuteAction(() =>
            {
                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        result = mos.GetUserMfaState(oO365Settings, userAzureObjectId);
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Writes the requested MFA state for one user, skipping the call without notice when the
        /// organization is not linked.
        /// </summary>
        public void UpdateUserMfaState(int itemId, string userAzureObjectId, UserMfaStateEnum mfaState)
        {
            ExecuteAction(() =>
            {
                MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        mos.UpdateUserMfaState(oO365Settings, userAzureObjectId, mfaState);
                    }
                }
            });
        }

        #endregion

        #region UserStrongAuthentication

        /// <summary>
        /// Returns the user's strong authentication data, or null when the organization is not
        /// linked or no attempt assigns a value.
        /// </summary>
        public UserStrongAuthentication GetAADUserStrongAuthenticationData(int itemId, string userAzureObjectId)
        {
            UserStrongAuthentication result = null;
            ExecuteAction(() =>
            {
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        // The proxy call is wrapped in Utils.RepeatingRunAttempts with a count of
                        // 3 and EntraAccessGroupAddDelayMs. Each run of the inner lambda that
                        // completes overwrites result, so the latest completed run sets the
                        // returned value.
                        Utils.RepeatingRunAttempts(3, EntraAccessGroupAddDelayMs, () =>
                        {
                            result = mos.GetAADUserStrongAuthenticationData(oO365Settings, userAzureObjectId);
                        });
                    }
                }
            });

            return result;
        }
        #endregion

        #endregion

        #region Intune Apple VPP Tokens

        /// <summary>
        /// Separates "no tokens" from "failed": success with no token list returns an empty array,
        /// while failure or an unlinked organization returns null.
        /// </summary>
        public IEnumerable<IntuneAppleVppToken> GetIntuneAppleVppTokens(int itemId)
        {
            IEnumerable<IntuneAppleVppToken> result = null;
            ExecuteAction(() =>
            {
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        var response = mos.GetIntuneAppleVppTokens(oO365Settings);

                        // No Intune license or other error;
                        if (response.HasErrors)
                        {
                            // There is no license special case here, so every API error, including
                            // a missing Intune license, is logged as a warning.
                            _taskManager.WriteWarning(
                                $"Error on execute api call: '{response.ApiUrl}' for Organization Id:'{itemId}'. " +
                                $"Status Code: '{(int)response.ErrorStatusCode}'. Error Content: '{response.ErrorResponseContent}'.");
                            return;
                        }

                        // The ?? operator replaces a null token list with an empty array, so a
                        // successful call never returns null.
                        result = response.Tokens ?? Array.Empty<IntuneAppleVppToken>();
                    }
                }
            });

            return result;
        }

        #endregion

        #region Windows Autopilot

        /// <summary>
        /// Returns the Autopilot profile count, or null when the organization is not linked or the
        /// request fails.
        /// </summary>
        public long? GetWindowsAutopilotProfilesCount(int itemId)
        {
            long? result = null;
            ExecuteAction(() =>
            {
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings oO365Settings, itemId);
                if ((mos != null) && (oO365Settings != null))
                {
                    if (oO365Settings.TenantId != null)
                    {
                        var response = mos.GetWindowsAutopilotProfilesCount(oO365Settings);

                        // No Intune license or other error;
                        if (response.HasErrors)
                        {

                            // A 400 response is taken to mean the request does not apply to this
                            // tenant. It is logged as information, and the result stays null.
                            if (response.ErrorStatusCode == HttpStatusCode.BadRequest)
                            {
                                _taskManager.Write($"Request not applicable to target tenant. Org id:'{itemId}'.");
                                return;
                            }


                            // Any other error is logged as a warning, which also leaves the result
                            // null.
                            _taskManager.WriteWarning($"Error on execute api call: '{response.ApiUrl}' for Organization Id:'{itemId}'. " +
                                                          $"Status Code: '{(int)response.ErrorStatusCode}'. " +
                                                          $"Error Content: '{response.ErrorResponseContent}'.");
                            return;
                        }


                        // The count from the response is copied into the nullable result only
                        // after the error checks have passed.
                        result = response.Count;
                    }
                }
            });

            return result;
        }
        #endregion
    }
}
