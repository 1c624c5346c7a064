/*
 * Scheduled job that reports users listed as missing by the Office 365 sync controller, optionally
 * imports them, optionally raises ConnectWise tickets, and mails Excel reports. It fetches
 * per-organization lists of missing users and passes the same list objects through a fixed chain
 * of steps: role lookup, skip rules, quota pre-check, import or test marking, then ticket
 * handling. Each step reads and writes `ImportStatus`, and most steps act only on users whose
 * status is still empty, so the order of the steps decides who is imported or ticketed. One report
 * covering all organizations goes to the addresses in the task parameter. The lists are then
 * fetched again, and each tenant with a `MailTo` value gets its own filtered report.
 */
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.EntraRolesPim;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Runs under the scheduler through `DoWorkAsync`, which reads the task parameters and hands
    /// everything else to `NotifyForMissingUsersAsync`.
    /// </summary>
    public class MosMissingO365UserNotificationTask : SchedulerTask
    {
        /// <summary>
        /// The `Defer` dependencies are read through `.Value` only at the point of use; the other
        /// three dependencies are used directly.
        /// </summary>
        private readonly Defer<IUserController> userController;
        private readonly Defer<IOffice365SyncController> office365SyncController;
        private readonly IMicrosoftOnlineServicesController microsoftOnlineServicesController;
        private readonly Defer<IPackageController> packageController;
        private readonly ITaskManager taskManager;
        private readonly Defer<IOrganizationController> organizationController;
        private readonly Defer<IMailHelper> mailHelper;
        private readonly Defer<IReportBlobService> reportBlobService;
        private readonly IConnectWisePolicy connectWisePolicy;

        /// <summary>
        /// The two sheet names also select the column layout in `GenerateExcelReportData`, so
        /// renaming `MissingAADUsersSheet` changes which sheet gets the eight-column layout.
        /// </summary>
        private const string ReportName = "MissingUsers.xlsx";
        private const string MissingAADUsersSheet = "Missing EntraID Users";
        private const string MissingADUsersSheet = "Missing AD Users";
        private const string DisplayNameColumn = "Display Name";
        private const string UserPrincipalNameColumn = "User Principal Name";
        private const string CountryColumn = "Country";
        private const string LicensesColumn = "Licenses";
        /// <summary>
        /// Only test mode assigns this status, and it goes only to users that no earlier step has
        /// marked.
        /// </summary>
        private const string UserWillBeImportedStatus = "Will be imported";

        public MosMissingO365UserNotificationTask(
            Defer<IUserController> userController,
            Defer<IOffice365SyncController> office365SyncController,
            IMicrosoftOnlineServicesController microsoftOnlineServicesController,
            Defer<IPackageController> packageController,
            ITaskManager taskManager,
            Defer<IOrganizationController> organizationController,
            Defer<IMailHelper> mailHelper,
            Defer<IReportBlobService> reportBlobService,
            IConnectWisePolicy connectWisePolicy)
        {
            this.userController = userController;
            this.office365SyncController = office365SyncController;
            this.microsoftOnlineServicesController = microsoftOnlineServicesController;
            this.packageController = packageController;
            this.taskManager = taskManager;
            this.organizationController = organizationController;
            this.mailHelper = mailHelper;
            this.reportBlobService = reportBlobService;
            this.connectWisePolicy = connectWisePolicy;
        }

        /// <summary>
        /// Every parameter has a default, so a task with no parameters runs as a plain report: no
        /// import, no skip rules, no tickets, and service level 80.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            try
            {
                this.taskManager.Write("Start MosMissingO365UserNotificationTask");

                var topTask = this.taskManager.TopTask;
                var testMode = topTask.GetBoolParameter(ScheduleTaskParamters.EntraIdMissedUsersReportTask.TestModeParameter, this.taskManager, false);
                var importUsers = topTask.GetBoolParameter(ScheduleTaskParamters.EntraIdMissedUsersReportTask.ImportUsersParameter, this.taskManager, false);
                // The value is passed unchanged to `ImportO365Users`, and only when users are
                // really imported.
                var serviceLevelId = topTask.GetIntParameter(ScheduleTaskParamters.EntraIdMissedUsersReportTask.ServiceLevelIdParameter, this.taskManager, 80);
                var excludeElevatedRoles = topTask.GetBoolParameter(ScheduleTaskParamters.EntraIdMissedUsersReportTask.ExcludeElevatedRolesParameter, this.taskManager, false);
                var excludeInsufficientLicenseQuota = topTask.GetBoolParameter(ScheduleTaskParamters.EntraIdMissedUsersReportTask.ExcludeInsufficientLicenseQuotaParameter, this.taskManager, false);
                var enableCreatingConnectWiseTickets = topTask.GetBoolParameter(ScheduleTaskParamters.EntraIdMissedUsersReportTask.EnableCreatingConnectWiseTicketsParameter, this.taskManager, false);

                this.taskManager.WriteParameter("testMode", testMode);
                this.taskManager.WriteParameter("importUsers", importUsers);
                this.taskManager.WriteParameter("serviceLevelId", serviceLevelId);
                this.taskManager.WriteParameter("excludeElevatedRoles", excludeElevatedRoles);
                this.taskManager.WriteParameter("excludeInsufficientLicenseQuota", excludeInsufficientLicenseQuota);
                this.taskManager.WriteParameter("enableCreatingConnectWiseTickets", enableCreatingConnectWiseTickets);

                await this.NotifyForMissingUsersAsync(testMode, importUsers, serviceLevelId, excludeElevatedRoles, excludeInsufficientLicenseQuota, enableCreatingConnectWiseTickets);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the scheduler sees it, and the "End" line is not
                // written in that case.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and swallowed, so the task still writes its "End"
                // line and completes normally.
                this.taskManager.WriteError(ex);
            }

            this.taskManager.Write("End MosMissingO365UserNotificationTask");
        }

        /// <summary>
        /// Builds one sheet per tuple, with organizations sorted by name. When `orgId` is given,
        /// rows are limited to that organization and no organization header rows are written. A
        /// sheet whose rows all filter out is dropped because `GenerateExcelReportData` returns
        /// null for it. For example, with `orgId` 5 and no AD entry for organization 5, only the
        /// EntraID sheet remains.
        /// </summary>
        private IEnumerable<ExcelSheetReportData> GenerateReportData(
            List<Tuple<string, List<InactiveOrganizationUsers>>> reportData, int? orgId = null)
        {
            var excelReportData = new List<ExcelSheetReportData>();

            foreach (var reportTuple in reportData)
            {
                string sheetName = reportTuple.Item1;
                var inactiveOrganizationUsers = reportTuple.Item2.OrderBy(u => u.OrganizationName).ToList();

                if (orgId.HasValue)
                {
                    inactiveOrganizationUsers = inactiveOrganizationUsers.Where(u => u.OrganizationId == orgId.Value).ToList();
                }

                // Header rows make sense only when several organizations share a sheet.
                bool groupedByOrg = !orgId.HasValue;
                var columns = GenerateExcelReportData(inactiveOrganizationUsers, groupedByOrg, sheetName);
                if (columns != null)
                {
                    excelReportData.Add(new ExcelSheetReportData { Name = sheetName, Columns = columns });
                }
            }

            return excelReportData;
        }

        /// <summary>
        /// Builds parallel columns in which index i of every column is one spreadsheet row, so each
        /// add must go to every column the sheet returns. The AD sheet fills and returns only the
        /// name and UPN columns. The EntraID sheet fills all eight columns.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(
              IList<InactiveOrganizationUsers> orgUsersList, bool groupedByOrg, string sheetName)
        {
            var displayNameColumn = new ExcelSheetColumn { Name = DisplayNameColumn, Width = 30, Values = new List<string>() };
            var upnColumn = new ExcelSheetColumn { Name = UserPrincipalNameColumn, Width = 30, Values = new List<string>() };
            var countryColumn = new ExcelSheetColumn { Name = CountryColumn, Width = 20, Values = new List<string>() };
            var licensesColumn = new ExcelSheetColumn { Name = LicensesColumn, Width = 60, Values = new List<string>() };
            var rolesColumn = new ExcelSheetColumn { Name = "Roles", Width = 60, Values = new List<string>() };
            var importStatusColumn = new ExcelSheetColumn { Name = "Import Status", Width = 30, Values = new List<string>() };
            var ticketColumn = new ExcelSheetColumn { Name = "ConnectWise – Ticket Number", Width = 18, Values = new List<string>() };
            var ticketStatusColumn = new ExcelSheetColumn { Name = "ConnectWise – Ticket Status", Width = 24, Values = new List<string>() };

            foreach (var orgUser in orgUsersList)
            {
                // An organization with no users adds no rows at all, not even its header row.
                var orgUsers = orgUser.InactiveUsers.OrderBy(item => item.DisplayName).ToList();
                if (orgUsers.Any())
                {
                    if (groupedByOrg)
                    {
                        // The header row puts the organization name, behind the bold marker, in
                        // the first column. The other columns get blanks to keep the rows aligned.
                        // The one exception is the import status column, which shows the
                        // organization-level status set from the error codes of a failed import.
                        displayNameColumn.Values.Add(ExcelReportGenerator.Bold + orgUser.OrganizationName);
                        upnColumn.Values.Add(string.Empty);

                        if (sheetName == MissingAADUsersSheet)
                        {
                            countryColumn.Values.Add(string.Empty);
                            licensesColumn.Values.Add(string.Empty);
                            rolesColumn.Values.Add(string.Empty);
                            importStatusColumn.Values.Add(orgUser.ImportStatus ?? string.Empty);
                            ticketColumn.Values.Add(string.Empty);
                            ticketStatusColumn.Values.Add(string.Empty);
                        }
                    }

                    // Both the name and UPN columns come from the same sorted list, so their rows
                    // stay in step.
                    displayNameColumn.Values.AddRange(orgUsers.Select(u => u.DisplayName));
                    upnColumn.Values.AddRange(orgUsers.Select(u => u.UserPrincipalName));
                    if (sheetName == MissingAADUsersSheet)
                    {
                        countryColumn.Values.AddRange(orgUsers.Select(u => u.Country));
                        // The Licenses column shows the raw `Notes` text, the same string
                        // `ParseOfferIdsFromNotes` reads for quota checks.
                        licensesColumn.Values.AddRange(orgUsers.Select(u => u.Notes));
                        rolesColumn.Values.AddRange(orgUsers.Select(u => u.Roles));
                        importStatusColumn.Values.AddRange(orgUsers.Select(u => u.ImportStatus ?? string.Empty));
                        ticketColumn.Values.AddRange(orgUsers.Select(u => u.ConnectWiseMissingO365UserTicketNumber ?? string.Empty));
                        ticketStatusColumn.Values.AddRange(orgUsers.Select(u => u.ConnectWiseMissingO365UserTicketStatus ?? string.Empty));
                    }
                }
            }

            // Null tells `GenerateReportData` to leave the sheet out of the workbook.
            if (!displayNameColumn.Values.Any()) return null;

            return sheetName == MissingAADUsersSheet
                ? new List<ExcelSheetColumn> { displayNameColumn, upnColumn, countryColumn, licensesColumn, rolesColumn, importStatusColumn, ticketColumn, ticketStatusColumn }
                : new List<ExcelSheetColumn> { displayNameColumn, upnColumn };
        }

        /// <summary>
        /// Works in two phases. The first works on `GetMissingO365Users(true)`, mutating it through
        /// the processing steps before mailing one report for all organizations. The second
        /// re-fetches both lists with `false` and mails each tenant its own report. Statuses, roles
        /// and ticket fields set in the first phase appear in the admin report; the tenant phase
        /// uses whatever the second fetch returns.
        /// </summary>
        private async Task NotifyForMissingUsersAsync(bool testMode, bool importUsers, int serviceLevelId,
        bool excludeElevatedRoles, bool excludeInsufficientLicenseQuota, bool enableCreatingConnectWiseTickets)
        {
            // The task's effective user supplies the mail format (`HtmlMail`), the templates, the
            // mail CSS settings, and the id used for report uploads.
            var user = this.userController.Value.GetUser(this.taskManager.TopTask.EffectiveUserId);
            var isHtml = user.HtmlMail;
            var missingO365Users = this.office365SyncController.Value.GetMissingO365Users(true);

            // Must run before the elevated-role check, which reads `Roles`.
            this.AddUsersRoles(missingO365Users);

            if (importUsers)
            {
                foreach (var orgUsers in missingO365Users)
                {
                    // The status set here is non-empty, so the elevated-role, quota, import and
                    // test-mode steps all pass these users by. The ticket step still picks them up
                    // because the status starts with "Skipped".
                    if (this.organizationController.Value.GetOrganizationO365Settings(orgUsers.OrganizationId).DisableMissingUsersAutoImport)
                    {
                        foreach (var userExtra in orgUsers.InactiveUsers)
                            userExtra.ImportStatus = "Skipped — auto-import disabled for tenant";
                    }
                }
                if (excludeElevatedRoles)
                {
                    foreach (var orgUsers in missingO365Users)
                    {
                        foreach (var userExtra in orgUsers.InactiveUsers)
                        {
                            // A user is skipped only when it has no status yet and a non-empty
                            // role text other than exactly "User". For example, Roles =
                            // "ExchangeAdministrator" is skipped. A user whose role lookup failed
                            // has an empty role text and stays eligible.
                            if (string.IsNullOrEmpty(userExtra.ImportStatus) && !string.IsNullOrEmpty(userExtra.Roles) && userExtra.Roles != "User")
                            {
                                userExtra.ImportStatus = "Skipped (Elevated Role)";
                            }
                        }
                    }
                }

                // Runs after the other skip rules, so users skipped there do not use up license
                // quota in the pre-check.
                if (excludeInsufficientLicenseQuota)
                {
                    this.PreCheckLicenseQuotas(missingO365Users);
                }
            }

            // Test mode wins when both flags are set: nothing is imported, and every user still
            // unmarked is labelled as one that would be imported.
            if (testMode)
            {
                foreach (var orgUsers in missingO365Users)
                {
                    foreach (var userExtra in orgUsers.InactiveUsers)
                    {
                        if (string.IsNullOrEmpty(userExtra.ImportStatus))
                        {
                            userExtra.ImportStatus = UserWillBeImportedStatus;
                        }
                    }
                }
            }
            else if (importUsers)
            {
                // After this call no user in the list has an empty status, because
                // `ImportMissedAadUsers` marks every remaining user "Imported".
                this.ImportMissedAadUsers(missingO365Users, serviceLevelId);
            }

            // Runs after import or test marking. Only users with an empty status, or one starting
            // with "Skipped", are ticketed. After a real import that leaves only skipped users; in
            // test mode, users marked "Will be imported" get no ticket.
            if (enableCreatingConnectWiseTickets)
            {
                this.ProcessConnectWiseTickets(missingO365Users);
            }

            // The AD list is fetched only here and goes through none of the processing steps
            // above.
            var missingADUsers = this.office365SyncController.Value.GetMissingADUsers(true);

            // The template is loaded even when nothing is missing; in that case no admin mail is
            // sent.
            var mailTemplate = this.userController.Value.GetMailTemplate(user.UserId, TalleRex.EnterpriseServer.Base.MailTemplate.MailTemplates.MISSING_O365USERS_ADMIN_NOTIFICATION_LETTER);
            string from = mailTemplate.From;
            string bcc = mailTemplate.CC;
            string subject = mailTemplate.Subject;
            string body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
            var priority = mailTemplate.Priority;

            // The admin mail goes out only when at least one of the two lists has an entry.
            if (missingO365Users.Count > 0 || missingADUsers.Count > 0)
            {
                var model = MissingO365UserAdminNotificationLetterExtension.GetModel(user, missingO365Users, missingADUsers);
                var hashtable = StatementModelExtension.GetTemplateHashtable(model, this.userController.Value, this.organizationController.Value);
                subject = this.packageController.Value.EvaluateTemplate(subject, hashtable);
                body = this.packageController.Value.EvaluateTemplate(body, hashtable);

                // The parameter holds ';'-separated addresses, and each entry is trimmed and gets
                // its own message; a missing or empty value sends no admin mail and uploads no
                // report.
                var adminNotiEmail = this.taskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");

                if (!string.IsNullOrEmpty(adminNotiEmail?.ToString()))
                {
                    var to = adminNotiEmail.ToString()?.Split(';').Select(m => m.Trim()).ToArray();
                    var reportData = new List<Tuple<string, List<InactiveOrganizationUsers>>>
                    {
                        new Tuple<string, List<InactiveOrganizationUsers>>(MissingADUsersSheet, missingADUsers),
                        new Tuple<string, List<InactiveOrganizationUsers>>(MissingAADUsersSheet, missingO365Users),
                    };
                    // No `orgId` is given, so all organizations appear together, each under its
                    // own header row.
                    var reportGenerator = new ExcelReportGenerator(GenerateReportData(reportData));

                    // One generated stream serves both the upload and the attachment of every
                    // message below.
                    using var stream = reportGenerator.Generate();
                    await ReportBlobUploadHelper.TryUploadAsync(
                        this.reportBlobService.Value, user.UserId, stream, "mos-missing-o365-user", "mos-missing-o365-user-admin");

                    // Sends one message per address, each with its own `Attachment` wrapping that
                    // same stream.
                    foreach (var t in to)
                    {
                        this.taskManager.WriteParameter("to", t);
                        this.taskManager.WriteParameter("subject", subject);
                        var attachments = new[] { new global::System.Net.Mail.Attachment(stream, ReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") };
                        this.mailHelper.Value.SendMessage(from, t, bcc, subject, body,
                            this.userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                            priority, isHtml, attachments, mailTemplate.AipLabelId);
                    }
                }
            }

            // The raw subject and body of the tenant template are kept in `subjectTemplate` and
            // `bodyTemplate`, because `subject` and `body` are overwritten for each tenant.
            mailTemplate = this.userController.Value.GetMailTemplate(user.UserId, TalleRex.EnterpriseServer.Base.MailTemplate.MailTemplates.MISSING_O365USERS_NOTIFICATION_LETTER);
            from = mailTemplate.From;
            bcc = mailTemplate.CC;
            subject = mailTemplate.Subject;
            body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
            priority = mailTemplate.Priority;
            var subjectTemplate = subject;
            var bodyTemplate = body;

            // Re-fetched with `false`; these lists drive both the tenant loop and the per-tenant
            // report rows.
            missingO365Users = this.office365SyncController.Value.GetMissingO365Users(false);
            missingADUsers = this.office365SyncController.Value.GetMissingADUsers(false);
            // Visits each organization in the O365 list, plus each AD-list organization whose id
            // has no O365 entry. For example, O365 organizations {1, 2} and AD organizations {2,
            // 3} give 1 and 2 from the O365 list and 3 from the AD list.
            var users = missingO365Users.Union(missingADUsers.Where(mu1 => missingO365Users.All(mu2 => mu1.OrganizationId != mu2.OrganizationId)));
            foreach (var orgUsers in users)
            {
                // Called before each tenant is processed.
                this.taskManager.InterruptionPoint();
                // The model gets the current organization's entry along with both full lists.
                var model = MissingO365UserNotificationLetterExtension.GetModel(user, orgUsers, missingO365Users, missingADUsers);
                var hashtable = StatementModelExtension.GetTemplateHashtable(model, this.userController.Value, this.organizationController.Value);
                subject = this.packageController.Value.EvaluateTemplate(subjectTemplate, hashtable);
                body = this.packageController.Value.EvaluateTemplate(bodyTemplate, hashtable);

                // The tenant's address list is ';'-separated as well. A missing value, or one empty
                // after trimming, means the tenant gets no mail, and no report is uploaded for it.
                var to = orgUsers.MailTo?.Trim();
                if (!string.IsNullOrEmpty(to))
                {
                    var reportData = new List<Tuple<string, List<InactiveOrganizationUsers>>>
                    {
                        new Tuple<string, List<InactiveOrganizationUsers>>(MissingADUsersSheet, missingADUsers),
                        new Tuple<string, List<InactiveOrganizationUsers>>(MissingAADUsersSheet, missingO365Users),
                    };
                    // Both full lists are passed in, and the `orgId` filter keeps only this
                    // tenant's rows from each.
                    var reportGenerator = new ExcelReportGenerator(GenerateReportData(reportData, orgUsers.OrganizationId));
                    // Turned into a byte array so the upload and each message can use their own
                    // copy (`new MemoryStream(attachedFileData)`).
                    var attachedFileData = reportGenerator.Generate().ToArray();

                    await ReportBlobUploadHelper.TryUploadAsync(
                        this.reportBlobService.Value, user.UserId, attachedFileData, "mos-missing-o365-user", orgUsers.OrganizationId, orgUsers.OrganizationName, "mos-missing-o365-user");

                    Array.ForEach(to.Split(';').Select(m => m.Trim()).ToArray(), t =>
                    {
                        this.taskManager.WriteParameter("to", t);
                        this.taskManager.WriteParameter("subject", subject);
                        var attachments = new[] { new global::System.Net.Mail.Attachment(new MemoryStream(attachedFileData), ReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") };
                        this.mailHelper.Value.SendMessage(from, t, bcc, subject, body,
                            this.userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                            priority, isHtml, attachments, mailTemplate.AipLabelId);
                    });
                }
            }
        }

        /// <summary>
        /// Fills `Roles` for every missing user. It asks for the organization's licenses for each
        /// user. An empty license array means the role flags from `GetUserO365Roles` are turned
        /// into text. Otherwise the role-assignment display names are joined with ", ". A failure
        /// for one user is logged, and that user's roles are set to empty without stopping the
        /// loop.
        /// </summary>
        private void AddUsersRoles(List<InactiveOrganizationUsers> missingO365Users)
        {
            foreach (var missedO365UsersPerOrg in missingO365Users)
            {
                foreach (var userExtra in missedO365UsersPerOrg.InactiveUsers)
                {
                    try
                    {
                        var licenses = this.microsoftOnlineServicesController.GetEntraIdOffice365Licenses(
                            missedO365UsersPerOrg.OrganizationId, true, true);

                        if (licenses.Length == 0)
                        {
                            var roles = this.microsoftOnlineServicesController.GetUserO365Roles(
                                missedO365UsersPerOrg.OrganizationId, userExtra.UserPrincipalName, userExtra.AzureObjectId);
                            // See `GetUserRoles` for how the flags become text such as "User" or
                            // "BillingAdministrator, ExchangeAdministrator".
                            userExtra.Roles = GetUserRoles(roles);
                        }
                        else
                        {
                            var roleAssignments = this.microsoftOnlineServicesController
                                .GetRoleAssignmentInstances(missedO365UsersPerOrg.OrganizationId, userExtra.AzureObjectId);

                            // A user with no assignments gets an empty string, which the
                            // elevated-role rule treats as not elevated.
                            userExtra.Roles = string.Join(", ", roleAssignments.Select(a => a.RoleDisplayName));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.taskManager.WriteError(
                            ex,
                            $"Failed to get roles for user '{userExtra.UserPrincipalName}' " +
                            $"in org '{missedO365UsersPerOrg.OrganizationName}'");
                        // An empty role text keeps this user eligible under the elevated-role
                        // rule.
                        userExtra.Roles = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Simulates license consumption per organization before import. Statistics are fetched
        /// once per organization, and each offer's remaining count is cached on first use. Unmarked
        /// users are then checked in list order. A user passes only if every offer it needs has a
        /// positive remaining count, and a passing user then takes one unit of each. For example,
        /// allocated 5 and used 3 leaves 2, so of three users needing that offer, the first two
        /// pass and the third is skipped. A failure is logged for the organization, and statuses
        /// set before it are kept.
        /// </summary>
        private void PreCheckLicenseQuotas(List<InactiveOrganizationUsers> missingO365Users)
        {
            foreach (var orgUsers in missingO365Users)
            {
                try
                {
                    var orgStats = this.organizationController.Value.OrganizationStatisticsSelectively(
                        orgUsers.OrganizationId, false, true);

                    // Keys are case-insensitive, so offer ids that differ only in letter case
                    // share one count.
                    var remainingByOffer = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

                    var eligibleUsers = orgUsers.InactiveUsers
                        .Where(u => string.IsNullOrEmpty(u.ImportStatus));

                    foreach (var user in eligibleUsers)
                    {
                        var offerIds = ParseOfferIdsFromNotes(user.Notes);
                        // Users without parseable offer ids, including those whose `Notes` is
                        // "Unlicensed", are neither checked nor skipped.
                        if (offerIds.Count == 0) continue;

                        // Check every subscription the user needs — not just the first
                        bool allHaveLicenses = true;
                        foreach (var offerId in offerIds)
                        {
                            if (!remainingByOffer.ContainsKey(offerId))
                            {
                                var quota = this.microsoftOnlineServicesController.GetOfferQuota(orgStats, offerId);
                                if (quota == null)
                                {
                                    // No quota record for the offer is treated as unlimited, and
                                    // `int.MaxValue` serves as the unlimited marker.
                                    remainingByOffer[offerId] = int.MaxValue;
                                }
                                else if (quota.QuotaAllocatedValue == -1)
                                {
                                    // An allocated value of -1 also counts as unlimited.
                                    remainingByOffer[offerId] = int.MaxValue;
                                }
                                else
                                {
                                    // The result can be zero or negative when usage has reached or
                                    // passed the allocation; both fail the check below.
                                    remainingByOffer[offerId] = quota.QuotaAllocatedValue - quota.QuotaUsedValue;
                                }
                            }

                            // The check stops at the first offer that has run out.
                            if (remainingByOffer[offerId] <= 0)
                            {
                                allHaveLicenses = false;
                                break;
                            }
                        }

                        if (!allHaveLicenses)
                        {
                            // A skipped user takes no units, so later users can still get licenses
                            // the skipped user would have used.
                            user.ImportStatus = "Skipped (No Available License Quota)";
                            continue;
                        }

                        // Decrement all required subscriptions
                        foreach (var offerId in offerIds)
                        {
                            // Every offer id was cached by the loop above, so the lookup always
                            // succeeds. Unlimited offers keep `int.MaxValue` and are never
                            // decremented.
                            if (remainingByOffer.TryGetValue(offerId, out int current)
                                && current != int.MaxValue)
                            {
                                remainingByOffer[offerId] = current - 1;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.taskManager.WriteError(ex,
                        $"Failed to check license quotas for org '{orgUsers.OrganizationName}'");
                }
            }
        }

        /// <summary>
        /// Reads offer ids from `Notes` as ';'-separated entries. For example, "Plan A offerX; Plan
        /// B offerY" gives ["offerX", "offerY"]. Duplicates are kept, so an offer listed twice is
        /// checked twice and takes two units.
        /// </summary>
        private static List<string> ParseOfferIdsFromNotes(string notes)
        {
            // Only the exact text "Unlicensed" is treated this way; any other text is parsed.
            if (string.IsNullOrEmpty(notes) || notes == "Unlicensed")
                return new List<string>();

            var result = new List<string>();
            var parts = notes.Split(';', StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                var trimmed = part.Trim();
                if (string.IsNullOrEmpty(trimmed)) continue;

                // The offer id is the last space-separated token
                var tokens = trimmed.Split(' ');
                // An entry without spaces gives the whole entry as its offer id.
                var offerId = tokens[tokens.Length - 1];
                if (!string.IsNullOrEmpty(offerId))
                {
                    result.Add(offerId);
                }
            }
            return result;
        }

        /// <summary>
        /// Imports each organization's unmarked users as one batch. If the user quota check for
        /// that count fails, those users are marked "Quota exceeded" and the organization is passed
        /// over. If the import reports failure, the organization gets a status from the error
        /// codes, and each user gets its own message or falls back to that status. The loop at the
        /// end runs after the try/catch whether the import returned, failed or threw. It marks
        /// every user still without a status as "Imported".
        /// </summary>
        private void ImportMissedAadUsers(List<InactiveOrganizationUsers> missingO365Users, int serviceLevelId)
        {
            foreach (var orgUsers in missingO365Users)
            {
                try
                {
                    var exchangeAccountList = orgUsers.InactiveUsers
                        .Where(u => string.IsNullOrEmpty(u.ImportStatus))
                        .Select(u => new ExchangeAccount
                        {
                            DisplayName = u.DisplayName,
                            UserPrincipalName = u.UserPrincipalName,
                            AzureObjectId = u.AzureObjectId
                        }).ToList();

                    // The count covers only users not already skipped by the earlier rules.
                    if (!this.microsoftOnlineServicesController.CheckO365UserQuota(orgUsers.OrganizationId, exchangeAccountList.Count))
                    {
                        foreach (var userExtra in orgUsers.InactiveUsers.Where(u => string.IsNullOrEmpty(u.ImportStatus)))
                        {
                            userExtra.ImportStatus = "Quota exceeded";
                        }
                        continue;
                    }

                    // The effective user is loaded again for every organization and passed to the
                    // import.
                    var result = this.microsoftOnlineServicesController.ImportO365Users(
                        orgUsers.OrganizationId, exchangeAccountList, 0, serviceLevelId, this.userController.Value.GetUser(this.taskManager.TopTask.EffectiveUserId), false);

                    if (!result.IsSuccess)
                    {
                        // This status appears in the organization header row of the admin report
                        // and is the per-user fallback below.
                        orgUsers.ImportStatus = string.Join(", ", result.ErrorCodes);

                        foreach (var userExtra in orgUsers.InactiveUsers)
                        {
                            if (string.IsNullOrEmpty(userExtra.ImportStatus))
                            {
                                // Matches a message containing `User '<upn>'` for this user,
                                // through `ContainsCI`.
                                var message = result.InfoMessages.FirstOrDefault(m =>
                                    m.ContainsCI($"User '{userExtra.UserPrincipalName}'"));
                                if (message != null)
                                {
                                    // Keeps the text after the last '|'. For example, "a | User
                                    // 'x' | Already exists" gives "Already exists"; a message
                                    // without '|' is kept whole, trimmed.
                                    userExtra.ImportStatus = message.Split('|')[^1].Trim();
                                }
                                else if (!string.IsNullOrEmpty(orgUsers.ImportStatus))
                                {
                                    // A user with neither a message nor an organization status
                                    // stays empty here and becomes "Imported" below.
                                    userExtra.ImportStatus = orgUsers.ImportStatus;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.taskManager.WriteError(ex, $"Failed to import users in org '{orgUsers.OrganizationName}'");
                }

                foreach (var userExtra in orgUsers.InactiveUsers)
                {
                    if (string.IsNullOrEmpty(userExtra.ImportStatus))
                    {
                        userExtra.ImportStatus = "Imported";
                    }
                }
            }
        }

        /// <summary>
        /// Creates, closes and reports ConnectWise tickets for missing users. The policy is loaded
        /// once, and the whole step is skipped if loading fails, the policy is null, integration is
        /// off, or no board name is set. Each organization is handled on its own, so a failure is
        /// logged and the loop moves on to the next organization.
        /// </summary>
        private void ProcessConnectWiseTickets(List<InactiveOrganizationUsers> missingO365Users)
        {
            TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWisePolicySettingsModel effectivePolicy;
            try
            {
                effectivePolicy = this.connectWisePolicy.GetSettings();
            }
            catch (Exception ex)
            {
                this.taskManager.WriteError(ex, "Failed to load ConnectWise policy. Skipping ticket creation.");
                return;
            }

            if (effectivePolicy == null || !effectivePolicy.IntegrationEnabled)
            {
                this.taskManager.Write("ConnectWise integration is disabled. Skipping ticket creation.");
                return;
            }

            if (string.IsNullOrWhiteSpace(effectivePolicy.TicketMissingO365UsersBoardName))
            {
                this.taskManager.Write("Missing O365 Users Ticket Settings are not configured. Skipping ticket creation.");
                return;
            }

            foreach (var orgUsers in missingO365Users)
            {
                this.taskManager.InterruptionPoint();
                try
                {
                    var orgGeneralSettings = this.organizationController.Value.GetOrganizationGeneralSettings(orgUsers.OrganizationId);

                    // A per-organization opt-out; when the settings are null, tickets are still
                    // processed.
                    if (orgGeneralSettings != null && orgGeneralSettings.DisableTicketAutoCreationForMissingO365Users)
                    {
                        this.taskManager.Write("CW ticket auto-creation is disabled for org '" + orgUsers.OrganizationName + "'. Skipping.");
                        continue;
                    }

                    // The returned dictionary, keyed by Azure object id, provides live ticket
                    // statuses for the fields filled below.
                    var liveStatusByAzureObjectId = this.microsoftOnlineServicesController
                        .SyncBackClosedMissingO365UserTickets(orgUsers.OrganizationId, effectivePolicy);

                    // This set holds the users who still qualify in this run; any open ticket for
                    // an id outside it is closed below.
                    var stillMissingAzureObjectIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                    foreach (var userExtra in orgUsers.InactiveUsers)
                    {
                        // Users without an object id are never ticketed and never counted as still
                        // missing.
                        if (string.IsNullOrEmpty(userExtra.AzureObjectId))
                            continue;

                        // "Skipped (Elevated Role)" and the auto-import-disabled status qualify;
                        // "Imported", "Quota exceeded", "Will be imported" and import error
                        // messages do not.
                        if (string.IsNullOrEmpty(userExtra.ImportStatus) || userExtra.ImportStatus.StartsWith("Skipped", StringComparison.OrdinalIgnoreCase))
                        {
                            stillMissingAzureObjectIds.Add(userExtra.AzureObjectId);

                            // A null id leaves this user's ticket fields empty, so
                            // `PopulateExistingTicketStatus` may fill them from an open ticket.
                            int? ticketId = this.microsoftOnlineServicesController.CreateMissingO365UserTicket(
                                orgUsers.OrganizationId, userExtra, effectivePolicy);

                            if (ticketId.HasValue)
                            {
                                userExtra.ConnectWiseMissingO365UserTicketNumber = ticketId.Value.ToString(CultureInfo.InvariantCulture);
                                // Uses the live status name when there is one; otherwise the
                                // policy's default status name, or empty.
                                if (liveStatusByAzureObjectId.TryGetValue(userExtra.AzureObjectId, out var ticket) && ticket?.Status?.Name != null)
                                    userExtra.ConnectWiseMissingO365UserTicketStatus = ticket.Status.Name;
                                else
                                    userExtra.ConnectWiseMissingO365UserTicketStatus = effectivePolicy.TicketMissingO365UsersStatusName ?? string.Empty;
                            }
                        }
                    }

                    // Close any open tickets for users no longer missing
                    foreach (var ticket in this.microsoftOnlineServicesController.GetOpenMissingO365UserTickets(orgUsers.OrganizationId))
                    {
                        // Closes tickets whose users were imported, got another status, or no
                        // longer appear in this organization's list.
                        if (!stillMissingAzureObjectIds.Contains(ticket.AzureObjectId))
                        {
                            this.microsoftOnlineServicesController.CloseMissingO365UserTicket(
                                orgUsers.OrganizationId, ticket.AzureObjectId, effectivePolicy);
                        }
                    }

                    // Runs after the closing pass, for users that still have no ticket number.
                    this.PopulateExistingTicketStatus(orgUsers, liveStatusByAzureObjectId, effectivePolicy);
                }
                catch (Exception ex)
                {
                    this.taskManager.WriteError(ex, $"Failed to process CW tickets for org '{orgUsers.OrganizationName}'.");
                }
            }
        }

        /// <summary>
        /// For each user with an object id but no ticket number yet, copies the number of its open
        /// ticket, if any. The status comes from the live ticket name, else the policy's default
        /// status name, else empty.
        /// </summary>
        private void PopulateExistingTicketStatus(
            InactiveOrganizationUsers orgUsers,
            Dictionary<string, TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiTicket> liveStatusByAzureObjectId,
            TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWisePolicySettingsModel policy)
        {
            foreach (var userExtra in orgUsers.InactiveUsers)
            {
                if (!string.IsNullOrEmpty(userExtra.ConnectWiseMissingO365UserTicketNumber))
                    continue;

                if (string.IsNullOrEmpty(userExtra.AzureObjectId))
                    continue;

                var existing = this.microsoftOnlineServicesController.GetOpenMissingO365UserTicket(orgUsers.OrganizationId, userExtra.AzureObjectId);
                if (existing != null)
                {
                    userExtra.ConnectWiseMissingO365UserTicketNumber = existing.TicketId.ToString(CultureInfo.InvariantCulture);
                    if (liveStatusByAzureObjectId.TryGetValue(userExtra.AzureObjectId, out var ticket) && ticket?.Status?.Name != null)
                        userExtra.ConnectWiseMissingO365UserTicketStatus = ticket.Status.Name;
                    else
                        userExtra.ConnectWiseMissingO365UserTicketStatus = policy.TicketMissingO365UsersStatusName ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// A set User flag wins over everything else, then GlobalAdministrator. Otherwise the six
        /// admin flags are listed in a fixed order. For example, Billing plus Exchange gives
        /// "BillingAdministrator, ExchangeAdministrator", and no matching flag gives an empty
        /// string.
        /// </summary>
        private static string GetUserRoles(O365UserRoles roles)
        {
            if (roles.HasFlag(O365UserRoles.User))
                return "User";
            if (roles.HasFlag(O365UserRoles.GlobalAdministrator))
                return "GlobalAdministrator";

            string result = string.Empty;
            if (roles.HasFlag(O365UserRoles.BillingAdministrator))
                result += "BillingAdministrator, ";
            if (roles.HasFlag(O365UserRoles.ExchangeAdministrator))
                result += "ExchangeAdministrator, ";
            if (roles.HasFlag(O365UserRoles.PasswordAdministrator))
                result += "PasswordAdministrator, ";
            if (roles.HasFlag(O365UserRoles.SharePointAdministrator))
                result += "SharePointAdministrator, ";
            if (roles.HasFlag(O365UserRoles.ServiceAdministrator))
                result += "ServiceAdministrator, ";
            if (roles.HasFlag(O365UserRoles.UserManagementAdministrator))
                result += "UserManagementAdministrator, ";

            // Removes the trailing ", " left after the last role name.
            return result.TrimEnd(',', ' ');
        }
    }
}
