/*
 * Mails reports of users with pending password changes: one report per organization to that
 * organization's configured address, and one combined report to the address in the task's EMAIL
 * parameter. DoWork loads all report rows once. For each organization of the package that has
 * rows, has notifications enabled and has a non-empty recipient, it runs a named action that
 * builds a spreadsheet and starts a Task to mail it. It waits for all those sends before building
 * and mailing the combined report. PrepareAttachment wraps the bytes in a single attachment, and
 * SendMessage fills the template the caller names and logs the mail helper's result code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Base.Users;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.CoreEnterpriseServer.MailTemplate;

#nullable enable

namespace TalleRex.EnterpriseServer
{
    public class PasswordChangesPendingReportTask : SchedulerTask
    {
        /// <summary>
        /// Parameter key for the recipient of the combined report.
        /// </summary>
        private static readonly string EMAIL = "EMAIL";

        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IReportsManager> _reportsManager;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IOrganizationController> _organizationController;

        public PasswordChangesPendingReportTask(
              Lazy<IPackageController> packageController,
              Lazy<IReportsManager> reportsManager,
              Lazy<IUserController> userController,
              Lazy<ITaskManager> taskManager,
              Lazy<IMailHelper> mailHelper,
              Lazy<IOrganizationController> organizationController)
        {
            this._organizationController = organizationController;
            this._packageController = packageController;
            this._reportsManager = reportsManager;
            this._userController = userController;
            this._taskManager = taskManager;
            this._mailHelper = mailHelper;
        }

        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start PasswordsChangesPendingReportTask");
                BackgroundTask topTask = _taskManager.Value.TopTask;

                string email = topTask.GetParamValue<string>(EMAIL).ToString();
                _taskManager.Value.WriteParameter("email", email);

                UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                var list = _reportsManager.Value.GetPasswordsResetStateReportData();
                _userController.Value.GetUsers(user.UserId, true, false);

                var tasks = new List<Task>();

                // With no rows no organization is checked, but the combined report below is still
                // built from the empty list and sent.
                if (list.Any())
                {
                    foreach (var org in _organizationController.Value.GetOrganizations(topTask.PackageId, true))
                    {
                        // ToList fixes this organization's rows before the lambda below captures
                        // them.
                        var orgReportData = list.Where(d => d.OrganizationItemId == org.Id).ToList();
                        if (orgReportData.Any())
                        {
                            var model = _organizationController.Value.GetOrganizationGeneralSettings(org.Id);
                            // A non-empty PasswordChangesPendingEmail wins; when it is null or
                            // empty, EmailAddressesToNotify is used instead, and a null settings
                            // object gives null.
                            var mailTo = string.IsNullOrEmpty(model?.PasswordChangesPendingEmail)
                                            ? model?.EmailAddressesToNotify
                                            : model?.PasswordChangesPendingEmail;
                            // A null settings object counts as disabled, and an empty recipient
                            // skips the organization even when notifications are enabled.
                            if ((model?.EnablePasswordChangesPendingNotifications == true) && !string.IsNullOrEmpty(mailTo))
                            {
                                _taskManager.Value.Write($"Org {org.Name} (Id: {org.Id}) has {orgReportData.Count} users password changes pending.");
                                _taskManager.Value.RunActionInsideTask("PasswordsChangesPendingReportTask", "SEND_ORGANIZATION_PASSWORDS_CHANGES_PENDING_REPORT", () =>
                                {
                                    var orgFileData = _reportsManager.Value.GetPasswordsResetStateReportExcelData(orgReportData).ToArray();
                                    // The name holds the organization id and the local date, so
                                    // organization 12 gives "PasswordChangesPendingReport_12_"
                                    // followed by the date as yyyy-MM-dd.
                                    var orgAttachments = PrepareAttachment($"PasswordChangesPendingReport_{org.Id}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx", orgFileData);

                                    var orgModel = user.GetModel(org.Name, orgReportData);
                                    // The send runs on the thread pool while the loop moves on;
                                    // its own catch logs failures, so one organization's failed
                                    // send never reaches Task.WaitAll as an exception.
                                    var sendTask = new Task(() =>
                                    {
                                        try
                                        {
                                            // The null-forgiving operator rests on the non-empty
                                            // check above.
                                            SendMessage(user, mailTo!, orgAttachments, orgModel, "OrganizationPasswordChangesPandingReportLetter");
                                        }
                                        catch (Exception ex)
                                        {
                                            _taskManager.Value.WriteError(ex);
                                        }
                                    });
                                    sendTask.Start();

                                    tasks.Add(sendTask);
                                });
                            }
                        }
                    }
                }

                // Blocks until every per-organization send has finished; with no tasks it returns
                // at once.
                Task.WaitAll(tasks.ToArray());

                // The combined report uses the full list as loaded, including rows whose
                // organization was skipped above.
                var fileData = _reportsManager.Value.GetPasswordsResetStateReportExcelData(list).ToArray();
                var attachments = PrepareAttachment($"PasswordChangesPendingReport_AllOrgs_{DateTime.Now.Date:yyyy-MM-dd}.xlsx", fileData);
                var model2 = user.GetModel("AllOrgs", list);
                SendMessage(user, email, attachments, model2, "PasswordChangesPandingReportLetter");
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write("End PasswordsChangesPendingReportTask");
        }

        /// <summary>
        /// Always adds exactly one attachment, even when fileData is empty.
        /// </summary>
        private static List<Attachment> PrepareAttachment(string name, byte[] fileData)
        {
            var attachments = new List<Attachment>();
            var file = new Attachment(new MemoryStream(fileData), name,
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(file);

            return attachments;
        }

        /// <summary>
        /// Loads the named template for the owner, chooses HTML or text body by the owner's
        /// setting, replaces tokens in body and subject from the model's table, sends, and logs the
        /// result code.
        /// </summary>
        private void SendMessage(UserInfo user, string email, List<Attachment> attachments, PasswordChangesPandingReportLetter model, string mailTemplate)
        {
            _taskManager.Value.Write("SendMessage");

            MailTemplateItem template = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

            string from = template.From;
            string cc = template.CC;
            string subject = template.Subject;
            bool isHtml = user.HtmlMail;
            string body = isHtml ? template.HtmlBody : template.TextBody;

            var priority = template.Priority;

            // The model comes from user.GetModel with an organization name, or "AllOrgs", and the
            // rows for that report.
            var templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);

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

            // 0 counts as success; any other code is only logged and not thrown.
            if (result == 0)
            {
                _taskManager.Value.Write("SendMessage OK");
            }
            else
            {
                _taskManager.Value.WriteError("SendMessage error ", "error code", result.ToString());
            }

            _taskManager.Value.WriteParameter("", result);
            _taskManager.Value.Write("End SendMessage");
        }
    }
}
