/*
 * Async client proxy methods that call remote operations for backup reports, object copies and
 * history, jobs, job sessions, storages, restore points and report notification settings. Each
 * method boxes its arguments into an object array in parameter order, awaits InvokeTaskAsync with
 * the operation name as a string, and casts the first element of the returned array to the
 * method's declared result type. The methods keep no fields of their own.
 */
namespace TalleRex.EnterpriseServer {
    using TalleRex.EnterpriseServer.Base.WindowsAgent;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Web.Services;
    
    
    public partial class esWindowsAgent : TalleRex.Core.Web.ServiceProxy, IesWindowsAgentContract {

        /// <summary>
        /// A null userId is placed into the argument array as null rather than being dropped, so
        /// the array always has two entries here.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportPolicy> GetBackupReportPolicyByDateAsync(Nullable<int> userId, System.DateTime date) {
            // The operation name string is the only thing that selects the remote call, so it must
            // match that operation exactly; a mismatch surfaces only when the call runs.
            object[] results = await this.InvokeTaskAsync("GetBackupReportPolicyByDate", new object[] {
                        userId,
                        date});
            // Only results[0] is read, and the cast is a reference conversion, so a null element
            // comes back as null while an element of another type throws InvalidCastException.
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportPolicy)(results[0]));
        }

        public async System.Threading.Tasks.Task<System.Nullable<System.DateTime>> GetLatestDeviceBackupReportDateAsync() {
            // The operation takes no arguments, so an empty array is passed instead of null.
            object[] results = await this.InvokeTaskAsync("GetLatestDeviceBackupReportDate", new object[0]);
            // This cast unboxes into Nullable<DateTime>, so a null element yields a null result
            // and a boxed DateTime yields that value.
            return ((System.Nullable<System.DateTime>)(results[0]));
        }

        /// <summary>
        /// The view type enum value is boxed like the other arguments; start and end are sent as
        /// given, with no check that start precedes end.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[]> GetBackupReportEventsAsync(TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportViewType viewType, Nullable<int> userId, System.DateTime start, System.DateTime end) {
            object[] results = await this.InvokeTaskAsync("GetBackupReportEvents", new object[] {
                        viewType,
                        userId,
                        start,
                        end});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[])(results[0]));
        }

        /// <summary>
        /// The nullable result and category filters are passed through unchanged, so null reaches
        /// the remote side as null; the reply is an untyped DataTable.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetBackupReportObjectsByDateAsync(Nullable<int> userId, System.DateTime date, Nullable<int> result, Nullable<int> category, TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportMetric metric) {
            object[] results = await this.InvokeTaskAsync("GetBackupReportObjectsByDate", new object[] {
                        userId,
                        date,
                        result,
                        category,
                        metric});
            return ((System.Data.DataTable)(results[0]));
        }

        /// <summary>
        /// The deviceId and objectId are plain ints here, while the history methods below identify
        /// the object by a Guid.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetBackupReportObjectCopiesAsync(int deviceId, int objectId, Nullable<int> result) {
            object[] results = await this.InvokeTaskAsync("GetBackupReportObjectCopies", new object[] {
                        deviceId,
                        objectId,
                        result});
            return ((System.Data.DataTable)(results[0]));
        }

        /// <summary>
        /// This method and GetObjectBriefHistoryAsync send the same three arguments in the same
        /// order and differ only in the operation name they invoke.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Data.DataTable> GetObjectHistoryAsync(int deviceId, System.Guid objectId, System.DateTime date) {
            object[] results = await this.InvokeTaskAsync("GetObjectHistory", new object[] {
                        deviceId,
                        objectId,
                        date});
            return ((System.Data.DataTable)(results[0]));
        }

        public async System.Threading.Tasks.Task<System.Data.DataTable> GetObjectBriefHistoryAsync(int deviceId, System.Guid objectId, System.DateTime date) {
            object[] results = await this.InvokeTaskAsync("GetObjectBriefHistory", new object[] {
                        deviceId,
                        objectId,
                        date});
            return ((System.Data.DataTable)(results[0]));
        }

        /// <summary>
        /// The returned array is cast directly, so an empty or null array from the remote side is
        /// returned to the caller as is.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupRestorePoint[]> GetBackupReportCopyRestorePointsAsync(int deviceId, int copyId) {
            object[] results = await this.InvokeTaskAsync("GetBackupReportCopyRestorePoints", new object[] {
                        deviceId,
                        copyId});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupRestorePoint[])(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupJob> GetBackupJobAsync(int deviceId, System.Guid id) {
            object[] results = await this.InvokeTaskAsync("GetBackupJob", new object[] {
                        deviceId,
                        id});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupJob)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupJobSession> GetBackupJobSessionAsync(int deviceId, System.Guid id) {
            object[] results = await this.InvokeTaskAsync("GetBackupJobSession", new object[] {
                        deviceId,
                        id});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupJobSession)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupStorage> GetBackupStorageAsync(int deviceId, System.Guid sessionId) {
            object[] results = await this.InvokeTaskAsync("GetBackupStorage", new object[] {
                        deviceId,
                        sessionId});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupStorage)(results[0]));
        }

        /// <summary>
        /// The storageId is expected to be a storage Guid, and date is forwarded unchanged to scope
        /// the restore points.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupRestorePointWithObject[]> GetBackupRestorePointsAsync(int deviceId, System.Guid storageId, System.DateTime date) {
            object[] results = await this.InvokeTaskAsync("GetBackupRestorePoints", new object[] {
                        deviceId,
                        storageId,
                        date});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupRestorePointWithObject[])(results[0]));
        }

        /// <summary>
        /// Unlike the report queries above, userId is a non-nullable int, so a user must always be
        /// named.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportNotificationSettings> GetBackupReportNotificationSettingsAsync(int userId) {
            object[] results = await this.InvokeTaskAsync("GetBackupReportNotificationSettings", new object[] {
                        userId});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportNotificationSettings)(results[0]));
        }
    }
}
