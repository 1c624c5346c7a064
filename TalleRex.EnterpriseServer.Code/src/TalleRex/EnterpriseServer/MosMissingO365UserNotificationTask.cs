/*
 * Emails reports of users missing from Azure AD or on-premises AD. A first pass sends the
 * administrator template to the addresses in a task parameter, with an Excel workbook listing
 * every organization grouped by name, but only when either list is non-empty. A second pass
 * refetches both lists with a false flag. It then mails each organization that has a mail-to value
 * its own template and a workbook filtered to its users. Sheets are built column by column, so
 * every row must add one value to each column of its sheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.Caching;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Notification task for missing users
    /// </summary>
    public class MosMissingO365UserNotificationTask : SchedulerTask
    {
        #region Consts

        private const String ReportName = "MissingUsers.xlsx";
        /// <summary>
        /// Only a sheet with exactly this name gets the Country and Licenses columns; any other
        /// name gets the two-column layout.
        /// </summary>
        private const string MissingAADUsersSheet = "Missing AAD Users";
        private const string MissingADUsersSheet = "Missing AD Users";
        private const String DisplayNameColumn = "Display Name";
        private const string UserPrincipalNameColumn = "User Principal Name";
        private const string CountryColumn = "Country";
        private const string LicensesColumn = "Licenses";

        #endregion

        #region Public methods

        /// <summary>
        /// Executes the Task Schedule
        /// </summary>
        public override void DoWork()
        {
            // Any exception from the notification work is logged rather than rethrown, so the end
            // marker below is still written.
            try
            {
                TaskManager.Write("Start MosMissingO365UserNotificationTask");

                this.NotifyForMissingUsers();
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End MosMissingO365UserNotificationTask");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets report data
        /// </summary>
        /// <param name="reportData">List of organization users.</param>
        /// <param name="orgId">id of organizations.</param>
        /// <returns>List of excel sheets.</returns>
        private IEnumerable<ExcelSheetReportData> GenerateReportData(List<Tuple<string, List<InactiveOrganizationUsers>>> reportData, int? orgId = null)
        {
            // One sheet is built per name/list pair, in input order; a pair whose users yield no
            // rows produces no sheet, because the column builder returns null for it.
            var output = new List<ExcelSheetReportData>();

            foreach (var reportItem in reportData)
            {
                var sheetName = reportItem.Item1;
                var orgUsersList = reportItem.Item2.OrderBy(u => u.OrganizationName).ToList();
                // With an orgId, only that organization's entries remain and no header rows are
                // written; without one, every organization is kept and each gets a bold header
                // row.
                if (orgId != null)
                {
                    orgUsersList = orgUsersList.Where(u => u.OrganizationId == orgId.Value).ToList();
                }

                var groupedByOrg = orgId == null;

                var columns = GenerateExcelReportData(orgUsersList, groupedByOrg, sheetName);

                if(columns != null)
                    output.Add(new ExcelSheetReportData
                    {
                        Name = sheetName,
                        Columns = columns
                    });
            }

            return output;
        }

        /// <summary>
        /// Generate data for excel report.
        /// </summary>
        /// <param name="orgUsersList">List of organization users.</param>
        /// <param name="groupedByOrg">Group by organization name.</param>
        /// <param name="sheetName">Name of the sheet</param>
        /// <returns>List of records.</returns>
        private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(IList<InactiveOrganizationUsers> orgUsersList, bool groupedByOrg, string sheetName)
        {
            // The columns are filled in parallel: each row must add exactly one value to every
            // column in use, or later cells would shift onto the wrong users.
            var displayNameColumn = new ExcelSheetColumn
            {
                Name = DisplayNameColumn,
                Width = 30,
                Values = new List<string>()
            };

            var upnNameColumn = new ExcelSheetColumn
            {
                Name = UserPrincipalNameColumn,
                Width = 30,
                Values = new List<string>()
            };

            var countryColumn = new ExcelSheetColumn
            {
                Name = CountryColumn,
                Width = 20,
                Values = new List<string>()
            };

            var licencesColumn = new ExcelSheetColumn
            {
                Name = LicensesColumn,
                Width = 60,
                Values = new List<string>()
            };

            foreach (var orgItem in orgUsersList)
            {
                // An organization with no inactive users adds nothing, not even a header row.
                var inactiveUsers = orgItem.InactiveUsers.OrderBy(item => item.DisplayName).ToList();
                if (inactiveUsers.Any())
                {
                    // The header row holds the bold organization name and blanks in the other
                    // columns. For example, with org A holding two users and org B one, Display
                    // Name gets marker+A, two names, marker+B and one name, five rows in all. UPN
                    // gets a blank, two UPNs, a blank and one UPN in the same positions.
                    if (groupedByOrg)
                    {
                        displayNameColumn.Values.Add(ExcelReportGenerator.Bold + orgItem.OrganizationName);

                        upnNameColumn.Values.Add(string.Empty);

                        if (sheetName == MissingAADUsersSheet)
                        {
                            countryColumn.Values.Add(string.Empty);
                            licencesColumn.Values.Add(string.Empty);
                        }
                    }
                    displayNameColumn.Values.AddRange(inactiveUsers.Select(u => u.DisplayName));
                    upnNameColumn.Values.AddRange(inactiveUsers.Select(u => u.UserPrincipalName));

                    if (sheetName == MissingAADUsersSheet)
                    {
                        countryColumn.Values.AddRange(inactiveUsers.Select(u => u.Country));
                        // The Licenses column is filled from each user's Notes value.
                        licencesColumn.Values.AddRange(inactiveUsers.Select(u => u.Notes));
                    }
                }
            }

            // No display-name values means no rows in any column, so null tells the caller to drop
            // this sheet.
            if (!displayNameColumn.Values.Any())
            {
                return null;
            }

            // List order is the column order in the sheet; Country and Licenses appear only on the
            // Azure AD sheet, matching the values added above.
            return sheetName != MissingAADUsersSheet ? new List<ExcelSheetColumn>() { displayNameColumn, upnNameColumn } : new List<ExcelSheetColumn>() { displayNameColumn, upnNameColumn, countryColumn, licencesColumn };
        }

        /// <summary>
        /// Notify administrator and organizations if needed.
        /// </summary>
        private void NotifyForMissingUsers()
        {
            // The effective user's HTML-mail setting picks the body variant, and that user's
            // templates serve both passes.
            var user = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
            var isHtml = user.HtmlMail;
            // The lists fetched with true feed only the administrator mail; they are replaced
            // further down by lists fetched with false.
            var missingO365Users = Office365SyncController.Inst.GetMissingO365Users(true);
            var missingADUsers = Office365SyncController.Inst.GetMissingADUsers(true);
            var settings = UserController.GetMailTemplate(user.UserId, "MissingO365UserAdminNotificationLetter");

            var from = settings.From;
            var bcc = settings.CC;
            var subject = settings.Subject;
            var body = isHtml ? settings.HtmlBody : settings.TextBody;
            var priority = settings.Priority;

            // The administrator mail goes out only when at least one list is non-empty; the
            // organization pass below runs regardless.
            if (missingO365Users.Any() || missingADUsers.Any())
            {
                var templateItems = StatementModelExtension.GetTemplateHashtable(MissingO365UserAdminNotificationLetterExtension.GetModel(user, missingO365Users, missingADUsers));
                subject = PackageController.EvaluateTemplate(subject, templateItems);
                body = PackageController.EvaluateTemplate(body, templateItems);

                var to = TaskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");
                if (!string.IsNullOrEmpty(to?.ToString()))
                {
                    var emailAddressesArray = to.ToString().Split(';').Select(m => m.Trim()).ToArray();
                    // Attach report with missing users?
                    var reportDataList = new List<Tuple<string, List<InactiveOrganizationUsers>>>
                    {
                        new Tuple<string, List<InactiveOrganizationUsers>>(MissingADUsersSheet, missingADUsers),
                        new Tuple<string, List<InactiveOrganizationUsers>>(MissingAADUsersSheet, missingO365Users)
                    };
                    // The AD sheet precedes the Azure AD sheet in the workbook; with no orgId,
                    // every organization appears under its own header row.
                    var reportGenerator = new ExcelReportGenerator(GenerateReportData(reportDataList));
                    // The workbook is generated once, and its bytes are reused for every
                    // recipient.
                    byte[] attachedFileData = reportGenerator.Generate().ToArray();

                    foreach (var t in emailAddressesArray)
                    {
                        TaskManager.WriteParameter("to", t);
                        TaskManager.WriteParameter("subject", subject);
                        // Add attach
                        Attachment[] attachments =
                        {
                            new Attachment(new MemoryStream(attachedFileData), ReportName,
                                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                        };
                        MailHelper.SendMessage(from, t, bcc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId),
                                priority, isHtml, attachments, settings.AipLabelId);
                    }
                }
            }

            // In the second pass, the organization template replaces the administrator settings in
            // the same variables.
            settings = UserController.GetMailTemplate(user.UserId, "MissingO365UserNotificationLetter");

            from = settings.From;
            bcc = settings.CC;
            subject = settings.Subject;
            body = isHtml ? settings.HtmlBody : settings.TextBody;
            priority = settings.Priority;

            missingO365Users = Office365SyncController.Inst.GetMissingO365Users(false);
            missingADUsers = Office365SyncController.Inst.GetMissingADUsers(false);
            // For organizations
            var organizations = missingO365Users.Union(missingADUsers.Where(mu1 => missingO365Users.All(mu2 => mu1.OrganizationId != mu2.OrganizationId)));
            foreach (var org in organizations)
            {
                // The model gets both full lists along with the current organization entry.
                var templateItems = StatementModelExtension.GetTemplateHashtable(MissingO365UserNotificationLetterExtension.GetModel(user, org, missingO365Users, missingADUsers));
                var orgSubject = PackageController.EvaluateTemplate(subject, templateItems);
                var orgBody = PackageController.EvaluateTemplate(body, templateItems);

                // A null mail-to value stays null and is skipped by the empty check, so mails to
                // the remaining organisations still go out.
                string to = org.MailTo?.Trim();
                if (!string.IsNullOrEmpty(to))
                {
                    var emailAddressesArray = to.ToString().Split(';').Select(m => m.Trim()).ToArray();
                    // Attach report with missing users?
                    var reportDataList = new List<Tuple<string, List<InactiveOrganizationUsers>>>
                    {
                        new Tuple<string, List<InactiveOrganizationUsers>>(MissingADUsersSheet, missingADUsers),
                        new Tuple<string, List<InactiveOrganizationUsers>>(MissingAADUsersSheet, missingO365Users)
                    };
                    // Filtering by org.OrganizationId removes other organizations' users and the
                    // header rows; a sheet left with none of this organization's users is omitted.
                    var reportGenerator = new ExcelReportGenerator(GenerateReportData(reportDataList, org.OrganizationId));
                    var attachedFileData = reportGenerator.Generate().ToArray();
                    // Multiple emails for member
                    Array.ForEach(emailAddressesArray, t =>
                    {
                        TaskManager.WriteParameter("to", t);
                        TaskManager.WriteParameter("subject", orgSubject);
                        // Add attach
                        Attachment[] attachments =
                        {
                            new Attachment(new MemoryStream(attachedFileData), ReportName,
                                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                        };
                        // Recipient, subject and body vary per organization; sender, copy address,
                        // priority and label come from the shared organization template.
                        MailHelper.SendMessage(from, t, bcc, orgSubject, orgBody, UserController.GetUserGlobalMailCSSSettings(user.UserId),
                            priority, isHtml, attachments, settings.AipLabelId);
                    });
                }
            }
        }
        #endregion
    }
}
