/*
 * Builds the unprotected-domains report as an Excel workbook and mails it to the address in the
 * task's EMAIL_ADDRESS_TO_NOTIFY parameter, with the owner of the task's package passed to the
 * mail helper. Errors are logged and swallowed, and the end line is written in every case.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Scheduling;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Code.Common.Controllers;
using TalleRex.EnterpriseServer.Code.DomainsReport;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class UnprotectedDomainsReportTask : SchedulerTask
    {
        private const string ReportName = "UnprotectedDomainsReport.xlsx";


        public override void DoWork()
        {
            TaskManager.Write("Start UnprotectedDomainsReportTask");
            try
            {
                var task = TaskManager.TopTask;
                LogExtension.SetItemName(task.ItemName);

                var emailAddress = ScheduleTaskParametersHelper.GetStringParameter(task, "EMAIL_ADDRESS_TO_NOTIFY", "");
                // A blank or whitespace-only address ends the run without building the report; the
                // finally block still writes the end line.
                if (string.IsNullOrWhiteSpace(emailAddress))
                {
                    TaskManager.Write("Please make sure you setup parameter:'EMAIL_ADDRESS_TO_NOTIFY and than run task again.");
                    return;
                }
                TaskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailAddress);

                var owner = PackageController.GetPackageOwner(task.PackageId);
                TaskManager.WriteParameter("user", owner.Username);

                // GenerateReportExcel takes no arguments, so the workbook's content does not
                // depend on this task's package or owner.
                var reportExcel = UnprotectedDomainsReportLogic.GenerateReportExcel();

                var attachments = new List<Attachment>();
                // The workbook is attached under the fixed name UnprotectedDomainsReport.xlsx.
                MailHelper.AddExcelAttachment(attachments, ReportName, reportExcel);

                MailHelper.SendMessageWithAttachedReport(owner, "UnprotectedDomainsReportLetter", emailAddress, attachments);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            finally
            {
                TaskManager.Write("End UnprotectedDomainsReportTask");
            }
        }
    }
}
