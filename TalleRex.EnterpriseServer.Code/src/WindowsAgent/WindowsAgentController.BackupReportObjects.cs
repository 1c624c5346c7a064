using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.IO;
using System.IO.Compression;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Lists the cloud mailbox backup objects reported on one calendar day, with readable
        /// category, result and last-seen text. Null userId, result or category means that filter
        /// is not applied. Only reports whose device row is found by the inner join are returned.
        /// </summary>
        public VeeamO365ReportObjectRow[] GetVeeamO365ReportObjectsByDate(int? userId, DateTime date, BackupReportObjectResult? result = null,
            BackupReportObjectCategory? category = null)
        {
            using (EnterpriseServerContext context = _dbContextFactory.Create())
            {

                // The day is the half-open range [date.Date, next midnight), so a report at
                // exactly midnight belongs to the next day. For example, 2024-03-05 14:00 gives
                // the range 03-05 00:00 to 03-06 00:00.
                var dateStart = date.Date;
                var dateEnd = date.Date.AddDays(1);

                var query = context.VeeamO365Reports.Where(x => x.CreatedAt >= dateStart && x.CreatedAt < dateEnd);

                if (userId.HasValue)
                {
                    // Filters on the owning user of the device's package. The Include only matters
                    // for the loading shape, because the projection below selects fields
                    // explicitly.
                    query = query.Include(x => x.Device.ServiceItem.Package.User).Where(x => x.Device.ServiceItem.Package.User.UserID == userId);
                }

                if (result.HasValue)
                {
                    query = query.Where(x => x.Result == (int)result);
                }

                if (category.HasValue)
                {
                    query = query.Where(x => x.Category == (int)category);
                }

                // Device info is stored encrypted and is decrypted inside the query through a
                // database function. That only works while the crypto key is open, so the query is
                // only built here, not run.
                var devicesQuery = context.Device
                    .Include(x => x.DeviceInfo)
                    .Include(x => x.ServiceItem.Package.User)
                    .Select(x => new
                    {
                        x.ID,
                        x.Name,
                        Info = EnterpriseServerContext.CYNEDEXDecryptBigString(x.DeviceInfo.Info),
                        x.Guid,
                        UserName = x.ServiceItem.Package.User.Username,
                        UserId = x.ServiceItem.Package.User.UserID,
                        LastHeartbeat = x.LastHeartbeat,
                        x.ItemID,
                        x.SettingId,
                        x.DeviceType,
                        x.ServiceItem.PackageID
                    });



                var joinQuery = query.Join(devicesQuery, r => r.DeviceId, d => d.ID, (r, d) => new
                {
                    Report = r,
                    Device = d
                });

                // Runs the joined query inside OpenCryptoKey so the decryption in the device
                // projection has its key. Running joinQuery outside this call would bypass it.
                var w = context.OpenCryptoKey(() => joinQuery.ToArray());



                // Fixed English texts keyed by resource name. Category and result keys end in the
                // numeric enum value, so any new enum member needs a matching entry here.
                Dictionary<string, string> dic = new Dictionary<string, string>()
                {
                    { "BackupReport.CategoryNameFormat.1", "Compliant" },
                    { "BackupReport.CategoryNameFormat.2", "Not compliant: device not seen for more than {0} days" },
                    { "BackupReport.CategoryNameFormat.16", "Not seen" },
                    { "BackupReport.CategoryNameFormat.32", "Not compliant: last backup older than {1} days" },
                    { "BackupReport.Result.0", "Success" },
                    { "BackupReport.Result.1", "Warning" },
                    { "BackupReport.Result.2", "Error" },
                    { "BackupReport.Result.3", "Not Seen" },
                    { "BackupReport.NotSeen", "Not seen" },
                    { "BackupReport.LastSeenDaysFormat", "{0} / {1}" },
                    { "BackupReport.Today", "Today" },
                    { "BackupReport.Yesterday", "Yesterday" },
                    { "BackupReport.DaysAgo", "{0:n0} days ago" }
                };

                // Nothing in this method reads or writes settingsCache.
                ConcurrentDictionary<string, OrganizationDeviceSettings> settingsCache = new ConcurrentDictionary<string, OrganizationDeviceSettings>();

                // Runs in memory on the rows already loaded, so the dictionary lookups and string
                // formatting below never reach the database. A Result or Category value with no
                // matching key in dic throws KeyNotFoundException and fails the whole call.
                return w.Select(x => new VeeamO365ReportObjectRow
                {
                    DeviceId = x.Device.ID,
                    DeviceName = x.Device.Name,
                    OrganizationId = x.Device.ItemID,
                    OrganizationName = x.Device.Info,
                    ObjectId = x.Report.Id,
                    ObjectName = x.Report.ObjectName,
                    JobName = x.Report.JobName,
                    Result = (BackupReportObjectResult)x.Report.Result,
                    Category = (BackupReportObjectCategory)x.Report.Category,
                    Reason = (BackupReportObjectResult)x.Report.Result == BackupReportObjectResult.Success ? String.Empty : x.Report.Message,
                    UserName = x.Device.UserName,
                    UserId = x.Device.UserId,
                    DeviceGuid = x.Device.Guid,
                    LastSeen = (long)x.Device.LastHeartbeat.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds,
                    CategoryStr = String.Format(dic["BackupReport.CategoryNameFormat." + x.Report.Category], x.Report.Message, x.Report.Message),
                    ResultStr = dic["BackupReport.Result." + x.Report.Result],
                    LastSeenStr = String.Format(dic["BackupReport.LastSeenDaysFormat"], x.Device.LastHeartbeat.Date == DateTime.Today ? dic["BackupReport.Today"] : (x.Device.LastHeartbeat.Date == DateTime.Today.AddDays(-1) ? dic["BackupReport.Yesterday"] : String.Format(dic["BackupReport.DaysAgo"], (DateTime.Today - x.Device.LastHeartbeat.Date).TotalDays)), x.Device.LastHeartbeat.ToString("s")),
                    Versions = x.Report.Versions,
                    Repository = x.Report.Repository
                }).ToArray();

            }

        }

        /// <summary>
        /// Gets the backup report object copies by the request
        /// </summary>
        /// <param name="deviceId">The ID of the device</param>
        /// <param name="objectId">The ID of the object</param>
        /// <param name="result">
        /// The results to filter. 
        /// May be null then all results. 
        /// </param>
        /// <returns>Array of the objects</returns>
        public DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result)
        {
            return _windowsAgentDataProvider.GetBackupReportObjectCopies(deviceId, objectId, result);
        }

        /// <summary>
        /// Gets the object history array
        /// </summary>
        /// <param name="deviceId">The ID of the device</param>
        /// <param name="objectId">The GUID of the object</param>
        /// <param name="date">The end date of the interval</param>
        /// <returns>The history items</returns>
        public DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date)
        {
            return _windowsAgentDataProvider.GetObjectHistory(deviceId, objectId, date);
        }

        /// <summary>
        /// Gets object briefs history array for the range ending at the specified date
        /// </summary>
        /// <param name="deviceId">The ID of the device</param>
        /// <param name="objectId">The GUID of the object</param>
        /// <param name="date">The end date of the interval</param>
        /// <returns>The history brief items</returns>
        public DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date)
        {
            return _windowsAgentDataProvider.GetObjectBriefHistory(deviceId, objectId, date);
        }

        /// <summary>
        /// Gets the restote points by the bock copy
        /// </summary>
        /// <param name="deviceId">The ID of the device</param>
        /// <param name="copyId">The ID of the block report copy</param>
        /// <returns>The restore points array</returns>
        public BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId)
        {
            return _windowsAgentDataProvider.GetBackupReportCopyRestorePoints(deviceId, copyId);
        }

        /// <summary>
        /// Gets the backup job session
        /// </summary>
        /// <param name="deviceId">The ID of the device</param>
        /// <param name="id">The ID of the backup job session</param>
        /// <returns>The backup job session</returns>
        public BackupJobSession GetBackupJobSession(int deviceId, Guid id)
        {
            return _windowsAgentDataProvider.GetBackupJobSession(deviceId, id);
        }

        /// <summary>
        /// Gets the backup storage infromation
        /// </summary>
        /// <param name="deviceId">The ID of the device</param>
        /// <param name="sessionId">The ID of the backup job session</param>
        /// <returns>The backup storage infromation</returns>
        public BackupStorage GetBackupStorage(int deviceId, Guid sessionId)
        {
            return _windowsAgentDataProvider.GetBackupStorage(deviceId, sessionId);
        }

        /// <summary>
        /// Gets the restore points on device
        /// </summary>
        /// <param name="deviceId">The ID of the device</param>
        /// <param name="storageId">The ID of the storage</param>
        /// <param name="date">The date range for selecting restore points</param>
        /// <returns>The restore points list</returns>
        public BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date)
        {
            return _windowsAgentDataProvider.GetBackupRestorePoints(deviceId, storageId, date);
        }

        /// <summary>
        /// Gets the backup job information
        /// </summary>
        /// <param name="deviceId">The ID of the device</param>
        /// <param name="id">The ID of the backup job</param>
        /// <returns>The backup job information</returns>
        public BackupJob GetBackupJob(int deviceId, Guid id)
        {
            return _windowsAgentDataProvider.GetBackupJob(deviceId, id, null);
        }

        public void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date)
        {
            // Takes the thresholds from the latest history item up to the given date. Any
            // threshold it leaves null falls back to 10 last-seen days, 1 copy, 1 restore point
            // and 10 RPO days.
            var historyItem = GetLastBackupReportObjectHistoryItem(deviceId, objectId, date);
            GenerateDeviceBackupReport(deviceId, objectId, date,
                historyItem.MaxLastSeenDaysCount ?? 10, historyItem.MinCopiesCount ?? 1, historyItem.MinRestorePointsCount ?? 1, historyItem.MinRpoDaysAllowed ?? 10);
        }
        public void ClearOldDeviceBackupReports()
        {
            _windowsAgentDataProvider.ClearOldDeviceBackupReports();
        }

        public void GenerateDeviceBackupReport(int deviceId, Guid objectId, DateTime date, int maxLastSeenDaysCount, int minCopiesCount, int minRestorePointsCount, int minRpoDaysAllowed)
        {
            // The task manager is passed through so the data provider can do the generation work
            // under it.
            _windowsAgentDataProvider.GenerateDeviceBackupReport(_taskManager, deviceId, objectId, date, maxLastSeenDaysCount, minCopiesCount, minRestorePointsCount, minRpoDaysAllowed);
        }
    }
}
