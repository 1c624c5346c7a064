/*
 * Sends a single payment notification email built from task parameters: user, subscription,
 * notification type, amount, comment, optional transaction id and optional invoice ids. Its
 * schedule is always completed and deleted afterwards, so each scheduled notification runs once.
 */
using TalleRex.Providers;
using System;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common;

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

		public override void DoWork()
		{
			TaskManager.Write("Start EcommercePaymentNotification");

			try
			{
				int userId = Convert.ToInt32(TaskManager.TopTask.GetParamValue(UserId));
				TaskManager.WriteParameter("userId", userId);

				int subscriptionId = Convert.ToInt32(TaskManager.TopTask.GetParamValue(SubscriptionId));
				TaskManager.WriteParameter("subscriptionId", subscriptionId);

				// The stored integer is cast directly to PaymentNotificationType.
				var notificationType = (PaymentNotificationType)Convert.ToInt32(TaskManager.TopTask.GetParamValue(NotificationType));
				TaskManager.WriteParameter("notificationType", notificationType);

				TaskManager.WriteParameter("amountStr", TaskManager.TopTask.GetParamValue(Amount));
				// InvariantCulture means "12.50" reads as 12.5 whatever the server culture is.
				decimal amount = Convert.ToDecimal(TaskManager.TopTask.GetParamValue(Amount), CultureInfo.InvariantCulture);
				TaskManager.WriteParameter("amount", amount);

				string comment = Convert.ToString(TaskManager.TopTask.GetParamValue(Comment));

				string stringTransactionId = Convert.ToString(TaskManager.TopTask.GetParamValue(TransactionId));

				string invoiceIds = Convert.ToString(TaskManager.TopTask.GetParamValue(InvoiceIds));
				TaskManager.WriteParameter("invoiceIds", invoiceIds);

				// "3,7,12" becomes [3, 7, 12]; an empty value gives null, and a non-numeric id
				// throws and is logged.
				int[] idsArray = string.IsNullOrEmpty(invoiceIds) ? null : invoiceIds.Split(',').AsEnumerable().Select(int.Parse).ToArray();

				Singleton<EcommerceController>.Inst.SendEmailPaymentNotification(
					userId, subscriptionId, notificationType, amount, comment,
					!string.IsNullOrEmpty(stringTransactionId) ? (int?)int.Parse(stringTransactionId) : null, idsArray);
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.Write("End EcommercePaymentNotification");

				// Runs even when parsing or sending failed, so the schedule never fires again.
				int scheduleId = TaskManager.TopTask.ScheduleId;

				TaskManager.CompleteResultTask();
				SchedulerController.DeleteSchedule(scheduleId);
			}
		}
	}
}
