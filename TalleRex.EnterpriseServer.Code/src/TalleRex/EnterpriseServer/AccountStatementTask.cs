/*
 * Mails each account statement due today for the running task's package, with a PDF of that
 * statement attached. DoWork reads the admin address list and the admin-copy flag from the running
 * task and asks the ecommerce controller for statements dated today. It then passes each statement
 * and its recipient list to SendMessage. SendMessage fills the statement letter template once per
 * statement and sends one mail per address, calling PrepareAttachment for every send. An exception
 * anywhere is logged and ends the whole run, so statements later in the list are not sent.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.Accounting;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common.HtmlRender;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;

namespace TalleRex.EnterpriseServer
{
    public class AccountStatementTask : SchedulerTask
    {
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start Account Statement");

                var taskParameters = TaskManager.TopTask;

                var adminEmails = taskParameters.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();
                // bool.Parse throws on a value other than "true" or "false", and so does a missing
                // parameter. Either lands in the catch below before any mail is sent.
                var notifyToAdmin = bool.Parse(taskParameters.GetParamValue(NOTIFY_ON_ADMIN).ToString());

                TaskManager.WriteParameter("adminEmails", adminEmails);
                TaskManager.WriteParameter("notifyToAdmin", notifyToAdmin);

                var packageOwner = PackageController.GetPackageOwner(taskParameters.PackageId);
                TaskManager.WriteParameter("user", packageOwner.Username);

                // Each item pairs a record whose Email is the customer's address (Item1) with the
                // view model used for both the letter and the PDF (Item2).
                var accountStatements = Singleton<EcommerceController>.Inst.GetAccountStatementsSimple(taskParameters.PackageId,
                    DateTime.Today);

                foreach (var accountStatement in accountStatements)
                {
                    var emails = accountStatement.Item1.Email;

                    if (notifyToAdmin)
                    {
                        emails = emails + ";" + adminEmails;
                    }

                    SendMessage(packageOwner, emails, accountStatement.Item2);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End Account Statement");
        }

        /// <summary>
        /// The letter text comes from the package owner's template, with the HTML or text body
        /// chosen by the owner's HtmlMail setting. It is evaluated once and then sent separately to
        /// each address. A non-zero code from MailHelper is logged as an error, but the remaining
        /// addresses are still tried.
        /// </summary>
        private void SendMessage(UserInfo user, string emails, AccountStatementViewModel accountStatement)
        {
            TaskManager.Write("SendMessage");

            var mailAccount = UserController.GetMailTemplate(user.UserId, TemplateName.AccountStatementLetter);
            var subject = mailAccount.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml ? mailAccount.HtmlBody : mailAccount.TextBody;
            var from = mailAccount.From;
            var cc = mailAccount.CC;
            var priority = mailAccount.Priority;

            // Labels the subscription for the template: company X, product Y and subscription 42
            // give X 'Y id:42'.
            var subName = $"{accountStatement.Customer.CompanyName} '{accountStatement.ProductName} id:{accountStatement.SubscriptionId}'";
            var templateHashtable = AccountStatementLetterExtension.GetModel(user.Id, subName, accountStatement.Date).GetTemplateHashtable();

            subject = PackageController.EvaluateTemplate(subject, templateHashtable);
            body = PackageController.EvaluateTemplate(body, templateHashtable);

            TaskManager.WriteParameter("toEmails", emails);

            foreach (string email in emails.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                TaskManager.WriteParameter("from", from);
                TaskManager.WriteParameter("email", email);
                TaskManager.WriteParameter("subject", subject);

                // A new PDF and stream are generated for every recipient, so no attachment object
                // is shared between sends.
                var attachments = PrepareAttachment(accountStatement);

                int result = MailHelper.SendMessage(
                    from,
                    email,
                    cc,
                    subject,
                    body,
                    UserController.GetUserGlobalMailCSSSettings(user.UserId),
                    priority,
                    isHtml,
                    attachments,
                    mailAccount.AipLabelId);

                if (result == 0)
                    TaskManager.Write("SendMessage OK");
                else
                    TaskManager.WriteError("SendMessage error ", "error code", result.ToString());
            }

            TaskManager.Write("End SendMessage");
        }

        /// <summary>
        /// Renders the statement to PDF bytes and wraps them in an in-memory attachment. The file
        /// name embeds the product name and the statement date in its default string form.
        /// </summary>
        private static Attachment[] PrepareAttachment(AccountStatementViewModel accountStatement)
        {
            var attachmentList = new List<Attachment>();

            var pdfGenerator = new AccountStatementPdfGenerator(accountStatement);
            var pdfStream = new MemoryStream(pdfGenerator.GenerateDocument());

            var pdfAttachmentName = $"AccountStatement_{accountStatement.ProductName}_{accountStatement.Date}.pdf";

            var pdfAttachment = new Attachment(pdfStream, pdfAttachmentName, "application/pdf");
            attachmentList.Add(pdfAttachment);

            return attachmentList.ToArray();
        }
    }
}
