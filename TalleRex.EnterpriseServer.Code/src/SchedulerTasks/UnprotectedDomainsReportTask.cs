/*
 * Runs as a scheduled job that reads a notification address, an organization id and several
 * boolean switches from the current top task, logs them, then asks the report logic for an Excel
 * workbook as bytes for the task's package. Those bytes are uploaded under the package owner's
 * user id and then attached to a mail sent to the configured address. Deferred services are
 * reached through Value at the point of use. Cancellation propagates to the caller, while any
 * other exception is logged and swallowed, and an end marker is written in every case.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.DomainsReport;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Attachment = System.Net.Mail.Attachment;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled job that builds the unprotected-domains spreadsheet, uploads it for the package
    /// owner and emails it as an attachment.
    /// </summary>
    public class UnprotectedDomainsReportTask : SchedulerTask
    {
        /// <summary>
        /// Used only as the attachment file name; the upload passes its own name strings.
        /// </summary>
        private const string ReportName = "UnprotectedDomainsReport.xlsx";
        private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<ITaskController> _taskController;
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Turns the switches, package id and organization id into the workbook bytes that are both
        /// stored and mailed.
        /// </summary>
        private readonly Defer<IUnprotectedDomainsReportLogic> _unprotectedDomainsReportLogic;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IReportBlobService> _reportBlobService;

        public UnprotectedDomainsReportTask(
            ITaskManager taskManager,
            Defer<IAzureSubscriptionsController> azureSubscriptionsController,
            Defer<IUserController> userController,
            Defer<IMailHelper> mailHelper,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<ITaskController> taskController,
            Defer<IUnprotectedDomainsReportLogic> unprotectedDomainsReportLogic,
            Defer<IReportBlobService> reportBlobService)
        {
            _mailHelper = mailHelper;
            _userController = userController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _taskController = taskController;
            _packageController = packageController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _unprotectedDomainsReportLogic = unprotectedDomainsReportLogic;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start UnprotectedDomainsReportTask");
            try
            {
                // Read once, so every parameter lookup and the package id below come from the same
                // task.
                var task = _taskManager.TopTask;
                task.ItemName.SetItemName(_taskManager);

                var emailToNotify = task.GetStringParameter("EMAIL_ADDRESS_TO_NOTIFY", _taskManager);
                // A value that does not parse yields 0, the stored default, which reports on every
                // package under the task's package rather than on one organization.
                var organizationId = task.GetIntParameter("ORGANIZATION_ID", _taskManager, 0);
                var dmarcRecordAutoCorrection = task.GetBoolParameter("ENABLE_DMARC_RECORD_AUTO_CORRECTION", _taskManager);
                var mxRecordsMismatchTicketCreation = task.GetBoolParameter("ENABLE_MX_RECORDS_MISMATCH_TICKET_CREATION", _taskManager);
                var rejectListMisconfigTicketCreation = task.GetBoolParameter("ENABLE_REJECT_LIST_MISCONFIG_TICKET_CREATION", _taskManager);
                var enhancedFilterMisconfigTicketCreation = task.GetBoolParameter("ENABLE_ENHANCED_FILTER_MISCONFIG_TICKET_CREATION", _taskManager);
                var noConnectorExistsTicketCreation = task.GetBoolParameter("ENABLE_NO_CONNECTOR_EXISTS_TICKET_CREATION", _taskManager);
                // Only forwarded to the report logic; the upload and the mail below run whether it
                // is set or not.
                var testMode = task.GetBoolParameter("TEST_MODE", _taskManager);
                // Without a recipient nothing is generated, uploaded or sent. The early return
                // still runs the finally block, so the end marker is logged.
                if (string.IsNullOrWhiteSpace(emailToNotify))
                {
                    _taskManager.Write("Please make sure you setup parameter:'EMAIL_ADDRESS_TO_NOTIFY and than run task again.");
                    return;
                }

                // Logged only after the address check, so a run skipped for a missing address
                // records none of these values.
                _taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailToNotify);
                _taskManager.WriteParameter("ORGANIZATION_ID", organizationId);
                _taskManager.WriteParameter("ENABLE_DMARC_RECORD_AUTO_CORRECTION", dmarcRecordAutoCorrection);
                _taskManager.WriteParameter("ENABLE_MX_RECORDS_MISMATCH_TICKET_CREATION", mxRecordsMismatchTicketCreation);
                _taskManager.WriteParameter("ENABLE_REJECT_LIST_MISCONFIG_TICKET_CREATION", rejectListMisconfigTicketCreation);
                _taskManager.WriteParameter("ENABLE_ENHANCED_FILTER_MISCONFIG_TICKET_CREATION", enhancedFilterMisconfigTicketCreation);
                _taskManager.WriteParameter("ENABLE_NO_CONNECTOR_EXISTS_TICKET_CREATION", noConnectorExistsTicketCreation);
                _taskManager.WriteParameter("TEST_MODE", testMode);

                // The package owner supplies the user id for the upload and the sender context for
                // the mail.
                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                // A null owner would throw here, and the general catch would log it before any
                // report is built.
                _taskManager.WriteParameter("user", user.Username);

                // Five booleans precede the ids and testMode, and the compiler would accept them
                // in any order, so their positions must match the logic's signature.
                byte[] reportData = _unprotectedDomainsReportLogic.Value.GenerateReportExcel(dmarcRecordAutoCorrection,
                    mxRecordsMismatchTicketCreation,
                    rejectListMisconfigTicketCreation,
                    enhancedFilterMisconfigTicketCreation,
                    noConnectorExistsTicketCreation,
                    task.PackageId,
                    organizationId,
                    testMode);

                // Runs before the mail is sent, so the stored copy exists before emailing starts.
                await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, reportData, "unprotected-domains", "unprotected-domains");

                // A fresh list per run, so attachments never carry over between executions.
                var attachments = new List<Attachment>();
                // The same byte array is both uploaded and attached, under the fixed ReportName.
                _mailHelper.Value.AddExcelAttachment(attachments, ReportName, reportData);
                // The owner is passed as the sending user, and the letter key selects the mail
                // template; the address comes from the task parameter.
                _mailHelper.Value.SendMessageWithAttachedReport(user, "UnprotectedDomainsReportLetter", emailToNotify, attachments, null);
            }
            catch (OperationCanceledException)
            {
                // Rethrown so the scheduler sees the cancellation instead of it being logged as an
                // ordinary error; the finally block still writes the end marker.
                throw;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the method completes normally even
                // when generation, upload or mailing fails.
                _taskManager.WriteError(ex);
            }
            finally
            {
                // Runs on success, on the early return, after a swallowed error and during a
                // rethrown cancellation alike.
                _taskManager.Write("End UnprotectedDomainsReportTask");
            }
        }
    }
}
