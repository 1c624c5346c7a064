/*
 * Renews the Office 365 API client credential of the Exchange organizations in each package
 * returned for the task's effective user. Organizations without O365 settings or a tenant id are
 * skipped. The rest are renewed unconditionally when APPLY_FOR_ALL is true, and otherwise only
 * when the current credential ends within VALIDITY_PERIOD days. Failures are logged per
 * organization and do not stop the loop.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Providers.Common;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.EnterpriseServer
{
    public class MosO365CredentialRegenerateTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE";

        public override void DoWork()
        {
            // VALIDITY_PERIOD is a number of days, added to the current UTC time when the end date
            // is checked.
            var validityPeriod = Convert.ToInt32(TaskManager.TopTask.GetParamValue("VALIDITY_PERIOD"));
            var applyForAll = Convert.ToBoolean(TaskManager.TopTask.GetParamValue("APPLY_FOR_ALL"));
            
            RegenerateO365ApiClientCredential(TaskManager.TopTask.EffectiveUserId, validityPeriod, applyForAll);
        }

        private void RegenerateO365ApiClientCredential(int userId, int validityPeriod, bool applyForAll)
        {
            var packages = PackageController.GetMyPackages(userId);
            foreach (var package in packages)
            {
                var organizations = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);
                foreach (var org in organizations)
                {
                    var o365Settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                    if (o365Settings == null || !o365Settings.TenantId.HasValue)
                    {
                        continue;
                    }

                    // Apply-for-all skips reading the existing credential, so an organization is
                    // renewed even when its current credential cannot be fetched.
                    if (applyForAll)
                    {
                        RegenerateO365ApiClientCredential(org.Id);
                        continue;
                    }

                    try
                    {
                        var getCredentialResult = MicrosoftOnlineServicesController.GetO365ApiClientCredential(org.Id);
                        if (!getCredentialResult.IsSuccess)
                        {
                            TaskManager.WriteError(
                                $"Can't get credential for orgId = {org.Id}. {string.Join(";", getCredentialResult.ErrorCodes)}");
                            continue;
                        }

                        TaskManager.Write($"apiClientCred period: {getCredentialResult.Value?.StartDate} - {getCredentialResult.Value?.EndDate}");
                        // EndDate is nullable; if it or the credential value is null, the lifted
                        // comparison is false and nothing is renewed. For example, with validity
                        // 30, an end date 20 days ahead satisfies end ≤ now+30, so the credential
                        // is renewed; an end date 40 days ahead is kept.
                        var endDate = getCredentialResult.Value?.EndDate;
                        if (endDate <= DateTime.UtcNow.AddDays(validityPeriod))
                        {
                            RegenerateO365ApiClientCredential(org.Id);
                        }
                    }
                    catch (Exception e)
                    {
                        TaskManager.WriteError(e, $"Can't get credential for orgId = {org.Id}");
                    }
                }
            }
        }

        /// <summary>
        /// Regenerates one organization's credential, logging failed results and exceptions instead
        /// of throwing, so the caller moves on to the next organization.
        /// </summary>
        private void RegenerateO365ApiClientCredential(int itemId)
        {
            try
            {
                var result = MicrosoftOnlineServicesController.RegenerateO365ApiClientCredential(itemId);
                if (!result.IsSuccess)
                {
                    TaskManager.WriteError($"Can't generate credential for orgId = {itemId}. {string.Join(";", result.ErrorCodes)}");
                    return;
                }

                TaskManager.Write($"Credential have been successfully generated for orgId = {itemId}");
            }
            catch (Exception e)
            {
                TaskManager.WriteError(e, $"Can't generate credential for orgId = {itemId}");
            }
        }
    }
}
