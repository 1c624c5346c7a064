/*
 * Runs as a scheduled task that finds users in the task's package organizations whose last login
 * is older than the INACTIVITY_PERIOD parameter in days, builds Excel reports of them and emails
 * the reports. DoWorkAsync always sends one admin letter covering every organization to the
 * addresses in EMAIL_ADDRESSES_TO_NOTIFY. When the task's effective user is an Administrator, it
 * then sends one letter per organization to that organization's own recipients. GetInactiveUsers
 * gathers the data separately for each pass. For O365 accounts it first raises each user's
 * LastLoginTime to the latest of the stored value, the Exchange Online mailbox logon and the AAD
 * sign-in. Every generated report is handed to ReportBlobUploadHelper.TryUploadAsync before being
 * attached to the mail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class InactiveUserNotificationTask : SchedulerTask
{
    /// <summary>
    /// Used as the attachment file name for every message, in both the admin and the
    /// per-organization letters.
    /// </summary>
    private const string ReportName = "Report.xlsx";
    /// <summary>
    /// The Inactive sheet is always produced, while the Excluded sheet is added only when some
    /// listed user has ExcludedFromIUReport set.
    /// </summary>
    private const string InactiveSheet = "Inactive";
    private const string ExcludedSheet = "Excluded";
    /// <summary>
    /// The column header texts, in the left-to-right order set by the list that
    /// GenerateExcelReportData returns.
    /// </summary>
    private const string DisabledColumn = "Disabled";
    private const string DisplayNameColumn = "Display Name";
    private const string EmailColumn = "Email";
    private const string LastLoginColumn = "Last Login Date";
    private const string PswLastSetColumn = "Password Change Date";
    private const string HasMailboxColumn = "Has Mailbox";

    /// <summary>
    /// Each deferred dependency is reached through Value at the point of use, never stored as a
    /// resolved instance.
    /// </summary>
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;
    /// <summary>
    /// This is the only source of "now" for the inactivity cutoff in GetInactiveUsers.
    /// </summary>
    private readonly IClock _clock;
    private readonly Defer<Reports.IReportBlobService> _reportBlobService;

    public InactiveUserNotificationTask(Defer<IUserController> userController,
        Defer<IPackageController> packageController,
        ITaskManager taskManager,
        Defer<IOrganizationController> organizationController,
        Defer<IExchangeOnlineController> exchangeOnlineController,
        Defer<IMailHelper> mailHelper,
        IClock clock,
        Defer<Reports.IReportBlobService> reportBlobService)
    {
        _taskManager = taskManager;
        _mailHelper = mailHelper;
        _clock = clock;
        _userController = userController;
        _packageController = packageController;
        _organizationController = organizationController;
        _exchangeOnlineController = exchangeOnlineController;
        _reportBlobService = reportBlobService;
    }

    /// <summary>
    /// This is the scheduler entry point, and it runs the whole notification flow once per
    /// invocation.
    /// </summary>
    public override async Task DoWorkAsync()
    {
        await NotifyForInactiveUsersAsync();
    }

    /// <summary>
    /// Any login at or before 1 Jan 1950, such as DateTime.MinValue, is shown as "Never". Other
    /// logins are formatted with the current culture's default format.
    /// </summary>
    private string PrepareLastLoginView(DateTime lastLogin)
    {
        return lastLogin > new DateTime(1950, 1, 1) ? lastLogin.ToString() : "Never";
    }

    private string PreparePwdLastSetView(DateTime pwdLastSet)
    {
        // Only an exact default DateTime becomes "Never", unlike the 1950 threshold used for last
        // login.
        return pwdLastSet != default ? pwdLastSet.ToString() : "Never";
    }

    private string PrepareDisabledView(bool disabled)
    {
        return disabled ? "Yes" : "No";
    }

    /// <summary>
    /// Mailbox and Room accounts count as having a mailbox, and every other account type shows
    /// "No".
    /// </summary>
    private string PrepareHasMailboxView(ExchangeAccountType accountType)
    {
        return accountType == ExchangeAccountType.Mailbox || accountType == ExchangeAccountType.Room ? "Yes" : "No";
    }

    /// <summary>
    /// When orgId is null, the report spans all organizations with an organization header row
    /// before each group. When orgId is given, only that organization's users are listed, with no
    /// header rows.
    /// </summary>
    private IEnumerable<ExcelSheetReportData> GenerateReportData(IList<InactiveOrganizationUsers> orgUsersList,
        int? orgId = null)
    {
        // Sorting by organization name here makes the grouped admin report list organizations
        // alphabetically.
        var orgUsersListOrdered = orgUsersList.OrderBy(u => u.OrganizationName).ToList();

        if (orgId.HasValue)
        {
            orgUsersListOrdered = orgUsersListOrdered.Where(u => u.OrganizationId == orgId.Value).ToList();
        }

        // Header rows would be redundant in a single-organization report, so grouping is on only
        // for the all-organizations case.
        var groupedByOrg = orgId == null;
        var reportDataIncluded = GenerateExcelReportData(orgUsersListOrdered, false, groupedByOrg);
        var reportDataExcluded = GenerateExcelReportData(orgUsersListOrdered, true, groupedByOrg);

        var excelSheets = new List<ExcelSheetReportData>
        {
            new()
            {
                Name = InactiveSheet,
                Columns = reportDataIncluded
            }
        };

        if (reportDataExcluded != null)
        {
            excelSheets.Add(new ExcelSheetReportData
            {
                Name = ExcludedSheet,
                Columns = reportDataExcluded
            });
        }

        return excelSheets;
    }

    /// <summary>
    /// Builds six parallel columns in which the same index across all columns forms one spreadsheet
    /// row, so every step must add to all six columns equally. Returns null when no organization
    /// contributes a row. Example, grouped: organization A has two users matching excludedUsers and
    /// organization B has none. Each column then holds three values: A's header row, then A's two
    /// users sorted by display name. B adds nothing.
    /// </summary>
    private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(IList<InactiveOrganizationUsers> orgUsersList,
        bool excludedUsers, bool groupedByOrg)
    {
        var reportDataDisabled = new ExcelSheetColumn
        {
            Name = DisabledColumn,
            Width = 25,
            Values = new List<string>()
        };
        var reportDataDisplayName = new ExcelSheetColumn
        {
            Name = DisplayNameColumn,
            Width = 30,
            Values = new List<string>()
        };
        var reportDataEmail = new ExcelSheetColumn
        {
            Name = EmailColumn,
            Width = 40,
            Values = new List<string>()
        };
        var reportDataLastLogin = new ExcelSheetColumn
        {
            Name = LastLoginColumn,
            Width = 20,
            Values = new List<string>()
        };
        var reportDataPassChangedLastTime = new ExcelSheetColumn
        {
            Name = PswLastSetColumn,
            Width = 20,
            Values = new List<string>()
        };
        var reportDataHasMailbox = new ExcelSheetColumn
        {
            Name = HasMailboxColumn,
            Width = 10,
            Values = new List<string>()
        };

        foreach (InactiveOrganizationUsers org in orgUsersList)
        {
            // Keeps only users whose ExcludedFromIUReport flag equals the requested sheet kind, so
            // one call feeds the Inactive sheet and the other feeds the Excluded sheet.
            IOrderedEnumerable<OrganizationUserExtra> inactiveUsersFiltered = org.InactiveUsers
                .Where(u => u.ExcludedFromIUReport == excludedUsers).OrderBy(item => item.DisplayName);

            // An organization with no matching users gets no header row either, so empty groups
            // never appear.
            if (!inactiveUsersFiltered.Any())
            {
                continue;
            }

            // The header row puts the organization name in the first column and empty strings in
            // the rest, which keeps all six columns the same length.
            if (groupedByOrg)
            {
                reportDataDisabled.Values.Add(org.OrganizationName);
                reportDataDisplayName.Values.Add(string.Empty);
                reportDataEmail.Values.Add(string.Empty);
                reportDataLastLogin.Values.Add(string.Empty);
                reportDataPassChangedLastTime.Values.Add(string.Empty);
                reportDataHasMailbox.Values.Add(string.Empty);
            }

            reportDataDisabled.Values.AddRange(
                inactiveUsersFiltered.Select(u => PrepareDisabledView(u.Disabled)));
            reportDataDisplayName.Values.AddRange(inactiveUsersFiltered.Select(u => u.DisplayName));
            reportDataEmail.Values.AddRange(inactiveUsersFiltered.Select(u => u.PrimaryEmailAddress));
            reportDataLastLogin.Values.AddRange(
                inactiveUsersFiltered.Select(u => PrepareLastLoginView(u.LastLoginTime)));
            reportDataPassChangedLastTime.Values.AddRange(inactiveUsersFiltered.Select(
                u => PreparePwdLastSetView(u.PasswordLastSet)));
            reportDataHasMailbox.Values.AddRange(
                inactiveUsersFiltered.Select(
                    u => PrepareHasMailboxView(u.AccountType)));
        }

        // The Disabled column receives a value for every row, headers included, so an empty
        // Disabled column means the sheet has no rows at all.
        return !reportDataDisabled.Values.Any()
            ? null
            :
            [
                reportDataDisabled, reportDataDisplayName, reportDataEmail, reportDataLastLogin,
                reportDataPassChangedLastTime, reportDataHasMailbox
            ];
    }

    /// <summary>
    /// The admin letter is always attempted first. Customer letters follow only for the
    /// Administrator role, and each step catches and logs its own errors, so a failure in one does
    /// not stop the other.
    /// </summary>
    private async Task NotifyForInactiveUsersAsync()
    {
        UserInfoInternal user = _userController.Value.GetUser(_taskManager.TopTask.EffectiveUserId);

        // The parameter defaults to an empty string, and in that case the admin letter is built
        // but never sent.
        string emailToNotify =
            ScheduleTaskParametersHelper.GetStringParameter(_taskManager.TopTask, "EMAIL_ADDRESSES_TO_NOTIFY",
                _taskManager, "");

        await NotifyForPackageOwnerAsync(user, emailToNotify);

        if (user.Role == UserRole.Administrator)
        {
            await NotifyForCustomersAsync(user);
        }
    }


    /// <summary>
    /// Uses forAdmin=true, so every organization in the package is included whether or not its own
    /// notifications are enabled. Nothing is sent when no organization has inactive users or no
    /// admin addresses are configured. Every exception, cancellation included, is written to the
    /// task log rather than rethrown.
    /// </summary>
    private async Task NotifyForPackageOwnerAsync(UserInfoInternal user, string emailToNotify)
    {
        try
        {
            List<InactiveOrganizationUsers> inactiveUsers = GetInactiveUsers(true);

            if (inactiveUsers.Any())
            {
                MailTemplateItem settings =
                    _userController.Value.GetMailTemplate(user.UserId, "InactiveUserAdminNotificationLetter");

                string from = settings.From;
                // The template's CC value is passed in SendMessage's bcc position.
                string bcc = settings.CC;
                string subject = settings.Subject;
                // Picks the HTML or text template according to the effective user's HtmlMail
                // preference, and that same flag is passed to SendMessage.
                string body = user.HtmlMail ? settings.HtmlBody : settings.TextBody;
                MailPriority priority = settings.Priority;

                InactiveAdminUserNotificationLetter model =
                    InactiveAdminUserNotificationLetterExtension.GetModel(inactiveUsers);

                model.User = user;

                TemplateHashtable templateHashtable =
                    model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                // Subject and body are evaluated once against the hashtable built from the model,
                // so every recipient gets identical text.
                body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
                subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

                if (!string.IsNullOrWhiteSpace(emailToNotify))
                {
                    string[] to = emailToNotify.Split(';').Select(m => m.Trim()).ToArray();

                    // Generate the Excel file with all users for OS admin
                    ExcelReportGenerator reportGenerator =
                        new ExcelReportGenerator(GenerateReportData(inactiveUsers, null));

                    // One report stream serves both the blob upload and the mail attachment, and
                    // the upload is attempted before the attachment is created.
                    MemoryStream ms = reportGenerator.Generate();
                    await ReportBlobUploadHelper.TryUploadAsync(
                        _reportBlobService.Value,
                        user.UserId,
                        ms,
                        "inactive-user-notification",
                        "inactive-user-notification-admin");

                    var attach = new Attachment(ms, ReportName, "application/octet-stream");

                    // Sends one SendMessage call per recipient, and all calls share the same
                    // Attachment instance.
                    Array.ForEach(to, t =>
                        _mailHelper.Value.SendMessage(from, t, bcc, subject, body,
                            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail,
                            [attach], settings.AipLabelId));
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on notify package owner.");
        }
    }

    /// <summary>
    /// Fetches the template once, then evaluates subject and body separately for each organization.
    /// InterruptionPoint runs before each organization is processed. The catch below rethrows
    /// OperationCanceledException so that cancellation reaches the scheduler rather than being
    /// logged as an error.
    /// </summary>
    private async Task NotifyForCustomersAsync(UserInfoInternal user)
    {
        try
        {
            MailTemplateItem settings =
                _userController.Value.GetMailTemplate(user.UserId, "InactiveUserNotificationLetter");

            string from = settings.From;
            string bcc = settings.CC;
            string subject = settings.Subject;
            string body = user.HtmlMail ? settings.HtmlBody : settings.TextBody;
            MailPriority priority = settings.Priority;

            // get all inactive users
            List<InactiveOrganizationUsers> inactiveUsers = GetInactiveUsers(false);
            foreach (InactiveOrganizationUsers item in inactiveUsers)
            {
                _taskManager.InterruptionPoint();

                InactiveUserNotificationLetter model =
                    InactiveUserNotificationLetterExtension.GetModel(item);

                model.User = user;

                TemplateHashtable templateHashtable =
                    model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                string orgBody = _packageController.Value.EvaluateTemplate(body, templateHashtable);
                string orgSubject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

                // Organizations without a MailTo value are skipped, although their templates have
                // already been evaluated.
                if (!string.IsNullOrWhiteSpace(item.MailTo))
                {
                    string[] to = item.MailTo.Split(';').Select(m => m.Trim()).ToArray();

                    // Generate the Excel file with all users for organization
                    var reportGenerator =
                        new ExcelReportGenerator(GenerateReportData(inactiveUsers, item.OrganizationId));

                    MemoryStream ms = reportGenerator.Generate();
                    // This overload also receives the organization id and name, unlike the admin
                    // upload.
                    await ReportBlobUploadHelper.TryUploadAsync(
                        _reportBlobService.Value,
                        user.UserId,
                        ms,
                        "inactive-user-notification",
                        item.OrganizationId,
                        item.OrganizationName,
                        "inactive-user-notification");

                    var attach = new Attachment(ms, ReportName, "application/octet-stream");

                    Array.ForEach(to, t =>
                        _mailHelper.Value.SendMessage(from, t, bcc, orgSubject, orgBody,
                            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail,
                            [attach], settings.AipLabelId));
                }
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on NotifyForCustomers.");
        }
    }

    /// <summary>
    /// Returns an empty list when INACTIVITY_PERIOD is absent, even though the organizations have
    /// already been fetched. A non-numeric period makes Convert.ToInt32 throw, and the caller's
    /// handler then logs it. An organization whose user list cannot be loaded is silently skipped.
    /// An organization appears in the result only if it has at least one inactive user.
    /// </summary>
    private List<InactiveOrganizationUsers> GetInactiveUsers(bool forAdmin)
    {
        List<Organization> organizations = _organizationController.Value.GetOrganizations(_taskManager.TopTask.PackageId, true);
        var inactiveUsers = new List<InactiveOrganizationUsers>();

        if (_taskManager.TopTask.GetParamValue("INACTIVITY_PERIOD") == null)
        {
            return inactiveUsers;
        }

        int inactivityPeriod = Convert.ToInt32(_taskManager.TopTask.GetParamValue("INACTIVITY_PERIOD"),
            CultureInfo.InvariantCulture);

        foreach (Organization org in organizations)
        {
            OrganizationGeneralSettings generalSettings = _organizationController.Value.GetOrganizationGeneralSettings(org.Id);
            // In the admin pass the settings check is bypassed, so generalSettings may be null
            // below, which is why it is accessed with ?. there.
            if (!forAdmin && (generalSettings == null || !generalSettings.EnableInactiveUsersNotifications))
            {
                continue;
            }

            OrganizationUserExtra[] extraList;
            try
            {
                extraList = _organizationController.Value.GetOrganizationUsersWithLastLoginDate(org.Id);
            }
            catch (Exception)
            {
                continue;
            }

            // The EnableInactiveUsersEmail value wins when it is non-empty, and otherwise
            // EmailAddressesToNotify is used.
            string mailTo = string.IsNullOrEmpty(generalSettings?.EnableInactiveUsersEmail)
                ? generalSettings?.EmailAddressesToNotify
                : generalSettings?.EnableInactiveUsersEmail;

            var inactiveUserInfo = new InactiveOrganizationUsers
            {
                OrganizationId = org.Id,
                OrganizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id),
                InactiveUsers = [],
                MailTo = mailTo
            };

            // Starts empty so that, if the AAD call below fails, the lookup finds no match and the
            // AAD sign-in time falls back to DateTimeOffset.MinValue.
            OrganizationUser[] aadUsers = Array.Empty<OrganizationUser>();

            AzureADLicenseEnum? aadLicense;
            try
            {
                aadUsers = _organizationController.Value.GetAadUsersWithLastSignInData(org.Id, out aadLicense);
            }
            catch (Exception)
            {
                // ignored
            }


            foreach (OrganizationUserExtra userExtra in extraList)
            {
                // Only O365 accounts get their last login refreshed from external sources, while
                // other accounts keep the value returned by GetOrganizationUsersWithLastLoginDate.
                if (userExtra.IsO365Account)
                {
                    _taskManager.Write(userExtra.DisplayName + " is O365 user");
                    ExchangeOnlineMailboxStatistics olStats =
                        _exchangeOnlineController.Value.GetMailboxStatistics(userExtra.ItemId,
                            userExtra.UserPrincipalName);

                    // Writes "Empty" when the mailbox statistics are missing or the logon time is
                    // not after the default DateTime.
                    _taskManager.Write(
                        "Date of the last log on from Exchange Online Mailbox for {0}: {1}",
                        userExtra.DisplayName,
                        olStats?.LastLogonTime > new DateTime()
                            ? olStats.LastLogonTime.ToString(CultureInfo.CurrentCulture)
                            : "Empty"
                    );

                    // Matches the user on UserPrincipalName through EqualsCI and falls back to
                    // DateTimeOffset.MinValue when no AAD user matches.
                    DateTimeOffset lastSignInDateTimeInAad = Array.Find(aadUsers,
                            u => u.UserPrincipalName.EqualsCI(userExtra.UserPrincipalName))?.LastSignInDateTime ??
                        DateTimeOffset.MinValue;

                    CalculateLastLoginDateTime(olStats, userExtra, lastSignInDateTimeInAad);
                }

                // The current instant is converted to local time so that it can be compared with
                // the local LastLoginTime values.
                DateTime dateTnMi = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;

                // Example with INACTIVITY_PERIOD 30: a user last seen 31 days ago is added, while
                // one seen 29 days ago is not. A login exactly at the cutoff is not counted as
                // inactive, and a never-set LastLoginTime of DateTime.MinValue is.
                if (dateTnMi.AddDays(-inactivityPeriod) > userExtra.LastLoginTime)
                {
                    inactiveUserInfo.InactiveUsers.Add(userExtra);
                }
            }

            if (inactiveUserInfo.InactiveUsers.Any())
            {
                inactiveUsers.Add(inactiveUserInfo);
            }
        }

        return inactiveUsers;
    }

    /// <summary>
    /// Mutates userExtra so that LastLoginTime ends as the latest of the stored time, the mailbox
    /// logon and the AAD sign-in. The value changes only when at least one external time is later
    /// than the stored one. Example: stored T, mailbox T-1, AAD T+5. LastLoginTime is first set to
    /// T-1, then raised to T+5.
    /// </summary>
    private static void CalculateLastLoginDateTime(ExchangeOnlineMailboxStatistics onlineMailboxStatistics,
        OrganizationUserExtra userExtra, DateTimeOffset lastSignInDateTimeInAad)
    {
        // DateTimeOffset.MinValue stands in when mailbox statistics are unavailable, so a missing
        // value can never win the comparisons below.
        DateTimeOffset lastLogon =
            onlineMailboxStatistics?.LastLogonTime != null
                ? onlineMailboxStatistics.LastLogonTime
                : DateTimeOffset.MinValue;

        if (lastLogon.LocalDateTime > userExtra.LastLoginTime ||
            lastSignInDateTimeInAad.LocalDateTime > userExtra.LastLoginTime)
        {
            // This may briefly lower the value, when the mailbox time is older than the stored
            // one. That is harmless: it happens only because the AAD time is newer than the stored
            // time, so the check below always raises the value to the AAD time.
            userExtra.LastLoginTime = lastLogon.LocalDateTime;

            if (lastSignInDateTimeInAad.LocalDateTime > userExtra.LastLoginTime)
            {
                userExtra.LastLoginTime = lastSignInDateTimeInAad.LocalDateTime;
            }
        }
    }
}
