/*
 * Wraps the enterprise server's audit log endpoints as methods on a ServiceProxy subclass. Each
 * call builds its URI from an "esAuditLog/" path through EnviromentHelper.GetUri, posts a body
 * with SendPostRequestAsync, and then checks IsSuccess on the returned result. On failure it
 * throws the exception carried by the result. On success it returns the typed Data, or nothing for
 * the two write operations. The blocking forms run the same async request through
 * AsyncHelpers.RunSync, so the two forms of a pair differ only in how the caller waits. The class
 * declares no fields, so no state is kept between calls beyond what the base class holds.
 */
using System.Data;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Log;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Client proxy for the audit log endpoints. Every method has a blocking and an async form that
    /// hit the same path, and both throw the exception from a failed result instead of returning a
    /// default value.
    /// </summary>
    public class esAuditLog : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {

        /// <summary>
        /// Records an informational entry by sending the four strings as named properties of an
        /// anonymous object body. Nothing is returned, so the caller learns that the call succeeded
        /// only because no exception was thrown.
        /// </summary>
        public void WriteInfo(string source, string taskName, string itemName, string parameters)
        {
            // The lambda delays the request so that RunSync can start it and block the calling
            // thread until the result is available.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(this.EnviromentHelper.GetUri("esAuditLog/WriteInfo"), new { source = source, taskName = taskName, itemName = itemName, parameters = parameters }));
            // The non-generic overload returns a result with no data, so IsSuccess is the only
            // thing checked before the method returns.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Posts the same body to the same path as WriteInfo, but awaits the request instead of
        /// blocking on it.
        /// </summary>
        public async System.Threading.Tasks.Task WriteInfoAsync(string source, string taskName, string itemName, string parameters)
        {
            var result = await SendPostRequestAsync(this.EnviromentHelper.GetUri("esAuditLog/WriteInfo"), new { source = source, taskName = taskName, itemName = itemName, parameters = parameters });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// Unlike WriteWarningAsync, parameters is optional here and defaults to null. A caller
        /// moving to the async form must therefore pass it explicitly.
        /// </summary>
        public void WriteWarning(string source, string taskName, string itemName, string warningText, string parameters = null)
        {
            // warningText is the only field sent beyond the ones WriteInfo sends, and the null
            // default for parameters is placed into the body object unchanged.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(this.EnviromentHelper.GetUri("esAuditLog/WriteWarning"), new { source = source, taskName = taskName, itemName = itemName, warningText = warningText, parameters = parameters }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        /// <summary>
        /// parameters has no default here, so every call must supply it, even when the value is
        /// null.
        /// </summary>
        public async System.Threading.Tasks.Task WriteWarningAsync(string source, string taskName, string itemName, string warningText, string parameters)
        {
            var result = await SendPostRequestAsync(this.EnviromentHelper.GetUri("esAuditLog/WriteWarning"), new { source = source, taskName = taskName, itemName = itemName, warningText = warningText, parameters = parameters });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }

        public AuditLogRecordsPaged GetAuditLogRecordsPaged(AuditLogTablePagedFilter filter)
        {
            // The filter object is posted as the whole body, so its property names must match what
            // the server binds.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AuditLogRecordsPaged, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogRecordsPaged"), filter));
            // The failed result is turned into an exception before Data is read, so a caller never
            // receives Data from an unsuccessful call.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            // Data is passed back without a null check, exactly as the result holds it.
            return result.Data;
        }

        /// <summary>
        /// The second type argument is object, so the filter is passed as a plain object body. Only
        /// the first argument, AuditLogRecordsPaged, decides what type Data is read as.
        /// </summary>
        public async System.Threading.Tasks.Task<AuditLogRecordsPaged> GetAuditLogRecordsPagedAsync(AuditLogTablePagedFilter filter)
        {
            var result = await SendPostRequestAsync<AuditLogRecordsPaged, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogRecordsPaged"), filter);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Returns the spreadsheet file as raw bytes; the same filter type as the paged query is
        /// sent, so one filter can drive both the grid and the export.
        /// </summary>
        public byte[] GenerateAuditLogXlsx(AuditLogTablePagedFilter filter)
        {
            // Data is read as byte[], so the whole file comes back as a single array held in
            // memory rather than as a stream.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(this.EnviromentHelper.GetUri("esAuditLog/GenerateAuditLogXlsx"), filter));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Awaits the same path and returns the same byte array as GenerateAuditLogXlsx.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> GenerateAuditLogXlsxAsync(AuditLogTablePagedFilter filter)
        {
            var result = await SendPostRequestAsync<byte[], object>(this.EnviromentHelper.GetUri("esAuditLog/GenerateAuditLogXlsx"), filter);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public DataSet GetAuditLogSources()
        {
            // An empty anonymous object is still posted as the body, so the request keeps the POST
            // shape every endpoint here expects.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogSources"), new { }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Sends the same empty body as the blocking form, so the two stay interchangeable.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> GetAuditLogSourcesAsync()
        {
            var result = await SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogSources"), new { });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// For example, with sourceName "Users" the body is just that string. GetAuditLogItems, by
        /// contrast, would send an object with sourceName and taskName properties.
        /// </summary>
        public DataSet GetAuditLogTasks(string sourceName)
        {
            // The bare string is posted as the body rather than wrapped in a named property,
            // unlike GetAuditLogItems.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogTasks"), sourceName));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// This keeps the bare-string body of GetAuditLogTasks. Wrapping the value in an object in
        /// only one of the two forms would send two different shapes to the same path.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> GetAuditLogTasksAsync(string sourceName)
        {
            var result = await SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogTasks"), sourceName);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Takes the same single sourceName input as GetAuditLogTasks and returns whatever DataSet
        /// the server produces for this path.
        /// </summary>
        public DataSet GetAuditLogTasksWithSource(string sourceName)
        {
            // Same body shape as GetAuditLogTasks; only the endpoint path differs.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogTasksWithSource"), sourceName));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async System.Threading.Tasks.Task<DataSet> GetAuditLogTasksWithSourceAsync(string sourceName)
        {
            var result = await SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogTasksWithSource"), sourceName);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public DataSet GetAuditLogItems(string sourceName, string taskName)
        {
            // Two values are posted together as named properties sourceName and taskName.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogItems"), new { sourceName = sourceName, taskName = taskName }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Renaming a method parameter leaves the body unchanged. Renaming a property of the
        /// anonymous object changes the names the server receives.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> GetAuditLogItemsAsync(string sourceName, string taskName)
        {
            var result = await SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogItems"), new { sourceName = sourceName, taskName = taskName });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public DataSet GetAuditLogCustomers(int userId)
        {
            // The user id is posted as a bare number body.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogCustomers"), userId));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Uses the same bare-number body and the same path as the blocking form.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> GetAuditLogCustomersAsync(int userId)
        {
            var result = await SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogCustomers"), userId);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Posts userId the same way as GetAuditLogCustomers; only the endpoint path differs.
        /// </summary>
        public DataSet GetAuditLogCustomerOrganizations(int userId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogCustomerOrganizations"), userId));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        public async System.Threading.Tasks.Task<DataSet> GetAuditLogCustomerOrganizationsAsync(int userId)
        {
            var result = await SendPostRequestAsync<DataSet, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogCustomerOrganizations"), userId);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// The log id is a long and is posted as a bare number body.
        /// </summary>
        public LogRecord GetAuditLogRecord(long logId)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<LogRecord, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogRecord"), logId));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Returns a single LogRecord instead of a DataSet like the lookup methods above, so
        /// callers get typed fields instead of table rows.
        /// </summary>
        public async System.Threading.Tasks.Task<LogRecord> GetAuditLogRecordAsync(long logId)
        {
            var result = await SendPostRequestAsync<LogRecord, object>(this.EnviromentHelper.GetUri("esAuditLog/GetAuditLogRecord"), logId);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// The returned int is whatever count the server reports for the delete.
        /// </summary>
        public int DeleteAuditLogRecords(AuditLogClearFilter filter)
        {
            // The server decides which records are removed from the posted filter. This method
            // only passes the filter along and passes the returned number back.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esAuditLog/DeleteAuditLogRecords"), filter));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Uses the same filter body and path as the blocking form, so the two delete exactly the
        /// same way.
        /// </summary>
        public async System.Threading.Tasks.Task<int> DeleteAuditLogRecordsAsync(AuditLogClearFilter filter)
        {
            var result = await SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esAuditLog/DeleteAuditLogRecords"), filter);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Takes the same filter type as DeleteAuditLogRecordsForUser, so the count can be shown
        /// before the matching delete is run with that filter.
        /// </summary>
        public int CountAuditLogRecordsForUser(AuditLogUserClearFilter filter)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esAuditLog/CountAuditLogRecordsForUser"), filter));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Sends the same filter to the count path. Nothing is deleted by this call.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CountAuditLogRecordsForUserAsync(AuditLogUserClearFilter filter)
        {
            var result = await SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esAuditLog/CountAuditLogRecordsForUser"), filter);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// The count and the delete are separate requests, and nothing here links them. If the
        /// matching records change between the two calls, the count shown earlier and the number
        /// returned here can differ.
        /// </summary>
        public int DeleteAuditLogRecordsForUser(AuditLogUserClearFilter filter)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esAuditLog/DeleteAuditLogRecordsForUser"), filter));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Awaits the same delete path with the filter. As in the blocking form, no earlier count
        /// is checked before it is sent.
        /// </summary>
        public async System.Threading.Tasks.Task<int> DeleteAuditLogRecordsForUserAsync(AuditLogUserClearFilter filter)
        {
            var result = await SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esAuditLog/DeleteAuditLogRecordsForUser"), filter);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Posts no filter at all, so nothing on this side limits which records the server removes.
        /// </summary>
        public int DeleteAuditLogRecordsComplete()
        {
            // As in GetAuditLogSources, an empty anonymous object is posted only so the request
            // still has a body.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esAuditLog/DeleteAuditLogRecordsComplete"), new { }));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }

        /// <summary>
        /// Uses the same empty body and path as the blocking form, so both clear without any filter
        /// from this side.
        /// </summary>
        public async System.Threading.Tasks.Task<int> DeleteAuditLogRecordsCompleteAsync()
        {
            var result = await SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esAuditLog/DeleteAuditLogRecordsComplete"), new { });
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
    }
}
