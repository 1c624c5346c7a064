/*
 * Renews Office 365 API client credentials, as a scheduled task, for the Exchange organizations in
 * the running user's packages. DoWork reads a validity window in days and an apply-to-all flag
 * from the top task's parameters. It then passes them to the first
 * RegenerateO365ApiClientCredential overload, which walks packages and organizations and skips any
 * without O365 settings or a tenant id. Each remaining organization is renewed outright, or only
 * when its current credential ends inside the window; the itemId overload does the renewal.
 * Outcomes and per-organization failures go to the task manager's log instead of stopping the run.
 */
using System;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class MosO365CredentialRegenerateTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE";

        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<ITaskManager> _taskManager;

        public MosO365CredentialRegenerateTask(Lazy<IPackageController> packageController, Lazy<IExchangeServerController> exchangeServerController, Lazy<IOrganizationController> organizationController, Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Lazy<ITaskManager> taskManager)
        {
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            // VALIDITY_PERIOD is a number of days; a credential whose end date falls within that
            // many days from now is renewed.
            int validityPeriod = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue("VALIDITY_PERIOD"));
            bool applyForAll = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue("APPLY_FOR_ALL"));

            // The top task's effective user id decides whose packages are scanned.
            RegenerateO365ApiClientCredential(_taskManager.Value.TopTask.EffectiveUserId, validityPeriod, applyForAll);
        }

        /// <summary>
        /// Exceptions from listing packages, organizations or O365 settings are not caught here and
        /// end the whole run. Only the per-organization credential calls are guarded, so one
        /// failing organization does not stop the rest.
        /// </summary>
        private void RegenerateO365ApiClientCredential(int userId, int validityPeriod, bool applyForAll)
        {
            var packages = _packageController.Value.GetMyPackages(userId);

            foreach (var package in packages)
            {
                var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                foreach (var organization in organizations)
                {
                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                    if (o365Settings == null)
                    {
                        continue;
                    }

                    // Organizations with no settings or no tenant id are passed over; only
                    // tenant-linked organizations reach the credential calls.
                    if (!o365Settings.TenantId.HasValue)
                    {
                        continue;
                    }

                    // With APPLY_FOR_ALL set, the current credential is never read, and every
                    // qualifying organization is renewed regardless of its expiry.
                    if (applyForAll)
                    {
                        RegenerateO365ApiClientCredential(organization.Id);
                    }
                    else
                    {
                        try
                        {
                            var credentialResult = _microsoftOnlineServicesController.Value.GetO365ApiClientCredential(organization.Id);
                            // A failed lookup is logged with its joined error codes and the
                            // organization is left as is; continue moves on to the next
                            // organization.
                            if (!credentialResult.IsSuccess)
                            {
                                _taskManager.Value.WriteError($"Can't get credential for orgId = {organization.Id}. {string.Join(";", credentialResult.ErrorCodes)}");
                                continue;
                            }

                            _taskManager.Value.Write($"apiClientCred period: {credentialResult.Value?.StartDate} - {credentialResult.Value?.EndDate}");
                            var credentialEndDate = credentialResult.Value?.EndDate;
                            // Example: with validityPeriod 30, a credential ending in 20 days
                            // satisfies EndDate <= now + 30 days and is renewed, while one ending
                            // in 45 days is kept.
                            var regenerateIfSmaller = DateTime.UtcNow.AddDays(validityPeriod);
                            // A missing credential value or end date means nothing is renewed for
                            // this organization.
                            if (credentialEndDate != null && credentialEndDate <= regenerateIfSmaller)
                            {
                                RegenerateO365ApiClientCredential(organization.Id);
                            }
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError(ex, $"Can't get credential for orgId = {organization.Id}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renews one organization's credential and logs either success or the joined error codes.
        /// Exceptions are logged, not rethrown, so the calling loop keeps going.
        /// </summary>
        private void RegenerateO365ApiClientCredential(int itemId)
        {
            try
            {
                var result = _microsoftOnlineServicesController.Value.RegenerateO365ApiClientCredential(itemId);
                if (!result.IsSuccess)
                {
                    _taskManager.Value.WriteError($"Can't generate credential for orgId = {itemId}. {string.Join(";", result.ErrorCodes)}");
                    return;
                }

                _taskManager.Value.Write($"Credential have been successfully generated for orgId = {itemId}");
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex, $"Can't generate credential for orgId = {itemId}");
            }
        }
    }
}
