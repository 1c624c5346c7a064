/*
 * Turns audit log records into display text for the web UI and into an in-memory XLSX workbook.
 * Source, task, severity and information texts are looked up through IStringLocalizer instances.
 * Missing source or task names fall back to ToTitleCase, which splits on underscores or on
 * capitalised words. The export writes a header row and then one row per LogRecord, whose tenth
 * column holds a plain-text rendering of its execution log records. That rendering uses the same
 * parameter substitution as the UI, and text longer than the Excel cell limit continues in extra
 * rows. Every cell passes through MakeCell, which strips characters XML cannot carry.
 */
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Tasks;
using NodaTime;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Localization;

namespace TalleRex.EnterpriseServer.Code.Log;

/// <summary>
/// Shared presentation logic for audit log web UI and document exports (XLSX, etc.).
/// </summary>
public static partial class AuditLogDataPresentationHelper
{
    /// <summary>
    /// Maximum number of characters Excel accepts in one cell; longer execution-log text is split
    /// across several rows by ExportAuditLogToXlsx.
    /// </summary>
    const int ExcelLimit = 32767;

    /// <summary>
    /// Read on every access, so the ToTitleCase fallback follows the current culture of the calling
    /// thread at that moment.
    /// </summary>
    static TextInfo TextInfo => CultureInfo.CurrentCulture.TextInfo;

    /// <summary>
    /// Looks up "AuditLogSource." plus the name; when no resource exists the raw name is
    /// title-cased instead, e.g. a missing "task_scheduler" shows as "Task Scheduler".
    /// </summary>
    public static string GetLocalizedSourceName(this IStringLocalizer<LogRecord> loc, string sourceName)
    {
        var key = $"AuditLogSource.{sourceName}";
        var result = loc[key];
        
        if (!result.ResourceNotFound)
            return result.Value;

        // Fallback: title-case the value if no localization found
        return ToTitleCase(sourceName);
    }

    /// <summary>
    /// The key joins source and task with an underscore, so one task name can be translated
    /// differently per source; the fallback title-cases only the task name, not the source.
    /// </summary>
    public static string GetLocalizedTaskName(this IStringLocalizer<LogRecord> loc, string sourceName, string taskName)
    {
        var key = $"AuditLogTask.{sourceName}_{taskName}";
        var result = loc[key];
        
        if (!result.ResourceNotFound)
            return result.Value;

        return ToTitleCase(taskName);
    }

        /// <summary>
        /// Tries three strategies in order: split on underscores, else split before capitalised
        /// words found by TitleCaseRegex, else lowercase everything and let the culture's TextInfo
        /// title-case it.
        /// </summary>
        static string ToTitleCase(string name)
        {
            //TextInfo.ToTitleCase("...") changes the other letters to lowercase, so capitals inside
            //the words would be lost; below is a more concrete version based on:
            //https://stackoverflow.com/questions/7707682/c-sharp-convert-any-title-case-to-capitalize-case/63327408#63327408

            //----------------------------- title case only after underscores and remove the underscores
            var titles = name.Split('_');

            // Example: "user_ACCOUNT_x" splits into "user", "ACCOUNT", "x" and becomes "User
            // Account X"; every segment's tail is lowercased here.
            if (titles.Length > 1) // there are underscores
            {
                var sb = new StringBuilder(name.Length);

                for (var i = 0; i < titles.Length; i++)
                {
                    var t = titles[i];
                    // Empty segments from doubled or leading underscores add nothing, e.g. "a__b"
                    // becomes "A B".
                    if (t.Length == 0) continue;
                    sb.Append(
                        t.Length == 1
                            ? t.ToUpperInvariant()
                            : t.Substring(0, 1).ToUpperInvariant() + t.Substring(1).ToLowerInvariant());
                    if (i < titles.Length - 1) sb.Append(' ');
                }
                
                return sb.ToString();
            }
            
            
            //----------------------------- title case for all uppercase letters found in the string value

            var match = TitleCaseRegex().Match(name);
            if (match.Success)
            {
                var first = 0;
                var sb = new StringBuilder();
                
                // Example: "createUserAccount" matches "User" at 6 and "Account" at 10, so
                // "create" is emitted as "Create " before the first match, giving "Create User
                // Account".
                while (match.Success)
                {
                    var group = match.Groups[0];
                    // Text between the previous match and this one is a word without a leading
                    // capital; only its first letter is raised, and the rest keeps its original
                    // casing, unlike the underscore branch.
                    if (first != group.Index && group.Index > first)
                    {
                        //means the first letter found isn't uppercase so we need to titlecase it too
                        var wordBefore = name.Substring(first, group.Index - first);
                        sb.Append(wordBefore.Length == 1
                            ? wordBefore.ToUpperInvariant()
                            : wordBefore.Substring(0, 1).ToUpperInvariant() + wordBefore.Substring(1));
                        sb.Append(' ');
                    }

                    // Moves past the match so the next iteration measures the gap from its end; a
                    // space is added only while text remains after it.
                    first = group.Index + group.Length;

                    sb.Append(group.Value);
                    if (first < name.Length)
                        sb.Append(' ');
                    match = match.NextMatch();
                }

                return sb.ToString();
            }

            // Reached when no capitalised word matches, e.g. "ID" (no lowercase after the capital)
            // becomes "Id" and "audit" becomes "Audit".
            return TextInfo.ToTitleCase(name.ToLower());
            
        }

