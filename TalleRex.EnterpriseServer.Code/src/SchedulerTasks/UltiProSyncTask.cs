/*
 * Runs the UltiPro sync and mails its results as text plus an Excel attachment. DoWorkAsync reads
 * TEST_MODE, EMAIL_ADDRESS_TO_NOTIFY and NOT_ESCALATE_AFTER_HOURS from the top task and calls the
 * UltiPro controller's sync. It sends one summary of every result item to the configured address.
 * It then sends one report per organization that has an EmailAddressForUltimateReport setting.
 * SendMailNotificationAsync fills the named mail template, builds the workbook with
 * GenerateExcelReportData, uploads it to blob storage and mails it to each semicolon-separated
 * address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using static TalleRex.Base.Extensions.StringExtensions;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.UltiPro;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class UltiProSyncTask : SchedulerTask
    {
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUltiProController> _ultiProController;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IReportBlobService> _reportBlobService;

        public UltiProSyncTask(
            Defer<IPackageController> packageController,
            Defer<IUltiProController> ultiProController,
            ITaskManager taskManager,
            Defer<IUserController> userController,
            Defer<IOrganizationController> organizationController,
            Defer<IMailHelper> mailHelper,
            Defer<IReportBlobService> reportBlobService)
        {
            _taskManager = taskManager;
            _userController = userController;
            _organizationController = organizationController;
            _mailHelper = mailHelper;
            _packageController = packageController;
            _ultiProController = ultiProController;
            _reportBlobService = reportBlobService;
        }

        /// <summary>
        /// Any failure other than cancellation is logged and swallowed, so the run continues to its
        /// "End" line instead of faulting.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("Start UltiProSyncTask");

                var task = _taskManager.TopTask;

                // get info about task owner
                var user = _packageController.Value.GetPackageOwner(task.PackageId);

                _taskManager.WriteParameter("user", user.Username);

                var testMode = true;

                // TEST_MODE is read as a string and parsed with bool.TryParse, which accepts
                // "true" or "false" in any letter case.
                bool.TryParse((string)task.GetParamValue("TEST_MODE"), out testMode);

                // string.Concat turns a null parameter into an empty string, and an empty address
                // makes the summary mail send nothing.
                var email = string.Concat(task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY"));

                var noEcalateAfterHour = ScheduleTaskParametersHelper.GetBoolParameter(task, "NOT_ESCALATE_AFTER_HOURS", _taskManager, false);

                _taskManager.WriteParameter("NOT_ESCALATE_AFTER_HOURS", noEcalateAfterHour);

                // The resulting items carry both the per-user outcome and the organization item ID
                // used for grouping below.
                var reportItems = _ultiProController.Value.SyncTalleRexDataWithUltiPro(testMode, noEcalateAfterHour);

                // Because ?? binds looser than +, each line is either SuccessMessage or "UPN.
                // Exception message: error". The summary has no organization and no test-mode
                // header row.
                await SendMailNotificationAsync(reportItems.Select(i => i.SuccessMessage ?? i.UserPrincipalName + ". Exception message: " + i.ErrorMessage).ToList(), email, "UltiProSyncTaskLetter", reportItems);

                // Items are grouped by OrganizationItemId, so each organization receives only its
                // own rows.
                foreach (var groupedItem in reportItems.ToLookup(resultItem => resultItem.OrganizationItemId, resultItem => resultItem))
                {
                    var organizationItemId = groupedItem.Key;

                    var generalSettings = _organizationController.Value.GetOrganizationGeneralSettings(organizationItemId);

                    // Organizations with no general settings or an empty report address receive no
                    // separate mail.
                    if (generalSettings != null && !generalSettings.EmailAddressForUltimateReport.IsNullOrEmpty())
                    {
                        var organization = _organizationController.Value.GetOrganization(organizationItemId);

                        var resultInfo = groupedItem.Select(i => i.SuccessMessage ?? i.UserPrincipalName + ". Exception message: " + i.ErrorMessage).ToList();

                        var reportInfos = groupedItem.ToList();

                        if (testMode)
                        {
                            // In test mode a notice line and a matching placeholder row are put
                            // first in both the text and the workbook of each organization's mail.
                            resultInfo.Insert(0, UltiProController.TestModeOnlyDisplayChanges);
                            // The placeholder row has organization ID 0, an empty UPN, the notice
                            // as its success message and no user data, so its data columns come
                            // out blank.
                            reportInfos.Insert(0, new UltiProSyncResultItem(0, "", UltiProController.TestModeOnlyDisplayChanges, null, null));
                        }

                        await SendMailNotificationAsync(resultInfo, generalSettings.EmailAddressForUltimateReport, "UltiProSyncTaskLetter", reportInfos, organization);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown without logging, and the "End" line is not written.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End UltiProSyncTask");
        }
        /// <summary>
        /// The template, HTML preference and sender settings all come from the top task's effective
        /// user, not from the recipient. Passing an organization adds its name to the subject and
        /// tags the upload with it.
        /// </summary>
        private async Task SendMailNotificationAsync(List<string> resultInfo, string email,
            string mailTemplate, IList<UltiProSyncResultItem> reportItems,
            ServiceProviderItem organization = null)
        {
            var user = _userController.Value.GetUser(_taskManager.TopTask.EffectiveUserId);
            var isHtml = user.HtmlMail;

            var settings = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);
            var from = settings.From;
            // The template's CC value is passed in the bcc position of SendMessage.
            var bcc = settings.CC;
            var organizationName = organization == null ? null : _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id);
            // With a template subject "Sync report" and organization "Org A", the subject becomes
            // "Sync report for 'Org A'".
            var subject = settings.Subject + (organization == null ? "" : " for '" + organizationName + "'");
            var priority = settings.Priority;
            var body = isHtml ? settings.HtmlBody : settings.TextBody;

            //Parse template body

            var model = new InfoMessagesLetter
            {
                User = user,
                InfoMessages = resultInfo
            };

            // The hashtable exposes the user and the info-message lines to the template
            // placeholders evaluated on the next line.
            var hashTable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, hashTable);

            // One workbook stream serves both the upload and the attachment, and it is disposed
            // when the method returns.
            using var attachedFileData = ExcelAttachmentsHelper.GenerateExcelFileData(GenerateExcelReportData(reportItems), "Report");

            // Persist generated XLSX to Azure Blob Storage.
            if (organization is not null)
            {
                // The organization overload adds the organization ID and display name to the
                // "ukg-sync" upload.
                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService.Value,
                    user.UserId,
                    attachedFileData,
                    "ukg-sync",
                    organization.Id,
                    organizationName,
                    "ukg-sync");
            }
            else
            {
                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService.Value,
                    user.UserId,
                    attachedFileData,
                    "ukg-sync",
                    "ukg-sync");
            }

            // The attachment is built after the upload, from the same workbook data.
            var attachments = ExcelAttachmentsHelper.PrepareExcelFileAttachments(attachedFileData, "UkgSyncReport.xlsx");

            if (!String.IsNullOrEmpty(email))
            {
                // The address list is split on ';' and each part is trimmed. "a@x; b@y" sends two
                // separate messages with identical subject, body, bcc and attachments.
                Array.ForEach(email.Split(';').Select(m => m.Trim()).ToArray(), t =>
                {
                    _taskManager.WriteParameter("to", t);
                    _taskManager.WriteParameter("subject", subject);
                    _mailHelper.Value.SendMessage(from,
                        t,
                        bcc,
                        subject,
                        body,
                        _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                        priority,
                        isHtml,
                        attachments,
                        settings.AipLabelId);
                });
            }
        }

        /// <summary>
        /// Builds ten parallel columns that get one value per result item, in input order, so row N
        /// of every column describes the same item.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(IList<UltiProSyncResultItem> reportData)
        {
            var fullNameColumn = new ExcelSheetColumn { Name = "Full Name", Width = 40, Values = new List<string>() };
            var emailColumn = new ExcelSheetColumn { Name = "Employee Email", Width = 50, Values = new List<string>() };
            var employeeNumberColumn = new ExcelSheetColumn { Name = "Employee Number", Width = 20, Values = new List<string>() };
            var employeeStatusColumn = new ExcelSheetColumn { Name = "Employee Status", Width = 20, Values = new List<string>() };
            var firstNameColumn = new ExcelSheetColumn { Name = "Fist Name", Width = 20, Values = new List<string>() };
            var lastNameColumn = new ExcelSheetColumn { Name = "Last Name", Width = 20, Values = new List<string>() };
            var jobColumn = new ExcelSheetColumn { Name = "Job", Width = 30, Values = new List<string>() };
            var locationColumn = new ExcelSheetColumn { Name = "Location", Width = 40, Values = new List<string>() };
            var locationCodeColumn = new ExcelSheetColumn { Name = "Location Code", Width = 20, Values = new List<string>() };
            var resultColumn = new ExcelSheetColumn { Name = "Sync Log", Width = 80, Values = new List<string>() };

            foreach (var resultItem in reportData)
            {
                // Null UserData still yields a single space here, since null strings concatenate
                // as empty.
                fullNameColumn.Values.Add(resultItem.UserData?.FirstName + " " + resultItem.UserData?.LastName);
                emailColumn.Values.Add(resultItem.UserData?.EmailAddress);
                employeeNumberColumn.Values.Add(resultItem.UserData?.EmployeeNumber);
                // EmployeeStatus.None shows as blank. Null UserData yields null through the ?.
                // chain.
                employeeStatusColumn.Values.Add(resultItem.UserData?.EmployeeStatus == EmployeeStatus.None ? "" : resultItem.UserData?.EmployeeStatus.ToString());
                firstNameColumn.Values.Add(resultItem.UserData?.FirstName);
                lastNameColumn.Values.Add(resultItem.UserData?.LastName);
                jobColumn.Values.Add(resultItem.UserData?.JobTitle);
                locationColumn.Values.Add(resultItem.UserData?.Location?.Description);
                // The ExcelReportGenerator.RightAlign marker is prepended to every location code,
                // including empty ones.
                locationCodeColumn.Values.Add(ExcelReportGenerator.RightAlign + " " + resultItem.UserData?.LocationCode);
                // Failed items get the ExcelReportGenerator.Red marker in front of their error
                // text.
                var sourceStr = (resultItem.SuccessMessage ?? ExcelReportGenerator.Red + resultItem.ErrorMessage);
                // Only the text after the last '|' is kept, so "step|done" shows "done", and a
                // string without '|' is kept whole.
                resultColumn.Values.Add(sourceStr.Split('|').Last());
            }

            // The list order sets the column order in the sheet.
            return new List<ExcelSheetColumn>
            {
                fullNameColumn,
                emailColumn,
                employeeNumberColumn,
                employeeStatusColumn,
                firstNameColumn,
                lastNameColumn,
                jobColumn,
                locationColumn,
                locationCodeColumn,
                resultColumn
            };
        }
    }
}
