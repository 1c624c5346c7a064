/*
 * Scheduled job that sends a credit-limit-exceeded notification for the owner of the task's
 * package, optionally copying administrators. The top task supplies the package id and two
 * parameters, a notify-admin flag and a string of admin addresses. These are converted and passed,
 * together with the owner, to the ecommerce controller. Errors are logged, and a one-time schedule
 * is completed and deleted in the finally block whether or not sending succeeded.
 */
using System;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public class EcommerceCreditLimitExceedNotification : SchedulerTask
    {
        public const string ScheduleId = "SCHEDULE_TASK_ECOMMERCE_CREDIT_LIMIT_NOTIFICATION";
        public const string ScheduleName = "Ecommerce Credit Limit Exceed Notification Task";

        /// <summary>
        /// Keys of the task parameters read in DoWork; they are not exposed outside this class.
        /// </summary>
        private const string AdminEmailAddresses = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        private const string NotifyToAdmin = "NOTIFY_ON_ADMIN";

        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IEcommerceController> _ecommerceController;
        public EcommerceCreditLimitExceedNotification(
                                Lazy<ISchedulerController> schedulerController,
                                Lazy<IPackageController> packageController,
                                Lazy<ITaskManager> taskManager,
                                Lazy<IEcommerceController> ecommerceController)
        {
            _ecommerceController = ecommerceController;
            _schedulerController = schedulerController;
            _packageController = packageController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start EcommerceCreditLimitExceedNotification");
            var task = _taskManager.Value.TopTask;
            var scheduleInfo = _schedulerController.Value.GetSchedule(task.ScheduleId);
            try
            {
                // The purchaser is not a parameter: it is the owner of the package named by the
                // task's PackageId.
                var purchaser = _packageController.Value.GetPackageOwner(task.PackageId);
                // Convert.ToBoolean accepts a bool or the strings "True" and "False" in any case,
                // and a null value yields false. For the address parameter, Convert.ToString turns
                // a null value into an empty string.
                var notifyToAdmin = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue(NotifyToAdmin));
                var adminEmail = Convert.ToString(_taskManager.Value.TopTask.GetParamValue(AdminEmailAddresses));
                _ecommerceController.Value.SendCreditLimitExceedNotification(purchaser, notifyToAdmin, adminEmail);

            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write("End EcommerceCreditLimitExceedNotification");
                if (scheduleInfo.ScheduleType == ScheduleType.Once)
                {
                    _taskManager.Value.CompleteResultTask();
                    _schedulerController.Value.DeleteSchedule(scheduleInfo.ScheduleId);
                }
            }
        }
    }
}
