/*
 * Builds a file listing users whose passwords never expire and mails it as an Excel attachment.
 * Two users are involved. The task's effective user (owner) selects the report data and names the
 * file. The package owner supplies the mail template, HTML preference and CSS settings. The
 * recipients come from the task's EMAIL_ADDRESSES_TO_NOTIFY parameter. Any exception is logged,
 * and the closing log line is still written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class UsersPasswordNeverExpiresReportTask : SchedulerTask
    {
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;

        public UsersPasswordNeverExpiresReportTask(
            Lazy<IUserController> userController,
            Lazy<IPackageController> packageController,
            Lazy<IOrganizationController> organizationController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper)
        {
            _taskManager = taskManager;
            _userController = userController;
            _packageController = packageController;
            _organizationController = organizationController;
            _mailHelper = mailHelper;
        }

        public override void DoWork()
        {
            try
            {
                // owner.Id drives both the report query and the attachment file name.
                var owner = _userController.Value.GetUser(_taskManager.Value.TopTask.EffectiveUserId);

                _taskManager.Value.Write("Start UsersPasswordNeverExpiresReportTask");

                var task = _taskManager.Value.TopTask;
                string emailAddress = task.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY").ToString();

                // This package owner, not the effective user, is the one passed to
                // SendMessageWithAttachedReport.
                var user = _packageController.Value.GetPackageOwner(task.PackageId);

                _taskManager.Value.WriteParameter("user", user.Username);

                var itemName = task.ItemName;

                var reportData = _organizationController.Value.GetUsersPasswordNeverExpiresListFile(owner.Id);

                itemName.SetItemName(_taskManager);

                SendMessageWithAttachedReport(user, emailAddress, reportData, owner.Id, "PasswordNeverExpiresUsersReportTaskLetter", "UsersList");
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }

            _taskManager.Value.Write("End OrganizationUsersReportTask");
        }

        private static void PrepareAttachment(string name, byte[] fileData, List<System.Net.Mail.Attachment> attachments)
        {
            // An empty byte array adds no attachment, so the message is still sent, just without a
            // file.
            if (fileData.Length == 0) return;

            var attachment = new System.Net.Mail.Attachment(new System.IO.MemoryStream(fileData), name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(attachment);
        }

        public void SendMessageWithAttachedReport(UserInfo user, string email, byte[] reportData, int ownerId,
            string mailTemplate, string reportName)
        {
            _taskManager.Value.Write("SendMessage");

            var attachedData = new List<System.Net.Mail.Attachment>();
            // With reportName "UsersList" and owner id 42, the file is named "UsersList_42.xlsx".
            PrepareAttachment($"{reportName}_{ownerId}.xlsx", reportData, attachedData);

            // Get Template
            var template = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

            var from = template.From;
            var cc = template.CC;
            
            var subject = template.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml ? template.HtmlBody : template.TextBody;
            var templatePriority = template.Priority;
            // The letter model carries only the package owner as User.
            var templateHashtable = new PasswordNeverExpiresUsersReportTaskLetter
            {
                User = user
            }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);
            _taskManager.Value.WriteParameter("body", body);

            // The whole email string goes to SendMessage in one call, and the attachment array may
            // be empty.
            var res = _mailHelper.Value.SendMessage(
                from,
                email,
                cc,
                subject,
                body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                templatePriority,
                isHtml,
                attachedData.ToArray(),
                template.AipLabelId);

            // A result of 0 counts as success. Other values are logged with their error code, and
            // nothing is thrown.
            if (res == 0)
                _taskManager.Value.Write("SendMessage OK");
            else {
                _taskManager.Value.WriteError("SendMessage error ", "error code", res.ToString());
            }

            _taskManager.Value.WriteParameter("", res);
            _taskManager.Value.Write("End SendMessage");
        }
    }
}
