/*
 * Loads an archived audit record through ES.Services.AuditLogArchive and turns its XML execution
 * log into view models for two modals: a list of execution log entries and a detail view of the
 * whole record. The log is read as /log/records/record elements with date and severity attributes
 * and text, textParameters/value and stackTrace children. Each entry gets a duration measured from
 * the record's start date, a CSS class from its severity, and message text that is localized when
 * possible, HTML-encoded otherwise and filled with encoded parameters. GetExecutionLogRecords uses
 * private per-field helpers, while FormatExecutionAuditLog applies the same rules inline.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TalleRex.WebPortal.Models;
using ES = TalleRex.WebPortal.ES;
using System.Xml;
using System.Globalization;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using LogRecord = TalleRex.EnterpriseServer.Base.Log.LogRecordArchive;

namespace TalleRex.Portal.Code.DataTableData
{
    /// <summary>
    /// Holds no state, so each call works only from its arguments and the service it queries.
    /// </summary>
    public class ESDataTable

    {
        public AuditModalExecutionLogRecord GetExecutionLogRecords(string recordId)
        {
	        var title = AuditLogControlHelper.GetLocalizedString("gvLogSeverity.Header");
	        // The title string contains HTML markup for a copy button whose click calls the page's
	        // copyExecutionLog function.
	        var copyButton = @"<a href='javascript:void(0);' onclick='copyExecutionLog()' class='btn btn-link ex-log-clipboard' title='Copy to Clipboard'><i class='fa fa-copy'></i></a>";

			var modalRecord = new AuditModalExecutionLogRecord()
            {
				Title = title + " " + copyButton,
				Data = new AuditModalExecutionLogRecordData()
            };
			LogRecord record = ES.Services.AuditLogArchive.GetAuditLogRecord(recordId);

            
			// Only the exact string of an empty log skeleton is recognized here. Any other empty
			// form, such as one with whitespace, is parsed and ends with zero entries and no
			// message.
			if (string.IsNullOrEmpty(record.ExecutionLog) || record.ExecutionLog.Equals("<log><parameters /><records /></log>"))
            {
                modalRecord.Data.Message = "Empty Execution Log";
                return modalRecord;
            }

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(record.ExecutionLog);
            }
            catch (Exception ex)
            {
                // On malformed XML, both the parser's error and the raw log are HTML-encoded into
                // the message, so the user sees what failed to parse.
                modalRecord.Data.Message =  HttpUtility.HtmlEncode(ex.Message) + "<br/>(" + HttpUtility.HtmlEncode(record.ExecutionLog) + ")";
                return modalRecord;
            }
            XmlNodeList recordNodes = doc.SelectNodes("/log/records/record");
            if (recordNodes == null)
            {
                modalRecord.Data.Message = "Empty Execution Log";
                return modalRecord;
            }


            foreach (XmlNode nodeRecord in recordNodes)
            {
                ExecutionRecordItem recordItem = new ExecutionRecordItem();

                // Each entry's duration is measured from the parent record's StartDate, so it
                // shows the time elapsed since the task began.
                recordItem.Duration = GetExecutionDuration(nodeRecord, record.StartDate);
				recordItem.CssClass = GetExecutionLogClass(nodeRecord);
				recordItem.Information = GetExecutionLogInformation(nodeRecord);

                modalRecord.Data.Records.Add(recordItem);
            }

            return modalRecord;

        }

        private string GetExecutionDuration(XmlNode nodeRecord, DateTime startDate)
        {
            DateTime date = DateTime.MinValue;

            // An entry without a date attribute keeps DateTime.MinValue, which makes the duration
            // negative. A date that DateTime.Parse cannot read throws out of this method, since
            // nothing here catches it.
            if (nodeRecord.Attributes?["date"] != null)
            {
                date = DateTime.Parse(nodeRecord.Attributes["date"].Value, CultureInfo.InvariantCulture);
            }

            return GetDurationText(startDate, date);
        }

        private string GetExecutionLogClass(XmlNode nodeRecord)
        {
            int severity = 0;

            // A missing severity counts as 0 and maps to "Information"; a non-numeric value makes
            // int.Parse throw.
            if (nodeRecord.Attributes?["severity"] != null)
            {
                severity = int.Parse(nodeRecord.Attributes["severity"].Value);
            }

            switch (severity)
            {
                case 1:
                    return "Warning";
                case 2:
                    return "Error";
                default:
                    return "Information";
            }
        }

        private string GetExecutionLogInformation(XmlNode nodeRecord)
        {
            var textNode = nodeRecord.SelectSingleNode("text");
            // Each parameter is HTML-encoded before substitution, so markup characters in values
            // appear as text.
            object[] pars = new object[0];
            var parametersNode = nodeRecord.SelectNodes("textParameters/value");

            if (parametersNode != null)
            {
                pars = new object[parametersNode.Count];
                for (int j = 0; j < parametersNode.Count; j++)
                {
                    pars[j] = HttpUtility.HtmlEncode(parametersNode.Item(j).InnerText);
                }
            }

            string text = textNode?.InnerText ?? "";

            // localize text
            string localizedText = GetSharedLocalizedString("TaskActivity." + text);
            // A resource found under "TaskActivity." plus the text is used unencoded as the format
            // string; otherwise the raw text is encoded. String.Format runs only when at least one
            // parameter exists, so braces in text without parameters stay literal. Example: text
            // "Creating {0}" with the value "a<b" and no resource gives "Creating a&lt;b".
            if (localizedText != null)
                text = localizedText;
            else
                text = HttpUtility.HtmlEncode(text);

            // format
            if (pars.Length > 0)
                text = String.Format(text, pars);

            var str = text;

            // stack trace
            var stackTrace = HttpUtility.HtmlEncode(nodeRecord.SelectSingleNode("stackTrace")?.InnerText ?? "");

            // The encoded stack trace is appended directly after the message with no separator; it
            // is empty when the entry has no stackTrace element.
            return str + stackTrace;
        }

	    public AuditModalLogRecord GetLogRecords(string recordId)
        {
            LogRecord record = ES.Services.AuditLogArchive.GetAuditLogRecord(recordId);
            AuditLogRecord logRecord = new AuditLogRecord();
            logRecord.Username = record.Username;
            logRecord.LogTaskName = PortalUtils.GetSharedLocalizedString("TalleRex", "AuditLogTask." + record.SourceName + "_" + record.TaskName) ?? record.TaskName;
            logRecord.SourceName = PortalUtils.GetSharedLocalizedString("TalleRex", "AuditLogSource." + record.SourceName) ??record.SourceName;
            logRecord.ItemName = record.ItemName;
            // Start and finish use DateTime.ToString, so their format follows the current culture.
            logRecord.Started = record.StartDate.ToString();
            logRecord.Finished = record.FinishDate.ToString();
            // Shows the whole run time of the task as hh:mm:ss.
            logRecord.Duration = GetDurationText(record.StartDate, record.FinishDate);
            logRecord.Severity = GetAuditLogRecordSeverityName(record.SeverityID);
            // Records is null whenever LoadXml throws, which includes a null or empty log string,
            // so callers see either a missing list or a possibly empty one.
            logRecord.Records = FormatExecutionAuditLog(record.ExecutionLog, record.StartDate);

	        var title = AuditLogControlHelper.GetLocalizedString("gvLogTask.Header");

			return new AuditModalLogRecord()
			{
				Data = logRecord,
				Title = title,
			};
		}

        /// <summary>
        /// Only the Hours, Minutes and Seconds components are shown, each padded to two digits, so
        /// days are dropped. A span of 1 day, 2 hours, 3 minutes and 4 seconds prints "02:03:04".
        /// Negative components such as "-5" are already two characters and pass through padding
        /// unchanged.
        /// </summary>
        public static string GetDurationText(DateTime startDate, DateTime endDate)
        {
            TimeSpan duration = endDate - startDate;

            return String.Format("{0}:{1}:{2}",
                duration.Hours.ToString().PadLeft(2, '0'),
                duration.Minutes.ToString().PadLeft(2, '0'),
                duration.Seconds.ToString().PadLeft(2, '0'));
        }

        public string GetAuditLogRecordSeverityName(int severityId)
        {
            string val = "Information";
            if (severityId == 1)
            {
                val = "Warning";
            }
            else if (severityId == 2)
            {
                val = "Error";
            }
            return PortalUtils.GetSharedLocalizedString("TalleRex", "AuditRecordSeverity." + val) ?? val;
        }

        public string GetSharedLocalizedString(string resourceKey)
        {
            return PortalUtils.GetSharedLocalizedString("TalleRex", resourceKey);
        }


        /// <summary>
        /// Applies the same per-entry rules as GetExecutionLogRecords but builds RecordItem
        /// objects. When the XML cannot be loaded it returns null instead of setting a message.
        /// </summary>
        public List<RecordItem> FormatExecutionAuditLog(string xmlLog, DateTime startDate)
        {
            List<RecordItem> records = new List<RecordItem>();

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xmlLog);
            }
            catch (Exception)
            {
                return null;
            }


            XmlNodeList recordNodes = doc.SelectNodes("/log/records/record");
            if (recordNodes != null)
            {
                foreach (XmlNode nodeRecord in recordNodes)
                {
                    RecordItem recordItem = new RecordItem();

                    DateTime date = DateTime.MinValue;
                    int severity = 0;
                    if (nodeRecord.Attributes?["date"] != null)
                        date = DateTime.Parse(nodeRecord.Attributes["date"].Value, CultureInfo.InvariantCulture);

                    if (nodeRecord.Attributes?["severity"] != null)
                        severity = int.Parse(nodeRecord.Attributes["severity"].Value);

                    recordItem.Duration = GetDurationText(startDate, date);

                    XmlNode textNode = nodeRecord.SelectSingleNode("text");
                    object[] pars = new object[0];
                    XmlNodeList parametersNode = nodeRecord.SelectNodes("textParameters/value");
                    if (parametersNode != null)
                    {
                        pars = new object[parametersNode.Count];
                        for (int j = 0; j < parametersNode.Count; j++)
                        {
                            pars[j] = HttpUtility.HtmlEncode(parametersNode.Item(j).InnerText);
                        }
                    }

                    // Severity 1 and 2 map to "Warning" and "Error"; anything else, including a
                    // missing attribute, stays "Information".
                    string cssClass = "Information";
                    switch (severity)
                    {
                        case 1:
                            cssClass = "Warning";
                            break;
                        case 2:
                            cssClass = "Error";
                            break;
                    }
                    recordItem.CssClass = cssClass;

                    string text = textNode?.InnerText ?? "";

                    // localize text
                    string localizedText = GetSharedLocalizedString("TaskActivity." + text);
                    if (localizedText != null)
                        text = localizedText;
                    else
                        text = HttpUtility.HtmlEncode(text);

                    // format
                    if (pars.Length > 0)
                        text = String.Format(text, pars);

                    recordItem.Information = text;

                    // stack trace
                    var stackTrace = HttpUtility.HtmlEncode(nodeRecord.SelectSingleNode("stackTrace")?.InnerText ?? "");
                    recordItem.Information += stackTrace;
                    records.Add(recordItem);
                }
            }

            return records;
        }


    }
}
