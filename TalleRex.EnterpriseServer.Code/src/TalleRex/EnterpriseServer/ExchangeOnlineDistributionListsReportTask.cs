/*
 * Builds a report of an Exchange Online organization's distribution lists from
 * DistributionListsExcelReportManager.GetReportExcelData and mails it to the EMAIL address. It
 * uses OrganizationUsersReportTask.SendMessageWithAttachedReport with the
 * "ExchangeOnlineDistributionListsReportLetter" template. Unlike the Exchange variant, it does not
 * check for an Exchange service first.
 */
namespace TalleRex.EnterpriseServer
{
	using TalleRex.Providers.HostedSolution;
	using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
	using TalleRex.EnterpriseServer.Extensions;
	using System;
	using TalleRex.EnterpriseServer.Code.Reports;

	public class ExchangeOnlineDistributionListsReportTask : SchedulerTask
	{
		public override void DoWork()
		{
			var removeScheduleAfterProcessing = false;
			try
			{
				TaskManager.Write("Start ExchangeOnlineDistributionListsReportTask");

				var task = TaskManager.TopTask;

				var email = task.GetParamValue("EMAIL").ToString();
				var organizationId = task.GetParamValue("ORGANIZATION_ID").ToString();
				// A missing or unparsable value counts as false; if an exception occurs before
				// this line, the flag stays false and the schedule is kept.
				removeScheduleAfterProcessing = Utils.ParseBool(task.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

				TaskManager.WriteParameter("email", email);
				TaskManager.WriteParameter("organizationId", organizationId);
				TaskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterProcessing);

				var user = PackageController.GetPackageOwner(task.PackageId);
				TaskManager.WriteParameter("user", user.Username);

				var itemName = task.ItemName;

				var org = OrganizationController.GetOrganizationById(organizationId);
				var reportData = DistributionListsExcelReportManager.GetReportExcelData(org.Id);

				LogExtension.SetItemName(itemName);

				// An empty report only logs a warning, and the letter is still sent.
				if (reportData.Length == 0)
				{
					TaskManager.WriteWarning("This organization has no Distribution Lists");
				}

				OrganizationUsersReportTask.SendMessageWithAttachedReport(user, email, reportData, organizationId,
					org.Name, "ExchangeOnlineDistributionListsReportLetter", "DistributionList");
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				// Runs after exceptions too, so a parsed true flag still removes the schedule.
				if (removeScheduleAfterProcessing)
				{
					DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
				}
			}

			TaskManager.Write("End ExchangeOnlineDistributionListsReportTask");
		}
	}
}
