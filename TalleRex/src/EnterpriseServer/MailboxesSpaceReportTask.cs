/*
 * Builds an Excel report of mailbox space usage for the organizations of the task's package and
 * emails it to a configured address. DoWork reads its parameters, falling back to defaults, and
 * gathers space-report items organization by organization. It converts them to the Excel row
 * format, sorts them by usage percentage from highest to lowest and, unless all mailboxes are
 * wanted, keeps only the rows at or above the threshold. The resulting file is attached and sent
 * with the package owner, and any failure outside the per-organization loop is logged rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Core.Common;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

namespace TalleRex.EnterpriseServer
{
    public class MailboxesSpaceReportTask :
        SchedulerTask
    {
        private const string ReportName = "MailboxesSpaceReport.xlsx";
        /// <summary>
        /// These defaults apply when the matching scheduler parameter is absent. Then only
        /// mailboxes at or above 90 percent usage are reported, and the report goes to the built-in
        /// notification address.
        /// </summary>
        private const bool DefaulIncludeAllMailboxes = false;
        private const string DefaultEmailToNotify = "support@HostingCompany.com";
        private static readonly decimal DefaultUsageTreshold = (decimal)90;

        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;

        public MailboxesSpaceReportTask(
            Lazy<IPackageController> packageController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IUserController> userController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper
            )
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _userController = userController;
            _mailHelper = mailHelper;
        }


        public override void DoWork()
        {
            this._taskManager.Value.Write("Start MailboxesSpaceReportTask");

            try
            {
                var topTask = this._taskManager.Value.TopTask;
                topTask.ItemName.SetItemName(_taskManager);

                var emailAddressToNotify = ScheduleTaskParametersHelper.GetStringParameter(topTask, "EMAIL_ADDRESS_TO_NOTIFY", _taskManager, DefaultEmailToNotify);
                // GetDecimalParameter takes the default before the task manager, unlike the string
                // and bool helpers. The threshold is compared directly against each row's
                // UsageSizePercentage.
                var usageThreshold = ScheduleTaskParametersHelper.GetDecimalParameter(topTask, "USAGE_THRESHOLD", DefaultUsageTreshold, _taskManager);
                var includeAllMailboxes = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "INCLUDE_ALL_MAILBOXES", _taskManager, DefaulIncludeAllMailboxes);
                _taskManager.Value.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailAddressToNotify);
                _taskManager.Value.WriteParameter("USAGE_THRESHOLD", usageThreshold);
                _taskManager.Value.WriteParameter("INCLUDE_ALL_MAILBOXES", includeAllMailboxes);

                var taskOwner = _packageController.Value.GetPackageOwner(topTask.PackageId);

                this._taskManager.Value.WriteParameter("user", taskOwner.Username);

                var organizations = _organizationController.Value.GetOrganizations(_taskManager.Value.TopTask.PackageId, true);
                this._taskManager.Value.Write(string.Format("Organizations Count: {0}.", organizations.Count));

                var reportItems = new List<MailboxesSpaceReportItemModel>();

                foreach (var organization in organizations)
                {
                    // An organization whose items cannot be read is logged with its id and
                    // skipped, so the report is still sent for the others.
                    try
                    {
                        reportItems.AddRange(_exchangeServerController.Value.GetExchangeMailboxesSpaceReport(organization.Id));
                    }
                    catch (Exception exception)
                    {
                        this._taskManager.Value.WriteError(exception, string.Format("Error get report items for organization id: {0}. Exception:{1}", organization.Id, exception.Message));
                    }
                }

                _taskManager.Value.Write(string.Format("Mailboxes Count Before Filtering: {0}.", reportItems.Count));

                // Sorting happens before filtering and the filter keeps that order, so the rows
                // sent run from the fullest mailbox down.
                var excelItems = _exchangeServerController.Value.ConvertMailboxesSpaceItemsToExcelFormatted(reportItems)
                        .OrderByDescending(x => x.UsageSizePercentage).ToList();

                // The filter is inclusive: with a threshold of 90, rows at 95, 90 and 72 percent
                // leave 95 and 90 in the report.
                if (!includeAllMailboxes)
                    excelItems = excelItems.Where(x => x.UsageSizePercentage >= usageThreshold).ToList();

                _taskManager.Value.Write(string.Format("Mailboxes Count after Filtering: {0}.", excelItems.Count));
                _taskManager.Value.Write("Generate Report File.");

                // The file is generated and sent even when filtering leaves no rows.
                byte[] reportFileData = _exchangeServerController.Value.GenerateMailboxesSpaceReportFile(excelItems);

                var attachment = new List<Attachment>();
                _mailHelper.Value.AddExcelAttachment(attachment, ReportName, reportFileData);

                _mailHelper.Value.SendMessageWithAttachedReport(taskOwner, "MailboxesSpaceReportLetter", emailAddressToNotify, attachment);
            }
            catch (Exception ex)
            {
                // Errors in reading parameters, the owner or the organization list, or in
                // generating and sending the report, end the run here and are logged. The end line
                // in finally is still written.
                this._taskManager.Value.WriteError(ex);
            }
            finally
            {
                this._taskManager.Value.Write("End MailboxesSpaceReportTask");
            }
        }
    }
}
