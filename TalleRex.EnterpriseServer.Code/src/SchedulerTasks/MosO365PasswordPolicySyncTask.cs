/*
 * Reads an item id, a notification-day count and a validity period from the top task's parameters,
 * then pushes an Office 365 password policy built from the two numbers to one organization or to
 * many. With an item id of -1 it walks the packages returned for the task's package and the
 * Exchange organizations in each one. It applies the policy only to organizations with no stored
 * "PasswordSettings", and it logs errors per package so one failing package does not stop the
 * rest. Any other id gets the policy directly, run on behalf of the task's user. Either way the
 * schedule that started the task is deleted afterwards, so each schedule drives a single run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;

using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;

using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Providers.Base;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class MosO365PasswordPolicySyncTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_MOS_O365_PASSWORD_POLICY_SYNC";
        /// <summary>
        /// Parameter keys read from the top task; an ITEM_ID value of -1 selects the bulk path over
        /// every package instead of a single organization.
        /// </summary>
        public const string ItemIdParam = "ITEM_ID";
        public const string NotificationDaysParam = "NOTIFICATION_DAYS";
        public const string ValidityPeriodParam = "VALIDITY_PERIOD";

        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;

        public MosO365PasswordPolicySyncTask(
            Defer<IPackageController> packageController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IOrganizationController> organizationController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager,
            SecurityContext securityContext)
        {
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
            _securityContext = securityContext;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            try
            {
                // A null parameter converts to 0, while non-numeric text throws; such an exception
                // skips to the finally block, so the schedule is still deleted.
                int itemId = Convert.ToInt32(_taskManager.TopTask.GetParamValue(ItemIdParam));
                int notificationDays = Convert.ToInt32(_taskManager.TopTask.GetParamValue(NotificationDaysParam));
                int validityPeriod = Convert.ToInt32(_taskManager.TopTask.GetParamValue(ValidityPeriodParam));

                // Records the inputs actually used in the task log before any policy is applied.
                _taskManager.WriteParameter("itemId", itemId);
                _taskManager.WriteParameter("notificationDays", notificationDays);
                _taskManager.WriteParameter("validityPeriod", validityPeriod);

                if (itemId == -1)
                {
                    List<PackageInfo> packages = _packageController.Value.GetPackagePackages(
                        _taskManager.TopTask.PackageId, true);

                    foreach (var package in packages)
                    {
                        // Each package has its own try, so an exception here ends work on that
                        // package's remaining organizations but not on later packages.
                        try
                        {
                            // Checkpoints where the task manager can interrupt the run, placed
                            // before each remote lookup for a package or an organization.
                            _taskManager.InterruptionPoint();

                            List<Organization> exchangeOrganizations =
                                _exchangeServerController.Value.GetExchangeOrganizations(
                                    package.PackageId, true);

                            foreach (var exchangeOrganization in exchangeOrganizations)
                            {
                                _taskManager.InterruptionPoint();

                                // Organizations that already have stored PasswordSettings are
                                // skipped, so the task's values never overwrite a policy kept for
                                // that organization.
                                if (_organizationController.Value.GetOrganizationSettings<
                                        OrganizationPasswordSettings>(
                                        exchangeOrganization.Id,
                                        "PasswordSettings") == null)
                                {
                                    SetO365PasswordPolicy(exchangeOrganization.Id,
                                        notificationDays, validityPeriod);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Tags the logged error with the package id, which is the only context
                            // kept once the loop moves on.
                            _taskManager.WriteError(ex, $"Package = {package.PackageId}");
                        }
                    }
                }
                else
                {
                    // The single-item path runs under the task user's identity, unlike the bulk
                    // path, which uses the current context.
                    _securityContext.ExecuteBehalf(_taskManager.TopTask.UserId, () =>
                        SetO365PasswordPolicy(itemId, notificationDays, validityPeriod));
                }
            }
            finally
            {
                // Deleting the schedule in finally ensures it is removed even when parsing or the
                // policy update fails, so this schedule is never run again.
                _securityContext.ExecuteBehalf(_taskManager.TopTask.UserId, () =>
                    _schedulerController.Value.DeleteSchedule(_taskManager.TopTask.ScheduleId));
            }
        }

        /// <summary>
        /// Only organizations whose O365 settings exist and carry a tenant id get the policy, and
        /// the others are passed over without a log entry; for example, validityPeriod 90 and
        /// notificationDays 14 send MaxPasswordAge 90 and NotificationDays 14.
        /// </summary>
        private void SetO365PasswordPolicy(int itemId,
            int notificationDays, int validityPeriod)
        {
            OrganizationO365Settings tenantSettings = _organizationController.Value
                .GetOrganizationO365Settings(itemId);

            if (tenantSettings?.TenantId != null)
            {
                _microsoftOnlineServicesController.Value.SetO365PasswordPolicy(
                    itemId, new OrganizationPasswordSettings
                {
                    NotificationDays = notificationDays,
                    MaxPasswordAge = validityPeriod,
                });
            }
        }
    }
}
