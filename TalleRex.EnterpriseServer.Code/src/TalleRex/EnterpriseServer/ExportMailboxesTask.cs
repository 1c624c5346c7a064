/*
 * Exports a single mailbox to an archive and reports the outcome by mail. DoWork reads the mailbox
 * address, organization item ID, store path and archive flags from the task parameters. It finds
 * the Exchange account by ID when ACCOUNT_ID is positive, otherwise by address. It then runs an
 * Exchange Online export for O365 users and an on-premises export for account types other than
 * User. If either export ran, SendMailNotification mails the result to the DELETED_BY_ID user's
 * address using the template of the user the task runs as. The finally block resets the account
 * status to Active and, when asked, deletes the schedule.
 */
using System;
using System.Linq;
using System.Threading;
using System.Net.Mail;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.OS;
using TalleRex.Providers.Common;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate;

namespace TalleRex.EnterpriseServer
{
    public class ExportMailboxesTask : SchedulerTask
    {
        private static readonly string ITEM_ID = "ITEM_ID";
        private static readonly string MAILBOX_SMTP_ADDRESS = "MAILBOX_SMTP_ADDRESS";
        private static readonly string STORE_PATH = "STORE_PATH";
        private static readonly string ARCHIVE_ONLINE_MAILBOX = "ARCHIVE_ONLINE_MAILBOX";
        private static readonly string ARCHIVE_MAILBOX = "ARCHIVE_MAILBOX";
        private static readonly string ARCHIVES_LINK = "ARCHIVES_LINK";
        private static readonly string REMOVE_SCHEDULE_AFTER_EXECUTION = "REMOVE_SCHEDULE_AFTER_EXECUTION";
        private static readonly string DELETED_BY_ID = "DELETED_BY_ID";
        private static readonly string ACCOUNT_ID = "ACCOUNT_ID";