        /// <summary>
        /// Subtracts start from end into a TimeSpan and lets DurationFormatter, passed as the
        /// format provider, render it through the "{0}" placeholder.
        /// </summary>
        public static string GetDurationText(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            return string.Format(new DurationFormatter(), "{0}", endDate.Subtract(startDate));
        }

        /// <summary>
        /// Returns the string combination for the information and the stack trace
        /// </summary>
        /// <param name="locTaskActivity"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public static string GetAuditLogRowInformationAndStackTrace(this IStringLocalizer<TaskActivityLocalization> locTaskActivity, ExecutionLogRecord row)
        {
            var information = GetAuditLogRowInformation(locTaskActivity, row);
            //append stack trace, if any
            if (!string.IsNullOrWhiteSpace( row.StackTrace))
            {
                // A single space separates the two, so the stack trace follows on the same logical
                // text rather than a new line.
                information += " " + row.StackTrace;
            }
            return information;
        }

        /// <summary>
        /// Treats Information as a resource key; returns an empty string for null or blank input,
        /// the localized text with parameters filled in when found, or the stored text unchanged
        /// otherwise.
        /// </summary>
        public static string GetAuditLogRowInformation(this IStringLocalizer<TaskActivityLocalization> locTaskActivity, ExecutionLogRecord row)
        {
            if (string.IsNullOrWhiteSpace(row.Information)) 
                return string.Empty;
            
            string information;
            var result = locTaskActivity[row.Information];
            if (!result.ResourceNotFound)
            {
                information = result.Value;

                //handle parameterized localizations (values saved to the database)
                if (row.TextParameters != null)
                {
                    for (int i = 0; i < row.TextParameters.Length; i++)
                    {
                        var paramValue = row.TextParameters[i] ?? string.Empty;
                        // Placeholders are replaced by position, e.g. a resource "Copied {0} of
                        // {1}" with parameters "3" and "5" yields "Copied 3 of 5"; a null
                        // parameter becomes an empty string.
                        information = information.Replace("{" + i + "}", paramValue);
                    }
                }
            }
            else
            {
                // Unlocalized text is returned as stored, and TextParameters are not applied to
                // it.
                information = row.Information;
            }

            return information;
        }
        
