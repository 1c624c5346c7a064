/*
 * Scheduler task that sends a payment notification email for a subscription, built from values
 * passed as task parameters. DoWorkAsync reads the user, subscription, notification type, amount,
 * comment, transaction id and a comma-separated invoice list from the task manager's TopTask. It
 * logs four of them, converts them and hands them to the ecommerce controller. Parse and send
 * failures are caught and logged, not rethrown. In the finally block the schedule is deleted
 * whatever its type and whatever the outcome, so each schedule of this task is removed after its
 * first run.
 */
using System;
using System.Globalization;
using System.Linq;
using TalleRex.Base.Defer;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce
{
    public class EcommercePaymentNotification : SchedulerTask
    {
        
        public const string UserId = "USER_ID";
        public const string SubscriptionId = "SUBSCRIPTION_ID";
        public const string NotificationType = "NOTIFICATION_TYPE";
        public const string Amount = "AMOUNT";
        public const string Comment = "COMMENT";
        public const string InvoiceIds = "INVOICE_IDS";
        public const string TransactionId = "TRANSACTION_ID";

        public const string ScheduleId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION";
        public const string ScheduleName = "Ecommerce Payment Notification Task";

        private readonly Defer<IEcommerceController> _ecommerceController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly ITaskManager _taskManager;

        public EcommercePaymentNotification(Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager, Defer<IEcommerceController> ecommerceController)
        {
            _ecommerceController = ecommerceController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            _taskManager.Write("Start EcommercePaymentNotification");
            try
            {
                var userId = Convert.ToInt32(_taskManager.TopTask.GetParamValue(UserId));
                var subscriptionId = Convert.ToInt32(_taskManager.TopTask.GetParamValue(SubscriptionId));
                // The stored integer is cast straight to the enum, so any integer is accepted,
                // including one with no named member.
                var notificationType = (PaymentNotificationType)Convert.ToInt32(_taskManager.TopTask.GetParamValue(NotificationType));
                // Invariant culture means a dot is the decimal separator: "12.50" parses to 12.50
                // whatever the server culture is.
                var amount = Convert.ToDecimal(_taskManager.TopTask.GetParamValue(Amount), CultureInfo.InvariantCulture);
                var comment = Convert.ToString(_taskManager.TopTask.GetParamValue(Comment));
                var transactionId = Convert.ToString(_taskManager.TopTask.GetParamValue(TransactionId));
                var invoiceIdsValue = Convert.ToString(_taskManager.TopTask.GetParamValue(InvoiceIds));
                _taskManager.WriteParameter("userId", userId);
                _taskManager.WriteParameter("subscriptionId", subscriptionId);
                _taskManager.WriteParameter("notificationType", notificationType);
                _taskManager.WriteParameter("invoiceIds", invoiceIdsValue);
                // "3,17" gives {3, 17}, and surrounding spaces are tolerated by int.Parse. An
                // empty or missing value gives null, not an empty array. An entry that is not an
                // integer, or the empty entry left by a trailing comma, throws FormatException,
                // which is caught below.
                var invoiceIds = String.IsNullOrEmpty(invoiceIdsValue) ? null : invoiceIdsValue.Split(',').AsEnumerable().Select(int.Parse).ToArray();
                
                // An empty transaction id is passed as null; otherwise it must parse as an
                // integer, or the exception is caught below.
                _ecommerceController.Value.SendEmailPaymentNotification(userId, subscriptionId, notificationType, amount, comment,
                    !String.IsNullOrEmpty(transactionId) ? int.Parse(transactionId) : null, invoiceIds);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                _taskManager.Write("End EcommercePaymentNotification");

                var scheduleId = _taskManager.TopTask.ScheduleId;
                // The id is read from TopTask here rather than from a schedule fetched up front,
                // and the delete has no ScheduleType check.
                _schedulerController.Value.DeleteSchedule(scheduleId);
            }
        }

    }
}
