/*
 * Emails Azure AD strong-authentication data as an Excel attachment in two passes. Data for all
 * organizations is fetched once. A combined report first goes to the addresses in the task's
 * EMAIL_ADDRESS_TO_NOTIFY parameter. Then each organization gets its own single-organization
 * report, sent to its configured notification addresses or, when none are set, to the email of the
 * user owning its package. Every mail uses the package owner's UsersMfaReportLetter template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer
{
    public class UsersMfaReportTask : SchedulerTask
    {
        private const string ReportName = "UsersMfaReportTask.xlsx";

        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServiceController;

        public UsersMfaReportTask(
            Lazy<IOrganizationController> organizationController,
            Lazy<IPackageController> packageController,
            Lazy<ITaskManager> taskManager,
            Lazy<IUserController> userController,
            Lazy<IMailHelper> mailHelper,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServiceController)
        {
            _microsoftOnlineServiceController = microsoftOnlineServiceController;
            _taskManager = taskManager;
            _organizationController = organizationController;
            _packageController = packageController;
            _userController = userController;
            _mailHelper = mailHelper;
        }

        public override void DoWork()
        {
            // One try covers the whole run, so a failure in the combined send or in any
            // organization stops the organizations after it.
            try
            {
                _taskManager.Value.Write("Start UsersMfaReportTask");

                var task = _taskManager.Value.TopTask;
                string emailAddresses = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

                // The package owner's template, HTML preference and CSS settings are used for
                // every message, including the per-organization ones.
                var owner = _packageController.Value.GetPackageOwner(task.PackageId);

                _taskManager.Value.WriteParameter("user", owner.Username);

                var reportManager = new UsersStrongAuthenticationReportManager();

                var usersStrongAuthentication = _microsoftOnlineServiceController.Value.GetAADUsersStrongAuthenticationData();
                var data = reportManager.GetReportExcelData(usersStrongAuthentication);

                // The combined report for all organizations is sent before the per-organization
                // loop begins.
                SendReport(owner, emailAddresses, data);
                
                foreach (var entry in usersStrongAuthentication)
                {
                    var organization = entry.Key;
                    // Wrapping a single entry in a new dictionary lets the same report builder
                    // produce a one-organization workbook; a fresh manager is created for each
                    // organization.
                    var usersStrongAuthenticationData = new Dictionary<Organization, UserStrongAuthentication[]> {{organization, entry.Value}};
                    
                    reportManager = new UsersStrongAuthenticationReportManager();

                    data = reportManager.GetReportExcelData(usersStrongAuthenticationData);

                    var organizationGeneralSettings = _organizationController.Value.GetOrganizationGeneralSettings(organization.Id);
                    // A non-empty EmailAddressesToNotify wins; otherwise the package user's email
                    // is used. emailAddresses is reassigned on every iteration, so one
                    // organization's value never carries into the next.
                    if (!string.IsNullOrEmpty(organizationGeneralSettings?.EmailAddressesToNotify))
                    {
                        emailAddresses = organizationGeneralSettings.EmailAddressesToNotify;
                    }
                    else
                    {
                        var package = _packageController.Value.GetPackage(organization.PackageId);
                        emailAddresses = _userController.Value.GetUser(package.UserId).Email;
                    }

                    SendReport(owner, emailAddresses, data);
                }
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }

            _taskManager.Value.Write("End UsersMfaReportTask");
        }

        private void SendReport(UserInfo user, string email, byte[] reportData)
        {
            var template = _userController.Value.GetMailTemplate(user.UserId, "UsersMfaReportLetter");

            var from = template.From;
            var cc = template.CC;
            var templatePriority = template.Priority;

            var subject = template.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml ? template.HtmlBody : template.TextBody;
            // The letter model is created without setting any properties.
            var templateHashtable = new UsersMfaReportLetter().GetTemplateHashtable(_userController.Value,
                _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            // A null or empty address string sends nothing. Otherwise the string is split on
            // semicolons and each part is trimmed, so "a@x; b@y" produces two separate messages.
            if (!string.IsNullOrEmpty(email))
            {
                var emailArray = email.Split(';').Select(m => m.Trim()).ToArray();

                foreach (var to in emailArray)
                {
                    _taskManager.Value.WriteParameter("to", to);
                    _taskManager.Value.WriteParameter("subject", subject);

                    // A new Attachment and MemoryStream are built for each recipient from the same
                    // byte array, so every message reads the report from its start.
                    var attachments = new[] { new System.Net.Mail.Attachment(new System.IO.MemoryStream(reportData), ReportName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") };

                    _mailHelper.Value.SendMessage(from, to, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), templatePriority, isHtml, attachments, template.AipLabelId);
                }
            }
        }
    }
}
