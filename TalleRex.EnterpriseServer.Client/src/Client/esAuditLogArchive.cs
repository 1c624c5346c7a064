/*
 * Client proxy for the audit log archive service. Every public method posts to an endpoint path
 * built from the segment "esAuditLogArchive" plus that method's own name, using the inherited
 * SendPostRequestAsync, and hands back the typed Data of the response. Each operation comes as a
 * blocking method and an Async twin that build the same URI and the same body. The blocking one
 * wraps the async call in AsyncHelpers.RunSync. A body is one of three things: an anonymous object
 * whose properties mirror the parameters, an empty object, or a single bare value. A response
 * whose IsSuccess is false is never returned; the exception from its GetException is thrown
 * instead, so callers see failures only as exceptions.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Log;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Declares no fields of its own, so every method builds its request only from its arguments
    /// and what ServiceProxy supplies.
    /// </summary>
    public class esAuditLogArchive : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
		/// <summary>
		/// All filters and paging values are forwarded unchanged; for example startRow 20 with
		/// maximumRows 10 reaches the endpoint as exactly those two numbers, with no adjustment on
		/// the client.
		/// </summary>
		public DataSet GetAuditLogRecordsPaged(int userId, int packageId, int itemId, string itemName, DateTime startDate, DateTime endDate, string sourceName, string taskName, int customerId, int customerOrganizationId, string sortColumn, int startRow, int maximumRows, bool isInformation, bool isWarning, bool isError, bool withExecutionLog)
		{
            // RunSync blocks the calling thread until the posted request completes, which lets
            // this method return a plain DataSet instead of a Task.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogRecordsPaged"), new
            {
                userId = userId,
                packageId = packageId,
                itemId = itemId,
                itemName = itemName,
                startDate = startDate,
                endDate = endDate,
                sourceName = sourceName,
                taskName = taskName,
                customerId = customerId,
                customerOrganizationId = customerOrganizationId,
                sortColumn = sortColumn,
                startRow = startRow,
                maximumRows = maximumRows,
                isInformation = isInformation,
                isWarning = isWarning,
                isError = isError,
                withExecutionLog = withExecutionLog
            }));

            // This check is what turns a failed call into an exception; without it a failed
            // response's Data would be returned to the caller as if it were a result.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // Reached only when IsSuccess is true.
            return response.Data;
		}

		/// <summary>
		/// Must build the same path and the same property names and values as the blocking version,
		/// so both forms send an identical body; a change to one needs the same change in the
		/// other.
		/// </summary>
		public async Task<DataSet> GetAuditLogRecordsPagedAsync(int userId, int packageId, int itemId, string itemName, DateTime startDate, DateTime endDate, string sourceName, string taskName, int customerId, int customerOrganizationId, string sortColumn, int startRow, int maximumRows, bool isInformation, bool isWarning, bool isError, bool withExecutionLog)
		{
            var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogRecordsPaged"), new
            {
                userId = userId,
                packageId = packageId,
                itemId = itemId,
                itemName = itemName,
                startDate = startDate,
                endDate = endDate,
                sourceName = sourceName,
                taskName = taskName,
                customerId = customerId,
                customerOrganizationId = customerOrganizationId,
                sortColumn = sortColumn,
                startRow = startRow,
                maximumRows = maximumRows,
                isInformation = isInformation,
                isWarning = isWarning,
                isError = isError,
                withExecutionLog = withExecutionLog
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		/// <summary>
		/// Takes no arguments, and the request still carries a body.
		/// </summary>
		public DataSet GetAuditLogSources()
		{
            // The empty anonymous object is passed because SendPostRequestAsync is called with a
            // body argument in every method here.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogSources"), new
            {
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		public async Task<DataSet> GetAuditLogSourcesAsync()
		{
            var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogSources"), new
            {
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		/// <summary>
		/// Sends sourceName as a bare string body, not wrapped in an object, unlike the
		/// multi-parameter methods.
		/// </summary>
		public DataSet GetAuditLogTasksWithSource(string sourceName)
		{
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogTasksWithSource"), sourceName));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		public async Task<DataSet> GetAuditLogTasksWithSourceAsync(string sourceName)
		{
            var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogTasksWithSource"), sourceName);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		/// <summary>
		/// Sends both filters together in one object, e.g. ("A", "B") posts { sourceName = "A",
		/// taskName = "B" } to the GetAuditLogItems endpoint.
		/// </summary>
		public DataSet GetAuditLogItems(string sourceName, string taskName)
		{
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogItems"), new
            {
                sourceName = sourceName,
                taskName = taskName
            }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		public async Task<DataSet> GetAuditLogItemsAsync(string sourceName, string taskName)
		{
            var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogItems"), new
            {
                sourceName = sourceName,
                taskName = taskName
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		/// <summary>
		/// The int userId is posted as the whole body rather than as a named property.
		/// </summary>
		public DataSet GetAuditLogCustomers(int userId)
		{
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogCustomers"), userId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		public async Task<DataSet> GetAuditLogCustomersAsync(int userId)
		{
            var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogCustomers"), userId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		/// <summary>
		/// Uses the same bare-int body form as GetAuditLogCustomers and differs only in the
		/// endpoint name.
		/// </summary>
		public DataSet GetAuditLogCustomerOrganizations(int userId)
		{
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogCustomerOrganizations"), userId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		public async Task<DataSet> GetAuditLogCustomerOrganizationsAsync(int userId)
		{
            var response = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogCustomerOrganizations"), userId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		/// <summary>
		/// The only call typed to LogRecordArchive instead of DataSet, so the response is read as a
		/// single record object; recordId travels as a bare string body.
		/// </summary>
		public LogRecordArchive GetAuditLogRecord(string recordId)
		{
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<LogRecordArchive, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogRecord"), recordId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		public async Task<LogRecordArchive> GetAuditLogRecordAsync(string recordId)
		{
            var response = await SendPostRequestAsync<LogRecordArchive, object>(EnviromentHelper.GetUri($"esAuditLogArchive/GetAuditLogRecord"), recordId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		/// <summary>
		/// The response is typed as int, and that int is returned as it arrives. Unlike the paged
		/// query, this body carries a single severityId in place of the three severity flags, and
		/// it has no customer, package or paging fields.
		/// </summary>
		public int DeleteAuditLogRecords(int userId, int itemId, string itemName, DateTime startDate, DateTime endDate, int severityId, string sourceName, string taskName)
		{
            // The anonymous object's properties follow the parameter list in order, so an added
            // parameter must also be added here and in the Async twin.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri($"esAuditLogArchive/DeleteAuditLogRecords"), new
            {
                userId = userId,
                itemId = itemId,
                itemName = itemName,
                startDate = startDate,
                endDate = endDate,
                severityId = severityId,
                sourceName = sourceName,
                taskName = taskName
            }));

            // On failure this throws before any value is returned, so a caller never receives an
            // int from an unsuccessful call.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}

		/// <summary>
		/// Builds the same body and path as DeleteAuditLogRecords but awaits the post, leaving the
		/// calling thread free while the request runs.
		/// </summary>
		public async Task<int> DeleteAuditLogRecordsAsync(int userId, int itemId, string itemName, DateTime startDate, DateTime endDate, int severityId, string sourceName, string taskName)
		{
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri($"esAuditLogArchive/DeleteAuditLogRecords"), new
            {
                userId = userId,
                itemId = itemId,
                itemName = itemName,
                startDate = startDate,
                endDate = endDate,
                severityId = severityId,
                sourceName = sourceName,
                taskName = taskName
            });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
		}
    }
}
