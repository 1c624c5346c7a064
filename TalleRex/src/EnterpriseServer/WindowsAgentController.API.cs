/*
 * Serves the device backup report: it reads report data, generates reports, schedules a one-time
 * report task and emails daily notification letters. Most public methods forward directly to the
 * WindowsAgentDataProvider singleton. Report generation takes its thresholds from the object's
 * last history item and fills gaps from device settings, then fixed defaults. The date-only
 * GenerateDeviceBackupReport runs every active object and then sends letters for the previous day.
 * Each letter is filtered by the recipient's result-flag settings and can carry an .xlsx
 * attachment built with OpenXML. Get/SetLastBackupReportObjectHistoryItem store a threshold only
 * when it differs from the device setting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;

namespace TalleRex.EnterpriseServer
{

    public partial class WindowsAgentController : IWindowsAgentController
    {

        /// <summary>
        /// Adds a run-once scheduler task that generates the report for one object. StartTime and
        /// NextRun are set one minute before now, so the run time has already passed when the
        /// schedule is added.
        /// </summary>
        private void AddBackupReportOneTimeTask(int deviceId, Guid objectId)
        {
            var scheduleController = _schedulerController.Value;
            var info = new ScheduleInfo();
            info.PackageId = 1;
            info.TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT";
            info.ScheduleName = "Generate Veeam Report (for VM)";
            info.ScheduleType = ScheduleType.Once;
            // FromTime and ToTime share a fixed date and differ only in time of day, covering
            // 00:00:00 through 23:59:59.
            info.FromTime = new DateTime(2000, 1, 1);
            info.ToTime = new DateTime(2000, 1, 1, 23, 59, 59);
            info.Interval = 86400;
            info.StartTime = DateTime.Now.AddMinutes(-1);
            info.NextRun = DateTime.Now.AddMinutes(-1);
            info.MaxExecutionTime = 3600;
            info.Priority = SchedulePriority.Normal;
            info.Enabled = true;
            info.WeekMonthDay = 1;
            info.HistoriesNumber = 0;
            info.Parameters = new[]
            {
                new ScheduleTaskParameterInfo
                {
                    // Each parameter repeats the schedule's TaskId, so info.TaskId has to be
                    // assigned before this array is built, as it is above.
                    TaskId = info.TaskId,
                    DataType = ScheduleTaskParameterType.DateTime,
                    ParameterId = "CREATION_DATE",
                    ParameterValue = DateTime.Now.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    TaskId = info.TaskId,
                    DataType = ScheduleTaskParameterType.Integer,
                    ParameterId = "DAYS_COUNT",
                    ParameterValue = "1"
                },
                new ScheduleTaskParameterInfo
                {
                    TaskId = info.TaskId,
                    DataType = ScheduleTaskParameterType.Text,
                    ParameterId = "OBJECT_ID",
                    ParameterValue = $"{deviceId}|{objectId}"
                }
            };
            scheduleController.AddSchedule(info);
        }

        /// <summary>
        /// Wraps the provider call in a task-manager task. An exception is written to the task log
        /// and rethrown, and CompleteTask runs in finally, so the task is closed on both success
        /// and failure.
        /// </summary>
        public BackupTimeMark GetBackupTimeMark(Guid deviceGuid)
        {
            _taskManager.Value.StartTask("WINDOWS_AGENT", "GetBackupTimeMark");
            try
            {
                return Singleton<WindowsAgentDataProvider>.Inst.GetBackupTimeMark(deviceGuid);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The read methods from here on pass their arguments, including null userId values,
        /// straight to the provider, without the task wrapping or logging that GetBackupTimeMark
        /// adds.
        /// </summary>
        public List<UserInfo> GetDeviceBackupUsers()
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetDeviceBackupUsers();
        }

        public DataTable GetDeviceBackupMetrics(int? userId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetDeviceBackupMetrics(userId);
        }

        public DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetDeviceBackupMetricDetails(userId, metric);
        }

        public DateTime? GetLatestDeviceBackupReportDate()
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetLatestDeviceBackupReportDate();
        }

        public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start,
            DateTime end)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportEvents(viewType, userId, start, end);
        }

        public DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result,
            int? category, BackupReportMetric metric)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportObjectsByDate(userId, date, result, category,
                metric);
        }

        public DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportObjectCopies(deviceId, objectId, result);
        }

        public DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetObjectHistory(deviceId, objectId, date);
        }

        public DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetObjectBriefHistory(deviceId, objectId, date);
        }

        public BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportCopyRestorePoints(deviceId, copyId);
        }

        public BackupJobSession GetBackupJobSession(int deviceId, Guid id)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupJobSession(deviceId, id);
        }

        public BackupStorage GetBackupStorage(int deviceId, Guid sessionId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupStorage(deviceId, sessionId);
        }

        public BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupRestorePoints(deviceId, storageId, date);
        }

        public BackupJob GetBackupJob(int deviceId, Guid id)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetBackupJob(deviceId, id);
        }

        /// <summary>
        /// Thresholds come from the object's last history item, which
        /// GetLastBackupReportObjectHistoryItem has already filled from device settings. The 10, 1
        /// and 1 fallbacks apply only to values that are still null after that step.
        /// </summary>
        public void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date)
        {
            var item = GetLastBackupReportObjectHistoryItem(deviceId, objectId, date);
            GenerateDeviceBackupReport(
                deviceId,
                objectId,
                date,
                item.MaxLastSeenDaysCount ?? 10,
                item.MinCopiesCount ?? 1,
                item.MinRestorePointsCount ?? 1
            );
        }

        public void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date, int maxLastSeenDaysCount, int minCopiesCount, int minRestorePointsCount)
        {
            // The task manager is passed through, so the provider can log to the current task.
            Singleton<WindowsAgentDataProvider>.Inst.GenerateDeviceBackupReport(_taskManager, deviceId, objectId, date, maxLastSeenDaysCount, minCopiesCount, minRestorePointsCount);
        }

        /// <summary>
        /// Generates a report for every active object found for the date, with no user filter
        /// (null). Each key is used as the device id and each value as the object guid. Letters are
        /// then sent for the day before, so a date of the 10th produces letters for the 9th. An
        /// exception from any object leaves the loop before letters are sent.
        /// </summary>
        public void GenerateDeviceBackupReport(DateTime date)
        {
            foreach (var item in 
                Singleton<WindowsAgentDataProvider>.Inst.GetDeviceBackupActiveObjects(null, date))
            {
                GenerateDeviceBackupReport(item.Key, item.Value, date);
            }

            SendNotificationLetters(date.AddDays(-1));
        }

        public BackupReportNotificationSettings GetNotificationSettings(int userId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.GetNotificationSettings(userId);
        }

        public void SetNotificationSettings(int userId, BackupReportNotificationSettings settings)
        {
            Singleton<WindowsAgentDataProvider>.Inst.SetNotificationSettings(userId, settings);
        }

        /// <summary>
        /// Builds one letter model listing every user who has report rows for the date, together
        /// with their records. The full model goes to the administrator and a per-user clone goes
        /// to each listed user. Failures are logged and rethrown, and the task is completed in
        /// finally.
        /// </summary>
        public void SendNotificationLetters(DateTime date)
        {
            _taskManager.Value.StartTask("WINDOWS_AGENT", "SendNotificationLetters");
            try
            {
                //initialize model
                var model = new BackupReportNotificationsLetter
                {
                    Date = date.ToShortDateString() 
                };
                // Users are looked up by date.Date, while their records below are fetched with the
                // full date value.
                var users = Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportUsersByDate(date.Date);
                foreach (DataRow userRow in users.Rows)
                {
                    var modelUser = new BackupReportNotificationsLetterUser
                    {
                        Id = (int) userRow["UserId"],
                        Name = userRow["Username"].ToString()
                    };
                    // Records are requested with no result or category filter and the default
                    // metric, so every row for the user on that date is included.
                    var records = Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportObjectsByDate(modelUser.Id, date, null, null, default(BackupReportMetric));
                    foreach (DataRow record in records.Rows)
                    {
                        // ResultFlag is derived by casting the integer Result column to
                        // BackupReportObjectResult, taking its member name and parsing that name
                        // as BackupReportObjectResultFlag. The two enums therefore have to share
                        // member names, because Enum.Parse throws on a name the flag enum lacks.
                        modelUser.Records.Add(new BackupReportNotificationsLetterUserItem
                        {
                            DeviceName = record["DeviceName"].ToString(),
                            ObjectName = record["ObjectName"].ToString(),
                            SuccessCopiesCount = record["SuccessCopiesCountStr"].ToString(),
                            WarningCopiesCount = record["WarningCopiesCount"].ToString(),
                            ErrorCopiesCount= record["ErrorCopiesCount"].ToString(),
                            LastBackupDate = record["LastBackupDate"].ToString(),
                            NumberOfDaysSinceLastSeen = record["NumberOfDaysSinceLastSeen"].ToString(),
                            Result = record["ResultStr"].ToString(),
                            ResultFlag = (BackupReportObjectResultFlag) Enum.Parse(typeof (BackupReportObjectResultFlag), ((BackupReportObjectResult) ((int) record["Result"])).ToString()),
                            ResultReason = record["ResultReason"].ToString(),
                            Reason = record["ReasonStr"].ToString(),
                            Notes = record["Notes"].ToString(),
                            Status = record["StatusStr"].ToString()
                        });
                    }
                    model.Users.Add(modelUser);
                }
                // With no users there is nothing to send. Returning here still runs the finally
                // block that completes the task.
                if (!model.Users.Any()) return;
                //notify administrator
                const int administratorUserId = 1;
                // The administrator, user id 1, receives the unfiltered model with every user's
                // records, before any per-user filtering.
                PrepareModelAndSendEmail(model, administratorUserId);
                //notify other users
                foreach (var user in model.Users)
                {
                    // CloneForUser narrows the model to this user, and PrepareModelAndSendEmail
                    // then narrows it further by that user's result flags.
                    PrepareModelAndSendEmail(model.CloneForUser(user.Id), user.Id);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Loads the recipient's notification settings and keeps only the records that match their
        /// ResultFlag. Both the template values and the attachment are built from that filtered
        /// copy, so the body and the spreadsheet show the same records. The attachment is built
        /// even when notifications are disabled, because SendEmail checks Enabled only afterwards.
        /// </summary>
        private void PrepareModelAndSendEmail(BackupReportNotificationsLetter model, int userId)
        {
            var notificationSettings = Singleton<WindowsAgentDataProvider>.Inst.GetNotificationSettings(userId);
            var modelVersion = model.CloneByResultFlag(notificationSettings.ResultFlag);
            SendEmail(userId, notificationSettings, "SettingsBackupReportEmailTemplate", modelVersion.GetTemplateHashtable(_userController.Value, _organizationController.Value),
                GenerateBackupReportNotificationsLetterAttachment(modelVersion));
        }

        /// <summary>
        /// Builds a one-sheet workbook in memory: a header row, one row per user/record pair, then
        /// column widths taken from the largest value SingleRow reports for each column. Returns
        /// null when the model has no records, so an empty spreadsheet is never attached.
        /// </summary>
        private Attachment GenerateBackupReportNotificationsLetterAttachment(BackupReportNotificationsLetter model)
        {
            bool hasAttachment = false;

            using (var memoryStream = new MemoryStream())
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(memoryStream, SpreadsheetDocumentType.Workbook))
                {
                    //create parts of spreadsheet
                    WorkbookPart workbookPart = document.AddWorkbookPart();
                    workbookPart.Workbook = new Workbook();

                    var sheets = new Sheets();
                    workbookPart.Workbook.AppendChild(sheets);

                    uint sheetCount = 1;

                    //single page
                    var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    var columns = new Columns();
                    var sheetData = new SheetData();

                    worksheetPart.Worksheet = new Worksheet();
                    worksheetPart.Worksheet.AppendChild(columns);
                    worksheetPart.Worksheet.AppendChild(sheetData);

                    // The relationship id links the sheet entry in the workbook to the worksheet
                    // part that holds the rows.
                    string relationShipId = workbookPart.GetIdOfPart(worksheetPart);

                    var pageSheet = new Sheet()
                    {
                        Id = relationShipId,
                        SheetId = sheetCount++,
                        Name = "Sheet 1"
                    };
                    sheets.Append(pageSheet);

                    uint rowCount = 1;
                    var graphics = _exchangeServerController.Value.GetSimpleGraphics();
                    var font = _exchangeServerController.Value.GetSimpleFont();
                    List<double> maximumColumnLength;

                    //first row - columns names
                    var row = _exchangeServerController.Value.SingleRow(graphics, font, out maximumColumnLength, rowCount++, "Customer", "Device", "VM", "Success Copies Count", "Warning Copies Count", "Error Copies Count", "Last Backup Date", "Number Of Days Since Last Seen", "Result", "Result Reason", "Reason", "Notes", "Status");
                    sheetData.AppendChild(row);

                    //other rows
                    foreach (var o in model.Users.SelectMany(
                        o => o.Records,
                        (o, o1) => new {User = o, Record = o1}))
                    {
                        hasAttachment = true;
                        List<double> rowMaximumColumnLength;
                        var o1 = o.Record;
                        var o2 = o.User;
                        // Each data row returns its own per-column lengths, which MergeColumnInfo
                        // folds into the header's list after the row is appended.
                        row = _exchangeServerController.Value.SingleRow(graphics, font, out rowMaximumColumnLength,
                            rowCount++, o2.Name, o1.DeviceName, o1.ObjectName,
                            o1.SuccessCopiesCount, o1.WarningCopiesCount, o1.ErrorCopiesCount,
                            o1.LastBackupDate, o1.NumberOfDaysSinceLastSeen, o1.Result, o1.ResultReason, o1.Reason, o1.Notes, o1.Status);
                        sheetData.AppendChild(row);

                        //update column sizes
                        _exchangeServerController.Value.MergeColumnInfo(maximumColumnLength, rowMaximumColumnLength);
                    }
                    //update column formatting
                    uint columnCount = 1;
                    foreach (var maxSize in maximumColumnLength)
                    {
                        // Min and Max are the same index, so each Column element sizes exactly one
                        // column. Column 1 gets the first merged value, column 2 the second, and
                        // so on.
                        var excelColumn = new Column()
                        {
                            Min = columnCount,
                            Max = columnCount,
                            BestFit = new BooleanValue(true),
                        };
                        columnCount++;
                        excelColumn.Width = new DoubleValue(maxSize);
                        excelColumn.CustomWidth = new BooleanValue(true);
                        columns.AppendChild(excelColumn);
                    }

                    // The workbook has to be saved and the document closed before
                    // memoryStream.ToArray, otherwise the package bytes are incomplete.
                    workbookPart.Workbook.Save();
                    document.Close();
                    
                    // The bytes are copied into a new MemoryStream because the using block
                    // disposes the original stream when the method returns, while the attachment
                    // is read later when the mail is sent.
                    return hasAttachment ? new Attachment(new MemoryStream(memoryStream.ToArray()), "Report.xlsx") : null;
                }
            }
        }

        /// <summary>
        /// Sends one templated email to the address in the notification settings, or nothing when
        /// those settings are disabled. Every exception, including the last failed attempt, is
        /// caught and written as a warning. A failure for one recipient therefore does not stop the
        /// letters to the remaining users.
        /// </summary>
        private void SendEmail(int userId, BackupReportNotificationSettings notificationSettings, string settingsName, TemplateHashtable hashTable, Attachment attachment)
        {
            try
            {
                if (!notificationSettings.Enabled)
                    return;
                var user = _userController.Value.GetUser(userId);
                // The mail template is looked up per user under settingsName, so subject, bodies,
                // sender and priority can differ between recipients.
                var settings = _userController.Value.GetMailTemplate(userId, settingsName);

                string subject = settings.Subject;
                // The user's HtmlMail preference selects both the HTML or text body and the isHtml
                // flag passed to SendMessage.
                bool isHtml = user.HtmlMail;
                string body = isHtml ? settings.HtmlBody : settings.TextBody;
                string from = settings.From;
                string to = notificationSettings.Email;
                MailPriority priority = settings.Priority;

                // A UserName value already supplied by the model takes precedence over the user's
                // first name.
                if (!hashTable.ContainsKey("UserName"))
                    hashTable.Add("UserName", user.FirstName);

                // Evaluate templates
                subject = _packageController.Value.EvaluateTemplate(subject, hashTable);
                body = _packageController.Value.EvaluateTemplate(body, hashTable);

                // Send email
                var attachments = attachment == null ? null : new Attachment[] { attachment };
                // A negative code from SendMessage is turned into an exception, so
                // DoSeveralAttempts treats it as a failure. Each failed attempt is written to the
                // task log with its attempt number.
                CmdUtils.DoSeveralAttempts(()=>
                {
                    int error = _mailHelper.Value.SendMessage(from, to, null, subject, body,
                        _userController.Value.GetUserGlobalMailCSSSettings(userId), priority, isHtml, attachments,
                        settings.AipLabelId);

                    if (error < 0)
                        throw BusinessErrorCodes.Throw(error);
                },
                (ex, attempt, attemptCount) => {
                    _taskManager.Value.Write($"SendEmail Error [UserId={userId}] (attempt {attempt} of {attemptCount}): {ex.Message}");
                });
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteWarning($"SendEmail Error [UserId={userId}]: {e}");
            }
        }

        /// <summary>
        /// Fills any null threshold on the stored history item from the device's settings and
        /// policies. The settings are loaded lazily, only when at least one threshold is null.
        /// </summary>
        public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date)
        {
            var result = Singleton<WindowsAgentDataProvider>.Inst.GetLastBackupReportObjectHistoryItem(deviceId, objectId, date);
            var settings = new Lazy<DeviceSettings>(() =>
            {
                return GetDeviceSettingsWithPolicies(deviceId, false);
            });
            result.MaxLastSeenDaysCount = result.MaxLastSeenDaysCount ?? settings.Value.VeeamMaxLastSeenDaysCount;
            result.MinRestorePointsCount = result.MinRestorePointsCount ?? settings.Value.VeeamMinRestorePointsCount;
            result.MinCopiesCount = result.MinCopiesCount ?? settings.Value.VeeamMinCopiesCount;
            return result;
        }

        /// <summary>
        /// Clears each threshold that equals the device setting before saving, so the stored item
        /// holds only true overrides and follows later changes to the device settings. For example,
        /// with a device MinCopiesCount of 2, an item value of 2 is stored as null and 3 is stored
        /// as 3. Settings are loaded only when some value is non-null.
        /// </summary>
        public void SetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId,
            BackupReportObjectHistoryItem item)
        {
            var settings = new Lazy<DeviceSettings>(() =>
            {
                return GetDeviceSettingsWithPolicies(deviceId, false);
            });
            if (item.MaxLastSeenDaysCount != null && item.MaxLastSeenDaysCount == settings.Value.VeeamMaxLastSeenDaysCount)
                item.MaxLastSeenDaysCount = null;
            if (item.MinRestorePointsCount != null && item.MinRestorePointsCount == settings.Value.VeeamMinRestorePointsCount)
                item.MinRestorePointsCount = null;
            if (item.MinCopiesCount != null && item.MinCopiesCount == settings.Value.VeeamMinCopiesCount)
                item.MinCopiesCount = null;

            Singleton<WindowsAgentDataProvider>.Inst.SetLastBackupReportObjectHistoryItem(deviceId, objectId, item);
        }

        public BackupReportPolicy GetBackupReportPolicyByDate(int? userId, DateTime date)
        {
            // Picks whose settings apply. A null userId or user 1 uses user 1. Another user uses
            // their own settings only when CheckOverrideSettingsQuotaByUserId passes, otherwise
            // their owner's, or user 1 when OwnerId is 0. For example, user 57 without the quota
            // and with owner 12 uses user 12's settings.
            var settings = new Lazy<UserSettings>(() =>
            {
                var uid = userId ?? 1;
                if (uid != 1 && !CheckOverrideSettingsQuotaByUserId(uid))
                {
                    var user = _userController.Value.GetUserInternally(uid);
                    uid = user.OwnerId == 0 ? 1 : user.OwnerId;
                }
                return _userController.Value.GetUserSettings(uid, "SettingsDeviceBackupReportPolicy");
            });
            // User 1 is queried as null, the same as no user filter. Any threshold still null
            // afterwards comes from the chosen user's "SettingsDeviceBackupReportPolicy" settings,
            // with defaults of 10, 1 and 1.
            var result = Singleton<WindowsAgentDataProvider>.Inst.GetBackupReportPolicyByDate(userId == 1 ? null : userId, date);
            result.MaxLastSeenDaysCount = result.MaxLastSeenDaysCount ??
                                          settings.Value.GetInt("MaxLastSeenDaysCount", 10);
            result.MinRestorePointsCount = result.MinRestorePointsCount ??
                                           settings.Value.GetInt("MinRestorePointsCount", 1);
            result.MinValidCopyCount = result.MinValidCopyCount ??
                                       settings.Value.GetInt("MinCopiesCount", 1);

            return result;
        }
    }

}
