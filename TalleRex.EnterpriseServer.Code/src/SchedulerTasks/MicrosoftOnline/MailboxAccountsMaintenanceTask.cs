/*
 * Runs a scheduled mailbox maintenance pass for Microsoft 365 organizations and mails its outcome.
 * DoWorkAsync reads the schedule's parameters into DisableMailboxesOptions and hands them to the
 * organization controller. Then, whether or not that call failed, it passes the returned report
 * items to SendNotifyMessageAsync. That method fills the owner's mail template, builds one text
 * line per item with FormatInfoMessage and an Excel sheet with GenerateExcelReportData, then
 * uploads, attaches and sends the workbook. The licenseVerification flag is carried through both
 * formatters and adds the licensing and sales fields only when it is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline
{
    public class MailboxAccountsMaintenanceTask : SchedulerTask
    {
        /// <summary>
        /// Each Defer dependency is reached through .Value at the point of use, not in the
        /// constructor.
        /// </summary>
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IReportBlobService> _reportBlobService;

        public MailboxAccountsMaintenanceTask(Defer<IOrganizationController> organizationController, Defer<IUserController> userController, ITaskManager taskManager, Defer<IMailHelper> mailHelper, Defer<IPackageController> packageController, Defer<IReportBlobService> reportBlobService)
        {
            _organizationController = organizationController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _packageController = packageController;
            _reportBlobService = reportBlobService;
        }

        /// <summary>
        /// Works in two stages, each with its own try. A failure in parameter parsing or in the
        /// maintenance call is logged, and the notification still goes out with whatever result was
        /// set. Only cancellation escapes, and it skips the mail.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            // mailTo, isTestMode and licenseVerification sit outside the try because the
            // notification stage reads them. isTestMode starts as true, so a run that fails before
            // TEST_MODE is read still mails with the test-mode subject.
            string mailTo = string.Empty;

            var isTestMode = true;
            var licenseVerification = false;
            // Starts as an empty result so the notification stage has an object to read when the
            // maintenance call throws or is never reached.
            var result = new MailboxAccountsMaintenanceResult();
            try
            {
                _taskManager.Write("Start MailboxAccountsMaintenanceTask");
                var backgroundTask = _taskManager.TopTask;
                // Each flag goes through bool.Parse, which accepts only true or false text in any
                // letter case. Anything else throws into the catch below, and the values assigned
                // so far are kept.
                var disableSharedMailboxes = bool.Parse(backgroundTask.GetParamValue("DISABLE_SHARED_MAILBOXES").ToString() ?? "false");
                var disableRoomMailboxes = bool.Parse(backgroundTask.GetParamValue("DISABLE_ROOM_MAILBOXES").ToString() ?? "false");
                var disableEquipmentMailboxes = bool.Parse(backgroundTask.GetParamValue("DISABLE_EQUIPMENT_MAILBOXES").ToString() ?? "false");
                var changeAccountType = bool.Parse(backgroundTask.GetParamValue("CHANGE_ACCOUNT_TYPE").ToString() ?? "false");
                licenseVerification = bool.Parse(backgroundTask.GetParamValue("LICENSE_VERIFICATION").ToString() ?? "false");
                isTestMode = bool.Parse(backgroundTask.GetParamValue("TEST_MODE").ToString() ?? "true");
                mailTo = _taskManager.TopTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();
                var orgItemId = int.Parse(backgroundTask.GetParamValue("ORGANIZATION_ID").ToString() ?? "0", CultureInfo.InvariantCulture);

                var isEnforceServiceLevel = bool.Parse(backgroundTask.GetParamValue("ENFORCE_SERVICE_LEVEL").ToString() ?? "false");
                var serviceLevelId = int.Parse(backgroundTask.GetParamValue("SERVICE_LEVEL_ID").ToString() ?? "0", CultureInfo.InvariantCulture);
                var serviceLevelName = backgroundTask.GetParamValue("SERVICE_LEVEL_NAME").ToString();

                var options = new DisableMailboxesOptions
                {
                    DisableSharedMailboxes = disableSharedMailboxes,
                    DisableRoomMailboxes = disableRoomMailboxes,
                    DisableEquipmentMailboxes = disableEquipmentMailboxes,
                    IsTestMode = isTestMode,
                    MailTo = mailTo,
                    OrgItemId = orgItemId,
                    ChangeAccountType = changeAccountType,
                    EnforceServiceLevel = isEnforceServiceLevel,
                    ServiceLevelId = serviceLevelId,
                    ServiceLevelName = serviceLevelName,
                    LicenseVerification = licenseVerification,
                };

                // Writes the effective parameters to the task log. The service level values go
                // into options but are not logged here.
                _taskManager.WriteParameter("isGeneralTestMode", isTestMode);
                _taskManager.WriteParameter("disableSharedMailboxes", disableSharedMailboxes);
                _taskManager.WriteParameter("disableRoomMailboxes", disableRoomMailboxes);
                _taskManager.WriteParameter("disableEquipmentMailboxes", disableEquipmentMailboxes);
                _taskManager.WriteParameter("changeAccountType", changeAccountType);
                _taskManager.WriteParameter("licenseVerification", licenseVerification);
                _taskManager.WriteParameter("mailTo", mailTo);
                _taskManager.WriteParameter("orgItemId", orgItemId);

                // All mailbox work happens in the controller; this class only supplies options and
                // reports the returned Items.
                result = await _organizationController.Value.MailboxAccountsMaintenanceAsync(options);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End MailboxAccountsMaintenanceTask");

            var backgroundTask1 = _taskManager.TopTask;
            try
            {
                _taskManager.Write("Sending Notification Message");
                // SendNotifyMessageAsync reads TopTask again for the owner's user id, so it is
                // only called when a top task is present.
                if (backgroundTask1 != null)
                {
                    await SendNotifyMessageAsync(result.Items, mailTo, isTestMode, licenseVerification);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Builds the mail from the MailboxAccountsMaintenanceLetter template of the task's
        /// effective user. That user's HtmlMail setting also chooses between the HTML body and the
        /// text body.
        /// </summary>
        private async Task SendNotifyMessageAsync(List<MailboxMaintenanceReportItem> reportItems, string mailTo, bool isTestMode, bool licenseVerification)
        {
            var ownerUserId = _taskManager.TopTask.EffectiveUserId;
            var ownerUser = _userController.Value.GetUser(ownerUserId);
            var mailTemplate = _userController.Value.GetMailTemplate(ownerUserId, "MailboxAccountsMaintenanceLetter");

            var from = mailTemplate.From;
            var bcc = mailTemplate.CC;
            // Test runs get " (TEST MODE)" appended, e.g. a subject "Maintenance" becomes
            // "Maintenance (TEST MODE)".
            var subject = mailTemplate.Subject + (isTestMode ? " (TEST MODE)" : "");

            var priority = mailTemplate.Priority;
            var isHtml = ownerUser.HtmlMail;
            var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

            var infoMessages = reportItems.Select(i => FormatInfoMessage(i, licenseVerification)).ToList();
            // The template state carries one formatted line per report item plus an error count.
            // Only items whose IsError is exactly true are counted, so null and false both count
            // as non-errors.
            var stateHashTable = new InfoMessagesLetter
            {
                User = ownerUser,
                InfoMessages = infoMessages,
                ErrorMessagesCount = reportItems.Count(i => i.IsError == true)
            }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // The chosen body text is evaluated against that state, and the result replaces the
            // raw template text.
            body = _packageController.Value.EvaluateTemplate(body, stateHashTable);

            // The workbook data is created before the try so the finally can dispose it after the
            // upload and the send, including when either of them throws.
            var attachedFileData = ExcelAttachmentsHelper.GenerateExcelFileData(GenerateExcelReportData(reportItems, licenseVerification), "Report");

            try
            {
                // The same workbook data is first uploaded to report blob storage under the
                // owner's id and then turned into the mail attachment.
                await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, ownerUserId, attachedFileData, "mailbox-accounts-maintenance", "mailbox-accounts-maintenance");
                var attachedFiles = ExcelAttachmentsHelper.PrepareExcelFileAttachments(attachedFileData, "MailboxAccountsMaintenanceReport.xlsx");

                _taskManager.WriteParameter("from", from);
                _taskManager.WriteParameter("to", mailTo);
                _taskManager.WriteParameter("subject", subject);
                _mailHelper.Value.SendMessage(from, mailTo, bcc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(ownerUserId), priority,
                    isHtml, attachedFiles, mailTemplate.AipLabelId, null, null);
            }
            finally
            {
                attachedFileData?.Dispose();
            }
        }

        /// <summary>
        /// Joins the four fixed fields with " | ". When licensing is verified, it then appends only
        /// those labelled fields that have text. Example: "OrgA", "Shared", "Converted", "box1"
        /// with OpportunityId 42, null CurrentLicenses and OpportunityStatus, and empty SalesRep
        /// give "OrgA | Shared | Converted | box1 | Opportunity ID: 42".
        /// </summary>
        private static string FormatInfoMessage(MailboxMaintenanceReportItem item, bool licenseVerification)
        {
            var parts = new List<string> { item.Organization, item.MailboxType, item.Status, item.Mailbox };

            if (licenseVerification)
            {
                AddLabeledPart(parts, "Current Licenses", item.CurrentLicenses);
                AddLabeledPart(parts, "Opportunity ID", item.OpportunityId?.ToString(CultureInfo.InvariantCulture));
                AddLabeledPart(parts, "Opportunity Status", item.OpportunityStatus);
                AddLabeledPart(parts, "Sales Rep", item.SalesRep);
            }

            return string.Join(" | ", parts);
        }

        /// <summary>
        /// Null or empty values add nothing, so no bare "Label: " entries appear in the line.
        /// </summary>
        private static void AddLabeledPart(List<string> parts, string label, string value)
        {
            if (!string.IsNullOrEmpty(value))
                parts.Add($"{label}: {value}");
        }

        /// <summary>
        /// Fills all eight columns for every item so that rows stay aligned across columns. It then
        /// returns only the first four unless licensing is verified.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(List<MailboxMaintenanceReportItem> reportData, bool licenseVerification)
        {
            var orgCol = new ExcelSheetColumn { Name = "Organization", Width = 20, Values = [] };
            var mailboxCol = new ExcelSheetColumn { Name = "Mailbox", Width = 80, Values = [] };
            var mailboxTypeCol = new ExcelSheetColumn { Name = "Mailbox Type", Width = 30, Values = [] };
            var statusCol = new ExcelSheetColumn { Name = "Status", Width = 80, Values = [] };
            var currentLicensesCol = new ExcelSheetColumn { Name = "Current Licenses", Width = 60, Values = [] };
            var opportunityIdCol = new ExcelSheetColumn { Name = "Opportunity ID", Width = 20, Values = [] };
            var opportunityStatusCol = new ExcelSheetColumn { Name = "Opportunity Status", Width = 20, Values = [] };
            var salesRepCol = new ExcelSheetColumn { Name = "Sales Rep", Width = 30, Values = [] };

            foreach (var item in reportData)
            {
                orgCol.Values.Add(item.Organization);
                mailboxTypeCol.Values.Add(item.MailboxType);
                // Error rows get ExcelReportGenerator.Red in front of their status text; other
                // rows get the status alone.
                statusCol.Values.Add((item.IsError == true ? ExcelReportGenerator.Red : "") + item.Status);
                mailboxCol.Values.Add(item.Mailbox);
                // The licensing columns turn null into an empty string, so each row still adds a
                // cell. The first four columns take their values as they are.
                currentLicensesCol.Values.Add(item.CurrentLicenses ?? string.Empty);
                opportunityIdCol.Values.Add(item.OpportunityId?.ToString(CultureInfo.InvariantCulture) ?? string.Empty);
                opportunityStatusCol.Values.Add(item.OpportunityStatus ?? string.Empty);
                salesRepCol.Values.Add(item.SalesRep ?? string.Empty);
            }

            // The sheet order is Organization, Status, Mailbox, Mailbox Type, which differs from
            // the order in which the columns were declared.
            var result = new List<ExcelSheetColumn> { orgCol, statusCol, mailboxCol, mailboxTypeCol };

            if (licenseVerification)
            {
                result.Add(currentLicensesCol);
                result.Add(opportunityIdCol);
                result.Add(opportunityStatusCol);
                result.Add(salesRepCol);
            }

            return result;
        }
    }
}
