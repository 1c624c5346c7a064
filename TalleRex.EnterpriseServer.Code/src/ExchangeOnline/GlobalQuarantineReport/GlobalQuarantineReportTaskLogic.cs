/*
 * Runs a quarantine report task for one package: it gathers quarantined messages for each of the
 * package's organizations that has the needed setup, then mails them as an Excel workbook. Control
 * goes from Run to GetReportData, then to the admin letter, then to the customer letters, and both
 * letters reuse the same per-organization list, built once. The admin letter covers every gathered
 * organization, adds three customer columns and goes to the address in the task input. Each
 * organization whose security settings enable it also gets its own workbook at its own address.
 * GenerateReport flattens messages through PrepareReportExcelData into string rows and builds the
 * sheet through the Exchange server controller, and each workbook is offered to the blob upload
 * helper when it is non-empty. Most failures are logged per step or per organization without
 * stopping the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.GlobalQuarantineReport.Models;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.GlobalQuarantineReport
{
    public class GlobalQuarantineReportTaskLogic : IGlobalQuarantineReportTaskLogic
    {
        /// <summary>
        /// File name given to the Excel attachment in the admin letter and in every customer
        /// letter.
        /// </summary>
        private const string ReportName = "GlobalQuarantineReport.xlsx";
        private readonly ITaskManager _taskManager;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly IReportBlobService _reportBlobService;

        public GlobalQuarantineReportTaskLogic(ITaskManager taskManager,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IUserController> userController,
            Defer<IMailHelper> mailHelper,
            IReportBlobService reportBlobService)
        {
            _taskManager = taskManager;
            _organizationController = organizationController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _exchangeOnlineController = exchangeOnlineController;
            _userController = userController;
            _mailHelper = mailHelper;
            _reportBlobService = reportBlobService;
        }

        /// <summary>
        /// Builds the data once, then sends the admin letter before the customer letters. Each send
        /// catches and logs its own errors, so a failed admin letter does not stop the customer
        /// letters. The input package's owner sends the admin letter and stands in for any
        /// organization whose own owner is null.
        /// </summary>
        public async Task Run(GlobalQuarantineReportTaskInputDataModel inputData)
        {
            var user = _packageController.Value.GetPackageOwner(inputData.PackageId);

            _taskManager.WriteParameter("user", user.Username);

            var reportData = GetReportData(inputData);

            await GenerateReportAndSendLetterForAdminAsync(user, inputData.EmailAddressToNotify, reportData);

            await GenerateReportAndSendLetterForCustomersAsync(user, reportData);
        }

        /// <summary>
        /// Returns one entry per organization that passes the setup checks and loads without error.
        /// Skipped or failed organizations are absent, so they appear neither in the admin workbook
        /// nor in a customer letter.
        /// </summary>
        private List<GlobalQuarantineReportData> GetReportData(GlobalQuarantineReportTaskInputDataModel inputData)
        {
            var reportData = new List<GlobalQuarantineReportData>();

            var organizations = _organizationController.Value.GetOrganizations(inputData.PackageId, true);

            _taskManager.Write($"Organizations Count: {organizations.Count}.");

            foreach (var organization in organizations)
            {
                _taskManager.InterruptionPoint();

                _taskManager.Write($"Start for Organization Id:'{organization.Id}'. Org Name:'{organization.Name}'.");

                try
                {
                    if (!CheckIfOrganizationHaveAllSettingsToRetrieveQuarantineMessages(organization.PackageId,
                        organization.Id))
                        continue;

                    // Owner of the organization's own package, which need not be the input
                    // package. It fills the customer columns and sends that organization's
                    // customer letter.
                    var user = _packageController.Value.GetPackageOwner(organization.PackageId);

                    var sendReportToCustomer = false;
                    var sendReportToCustomerEmail = string.Empty;

                    // A settings failure is logged but not fatal: the organization stays in the
                    // report with customer sending off and an empty address.
                    try
                    {
                        var securitySettings =
                            _organizationController.Value.GetOrganizationMicrosoft365SecuritySettings(organization.Id);
                        if (securitySettings != null)
                        {
                            // Customer letters need both the enable flag and a non-blank address,
                            // so enabled with an address of "   " gives false. The address is
                            // copied even when sending is off but is only used when the flag is
                            // true.
                            sendReportToCustomer = securitySettings.SendGlobalQuarantineReportEnabled &&
                                                   !string.IsNullOrWhiteSpace(
                                                       securitySettings.SendGlobalQuarantineReportEmailAddressToNotify);
                            sendReportToCustomerEmail = securitySettings.SendGlobalQuarantineReportEmailAddressToNotify;
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex,
                            $"Error on getting Microsoft365 security settings for organization id:'{organization.Id}'.");
                    }

                    // A null result stays null in QuarantineMessages, and later code counts it as
                    // zero messages.
                    var quarantineMessages = _exchangeOnlineController.Value.GetQuarantineMessages(organization.Id);

                    _taskManager.Write($"Quarantine Messages Count: {quarantineMessages?.Length ?? 0}");

                    reportData.Add(new GlobalQuarantineReportData()
                    {
                        PackageOwner = user,
                        Organization = organization,
                        SendReportToCustomer = sendReportToCustomer,
                        SendReportToCustomerEmail = sendReportToCustomerEmail,
                        QuarantineMessages = quarantineMessages?.ToList()
                    });
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so it ends the whole run instead of being logged as
                    // a single organization's error.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure only skips this organization. It is not retried and is
                    // missing from both the admin and the customer letters.
                    _taskManager.WriteError(ex,
                        $"Error on get Quarantine Messages for organization id: '{organization.Id}'.");
                }
            }

            return reportData;
        }

        /// <summary>
        /// Runs three checks in order and stops at the first failure, logging which one failed: a
        /// positive MOS service id for the package, O365 settings for the organization, and
        /// Exchange Online for the package. False means skip, not error.
        /// </summary>
        private bool CheckIfOrganizationHaveAllSettingsToRetrieveQuarantineMessages(int packageId, int orgId)
        {
            if (_exchangeOnlineController.Value.GetMosServiceId(packageId) <= 0)
            {
                _taskManager.Write($"MOS service doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
                return false;
            }

            if (!_organizationController.Value.IsO365SettingsSetUp(orgId))
            {
                _taskManager.Write($"O365 settings doesn't setup for package id:'{packageId}'. Org id:'{orgId}'.");
                return false;
            }

            if (!_exchangeOnlineController.Value.IsExchangeOnlineExists(packageId))
            {
                _taskManager.Write($"Exchange Online doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends one workbook covering every gathered organization to the task's notify address,
        /// with the three customer columns added. A blank address or a disabled template for the
        /// owner returns before any report is built or uploaded, and any exception is logged and
        /// swallowed.
        /// </summary>
        private async Task GenerateReportAndSendLetterForAdminAsync(UserInfo user, string emailToNotify,
            List<GlobalQuarantineReportData> reportData)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(emailToNotify))
                {
                    _taskManager.WriteWarning("Email to notify is empty. No letter will be sent for admin.");
                    return;
                }

                var mailTemplate = _userController.Value.GetMailTemplate(user.UserId, "GlobalQuarantineReportLetter");
                if (!mailTemplate.Enable)
                {
                    _taskManager.WriteWarning("Mail template for admin level disabled. Letters will not be sent.");
                    return;
                }

                // Built even when no organization has messages, in which case the sheet gets only
                // the header row.
                var report = GenerateReport(reportData, true);

                if (report != null && report.Length > 0)
                {
                    // The upload is skipped for a null or empty byte array, but the same bytes are
                    // still handed to the mail helper below.
                    await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService, user.UserId, report, "global-quarantine", "global-quarantine-admin");
                }

                // The organization name is empty because this letter spans all organizations. The
                // count totals every organization's messages with null lists as zero, so
                // organizations with 3, null and 5 messages give 8.
                var model = new GlobalQuarantineReportLetter
                {
                    User = user,
                    OrganizationName = string.Empty,
                    NumberOfQuarantineMessages = reportData?.Sum(x => x.QuarantineMessages?.Count ?? 0) ?? 0
                };

                var templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                var attachments = new List<global::System.Net.Mail.Attachment>();

                _mailHelper.Value.AddExcelAttachment(attachments, ReportName, report);

                _mailHelper.Value.SendMessageWithAttachedReport(user, "GlobalQuarantineReportLetter", emailToNotify,
                    attachments, templateHashtable);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on GenerateReportAndSendLetterForAdmin.");
            }
        }

        /// <summary>
        /// Sends each opted-in organization its own workbook holding only its messages, without
        /// customer columns. Each organization runs inside its own try, so one failure is logged
        /// with its id and the loop moves on.
        /// </summary>
        private async Task GenerateReportAndSendLetterForCustomersAsync(UserInfo user,
            List<GlobalQuarantineReportData> reportData)
        {
            try
            {
                // No gathered organizations means no customer letters at all.
                if (reportData == null || reportData.Count == 0)
                    return;

                foreach (var orgData in reportData)
                {
                    try
                    {
                        if (!orgData.SendReportToCustomer)
                            continue;

                        // Falls back to the run's owner when this organization's owner lookup
                        // returned null. The template lookup, the upload and the sender all use
                        // this value.
                        var packageOwner = orgData.PackageOwner ?? user;

                        var mailTemplate = _userController.Value.GetMailTemplate(packageOwner.UserId,
                            "GlobalQuarantineReportLetterCustomerLevel");
                        // The template is checked per organization owner, so one owner's disabled
                        // template skips only that owner's organizations.
                        if (!mailTemplate.Enable)
                        {
                            _taskManager.WriteWarning(
                                $"Mail template for customer level disabled. Letters will not be sended. Org Id:'{orgData.Organization.Id}'.");
                            continue;
                        }

                        // Wrapping the single entry in a list reuses the same report builder, and
                        // isAdminReport false drops the three customer columns.
                        var report = GenerateReport(new List<GlobalQuarantineReportData> { orgData }, false);

                        // Display name for the letter and the upload. It is empty when the entry
                        // has no organization.
                        var organizationDisplayName = orgData.Organization != null
                            ? _organizationController.Value.GetOrganizationDisplayNameForReports(orgData.Organization.Id)
                            : string.Empty;

                        if (report != null && report.Length > 0)
                        {
                            // The upload is keyed by owner and organization id and is skipped for
                            // a null or empty workbook.
                            await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService, packageOwner.UserId, report,
                                "global-quarantine", orgData.Organization.Id, organizationDisplayName, "global-quarantine");
                        }

                        // The count covers this organization's messages only, with a null list
                        // counting as zero.
                        var model = new GlobalQuarantineReportLetter
                        {
                            User = orgData.PackageOwner,
                            OrganizationName = organizationDisplayName,
                            NumberOfQuarantineMessages = orgData.QuarantineMessages?.Count ?? 0
                        };

                        var templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                        var attachments = new List<global::System.Net.Mail.Attachment>();

                        _mailHelper.Value.AddExcelAttachment(attachments, ReportName, report);

                        // Goes to the organization's own address, which is non-blank because
                        // SendReportToCustomer required it.
                        _mailHelper.Value.SendMessageWithAttachedReport(orgData.PackageOwner ?? user,
                            "GlobalQuarantineReportLetterCustomerLevel", orgData.SendReportToCustomerEmail, attachments,
                            templateHashtable);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex,
                            $"Error on GenerateReportAndSendLetterForCustomers. Org Id:'{orgData.Organization.Id}'.");
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on GenerateReportAndSendLetterForCustomers.");
            }
        }

        /// <summary>
        /// Builds one worksheet: a header row at row 1, then one row per message from row 2. Each
        /// row's column widths are folded into the header widths, which are passed on as the
        /// sheet's column widths.
        /// </summary>
        private byte[] GenerateReport(List<GlobalQuarantineReportData> reportData, bool isAdminReport)
        {
            // Rows are sorted by customer username, then organization name, then newest first by
            // the raw DateTime rather than the formatted text.
            List<GlobalQuarantineReportDataExcel> reportExcelData = PrepareReportExcelData(reportData)
                .OrderBy(c => c.CustomerUsername).ThenBy(c => c.OrganizationName)
                .ThenByDescending(c => c.ReceivedTimeNotFormatted).ToList();

            // The same graphics and font are passed to every row builder, the header included.
            var graphics = _exchangeServerController.Value.GetSimpleGraphics();
            var font = _exchangeServerController.Value.GetSimpleFont();

            // Empty unless this is the admin report. Concatenating it first puts Customer,
            // Customer Name and Organization Name at the front and shifts every shared column
            // index by three.
            List<string> adminColumns = new List<string>();

            if (isAdminReport)
            {
                adminColumns = new List<string>()
                {
                    "Customer",
                    "Customer Name",
                    "Organization Name",
                };
            }

            // The order must match the values list below, and the width fix-up further down
            // depends on these positions.
            List<string> columns = new List<string>()
            {
                "Received Time",
                "Message Id",
                "Sender Address",
                "Recipient Address",
                "Subject",
                "Size",
                "Type",
                "Policy Type",
                "Policy Name",
                "Tag Name",
                "Released",
                "Released Status",
                "System Released",
                "Recipient Count",
                "Quarantine Types",
                "Expires",
                "Deleted for Recipients",
                "Quarantined User",
                "Released User",
                "Direction",
                "Entity Type",
            };


            // Post-increment gives the header row index 1 and the data rows 2, 3 and so on.
            uint rowIndex = 1;
            var headerFrozenRow = _exchangeServerController.Value.SingleRow(graphics, font, out var headerColumnWidth,
                rowIndex++,
                adminColumns.Concat(columns).ToArray());

            List<DocumentFormat.OpenXml.Spreadsheet.Row> generalRows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();

            foreach (var exchangeMailbox in reportExcelData)
            {
                List<string> adminValues = new List<string>();

                if (isAdminReport)
                {
                    adminValues = new List<string>()
                    {
                        exchangeMailbox.CustomerUsername,
                        exchangeMailbox.CustomerName,
                        exchangeMailbox.OrganizationName,
                    };
                }

                List<string> values = new List<string>()
                {
                    exchangeMailbox.ReceivedTime,
                    exchangeMailbox.MessageId,
                    exchangeMailbox.SenderAddress,
                    exchangeMailbox.RecipientAddress,
                    exchangeMailbox.Subject,
                    exchangeMailbox.Size,
                    exchangeMailbox.Type,
                    exchangeMailbox.PolicyType,
                    exchangeMailbox.PolicyName,
                    exchangeMailbox.TagName,
                    exchangeMailbox.Released,
                    exchangeMailbox.ReleaseStatus,
                    exchangeMailbox.SystemReleased,
                    exchangeMailbox.RecipientCount,
                    exchangeMailbox.QuarantineTypes,
                    exchangeMailbox.Expires,
                    exchangeMailbox.DeletedForRecipients,
                    exchangeMailbox.QuarantinedUser,
                    exchangeMailbox.ReleasedUser,
                    exchangeMailbox.Direction,
                    exchangeMailbox.EntityType,
                };

                var row = _exchangeServerController.Value.SingleRowMultiLineCellValues(graphics, font,
                    out var columnWidth,
                    rowIndex++, adminValues.Concat(values).ToArray());

                // Shared indexes 3, 16, 17 and 18 are Recipient Address, Deleted for Recipients,
                // Quarantined User and Released User, the comma-joined list columns; in the admin
                // report they sit at 6, 19, 20 and 21. This row's widths for them are replaced
                // with the header's before merging, so adding or reordering columns means updating
                // both sets of indexes.
                if (isAdminReport)
                {
                    columnWidth[6] = headerColumnWidth[6];
                    columnWidth[19] = headerColumnWidth[19];
                    columnWidth[20] = headerColumnWidth[20];
                    columnWidth[21] = headerColumnWidth[21];
                }
                else
                {
                    columnWidth[3] = headerColumnWidth[3];
                    columnWidth[16] = headerColumnWidth[16];
                    columnWidth[17] = headerColumnWidth[17];
                    columnWidth[18] = headerColumnWidth[18];
                }

                // Folds this row's widths into headerColumnWidth, which GenerateExcelReportGeneral
                // then receives.
                _exchangeServerController.Value.MergeColumnInfo(headerColumnWidth, columnWidth);

                generalRows.Add(row);
            }

            return _exchangeServerController.Value.GenerateExcelReportGeneral("Quarantine Messages", headerFrozenRow,
                generalRows.ToArray(), headerColumnWidth);
        }

        /// <summary>
        /// Flattens per-organization data into one string row per message, and organizations with
        /// null or no messages add nothing. Null or empty input returns an empty list.
        /// </summary>
        private List<GlobalQuarantineReportDataExcel> PrepareReportExcelData(List<GlobalQuarantineReportData> reportData)
        {
            List<GlobalQuarantineReportDataExcel> reportExcelData = new List<GlobalQuarantineReportDataExcel>();

            if (reportData == null || reportData.Count == 0)
                return reportExcelData;

            foreach (var quarantineMessage in reportData)
            {
                try
                {
                    // Owner fields are read before the message check, so a null owner throws even
                    // for an organization with no messages, and the catch logs it and skips that
                    // organization.
                    var customerUsername = quarantineMessage.PackageOwner.UserName;
                    // Names are joined by one space with nulls as empty, so FirstName "A" with a
                    // null LastName gives "A ".
                    var customerName = (quarantineMessage.PackageOwner.FirstName ?? string.Empty) + " " +
                                       (quarantineMessage.PackageOwner.LastName ?? string.Empty);
                    var orgName = quarantineMessage.Organization.Name;

                    if (quarantineMessage.QuarantineMessages == null || quarantineMessage.QuarantineMessages.Count == 0)
                        continue;

                    foreach (var orgQuarantineMessage in quarantineMessage.QuarantineMessages)
                    {
                        // The raw received DateTime is kept for sorting beside a "G" string for
                        // display, which uses the current culture's general date and long time
                        // format. Null strings become empty, lists are joined and booleans become
                        // Yes or No.
                        reportExcelData.Add(new GlobalQuarantineReportDataExcel()
                        {
                            CustomerUsername = customerUsername,
                            CustomerName = customerName,
                            OrganizationName = orgName,
                            ReceivedTimeNotFormatted = orgQuarantineMessage.ReceivedTime,
                            ReceivedTime = orgQuarantineMessage.ReceivedTime.ToString("G"),
                            MessageId = orgQuarantineMessage.MessageId ?? string.Empty,
                            SenderAddress = orgQuarantineMessage.SenderAddress ?? string.Empty,
                            RecipientAddress = FormatExcelData_ListOfValues(orgQuarantineMessage.RecipientAddress),
                            Subject = orgQuarantineMessage.Subject ?? string.Empty,
                            Size = orgQuarantineMessage.Size.ToString(),
                            Type = orgQuarantineMessage.Type ?? string.Empty,
                            PolicyType = orgQuarantineMessage.PolicyType ?? string.Empty,
                            PolicyName = orgQuarantineMessage.PolicyName ?? string.Empty,
                            TagName = orgQuarantineMessage.TagName ?? string.Empty,
                            Released = FormatExcelData_BoolValue(orgQuarantineMessage.Released),
                            ReleaseStatus = orgQuarantineMessage.ReleaseStatus ?? string.Empty,
                            SystemReleased = FormatExcelData_BoolValue(orgQuarantineMessage.SystemReleased),
                            RecipientCount = orgQuarantineMessage.RecipientCount.ToString(),
                            QuarantineTypes = orgQuarantineMessage.QuarantineTypes ?? string.Empty,
                            Expires = orgQuarantineMessage.Expires.ToString("G"),
                            DeletedForRecipients = FormatExcelData_ListOfValues(orgQuarantineMessage.DeletedForRecipients),
                            QuarantinedUser = FormatExcelData_ListOfValues(orgQuarantineMessage.QuarantinedUser),
                            ReleasedUser = FormatExcelData_ListOfValues(orgQuarantineMessage.ReleasedUser),
                            Direction = orgQuarantineMessage.Direction ?? string.Empty,
                            EntityType = orgQuarantineMessage.EntityType ?? string.Empty,
                        });
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex,
                        $"Error on PrepareReportExcelData for org id: '{quarantineMessage.Organization.Id}'.");
                }
            }

            return reportExcelData;
        }

        /// <summary>
        /// Joins with a comma and a space, so ["a", "b"] gives "a, b". Null or empty input gives an
        /// empty string.
        /// </summary>
        private static string FormatExcelData_ListOfValues(List<string> values)
        {
            if (values == null || values.Count <= 0)
                return string.Empty;

            return string.Join(", ", values);
        }

        /// <summary>
        /// Maps true to "Yes" and false to "No" for the Released and System Released columns.
        /// </summary>
        private static string FormatExcelData_BoolValue(bool value)
        {
            if (!value)
                return "No";

            return "Yes";
        }
    }
}
