/*
 * Mail template model for a background task log. GetModel builds it from raw log records into
 * display rows, with severity flags and an overall result.
 */
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AuditLogLetter : StatementModel
    {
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
        /// First() throws on an empty list, so at least one record is required. Severity above 1
        /// sets ErrorRecordsExists and above 0 sets WarningRecordsExists, so any error also sets
        /// the warning flag.
        /// </summary>
        public static AuditLogLetter GetModel(List<BackgroundTaskLogRecord> logRecords, UserInfo user, bool isHtml, bool isFail)
        {
            var startLogTime = logRecords.First().Date;

            // Each Date pairs a sortable timestamp with the time elapsed since the first record,
            // e.g. "(0:00:05)" five seconds later, so string sorting follows time order. HTML mode
            // encodes text plus stack trace, then turns newlines into br tags.
            return new AuditLogLetter
            {
                ErrorRecordsExists = logRecords.Any(r => r.Severity > 1),
                WarningRecordsExists = logRecords.Any(r => r.Severity > 0),
                User = user,
                Result = isFail ? "Fail" : "Success",
                LogRecords = logRecords.Select(l => new LogRecord
                {
                    Date = $"{l.Date:s} ({l.Date - startLogTime:g})",
                    Severity = l.Severity,
                    Text = isHtml
                        ? global::System.Net.WebUtility.HtmlEncode(l.Text + "\n" + l.ExceptionStackTrace).Replace("\n", "<br />")
                        : (l.Text + "\n" + l.ExceptionStackTrace),
                }).OrderBy(item => item.Date).ToList()
            };
        }

        #region Nested classes
        public class LogRecord
        {
            public string Date { get; set; }
            public int Severity { get; set; }
            public string Text { get; set; }
        }
        #endregion
    }
}
