/*
 * Reports one run of utilization record collection to a user. It holds the overall Period, Result
 * and Date strings plus a list of timestamped log lines, each with an integer Severity.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureUtilizationRecordsCollectorLetter : StatementModel
    {
        public AzureUtilizationRecordsCollectorLetter()
        {
            // LogRecords starts empty, so lines can be added without a null check.
            this.LogRecords = new List<AzureUtilizationLogRecord>();
        }
        
        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "Record")]
        public List<AzureUtilizationLogRecord> LogRecords { get; set; }

        public string Period { get; set; }
        public string Result { get; set; }
        public string Date { get; set; }

        public class AzureUtilizationLogRecord
        {
            public string Date { get; set; }
            public int Severity { get; set; }
            public string Text { get; set; }
        }
    }
}
