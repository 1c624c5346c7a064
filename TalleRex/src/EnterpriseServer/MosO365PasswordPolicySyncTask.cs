/*
 * Pushes an O365 password policy, built from the task's notification-days and validity-period
 * parameters, to one organization or many, then removes its own schedule. An ITEM_ID of -1 selects
 * every Exchange organization in the top task user's packages that has no stored
 * "PasswordSettings" entry. Any other ITEM_ID targets that single organization. Because the
 * schedule is deleted in a finally block, the task runs once whether the work succeeds or throws.
 */
using System;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class MosO365PasswordPolicySyncTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_MOS_O365_PASSWORD_POLICY_SYNC";

        /// <summary>
        /// Keys of the task parameters that DoWork reads and converts to integers.
        /// </summary>
        public const string ItemIdParam = "ITEM_ID";
        public const string NotificationDaysParam = "NOTIFICATION_DAYS";
        public const string ValidityPeriodParam = "VALIDITY_PERIOD";

        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;

        public MosO365PasswordPolicySyncTask(Lazy<IPackageController> packageController, Lazy<IExchangeServerController> exchangeServerController, Lazy<IOrganizationController> organizationController, Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Lazy<ISchedulerController> schedulerController, Lazy<ITaskManager> taskManager)
        {
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            try
            {
                // Parsing sits inside the try, so a value that fails to convert still leads to the
                // schedule being deleted.
                var itemId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(ItemIdParam));
                var notificationDays = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(NotificationDaysParam));
                var validityPeriod = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(ValidityPeriodParam));
                if (itemId == -1)
                {
                    // This branch uses TopTask.UserId to choose whose packages are scanned.
                    var packages = _packageController.Value.GetMyPackages(_taskManager.Value.TopTask.UserId);
                    foreach (var package in packages)
                    {
                        var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                        foreach (var organization in organizations)
                        {
                            var passwordSettings = _organizationController.Value.GetOrganizationSettings<OrganizationPasswordSettings>(organization.Id, "PasswordSettings");
                            // Only organizations with no saved password settings get the policy;
                            // those that already have settings are left alone.
                            if (passwordSettings == null)
                            {
                                // There is no per-organization exception handling here. A failure
                                // stops the remaining organizations, the finally block still
                                // deletes the schedule, and the exception propagates.
                                SetO365PasswordPolicy(organization.Id, notificationDays, validityPeriod);
                            }
                        }
                    }
                }
                else
                {
                    SetO365PasswordPolicy(itemId, notificationDays, validityPeriod);
                }
            }
            finally
            {
                _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Maps notificationDays to NotificationDays and validityPeriod to MaxPasswordAge; no other
        /// OrganizationPasswordSettings members are set here.
        /// </summary>
        private void SetO365PasswordPolicy(int itemId, int notificationDays, int validityPeriod)
        {
            var organizationPasswordSettings = new OrganizationPasswordSettings { NotificationDays = notificationDays, MaxPasswordAge = validityPeriod };
            _microsoftOnlineServicesController.Value.SetO365PasswordPolicy(itemId, organizationPasswordSettings);
        }
    }
}
