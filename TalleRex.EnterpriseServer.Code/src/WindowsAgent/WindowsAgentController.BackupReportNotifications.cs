/*
 * Generates the daily device backup reports and emails each recipient a summary letter with a
 * spreadsheet attached. GenerateDeviceBackupReport builds a report for each active device object,
 * then the O365 report, then calls SendNotificationLetters. SendNotificationLetters builds one
 * letter model from VM rows and O365 rows, and the local Collect function records every Error or
 * NotSeen item in three failure collections. The full model goes to recipient 1 and a per-user
 * clone goes to each user, each sent through PrepareModelAndSendEmailAsync; afterwards a
 * backup-failure ticket is ensured for each package that has failures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	/// <summary>
	/// Handles Windows Agent backup reporting and notification operations.
	/// </summary>
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Generates the device backup reports for the specified date and sends the notification letters.
        /// </summary>
        /// <param name="date">The date of report</param>
        /// <returns></returns>
        public async Task GenerateDeviceBackupReport(DateTime date)
        {
            // Each key/value pair is handed to the per-device overload together with the report
            // date.
            var list = _windowsAgentDataProvider.GetDeviceBackupActiveObjects(null, date);
            
            foreach (var kv in list)
            {
                // Called once for each device, before that device's report is generated.
                _taskManager.InterruptionPoint();
                GenerateDeviceBackupReport(kv.Key, kv.Value, date);
            }
            // Runs after all device reports and before the letters are sent, which read O365
            // report objects for the same date.
            GenerateVeeamO365Report(date);

            // Awaited, so this method completes only after every letter and ticket step has
            // finished or thrown.
            await SendNotificationLetters(date);
        }

        /// <summary>
        /// These settings are the same ones PrepareModelAndSendEmailAsync reads to decide whether
        /// an AI summary is built and which result flags the recipient's copy keeps.
        /// </summary>
        public BackupReportNotificationSettings GetNotificationSettings(int userId)
            => _windowsAgentDataProvider.GetNotificationSettings(userId);

        public void SetNotificationSettings(int userId, BackupReportNotificationSettings settings)
            => _windowsAgentDataProvider.SetNotificationSettings(userId, settings);

        /// <summary>
        /// Send notification letters
        /// </summary>
        /// <param name="date">The date of report</param>
        /// <returns></returns>
        public async Task SendNotificationLetters(DateTime date)
        {
            // The task handle is disposed in the finally block on every exit path, including the
            // early return when there are no users and a rethrown exception.
            var task = _taskManager.StartTask("WINDOWS_AGENT", "SendNotificationLetters");

            try
            {
                var model = new BackupReportNotificationsLetter
                {
                    Date = date.ToShortDateString()
                };

                // Collect backup failures during the loop so ConnectWise tickets can be
                // ensured once all users/emails have been processed.
                var allFailures = new List<BackupReportFailureItem>();
                // Holds only failures whose PackageId is greater than zero, so items with a
                // missing PackageId (stored as 0) never lead to a ticket.
                var failuresByPackageId = new Dictionary<int, List<BackupReportFailureItem>>();
                // Keyed by report user id; users with no failures have no entry and get an empty
                // list when their letter is sent.
                var failuresByUserId = new Dictionary<int, List<BackupReportFailureItem>>();

                #region VM
                var tableUsers = this._windowsAgentDataProvider.GetBackupReportUsersByDate(date.Date);
                foreach (DataRow userRow in tableUsers.Rows)
                {
                    var user = new BackupReportNotificationsLetterUser
                    {
                        Id = (int)userRow["UserId"],
                        Name = userRow["Username"].ToString()
                    };

                    // maximalNumberOfDays starts as null and stays null if no row has both dates,
                    // which later prints as "N/A".
                    var tableObjects = this._windowsAgentDataProvider.GetBackupReportObjectsByDate(user.Id, date);
                    int? maximalNumberOfDays = null;
                    foreach (DataRow objectItem in tableObjects.Rows)
                    {
                        Type enumType = typeof(BackupReportObjectResultFlag);
                        // The stored integer is cast to BackupReportObjectResult, and that
                        // member's name is parsed into BackupReportObjectResultFlag. The mapping
                        // goes by name, not by numeric value.
                        var resultInt = (BackupReportObjectResult)((int)objectItem["Result"]);
                        var resultTemp = (BackupReportObjectResultFlag)Enum.Parse(enumType, resultInt.ToString());

                        user.Records.Add(new BackupReportNotificationsLetterUserItem
                        {
                            DeviceName = objectItem["DeviceName"].ToString(),
                            ObjectName = objectItem["ObjectName"].ToString(),
                            SuccessCopiesCount = objectItem["SuccessCopiesCountStr"].ToString(),
                            WarningCopiesCount = objectItem["WarningCopiesCount"].ToString(),
                            ErrorCopiesCount = objectItem["ErrorCopiesCount"].ToString(),
                            LastBackupDate = objectItem["LastBackupDate"].ToString(),
                            NumberOfDaysSinceLastSeen = objectItem["NumberOfDaysSinceLastSeen"].ToString(),
                            NumberOfDaysSinceLastBackup = objectItem["NumberOfDaysSinceLastBackup"].ToString(),
                            Result = objectItem["ResultStr"].ToString(),
                            ResultFlag = resultTemp,
                            ResultReason = objectItem["ResultReason"].ToString(),
                            Reason = objectItem["ReasonStr"].ToString(),
                            Notes = objectItem["Notes"].ToString(),
                            Status = objectItem["StatusStr"].ToString()
                        });

                        // A row counts as a failure when the Error or the NotSeen bit is set;
                        // Success and Warning rows are reported but not collected.
                        if ((resultTemp & (BackupReportObjectResultFlag.Error | BackupReportObjectResultFlag.NotSeen)) != 0)
                        {
                            var userId = user.Id;
                            // PackageId is unboxed directly when it is an int, becomes 0 for
                            // DBNull, and otherwise goes through Convert.ToInt32. Reason is
                            // ResultReason alone when ReasonStr is empty, otherwise "ResultReason
                            // (ReasonStr)".
                            var failure = new BackupReportFailureItem
                            {
                                PackageId = objectItem["PackageId"] is int id
                                    ? id
                                    : objectItem["PackageId"] == DBNull.Value
                                        ? 0
                                        : Convert.ToInt32(objectItem["PackageId"]),
                                ObjectName = objectItem["ObjectName"].ToString(),
                                ObjectType = "VM",
                                Reason = string.IsNullOrEmpty(objectItem["ReasonStr"].ToString())
                                    ? objectItem["ResultReason"].ToString()
                                    : $"{objectItem["ResultReason"]} ({objectItem["ReasonStr"]})",
                                Result = objectItem["ResultStr"].ToString()
                            };

                            Collect(userId, failure);
                        }

                        // Age is CreationTime minus LastBackupDate, rounded to whole days; for
                        // example, 2.6 days becomes 3. The largest age across the user's rows
                        // becomes the oldest RPO.
                        if (objectItem["LastBackupDate"] != DBNull.Value && objectItem["CreationTime"] != DBNull.Value)
                        {
                            int numberOfDaysSinceLastBackup = (int)Math.Round(((DateTime)objectItem["CreationTime"] - (DateTime)objectItem["LastBackupDate"]).TotalDays);
                            if (maximalNumberOfDays == null || numberOfDaysSinceLastBackup > maximalNumberOfDays)
                                maximalNumberOfDays = numberOfDaysSinceLastBackup;
                        }
                    }

                    int totalVms = user.Records.Count;
                    int vmSuccess = user.Records.Count(r => r.ResultFlag == BackupReportObjectResultFlag.Success);
                    int vmWarning = user.Records.Count(r => r.ResultFlag == BackupReportObjectResultFlag.Warning);
                    // Failed is every record whose flag is not exactly Success or Warning, so
                    // NotSeen and combined flags count as failed. Example: 10 records, 6 Success
                    // and 1 Warning give "3/10".
                    int vmFailed = totalVms - vmSuccess - vmWarning;

                    user.TotalVms = totalVms;
                    user.OldestBackupCopyRpo = maximalNumberOfDays?.ToString() ?? "N/A";
                    user.VmSuccessBackupCopyCountStr = $"{vmSuccess}/{totalVms}";
                    user.VmWarningBackupCopyCountStr = $"{vmWarning}/{totalVms}";
                    user.VmFailedBackupCopyCountStr = $"{vmFailed}/{totalVms}";

                    model.Users.Add(user);
                }
                #endregion

                #region O365
                // O365 rows for all users are grouped by UserId, and each group is merged into the
                // letter user already built from VM rows, when there is one.
                foreach (var o365User in GetVeeamO365ReportObjectsByDate(null, date.Date).GroupBy(x => x.UserId))
                {
                    var user = model.Users.FirstOrDefault(x => x.Id == o365User.Key);
                    if (user == null)
                    {
                        // A user who has only O365 rows gets an empty VM record list. Their VM
                        // totals and count strings are never set here.
                        user = new BackupReportNotificationsLetterUser
                        {
                            Id = o365User.Key,
                            Name = o365User.First().UserName,
                            Records = new List<BackupReportNotificationsLetterUserItem>()
                        };
                        model.Users.Add(user);
                    }

                    // Replaced for each group, so every user's O365 list holds only that group's
                    // rows.
                    user.O365Records = new List<BackupReportNotificationsLetterO365Item>();
                    foreach (var row in o365User)
                    {
                        var resultFlag = (BackupReportObjectResultFlag)Enum.Parse(typeof(BackupReportObjectResultFlag), row.Result.ToString());

                        user.O365Records.Add(new BackupReportNotificationsLetterO365Item
                        {
                            CategoryStr = row.CategoryStr,
                            DeviceName = row.DeviceName,
                            LastBackupDate = row.LastBackupDate?.ToString(),
                            ObjectName = row.ObjectName,
                            LastSeenDaysCountStr = row.LastSeenDaysCountStr,
                            LastBackupDaysCountStr = row.LastBackupDaysCountStr,
                            ObjectType = row.ObjectType.ToString(),
                            ResultStr = row.ResultStr,
                            ResultFlag = resultFlag
                        });

                        // Same failure rule as for VM rows, but the Reason comes from CategoryStr
                        // and the type from the row's ObjectType.
                        if ((resultFlag & (BackupReportObjectResultFlag.Error | BackupReportObjectResultFlag.NotSeen)) != 0)
                            Collect(user.Id, new BackupReportFailureItem
                            {
                                PackageId = row.PackageId,
                                ObjectName = row.ObjectName,
                                ObjectType = row.ObjectType.ToString(),
                                Reason = row.CategoryStr,
                                Result = row.ResultStr
                            });
                    }

                    // Failed is computed as for VMs: everything that is not exactly Success or
                    // Warning.
                    int totalO365 = user.O365Records.Count;
                    int o365Success = user.O365Records.Count(r => r.ResultFlag == BackupReportObjectResultFlag.Success);
                    int o365Warning = user.O365Records.Count(r => r.ResultFlag == BackupReportObjectResultFlag.Warning);
                    int o365Failed = totalO365 - o365Success - o365Warning;

                    user.TotalO365Accounts = totalO365;
                    user.O365SuccessBackupCountStr = $"{o365Success}/{totalO365}";
                    user.O365WarningBackupCountStr = $"{o365Warning}/{totalO365}";
                    user.O365FailedBackupCountStr = $"{o365Failed}/{totalO365}";
                }
                #endregion

                // Local function that captures the three collections. Every failure goes into
                // allFailures and the user's list, and into the package list only when PackageId
                // is positive.
                void Collect(int userId, BackupReportFailureItem item)
                {
                    allFailures.Add(item);
                    if (item.PackageId > 0)
                    {
                        if (!failuresByPackageId.TryGetValue(item.PackageId, out var list))
                            failuresByPackageId[item.PackageId] = list = new List<BackupReportFailureItem>();
                        list.Add(item);
                    }
                    if (!failuresByUserId.TryGetValue(userId, out var userList))
                        failuresByUserId[userId] = userList = new List<BackupReportFailureItem>();
                    userList.Add(item);
                }

                // With no users, no email or ticket step runs; the finally block still disposes
                // the task.
                if (!model.Users.Any())
                    return;

                // Organization (admin) recipient receives all failures.
                await PrepareModelAndSendEmailAsync(model, 1, allFailures);

                // Each user gets a clone of the model produced by CloneForUser, along with only
                // their own collected failures.
                foreach (var user in model.Users)
                {
                    var userFailures = failuresByUserId.TryGetValue(user.Id, out var items) ? items : new List<BackupReportFailureItem>();
                    await PrepareModelAndSendEmailAsync(model.CloneForUser(user.Id), user.Id, userFailures);
                }

                // Follow-up: for each failed service plan (organization) ensure a ConnectWise ticket.
                // Each key is a PackageId (service plan id) and the value is the list of
                // failed backups for that package.
                foreach (var kv in failuresByPackageId)
                {
                    // Each package has its own try block, so a lookup or ticket error is logged
                    // and the remaining packages are still processed.
                    try
                    {
                        // The package id is resolved to the first organization GetOrganizations
                        // returns; when none is found, a warning with the failure count is written
                        // and the package is skipped.
                        var organization = _organizationController.Value
                            .GetOrganizations(kv.Key, false)
                            .FirstOrDefault();

                        if (organization == null)
                        {
                            _taskManager.WriteWarning(
                                $"SendNotificationLetters: PackageId={kv.Key} did not resolve to an Organization — skipping ConnectWise ticket for {kv.Value.Count} failed item(s).");
                            continue;
                        }

                        // All failures collected for this package are passed together under the
                        // Veeam failure category, keyed by the resolved organization id.
                        await _connectWiseController.Value.EnsureBackupFailureTicketAsync(
                            organization.Id, BackupFailureCategory.Veeam, kv.Value);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the letter building or the email sends are logged and then rethrown
                // to the caller; errors from individual packages are caught earlier and are not
                // rethrown.
                _taskManager.WriteError(ex);
                throw;
            }
            finally
            {
                task?.Dispose();
            }
        }

        /// <summary>
        /// Sends one letter to userId. It reads that user's notification settings, builds an AI
        /// failure summary when they are enabled, narrows the model by the configured result flags,
        /// uploads the spreadsheet, and emails it as an attachment.
        /// </summary>
        private async Task PrepareModelAndSendEmailAsync(BackupReportNotificationsLetter model, int userId, List<BackupReportFailureItem> failures)
        {
            var settings = _windowsAgentDataProvider.GetNotificationSettings(userId);

            // Generate the AI failure analysis up front and store it on the model so it
            // flows into the email template.
            if (settings.Enabled)
                model.AiSummary = await _backupReportAiSummaryService.BuildBackupFailureSummaryAsync(
                    1, BackupFailureCategory.Veeam, failures);

            // The scoped copy feeds both the spreadsheet bytes and the template values, so the
            // attachment and the email body reflect the same filter.
            var scopedModel = model.CloneByResultFlag(settings.ResultFlag);
            byte[] reportBytes = GenerateBackupReportNotificationsLetterBytes(scopedModel);
            // The upload under the "device-backup" category is skipped when the spreadsheet bytes
            // are null or empty.
            if (reportBytes != null && reportBytes.Length > 0)
            {
                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService,
                    userId,
                    reportBytes,
                    "device-backup",
                    $"device-backup-{userId}");
            }
            // When there are no bytes, the attachment is null and the email is still sent without
            // a file.
            var attachment = reportBytes != null && reportBytes.Length > 0
                ? new global::System.Net.Mail.Attachment(new MemoryStream(reportBytes), "Report.xlsx")
                : null;
            // Template values are built from the scoped model using the user and organization
            // controllers, and sent with the "SettingsBackupReportEmailTemplate" template and the
            // recipient's settings.
            SendEmail(userId, settings, "SettingsBackupReportEmailTemplate", scopedModel.GetTemplateHashtable(_userController.Value, _organizationController.Value), attachment);
        }

    }
}
