/*
 * Builds an Excel report of mailbox space usage for every organization in the task's package and
 * mails it to a configured address. It collects report items per organization, converts them to
 * the Excel format, and sorts them by usage percentage from highest to lowest. Unless
 * INCLUDE_ALL_MAILBOXES is true, it keeps only mailboxes at or above the usage threshold. A
 * failing organization is logged and skipped. Any other exception ends the run and is logged, and
 * the end marker is always written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public class MailboxesSpaceReportTask : SchedulerTask
    {
        private const string ReportName = "MailboxesSpaceReport.xlsx";
        /// <summary>
        /// This address is used when EMAIL_ADDRESS_TO_NOTIFY is not set.
        /// </summary>
        private const string DefaultEmailToNotify = "support@provider.example";
        /// <summary>
        /// The usage threshold is a percentage compared against UsageSizePercentage.
        /// </summary>
        private static readonly decimal DefaultUsageTreshold = 90;
        private const bool DefaulIncludeAllMailboxes = false;

        public override void DoWork()
        {
            TaskManager.Write("Start MailboxesSpaceReportTask");
            try
            {
                var task = TaskManager.TopTask;
                LogExtension.SetItemName(task.ItemName);

                var emailToNotify = task.GetStringParameter("EMAIL_ADDRESS_TO_NOTIFY", DefaultEmailToNotify);
                var usageTreshold = task.GetDecimalParameter("USAGE_THRESHOLD", DefaultUsageTreshold);
                var includeAllMailboxes = task.GetBoolParameter("INCLUDE_ALL_MAILBOXES", DefaulIncludeAllMailboxes);

                TaskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailToNotify);
                TaskManager.WriteParameter("USAGE_THRESHOLD", usageTreshold);
                TaskManager.WriteParameter("INCLUDE_ALL_MAILBOXES", includeAllMailboxes);

                //check package
                var packageOwner = PackageController.GetPackageOwner(task.PackageId);
                TaskManager.WriteParameter("user", packageOwner.Username);

                // The organizations come from the top task's package, the same package whose owner
                // receives the letter.
                var organizations = OrganizationController.GetOrganizations(TaskManager.TopTask.PackageId, true);
                TaskManager.Write($"Organizations Count: {organizations.Count}.");

                var reportItems = new List<MailboxesSpaceReportItemModel>();
                foreach (var organization in organizations)
                {
                    // Each organization has its own try, so one failure only drops that
                    // organization's mailboxes from the report.
                    try
                    {
                        reportItems.AddRange(ExchangeServerController.GetExchangeMailboxesSpaceReport(organization.Id));
                    }
                    catch (Exception ex)
                    {
                        TaskManager.WriteError(ex, $"Error get report items for organization id: {organization.Id}. Exception:{ex.Message}");
                    }
                }

                TaskManager.Write($"Mailboxes Count Before Filtering: {reportItems.Count}.");

                // Sorting before filtering keeps the highest usage first in the final list.
                var excelFormattedItems = ExchangeServerController.ConvertMailboxesSpaceItemsToExcelFormatted(reportItems)
                    .OrderByDescending(x => x.UsageSizePercentage).ToList();

                if (!includeAllMailboxes)
                {
                    // The comparison is inclusive. With the default of 90, a mailbox at 90 is kept
                    // and one at 89.9 is dropped.
                    excelFormattedItems = excelFormattedItems.Where(x => x.UsageSizePercentage >= usageTreshold).ToList();
                }

                TaskManager.Write($"Mailboxes Count after Filtering: {excelFormattedItems.Count}.");

                TaskManager.Write("Generate Report File.");
                var report = ExchangeServerController.GenerateMailboxesSpaceReportFile(excelFormattedItems);

                var excelFiles = new List<System.Net.Mail.Attachment>();
                MailHelper.AddExcelAttachment(excelFiles, ReportName, report);
                // The report is sent even if filtering left no rows.
                MailHelper.SendMessageWithAttachedReport(packageOwner, "MailboxesSpaceReportLetter", emailToNotify, excelFiles);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.Write("End MailboxesSpaceReportTask");
            }
        }
    }
}
