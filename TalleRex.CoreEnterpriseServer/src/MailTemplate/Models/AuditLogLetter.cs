/*
 * Builds the values for a background task's audit log letter. GetModel turns task log records into
 * display rows, sets the error and warning flags, and sets the Fail or Success result.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AuditLogLetter : StatementModel
    {
        public class LogRecord
        {
            public string Date { get; set; }

            public int Severity { get; set; }

            public string Text { get; set; }
        }

        public AuditLogLetter()
        {
            LogRecords = new List<LogRecord>();
        }

        public UserInfo User { get; set; }

        public bool ErrorRecordsExists { get; set; }

        public bool WarningRecordsExists { get; set; }

        [ForeachStatement(Variable = "Record")]
        public List<LogRecord> LogRecords { get; set; }

        public string Result { get; set; }

        /// <summary>
        /// logRecords must be non-empty, since First throws otherwise. Severity above 1 sets the
        /// error flag and above 0 the warning flag, so any error also sets WarningRecordsExists.
        /// Each Date shows a sortable "s" timestamp plus the time elapsed since the first input
        /// record, for example "(0:01:05)". Rows are then sorted by that string, which orders
        /// chronologically. For HTML, the text and stack trace are joined by a newline and every
        /// newline becomes &lt;br /&gt;.
        /// </summary>
        public static AuditLogLetter GetModel(List<BackgroundTaskLogRecord> logRecords, UserInfo user, bool isHtml, bool isFail)
        {
            var startLogTime = logRecords.First().Date;

            return new AuditLogLetter
            {
                ErrorRecordsExists = logRecords.Any(r => r.Severity > 1),
                WarningRecordsExists = logRecords.Any(r => r.Severity > 0),
                User = user,
                Result = isFail ? "Fail" : "Success",
                LogRecords = logRecords
                    .Select(l => new LogRecord
                    {
                        Date = string.Format("{0:s} ({1:g})", l.Date, l.Date - startLogTime),
                        Severity = l.Severity,
                        Text = isHtml
                            ? (l.Text + "\n" + l.ExceptionStackTrace).Replace("\n", "<br />")
                            : l.Text + "\n" + l.ExceptionStackTrace
                    })
                    .OrderBy(item => item.Date)
                    .ToList()
            };
        }
    }
}
