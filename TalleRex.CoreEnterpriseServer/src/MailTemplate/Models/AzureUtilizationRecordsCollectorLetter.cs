/*
 * Holds the values for an Azure utilization collection letter: user, period, result, date and log
 * rows. The rows are exposed to templates as the loop variable Record.
 */
using System.Collections.Generic;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AzureUtilizationRecordsCollectorLetter : StatementModel
    {
        public class AzureUtilizationLogRecord
        {
            public string Date { get; set; }

            public int Severity { get; set; }

            public string Text { get; set; }
        }

        /// <summary>
        /// LogRecords starts empty, so a letter with no rows still has a non-null list to loop
        /// over.
        /// </summary>
        public AzureUtilizationRecordsCollectorLetter()
        {
            LogRecords = new List<AzureUtilizationLogRecord>();
        }

        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "Record")]
        public List<AzureUtilizationLogRecord> LogRecords { get; set; }

        public string Period { get; set; }

        public string Result { get; set; }

        public string Date { get; set; }
    }
}
