/*
 * Walks the organizations that GetOrganizations returns for the task's package and calls
 * GetOrganizationDeletedUsers for each one.
 */
using System;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public class ArchiveExchangeMailboxTask : SchedulerTask 
    {
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ITaskManager> _taskManager;

        public ArchiveExchangeMailboxTask(Lazy<IOrganizationController> organizationController,
            Lazy<ITaskManager> taskManager)
        {
            _organizationController = organizationController;
            _taskManager = taskManager;
        }

        /// <summary>
        /// There is no error handling here, so an exception from either controller call stops the
        /// loop and propagates to the caller.
        /// </summary>
        public override void DoWork() => ArchiveMailboxes();

        private void ArchiveMailboxes()
        {
            var taskPckgId = _taskManager.Value.TopTask.PackageId;
            var orgList = _organizationController.Value.GetOrganizations(taskPckgId, true);

            foreach (var org in orgList)
                _organizationController.Value.GetOrganizationDeletedUsers(org.Id);
        }
    }
}
