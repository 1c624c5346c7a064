using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// A background collection of one user's logs (BotController.UploadUserLogsInBackground), kept in
    /// the cache under its TaskId and filled in as the task goes.
    /// </summary>
    public class UserLogs
    {
        public string TaskId { get; set; }
        public int ItemId { get; set; }
        public SignInLogModel[] SignInLogs { get; set; }
        public int TotalSignInLogCount { get; set; }
        public List<AuditLogRecord> AuditLogRecords { get; set; }
        public List<ExchangeOnlineMailboxRuleInstance> MailboxRules { get; set; }
        public List<SignInLogModel[]> SignInLogChunks { get; set; }
        public List<List<AuditLogRecord>> AuditLogRecordChunks { get; set; }
        public int TotalAuditLogRecordCount { get; set; }
        public bool IsCompleted { get; set; }
        public Exception Error { get; set; }
    }
}
