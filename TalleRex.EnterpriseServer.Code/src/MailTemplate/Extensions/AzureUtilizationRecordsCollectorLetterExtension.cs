/*
 * Turns background task log records into the model for an Azure utilization collector letter. Each
 * record's time is shown with its offset from the first record, and its text is joined with the
 * exception stack trace, as HTML or as plain text.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class AzureUtilizationRecordsCollectorLetterExtension
    {
        /// <summary>
        /// logRecords must not be empty: First() throws. Each entry's offset is measured from the
        /// first record, not from the earliest one.
        /// </summary>
        public static AzureUtilizationRecordsCollectorLetter GetModel(this List<BackgroundTaskLogRecord> logRecords, UserInfoInternal user, bool isHtml)
        {
            var startLogTime = logRecords.First().Date;

            // Date is the sortable timestamp followed by the offset in short TimeSpan form, so a
            // record 90 seconds after the first ends in "(0:01:30)". The timestamp leads and sorts
            // as text, so ordering by this string orders by time to the second. Text always gains
            // a newline before the stack trace, and in HTML mode every newline becomes <br />.
            var model = new AzureUtilizationRecordsCollectorLetter
                            {
                                User = user,
                                LogRecords = logRecords
                                    .Select(l => new AzureUtilizationRecordsCollectorLetter.AzureUtilizationLogRecord()
                                                        {
                                                            Date = $"{l.Date:s} ({(l.Date - startLogTime):g})",
                                                            Severity = l.Severity,
                                                            Text = isHtml? (l.Text + "\n" + l.ExceptionStackTrace).Replace("\n", "<br />") : l.Text + "\n" + l.ExceptionStackTrace
                                                        })
                                    .OrderBy(item => item.Date)
                                    .ToList()
                            };

            return model;
        }
    }
}