    public static byte[] ExportAuditLogToXlsx(
            LogRecord[] log,
            IStringLocalizer<AuditLogXlsxLocalization> locXlsx,
            IStringLocalizer<LogRecord> locRecord,
            IStringLocalizer<AuditLogSeverity> locSeverity,
            IStringLocalizer<TaskActivityLocalization> locTaskActivity)
        {
            // The stream outlives the spreadsheet block, so the package is disposed and flushed
            // before ToArray copies the bytes out.
            using var stream = new MemoryStream();
            using (var spreadsheet = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = spreadsheet.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();

                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var columns = new Columns();
                var sheetData = new SheetData();
                var worksheet = new Worksheet();
                worksheet.Append(columns);
                worksheet.Append(sheetData);
                worksheetPart.Worksheet = worksheet;

                InitXlsxColumns(columns);

                // Registers the worksheet part under one sheet so spreadsheet applications can
                // find it by relationship id.
                var sheets = workbookPart.Workbook.AppendChild(new Sheets());
                sheets.Append(new Sheet
                {
                    Id = workbookPart.GetIdOfPart(worksheetPart),
                    SheetId = 1,
                    Name = "AuditLog"
                });

                // Ten header cells in the same order as the data cells and the column widths; some
                // keys are literal strings rather than member names.
                var headerRow = new Row();
                headerRow.Append(
                    MakeCell(locXlsx[nameof(AuditLogXlsxLocalization.Started)]),
                    MakeCell(locXlsx[nameof(AuditLogXlsxLocalization.Finished)]),
                    MakeCell(locXlsx[nameof(AuditLogXlsxLocalization.Severity)]),
                    MakeCell(locXlsx["User-ID"]),
                    MakeCell(locXlsx[nameof(AuditLogXlsxLocalization.Username)]),
                    MakeCell(locXlsx[nameof(AuditLogXlsxLocalization.UsernameCustomerOrganization)]),
                    MakeCell(locXlsx[nameof(AuditLogXlsxLocalization.Source)]),
                    MakeCell(locXlsx[nameof(AuditLogXlsxLocalization.Task)]),
                    MakeCell(locXlsx["Item-Name"]),
                    MakeCell(locXlsx["Execution-Log"]));
                sheetData.Append(headerRow);

                // A null log still produces a workbook with only the header row.
                if (log != null)
                {
                    foreach (var logRow in log)
                    {
                        var row = new Row();
                        // Nine data cells; the execution log cell is appended separately below
                        // because it may need several rows.
                        row.Append(
                            MakeCell(logRow.StartDate.ToString("G")),
                            MakeCell(logRow.FinishDate.ToString("G")),
                            MakeCell(locSeverity[$"{logRow.SeverityId}"]),
                            MakeCell($"{logRow.UserId}"),
                            MakeCell(logRow.Username ?? string.Empty),
                            MakeCell(logRow.UsernameCustomerOrganization ?? string.Empty),
                            MakeCell(GetLocalizedSourceName(locRecord, logRow.SourceName ?? string.Empty)),
                            MakeCell(GetLocalizedTaskName(locRecord, logRow.SourceName ?? string.Empty, logRow.TaskName ?? string.Empty) ?? string.Empty),
                            MakeCell(logRow.ItemName ?? string.Empty));

                        var executionLogText = FormatPlainTextExecutionLog(logRow, locSeverity, locTaskActivity);
                        // Text at or under the limit fits in one cell on the record's own row.
                        if (executionLogText.Length <= ExcelLimit)
                        {
                            row.Append(MakeCell(executionLogText, preserveNewLines: true));
                            sheetData.Append(row);
                        }
                        else
                        {
                            //cell overflow: split per rows
                            var offset = 0;
                            var part = 0;
                            while (offset < executionLogText.Length)
                            {
                                // Example: 70000 characters yield chunks of 32767, 32767 and 2466,
                                // i.e. the record's row plus two continuation rows.
                                var take = Math.Min(ExcelLimit, executionLogText.Length - offset);
                                var partText = executionLogText.Substring(offset, take);
                                var r = part == 0 ? row : new Row();
                                if (part > 0)
                                {
                                    // Nine blank cells push the continuation text into column 10,
                                    // under the Execution-Log header.
                                    for (int c = 0; c < 9; c++)
                                        r.Append(MakeCell(string.Empty));
                                }
                                
                                r.Append(MakeCell(partText, preserveNewLines: true));
                                sheetData.Append(r);
                                offset += ExcelLimit;
                                part++;
                            }
                        }
                    }
                }

                workbookPart.Workbook.Save();
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Widths for columns 1 to 10 in header order; the wide last column holds the multi-line
        /// execution log.
        /// </summary>
        static void InitXlsxColumns(Columns columns)
        {
            columns.AppendChild(new Column
            {
                Min = 1,
                Max = 1,
                Width = 20,
                CustomWidth = true
            });
            columns.AppendChild(new Column
            {
                Min = 2,
                Max = 2,
                Width = 20,
                CustomWidth = true
            });
            columns.AppendChild(new Column
            {
                Min = 3,
                Max = 3,
                Width = 12,
                CustomWidth = true
            });
            columns.AppendChild(new Column
            {
                Min = 4,
                Max = 4,
                Width = 10,
                CustomWidth = true
            });
            columns.AppendChild(new Column
            {
                Min = 5,
                Max = 5,
                Width = 15,
                CustomWidth = true
            });
            columns.AppendChild(new Column
            {
                Min = 6,
                Max = 6,
                Width = 35,
                CustomWidth = true
            });
            columns.AppendChild(new Column
            {
                Min = 7,
                Max = 7,
                Width = 25,
                CustomWidth = true
            });
            columns.AppendChild(new Column
            {
                Min = 8,
                Max = 8,
                Width = 30,
                CustomWidth = true
            });
            columns.AppendChild(new Column
            {
                Min = 9,
                Max = 9,
                Width = 30,
                CustomWidth = true
            });
            columns.AppendChild(new Column
            {
                Min = 10,
                Max = 10,
                Width = 100,
                CustomWidth = true
            });
        }

        static Cell MakeCell(string text, bool preserveNewLines = false)
        {
            if (text == null)
                text = string.Empty;

            // Removes lone surrogates, control characters other than tab, LF and CR, and a few
            // other code points, which would otherwise produce invalid sheet XML.
            text = InvalidXmlCharsRegex().Replace(text, string.Empty);

            // xml:space="preserve" keeps the leading tabs and line breaks that
            // FormatPlainTextExecutionLog uses for indentation.
            if (preserveNewLines)
            {
                return new Cell
                {
                    DataType = CellValues.InlineString,
                    InlineString = new InlineString(new Text(text) { Space = SpaceProcessingModeValues.Preserve })
                };
            }

            return new Cell
            {
                DataType = CellValues.InlineString,
                InlineString = new InlineString(new Text(text))
            };
        }

        /// <summary>
        /// Renders each execution log record as indented CRLF-separated lines: an optional record
        /// header, time since the log's start, severity, localized information and stack trace.
        /// Returns an empty string when there are no records.
        /// </summary>
        static string FormatPlainTextExecutionLog(LogRecord logRow, IStringLocalizer<AuditLogSeverity> locSeverity, IStringLocalizer<TaskActivityLocalization> locTaskActivity)
        {
            var records = logRow.ExecutionLog?.ExecutionLogRecords;
            var n = records?.Length ?? 0;
            if (n == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            for (var i = 0; i < n; i++)
            {
                var r = records![i];
                // Each block already ends in CRLF, so this extra one leaves a blank line between
                // records.
                if (i > 0)
                {
                    sb.Append("\r\n");
                }

                // The "Record #n:" header is numbered from 1 and shown only when there is more
                // than one record.
                if (n > 1)
                {
                    // Indents by Ident tabs; StringBuilder throws on a negative repeat count.
                    sb.Append('\t', r.Ident);
                    sb.Append($"Record #{i + 1}:");
                    sb.Append("\r\n");
                }

                sb.Append('\t', r.Ident);
                sb.Append($"Timestamp: {GetDurationText(logRow.StartDate, r.Date)}");
                sb.Append("\r\n");

                sb.Append('\t', r.Ident);
                sb.Append($"Severity: {locSeverity[r.Severity.ToString()]}");
                sb.Append("\r\n");

                if (!string.IsNullOrEmpty(r.Information))
                {
                    sb.Append('\t', r.Ident);
                    // Information is localized with parameters before line endings are normalized,
                    // so substituted values with bare LF or CR line breaks are converted too.
                    sb.Append(NormalizeLineEndings(GetAuditLogRowInformation(locTaskActivity, r)));
                    sb.Append("\r\n");
                }

                if (!string.IsNullOrEmpty(r.StackTrace))
                {
                    sb.Append('\t', r.Ident);
                    sb.Append(NormalizeLineEndings(r.StackTrace));
                    sb.Append("\r\n");
                }
               
            }

            return sb.ToString();
        }

        /// <summary>
        /// Order matters: CRLF is first collapsed to LF so the lone-CR step cannot double it, then
        /// every LF is expanded, e.g. "a\r\nb\rc\n" becomes "a\r\nb\r\nc\r\n".
        /// </summary>
        static string NormalizeLineEndings(string text)
        {
            return text
                .Replace("\r\n", "\n")
                .Replace('\r', '\n')
                .Replace("\n", "\r\n");
        }

        /// <summary>
        /// Matches an uppercase ASCII letter followed by at least one lowercase letter, digit or
        /// hyphen, so single capitals and all-caps runs do not match on their own.
        /// </summary>
        [GeneratedRegex("([A-Z][a-z0-9-]+)", RegexOptions.Compiled)]
        private static partial Regex TitleCaseRegex();

    /// <summary>
    /// Three alternatives: a low surrogate not preceded by a high one, a high surrogate not
    /// followed by a low one, or a listed control or non-character code point.
    /// </summary>
    [GeneratedRegex(@"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F\uFEFF\uFFFE\uFFFF]", RegexOptions.Compiled)]
    private static partial Regex InvalidXmlCharsRegex();
}
