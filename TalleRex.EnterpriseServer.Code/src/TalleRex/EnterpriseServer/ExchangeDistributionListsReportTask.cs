/*
 * Builds an Excel report of an organization's Exchange distribution lists and mails it to the
 * EMAIL address through OrganizationUsersReportTask.SendMessageWithAttachedReport. If the package
 * has no Exchange service, the run stops and its schedule is deleted. Otherwise the schedule is
 * deleted only when REMOVE_SCHEDULE_AFTER_EXECUTION parses to true. Errors are logged, not
 * rethrown.
 */
namespace TalleRex.EnterpriseServer
{
	using System;
	using System.Collections.Generic;

	using TalleRex.Providers.HostedSolution;

	using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
	using TalleRex.EnterpriseServer.Code.Reports;
	using TalleRex.EnterpriseServer.Extensions;

	public class ExchangeDistributionListsReportTask : SchedulerTask
	{
		public override void DoWork()
		{
			bool removeScheduleAfterProcessing = false;
			try
			{
				TaskManager.Write("Start ExchangeDistributionListsReportTask");

				var task = TaskManager.TopTask;

				if (!ExchangeServerController.CheckIfExchangeServiceExist(task.PackageId))
				{
					TaskManager.Write(String.Format("Exchange service doesn't exist for package id:'{0}'. Removing sheduler...", task.PackageId));
					// The return still runs the finally block, which deletes the schedule, but
					// skips the closing "End" log line.
					removeScheduleAfterProcessing = true;
					return;
				}

				var email = task.GetParamValue("EMAIL").ToString();
				var organizationId = task.GetParamValue("ORGANIZATION_ID").ToString();
				// A missing or unparsable value counts as false.
				removeScheduleAfterProcessing = Utils.ParseBool(task.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

				TaskManager.WriteParameter("email", email);
				TaskManager.WriteParameter("organizationId", organizationId);
				TaskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterProcessing);

				var user = PackageController.GetPackageOwner(task.PackageId);
				TaskManager.WriteParameter("user", user.Username);

				var itemName = task.ItemName;

				var org = OrganizationController.GetOrganizationById(organizationId);


				// The fixed filter value "3" limits the report data to distribution lists.
				var filter = 3.ToString(); //DistributionLists only
				List<KeyValuePair<string, List<DistributionListItem>>> recordsForReport = ExchangeServerController.GetDistributionListsReportData(org.Id, filter);

				// With no records, the report is an empty byte array; a warning is logged, but the
				// letter is still sent.
				var reportData = recordsForReport.Count != 0 ?
					new ExcelReportGenerator(DistributionListsExcelReportManager.GenerateReport(recordsForReport)).Generate().ToArray()
					: new byte[] { };

				LogExtension.SetItemName(itemName);

				if (reportData.Length == 0)
				{
					TaskManager.WriteWarning("This organization has no Distribution Lists");
				}

				OrganizationUsersReportTask.SendMessageWithAttachedReport(user, email, reportData, organizationId,
					org.Name, "ExchangeDistributionListsReportLetter", "DistributionList");
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				// Runs after an exception as well, provided the flag was already set.
				if (removeScheduleAfterProcessing)
				{
					DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
				}
			}

			TaskManager.Write("End ExchangeDistributionListsReportTask");
		}
    }
}
