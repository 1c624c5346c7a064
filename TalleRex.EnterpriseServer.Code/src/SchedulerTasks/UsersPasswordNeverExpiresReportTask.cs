/*
 * Builds a report of users whose passwords never expire and mails it as an Excel attachment.
 * DoWorkAsync resolves the requesting user from the top task's effective user id and the package
 * owner from its package id. It fetches the report bytes for the requesting user and uploads them,
 * then calls SendMessageWithAttachedReport. That method fills a mail template for the package
 * owner and sends it to the EMAIL_ADDRESSES_TO_NOTIFY value. Controllers and services are reached
 * through each Defer wrapper's Value property. Any failure except cancellation is logged and does
 * not stop the end marker from being written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class UsersPasswordNeverExpiresReportTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<TalleRex.EnterpriseServer.Code.Common.IMailHelper> _mailHelper;
        private readonly Defer<IReportBlobService> _reportBlobService;

        public UsersPasswordNeverExpiresReportTask(Defer<IUserController> userController,
            Defer<IPackageController> packageController, Defer<IOrganizationController> organizationController,
            ITaskManager taskManager, Defer<TalleRex.EnterpriseServer.Code.Common.IMailHelper> mailHelper, Defer<IReportBlobService> reportBlobService)
        {
            _taskManager = taskManager;
            _userController = userController;
            _packageController = packageController;
            _organizationController = organizationController;
            _mailHelper = mailHelper;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            try
            {
                // The requesting user supplies the report data and the attachment file suffix,
                // while the package owner fetched below supplies the mail template, HTML
                // preference and CSS settings.
                var requestUser = _userController.Value.GetUser(_taskManager.TopTask.EffectiveUserId);

                _taskManager.Write("Start UsersPasswordNeverExpiresReportTask");

                var task = _taskManager.TopTask;
                // The raw parameter text is used as the recipient string as it stands; it is not
                // split or trimmed here.
                var email = task.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY").ToString();

                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("user", user.Username);
                var taskName = task.ItemName;

                var reportData =
                    _organizationController.Value.GetUsersPasswordNeverExpiresListFile(requestUser.Id);

                taskName.SetItemName(_taskManager);

                // The upload is filed under the package owner's user id, although the report
                // content was built for the requesting user, and it is awaited before any mail
                // goes out.
                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService.Value,
                    user.UserId,
                    reportData,
                    "users-password-never-expires",
                    "users-password-never-expires");

                // The attachment name is built from the report name and owner id, for example
                // "UsersList" and id 42 give "UsersList_42.xlsx".
                SendMessageWithAttachedReport(user, email, reportData, requestUser.Id,
                    "PasswordNeverExpiresUsersReportTaskLetter",
                    "UsersList");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }


            // This line is outside any finally block, so it runs after success or a logged error
            // but is skipped when cancellation is rethrown.
            _taskManager.Write("End UsersPasswordNeverExpiresReportTask");
        }

        /// <summary>
        /// The attachment reads from the given stream, so the caller must keep the stream open
        /// until the message has been sent.
        /// </summary>
        private static void PrepareAttachment(string name, Stream stream,
                    ICollection<Attachment> attachments)
        {
            //Prepare attachment
            var att = new Attachment(stream, name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(att);
        }

        /// <summary>
        /// Loads the named template for the user and picks the HTML or text body from the user's
        /// HtmlMail flag. It evaluates subject and body against the model's hashtable, then sends
        /// through IMailHelper. The numeric result is logged but not thrown.
        /// </summary>
        public void SendMessageWithAttachedReport(UserInfo user, string email, byte[] reportData,
            int ownerId,
            string mailTemplate, string reportName)
        {
            _taskManager.Write("SendMessage");

            var attachments = new List<Attachment>();
            // The using declaration disposes the stream when the method returns, which is after
            // SendMessage has consumed the attachment.
            using var stream = new MemoryStream(reportData);
            PrepareAttachment(reportName + "_" + ownerId + ".xlsx", stream, attachments);

            var tpl = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);
            var from = tpl.From;
            var cc = tpl.CC;
            var subject = tpl.Subject;
            var isHtml = user.HtmlMail;
            // The same HtmlMail flag is later passed as isHtml, so body format and mail type
            // always match.
            var body = isHtml ? tpl.HtmlBody : tpl.TextBody;
            var priority = tpl.Priority;

            var model = new PasswordNeverExpiresUsersReportTaskLetter
            {
                User = user
            };

            // Subject and body are both evaluated against this one hashtable built from the model
            // holding the package owner.
            var tplHastable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            subject = _packageController.Value.EvaluateTemplate(subject, tplHastable);
            body = _packageController.Value.EvaluateTemplate(body, tplHastable);

            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("body", body);

            // CSS settings are looked up for the package owner, not for the requesting user.
            var ret = _mailHelper.Value.SendMessage(from, email, cc, subject, body,
                        _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                        priority, isHtml, attachments.ToArray(), tpl.AipLabelId);
            // Zero means success; any other code is only logged, so DoWorkAsync finishes normally
            // after a failed send.
            if (ret == 0)
                _taskManager.Write("SendMessage OK");
            else
                _taskManager.WriteError("SendMessage error ", "error code", ret.ToString());

            // The return code is written under an empty parameter name.
            _taskManager.WriteParameter("", ret);

            _taskManager.Write("End SendMessage");
        }
    }
}
