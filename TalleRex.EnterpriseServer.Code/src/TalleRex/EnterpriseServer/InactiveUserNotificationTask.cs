/*
 * Scheduled task that finds users in the task's package whose last login is older than a
 * configured number of days and emails spreadsheet reports about them. DoWork runs
 * NotifyForInactiveUsers, which calls GetInactiveUsers twice. The first pass covers every
 * organization and mails one combined report to the addresses in a task parameter. The second
 * covers only organizations with notifications enabled and mails each one a report of its own
 * users. GenerateReportData turns the collected users into an Inactive sheet, plus an Excluded
 * sheet when any excluded users exist, and GenerateExcelReportData fills the parallel column lists
 * behind each sheet.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Net.Mail;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer
{
    public class InactiveUserNotificationTask: SchedulerTask
    {
        private const string ReportName = "Report.xlsx";
        private const string InactiveSheet = "Inactive";
        private const string ExcludedSheet = "Excluded";

        private const string DisabledColumn = "Disabled";
        private const string DisplayNameColumn = "Display Name";
        private const string EmailColumn = "Email";
        private const string LastLoginColumn = "Last Login Date";
        private const string PswLastSetColumn = "Password Change Date";
        private const string HasMailboxColumn = "Has Mailbox";

        public override void DoWork()
        {
            NotifyForInactiveUsers();
        }

        private string PrepareLastLoginView(DateTime lastLogin)
        {
            // Any time on or before the start of 1950 is shown as "Never", so placeholder dates
            // for users who never logged in print that way.
            return lastLogin > new DateTime(1950, 1, 1) ? lastLogin.ToString() : "Never";
        }

        private string PreparePwdLastSetView(DateTime pwdLastSet)
        {
            // Only an unset value (DateTime.MinValue) prints "Never"; every other time is shown as
            // is.
            return pwdLastSet != DateTime.MinValue ? pwdLastSet.ToString() : "Never" ;
        }

        private string PrepareDisabledView(bool disabled)
        {
            return disabled ? "Yes" : "No"; 
        }
        private string PrepareHasMailboxView(ExchangeAccountType accountType)
        {
            return accountType == ExchangeAccountType.Mailbox ? "Yes" : "No";
        }
        /// <summary>
        /// With no orgId the report covers every organization and adds a header row per
        /// organization. With an orgId it keeps only that organization's users and adds no headers.
        /// </summary>
        private IEnumerable<ExcelSheetReportData> GenerateReportData(IList<InactiveOrganizationUsers> orgUsersList, int? orgId = null)
        {
            // Ordering by organization name sets the order of the grouped sections in the combined
            // report.
            var orderedOrgUsersList = orgUsersList.OrderBy(u => u.OrganizationName).ToList();

            if (orgId.HasValue)
            {
                orderedOrgUsersList = orderedOrgUsersList.Where(u => u.OrganizationId == orgId.Value).ToList();
            }
           

            var groupedByOrg = !orgId.HasValue;

            var inactiveUniversCols = GenerateExcelReportData(orderedOrgUsersList, false, groupedByOrg);
            // The same list is read twice, split on ExcludedFromIUReport, so each user appears on
            // exactly one of the two sheets.
            var excludedCols = GenerateExcelReportData(orderedOrgUsersList, true, groupedByOrg);

            var sheetsData = new List<ExcelSheetReportData>
            {
                new ExcelSheetReportData { Name = InactiveSheet, Columns = inactiveUniversCols}
            };

            // A null result means no excluded users at all, so the Excluded sheet is left out. The
            // Inactive sheet is always added.
            if (excludedCols != null)
            {
                sheetsData.Add(new ExcelSheetReportData { Name = ExcludedSheet, Columns = excludedCols });
            }

            return sheetsData;
        }

        private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(IList<InactiveOrganizationUsers> orgUsersList, bool excludedUsers, bool groupedByOrg)
        {
            // All six columns get one value per row in the same order, so equal list lengths keep
            // each row aligned across columns.
            var disabledColumn = new ExcelSheetColumn{Name = DisabledColumn, Width = 25, Values = new List<string>()};
            var displayNameColumn = new ExcelSheetColumn {Name = DisplayNameColumn, Width = 30, Values = new List<string>()};
            var emailColumn = new ExcelSheetColumn {Name = EmailColumn, Width = 40, Values = new List<string>()};
            var lastLoginColumn = new ExcelSheetColumn {Name = LastLoginColumn, Width = 20, Values = new List<string>()};
            var pwdLastSetColumn = new ExcelSheetColumn {Name = PswLastSetColumn, Width = 20, Values = new List<string>()};
            var hasMailboxColumn = new ExcelSheetColumn { Name = HasMailboxColumn, Width = 10, Values = new List<string>() };
            foreach (var orgUsers in orgUsersList)
            {
                // Keeps only the users on the requested side of the exclusion flag, sorted by
                // display name within the organization.
                var usersList = orgUsers.InactiveUsers.Where(u => u.ExcludedFromIUReport == excludedUsers).OrderBy(item => item.DisplayName);
                // Skipping organizations with no matching users prevents a header row with nothing
                // under it.
                if (!usersList.Any()) continue;

                if (groupedByOrg)
                {
                    // The header row puts the organization name in the first column and blanks in
                    // the other five, so all columns stay the same length.
                    disabledColumn.Values.Add(orgUsers.OrganizationName);
                    displayNameColumn.Values.Add(string.Empty);
                    emailColumn.Values.Add(string.Empty);
                    lastLoginColumn.Values.Add(string.Empty);
                    pwdLastSetColumn.Values.Add(string.Empty);
                    hasMailboxColumn.Values.Add(string.Empty);
                }

                disabledColumn.Values.AddRange(usersList.Select(u => PrepareDisabledView(u.Disabled)));
                displayNameColumn.Values.AddRange(usersList.Select(u => u.DisplayName));
                emailColumn.Values.AddRange(usersList.Select(u => u.PrimaryEmailAddress));
                lastLoginColumn.Values.AddRange(usersList.Select(u=> PrepareLastLoginView(u.LastLoginTime)));
                pwdLastSetColumn.Values.AddRange(usersList.Select(u=> PreparePwdLastSetView(u.PasswordLastSet)));
                hasMailboxColumn.Values.AddRange(usersList.Select(u => PrepareHasMailboxView(u.AccountType)));
            }

            // The first column gets a value for every header and user row, so an empty first
            // column means the sheet has nothing to show.
            if (!disabledColumn.Values.Any())
            {
                return null;
            }
            return new List<ExcelSheetColumn> { disabledColumn, displayNameColumn, emailColumn, lastLoginColumn, pwdLastSetColumn, hasMailboxColumn };
        }
        private void NotifyForInactiveUsers()
        {
            // The task's effective user supplies the HTML preference, the mail templates and the
            // CSS settings for every message sent below.
            var user = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
            var isHtml = user.HtmlMail;

            // Send message to admin
            var adminInactiveUsers = GetInactiveUsers(true);
            var mailTemplate = UserController.GetMailTemplate(user.UserId, "InactiveUserAdminNotificationLetter");
            var admFrom = mailTemplate.From;
            var admBcc = mailTemplate.CC;
            var admSubject = mailTemplate.Subject;
            var admBody = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
            var admPriority = mailTemplate.Priority;

            // If no organization has inactive users, the admin pass sends nothing, but the
            // per-organization pass below still runs.
            if (adminInactiveUsers.Any())
            {
                var model = adminInactiveUsers.GetModel();

                model.User = user;
                var hashtable = model.GetTemplateHashtable();

                admBody = PackageController.EvaluateTemplate(admBody, hashtable);
                admSubject = PackageController.EvaluateTemplate(admSubject, hashtable);

                var emailsValue = TaskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");

                // Admin mail goes only to the semicolon-separated addresses in
                // EMAIL_ADDRESSES_TO_NOTIFY. If the parameter is missing or empty, nothing is
                // sent.
                if (emailsValue != null && !string.IsNullOrEmpty(emailsValue.ToString()))
                {
                    var emails = emailsValue
                        .ToString()
                        .Split(';')
                        .Select(m => m.Trim()).ToArray();

                    var reportGenerator = new ExcelReportGenerator(GenerateReportData(adminInactiveUsers));
                    // One attachment object is built once and passed to every recipient of the
                    // admin report.
                    var attach = new Attachment(reportGenerator.Generate(), ReportName, "application/octet-stream");

                    Array.ForEach(emails, t =>
                    {
                        MailHelper.SendMessage(admFrom, t, admBcc, admSubject, admBody, UserController.GetUserGlobalMailCSSSettings(user.UserId), admPriority, isHtml, new[] { attach },mailTemplate.AipLabelId);
                    });
                }
            }

            // Send message to organization admin
            mailTemplate = UserController.GetMailTemplate(user.UserId, "InactiveUserNotificationLetter");
            var from = mailTemplate.From;
            var bcc = mailTemplate.CC;
            var subject = mailTemplate.Subject;
            var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
            var priority = mailTemplate.Priority;
            // Called with false, this returns only organizations that enabled inactive-user
            // notifications.
            var inactiveUsers = GetInactiveUsers(false);
            foreach (var org in inactiveUsers)
            {
                // Organizations with no notification address are skipped, although their users
                // were already collected.
                if (string.IsNullOrEmpty(org.MailTo)) continue;

                var model = org.GetModel();
                model.User = user;
                var hashtable = model.GetTemplateHashtable();

                var orgBody = PackageController.EvaluateTemplate(body, hashtable);
                var orgSubject = PackageController.EvaluateTemplate(subject, hashtable);

                var emails = org.MailTo
                    .Split(';')
                    .Select(m => m.Trim()).ToArray();

                // Builds the report from the full list filtered by this organization's id, so it
                // holds only its users and has no organization header rows.
                var reportGenerator = new ExcelReportGenerator(GenerateReportData(inactiveUsers, org.OrganizationId));
                var attach = new Attachment(reportGenerator.Generate(), ReportName, "application/octet-stream");

                Array.ForEach(emails, t =>
                {
                    MailHelper.SendMessage(from, t, bcc, orgSubject, orgBody, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, new[] { attach }, mailTemplate.AipLabelId);
                });
            }
        }

        private List<InactiveOrganizationUsers> GetInactiveUsers(bool forAdmin)
        {
            // Organizations are taken from the package the top-level task runs under.
            List<Organization> orgs = OrganizationController.GetOrganizations(TaskManager.TopTask.PackageId,true);

            List<InactiveOrganizationUsers> inactiveUsers = new List<InactiveOrganizationUsers>();

            // Without an INACTIVITY_PERIOD parameter the list stays empty, so neither the admin
            // mail nor any organization mail is sent.
            if (TaskManager.TopTask.GetParamValue("INACTIVITY_PERIOD") == null)
                return inactiveUsers;

            int inactivityPeriod = Convert.ToInt32(TaskManager.TopTask.GetParamValue("INACTIVITY_PERIOD"));

            foreach (Organization org in orgs)
            {
                OrganizationGeneralSettings orgSettings = OrganizationController.GetOrganizationGeneralSettings(org.Id);

                // The admin pass includes every organization. The organization pass requires
                // settings with notifications enabled.
                if (forAdmin || (orgSettings != null && orgSettings.EnableInactiveUsersNotifications))
                {
                    OrganizationUserExtra[] users = null;

                    try
                    {
                        // If an organization's users can't be read, that organization is left out
                        // and the loop moves on to the next one.
                        users = OrganizationController.GetOrganizationUsersWithLastLoginDate(org.Id);
                    }

                    catch (Exception)
                    {
                        continue;
                    }

                    // A non-empty EnableInactiveUsersEmail is used ahead of
                    // EmailAddressesToNotify. With null settings, as can happen in the admin pass,
                    // mailTo becomes null.
                    string mailTo = (!string.IsNullOrEmpty(orgSettings?.EnableInactiveUsersEmail)) ? orgSettings?.EnableInactiveUsersEmail : orgSettings?.EmailAddressesToNotify;
                    InactiveOrganizationUsers orgUserInfo = new InactiveOrganizationUsers
                    {
                        OrganizationId = org.Id,
                        OrganizationName = org.Name,
                        InactiveUsers = new List<OrganizationUserExtra>(),
                        MailTo = mailTo
                    };

                    foreach (OrganizationUserExtra user in users)
                    {
                        if (user.IsO365Account)
                        {
                            TaskManager.Write($"{user.DisplayName} is O365 user");

                            // For O365 accounts the Exchange Online mailbox logon can be newer
                            // than the directory login date, so it is checked too.
                            ExchangeOnlineMailboxStatistics mStat = ExchangeOnlineController.GetMailboxStatistics(user.ItemId, user.UserPrincipalName);

                            TaskManager.Write($"Date of the last log on from Exchange Mailbox for {user.DisplayName}: {(mStat != null && mStat.LastLogonTime > default(DateTime) ? mStat.LastLogonTime.ToString() : "Empty")}");

                            // If the statistics are null, the lifted comparison is false and the
                            // stored login time is kept. Otherwise the later of the two times is
                            // used.
                            if (mStat?.LastLogonTime > user.LastLoginTime)
                                user.LastLoginTime = mStat.LastLogonTime;
                        }

                        // A user is inactive when the last login falls before now minus the
                        // period. With a period of 30 days and now at day 100, the cutoff is day
                        // 70, so a login at day 65 counts as inactive and a login at day 75 does
                        // not.
                        if (DateTime.Now.AddDays(-inactivityPeriod) > user.LastLoginTime)
                        {
                            orgUserInfo.InactiveUsers.Add(user);
                        }
                    }

                    // Only organizations with at least one inactive user are returned, whatever
                    // their exclusion flags.
                    if (orgUserInfo.InactiveUsers.Any())
                    {
                        inactiveUsers.Add(orgUserInfo);
                    }
                }
            }
            return inactiveUsers;
        }
    }
}
