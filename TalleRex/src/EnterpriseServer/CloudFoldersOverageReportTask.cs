/*
 * Builds a cloud folders usage report for one organization or all of them and mails it as a
 * spreadsheet to the address given in the task parameters. DoWork reads the email, organization id
 * and the shared and personal folder flags from the top task. It takes the package owner, gets the
 * report and its Excel bytes from the enterprise storage controller, and attaches them. It then
 * sends them through SendMessage using the owner's "CloudFoldersOverageReportLetter" template. Any
 * exception is logged and ends the run without rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.ExchangeServer;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using System.IO;
using TalleRex.Core.Common.HostedSolution;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Runs as a scheduled task whose parameters, package and log come from the task manager's
    /// TopTask.
    /// </summary>
    public class CloudFoldersOverageReportTask : SchedulerTask
    {
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IEnterpriseStorageController> _enterpriseStorageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;

        public CloudFoldersOverageReportTask(
            Lazy<IPackageController> packageController,
            Lazy<IEnterpriseStorageController> enterpriseStorageController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IUserController> userController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper)
        {
            _packageController = packageController;
            _enterpriseStorageController = enterpriseStorageController;
            _organizationController = organizationController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        /// <summary>
        /// Parameter keys read from the top task in DoWork.
        /// </summary>
        private readonly string EMAIL = "EMAIL";
        private readonly string ORGANIZATION_ID = "ORGANIZATION_ID";
        private readonly string INCLUDE_SHARED_FOLDERS = "INCLUDE_SHARED_FOLDERS";
        private readonly string INCLUDE_PERSONAL_FOLDERS = "INCLUDE_PERSONAL_FOLDERS";

        public override void DoWork()
        {
            _taskManager.Value.Write("Start CloudFoldersOverageReportTask");

            try
            {
                var task = _taskManager.Value.TopTask;

                var email = ((string)task.GetParamValue(EMAIL)).ToString();
                var organizationId = ((string)task.GetParamValue(ORGANIZATION_ID)).ToString();

                // An empty organization id becomes 0, which is passed on unchanged to the report
                // and the organization lookup; a non-numeric value throws and is caught below.
                int organizationIdVal = !string.IsNullOrEmpty(organizationId) ? Convert.ToInt32(organizationId) : 0;

                // Convert.ToBoolean only accepts "true" or "false" in any letter case; any other
                // text throws a FormatException and ends the run.
                bool includeSharedFolders = Convert.ToBoolean(((string)task.GetParamValue(INCLUDE_SHARED_FOLDERS)).ToString());
                bool includePersonalFolders = Convert.ToBoolean(((string)task.GetParamValue(INCLUDE_PERSONAL_FOLDERS)).ToString());

                _taskManager.Value.WriteParameter("email", email);
                _taskManager.Value.WriteParameter("organizationId", organizationIdVal);
                _taskManager.Value.WriteParameter("includeSharedFolders", includeSharedFolders);
                _taskManager.Value.WriteParameter("includePersonalFolders", includePersonalFolders);

                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                var report = _enterpriseStorageController.Value.GetCloudFoldersReport(user.UserId, organizationIdVal, includeSharedFolders, includePersonalFolders);

                var ms = _enterpriseStorageController.Value.GenerateCloudFoldersReportExcelData(report);

                var attachments = new List<Attachment>();
                // When no organization is found for the id, the file name uses "AllOrgs".
                // Otherwise it uses the organization's string identifier rather than its numeric
                // id.
                var org = _organizationController.Value.GetOrganization(organizationIdVal);
                string orgId = "AllOrgs";
                if (org != null)
                {
                    orgId = org.OrganizationId;
                }

                // The date in the file name and the Period value below both come from the same
                // day's date, formatted as yyyy-MM-dd.
                PrepareAttachment(
                        string.Format("CloudFoldersReport_{0}_{1:yyyy-MM-dd}.xlsx", orgId, DateTime.Now.Date), ms.ToArray(), attachments);

                var periodStr = string.Format("{0:yyyy-MM-dd}", DateTime.Now.Date);
                SendMessage(user, email, periodStr, attachments);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write("End CloudFoldersOverageReportTask");
        }


        /// <summary>
        /// Wraps the bytes in a MemoryStream and tags the attachment with the spreadsheet MIME
        /// type, so the caller passes a complete .xlsx buffer.
        /// </summary>
        private static void PrepareAttachment(string name, byte[] fileData, List<Attachment> attachments)
        {
            Attachment attachment = new Attachment(new MemoryStream(fileData), name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");

            attachments.Add(attachment);
        }


        /// <summary>
        /// Fills the owner's "CloudFoldersOverageReportLetter" template and mails it. A missing
        /// template throws ObjectNotFoundException, which DoWork catches and logs.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string periodTitle, List<Attachment> attachments)
        {
            _taskManager.Value.Write("SendMessage");

            var letter = _userController.Value.GetMailTemplate(user.UserId, "CloudFoldersOverageReportLetter");
            if (letter is null)
                throw new System.Data.ObjectNotFoundException(string.Format("Mail template for user (id={0}) was not found.", user.UserId));

            // Only Period is set on the model, so the template can use the report date but no
            // per-folder data.
            var model = new CoreEnterpriseServer.MailTemplate.Models.AzureUtilizationRecordsCollectorLetter();
            model.Period = periodTitle;

            var sender = letter.From ?? string.Empty;
            var cc = letter.CC ?? string.Empty;

            var subject = letter.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml ? letter.HtmlBody : letter.TextBody;
            var priority = letter.Priority;

            var templateHashtable = StatementModelExtension.GetTemplateHashtable(model, _userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            _taskManager.Value.WriteParameter("from", sender);
            _taskManager.Value.WriteParameter("cc", cc);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);
            // The evaluated body is also written to the task log, alongside the sender, copy list,
            // recipient and subject.
            _taskManager.Value.WriteParameter("body", body);

            var result = _mailHelper.Value.SendMessage(sender, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                priority, isHtml, attachments.ToArray(), letter.AipLabelId);

            // A return of 0 is logged as success; any other code is logged with its value and the
            // task carries on.
            if (result == 0)
            {
                _taskManager.Value.Write("SendMessage OK");
            }
            else
            {
                _taskManager.Value.WriteError("SendMessage error ", new[] { "error code", result.ToString() });
            }

            _taskManager.Value.WriteParameter("", result);

            _taskManager.Value.Write("End SendMessage");
        }
    }
}
