/*
 * Builds a report of scheduler audit-log entries and renders it as a two-sheet Excel workbook.
 * GetData reads decrypted audit rows whose source is the scheduler, filtered by date window,
 * package and severity. For each row it deserializes the execution-log JSON, looks up the
 * schedule's parameters (masking secret ones) and notification group names, and produces a
 * ScheduledTasksReportsRecord whose log records are deduplicated by a friendly message pulled from
 * the raw text by ExtractMessage. GenerateReport takes the array GetData returned and builds a
 * summary sheet grouped by friendly message plus a detail sheet with one row per log record.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Reports;

using Microsoft.EntityFrameworkCore;

using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;


namespace TalleRex.EnterpriseServer.Code.ScheduledTasksReport
{
    /// <summary>
    /// Declares no fields of its own, so each call works only on its arguments and the context it
    /// creates.
    /// </summary>
    public class ScheduledTasksReportManager : ReportManager
    {
        /// <summary>
        /// The work is synchronous and wrapped in Task.FromResult; every query is materialized
        /// before the context is disposed at the end of the using block, so the returned records
        /// hold no live database state.
        /// </summary>
        public Task<ScheduledTasksReportsRecord[]> GetData(
            int? packageId,
            int daysBefore,
            bool includeInfos,
            bool includeWarnings,
            bool includeErrors,
            IDbContextFactory dbContextFactory)
        {
            using (EnterpriseServerContext dbContext = dbContextFactory.Create())
            {
                // The ten-minute timeout applies to every command issued on this context,
                // including the per-entry schedule and parameter lookups inside the loop.
                dbContext.Database.SetCommandTimeout(TimeSpan.FromMinutes(10));

                // When all three flags are false this list stays empty: the query then keeps every
                // severity, but the LogRecords filter further down keeps nothing, so entries are
                // reported with empty LogRecords.
                List<int> includedSeverity = new List<int>();

                if (includeInfos) includedSeverity.Add((int)AuditLogSeverity.Information);
                if (includeWarnings) includedSeverity.Add((int)AuditLogSeverity.Warning);
                if (includeErrors) includedSeverity.Add((int)AuditLogSeverity.Error);

                // The query is run with ToArray inside the callback given to OpenCryptoKey, so
                // rows are fetched within that call rather than enumerated lazily after it
                // returns.
                var decrypted = dbContext.OpenCryptoKey(() =>
                {
                    // The cut-off is the UTC calendar date daysBefore days back, compared on dates
                    // only; with daysBefore 7 on the 10th, entries finishing on the 3rd or later
                    // pass, and daysBefore 0 keeps only today. The source name is matched
                    // case-insensitively through ToUpper.
                    var query = dbContext.AuditLogDecrypted.AsNoTracking()
                        .Where(l => l.FinishDate.Date >= DateTimeOffset.UtcNow.Date.AddDays(-daysBefore) && l.SourceName.ToUpper().Equals("SCHEDULER"));

                    if (packageId.HasValue)
                        query = query.Where(a => a.PackageId == packageId.Value);

                    // The severity filter is only added when at least one severity was chosen.
                    if (includedSeverity.Count > 0)
                        query = query.Where(a => includedSeverity.Contains(a.SeverityId));

                    return query.ToArray();
                });

                List<ScheduledTasksReportsRecord> reportData = new List<ScheduledTasksReportsRecord>();

                foreach (var entry in decrypted)
                {
                    ExecutionLog executionLog;

                    // A null or blank column and a JSON literal null both become an empty
                    // ExecutionLog; malformed JSON throws here, outside the try below, and ends
                    // the whole call.
                    if (!string.IsNullOrWhiteSpace(entry.ExecutionLog))
                    {
                        executionLog = JsonSerializer.Deserialize<ExecutionLog>(entry.ExecutionLog) ?? new ExecutionLog();
                    }
                    else
                    {
                        executionLog = new ExecutionLog();
                    }

                    var logRecords = executionLog.ExecutionLogRecords;

                    // Get the schedule entity to access parameters and notification groups
                    var scheduleQuery = dbContext.Schedule
                        .Include(s => s.ScheduleParameters)
                        .Where(s => s.ScheduleID == entry.ItemId);
                    
                    // Null when no schedule has this entry's ItemId; parameterMap then stays empty
                    // and the report shows no parameters.
                    var scheduleEntity = scheduleQuery.FirstOrDefault();

                    // Get task parameter metadata to identify secret parameters
                    var parameterMap = new Dictionary<string, string>();
                    if (scheduleEntity != null)
                    {
                        // Keys are upper-cased so the lookup below ignores case; two parameter IDs
                        // differing only in case would make ToDictionary throw.
                        var parameterMetadata = dbContext.ScheduleTaskParameters
                            .Where(p => p.TaskID == scheduleEntity.TaskID)
                            .ToDictionary(p => p.ParameterID.ToUpperInvariant(), p => p.DataTypeID);

                        foreach (var scheduleParameter in scheduleEntity.ScheduleParameters)
                        {
                            // When the parameter has no metadata, dataType keeps its default value
                            // and IsSecret decides with that.
                            parameterMetadata.TryGetValue(scheduleParameter.ParameterID.ToUpperInvariant(), out var dataType);
                            // Mask parameters that hold a stored-encrypted value or whose data type marks them as secret.
                            bool hide = ScheduleSecretParameters.IsStoredEncrypted(scheduleParameter.ParameterValue)
                                     || ScheduleSecretParameters.IsSecret(scheduleEntity.TaskID, scheduleParameter.ParameterID, dataType);
                            // The key keeps the parameter's original casing; a repeated
                            // ParameterID overwrites the earlier value.
                            parameterMap[scheduleParameter.ParameterID] = hide
                                ? TalleRex.EnterpriseServer.Base.Common.SecretMask.Mask(scheduleParameter.ParameterValue)
                                : scheduleParameter.ParameterValue;
                        }
                    }

                    // Get notification groups for this schedule
                    var notificationGroups = dbContext.Schedule
                        .Include(s => s.NotificationGroup)
                        .Where(s => s.ScheduleID == entry.ItemId)
                        .SelectMany(s => s.NotificationGroup)
                        .ToArray();

                    // Entries whose execution log has no records produce no report row at all.
                    if (logRecords.Any())
                    {
                        try
                        {
                            // The three counts cover every record regardless of the severity
                            // flags, while LogRecords keeps only included severities, deduplicated
                            // by FriendlyMessage (first occurrence wins) and sorted most severe
                            // first. Three Error records with the same friendly message give
                            // ErrorsCount 3 but one LogRecord.
                            var info = new ScheduledTasksReportsRecord
                            {
                                ErrorsCount = logRecords.Where(l => l.Severity == AuditLogSeverity.Error).Count(),
                                WarningsCount = logRecords.Where(l => l.Severity == AuditLogSeverity.Warning).Count(),
                                InfosCount = logRecords.Where(l => l.Severity == AuditLogSeverity.Information).Count(),
                                TaskId = entry.ItemName,
                                PackageId = entry.PackageId,
                                Parameters = parameterMap,
                                Date = entry.FinishDate,
                                NotificationGroups = string.Join("; ", notificationGroups.Select(n => n.Name)),
                                LogRecords = logRecords
                                    .Where(l => includedSeverity.Contains((int)l.Severity))
                                    .Select(l => new LogRecordInfo
                                    {
                                        Severity = l.Severity,
                                        Date = l.Date,
                                        FullMessage = l.Information,
                                        FriendlyMessage = ExtractMessage(l.Information)
                                    })
                                    .GroupBy(x => x.FriendlyMessage)
                                    .Select(x => x.FirstOrDefault()!)
                                    .OrderByDescending(r => r.Severity)
                                    .ToArray()
                            };
                            // Any exception while building the record is swallowed and that entry
                            // is left out of the report.
                            reportData.Add(info);
                        }
                        catch { }
                    }
                }

                return Task.FromResult(reportData.ToArray());
            }
        }

        /// <summary>
        /// Reduces a raw log line to a short message used as the grouping key in both sheets; it
        /// tries several patterns in turn and falls back to the text after the first space,
        /// returning an empty string for null or blank input.
        /// </summary>
        private static string ExtractMessage(string logMessage)
        {
            if (string.IsNullOrWhiteSpace(logMessage))
            {
                return string.Empty;
            }

            try
            {
                // Line breaks are removed first so the patterns below run over a single line.
                logMessage = logMessage
                    .Replace("\n", string.Empty)
                    .Replace("\r", string.Empty)
                    .Replace("\r\n", string.Empty);
                                                                                             
                // Matches "T" plus two or more digits and whitespace, then lazily captures up to
                // any one character followed by whitespace and Stack, at or Trace. For "T12 Disk
                // quota exceeded. at Foo" the capture is "Disk quota exceeded".
                var codeMessageMatch = Regex.Match(logMessage, @"T\d\d+\s(.*?).\s(Stack|at|Trace)");
                if (codeMessageMatch.Success && codeMessageMatch.Groups.Count > 1)
                {
                    return codeMessageMatch.Groups[1].Value.Replace("..", ".");
                }

                var typicalLogMessage = Regex.Match(logMessage, @"T\d\d+\s(.*?)(\n|\r|\r\n)");
                if (typicalLogMessage.Success && typicalLogMessage.Groups.Count > 1)
                {
                    var message = typicalLogMessage.Groups[1].Value;
                    var atIndex = message.IndexOf(" at ", StringComparison.OrdinalIgnoreCase);

                    if (atIndex > 0)
                    {
                        return message.Substring(0, atIndex)
                            .Replace("\n", string.Empty)
                            .Trim();
                    }
                }

                // Escaped quotes are unescaped so a JSON-style field written inside a string can
                // be matched; {\"message\":\"Timeout\"} yields Timeout.
                logMessage = logMessage.Replace("\\\"", "\"");

                var valueMatch = Regex.Match(logMessage, @"""message"":""([^""]+)""");
                if (valueMatch.Success && valueMatch.Groups.Count > 1)
                {
                    return valueMatch.Groups[1].Value;
                }
            }
            catch
            {
            }

            // Reached when no pattern matched or one threw; it works on the text as already
            // altered above. "INFO Task done" gives "Task done", and text with no space, or a
            // space only at index 0, is returned whole.
            int idx = logMessage.IndexOf(' ');
            return idx > 0 ? logMessage[(idx + 1)..] : logMessage;
        }

        /// <summary>
        /// Builds the summary sheet first and the detail sheet second, and returns the generated
        /// workbook as a byte array.
        /// </summary>
        public byte[] GenerateReport(ScheduledTasksReportsRecord[] reportData)
        {
            var excelReport = new ExcelReportGenerator(GetReportSheets(reportData).ToArray());

            return excelReport.Generate().ToArray();
        }

        private IEnumerable<ExcelSheetReportData> GetReportSheets(ScheduledTasksReportsRecord[] reportData)
        {
            return new List<ExcelSheetReportData>
            {
                GetMainSheet(reportData),
                GetTaskSheet(reportData)
            };
        }

        private ExcelSheetReportData GetTaskSheet(ScheduledTasksReportsRecord[] reportData)
        {
            // Rows are grouped visually by sorting records on TaskId using the default string
            // comparer.
            reportData = reportData.OrderBy(r => r.TaskId).ToArray();

            var taskIdColumn = new ExcelSheetColumn { Name = "Task ID", CellType = CellValues.String, Width = 30 };
            var packageIdColumn = new ExcelSheetColumn { Name = "Package ID", CellType = CellValues.Number, Width = 20 };
            var dateColumn = new ExcelSheetColumn { Name = "Date", Width = 30 };
            var severityColumn = new ExcelSheetColumn { CellType = CellValues.String, Name = "Severity", Width = 20 };
            var parametersColumn = new ExcelSheetColumn { Name = "Parameters", CellType = CellValues.String, Width = 100 };
            var messageColumn = new ExcelSheetColumn { Name = "Log Message", CellType = CellValues.String, Width = 150 };
            var emailForSendColumn = new ExcelSheetColumn { Name = "Email For Send", CellType = CellValues.String, Width = 50 };
            var notificationGroupsColumn = new ExcelSheetColumn { Name = "Notification Groups", CellType = CellValues.String, Width = 50 };


            // This list only fixes the column order in the sheet; values are appended per column
            // in the loop below, and each row adds exactly one value to every column so all
            // columns stay the same length.
            var columns = new List<ExcelSheetColumn>
            {
                taskIdColumn,
                packageIdColumn,
                dateColumn,
                severityColumn,
                emailForSendColumn,
                notificationGroupsColumn,
                messageColumn,
                parametersColumn            };

            // Parameter names are upper-cased before comparison, so matching against these names
            // ignores case.
            string[] emailForSendNames = new[] { "EMAIL", "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY", "RECIPIENTS", "NOTIFY_EMAIL", "EMAIL_ADDRESS_TO_NOTIFY", "EMAIL_ADDRESSES_TO_NOTIFY" };

            foreach (var entry in reportData)
            {
                // Records with no LogRecords, for example when the severity filter removed them
                // all, add no rows.
                if (entry.LogRecords == null || !entry.LogRecords.Any())
                {
                    continue;
                }
                foreach (var logRecord in entry.LogRecords)
                {
                    // One sheet row per log record; the task-level fields (ID, package,
                    // parameters, groups, email recipients) are repeated on each of its rows.
                    taskIdColumn.Values.Add(entry.TaskId);
                    packageIdColumn.Values.Add(entry.PackageId.ToString(CultureInfo.InvariantCulture));
                    dateColumn.Values.Add(logRecord.Date.ToString(CultureInfo.InvariantCulture));
                    severityColumn.Values.Add(logRecord.Severity.ToString());
                    // All schedule parameters as a single cell in "Name - Value" format, joined with "; "
                    parametersColumn.Values.Add(
                        string.Join("; ",
                            entry.Parameters.Select(p => p.Key + " - " + p.Value)));
                    notificationGroupsColumn.Values.Add(entry.NotificationGroups);
                    // Filtered parameters only: those whose name is in emailForSendNames; keep grid layout, empty string if no matches
                    emailForSendColumn.Values.Add(
                        string.Join("; ",
                            entry.Parameters
                                .Where(p => emailForSendNames.Contains(p.Key.ToUpper()))
                                .Select(p => p.Value)));


                    // Strip control characters that Excel cells do not allow (C0 controls except tab/LF/CR)
                    // and truncate the message to stay below Excel's cell length limit.
                    var sanitizedMessage = Regex.Replace(logRecord.FriendlyMessage ?? string.Empty,
                        @"[\x00-\x08\x0B\x0C\x0E-\x1F]", string.Empty);
                    // 32000 keeps the text under Excel's per-cell limit of 32767 characters.
                    if (sanitizedMessage.Length > 32000) sanitizedMessage = sanitizedMessage.Substring(0, 32000);
                    messageColumn.Values.Add(sanitizedMessage);
                }
            }

            return new ExcelSheetReportData
            {
                Name = "Report Data",
                Columns = columns
            };
        }

        /// <summary>
        /// Flattens all tasks' log records and groups them by FriendlyMessage, putting the groups
        /// with the most errors first, then ties by warnings, then by infos. The descending
        /// severity sort before GroupBy only orders records inside each group. A message with 2
        /// errors ranks above one with 1 error and 5 warnings.
        /// </summary>
        private ExcelSheetReportData GetMainSheet(ScheduledTasksReportsRecord[] reportData)
        {
            var orderedData = reportData
                .SelectMany(r => r.LogRecords)
                .OrderByDescending(r => r.Severity)
                .GroupBy(r => r.FriendlyMessage)
                .OrderByDescending(a => a.Count(x => x.Severity == AuditLogSeverity.Error))
                .ThenByDescending(a => a.Count(x => x.Severity == AuditLogSeverity.Warning))
                .ThenByDescending(a => a.Count(x => x.Severity == AuditLogSeverity.Information))
                .ToArray();

            var columns = new List<ExcelSheetColumn>
            {
                new ExcelSheetColumn
                {
                    // Each row is one friendly message with the number of records sharing it;
                    // because each task's records were already deduplicated, this count equals the
                    // number of report entries whose log contained that message.
                    Name = "Log Entry",
                    CellType = CellValues.String,
                    Width = 150,
                    Values = orderedData.Select(r => r.Key).ToList()
                },
                new ExcelSheetColumn
                {
                    Name = "Count",
                    CellType = CellValues.Number,
                    Width = 30,
                    Values = orderedData.Select(r => r.Count().ToString(CultureInfo.InvariantCulture)).ToList()
                }
            };

            return new ExcelSheetReportData
            {
                Name = "Scheduled Tasks Report Summary",
                Columns = columns
            };
        }
    }
}
