/*
 * Client calls for backup report data on the esWindowsAgent service. Each method builds a route
 * URI with EnviromentHelper.GetUri, posts its arguments through the inherited
 * SendPostRequestAsync, and returns the response's Data. Most operations come in pairs: the Async
 * variant awaits the request, and the synchronous variant passes the same request to
 * Helpers.AsyncHelpers.RunSync. A response whose IsSuccess is false is never returned; the
 * exception from GetException is thrown instead. The methods shown keep no state between calls and
 * do not call one another, so they can be used in any order. Results are either typed objects and
 * arrays or untyped DataTable rows.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using System;
using System.Data;
using System.Threading.Tasks;
using Helpers = TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : ServiceProxy
    {
        /// <summary>
        /// Возвращает последнюю дату создания отчета о резервном копировании
        /// </summary>
        public async Task<DateTime?> GetLatestDeviceBackupReportDateAsync()
        {
            // The body is an empty anonymous object, so no filter is sent. This is the only
            // operation here without a synchronous twin.
            var response = await SendPostRequestAsync<DateTime?, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetLatestDeviceBackupReportDate"),
                new { });

            // A failed call becomes an exception here rather than a null result, so a null return
            // below can only come from a successful response whose Data is null.
            if (!response.IsSuccess) throw response.GetException();

            // The return type is DateTime?, so callers must handle a null value.
            return response.Data;
        }

        /// <summary>
        /// Получает события из отчета о резервном копировании за указанный диапазон дат
        /// </summary>
        /// <param name="viewType">Тип отображения отчета о резервном копировании</param>
        /// <param name="userId">Идентификатор пользователя</param>
        /// <param name="start">Дата начала отчета</param>
        /// <param name="end">Дата окончания отчета</param>
        public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end)
        {
            // The synchronous twin puts the same request used by GetBackupReportEventsAsync inside
            // a lambda passed to RunSync. RunSync hands back the response itself, not a Task, so
            // this method returns a plain array. Keep the route string and payload identical in
            // both methods when changing either one.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<BackupReportEvent[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportEvents"),
                new
                {
                    viewType,
                    userId,
                    start,
                    end
                }));

            // Same failure rule as the async variant: the exception from GetException is thrown
            // instead of returning partial data.
            if (!response.IsSuccess) throw response.GetException();

            // The array is passed back as Data holds it, with no filtering or sorting on the
            // client.
            return response.Data;
        }

        /// <summary>
        /// Получает события из отчета о резервном копировании за указанный диапазон дат
        /// </summary>
        /// <param name="viewType">Тип отображения отчета о резервном копировании</param>
        /// <param name="userId">Идентификатор пользователя</param>
        /// <param name="start">Дата начала отчета</param>
        /// <param name="end">Дата окончания отчета</param>
        public async Task<BackupReportEvent[]> GetBackupReportEventsAsync(BackupReportViewType viewType, int? userId, DateTime start, DateTime end)
        {
            // The anonymous type takes its member names from the parameters (viewType, userId,
            // start, end), so renaming a parameter also renames the member in the posted object.
            // start and end are sent as given, with no check that start comes before end.
            var response = await SendPostRequestAsync<BackupReportEvent[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportEvents"),
                new
                {
                    viewType,
                    userId,
                    start,
                    end
                });

            // Checked before touching Data, so callers never see Data from a failed response.
            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает таблицу хранения резервных копий за определенную дату.
        /// </summary>
        public DataTable GetBackupReportObjectsByDate(
            int? userId,
            DateTime date,
            int? result,
            int? category,
            BackupReportMetric metric)
        {
            // result and category are plain int? here, unlike the enum-typed filters of
            // GetVeeamO365ReportObjectsByDate. A null userId, result or category leaves a null
            // member in the payload object.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportObjectsByDate"),
                new { userId, date, result, category, metric }));

            if (!response.IsSuccess) throw response.GetException();

            // The DataTable is untyped, so its column names and types come only from the service's
            // answer. Callers must not assume a schema that this method does not enforce.
            return response.Data;
        }

        /// <summary>
        /// Возвращает таблицу хранения резервных копий за определенную дату.
        /// </summary>
        public async Task<DataTable> GetBackupReportObjectsByDateAsync(
            int? userId,
            DateTime date,
            int? result,
            int? category,
            BackupReportMetric metric)
        {
            // Apart from date, metric is the only non-nullable filter, so every call sends a
            // BackupReportMetric value.
            var response = await SendPostRequestAsync<DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportObjectsByDate"),
                new { userId, date, result, category, metric });

            if (!response.IsSuccess) throw response.GetException();

            // Same DataTable result as the synchronous GetBackupReportObjectsByDate, since both
            // post to the same route with the same five members.
            return response.Data;
        }

        /// <summary>
        /// Возвращает таблицу хранения копий резервных копий
        /// </summary>
        public DataTable GetBackupReportObjectCopies(int deviceId, int objectId, int? result)
        {
            // deviceId and objectId are int here, while GetObjectHistory and GetObjectBriefHistory
            // take the object id as a Guid. Values from one call cannot be passed straight to the
            // other.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportObjectCopies"),
                new { deviceId, objectId, result }));

            // result is the only nullable member; a null value still reaches the payload, and only
            // the response status decides whether this throws.
            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает таблицу хранения копий резервных копий
        /// </summary>
        public async Task<DataTable> GetBackupReportObjectCopiesAsync(int deviceId, int objectId, int? result)
        {
            // The payload members deviceId, objectId and result must match the synchronous
            // GetBackupReportObjectCopies.
            var response = await SendPostRequestAsync<DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportObjectCopies"),
                new { deviceId, objectId, result });

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает таблицу истории работы резервного копирования
        /// </summary>
        public DataTable GetObjectHistory(
            int deviceId,
            Guid objectId,
            DateTime date)
        {
            // The payload (deviceId, objectId, date) is the same as in GetObjectBriefHistory; only
            // the route string differs between the full and brief history calls.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetObjectHistory"),
                new
                {
                    deviceId,
                    objectId,
                    date
                }));

            // Throws on any unsuccessful response, so an empty table means the service succeeded
            // with no rows, not that the call failed.
            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает таблицу истории работы резервного копирования
        /// </summary>
        public async Task<DataTable> GetObjectHistoryAsync(
            int deviceId,
            Guid objectId,
            DateTime date)
        {
            // Mirrors GetObjectHistory. objectId is a Guid and date is a required DateTime.
            var response = await SendPostRequestAsync<DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetObjectHistory"),
                new
                {
                    deviceId,
                    objectId,
                    date
                });

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает таблицу краткой истории работы резервного копирования
        /// </summary>
        public DataTable GetObjectBriefHistory(
            int deviceId,
            Guid objectId,
            DateTime date)
        {
            // The brief variant posts the same three members as GetObjectHistory to the
            // GetObjectBriefHistory route.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetObjectBriefHistory"),
                 new
                 {
                     deviceId,
                     objectId,
                     date
                 }));

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }


        /// <summary>
        /// Возвращает таблицу краткой истории работы резервного копирования
        /// </summary>
        public async Task<DataTable> GetObjectBriefHistoryAsync(
            int deviceId,
            Guid objectId,
            DateTime date)
        {
            // Same route and payload as the synchronous GetObjectBriefHistory.
            var response = await SendPostRequestAsync<DataTable, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetObjectBriefHistory"),
                new
                {
                    deviceId,
                    objectId,
                    date
                });

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает события создания точек восстановления копии в рамках отчета о резервном копировании
        /// </summary>
        public BackupRestorePoint[] GetBackupReportCopyRestorePoints(int deviceId, int copyId)
        {
            // copyId is an int key, and the result is typed as BackupRestorePoint[] rather than a
            // DataTable.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<BackupRestorePoint[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportCopyRestorePoints"),
                 new
                 {
                     deviceId,
                     copyId
                 }));

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает события создания точек восстановления копии в рамках отчета о резервном копировании
        /// </summary>
        public async Task<BackupRestorePoint[]> GetBackupReportCopyRestorePointsAsync(int deviceId, int copyId)
        {
            // Async counterpart of GetBackupReportCopyRestorePoints, with the same two-member
            // payload.
            var response = await SendPostRequestAsync<BackupRestorePoint[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportCopyRestorePoints"),
                new
                {
                    deviceId,
                    copyId
                });

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает задачу резервного копирования.
        /// </summary>
        public BackupJob GetBackupJob(int deviceId, Guid id)
        {
            // The Guid parameter is named id, so the posted object carries the members deviceId
            // and id.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<BackupJob, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupJob"),
                new { deviceId, id }));

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает задачу резервного копирования.
        /// </summary>
        public async Task<BackupJob> GetBackupJobAsync(int deviceId, Guid id)
        {
            // Same deviceId and id payload as GetBackupJob.
            var response = await SendPostRequestAsync<BackupJob, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupJob"),
                new { deviceId, id });

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает сессию резервного копирования.
        /// </summary>
        public BackupJobSession GetBackupJobSession(int deviceId, Guid id)
        {
            // Same payload shape as GetBackupJob; only the route and the result type
            // BackupJobSession change.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<BackupJobSession, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupJobSession"),
                new { deviceId, id }));

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает сессию резервного копирования.
        /// </summary>
        public async Task<BackupJobSession> GetBackupJobSessionAsync(int deviceId, Guid id)
        {
            // Awaits the same GetBackupJobSession route used by the synchronous twin.
            var response = await SendPostRequestAsync<BackupJobSession, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupJobSession"),
                new { deviceId, id });

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает хранилище резервного копирования.
        /// </summary>
        public BackupStorage GetBackupStorage(int deviceId, Guid sessionId)
        {
            // The Guid key is named sessionId, so the posted object carries deviceId and
            // sessionId, not an id member.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<BackupStorage, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupStorage"),
                new { deviceId, sessionId }));

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        ///  Возвращает хранилище резервного копирования.
        /// </summary>
        public async Task<BackupStorage> GetBackupStorageAsync(int deviceId, Guid sessionId)
        {
            // Same deviceId and sessionId payload as GetBackupStorage.
            var response = await SendPostRequestAsync<BackupStorage, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupStorage"),
                new { deviceId, sessionId });

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает список точек восстановления заданного хранилища.
        /// </summary>
        public BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date)
        {
            // storageId together with date selects the points. The element type
            // BackupRestorePointWithObject differs from the BackupRestorePoint returned by
            // GetBackupReportCopyRestorePoints.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<BackupRestorePointWithObject[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupRestorePoints"),
                new { deviceId, storageId, date }));

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает список точек восстановления заданного хранилища.
        /// </summary>
        public async Task<BackupRestorePointWithObject[]> GetBackupRestorePointsAsync(int deviceId, Guid storageId, DateTime date)
        {
            // Async counterpart with the identical three-member payload.
            var response = await SendPostRequestAsync<BackupRestorePointWithObject[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetBackupRestorePoints"),
                new { deviceId, storageId, date });

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает настройки оповещений
        /// </summary>
        public BackupReportNotificationSettings GetNotificationSettings(int userId)
        {
            // Unlike every other call here, the bare int userId is posted as the body instead of
            // being wrapped in an anonymous object. The service therefore gets the value itself,
            // with no userId member.
            var response = Helpers.AsyncHelpers.RunSync(() =>
              SendPostRequestAsync<BackupReportNotificationSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetNotificationSettings"),
                userId));

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает настройки оповещений
        /// </summary>
        public async Task<BackupReportNotificationSettings> GetNotificationSettingsAsync(int userId)
        {
            // Keep this body in step with the synchronous GetNotificationSettings; both post
            // userId unwrapped.
            var response = await SendPostRequestAsync<BackupReportNotificationSettings, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetNotificationSettings"),
                userId);

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Сохраняет настройки оповещений
        /// </summary>
        public void SetNotificationSettings(int userId, BackupReportNotificationSettings settings)
        {
            // The non-generic SendPostRequestAsync is used because nothing is read back. Here
            // userId is wrapped with settings in an anonymous object, unlike the bare body of
            // GetNotificationSettings.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/SetNotificationSettings"),
                new
                {
                    userId,
                    settings
                }));

            // Without this check a failed save would pass unnoticed, since the method returns
            // nothing. The exception is the caller's only signal of failure.
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Сохраняет настройки оповещений
        /// </summary>
        public async Task SetNotificationSettingsAsync(int userId, BackupReportNotificationSettings settings)
        {
            // Same two-member payload (userId, settings) as the synchronous
            // SetNotificationSettings.
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esWindowsAgent/SetNotificationSettings"),
                new
                {
                    userId,
                    settings
                });

            // The awaited call completes normally only when IsSuccess is true; otherwise it throws
            // the exception from GetException.
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Возвращает таблицу хранения резервных копий Veeam O365 за определенную дату.
        /// </summary>
        public VeeamO365ReportObjectRow[] GetVeeamO365ReportObjectsByDate(
            int? userId,
            DateTime date,
            BackupReportObjectResult? result,
            BackupReportObjectCategory? category)
        {
            // result and category are nullable enums here, not int? as in
            // GetBackupReportObjectsByDate, and no metric is sent. The result is a typed
            // VeeamO365ReportObjectRow[] rather than a DataTable.
            var response = Helpers.AsyncHelpers.RunSync(() =>
             SendPostRequestAsync<VeeamO365ReportObjectRow[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365ReportObjectsByDate"),
                new { userId, date, result, category }));

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Возвращает таблицу хранения резервных копий Veeam O365 за определенную дату.
        /// </summary>
        public async Task<VeeamO365ReportObjectRow[]> GetVeeamO365ReportObjectsByDateAsync(
            int? userId,
            DateTime date,
            BackupReportObjectResult? result,
            BackupReportObjectCategory? category)
        {
            // Same route and four-member payload as the synchronous
            // GetVeeamO365ReportObjectsByDate.
            var response = await SendPostRequestAsync<VeeamO365ReportObjectRow[], object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetVeeamO365ReportObjectsByDate"),
                new { userId, date, result, category });

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// date is DateTime? here, unlike the required date of GetObjectHistory, so a call may post
        /// null as the date member. The result is a single BackupReportObjectHistoryItem, not a
        /// table.
        /// </summary>
        public BackupReportObjectHistoryItem GetLastBackupReportObjectHistoryItem(int deviceId, Guid objectId, DateTime? date)
        {
            // Wraps the same request as GetLastBackupReportObjectHistoryItemAsync in RunSync, so
            // the thread waits for the response.
            var response = Helpers.AsyncHelpers.RunSync(() =>
                  SendPostRequestAsync<BackupReportObjectHistoryItem, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetLastBackupReportObjectHistoryItem"),
                new { deviceId, objectId, date }));

            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Async twin of GetLastBackupReportObjectHistoryItem with the same nullable date.
        /// </summary>
        public async Task<BackupReportObjectHistoryItem> GetLastBackupReportObjectHistoryItemAsync(int deviceId, Guid objectId, DateTime? date)
        {
            var response = await SendPostRequestAsync<BackupReportObjectHistoryItem, object>(
                EnviromentHelper.GetUri("esWindowsAgent/GetLastBackupReportObjectHistoryItem"),
                new { deviceId, objectId, date });

            // A successful response whose Data is null returns null, so callers must check the
            // item before using it.
            if (!response.IsSuccess) throw response.GetException();

            return response.Data;
        }
    }
}
