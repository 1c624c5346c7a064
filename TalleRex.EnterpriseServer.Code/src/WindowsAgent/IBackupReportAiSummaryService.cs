/*
 * Declares an asynchronous builder of a text summary for one user's backup failures in a single
 * BackupFailureCategory.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public interface IBackupReportAiSummaryService
    {
        Task<string> BuildBackupFailureSummaryAsync(
            int userId,
            BackupFailureCategory category,
            IEnumerable<BackupReportFailureItem> failures);
    }
}
