/*
 * Client-side calls that read and update backup report data on the enterprise server over HTTP
 * POST. Each operation builds its endpoint with EnviromentHelper.GetUri and sends its arguments as
 * the request body through the base class's SendPostRequestAsync. It then returns the response's
 * Data, or throws the exception the response supplies. Calls that take one value post that value
 * as the whole body. Calls that take several values wrap them in an anonymous object whose
 * property names come from the parameter names. No state is kept here between calls.
 */
namespace TalleRex.EnterpriseServer.Client
{
    using TalleRex.Base.BaseProxy.Base.Models;
    using System;
    using System.Data;
    using System.Threading.Tasks;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
    using TalleRex.EnterpriseServer.Base.WindowsAgent;
    using TalleRex.Base.BaseProxy.Base;
    using TalleRex.Base.BaseProxy.Helpers;

    /// <summary>
    /// Every method posts to a path under "esMicrosoftOnlineServices/" (a device's backup reports, jobs and
    /// restore points under "esWindowsAgent/", where the server serves them) and comes in a blocking and
    /// an awaitable form that share that path and the same payload. A change to one form's path or
    /// payload shape must be made in the other too, or the two will reach different endpoints.
    /// </summary>
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Blocking form. AsyncHelpers.RunSync drives the same POST that
        /// GetBackupNotificationSettingsAsync awaits, so the calling thread waits until the
        /// response arrives. The userId itself is the whole request body, not a field of an object.
        /// </summary>
        public BackupReportNotificationSettings GetBackupNotificationSettings(int userId) {
            var response = AsyncHelpers.RunSync(() =>
            {
                // The first type argument is the type Data is read as and the second is the body
                // type. Here the body is a plain int, so the endpoint receives a bare number, such
                // as 42, rather than an object holding it.
                return base.SendPostRequestAsync<BackupReportNotificationSettings, int>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetBackupNotificationSettings"), userId);
            });
            // Data is returned only after IsSuccess is true. Otherwise the exception built by
            // GetException is thrown, so callers never get a default value for a failed call.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable form of GetBackupNotificationSettings. It posts the same path and the same
        /// bare int, and only the waiting differs.
        /// </summary>
        public async Task<BackupReportNotificationSettings> GetBackupNotificationSettingsAsync(int userId) {
            var response = await base.SendPostRequestAsync<BackupReportNotificationSettings, int>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetBackupNotificationSettings"), userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// userId is nullable and is posted unchanged, so a null id still produces a request. This
        /// proxy does no check of its own before sending.
        /// </summary>
        public DataTable GetAzureBackupMetrics(System.Nullable<int> userId) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<DataTable, System.Nullable<int>>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBackupMetrics"), userId);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetAzureBackupMetrics. It has the same path and nullable int body and
        /// returns the DataTable from Data.
        /// </summary>
        public async Task<DataTable> GetAzureBackupMetricsAsync(System.Nullable<int> userId) {
            var response = await base.SendPostRequestAsync<DataTable, System.Nullable<int>>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBackupMetrics"), userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Write call. It uses the SendPostRequestAsync overload without a result type, because
        /// nothing is read back and only IsSuccess decides whether the call throws.
        /// </summary>
        public void SetBackupNotificationSettings(int userId, BackupReportNotificationSettings settings) {
            var response = AsyncHelpers.RunSync(() =>
            {
                // The anonymous object gets properties named userId and settings after the
                // parameters. Renaming either parameter renames the property that is posted, and
                // the async form builds the same object and would need the same change.
                return base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetBackupNotificationSettings"), new { userId, settings });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Reaching this point means the server reported success. There is no data to hand
            // back.
            return;
        }

        /// <summary>
        /// Awaitable form of SetBackupNotificationSettings. It completes without a value when the
        /// response succeeds and throws when it does not.
        /// </summary>
        public async Task SetBackupNotificationSettingsAsync(int userId, BackupReportNotificationSettings settings) {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetBackupNotificationSettings"), new { userId, settings });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return;
        }

        /// <summary>
        /// Five values are sent in one body, so the body type argument is object to accept the
        /// anonymous type. result and category are nullable and may be posted as null. date and
        /// metric are value types and are always present.
        /// </summary>
        public DataTable GetBackupReportObjectsByDate(System.Nullable<int> userId, DateTime date, System.Nullable<int> result, System.Nullable<int> category, BackupReportMetric metric) {
            var response = AsyncHelpers.RunSync(() =>
            {
                // For example, userId 5, result null and category 2 produce an object with those
                // three properties plus date and metric. The null result is posted as a property,
                // not dropped.
                return base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetBackupReportObjectsByDate"), new { userId, date, result, category, metric });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetBackupReportObjectsByDate. Its body has the same five properties
        /// with the same names.
        /// </summary>
        public async Task<DataTable> GetBackupReportObjectsByDateAsync(System.Nullable<int> userId, DateTime date, System.Nullable<int> result, System.Nullable<int> category, BackupReportMetric metric) {
            var response = await base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetBackupReportObjectsByDate"), new { userId, date, result, category, metric });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// A single non-nullable id is posted bare, as with GetBackupNotificationSettings, and the
        /// reply is read as one AzureProtectedItem.
        /// </summary>
        public AzureProtectedItem GetAzureBackupProtectedItem(int id) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<AzureProtectedItem, int>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBackupProtectedItem"), id);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable form of GetAzureBackupProtectedItem. It has the same path and int body.
        /// </summary>
        public async Task<AzureProtectedItem> GetAzureBackupProtectedItemAsync(int id) {
            var response = await base.SendPostRequestAsync<AzureProtectedItem, int>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBackupProtectedItem"), id);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The body pairs a nullable itemId with a metric. A null itemId is still sent as a
        /// property of the object.
        /// </summary>
        public DataTable GetAzureBackupMetricDetails(System.Nullable<int> itemId, BackupReportMetric metric) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBackupMetricDetails"), new { itemId, metric });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetAzureBackupMetricDetails. It has the same two-property body.
        /// </summary>
        public async Task<DataTable> GetAzureBackupMetricDetailsAsync(System.Nullable<int> itemId, BackupReportMetric metric) {
            var response = await base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBackupMetricDetails"), new { itemId, metric });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// This call is keyed by userId and date, yet it posts to the esWindowsAgent/ path rather
        /// than esMicrosoftOnlineServices/. Its async twin must keep the same prefix.
        /// </summary>
        public BackupReportPolicy GetBackupReportPolicyByDate(System.Nullable<int> userId, DateTime date) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<BackupReportPolicy, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportPolicyByDate"), new { userId, date });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable form of GetBackupReportPolicyByDate. It has the same esWindowsAgent/ path and
        /// body.
        /// </summary>
        public async Task<BackupReportPolicy> GetBackupReportPolicyByDateAsync(System.Nullable<int> userId, DateTime date) {
            var response = await base.SendPostRequestAsync<BackupReportPolicy, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportPolicyByDate"), new { userId, date });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The result type is a nullable DateTime, and Data is returned without a check. A
        /// successful call can therefore hand the caller null, and callers must handle that case.
        /// </summary>
        public System.Nullable<DateTime> GetLatestAzureBackupReportDate(System.Nullable<int> userId) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<System.Nullable<DateTime>, System.Nullable<int>>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetLatestAzureBackupReportDate"), userId);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetLatestAzureBackupReportDate. Its result may also be null on
        /// success.
        /// </summary>
        public async Task<System.Nullable<DateTime>> GetLatestAzureBackupReportDateAsync(System.Nullable<int> userId) {
            var response = await base.SendPostRequestAsync<System.Nullable<DateTime>, System.Nullable<int>>(base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetLatestAzureBackupReportDate"), userId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Here objectId is an int, while the history calls below take objectId as a Guid. Values
        /// from one cannot be passed to the other without a lookup. result is nullable and is
        /// posted even when null.
        /// </summary>
        public DataTable GetBackupReportObjectCopies(int deviceId, int objectId, System.Nullable<int> result) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportObjectCopies"), new { deviceId, objectId, result });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetBackupReportObjectCopies. It has the same deviceId, objectId and
        /// result body.
        /// </summary>
        public async Task<DataTable> GetBackupReportObjectCopiesAsync(int deviceId, int objectId, System.Nullable<int> result) {
            var response = await base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupReportObjectCopies"), new { deviceId, objectId, result });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// GetObjectBriefHistory builds an identical three-property body. The two calls differ only
        /// in the path they post to.
        /// </summary>
        public DataTable GetObjectHistory(int deviceId, Guid objectId, DateTime date) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetObjectHistory"), new { deviceId, objectId, date });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable form of GetObjectHistory. It has the same path and the body with deviceId,
        /// objectId and date.
        /// </summary>
        public async Task<DataTable> GetObjectHistoryAsync(int deviceId, Guid objectId, DateTime date) {
            var response = await base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetObjectHistory"), new { deviceId, objectId, date });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same body shape as GetObjectHistory but a different endpoint. A wrong path here would
        /// silently return the other table shape.
        /// </summary>
        public DataTable GetObjectBriefHistory(int deviceId, Guid objectId, DateTime date) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetObjectBriefHistory"), new { deviceId, objectId, date });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetObjectBriefHistory.
        /// </summary>
        public async Task<DataTable> GetObjectBriefHistoryAsync(int deviceId, Guid objectId, DateTime date) {
            var response = await base.SendPostRequestAsync<DataTable, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetObjectBriefHistory"), new { deviceId, objectId, date });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The job is addressed by a device id and a Guid. Both go into one anonymous object with
        /// properties deviceId and id.
        /// </summary>
        public BackupJob GetBackupJob(int deviceId, Guid id) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<BackupJob, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupJob"), new { deviceId, id });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable form of GetBackupJob. It has the same body names.
        /// </summary>
        public async Task<BackupJob> GetBackupJobAsync(int deviceId, Guid id) {
            var response = await base.SendPostRequestAsync<BackupJob, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupJob"), new { deviceId, id });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same body shape as GetBackupJob, posted to the session endpoint. The reply is read as a
        /// BackupJobSession.
        /// </summary>
        public BackupJobSession GetBackupJobSession(int deviceId, Guid id) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<BackupJobSession, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupJobSession"), new { deviceId, id });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetBackupJobSession.
        /// </summary>
        public async Task<BackupJobSession> GetBackupJobSessionAsync(int deviceId, Guid id) {
            var response = await base.SendPostRequestAsync<BackupJobSession, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupJobSession"), new { deviceId, id });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The Guid is posted under the property name sessionId, not id as in the two calls above.
        /// Keeping that name matters when editing either form.
        /// </summary>
        public BackupStorage GetBackupStorage(int deviceId, Guid sessionId) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<BackupStorage, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupStorage"), new { deviceId, sessionId });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable form of GetBackupStorage. It has the same deviceId and sessionId body.
        /// </summary>
        public async Task<BackupStorage> GetBackupStorageAsync(int deviceId, Guid sessionId) {
            var response = await base.SendPostRequestAsync<BackupStorage, object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupStorage"), new { deviceId, sessionId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The reply is read as an array and returned as Data. The body carries deviceId, storageId
        /// and date.
        /// </summary>
        public BackupRestorePointWithObject[] GetBackupRestorePoints(int deviceId, Guid storageId, DateTime date) {
            var response = AsyncHelpers.RunSync(() =>
            {
                return base.SendPostRequestAsync<BackupRestorePointWithObject[], object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupRestorePoints"), new { deviceId, storageId, date });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetBackupRestorePoints. It returns the same array type from the same
        /// path and body.
        /// </summary>
        public async Task<BackupRestorePointWithObject[]> GetBackupRestorePointsAsync(int deviceId, Guid storageId, DateTime date) {
            var response = await base.SendPostRequestAsync<BackupRestorePointWithObject[], object>(base.EnviromentHelper.GetUri("esWindowsAgent/GetBackupRestorePoints"), new { deviceId, storageId, date });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
