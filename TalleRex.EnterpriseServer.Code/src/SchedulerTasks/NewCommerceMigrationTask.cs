/*
 * Runs the bookkeeping around a New Commerce migration of an organization's Office 365 tenant. It
 * logs a start line, and its finally block clears the organization's NewCommerceMigrationInProcess
 * flag, logs the end and mails the result's info messages to a notification user. It then deletes
 * the schedule. The item id and the notify-user id come from the top task's parameters through
 * int.TryParse, so a non-numeric value becomes 0. A cancellation is rethrown and other exceptions
 * are logged, but the finally cleanup runs in both cases.
 */
using System.Collections.Generic;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.HostedSolution;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class NewCommerceMigrationTask : SchedulerTask
    {
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOffice365LicensesController> _office365LicensesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly IDataProvider _dataProvider;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        public NewCommerceMigrationTask(SecurityContext securityContext,
            Defer<IUserController> userController,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IOffice365LicensesController> office365LicensesController,
            ITaskManager taskManager,
            Defer<IMailHelper> mailHelper,
            IDataProvider dataProvider)
        {
            _securityContext = securityContext;
            _userController = userController;
            _packageController = packageController;
            _organizationController = organizationController;
            _office365LicensesController = office365LicensesController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _dataProvider = dataProvider;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            // Despite its name, taskStartDate holds the top task itself, and both parameters are
            // read from it.
            var taskStartDate = _taskManager.TopTask;
            var result = new ResultObject();

            // TryParse leaves itemId at 0 when the text is null or not a number, and that 0 is
            // then used for the settings lookup in finally.
            int.TryParse((string)taskStartDate.GetParamValue("ITEM_ID"), out var itemId);
            int.TryParse((string)taskStartDate.GetParamValue("USER_FOR_NOTIFY_ID"), out var userForNotifyId);

            try
            {
                _taskManager.Write("Start NewCommerceMigrationTask");

            }
            catch (OperationCanceledException)
            {
                // Rethrowing lets cancellation reach the scheduler; the finally block still clears
                // the flag and deletes the schedule first.
                throw;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception);
            }
            finally
            {
                // Reads, changes and writes back the whole settings object, so the organization is
                // no longer marked as mid-migration once the task ends.
                var tenantInfo = _organizationController.Value.GetOrganizationO365Settings(itemId);
                tenantInfo.NewCommerceMigrationInProcess = false;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, tenantInfo);

                _taskManager.Write("End NewCommerceMigrationTask");
                // The mail goes out before the schedule is deleted, so the task's record still
                // exists while mail is being sent.
                SendMailNotification(result.InfoMessages, userForNotifyId);

                // Deletion is done with the current security context's user id rather than the top
                // task's user.
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Loads the user and the "NewCommerceMigrationTaskLetter" template, and picks the HTML or
        /// text body by the user's HtmlMail setting. It fills placeholders from the user and
        /// messages, then sends one message per address.
        /// </summary>
        private void SendMailNotification(List<string> resultInfo, int userForNotificationId)
        {
            UserInfoInternal user = _userController.Value.GetUser(userForNotificationId);
            var isHtml = user.HtmlMail;

            var userMailTemplate = _userController.Value.GetMailTemplate(user.UserId, "NewCommerceMigrationTaskLetter");
            var from = userMailTemplate.From;
            var bcc = userMailTemplate.CC;
            var subject = userMailTemplate.Subject;
            var priority = userMailTemplate.Priority;

            var body = isHtml ? userMailTemplate.HtmlBody : userMailTemplate.TextBody;

            //Evaluate Template
            var evaluatorDictionary = new InfoMessagesLetter
            {
                User = user,
                InfoMessages = resultInfo,
            }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // Placeholders in the chosen body are replaced from the hashtable built for the user
            // and info messages.
            body = _packageController.Value.EvaluateTemplate(body, evaluatorDictionary);


            var to = user.Email;
            if (!string.IsNullOrEmpty(to))
            {
                // The user's Email field can hold several addresses separated by ';'; two
                // addresses so joined yield two trimmed entries, each logged and sent the same
                // subject and body separately.
                to.Split(';').Select(m => m.Trim()).ToArray().ToList().ForEach(t =>
                {
                    _taskManager.WriteParameter("to", t);
                    _taskManager.WriteParameter("subject", subject);

                    _mailHelper.Value.SendMessage(from, t, bcc, subject, body,
                        _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                        priority, isHtml, null, null, null, null);
                });
            }
        }
    }
}
