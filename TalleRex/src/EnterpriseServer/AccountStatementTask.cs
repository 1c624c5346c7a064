/*
 * Emails each account statement that the ecommerce controller returns for the task's package and
 * today's date, with the statement attached as a PDF. DoWork reads the admin-address and notify
 * parameters, looks up the package owner, fetches the statements and hands each one to SendMessage
 * with its recipient list. SendMessage fills the owner's AccountStatementLetter template once per
 * statement and sends a separate message to each address, each with a PDF built by
 * PrepareAttachment. An exception in DoWork is logged and ends the run early, but the closing log
 * line is still written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using Microsoft.AspNetCore.Hosting;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using Attachment = System.Net.Mail.Attachment;

namespace TalleRex.EnterpriseServer
{
    public class AccountStatementTask : SchedulerTask
    {
        /// <summary>
        /// Names of the task parameters read in DoWork: a semicolon-separated admin address list,
        /// and a flag that must parse as a boolean.
        /// </summary>
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

        private readonly Lazy<TalleRex.CoreEnterpriseServer.IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IEcommerceController> _ecommerceController;
        private readonly IHostingEnvironment _hostingEnvironment;

        public AccountStatementTask(Lazy<TalleRex.CoreEnterpriseServer.IUserController> userController,
            Lazy<IPackageController> packageController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper,
            Lazy<IOrganizationController> organizationController,
            Lazy<IEcommerceController> ecommerceController,
            IHostingEnvironment hostingEnvironment)
        {
            _ecommerceController = ecommerceController;
            _hostingEnvironment = hostingEnvironment;
            _organizationController = organizationController;
            _userController = userController;
            _packageController = packageController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start Account Statement");

                var task = _taskManager.Value.TopTask;

                var adminEmailsToNotify = task.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();
                // bool.Parse accepts only "True" or "False", in any letter case; any other value
                // throws, the catch below logs it, and no statement is sent.
                var notifyToAdmin = bool.Parse(task.GetParamValue(NOTIFY_ON_ADMIN).ToString());
                _taskManager.Value.WriteParameter("adminEmails", adminEmailsToNotify);
                _taskManager.Value.WriteParameter("notifyToAdmin", notifyToAdmin);

                // The owner supplies the mail template, the HTML or text choice and the CSS
                // settings for every statement sent in this run.
                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                var accountStatements =
                    _ecommerceController.Value.GetAccountStatementsSimple(task.PackageId, DateTime.Today);

                foreach (var accountStatement in accountStatements)
                {
                    var userEmailTo = accountStatement.Item1.Email;

                    // Admin addresses are joined with ';' so that SendMessage can split them out
                    // again; an empty admin list leaves a trailing separator, and the split drops
                    // the empty entry it produces.
                    if (notifyToAdmin)
                        userEmailTo += ";" + adminEmailsToNotify;

                    SendMessage(user, userEmailTo, accountStatement.Item2);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write("End Account Statement");
        }

        private void SendMessage(TalleRex.CoreEnterpriseServer.UserInfo user, string emails, AccountStatementViewModel accountStatement)
        {
            _taskManager.Value.Write("SendMessage");

            var templateItem = _userController.Value.GetMailTemplate(user.UserId, "AccountStatementLetter");

            var emailSubject = templateItem.Subject;
            var bHtmlMail = user.HtmlMail;
            var body = bHtmlMail ? templateItem.HtmlBody : templateItem.TextBody;
            var from = templateItem.From;
            var cc = templateItem.CC;
            var priority = templateItem.Priority;

            // Builds the customer label; for example, company "North", product "Web" and
            // subscription 42 give "North 'Web id:42'".
            var customerName = string.Format("{0} '{1} id:{2}'",
                accountStatement.Customer.CompanyName, accountStatement.ProductName, accountStatement.SubscriptionId);


            var accountStatementTemplateModel = AccountStatementLetterExtension
                .GetModel(user.Id, customerName, accountStatement.Date, _userController);

            var templateHashtable = accountStatementTemplateModel
                .GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // Subject and body are evaluated against the same hashtable, so both can use the
            // letter's fields.
            emailSubject = _packageController.Value.EvaluateTemplate(emailSubject, templateHashtable);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

            // Empty entries from doubled or trailing separators are dropped, but duplicates are
            // kept, so an address listed twice gets two messages.
            var emailsToSend = emails.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            _taskManager.Value.WriteParameter("toEmails", emails);
            foreach (var emailToSend in emailsToSend)
            {
                _taskManager.Value.WriteParameter("from", from);
                _taskManager.Value.WriteParameter("email", emailToSend);
                _taskManager.Value.WriteParameter("subject", emailSubject);


                // The attachment is built inside the loop, so each recipient's message gets its
                // own attachment and stream, and the PDF is generated once per address.
                Attachment[] emailAttachments = PrepareAttachment(accountStatement);

                int res = _mailHelper.Value.SendMessage(from, emailToSend, cc,
                    emailSubject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, bHtmlMail, emailAttachments, templateItem.AipLabelId);

                // A result of 0 means the send succeeded; any other value is logged with its error
                // code, and the loop goes on to the next address.
                if (res == 0) _taskManager.Value.Write("SendMessage OK");
                else _taskManager.Value.WriteError("SendMessage error ", "error code", res.ToString());
            }

            _taskManager.Value.Write("End SendMessage");
        }

        private Attachment[] PrepareAttachment(AccountStatementViewModel accountStatement)
        {
            var attachmentsList = new List<Attachment>();

            // The generator renders the statement to a byte array, which a MemoryStream wraps for
            // the attachment; the file name combines the product name and the statement date.
            var asGenerator = new AccountStatementPdfGenerator(accountStatement, _userController, _organizationController);
            var stream = new MemoryStream(asGenerator.GenerateDocument(_packageController, _hostingEnvironment));
            var fileName = string.Format("AccountStatement_{0}_{1}.pdf", accountStatement.ProductName, accountStatement.Date);
            var attachment = new Attachment(stream, fileName, System.Net.Mime.MediaTypeNames.Application.Pdf);

            attachmentsList.Add(attachment);

            return attachmentsList.ToArray();
        }
    }
}
