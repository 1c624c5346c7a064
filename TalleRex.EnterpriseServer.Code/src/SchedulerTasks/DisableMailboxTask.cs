/*
 * Runs a one-shot mailbox disable job whose inputs come from the current top background task's
 * parameters: account id, organization item id, an archive flag and serialized mail forwardings.
 * On success it optionally exports the mailbox, downgrades the Exchange account, applies the
 * forwardings and emails the package owner a success notice. On any failure inside the try block
 * it marks the account Disabled and emails a failure notice instead. Either way, the finally block
 * clears the deleted-mailbox flag and removes the schedule that started the run.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Controllers are held as Defer wrappers and resolved through Value only when a step first
    /// needs them.
    /// </summary>
    public class DisableMailboxTask : SchedulerTask
    {
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IUserController> _userController;
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMailHelper> _mailHelper;

        public DisableMailboxTask(
            Defer<IOrganizationController> organizationController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IPackageController> packageController,
            Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager,
            Defer<IUserController> userController,
            IDataProvider dataProvider,
            Defer<IMailHelper> mailHelper)
        {
            _dataProvider = dataProvider;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _schedulerController = schedulerController;
            _taskManager = taskManager;
            _packageController = packageController;
            _userController = userController;
            _mailHelper = mailHelper;
        }

        public override async Task DoWorkAsync()
        {
            // Awaiting an already completed task adds no asynchrony, so the whole body runs
            // synchronously on the caller.
            await Task.CompletedTask;

            // All four inputs are read from this task's parameter bag; the parsing and lookups
            // below sit outside the try block, so an exception there leaves the method before
            // either notification or the cleanup in finally runs.
            BackgroundTask topTask = _taskManager.TopTask;

            int accountId = Convert.ToInt32(topTask.GetParamValue("ACCOUNT_ID"));
            int itemId = Convert.ToInt32(topTask.GetParamValue("ITEM_ID"));
            bool archive = Convert.ToBoolean(topTask.GetParamValue("ARCHIVE"));
            
            Organization org = _exchangeServerController.Value.GetOrganization(itemId, false);
            ExchangeAccount account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
            // The package owner is both the recipient of the notice and the name shown as the
            // person who deleted the mailbox.
            TalleRex.EnterpriseServer.Base.Users.UserInfo turnOffUser = _packageController.Value.GetPackageOwner(org.PackageId);
            var forwardings = ObjectUtils.Deserialize<global::System.Collections.Generic.List<ExchangeMailForwarding>>(topTask.GetParamValue("EMAIL_FORWARDINGS_XML").ToString());

            try
            {
                // Short-circuit evaluation means ExportMailbox is called only when archiving was
                // requested; a null result counts as failure and jumps to the catch, so the
                // downgrade and forwardings are skipped.
                if (archive && _organizationController.Value.ExportMailbox(org, account, itemId) == null)
                {
                    throw new Exception("Error acquired on mailbox archiving");
                }

                _exchangeServerController.Value.DowngradeExchangeAccount(itemId, accountId);

                _exchangeServerController.Value.SetEmailForwardings(itemId, forwardings, account, org);

                string organizationDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id);

                this.SendDeleteMailboxSuccessMessage(itemId, accountId, turnOffUser, organizationDisplayName, account.PrimaryEmailAddress);
            }
            catch (Exception ex)
            {
                // Mutates the account object loaded before the try and persists it; if
                // UpdateAccount itself throws, the finally block still runs but the exception
                // leaves the method.
                account.AccountStatus = ExchangeAccountStatus.Disabled;
                _exchangeServerController.Value.UpdateAccount(account);
                
                string organizationDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id);
                this.SendDeleteMailboxFailMessage(turnOffUser, organizationDisplayName, account.PrimaryEmailAddress, ex.Message);
            }
            finally
            {
                // Runs after both success and failure, resetting the deleted-mailbox flag to false
                // and deleting the schedule identified by the top task's ScheduleId.
                _dataProvider.SetDeletedExchangeMailbox(accountId, false);
                _schedulerController.Value.DeleteSchedule(topTask.ScheduleId);
            }

        }

        /// <summary>
        /// Builds template variables from a DeleteMailboxMessage, evaluates subject and HTML body
        /// against the same hashtable, and sends them to the user's own address. The itemId and
        /// accountId arguments do not feed into the message. Every exception is caught and logged
        /// as a warning, so a notification problem never reaches DoWorkAsync.
        /// </summary>
        public void SendDeleteMailboxSuccessMessage(int itemId, int accountId, TalleRex.EnterpriseServer.Base.Users.UserInfo user, string organizationName, string mailbox)
        {
            try
            {
                var template = _userController.Value.GetMailTemplate(user.UserId, "DeleteMailboxSuccessMessage");

                var variables = StatementModelExtension.GetTemplateHashtable(new DeleteMailboxMessage
                    {
                        OrganizationName = organizationName,
                        DeletedByUserDisplayName = user.FirstName + " " + user.LastName,
                        DeletedMailbox = mailbox
                    }, _userController.Value, _organizationController.Value);

                variables.AddProviderTitle(user.Id);
                variables.AddLogoUrl(user.Id, null);
                // Exposes the whole user object to the template, alongside the message fields,
                // provider title and logo entries.
                variables["user"] = user;

                string body = _packageController.Value.EvaluateTemplate(template.HtmlBody, variables);
                string subject = _packageController.Value.EvaluateTemplate(template.Subject, variables);

                global::System.Net.Mail.MailPriority priority = template.Priority;

                // Nothing is sent when the address is null or empty; a warning is logged instead.
                if (!string.IsNullOrEmpty(user.Email))
                {
                    _mailHelper.Value.SendMessage(template.From, user.Email, template.CC, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, true);
                }
                else
                {
                    _taskManager.WriteWarning("User email is empty. Notification message was not sent.");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("Notification message was not sent. " + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same steps as the success message but uses the failure template and adds the
        /// caught exception's message as ExceptionMessage.
        /// </summary>
        public void SendDeleteMailboxFailMessage(TalleRex.EnterpriseServer.Base.Users.UserInfo user, string organizationName, string mailbox, string exceptionMessage)
        {
            try
            {
                var template = _userController.Value.GetMailTemplate(user.UserId, "DeleteMailboxFailMessage");
                
                var variables = StatementModelExtension.GetTemplateHashtable(new DeleteMailboxMessage
                    {
                        OrganizationName = organizationName,
                        DeletedByUserDisplayName = user.FirstName + " " + user.LastName,
                        DeletedMailbox = mailbox,
                        ExceptionMessage = exceptionMessage
                    }, _userController.Value, _organizationController.Value);
                
                variables.AddProviderTitle(user.Id);
                variables.AddLogoUrl(user.Id, null);
                variables["user"] = user;

                string body = _packageController.Value.EvaluateTemplate(template.HtmlBody, variables);
                string subject = _packageController.Value.EvaluateTemplate(template.Subject, variables);

                global::System.Net.Mail.MailPriority priority = template.Priority;

                if (!string.IsNullOrEmpty(user.Email))
                {
                    _mailHelper.Value.SendMessage(template.From, user.Email, template.CC, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, true);
                }
                else
                {
                    _taskManager.WriteWarning("User email is empty. Notification message was not sent.");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("Notification message was not sent. " + ex.Message);
            }
        }
    }
}