        public override void DoWork()
        {
            // These values live outside the try block so the finally block can use them even when
            // reading the parameters fails. In that case an empty address is passed to
            // UpdateAccountStatus.
            string mailboxSmtpAddress = string.Empty;
            bool removeScheduleAfterExecution = false;
            int accountId = 0;
            try
            {
                TaskManager.Write("Start ExportExchangeOnlineMailbox");
                BackgroundTask topTask = TaskManager.TopTask;

                //Get user who scheduled task and user who is defined like owner of mailbox
                UserInfoInternal user = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
                mailboxSmtpAddress = (TaskManager.TopTask.GetParamValue(MAILBOX_SMTP_ADDRESS)).ToString();
                var accountIdParam = topTask.GetParamValue(ACCOUNT_ID);
                if (topTask.GetParamValue(ACCOUNT_ID) != null)
                {
                    // When the value is not positive, the account is found by its SMTP address
                    // below.
                    accountId = Utils.ParseInt((topTask.GetParamValue(ACCOUNT_ID)).ToString(), 0);
                }
                string storePath = (topTask.GetParamValue(STORE_PATH)).ToString();
                // int.Parse throws on a missing or non-numeric ITEM_ID. The exception is caught
                // below, so no export runs, but the finally block still executes.
                int itemId = int.Parse((topTask.GetParamValue(ITEM_ID)).ToString());
                removeScheduleAfterExecution = Utils.ParseBool(topTask.GetParamValue(REMOVE_SCHEDULE_AFTER_EXECUTION), false);
                bool archiveMailbox = Utils.ParseBool(topTask.GetParamValue(ARCHIVE_MAILBOX), false);
                bool archiveOnlineMailbox = Utils.ParseBool(topTask.GetParamValue(ARCHIVE_ONLINE_MAILBOX), false);
                string archivesLink = (topTask.GetParamValue(ARCHIVES_LINK)).ToString();
                // Convert.ToInt32 turns a null parameter into 0 instead of throwing.
                int deletedBy = Convert.ToInt32(TaskManager.TopTask.GetParamValue(DELETED_BY_ID));
                UserInfoInternal user2 = UserController.GetUserInternally(deletedBy);

                TaskManager.WriteParameter("ItemId", itemId);
                TaskManager.WriteParameter("mailboxSmtpAddress", mailboxSmtpAddress);
                TaskManager.WriteParameter("enableMailboxArchiving", archiveMailbox);
                TaskManager.WriteParameter("enableOnlineMailboxArchiving", archiveOnlineMailbox);
                TaskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);
                TaskManager.WriteParameter("deletedBy", deletedBy);
                TaskManager.WriteParameter("sendMessageToUser.Email", user2.Email);
                UserInfo topUser = PackageController.GetPackageOwner(topTask.PackageId);

                ExchangeAccount account;
                if (accountId > 0)
                {
                    account = ExchangeServerController.GetAccountById(accountId);
                }
                else
                {
                    account = ExchangeServerController.GetAccountByAccountName(mailboxSmtpAddress);
                }

                Organization org = OrganizationController.GetOrganization(itemId, false);
                OrganizationUser orgUser = OrganizationController.GetUserGeneralSettings(itemId, account.AccountId); ;
                TaskManager.WriteParameter("account.AccountId", account.AccountId);
                TaskManager.WriteParameter("user", topUser.Username);
                bool exchOnlineMailboxesArchived = false;
                bool actionsResult = true;

                // The online export needs both the flag and an O365 account. If no online mailbox
                // is found, the export is skipped without a log line and
                // exchOnlineMailboxesArchived stays false.
                if (archiveOnlineMailbox && orgUser.IsO365Account)
                {
                    TaskManager.Write("IsO365Account");
                    var eMailbox = ExchangeOnlineController.GetExchangeOnlineMailbox(itemId, mailboxSmtpAddress);
                    if (eMailbox != null) {
                        TaskManager.Write("mailboxExists");
                        exchOnlineMailboxesArchived = true;
                        var result = MicrosoftOnlineServicesController.ExportExchangeOnlineMailbox(
                            itemId, mailboxSmtpAddress, out var missedMessages, logLine =>
                            {
                                // Each log line is prefixed with the current thread's managed ID
                                // as two digits, so thread 7 produces "T07 ...".
                                TaskManager.Write($"T{Thread.CurrentThread.ManagedThreadId:00} {logLine}");
                            },
                            storePath);
                        if (!result.IsSuccess)
                        {
                            actionsResult = false;
                            foreach (var errorCode in result.ErrorCodes)
                            {
                                TaskManager.WriteError(errorCode);
                            }
                        }

                        // A count above 300 is only logged as an error. It does not clear
                        // actionsResult, so on its own it does not change the result text or cause
                        // the exception below.
                        if (missedMessages > 300)
                        {
                            TaskManager.WriteError($"Number of Missed and bad Mailbox Items ({missedMessages}) exceed 300 limit.");
                        }
                    }
                }
                    // exchOnlineMailboxesAlreadyArchived is set only when the on-premises export
                    // below runs.
                    bool exchOnlineMailboxesAlreadyArchived = false;
                    bool logResult = true;

                    // Every account type except User goes through the on-premises export. A null
                    // result from that export is what marks it as failed.
                    if (archiveMailbox && account.AccountType != ExchangeAccountType.User)
                    {
                        TaskManager.Write("!= ExchangeAccountType.User");
                        exchOnlineMailboxesAlreadyArchived = true;
                        var resultInfo = OrganizationController.ExportMailbox(org, account, itemId);
                    if (resultInfo == null)
                    {
                        logResult = false;
                    }
                }
                    TaskManager.Write("resultInfo");

                    // The result reads "with Errors" if either export failed; otherwise it reads
                    // "Success".
                    string stringResult = (!logResult || !actionsResult) ? "with Errors" : "Success";
                    // If both exports ran, the type is "Online and Onpremise"; if only the
                    // on-premises one ran, "Onpremise"; if only the online one ran, "Online". If
                    // neither ran, the type is empty and no notification is sent.
                    string stringType = (exchOnlineMailboxesArchived && exchOnlineMailboxesAlreadyArchived) ? "Online and Onpremise" : exchOnlineMailboxesAlreadyArchived ? "Onpremise" : exchOnlineMailboxesArchived ? "Online" : "";
                TaskManager.WriteParameter("mailboxType", stringType);
                if (exchOnlineMailboxesArchived || exchOnlineMailboxesAlreadyArchived)
                {
                    TaskManager.Write("SendMailNotification");
                    var statementModel = MailboxArchiveResultMessageExtension.GetModel(mailboxSmtpAddress, stringType, stringResult, itemId, account.AccountId, archivesLink);
                    // The template comes from the user the task runs as. The recipient is the
                    // address of the DELETED_BY_ID user.
                    SendMailNotification(user, user2.Email, statementModel);
                }
                if (!logResult || !actionsResult)
                {
                    // The exception is thrown after the notification has been sent, so a failed
                    // export is both mailed and logged as an error in the catch block.
                    throw new Exception("Error acquired on mailbox archiving");
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                // This runs whether the export succeeded, failed or threw, so the account always
                // ends up marked Active.
                ExchangeServerController.UpdateAccountStatus(mailboxSmtpAddress, ExchangeAccountStatus.Active);
                if (removeScheduleAfterExecution)
                {
                    // The schedule removed is the one belonging to the current top task.
                    SchedulerController.DeleteSchedule(TaskManager.TopTask.ScheduleId);
                }
            }
            TaskManager.Write("End ExportExchangeOnlineMailbox");
        }

        /// <summary>
        /// The template and the HTML preference are taken from user. Only the recipient address
        /// comes from the caller. A return code of 0 counts as success; any other code is logged as
        /// an error together with its value.
        /// </summary>
        private static void SendMailNotification(UserInfo user, string email, StatementModel model)
        {
            TaskManager.Write("SendMailboxArchiveResultNotification");

            MailTemplateItem template = UserController.GetMailTemplate(user.UserId, "MailboxArchiveResultMessage");

            string from = template.From;
            string subject = template.Subject;
            bool isHtml = user.HtmlMail;
            string body = isHtml ? template.HtmlBody : template.TextBody;
            TemplateHashtable hashtable = model.GetTemplateHashtable();
            subject = PackageController.EvaluateTemplate(subject, hashtable);
            body = PackageController.EvaluateTemplate(body, hashtable);
            MailPriority priority = template.Priority;
            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);
            int retCode = MailHelper.SendMessage(from, email, null, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
            if (retCode == 0)
            {
                TaskManager.Write("SendMailboxArchiveResultNotification OK");
            }
            else
            {
                TaskManager.WriteError("SendMailboxArchiveResultNotification error ", new string[] {
                    "error code",
                    retCode.ToString()
                });
            }
            // The return code is logged under an empty parameter name.
            TaskManager.WriteParameter("", retCode);
            TaskManager.Write("End SendMailboxArchiveResultNotification");
        }
    }
}
