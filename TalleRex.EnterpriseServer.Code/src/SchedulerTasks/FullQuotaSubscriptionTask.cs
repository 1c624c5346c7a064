/*
 * Turns the full-quota subscription setting of every organization in the task's package on or off,
 * or unsets it. DoWorkAsync runs the work and then deletes its own schedule in a finally block, so
 * the schedule is removed even if the work fails. The mode comes from the task's item name: a name
 * starting with "unset" unsets the setting for each organization. Otherwise, each organization's
 * current O365 setting is flipped.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class FullQuotaSubscriptionTask : SchedulerTask
    {
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;

        public FullQuotaSubscriptionTask(
            SecurityContext securityContext,
            Defer<IOrganizationController> organizationController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            ITaskManager taskManager,
            IDataProvider dataProvider)
        {
            _securityContext = securityContext;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            var scheduleId = _taskManager.TopTask.ScheduleId;
            var userId = _securityContext.User.UserId;

            try
            {
                SetFullQuotaSubscription();
            }
            finally
            {
                // This runs even if the work threw an exception; that exception still propagates
                // once the schedule has been deleted.
                _dataProvider.DeleteSchedule(userId, scheduleId);
            }
        }

        private void SetFullQuotaSubscription()
        {
            // Uses a case-insensitive comparison under the current culture, so "Unset..." and
            // "UNSET..." also select unset mode.
            var unset = _taskManager.TopTask.ItemName.StartsWith("unset", StringComparison.CurrentCultureIgnoreCase);

            var organizations = _organizationController.Value.GetOrganizations(_taskManager.TopTask.PackageId, true);

            foreach (var organization in organizations)
            {
                _taskManager.InterruptionPoint();

                SetFullQuotaSubscription(organization, unset);
            }
        }

        /// <summary>
        /// Outside unset mode the current value is inverted: off becomes on and on becomes off. In
        /// unset mode the settings are still read but their value is ignored.
        /// </summary>
        private void SetFullQuotaSubscription(Organization organization, bool unset)
        {
            var settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

            if (!unset && !settings.FullQuotaSubscription)
            {
                _microsoftOnlineServicesController.Value.SetFullQuotaSubscriptionsExecute(organization.Id, true);
            }
            else if (!unset)
            {
                _microsoftOnlineServicesController.Value.SetFullQuotaSubscriptionsExecute(organization.Id, false);
            }
            else
            {
                _microsoftOnlineServicesController.Value.UnsetFullQuotaSubscriptionsExecute(organization.Id);
            }
        }
    }
}
