/*
 * Runs as a scheduled task that mails one organization's user list as a spreadsheet attachment.
 * DoWork reads the recipient, organization id and a remove-after-run flag from the top background
 * task, looks up the package owner and the organization, and fetches the list as bytes. It passes
 * those bytes to SendMessageWithAttachedReport, which builds the attachment through
 * PrepareAttachment, fills the owner's mail template with the organization name and sends it.
 * Exceptions are logged rather than rethrown, and the finally block deletes the schedule when the
 * flag was set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.EnterpriseServer.Data;
using LogExtension = TalleRex.EnterpriseServer.Extensions.LogExtension;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class OrganizationUsersReportTask : SchedulerTask
    {
        /// <summary>
        /// Every dependency is wrapped in Lazy, so a service is created only on its first .Value
        /// access and services a run never touches are never created.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IDataProvider> _dataProvider;

        public OrganizationUsersReportTask(
              Lazy<SecurityContext> securityContext,
              Lazy<IPackageController> packageController,
              Lazy<IMailHelper> mailHelper,
              Lazy<IOrganizationController> organizationController,
              Lazy<IUserController> userController,
              Lazy<ITaskManager> taskManager,
              Lazy<IDataProvider> dataProvider)
        {
            this._securityContext = securityContext;
            this._packageController = packageController;
            this._organizationController = organizationController;
            this._userController = userController;
            this._taskManager = taskManager;
            this._mailHelper = mailHelper;
            this._dataProvider = dataProvider;
        }

        public override void DoWork()
        {
            // Declared outside the try so the finally block can read it; it stays false if an
            // exception is thrown before the flag is parsed, so an early failure leaves the
            // schedule in place.
            bool removeScheduleAfterExecution = false;

            try
            {
                _taskManager.Value.Write("Start OrganizationUsersReportTask");

                BackgroundTask topTask = _taskManager.Value.TopTask;

                string email = topTask.GetParamValue<string>("EMAIL").ToString();
                string organizationId = topTask.GetParamValue<string>("ORGANIZATION_ID").ToString();
                // false is passed as the fallback value for the flag.
                removeScheduleAfterExecution = Utils.ParseBool(topTask.GetParamValue<object>("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                _taskManager.Value.WriteParameter("email", email);
                _taskManager.Value.WriteParameter("organizationId", organizationId);
                _taskManager.Value.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

                // The package owner supplies the mail template, the HTML preference and the CSS
                // settings used when sending.
                UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                var itemName = topTask.ItemName;

                Organization org = _organizationController.Value.GetOrganizationById(organizationId);

                var userList = _organizationController.Value.GetUsersListFile(org.Id);

                itemName.SetItemName(_taskManager);
                // The report name and organization id form the attachment name, so "UsersList"
                // with organization id "org01" gives "UsersList_org01.xlsx".
                SendMessageWithAttachedReport(user, email, userList, organizationId, org.Name, "OrganizationUsersReportSummaryLetter", "UsersList");
            }
            catch (Exception ex)
            {
                // Logged rather than rethrown, so the finally block and the closing log line still
                // run.
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    // Runs whenever the flag was read as true, including after a failed send,
                    // using the current security context user and the top task's schedule id.
                    _dataProvider.Value.DeleteSchedule(_securityContext.Value.User.UserId, _taskManager.Value.TopTask.ScheduleId);
                }
            }

            _taskManager.Value.Write("End OrganizationUsersReportTask");
        }

        /// <summary>
        /// Adds an attachment only when there are bytes, so an empty report is mailed without any
        /// attachment.
        /// </summary>
        private void PrepareAttachment(string name, byte[] fileData, List<Attachment> attachments)
        {
            if (fileData.Length != 0)
            {
                var file = new Attachment(new MemoryStream(fileData), name,
                    "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                attachments.Add(file);
            }
        }

        /// <summary>
        /// Builds the attachment, loads the template for the owner, picks the body by the owner's
        /// HTML setting, replaces template tokens in both body and subject, sends, and logs the
        /// result code.
        /// </summary>
        public void SendMessageWithAttachedReport(
            UserInfo user,
            string email,
            byte[] reportData,
            string organizationId,
            string organizationName,
            string mailTemplate,
            string reportName)
        {
            _taskManager.Value.Write("SendMessage");

            var attachments = new List<Attachment>();
            PrepareAttachment($"{reportName}_{organizationId}.xlsx", reportData, attachments);

            MailTemplateItem template = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

            string from = template.From;
            string cc = template.CC;
            string subject = template.Subject;
            bool isHtml = user.HtmlMail;
            // The same HtmlMail flag is passed as isHtml below, so the chosen body and the
            // declared format match.
            string body = isHtml ? template.HtmlBody : template.TextBody;

            var model = new OrganizationUsersReportTaskLetter();
            model.OrganizationName = organizationName;

            System.Net.Mail.MailPriority priority = template.Priority;

            // OrganizationName is the only model member set here, and the same table is applied to
            // both body and subject.
            var templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);
            _taskManager.Value.WriteParameter("body", body);

            int result = _mailHelper.Value.SendMessage(
                from,
                email,
                cc,
                subject,
                body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                priority,
                isHtml,
                attachments.ToArray(),
                template.AipLabelId);

            // 0 counts as success; any other code is only logged, so the caller sees no exception
            // for a failed send.
            if (result == 0)
            {
                _taskManager.Value.Write("SendMessage OK");
            }
            else
            {
                _taskManager.Value.WriteError("SendMessage error ", "error code", result.ToString());
            }

            // The numeric result is logged under an empty parameter name.
            _taskManager.Value.WriteParameter("", result);
            _taskManager.Value.Write("End SendMessage");
        }
    }
}
