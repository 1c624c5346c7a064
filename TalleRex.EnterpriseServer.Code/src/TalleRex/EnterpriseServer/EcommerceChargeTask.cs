/*
 * Runs the ecommerce charge once per schedule run, logging any failure. A schedule of type Once is
 * completed and deleted afterwards.
 */
using System;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer
{
	public class EcommerceChargeTask : SchedulerTask
	{
		public const string TaskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE";
		public const string ScheduleName = "Ecommerce Charge Task";

		public override void DoWork()
		{
			TaskManager.Write("Start EcommerceChargeTask");

			var schedule = SchedulerController.GetSchedule(TaskManager.TopTask.ScheduleId);

			try
			{
				Singleton<EcommerceController>.Inst.Charge(null);
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.Write("End EcommerceChargeTask");

				// In finally, so a one-time schedule is removed even when the charge threw.
				if (schedule.ScheduleType == ScheduleType.Once)
				{
					TaskManager.CompleteResultTask();
					SchedulerController.DeleteSchedule(schedule.ScheduleId);
				}
			}
		}
	}
}
