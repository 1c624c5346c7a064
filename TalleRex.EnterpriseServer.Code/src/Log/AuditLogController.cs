/*
 * Serves audit log records of background tasks: it lists them page by page, fetches one, exports a
 * page to a spreadsheet, writes a new entry when a task ends and deletes records either through
 * the data provider or in batches. Administrators see every record, while other callers are
 * limited to their own user tree or to one package. Paged reads, counts and user deletes share one
 * pattern: a filter method builds an untracked query over AuditLogDecrypted, and the caller then
 * counts, sorts, pages or deletes from it. Execution logs are stored as encrypted JSON and are
 * turned back into ExecutionLog objects only when they are projected.
 */
using System.Data;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Localization;
using Microsoft.Data.SqlClient;
using System.Linq.Expressions;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.Code.Log;

	/// <summary>
	///     Controller providing access to log information.
	/// </summary>
	public class AuditLogController(
        Common.SecurityContext securityContext,
        IDataProvider dataProvider,
        IDbContextFactory dbContextFactory,
        Defer<ICryptoController> cryptoController,
        Defer<IStringLocalizer<AuditLogSeverity>> locSeverityLazy,
        Defer<IStringLocalizer<AuditLogXlsxLocalization>> locXlsxLazy,
        Defer<IStringLocalizer<LogRecord>> locRecordLazy,
        Defer<IStringLocalizer<TaskActivityLocalization>> locTaskActivityLazy) : IAuditLogController
    {
        public AuditLogRecordsPaged GetAuditLogRecordsPaged(AuditLogTablePagedFilter filter)
        {
            // Non-administrators must pass the access check for the requested user before any
            // query is built. An exception thrown there stops the call.
            bool isAdmin = securityContext.User.IsInRole("Administrator");
            if (!isAdmin)
                securityContext.CheckAccessToUserId(filter.UserId);

            using var dbContext = dbContextFactory.Create();
            var logFiltered = BuildLogFilter(isAdmin, filter, dbContext);

            // The count runs over the whole filtered set before paging, so TotalCount is
            // independent of the page that is asked for.
            int totalCount = logFiltered.Count();

            // Pages are zero-based, so PageIndex 2 with PageSize 25 skips 50 rows.
            int startRow = filter.PageIndex * filter.PageSize;

            // An empty result returns early, but PageNumber is still worked out from the request.
            // With PageIndex 2 and PageSize 25 that gives 50 / 25 + 1 = 3.
            if (totalCount == 0)
                return new AuditLogRecordsPaged
                {
                    TotalCount = 0,
                    PageSize = filter.PageSize,
                    PageNumber = GetPageNumber(startRow, filter.PageSize),
                    TotalPages = 0,
                    Records = [],
                };

            // This check comes after the count, so callers still get TotalCount, and it keeps the
            // TotalPages division below from running with a page size of zero or less.
            if (filter.PageSize < 1)
                return new AuditLogRecordsPaged
                {
                    TotalCount = totalCount,
                    PageSize = filter.PageSize,
                    PageNumber = 0,
                    TotalPages = 0,
                    Records = [],
                };

            var result = BuildOrderBy(logFiltered, filter);

            // The final Select calls a local method, so EF Core runs that part of the projection
            // on the client. The stored JSON is parsed only when WithExecutionLog is set;
            // otherwise each record gets an empty ExecutionLog.
            var pagedLogFiltered = result
                .Skip(startRow)
                .Take(filter.PageSize)
                .Select(l => new LogRecord
                {
                    Id = l.Id,
                    SeverityId = l.SeverityId,
                    UserId = l.UserId,
                    Username = l.Username ?? string.Empty,
                    ItemId = l.ItemId,
                    SourceName = l.SourceName ?? string.Empty,
                    StartDate = l.StartDate,
                    FinishDate = l.FinishDate,
                    TaskName = l.TaskName ?? string.Empty,
                    ItemName = l.ItemName ?? string.Empty,
                    UsernameCustomerOrganization = l.UsernameCustomerOrganization ?? string.Empty,
                    ExecutionLog = filter.WithExecutionLog && !string.IsNullOrWhiteSpace(l.ExecutionLog)
                        ? GetExecutionLog(l.ExecutionLog)
                        : new ExecutionLog(),
                });

            // The query runs only when ToArray is called inside the callback given to
            // OpenCryptoKey, so whatever that call sets up around the read applies to it.
            var logRecords = dbContext.OpenCryptoKey(
                () => pagedLogFiltered.ToArray());

            // TotalPages rounds up, so 101 records at 25 per page give ceil(4.04) = 5.
            return new AuditLogRecordsPaged
            {
                TotalCount = totalCount,
                PageSize = filter.PageSize,
                PageNumber = GetPageNumber(startRow, filter.PageSize),
                TotalPages = (int) Math.Ceiling((double) totalCount / filter.PageSize),
                Records = logRecords,
            };
        }

        private static IQueryable<AuditLogDecryptedEntity> BuildOrderBy(
            IQueryable<AuditLogDecryptedEntity> logFiltered,
            AuditLogTablePagedFilter filter)
        {
            // Any direction other than Desc sorts ascending, including a default or unset value.
            var isAscending = filter.SortDirection != OrderDirection.Desc;

            // Each column needs its own branch because the key selectors have different types, and
            // EF Core has to turn each lambda into SQL ORDER BY.
            switch (filter.SortColumn)
            {
                case AuditLogViewColumns.UsernameCustomerOrganization:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.UsernameCustomerOrganization)
                        : logFiltered.OrderByDescending(l => l.UsernameCustomerOrganization);
                case AuditLogViewColumns.SeverityId:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.SeverityId)
                        : logFiltered.OrderByDescending(l => l.SeverityId);
                case AuditLogViewColumns.StartDate:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.StartDate)
                        : logFiltered.OrderByDescending(l => l.StartDate);
                case AuditLogViewColumns.FinishDate:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.FinishDate)
                        : logFiltered.OrderByDescending(l => l.FinishDate);
                case AuditLogViewColumns.SourceName:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.SourceName)
                        : logFiltered.OrderByDescending(l => l.SourceName);
                case AuditLogViewColumns.TaskName:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.TaskName)
                        : logFiltered.OrderByDescending(l => l.TaskName);
                case AuditLogViewColumns.ItemName:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.ItemName)
                        : logFiltered.OrderByDescending(l => l.ItemName);
                case AuditLogViewColumns.Username:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.Username)
                        : logFiltered.OrderByDescending(l => l.Username);
                case AuditLogViewColumns.UserId:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.UserId)
                        : logFiltered.OrderByDescending(l => l.UserId);
                case AuditLogViewColumns.ItemId:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.ItemId)
                        : logFiltered.OrderByDescending(l => l.ItemId);
                case AuditLogViewColumns.Id:
                    return isAscending
                        ? logFiltered.OrderBy(l => l.Id)
                        : logFiltered.OrderByDescending(l => l.Id);
                // An unknown column throws instead of leaving the query unsorted. The message
                // contains the filter's ToString text.
                default:
                    throw new ArgumentException($"Invalid sort column: {filter}");
            }
        }

        /// <summary>
        /// Decrypts the stored blob into a JSON string through the deferred crypto controller, then
        /// parses it with the string overload.
        /// </summary>
        public ExecutionLog GetExecutionLog(byte[] binary)
            => GetExecutionLog(cryptoController.Value.DecryptBigBinary(binary));

        private static ExecutionLog GetExecutionLog(string executionLogJson)
        {
            // Blank input and a JSON literal null both give an empty ExecutionLog instead of null.
            // Callers can therefore always read the result.
            if (string.IsNullOrWhiteSpace(executionLogJson)) return new ExecutionLog();
            return JsonSerializer.Deserialize<ExecutionLog>(executionLogJson) ?? new ExecutionLog();
        }

        private static int GetPageNumber(
            int startRow,
            int maximumRows)
        {
            // A page size below 1 gives page 0. Otherwise rows 0 to 24 at size 25 are page 1 and
            // row 50 is page 3.
            if (maximumRows < 1) return 0;
            return startRow / maximumRows + 1;
        }

        private static IQueryable<AuditLogDecryptedEntity> BuildLogFilter(
            bool isAdmin,
            AuditLogTablePagedFilter filter,
            EnterpriseServerContext dbContext)
        {
            // If no severity box is ticked, the filter is off and every severity passes, rather
            // than nothing passing.
            bool severityFilterActive = filter.IsInformation || filter.IsWarning || filter.IsError;
            var severityIds = FillSeverityIdList(filter.IsInformation, filter.IsWarning, filter.IsError);

            // A record matches the dates when its start or its finish falls inside the inclusive
            // range. A record that starts before the range and finishes after it therefore matches
            // neither test.
            return dbContext.AuditLogDecrypted
                .AsNoTracking()
                .Where(l => (l.StartDate >= filter.StartDate && l.StartDate <= filter.EndDate) ||
                            (l.FinishDate >= filter.StartDate && l.FinishDate <= filter.EndDate))
                .Where(l => isAdmin ||
                            (filter.PackageId == 0 &&
                             dbContext.UsersTree(filter.UserId, true).Select(o => o.UserID).Contains(l.UserId)) ||
                            (filter.PackageId > 0 && l.PackageId == filter.PackageId))
                .Where(l => string.IsNullOrWhiteSpace(filter.SourceName) || l.SourceName == filter.SourceName)
                .Where(l => string.IsNullOrWhiteSpace(filter.TaskName) || l.TaskName == filter.TaskName)
                .Where(l => string.IsNullOrWhiteSpace(filter.ItemName) || filter.ItemName == "%%" ||
                            l.ItemName.Contains(filter.ItemName.Trim('%')))
                .Where(l => filter.ItemId == 0 || l.ItemId == filter.ItemId)
                .Where(l => filter.CustomerId == 0 ||
                            l.UserId == filter.CustomerId ||
                            l.LogPackageUserId == filter.CustomerId ||
                            l.ServiceItemPackageUserId == filter.CustomerId)
                .Where(l => filter.CustomerOrganizationId == 0 ||
                            l.ItemId == filter.CustomerOrganizationId)
                .Where(l => !severityFilterActive || severityIds.Contains(l.SeverityId));
        }

        /// <summary>
        /// Maps 0 to -1, so a non-administrator never sends the 0 that the administrator branch
        /// below sends.
        /// </summary>
        private static int NonZero(int userId) => userId == 0 ? -1 : userId;

        /// <summary>
        /// Builds the severity list in the order Information, Warning, Error. The list is empty
        /// when no flag is set, and the caller then ignores it.
        /// </summary>
        private static List<int> FillSeverityIdList(bool isInformation, bool isWarning, bool isError)
        {
            List<int> taskLogRecordType = [];
            if (isInformation)
                taskLogRecordType.Add((int) AuditLogSeverity.Information);
            if (isWarning)
                taskLogRecordType.Add((int) AuditLogSeverity.Warning);
            if (isError)
                taskLogRecordType.Add((int) AuditLogSeverity.Error);

            return taskLogRecordType;
        }

        #region Backward Compatible Methods

        public DataSet? GetAuditLogSources() => dataProvider.GetAuditLogSources();

        public DataSet? GetAuditLogTasks(string sourceName) => dataProvider.GetAuditLogTasks(sourceName);

        public DataSet? GetAuditLogTasksWithSource(string sourceName) =>
            dataProvider.GetAuditLogTasksWithSource(sourceName);

        public DataSet GetAuditLogItems(string sourceName, string taskName)
        {
            // Administrators pass 0; everyone else passes their effective user id through NonZero.
            int effectiveUserId = securityContext.User.IsInRole("Administrator")
                ? 0
                : NonZero(securityContext.User.EffectiveUserId);
            return dataProvider.GetAuditLogItems(sourceName, taskName, effectiveUserId);
        }

        public DataSet? GetAuditLogCustomers(int userId) => dataProvider.GetAuditLogCustomers(userId);

        public DataSet? GetAuditLogCustomerOrganizations(int userId) =>
            dataProvider.GetAuditLogCustomerOrganizations(userId);

        #endregion

        public LogRecord? GetAuditLogRecord(long id)
        {
            using var dbContext = dbContextFactory.Create();

            // Sets the command timeout to 1200 seconds for this context only, since each call
            // creates a new context.
            dbContext.Database.SetCommandTimeout(1200);

            // Unlike the paged read, this always parses the execution log when one is stored. No
            // access check is made before the query.
            IQueryable<LogRecord> query = dbContext.AuditLogDecrypted
                .Where(l => l.Id == id)
                .Select(l => new LogRecord
                {
                    Id = l.Id,
                    SeverityId = l.SeverityId,
                    UserId = l.UserId,
                    Username = l.Username ?? string.Empty,
                    ItemId = l.ItemId,
                    SourceName = l.SourceName ?? string.Empty,
                    StartDate = l.StartDate,
                    FinishDate = l.FinishDate,
                    TaskName = l.TaskName ?? string.Empty,
                    ItemName = l.ItemName ?? string.Empty,
                    UsernameCustomerOrganization = l.UsernameCustomerOrganization ?? string.Empty,
                    ExecutionLog = string.IsNullOrWhiteSpace(l.ExecutionLog)
                        ? new ExecutionLog()
                        : GetExecutionLog(l.ExecutionLog),
                });

            // FirstOrDefault runs inside OpenCryptoKey and returns null when no record has the id.
            return dbContext.OpenCryptoKey(
                query.FirstOrDefault);
        }

        /// <summary>
        /// Passes a timeout of 0 to the data provider, which decides what that value means.
        /// </summary>
        public int DeleteAuditLogRecords(AuditLogClearFilter filter)
            => DeleteAuditLogRecords(filter, 0);

        public int DeleteAuditLogRecords(AuditLogClearFilter filter, int timeout)
        {
            // Sends the calling user's id as well as the filter's UserId, so the provider receives
            // both the caller and the target.
            return dataProvider.DeleteAuditLogRecords(
                securityContext.User.UserId,
                filter.UserId,
                filter.ItemId,
                filter.ItemName,
                filter.StartDate,
                filter.EndDate,
                filter.SeverityId,
                filter.SourceName,
                filter.TaskName,
                timeout);
        }

        /// <summary>
        /// Uses the same filter as DeleteAuditLogRecordsForUser, so the count shows how many rows a
        /// delete with the same filter would remove at that moment.
        /// </summary>
        public int CountAuditLogRecordsForUser(AuditLogUserClearFilter filter)
        {
            bool isAdmin = securityContext.User.IsInRole("Administrator");
            using var dbContext = dbContextFactory.Create();

            var logFiltered = BuildUserClearLogFilter(isAdmin, filter, dbContext);

            return logFiltered.Count();
        }

        public int DeleteAuditLogRecordsForUser(AuditLogUserClearFilter filter)
        {
            bool isAdmin = securityContext.User.IsInRole("Administrator");
            using var dbContext = dbContextFactory.Create();

            int totalDeleted = 0;
            // Deletes in batches of the 1000 lowest matching ids, so no single statement touches
            // the whole set.
            const int batchSize = 1000;

            while (true)
            {
                // The query is rebuilt on each pass. Rows deleted earlier are gone, so Take picks
                // up the next 1000.
                var logFiltered = BuildUserClearLogFilter(isAdmin, filter, dbContext);

                var idsSubquery = logFiltered
                    .OrderBy(l => l.Id)
                    .Select(l => l.Id)
                    .Take(batchSize)
                    ;

                // The id subquery is read from AuditLogDecrypted, but the rows are deleted from
                // AuditLog. ExecuteDelete sends one DELETE statement with the subquery inside it,
                // without loading any entities.
                int deleted = dbContext.AuditLog
                    .Where(l => idsSubquery.Contains(l.Id))
                    .ExecuteDelete();

                totalDeleted += deleted;

                // A short batch means nothing is left. With 2500 matches the passes delete 1000,
                // 1000 and 500 and then stop. With exactly 2000 a third pass deletes 0 before the
                // loop ends.
                if (deleted < batchSize)
                    break;

                // Blocks the calling thread for one second between full batches, which spaces the
                // deletes out over time.
                Thread.Sleep(1000);
            }
            return totalDeleted;
        }

        /// <summary>
        /// Mirrors BuildLogFilter field for field, but is built from AuditLogUserClearFilter. A
        /// change to one filter's rules has to be copied to the other.
        /// </summary>
        private static IQueryable<AuditLogDecryptedEntity> BuildUserClearLogFilter(
            bool isAdmin,
            AuditLogUserClearFilter filter,
            EnterpriseServerContext dbContext)
        {
            bool severityFilterActive = filter.IsInformation || filter.IsWarning || filter.IsError;
            var severityIds = FillSeverityIdList(filter.IsInformation, filter.IsWarning, filter.IsError);

            return dbContext.AuditLogDecrypted
                .AsNoTracking()
                .Where(l => (l.StartDate >= filter.StartDate && l.StartDate <= filter.EndDate) ||
                            (l.FinishDate >= filter.StartDate && l.FinishDate <= filter.EndDate))
                .Where(l => isAdmin ||
                            (filter.PackageId == 0 &&
                             dbContext.UsersTree(filter.UserId, true).Select(o => o.UserID).Contains(l.UserId)) ||
                            (filter.PackageId > 0 && l.PackageId == filter.PackageId))
                .Where(l => string.IsNullOrWhiteSpace(filter.SourceName) || l.SourceName == filter.SourceName)
                .Where(l => string.IsNullOrWhiteSpace(filter.TaskName) || l.TaskName == filter.TaskName)
                .Where(l => string.IsNullOrWhiteSpace(filter.ItemName) || filter.ItemName == "%%" || l.ItemName.Contains(filter.ItemName.Trim('%')))
                .Where(l => filter.ItemId == 0 || l.ItemId == filter.ItemId)
                .Where(l => filter.CustomerId == 0 ||
                            l.UserId == filter.CustomerId ||
                            l.LogPackageUserId == filter.CustomerId ||
                            l.ServiceItemPackageUserId == filter.CustomerId)
                .Where(l => filter.CustomerOrganizationId == 0 ||
                            l.ItemId == filter.CustomerOrganizationId)
                .Where(l => !severityFilterActive || severityIds.Contains(l.SeverityId));
        }

        public int DeleteAuditLogRecordsComplete()
        {
            // The provider call does not return a count, so this method always returns 0.
            dataProvider.DeleteAuditLogRecordsComplete();
            return 0;
        }

        public void CreateAuditLogEntry(string username, BackgroundTask task)
        {
            using var dbContext = dbContextFactory.Create();

            // Takes the highest severity among all of the task's records, including records that
            // the minimum-severity filter later leaves out of the saved log. A task with no
            // records falls back to its own severity.
            int severity = task.Logs.Count != 0
                ? task.Logs.Max(l => l.Severity)
                : task.Severity;
            string executionLogJson = JsonSerializer.Serialize(BuildAuditLogExecution(task));


            // The JSON is encrypted through a call on the database context before the entity is
            // built, so only the encrypted form is saved.
            var encryptedExecutionLog = dbContext.ExecCYNEDEXEncryptBigStringToBinary(executionLogJson);

            var log = new AuditLogEntity
            {
                UserId = task.EffectiveUserId,
                Username = username,
                ItemId = task.ItemId,
                SeverityId = Math.Max(task.Severity, severity),
                StartDate = task.StartDate.ToDateTimeOffset(),
                FinishDate = task.FinishDate.ToDateTimeOffset(),
                SourceName = task.Source,
                TaskName = task.TaskName.TruncateExcessLength<AuditLogEntity>(nameof(AuditLogEntity.TaskName)),
                ItemName = task.ItemName.TruncateExcessLength<AuditLogEntity>(nameof(AuditLogEntity.ItemName)),
                PackageId = task.PackageId,
                ExecutionLog = encryptedExecutionLog,
            };

            dbContext.AuditLog.Add(log);
            dbContext.SaveChanges();
        }

        /// <summary>
        /// Parameter values are turned into strings, and a null value stays null. Only records at
        /// or above the task's minimum severity are kept, and missing text parameters become an
        /// empty array.
        /// </summary>
        private static ExecutionLog BuildAuditLogExecution(BackgroundTask task) => new()
        {
            ExecutionLogParameters = task.Params.Select(p => new ExecutionLogParameter
            {
                Name = p.Name,
                Value = p.Value?.ToString(),
            })
                .ToArray(),
            ExecutionLogRecords = task.Logs
                .Where(l => l.Severity >= task.MinimumRecordSeverityForSave)
                .Select(logRecord => new ExecutionLogRecord
                {
                    Severity = (AuditLogSeverity) logRecord.Severity,
                    Date = logRecord.Date.ToDateTimeOffset(),
                    Ident = logRecord.TextIdent,
                    Information = logRecord.Text,
                    StackTrace = logRecord.ExceptionStackTrace,
                    TextParameters = logRecord.TextParameters ?? [],
                })
                .ToArray(),
        };

        public byte[] GenerateAuditLogXlsx(AuditLogTablePagedFilter filter)
        {
            // Reuses the paged read, so the export has the same access check, filters, sort and
            // page limits, and it includes execution logs only when the filter asks for them.
            var records = GetAuditLogRecordsPaged(filter).Records;

            // Each deferred localizer is resolved only here, when a spreadsheet is built.
            return AuditLogDataPresentationHelper.ExportAuditLogToXlsx(
                records,
                locXlsxLazy.Value,
                locRecordLazy.Value,
                locSeverityLazy.Value,
                locTaskActivityLazy.Value);
        }
    }
