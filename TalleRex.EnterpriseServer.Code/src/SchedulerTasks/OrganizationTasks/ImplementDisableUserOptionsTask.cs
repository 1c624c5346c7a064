/*
 * Applies a set of disable options to one organization account as a scheduled job, then mails a
 * report letter about the outcome. DoWorkAsync reads the item id, account id, JSON options and
 * initiator email from the top background task. It resolves the organization, its package owner
 * and the account, and passes everything to the organization controller, which adds any business
 * errors to a shared list. A finally block logs those errors, sends the letter through
 * SendNotifyMessage and deletes the schedule. It runs even when cancellation is rethrown.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks
{
    public class ImplementDisableUserOptionsTask : SchedulerTask 
    {
        SecurityContext _securityContext;
        IUserController _userController;
        IOrganizationController _organizationController;
        IPackageController _packageController;
        IMailHelper _mailHelper;
        ITaskManager _taskManager;
        IDataProvider _dataProvider;

        public ImplementDisableUserOptionsTask(SecurityContext securityContext, IUserController userController, IOrganizationController organizationController,
            IPackageController packageController, IMailHelper mailHelper, ITaskManager taskManager, IDataProvider dataProvider)
        {
            _securityContext = securityContext;
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _taskManager = taskManager;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// The locals are declared before the try so the finally block can still use them for the
        /// letter when a step fails partway through.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            Base.Users.UserInfo customer = null;
            string initiatorEmail = "";
            DisableUserOptions options = null;
            OrganizationUser account = null;
            // The controller appends problems to this list instead of throwing, so a run can
            // finish without an exception and still count as failed.
            List<BusinessError> errors = new List<BusinessError>();
            bool hasException = false;

            try
            {
                _taskManager.Write("Start ImplementDisableUserOptionsTask");

                var topTask = _taskManager.TopTask;
                int itemId = ScheduleTaskParametersHelper.GetIntParameter(topTask, "ITEM_ID", _taskManager);
                int accountId = ScheduleTaskParametersHelper.GetIntParameter(topTask, "ACCOUNT_ID", _taskManager);
                var optionsString = ScheduleTaskParametersHelper.GetStringParameter(topTask, "OPTIONS", _taskManager);
                options = JsonConvert.DeserializeObject<DisableUserOptions>(optionsString);

                initiatorEmail = ScheduleTaskParametersHelper.GetStringParameter(topTask, "INITIATOR_EMAIL", _taskManager);

                // The real password is set aside and masked while the options are logged, then
                // restored before the controller receives the options.
                var password = options.Password;
                options.Password = "********";

                _taskManager.WriteParameter("itemId", itemId);
                _taskManager.WriteParameter("accountId", accountId);
                _taskManager.WriteParameter("options", JsonConvert.SerializeObject(options, Formatting.Indented));
                _taskManager.WriteParameter("initiatorEmail", initiatorEmail);

                options.Password = password;

                var org = _organizationController.GetOrganization(itemId);
                // The customer is the owner of the organization's package, and the letter template
                // is looked up under this user.
                customer = _packageController.GetPackageOwner(org.PackageId);

                account = _organizationController.GetAccount(itemId, accountId);

                await _organizationController.ImplementAllDisableUserOptions(itemId, accountId, options, errors, account);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                hasException = true;
                _taskManager.WriteError(ex);
            }
            finally
            {
                // If the failure came before customer or options were assigned, SendNotifyMessage
                // throws, and this inner catch only logs it. That run sends no letter, but the
                // schedule is still deleted below.
                try
                {
                    foreach (var errorItem in errors)
                    {
                        _taskManager.WriteError(errorItem.Code + ": " + errorItem.Message);
                    }

                    // The letter counts as failed when the controller reported errors or an
                    // exception was thrown while applying the options.
                    var isFail = errors.Count != 0 || hasException;

                    SendNotifyMessage(isFail, customer, initiatorEmail, options, account, errors);
                }
                catch(Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                _taskManager.Write("End ImplementDisableUserOptionsTask");
                // Each run removes its own schedule afterwards, whatever the result.
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
        }

        private void SendNotifyMessage(bool isFail, Base.Users.UserInfo customer, string initiatorEmail, DisableUserOptions options, OrganizationUser account, List<BusinessError> errors)
        {
            // The provider is the owner of the top task's package, not the organization's. It
            // decides HTML or text mail, it is the fallback recipient and it supplies the global
            // mail CSS.
            var provider = _packageController.GetPackageOwner(_taskManager.TopTask.PackageId);
            var isHtml = provider.HtmlMail;
            var template = _userController.GetMailTemplate(customer.UserId, "ImplementDisableUserOptionsLetter");
            string from = template.From;
            string cc = template.CC;
            string subject = template.Subject;
            global::System.Net.Mail.MailPriority priority = template.Priority;
            string body = isHtml ? template.HtmlBody : template.TextBody;

            // GetValueOrDefault turns each option left unset in the JSON into false, so the letter
            // shows it as not applied.
            var hash = new Base.MailTemplate.Models.ImplementDisableUserOptionsLetter
            {
                IsFail = isFail,
                Account = account,
                Errors = errors,
                RemoveAllMobileDevices = options.RemoveAllMobileDevices.GetValueOrDefault(),
                RemoveAllRules = options.RemoveAllRules.GetValueOrDefault(),
                ResetPassword = options.ResetPassword.GetValueOrDefault(),
                RemoveFromAllGroups = options.RemoveFromAllGroups.GetValueOrDefault(),
                HideFromGlobalAddressList = options.HideFromGlobalAddressList.GetValueOrDefault(),
                DisableOneDriveSharing = options.DisableOneDriveSharing.GetValueOrDefault(),
                RevokeAllSessions = options.RevokeAllSessions.GetValueOrDefault()
            }.GetTemplateHashtable(_userController, _organizationController);

            // Body and subject are both evaluated against the same hashtable, so placeholders work
            // in either one.
            body = _packageController.EvaluateTemplate(body, hash);
            subject = _packageController.EvaluateTemplate(subject, hash);

            string to = string.IsNullOrEmpty(initiatorEmail) ? provider.Email : initiatorEmail;

            _taskManager.WriteParameter("to", to);
            _taskManager.WriteParameter("subject", subject);

            _mailHelper.SendMessage(from, to, cc, subject, body, _userController.GetUserGlobalMailCSSSettings(provider.UserId), priority, isHtml);
        }
    }
}
