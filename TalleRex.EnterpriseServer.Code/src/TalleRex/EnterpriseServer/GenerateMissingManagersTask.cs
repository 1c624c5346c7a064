/*
 * Finds users without an assigned manager in organizations that require one, under every active
 * sub-user of the task's effective user. For each such organization it builds a one-organization
 * report. It mails that report as an Excel file when the organization's settings enable this and
 * give an address. Every non-empty report is also collected, and a combined Excel file is sent at
 * the end to EMAIL_ADDRESS_TO_NOTIFY. SendReport wraps each send so a mail failure is logged
 * without stopping the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public class GenerateMissingManagersTask : SchedulerTask
    {
        public override void DoWork()
        {
            TaskManager.Write("Start GenerateMissingManagersTask");

            var task = TaskManager.TopTask;
            // usersWithoutManager collects the reports that contain users across all
            // organizations. collections is rebuilt for each organization and holds only that
            // organization's report.
            var usersWithoutManager = new List<OrganizationUsersReport>();
            var collections = new List<OrganizationUsersReport>();
            var excelfile = new List<Attachment>();

            // Convert.ToString turns a missing parameter value into an empty string rather than
            // null.
            var emailToNotify = Convert.ToString(task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY"));


            try
            {
                var topLevelUser = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
                var userUsers = UserController.GetUsers(topLevelUser.Id, false, false);

                foreach (var user in userUsers)
                {

                    // Users whose status is not Active are skipped, along with all their
                    // organizations.
                    if (user.Status != UserStatus.Active)
                    {
                        continue;
                    }

                    var userOrganizations = OrganizationController.GetAllOrganizationsByUserId(user.Id);

                    foreach (var organization in userOrganizations)
                    {
                        var isRequiredManager = OrganizationController.CheckRequiredManager(organization.Id);

                        // Organizations that do not require a manager produce no report.
                        if (!isRequiredManager)
                        {
                            continue;
                        }

                        var attachments = new List<Attachment>();

                        //Generates a list of users without assigned managers for a specific organization.
                        collections = new List<OrganizationUsersReport>();
                        var reports = ReportController.UsersWithoutManagerReport(organization, user);

                        collections.Add(reports);

                        //Gets the email to notify from the organization's general settings.
                        //If NotifyMissingManagerEmail is empty, then defaults to EmailAddressesToNotify.
                        var orgSettings = OrganizationController.GetOrganizationGeneralSettings(organization.Id);
                        string emailAddressToNotify;

                        // NotifyMissingManagerEmail takes priority. When it is null or empty,
                        // EmailAddressesToNotify is used. If the settings themselves are null, the
                        // address ends up null.
                        if (string.IsNullOrEmpty(orgSettings?.NotifyMissingManagerEmail))
                        {
                            emailAddressToNotify = orgSettings?.EmailAddressesToNotify;
                        }
                        else
                        {
                            emailAddressToNotify = orgSettings?.NotifyMissingManagerEmail;
                        }

                        // Reports with no users are dropped from both the per-organization mail
                        // and the combined report.
                        if (!reports.ReportData.Users.Any())
                        {
                            continue;
                        }

                        usersWithoutManager.AddRange(collections);

                        //Generate's a report for a given Organization.
                        if (OrganizationController.NotifyMissingManager(organization.Id) && orgSettings?.NotifyMissingManager == true && !string.IsNullOrEmpty(emailAddressToNotify))
                        {
                            // The per-organization mail needs all three conditions: the
                            // controller's NotifyMissingManager check, the settings flag set to
                            // true, and a non-empty address.
                            var usersReportExcel = ReportController.GenerateOrganizationsUsersReportExcel(collections);
                            MailHelper.AddExcelAttachment(attachments, "Users Without Manager.xlsx", usersReportExcel);
                            // SendReport catches its own exceptions, so one failed mail does not
                            // stop the remaining organizations.
                            SendReport(topLevelUser, emailAddressToNotify, attachments);
                        }

                    }
                }

                //Generate's a report of all records collected of users without managers assigned.
                var excelFileCollection = ReportController.GenerateOrganizationsUsersReportExcel(usersWithoutManager);

                // The combined report is sent even when no organization contributed rows. It is
                // skipped only if an exception reached the outer catch first.
                MailHelper.AddExcelAttachment(excelfile, "Users Without Manager.xlsx", excelFileCollection);
                SendReport(topLevelUser, emailToNotify, excelfile);
            }
            catch (Exception ex)
            {
                // An exception from any controller call ends the loop and skips the combined
                // report.
                TaskManager.WriteError(ex, "Error in GenerateMissingManagersTask");
            }

            TaskManager.Write("End GenerateMissingManagersTask");
        }

        /// <summary>
        /// Sends the attachments using the "GenerateMissingManagers" template for the given user.
        /// Errors are logged and swallowed.
        /// </summary>
        private void SendReport(UserInfo user, string emailToNotify, List<Attachment> attachments)
        {
            try
            {
                UserController.GetMailTemplate(user.Id, "GenerateMissingManagers");
                MailHelper.SendMessageWithAttachedReport(user, "GenerateMissingManagers", emailToNotify, attachments);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, "Error when creating notify message about missing managers");
            }
        }

    }
}
