/*
 * Scheduler task that finds the owner of the running task's package and asks the ecommerce
 * controller to send a credit limit exceed notification, optionally to administrators as well.
 * DoWorkAsync takes the running task from the task manager's TopTask and fetches its schedule
 * before doing any work. It then reads two task parameters and passes them on with the owner. Any
 * exception from the lookup or the send is logged through the task manager, not rethrown. Once the
 * try block is entered, the end marker is written and a one-time schedule is deleted whether or
 * not the send succeeded.
 */
using System;
using TalleRex.Base.Defer;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce
{
    public class EcommerceCreditLimitExceedNotification : SchedulerTask
    {
        public const string ScheduleId = "SCHEDULE_TASK_ECOMMERCE_CREDIT_LIMIT_NOTIFICATION";
        public const string ScheduleName = "Ecommerce Credit Limit Exceed Notification Task";

        private const string AdminEmailAddresses = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";

        private const string NotifyToAdmin = "NOTIFY_ON_ADMIN";
        private readonly Defer<IEcommerceController> _ecommerceController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;

        public EcommerceCreditLimitExceedNotification(
            Defer<ISchedulerController> schedulerController,
            Defer<IPackageController> packageController,
            ITaskManager taskManager,
            Defer<IEcommerceController> ecommerceController
        )
        {
            _ecommerceController = ecommerceController;
            _schedulerController = schedulerController;
            _packageController = packageController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // Completes at once, so the rest of the method runs synchronously on the caller's
            // thread.
            await Task.CompletedTask;

            _taskManager.Write("Start EcommerceCreditLimitExceedNotification");

            var task = _taskManager.TopTask;
            // Fetched before the try block, so a failure here reaches the caller and skips the
            // logging and cleanup in finally.
            var schedule = _schedulerController.Value.GetSchedule(task.ScheduleId);

            try
            {
                var userInfo = _packageController.Value.GetPackageOwner(task.PackageId);
                // Convert.ToBoolean gives false for a null value, so a missing parameter means
                // administrators are not notified; a non-boolean string throws and is caught
                // below.
                var notifyToAdmin = Convert.ToBoolean(_taskManager.TopTask.GetParamValue(NotifyToAdmin));
                var adminEmailAddresses = Convert.ToString(_taskManager.TopTask.GetParamValue(AdminEmailAddresses));
                _ecommerceController.Value.SendCreditLimitExceedNotification(userInfo, notifyToAdmin,
                    adminEmailAddresses);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End EcommerceCreditLimitExceedNotification");
                // Only one-time schedules are removed, so they cannot fire again; recurring
                // schedules stay registered.
                if (schedule.ScheduleType == ScheduleType.OneTime)
                {
                    _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
                }
            }
        }
    }
}
