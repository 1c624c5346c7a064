/*
 * Rotates the Microsoft 365 application credentials of the Exchange organizations in the effective
 * user's packages, then mails a summary according to the notify flags. DoWorkAsync reads those
 * flags into fields and calls RegenerateO365ApiClientCredential. In its finally block it decides
 * whether to send through SentNotifications. For each organization the loop takes one of three
 * paths. GDAP-denied, non-external tenants only get a user sync task. Tenants with read-only app
 * permissions are rotated directly. The rest go through RegenerateO365ApiClientCredentialInternal,
 * which retries. Outcomes from all organizations gather in one ResultObject, whose IsSuccess
 * drives the notification choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline
{
    public class MosO365CredentialRegenerateTask(
                                                    Defer<IPackageController> packageController,
                                                    IExchangeServerController exchangeServerController,
                                                    ISchedulerController schedulerController,
                                                    Defer<IOrganizationController> organizationController,
                                                    IMicrosoftOnlineServicesController microsoftOnlineServicesController,
                                                    ITaskManager taskManager,
                                                    Defer<IUserController> userController,
                                                    Defer<IMailHelper> mailHelper) : SchedulerTask
    {
        /// <summary>
        /// The notify settings are kept in fields so the finally block can read them. If parsing
        /// throws first, the unparsed flags stay false, and those flags then cannot trigger a mail.
        /// </summary>
        private string _notifyEmail;

        private bool _notifyOnFail;

        private bool _notifyOnSuccess;

        /// <summary>
        /// Starts as a successful BoolResult so that the catch's AddError and the finally block
        /// have an object, even when the regeneration call throws before assigning one.
        /// </summary>
        private ResultObject _result = new BoolResult { IsSuccess = true };

        private int _userId;

        public override async Task DoWorkAsync()
        {
            // The work below runs synchronously; this await completes at once.
            await Task.CompletedTask;

            try
            {
                taskManager.Write("Start MosO365CredentialRegenerateTask");

                var schedule = taskManager.TopTask;

                // execution parameters
                _notifyEmail = schedule.GetParamValue("NOTIFY_EMAIL")?.ToString();
                // Missing flags default to false. Text other than true or false makes bool.Parse
                // throw, and the catch records that in _result.
                _notifyOnFail = bool.Parse(schedule.GetParamValue("NOTIFY_ON_FAIL")?.ToString() ?? "false");
                _notifyOnSuccess = bool.Parse(schedule.GetParamValue("NOTIFY_ON_SUCCESS")?.ToString() ?? "false");

                _userId = taskManager.TopTask.EffectiveUserId;

                _result = RegenerateO365ApiClientCredential(_userId, schedule.PackageId);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex);
                _result.AddError("", ex);
            }
            finally
            {
                // Runs after success, after handled errors and after rethrown cancellation alike.
                // After cancellation, _result is whatever was last assigned, which is the initial
                // success result if the regeneration never returned.
                taskManager.Write("End MosO365CredentialRegenerateTask");

                var hasErrors = !_result.IsSuccess;
                // With both flags set, a mail goes out every time. Otherwise NOTIFY_ON_FAIL mails
                // only when _result failed, and NOTIFY_ON_SUCCESS only when it succeeded. Example:
                // fail true, success false and a successful run send nothing.
                if (_notifyOnFail && _notifyOnSuccess || _notifyOnFail && hasErrors || _notifyOnSuccess && !hasErrors)
                {
                    SentNotifications.SendNotifyMessage(
                        mailHelper,
                        packageController,
                        organizationController,
                        taskManager,
                        userController,
                        _result,
                        hasErrors,
                        _userId,
                        _notifyEmail,
                        "MosO365CredentialsRegenerateLetter");
                }
            }
        }

        #region Helpers

        /// <summary>
        /// Walks the user's packages, then each package's Exchange organizations, checking for
        /// interruption at both levels so cancellation stops between items. A failure inside one
        /// organization's rotation is caught and recorded, and the loop moves on.
        /// </summary>
        private ResultObject RegenerateO365ApiClientCredential(int userId, int packageId)
        {
            var result = new ResultObject { IsSuccess = true };

            // The partner type is looked up once per run. The helper uses it to choose between
            // regenerating and updating the credential.
            var cloudSolutionPartnerType = microsoftOnlineServicesController.GetCloudSolutionPartnerType(userId);

            var myPackages = packageController.Value.GetMyPackages(userId);
            foreach (var package in myPackages)
            {
                taskManager.InterruptionPoint();

                foreach (var org in exchangeServerController.GetExchangeOrganizations(package.PackageId, true))
                {
                    taskManager.InterruptionPoint();

                    var settings = organizationController.Value.GetOrganizationO365Settings(org.Id);

                    var packageSchedules = new List<ScheduleInfo>();
                    // The package's schedules are fetched before the tenant check, through
                    // RepeatingRunAttempts given 5, 5000 and "deadlock". That one list is then
                    // shared by the policy task calls for this organization.
                    TalleRex.Base.Common.Utils.RepeatingRunAttempts(5, 5000, "deadlock", () => packageSchedules = schedulerController.GetAllSchedulers(org.PackageId));

                    // Organizations without settings or a TenantId are skipped entirely, including
                    // the policy task creation at the end of the loop.
                    if (settings?.TenantId is null)
                        continue;

                    var isExternal = settings.IsExternalTenantBool;

                    // A tenant that denies GDAP and is not external gets no rotation. The warning
                    // is added only when it already has an app client id. Only the user sync task
                    // is created before moving to the next organization.
                    if (settings.CustomerDeniesGdap && !isExternal)
                    {
                        if (!string.IsNullOrEmpty(settings.TenantApplicationClientId))
                        {
                            var info = $"Organization '{org.Name}' denies GDAP: its app credentials are not rotated here. Renew them with tenant admin consent in Azure Settings.";
                            taskManager.WriteWarning(info);
                            result.InfoMessages.Add(info);
                        }

                        organizationController.Value.CreateUserSyncTaskByPolicyForOrg(userId, org, result, org.PackageId, packageSchedules);
                        continue;
                    }

                    try
                    {
                        // When permissions are not read-only, rotation goes through the helper,
                        // guarded by a GDAP check for non-external tenants. Because ||
                        // short-circuits, external tenants never call
                        // PolicyMatchRelationshipExists.
                        if (!settings.AppPermissionsReadOnly)
                        {
                            if (isExternal)
                                taskManager.Write($"Organization '{org.Name}' is an External tenant: GDAP relationship check skipped.");

                            if (isExternal || microsoftOnlineServicesController.PolicyMatchRelationshipExists(org.Id, true))
                            {
                                var res = RegenerateO365ApiClientCredentialInternal(org, cloudSolutionPartnerType);
                                result.InfoMessages.AddRange(res.InfoMessages);
                                result.ErrorCodes.AddRange(res.ErrorCodes);
                                // With &=, one failed organization turns the whole run's IsSuccess
                                // false. A missing relationship below is only a warning and leaves
                                // IsSuccess unchanged.
                                result.IsSuccess &= res.IsSuccess;
                            }
                            else
                            {
                                var info = $"Organization '{org.Name}' doesn't have a policy match GDAP Admin relationship";
                                taskManager.WriteWarning(info);
                                result.InfoMessages.Add(info);
                            }
                        }
                        else
                        {
                            // Read-only tenants skip the partner-type choice and the retry helper.
                            // They rotate credentials directly, then re-apply permissions at
                            // UserManagement scope when user management is allowed, otherwise at
                            // ReadOnly.
                            var scope = settings.AppPermissionsAllowUserManagement
                                ? Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope.UserManagement
                                : Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope.ReadOnly;

                            microsoftOnlineServicesController.RegenerateApplicationCredentials(org.Id);
                            microsoftOnlineServicesController.AddApplicationApiPermissions(org.Id, scope);

                            var info = $"Organization '{org.Name}' " +
                                       $"App permissions are set to {scope}. Credentials rotated and permissions re-applied.";
                            taskManager.Write(info);
                            result.InfoMessages.Add(info);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is recorded under the organization's name so the loop can
                        // continue with the next organization.
                        var info = $"Organization '{org.Name}'";
                        taskManager.WriteError(ex, info);
                        result.AddError(info, ex);
                    }

                    // Policy scheduled tasks are created for every organization that passed the
                    // tenant and GDAP checks, whether its rotation succeeded or threw.
                    organizationController.Value.CreateScheduledTaskByPolicyForOrg(userId, org, result, org.PackageId, packageSchedules);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the partner-specific credential call inside RepeatingRunAttempts given 5 and 30000,
        /// with the lambda returning that attempt's IsSuccess. Lanvalia partners regenerate the
        /// credential, and others update it. result keeps the value from the last attempt.
        /// </summary>
        private ResultObject RegenerateO365ApiClientCredentialInternal(Providers.Base.Common.ServiceProviderItem organization,
        CloudSolutionPartnerType cloudSolutionPartnerType)
        {
            var result = new ResultObject { IsSuccess = true };

            try
            {
                TalleRex.Providers.Base.Common.Utils.RepeatingRunAttempts(5, 30000,
                    () =>
                    {
                        result = cloudSolutionPartnerType == CloudSolutionPartnerType.Lanvalia
                            ? microsoftOnlineServicesController.RegenerateO365ApiClientCredential(organization.Id)
                            : microsoftOnlineServicesController.UpdateO365ApiClientCredential(organization.Id);

                        return result.IsSuccess;
                    });

                // Failure codes are folded into the info message and then cleared. The caller's
                // ErrorCodes.AddRange therefore copies none, but IsSuccess stays false and still
                // fails the run.
                if (!result.IsSuccess)
                {
                    var info = $"Can't generate/update credential for org = {organization.Name}. " + string.Join(";", result.ErrorCodes);
                    taskManager.WriteError(info);
                    result.InfoMessages.Add(info);
                    result.ErrorCodes.Clear();

                    return result;
                }

                var infoMes = $"Credential have been successfully generated/updated for org = {organization.Name}";
                taskManager.Write(infoMes);
                result.InfoMessages.Add(infoMes);
            }
            catch (Providers.Base.Common.BusinessErrorException ex)
            {
                // Business error messages are concatenated, each followed by "; ", e.g. errors "A"
                // and "B" give "A; B; ".
                var info = $"Can't generate/update credential for org = '{organization.Name}'. " + ex.Errors.Aggregate("", (current, error) => current + error.Message + "; ");
                taskManager.WriteError(ex, info);
                result.AddError(info);
            }
            catch (Exception ex)
            {
                var info = $"Can't generate/update credential for org = {organization.Name}";
                taskManager.WriteError(ex, info);
                result.AddError(info, ex);
            }

            return result;
        }

        #endregion
    }
}
