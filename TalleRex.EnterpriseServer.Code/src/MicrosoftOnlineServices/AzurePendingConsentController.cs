/*
 * Scans the Office 365 organizations reached through ProcessActionForAllO365Organizations for the
 * running top task's package, optionally limited to one organization. Only organizations whose
 * baseline user consent setting is DoNotAllow are processed. For each one, consent signals for its
 * tenant are refreshed first, then its consent requests are handled with the given schedule id.
 * Every exception is caught inside the callback, so a failure in one organization is logged and
 * never escapes to the enumeration.
 */
using System;
using System.Globalization;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Periodic detection of pending admin consents in Office 365 organizations.
    /// </summary>
    public class AzurePendingConsentController : IAzurePendingConsentController
    {
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IAzureAppConsentApprovalController> _azureAppConsentApprovalController;
        private readonly Defer<IAzureApplicationsController> _azureApplicationsController;
        private readonly ITaskManager _taskManager;

        public AzurePendingConsentController(
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Defer<IOrganizationController> organizationController,
            Defer<IAzureAppConsentApprovalController> azureAppConsentApprovalController,
            Defer<IAzureApplicationsController> azureApplicationsController,
            ITaskManager taskManager)
        {
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _organizationController = organizationController;
            _azureAppConsentApprovalController = azureAppConsentApprovalController;
            _azureApplicationsController = azureApplicationsController;
            _taskManager = taskManager;
        }

        /// <summary>
        /// `organizationItemId` defaults to 0 for all O365 orgs.
        /// `scheduleId` is passed on to the consent request processing.
        /// </summary>
        public void RunConsentScan(int organizationItemId = 0, int scheduleId = 0)
        {
            // The package is taken from the task already running, so the scan covers that task's
            // package.
            _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(
                _taskManager.TopTask.PackageId,
                (org, packageId, settings, mos) =>
                {
                    try
                    {
                        // Zero or a negative id means no filter; a positive id that matches no
                        // organization processes nothing.
                        if (organizationItemId > 0 && org.Id != organizationItemId)
                        {
                            return;
                        }

                        var orgSecuritySettings = _organizationController.Value
                            .GetOrganizationAzureSecuritySettings(org.Id);
                        // Missing security settings are skipped the same way as any consent
                        // setting other than DoNotAllow.
                        if (orgSecuritySettings == null
                            || orgSecuritySettings.BaselineUserConsentSettings
                            != AuthorizationPolicyUserConsent.DoNotAllow)
                        {
                            _taskManager.Write(
                                $"PendingConsentCheck for '{org.Name}' skipped (User Consent Settings is not 'Do not allow').");
                            return;
                        }

                        // The "D" format gives the hyphenated GUID without braces; a missing
                        // tenant id passes null.
                        var tenantId = settings.TenantId?.ToString("D", CultureInfo.InvariantCulture);
                        _azureApplicationsController.Value.RefreshOrgConsentSignals(
                            org.Id,
                            tenantId,
                            settings.CustomerDeniesGdap,
                            mos);

                        // Reached only after the signal refresh returned without throwing; a
                        // refresh failure skips request processing for this organization.
                        _azureAppConsentApprovalController.Value.ProcessOrgConsentRequests(
                            org.Id,
                            org.Name,
                            packageId,
                            scheduleId);
                    }
                    catch (BusinessErrorException ex)
                    {
                        // When the customer denies GDAP, a business error is logged as a warning
                        // carrying only its message; otherwise it is logged as an error with the
                        // exception.
                        if (settings.CustomerDeniesGdap)
                        {
                            _taskManager.WriteWarning(
                                $"PendingConsentCheck for '{org.Name}' failed. {ex.Message}");
                        }
                        else
                        {
                            _taskManager.WriteError(
                                ex,
                                $"PendingConsentCheck for '{org.Name}' failed");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other exception is logged as an error and swallowed, like business
                        // errors.
                        _taskManager.WriteError(
                            ex,
                            $"PendingConsentCheck for '{org.Name}' failed");
                    }
                });
        }
    }
}
