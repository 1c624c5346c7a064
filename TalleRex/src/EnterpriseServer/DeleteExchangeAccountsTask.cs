/*
 * Asks the organization controller for the organizations in the top task's package, passing true
 * as the second argument. DoWork does nothing else, and no logging or error handling wraps the
 * call, so any exception it throws leaves DoWork.
 */
using System;
using System.Net.Mail;
using TalleRex.Core.Common;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class DeleteExchangeAccountsTask : SchedulerTask
    {
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ITaskManager> _taskManager;

        public DeleteExchangeAccountsTask(Lazy<IOrganizationController> organizationController, Lazy<ITaskManager> taskManager)
        {
            _organizationController = organizationController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            DeletedAccounts();
        }

        public void DeletedAccounts()
        {
            _organizationController.Value.GetOrganizations(_taskManager.Value.TopTask.PackageId, true);
        }
    }
}
