/*
 * Runs the scheduled refresh of the public suffix list and writes the outcome to the task log. The
 * list service decides from the seven-day maximum age whether a sync is due. The task only reports
 * what happened: a skipped run, a success with before and after versions, or a failure message.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class PublicSuffixListSyncTask : SchedulerTask
    {
        private readonly IPublicSuffixList _publicSuffixList;
        private readonly ITaskManager _taskManager;

        /// <summary>
        /// Maximum age passed to SyncIfDueAsync, which uses it to decide whether a refresh is due.
        /// </summary>
        public static readonly TimeSpan MaxAge = TimeSpan.FromDays(7);
        /// <summary>
        /// Label passed as the requester to every sync this task starts.
        /// </summary>
        public const string RequestedBy = "scheduled task";

        public PublicSuffixListSyncTask(IPublicSuffixList publicSuffixList, ITaskManager taskManager)
        {
            _publicSuffixList = publicSuffixList;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start PublicSuffixListSyncTask");

            try
            {
                var result = await _publicSuffixList.SyncIfDueAsync(RequestedBy, MaxAge);
                // A null result means no sync was attempted, and the task logs it as an
                // informational line, not an error.
                if (result == null)
                {
                    _taskManager.Write("Nothing to do: weekly synchronisation is off in the Domain Policy, " +
                                       "or the list is less than a week old.");
                }
                else if (result.Success)
                {
                    _taskManager.Write($"Public Suffix List sync: before {result.VersionBefore}, " +
                                       $"after {result.VersionAfter}. {result.Message}");
                }
                else
                {
                    _taskManager.WriteError("Public Suffix List sync failed: {0}", result.Message);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Public Suffix List sync failed.");
            }

            _taskManager.Write("End PublicSuffixListSyncTask");
        }
    }
}
