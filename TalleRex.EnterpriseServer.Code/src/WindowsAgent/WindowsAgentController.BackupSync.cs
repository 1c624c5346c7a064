/*
 * Handles the backup side of the Windows agent controller: backup sync and time marks, backup
 * report metrics and calendar events, Veeam O365 job sessions and jobs, and a cached lookup of
 * organization device settings. SyncBackups and GetBackupTimeMark run inside a named task, check
 * device access, pass the call to the data provider, and log then rethrow any error. Most report
 * methods simply delegate to the data provider. GetBackupReportEvents merges the provider's events
 * with events it builds from the database context. The O365 session and job getters load an entity
 * first and check device access before returning it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;

using TalleRex.Providers.Base;

using SchedulerController = TalleRex.EnterpriseServer.Code.Scheduling.SchedulerController;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        //
        // Backup
        //

        public void SyncBackups(Guid deviceGuid, BackupPackage package)
        {
            // The task scope stays open for the whole call, so the error written in the catch
            // block is recorded against this task before the scope is disposed.
            using (_taskManager.StartTask("WINDOWS_AGENT", nameof(this.SyncBackups)))
            {
                try
                {
                    // This check uses the all-organizations variant, unlike GetBackupTimeMark, and
                    // runs before the provider is called, so a rejected device never reaches the
                    // sync.
                    _securityContext.CheckDeviceAccessAllOrganizations(deviceGuid);
                    _windowsAgentDataProvider.SyncBackups(_taskManager, deviceGuid, package);
                }
                catch (Exception ex)
                {
                    // The error is logged to the running task, and the bare throw rethrows it with
                    // its original stack trace, so the caller still gets the exception.
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Registers a daily schedule for the device backup report task, built from the device ID
        /// and object GUID that are passed into the task through its parameters.
        /// </summary>
        private void AddBackupReportOneTimeTask(int deviceId, Guid objectId
            )
        {
            ISchedulerController controller = _schedulerController.Value;

            var SchedulerHelperInfo = new ScheduleInfo();
            SchedulerHelperInfo.PackageId = 1;
            SchedulerHelperInfo.TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT";
            SchedulerHelperInfo.ScheduleName = "Generate Veeam Report (for VM)";
            SchedulerHelperInfo.ScheduleType = ScheduleType.Day;
            // FromTime and ToTime run from 00:00:00 to 23:59:59, so the allowed run window covers
            // the whole day.
            SchedulerHelperInfo.FromTime = new DateTime(2000, 1, 1, 0, 0, 0);
            SchedulerHelperInfo.ToTime = new DateTime(2000, 1, 1, 23, 59, 59);
            // The interval is 86400 seconds, which is 24 hours and matches the Day schedule type.
            SchedulerHelperInfo.Interval = 86400;
            // StartTime and NextRun are set one minute before now, so both are already in the past
            // when the schedule is added.
            SchedulerHelperInfo.StartTime = DateTime.Now.AddMinutes(-1);
            SchedulerHelperInfo.NextRun = DateTime.Now.AddMinutes(-1);
            // 3600 seconds allows each run at most one hour.
            SchedulerHelperInfo.MaxExecutionTime = 3600;
            SchedulerHelperInfo.Priority = SchedulePriority.Low;
            SchedulerHelperInfo.Enabled = true;
            SchedulerHelperInfo.MonthDay = 1;
            SchedulerHelperInfo.WeekDays = ScheduleWeekDays.Monday;
            SchedulerHelperInfo.HistoriesNumber = 0;
            SchedulerHelperInfo.Parameters = new ScheduleTaskParameterInfo[]
            {
                new ScheduleTaskParameterInfo()
                {
                    TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT",
                    DataType = ScheduleTaskParameterType.DateTime,
                    ParameterId = "CREATION_DATE",
                    ParameterValue = DateTime.Now.ToString(),
                },

                new ScheduleTaskParameterInfo()
                {
                     TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT",
                     DataType = ScheduleTaskParameterType.Int,
                     ParameterId = "DAYS_COUNT",
                     ParameterValue = 1.ToString(),
                },

                new ScheduleTaskParameterInfo()
                {
                     TaskId = "SCHEDULE_TASK_DEVICE_BACKUP_REPORT",
                     DataType = ScheduleTaskParameterType.String,
                     ParameterId = "OBJECT_ID",
                     ParameterValue = $"{deviceId}|{objectId}",
                }
            };

            // The schedule is stored through the internal add method of the lazily resolved
            // scheduler controller.
            controller.AddScheduleInternal(SchedulerHelperInfo);
        }

        public BackupTimeMark GetBackupTimeMark(Guid deviceGuid)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", nameof(this.GetBackupTimeMark)))
            {
                try
                {
                    // Only the plain device access check is used here, with no organization-wide
                    // variant.
                    _securityContext.CheckDeviceAccess(deviceGuid);
                    return _windowsAgentDataProvider.GetBackupTimeMark(deviceGuid);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        //
        // Backup Reports (Backup Metrics)
        //

        /// <summary>
        /// Get backup report users.
        /// </summary>
        /// <returns>Users</returns>
        public List<Base.Users.UserInfo> GetDeviceBackupUsers()
        {
            return _windowsAgentDataProvider.GetDeviceBackupUsers();
        }

        /// <summary>
        /// Get backup report metrics.
        /// </summary>
        /// <param name="userId">User ID.</param>
        /// <returns>Metrics.</returns>
        public DataTable GetDeviceBackupMetrics(int? userId)
        {
            return _windowsAgentDataProvider.GetDeviceBackupMetrics(userId);
        }

        /// <summary>
        /// Get backup report metric details.
        /// </summary>
        /// <param name="userId">User ID.</param>
        /// <param name="metric">Metric.</param>
        /// <returns>Metric details.</returns>
        public DataTable GetDeviceBackupMetricDetails(int? userId, BackupReportMetric metric)
        {
            return _windowsAgentDataProvider.GetDeviceBackupMetricDetails(userId, metric);
        }

        /// <summary>
        /// Get latest device backup report date.
        /// </summary>
        /// <returns>Latest device date.</returns>
        public DateTime? GetLatestDeviceBackupReportDate()
        {
            return _windowsAgentDataProvider.GetLatestDeviceBackupReportDate();
        }

        /// <summary>
        /// Get backup report events.
        /// </summary>
        /// <param name="viewType">View type.</param>
        /// <param name="userId">User ID.</param>
        /// <param name="start">From date.</param>
        /// <param name="end">Till date.</param>
        /// <returns>Backup report events.</returns>
        public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end)
        {
            // Provider events come first in the result, and the branches below append more events
            // after them.
            List<BackupReportEvent> events = _windowsAgentDataProvider.GetBackupReportEvents(viewType, userId, start, end).ToList();

            if (viewType == BackupReportViewType.O365)
            {
                using (EnterpriseServerContext db = _dbContextFactory.Create())
                {
                    // Start and end are converted to UTC because they are compared against the
                    // StartDateUtc and EndDateUtc columns.
                    DateTime startUtc = start.ToUniversalTime();
                    DateTime endUtc = end.ToUniversalTime();

                    // The Include loads the job, device, package and user chain that is read to
                    // build each event's Name. A session qualifies if it starts at or after
                    // startUtc and is either still open (no end) or ended by endUtc.
                    var jobSessions = db.VeeamO365JobSessions
                        .Include(x => x.Job.Device.ServiceItem.Package.User)
                        .Where(x => x.StartDateUtc >= startUtc && (x.EndDateUtc == null || x.EndDateUtc <= endUtc));

                    // A user ID limits the sessions to devices whose package belongs to that user.
                    if (userId.HasValue)
                        jobSessions = jobSessions.Where(x => x.Job.Device.ServiceItem.Package.UserID == userId);

                    // Each session becomes a one-second event at its start time, whatever its real
                    // length. Success and Warning map one to one, and any other status maps to
                    // Error. The Id is "O365|" plus the session ID, for example "O365|17", which
                    // is the ID GetVeeamO365JobSession takes.
                    events.AddRange(jobSessions.Select(x => new BackupReportEvent
                    {
                        Start = x.StartDateUtc.Value.ToLocalTime(),
                        End = x.StartDateUtc.Value.AddSeconds(1).ToLocalTime(),
                        Name = $"{x.Job.Device.ServiceItem.Package.User.Username} [{x.Job.Device.Name}] {x.Job.Name}",
                        Result = x.Status == (int)VeeamO365JobSessionStatus.Success ? BackupReportEventResultType.Success : (x.Status == (int)VeeamO365JobSessionStatus.Warning ? BackupReportEventResultType.Warning : BackupReportEventResultType.Error),
                        Id = $"O365|{x.Id}",
                    }));
                }
            }
            else 
            { 
                // Every view type other than O365 reads report rows. CreatedAt is compared with
                // start and end as given, with no UTC conversion.
                using (EnterpriseServerContext db = _dbContextFactory.Create())
                {
                    var reports = db.VeeamO365Reports
                        .Where(x => x.CreatedAt >= start && x.CreatedAt <= end);

                    if (userId.HasValue)
                        reports = reports.Include(x => x.Device.ServiceItem.Package.User).Where(x => x.Device.ServiceItem.Package.UserID == userId);

                    // The rows are loaded into memory here, so the grouping below runs in memory
                    // rather than in the database.
                    var res = reports.ToArray();

                    if (viewType == BackupReportViewType.Latest)
                    {
                        // Latest view makes one all-day event per pair of result and calendar day.
                        // Name holds the count, so three reports with result 1 on the same day
                        // give Name "3" and an Id of "O365|yyyy-MM-dd|1". The stored result is
                        // cast straight to the event result type.
                        events.AddRange(res
                            .GroupBy(x => new { x.Result, Date = x.CreatedAt.Date })
                            .Select(x => new BackupReportEvent
                            {
                                AllDay = true,
                                Start = x.Key.Date,
                                End = x.Key.Date,
                                Name = x.Count().ToString(),
                                Result = (BackupReportEventResultType)x.Key.Result,
                                Id = $"O365|{x.Key.Date.ToString("yyyy-MM-dd")}|{x.Key.Result}",
                            })
                        );
                    }
                    else
                    {
                        // The other views group by category and day instead. Only the Sucess
                        // category counts as success, and every other category counts as Error.
                        // PolicyValue is taken from the first row of each group.
                        events.AddRange(res
                            .GroupBy(x => new { x.Category, DateOnly = x.CreatedAt.Date })
                            .Select(x => new BackupReportEvent
                            {
                                AllDay = true,
                                Start = x.Key.DateOnly,
                                End = x.Key.DateOnly,
                                Name = x.Count().ToString(),
                                NameFormatResourceKey = x.Key.Category.ToString(),
                                Result = (x.Key.Category == (int)BackupReportObjectCategory.Sucess) ? BackupReportEventResultType.Success : BackupReportEventResultType.Error, // Success for Policy Check
                                Id = $"O365|{x.Key.DateOnly.ToString("yyyy-MM-dd")}|{x.Key.Category}",
                                PolicyValue = x.First().MaxLastSeenDaysCount,
                            })
                        );
                    }
                }
            }

            // The array keeps provider events first, followed by the appended database events.
            return events.ToArray();
        }

        public VeeamO365JobSession GetVeeamO365JobSession(int id)
        {
            using (EnterpriseServerContext db = _dbContextFactory.Create())
            {
                // The device ID is projected together with the session so access can be checked
                // without a second query. First throws if no session has this ID.
                var res = db.VeeamO365JobSessions
                    .Where(x => x.Id == id)
                    .Select(x => new { Session = x, DeviceId = x.Job.DeviceId })
                    .First();

                // Access is checked before the logs and objects are loaded, so an unauthorized
                // caller triggers no further queries.
                _securityContext.CheckDeviceAccess(res.DeviceId);

                VeeamO365JobSession jobSession = res.Session.ToVeeamO365JobSession();

                // Logs and objects are read in separate queries keyed by session ID, then mapped
                // to their DTO lists.
                jobSession.Logs = db.VeeamO365JobSessionLogs.Where(x => x.SessionId == id).ToList(x => x.ToVeeamO365JobSessionLog());
                jobSession.Objects = db.VeeamO365JobSessionObjects.Where(x => x.SessionId == id).ToList(x => x.ToVeeamO365JobSessionObject());

                return jobSession;
            }
        }

        public VeeamO365Job GetVeeamO365Job(int id)
        {
            using (EnterpriseServerContext db = _dbContextFactory.Create())
            {
                // First throws if no job has this ID. The access check that follows runs before
                // the entity is mapped and returned.
                var job = db.VeeamO365Jobs.First(x => x.Id == id);

                _securityContext.CheckDeviceAccess(job.DeviceId);

                return job.ToVeeamO365Job();
            }
        }

        public DataTable GetBackupReportObjectsByDate(int? userId, DateTime date, int? result, int? category, BackupReportMetric metric)
        {
            return _windowsAgentDataProvider.GetBackupReportObjectsByDate(userId, date, result, category, metric);
        }

        //
        // Common
        //

        private OrganizationDeviceSettings GetOrganizationDeviceSettionsCached(ConcurrentDictionary<string, OrganizationDeviceSettings> settingsCache, int itemId, int? settingId, int deviceType)
        {
            // The cache key is "itemId|settingId|deviceType", and a null settingId leaves an empty
            // middle segment, for example "5||2". The factory rebuilds its arguments from the key
            // rather than capturing them, and ConcurrentDictionary.GetOrAdd may run it more than
            // once under contention but stores only one value.
            return settingsCache.GetOrAdd($"{itemId}|{settingId}|{deviceType}", (key) =>
            {
                string[] keys = key.Split('|');
                int _itemId = int.Parse(keys[0]);
                // An empty middle segment turns back into a null setting ID.
                int? _settingId = string.IsNullOrEmpty(keys[1]) ? (int?)null : int.Parse(keys[1]);
                // The device type is written into the key as a number, and Enum.Parse accepts
                // numeric strings, so "2" becomes the matching DeviceType value.
                DeviceType _deviceType = (DeviceType)Enum.Parse(typeof(DeviceType), keys[2]);

                return GetOrganizationDeviceSettingsBySettingId(_itemId, _settingId, _deviceType
                );
            });
        }
    }
}
