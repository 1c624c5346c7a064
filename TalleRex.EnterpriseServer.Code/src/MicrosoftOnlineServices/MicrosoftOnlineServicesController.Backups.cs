/*
 * Handles backup data for organizations: it reads and saves per-item protection settings, runs the
 * Microsoft 365 Backup service app lifecycle, collects daily backup reports and emails report
 * letters. Each lifecycle method opens a task with StartM365BackupTask inside a using block, gets
 * the organization's online service and settings from _microsoftOnlineServiceUtils, calls the
 * service, copies the service's external log into the task log and turns a Failed status into an
 * exception. SyncBackupsInternal clears the stored items for the report date, then collects Azure
 * and Microsoft 365 packages in separate try blocks so a failure in one does not stop the other.
 * Both packages are saved under a policy built from settings that GetAzureBackupUserSettings
 * picks. Every step writes its progress and errors through the shared _taskManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.Common;
using ExternalLogLevel = TalleRex.Providers.Base.Common.ExternalLogLevel;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    { 
        /// <summary>
        /// Forwards all filters to the data provider unchanged; the date is taken by readonly
        /// reference, and actorId is passed by name so the optional parameter lines up.
        /// </summary>
        public DataTable GetBackupReportObjectsByDate(int? userId, in DateTime date, int? result, int? category,
            BackupReportMetric metric, int? actorId = null)
        {
            return _azureDataProvider.GetBackupReportObjectsByDate(userId, date, result, category, metric, actorId: actorId);
        }

        public AzureBackupsProtectedItemsSettings GetBackupProtectedItemsSettings(int itemId, string azureId)
        {
            // The row is matched on both ItemId and AzureId; when no row matches, FirstOrDefault
            // gives null and the mapper receives null.
            using var db = _dbContextFactory.Create();
            return EsMapper.ToAzureBackupsProtectedItemsSettings(
                db.AzureBackupsProtectedItemsSettings.FirstOrDefault(o =>
                    o.ItemId == itemId && o.AzureId == azureId));
        }

        public void UpdateBackupProtectedItemsSettings(AzureBackupsProtectedItemsSettings settings)
        {
            using var db = _dbContextFactory.Create();
            // Upsert keyed on the pair ItemId and AzureId: Any only checks existence, so the
            // stored row is not loaded, and a freshly mapped entity is either attached as modified
            // or added as new.
            if (db.AzureBackupsProtectedItemsSettings.Any(o => o.ItemId == settings.ItemId && o.AzureId == settings.AzureId))
            {
                db.Update(EsMapper.ToAzureBackupsProtectedItemsSettingsEntity(settings));
            }
            else
            {
                db.Add(EsMapper.ToAzureBackupsProtectedItemsSettingsEntity(settings));
            }

            // Nothing is written until SaveChanges; the context is disposed when the method
            // returns.
            db.SaveChanges();
        }

        public AzureProtectedItem GetAzureBackupProtectedItem(int id)
        {
            return _azureDataProvider.GetAzureBackupProtectedItem(id);
        }

        public int GetAzureBackupProtectedItemOrgItemId(int id)
        {
            using var db = _dbContextFactory.Create();
            // ItemId is nullable here, so the result is 0 when no protected item has this id or
            // its ItemId is null. For example, an unknown id makes FirstOrDefault return null and
            // the method returns 0.
            return
                db.AzureBackupsProtectedItems.Where(i => i.Id == id)
                    .Select(i => i.ItemId)
                    .FirstOrDefault()
                ?? 0;
        }

        /// <summary>
        /// Queries the M365 Backup service app state of an organization at Microsoft.
        /// </summary>
        public M365BackupServiceAppStatus GetM365BackupServiceAppStatus(int itemId)
        {
            // The returned task object is disposed at the end of the block, on a normal return and
            // when an exception leaves it.
            using (
                StartM365BackupTask("M365_BACKUP_CHECK_SERVICE_APP_STATUS", itemId))
            {
                OrganizationO365Settings orgSettings;
                // The out parameter receives the organization's settings, which every later
                // service call in these methods takes as input.
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, itemId);
                var result = mos.GetM365BackupServiceAppStatus(orgSettings);
                // Unlike the register, cancel and remove methods, a Failed status here is returned
                // to the caller rather than thrown.
                WriteM365BackupTaskLog(result);
                return result;
            }
        }

        /// <summary>
        /// Completes the M365 Backup service app registration and activation at Microsoft.
        /// </summary>
        public M365BackupServiceAppStatus RegisterAndActivateM365BackupServiceApp(int itemId, string authCode,
            string redirectUri, bool confirmTakeover)
        {
            using (
                StartM365BackupTask("REGISTER_M365_BACKUP_SERVICE_APP", itemId))
            {
                // Written inside the using block so the line goes to the task just started for
                // this item.
                _taskManager.Write($"RegisterAndActivateM365BackupServiceApp started. OrgItemId={itemId}, ConfirmTakeover={confirmTakeover}");
                try
                {
                    OrganizationO365Settings orgSettings;
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, itemId);
                    var result = mos.RegisterAndActivateM365BackupServiceApp(orgSettings, authCode, redirectUri, confirmTakeover);
                    WriteM365BackupTaskLog(result);

                    // Builds one summary line. Takeover details are added only when
                    // TakeoverRequired is set, and the error suffix only when ErrorMessage is not
                    // empty. For example, Status Failed with ErrorMessage "denied" and no takeover
                    // gives "…completed. Status=Failed. Error: denied".
                    _taskManager.Write($"RegisterAndActivateM365BackupServiceApp completed. Status={result.Status}" +
                        (result.TakeoverRequired
                            ? $". TakeoverRequired=True, ExistingController={result.ExistingControllerAppId} ({result.ExistingControllerStatus})"
                            : "") +
                        (string.IsNullOrEmpty(result.ErrorMessage) ? "" : ". Error: " + result.ErrorMessage));

                    // A Failed status becomes an exception so callers cannot take it for success.
                    // That exception is caught just below, logged again with its details and
                    // rethrown.
                    if (result.Status == M365BackupServiceAppStatusType.Failed)
                    {
                        _taskManager.WriteError("RegisterAndActivateM365BackupServiceApp error: " + result.ErrorMessage);
                        throw new Exception("M365 Backup service app registration failed: " + result.ErrorMessage);
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // Exceptions from the service and from the Failed check both arrive here;
                    // throw; rethrows them with their original stack trace.
                    _taskManager.WriteError(ex, "RegisterAndActivateM365BackupServiceApp failed.");
                    throw;
                }
            }
        }

        /// <summary>
        /// Cancels the takeover of an existing M365 Backup service app controller.
        /// </summary>
        public M365BackupServiceAppStatus CancelM365BackupServiceAppTakeover(int itemId, string authCode, string redirectUri,
            string serviceAppId)
        {
            using (
                StartM365BackupTask("CANCEL_M365_BACKUP_SERVICE_APP_TAKEOVER", itemId))
            {
                // Same flow as registration: log the start, call the service, copy its log, write
                // a summary, throw on Failed, then log and rethrow any exception.
                _taskManager.Write($"CancelM365BackupServiceAppTakeover started. OrgItemId={itemId}, ServiceAppId={serviceAppId}");
                try
                {
                    OrganizationO365Settings orgSettings;
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, itemId);
                    var result = mos.CancelM365BackupServiceAppTakeover(orgSettings, authCode, redirectUri, serviceAppId);
                    WriteM365BackupTaskLog(result);
                    // The error suffix is added only when ErrorMessage is not empty.
                    _taskManager.Write($"CancelM365BackupServiceAppTakeover completed. Status={result.Status}" +
                        (string.IsNullOrEmpty(result.ErrorMessage) ? "" : ". Error: " + result.ErrorMessage));

                    // A Failed status becomes an exception, which the catch below logs and
                    // rethrows.
                    if (result.Status == M365BackupServiceAppStatusType.Failed)
                    {
                        _taskManager.WriteError("CancelM365BackupServiceAppTakeover error: " + result.ErrorMessage);
                        throw new Exception("M365 Backup takeover cancellation failed: " + result.ErrorMessage);
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "CancelM365BackupServiceAppTakeover failed.");
                    throw;
                }
            }
        }

        /// <summary>
        /// Removes the M365 Backup service app controller. Requires a server administrator
        /// and an explicit confirmation.
        /// </summary>
        public M365BackupServiceAppStatus RemoveM365BackupServiceApp(int itemId, string serviceAppId, bool confirmRemoval)
        {
            using (
                StartM365BackupTask("REMOVE_M365_BACKUP_SERVICE_APP", itemId))
            {
                // Runs inside the task and before the confirmation check and any service call, so
                // an unauthorized caller never reaches the service.
                DemandServerAdministratorAccount(nameof(RemoveM365BackupServiceApp), itemId);

                // A call without confirmation is refused before any service call. The error is
                // written to the task log and a business error is thrown. Because this happens
                // outside the try block, the generic "failed" line below is not written for it.
                if (!confirmRemoval)
                {
                    _taskManager.WriteError(
                        "RemoveM365BackupServiceApp was called without explicit confirmation and was refused. " +
                        "Removing the controller while it is active offboards the customer's Microsoft 365 Backup " +
                        "and leaves TalleRex liable for up to 37 days of billing; the caller must confirm that " +
                        $"deliberately. OrgItemId={itemId}, ServiceAppId={serviceAppId}");
                    // Carries exactly one error, with the code M365BackupRemovalNotConfirmed and
                    // the same text as the log line.
                    throw new Providers.Base.Common.BusinessErrorException(new[]
                    {
                        new Providers.Base.Common.BusinessError
                        {
                            Code = "M365BackupRemovalNotConfirmed",
                            Message = "RemoveM365BackupServiceApp was called without explicit confirmation and was refused. " +
                                      "Removing the controller while it is active offboards the customer's Microsoft 365 Backup " +
                                      "and leaves TalleRex liable for up to 37 days of billing; the caller must confirm " +
                                      "that deliberately.",
                        },
                    });
                }

                try
                {
                    OrganizationO365Settings orgSettings;
                    var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out orgSettings, itemId);

                    // State before removal, for the log.
                    var statusBefore = mos.GetM365BackupServiceAppStatus(orgSettings);
                    // The null-conditional reads mean a null status still produces the log line,
                    // with empty values. statusBefore is only logged; it does not gate the
                    // removal.
                    _taskManager.Write(
                        $"RemoveM365BackupServiceApp started. OrgItemId={itemId}, ServiceAppId={serviceAppId}, " +
                        $"ConfirmRemoval={confirmRemoval}, StatusBeforeRemoval={statusBefore?.Status}, " +
                        $"BackupServiceStatus={statusBefore?.BackupServiceStatus}");

                    var result = mos.RemoveM365BackupServiceApp(orgSettings, serviceAppId);
                    WriteM365BackupTaskLog(result);
                    // The billing exposure end is appended only when it has a value, in the
                    // round-trip "o" format.
                    _taskManager.Write($"RemoveM365BackupServiceApp completed. Status={result.Status}" +
                        (result.BillingExposureEndDateTime.HasValue
                            ? $". Billing exposure until {result.BillingExposureEndDateTime:o}"
                            : "") +
                        (string.IsNullOrEmpty(result.ErrorMessage) ? "" : ". Error: " + result.ErrorMessage));

                    // A Failed status is turned into an exception, which the catch below logs and
                    // rethrows.
                    if (result.Status == M365BackupServiceAppStatusType.Failed)
                    {
                        _taskManager.WriteError("RemoveM365BackupServiceApp error: " + result.ErrorMessage);
                        throw new Exception("M365 Backup service app removal failed: " + result.ErrorMessage);
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "RemoveM365BackupServiceApp failed.");
                    throw;
                }
            }
        }

        /// <summary>
        /// Starts a task for the M365 Backup lifecycle, tagged with the organization name and package id.
        /// </summary>
        private TalleRex.EnterpriseServer.Code.Tasks.RunningBackgroundTask StartM365BackupTask(string taskName, int itemId)
        {
            // When no organization is found, the task is started with null arguments and package
            // id 0 instead of failing.
            var org = _organizationController.Value.GetOrganization(itemId);
            var args = org?.Name;
            return _taskManager.StartTask(
                MicrosoftOnlineServices,
                taskName,
                args,
                itemId,
                org?.PackageId ?? 0);
        }

        /// <summary>
        /// Copies the external log of a lifecycle call into the task log.
        /// </summary>
        private void WriteM365BackupTaskLog(M365BackupServiceAppStatus result)
        {
            // Both result-type overloads route to the ExternalLog overload, so a null result or a
            // null log writes nothing.
            WriteM365BackupTaskLog(result?.Log);
        }

        private void WriteM365BackupTaskLog(M365BackupPreflightResult result)
        {
            WriteM365BackupTaskLog(result?.Log);
        }

        private void WriteM365BackupTaskLog(ExternalLog log)
        {
            if (log == null)
            {
                return;
            }

            // Unlike the sync path, which passes Info and Warning levels, null is passed here as
            // the level filter.
            _taskManager.Write(log, null, prefix: "M365Backup:");
        }

        private bool CheckOverrideBackupSettingsQuotaByUserId(int userId)
        {
            // Returns true at the first package of the user whose override quota has an allocated
            // value of at least 1, and false when the user has no packages. For example, packages
            // with values 0 and 2 return true on the second.
            foreach (var package in _packageController.Value.GetPackages(userId))
            {
                var context = _packageController.Value.GetPackageContext(package.PackageId, false);
                var quota = context.Quotas["Mos.AzureBackupSettingsOverride"];
                if (quota.QuotaAllocatedValue >= 1)
                    return true;
            }

            return false;
        }

        private UserSettings GetAzureBackupUserSettings(int? userId)
        {
            // A null userId falls back to user 1. User 1 and users holding the override quota read
            // their own settings; any other user reads the settings of its owner, and an owner id
            // of 0 falls back to 1. For example, user 57 without the quota and with owner 12 reads
            // user 12's settings. Only one level is climbed: user 12's own quota is not checked.
            var targetUserId = userId ?? 1;
            if (targetUserId != 1 && !CheckOverrideBackupSettingsQuotaByUserId(targetUserId))
            {
                targetUserId = _userController.Value.GetUserInternally(targetUserId).OwnerId;
                if (targetUserId == 0) targetUserId = 1;
            }

            return _userController.Value.GetUserSettings(targetUserId, UserSettings.AZURE_BACKUP_REPORT_POLICY);
        }

        /// <summary>
        /// Sync Backups (inner, core logic)
        /// </summary>
        /// <param name="itemId">The ES service item ID</param>
        /// <param name="appSecret">The application secret</param>
        /// <param name="reportDate">The report date</param>
        private void SyncBackupsInternal(int itemId, string appSecret, DateTime reportDate)
        {
            // The outer catch logs and swallows any exception, so callers get no exception when
            // the sync fails.
            try
            {
                _taskManager.Write($"SyncBackups started for ItemId={itemId}");

                // Each missing prerequisite below is logged and ends the sync before any stored
                // data is cleared.
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    _taskManager.WriteError($"Can't get org by id {itemId}");
                    return;
                }

                var package = _packageController.Value.GetPackage(org.PackageId);
                if (package == null)
                {
                    _taskManager.WriteError($"Can't get package by id {org.PackageId}");
                    return;
                }

                var azureBackupUserSettings = GetAzureBackupUserSettings(package.UserId);
                if (azureBackupUserSettings == null)
                {
                    _taskManager.WriteError($"Can't get AzureBackupUserSettings by userId {package.UserId}");
                    return;
                }

                // A missing service or tenant is logged with Write rather than WriteError, because
                // it means the organization is simply not configured.
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var orgSettings, itemId);
                if (mos == null || orgSettings?.TenantId == null)
                {
                    _taskManager.Write($"MOS is not configured for itemId={itemId}.");
                    return;
                }

                // A non-empty secret replaces the client secret in the service's provider settings
                // before any call is made, so the collections below use it. An empty or null
                // secret leaves the configured value in place.
                if (!string.IsNullOrEmpty(appSecret))
                {
                    if (mos.Config == null)
                    {
                        _taskManager.WriteError("mos.Config is null");
                        return;
                    }

                    if (mos.Config.ProviderSettings == null)
                    {
                        _taskManager.WriteError("mos.Config.ProviderSettings is null");
                        return;
                    }

                    mos.Config.ProviderSettings["TalleRexTenantApplicationClientSecret"] = appSecret;
                }

                var backupsReportDate = reportDate;
                // Clearing runs before both collections, so if both fail, the report date has no
                // stored items.
                _azureDataProvider.ClearAzureBackupItemsByDate(itemId, backupsReportDate);

                // A single policy built from the chosen user settings is shared by both saves.
                var backupPolicy = new AzureBackupPolicy(azureBackupUserSettings);

                // 1) Azure Backups — only when an Azure subscription is configured.
                if (orgSettings.OrganizationAzureSettings?.FirstSubscriptionId != null)
                {
                    _taskManager.Write("Executing GetAzureBackupPackage...");
                    try
                    {
                        // Kept in its own try block so an Azure failure is logged and the
                        // Microsoft 365 collection below still runs.
                        var azurePackage = mos.GetAzureBackupPackage(orgSettings);
                        if (azurePackage == null)
                        {
                            _taskManager.WriteError("GetAzureBackupPackage result is null");
                        }
                        else
                        {
                            if (azurePackage.Success)
                            {
                                _taskManager.Write("Azure Backups Package: success.");
                            }
                            else
                            {
                                _taskManager.WriteError("Azure Backups Package: error.");
                            }

                            // Only Info and Warning entries of the external log are copied, with a
                            // prefix, whether or not the package succeeded.
                            _taskManager.Write(azurePackage.Log, new[] { ExternalLogLevel.Info, ExternalLogLevel.Warning }, prefix: "ExternalLog:");

                            // Only a successful package is saved; a successful but empty Azure
                            // package is still passed to the save.
                            if (azurePackage.Success)
                            {
                                _azureDataProvider.SaveBackupPackage(_taskManager, itemId, azurePackage,
                                    backupPolicy, backupsReportDate);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError("Error collecting Azure Backups:");
                        _taskManager.WriteError(ex);
                    }
                }
                else
                {
                    _taskManager.Write("Azure subscription not configured — skipping Azure Backups (VM, SQL, Blob, etc.).");
                }

                // 2) Microsoft 365 Backup
                _taskManager.Write("Executing GetMicrosoft365BackupPackage...");
                try
                {
                    // Has its own try block; an exception is logged and the sync ends normally.
                    var m365Package = mos.GetMicrosoft365BackupPackage(orgSettings);
                    if (m365Package == null)
                    {
                        _taskManager.WriteError("GetMicrosoft365BackupPackage result is null");
                    }
                    else
                    {
                        if (m365Package.Success)
                        {
                            _taskManager.Write($"Microsoft 365 Backups: success. Items={m365Package.ProtectedItems.Count}");
                        }
                        else
                        {
                            _taskManager.WriteError("Microsoft 365 Backups: error.");
                        }

                        _taskManager.Write(m365Package.Log, new[] { ExternalLogLevel.Info, ExternalLogLevel.Warning }, prefix: "ExternalLog:");

                        // Unlike the Azure branch, a successful package with no protected items is
                        // not saved.
                        if (m365Package.Success && m365Package.ProtectedItems.Count > 0)
                        {
                            _azureDataProvider.SaveBackupPackage(_taskManager, itemId, m365Package,
                                backupPolicy, backupsReportDate);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError("Error collecting Microsoft 365 Backups:");
                    _taskManager.WriteError(ex);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        private async Task PrepareModelAndSendEmailAsync(AzureBackupReportNotificationsLetter model, int userId,
            List<BackupReportFailureItem> failures)
        {
            // The notification settings are read once and drive the summary, the result filter and
            // the email.
            var settings = _azureDataProvider.GetBackupNotificationSettings(userId);

            // The AI summary is built only when the settings are enabled. The filtering, upload
            // and SendEmail below run either way, and the settings are passed on to SendEmail.
            if (settings.Enabled)
            {
                // The category is always Azure here, and the failures list is passed through
                // unchanged.
                model.AiSummary = await _backupReportAiSummaryService.BuildBackupFailureSummaryAsync(
                    userId: userId,
                    category: BackupFailureCategory.Azure,
                    failures: failures);
            }

            // The spreadsheet, the upload and the template values all use the filtered model, not
            // the original.
            var filteredModel = model.CloneByResultFlag(settings.ResultFlag);

            var bytes = GenerateBackupReportNotificationsLetterBytes(filteredModel);
            // The upload is awaited before the email is sent, and each user gets its own name
            // under "azure-backups".
            await ReportBlobUploadHelper.TryUploadAsync(
                _reportBlobService, userId, bytes, "azure-backups", $"azure-backups-{userId}");
            // An empty byte array produces no attachment, so SendEmail receives null. Otherwise
            // the bytes are wrapped in a memory stream named "Report.xlsx".
            var attachment = bytes.Length > 0
                ? new global::System.Net.Mail.Attachment(new MemoryStream(bytes), "Report.xlsx")
                : null;

            // The template values come from the filtered model and are resolved through the user
            // and organization controllers.
            SendEmail(userId, settings, "AzureBackupReportLetter", filteredModel.GetTemplateHashtable(_userController.Value, _organizationController.Value),
                attachment);
        }


    }
}
