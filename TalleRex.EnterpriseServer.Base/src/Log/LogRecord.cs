/*
 * One audit log row with user, item, source, task and start and finish times. ExecutionLog is
 * created empty with the record, so it is never null on a new object.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Log
{
    public class LogRecord
    {
        public long Id { get; set; }
        public string UsernameCustomerOrganization { get; set; }
        public int SeverityId { get; set; }
        public int UserId { get; set; }
        public string Username { get; set; }
        public int ItemId { get; set; }
        public string SourceName { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset FinishDate { get; set; }
        public string TaskName { get; set; }
        public string ItemName { get; set; }
        public ExecutionLog ExecutionLog { get; set; } = new ExecutionLog();
    }
}
