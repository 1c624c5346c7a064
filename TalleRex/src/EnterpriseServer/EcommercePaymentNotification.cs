/*
 * Scheduled job that emails a payment notification built from parameters on the top task: user,
 * subscription, notification type, amount, comment, an optional transaction id and an optional
 * comma-separated list of invoice ids. The values are converted, the key ones are written to the
 * task log, and the ecommerce controller sends the message. It completes the result task and
 * deletes its schedule on every run, whatever the schedule type, so each notification runs only
 * once.
 */
using System;
using System.Linq;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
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

        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IEcommerceController> _ecommerceController;

        public EcommercePaymentNotification(
                                Lazy<ISchedulerController> schedulerController,
                                Lazy<ITaskManager> taskManager,
                                Lazy<IEcommerceController> ecommerceController)
        {
            _ecommerceController = ecommerceController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start EcommercePaymentNotification");
            try
            {
                var userId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(UserId));
                var subscriptionId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(SubscriptionId));
                // The parameter holds the numeric value of PaymentNotificationType and is cast
                // after conversion. A number that is not a defined member still casts without
                // error.
                var notificationType = (PaymentNotificationType)Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(NotificationType));
                // Invariant culture makes a stored "12.50" parse as 12.50 whatever the server
                // culture is.
                var amount = Convert.ToDecimal(_taskManager.Value.TopTask.GetParamValue(Amount), System.Globalization.CultureInfo.InvariantCulture);
                var comment = Convert.ToString(_taskManager.Value.TopTask.GetParamValue(Comment));
                var transactionId = Convert.ToString(_taskManager.Value.TopTask.GetParamValue(TransactionId));
                var invoiceIds = Convert.ToString(_taskManager.Value.TopTask.GetParamValue(InvoiceIds));

                _taskManager.Value.WriteParameter("userId", userId);
                _taskManager.Value.WriteParameter("subscriptionId", subscriptionId);
                _taskManager.Value.WriteParameter("notificationType", notificationType);
                _taskManager.Value.WriteParameter("invoiceIds", invoiceIds);
                // For "101,102" this yields [101, 102]. A null or empty string gives null rather
                // than an empty array. A malformed list such as "101,,102" throws FormatException,
                // which the catch logs, and then no mail is sent.
                var ids = String.IsNullOrEmpty(invoiceIds) ? null : invoiceIds.Split(',').AsEnumerable().Select(int.Parse).ToArray();

                // An empty transaction id is passed as null. Any other value must parse as an int,
                // or the send is skipped and the exception is logged.
                _ecommerceController.Value.SendEmailPaymentNotification(userId,
                                subscriptionId,
                                notificationType,
                                amount,
                                comment,
                                string.IsNullOrEmpty(transactionId) ? null : new int?(int.Parse(transactionId)),
                                ids
                    );


            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.Write("End EcommercePaymentNotification");
                // The schedule id is read before CompleteResultTask, so the deletion uses this
                // task's id.
                var scheduleId = _taskManager.Value.TopTask.ScheduleId;
                _taskManager.Value.CompleteResultTask();
                _schedulerController.Value.DeleteSchedule(scheduleId);
            }
        }
    }
}
