/*
 * Runs a scheduled job that applies Office 365 service plan changes for one organization and mails
 * a per-user outcome report. DoWorkAsync reads the item id first, so the shared concurrency check
 * from ChangeO365LicensesTask can stop the run before anything else. It then reads the JSON action
 * list and initiator email, resolves the package owner as customer, reads a thread count from
 * system settings and calls the licenses controller. Any error is turned into a failed result. The
 * finally block then sends the report and deletes the task's schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using Newtonsoft.Json;
using EnterpriseBaseMailTemplateItem = TalleRex.EnterpriseServer.Base.MailTemplate.MailTemplateItem;
using ProviderServiceProviderItem = TalleRex.Providers.Base.Common.ServiceProviderItem;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using UsersLogInfoLetter = TalleRex.EnterpriseServer.Base.MailTemplate.Models.UsersLogInfoLetter;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class ChangeO365ServicePlansTask : SchedulerTask
    {
        /// <summary>
        /// Uses the same parameter keys as ChangeO365LicensesTask, except that no selected user id
        /// is read.
        /// </summary>
        public const string ScheduleTaskId = "SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS";
        public const string ItemIDParameter = "ITEM_ID";
        public const string ActionsDataSerializedParameter = "ACTIONS_DATA_SERIALIZED";
        public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

        private readonly IDataProvider _dataProvider;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOffice365LicensesController> _office365LicensesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly SecurityContext _securityContext;
        /// <summary>
        /// Supplies MaxThreadsNumber, which is passed with the actions to
        /// ChangeO365UsersServicePlans.
        /// </summary>
        private readonly Defer<ISystemController> _systemController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        public ChangeO365ServicePlansTask(
            SecurityContext securityContext,
            Defer<IOrganizationController> organizationController, Defer<IPackageController> packageController,
            Defer<ISystemController> systemController, Defer<IUserController> userController, ITaskManager taskManager, Defer<IMailHelper> mailHelper,
            IDataProvider dataProvider, Defer<IOffice365LicensesController> office365LicensesController)
        {
            _office365LicensesController = office365LicensesController;
            _dataProvider = dataProvider;
            _securityContext = securityContext;
            _organizationController = organizationController;
            _packageController = packageController;
            _systemController = systemController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        public override async Task DoWorkAsync()
        {
            // Completes at once, so the rest of the method runs synchronously.
            await Task.CompletedTask;

            // These are kept outside the try for the finally block. customer stays null and
            // initiatorEmail stays empty when an error or the concurrency check ends the try
            // before they are set.
            UserInfo customer = null;
            string initiatorEmail = "";
            List<ChangeO365LicenseResultObject> changeServicePlansResults = [];
            try
            {
                _taskManager.Write("Start ChangeO365ServicePlansTask");
                BackgroundTask topTask = _taskManager.TopTask;

                int itemId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());

                // The check runs before the other parameters are read. Returning still runs the
                // finally block, which reports on the empty result list and deletes the schedule.
                if (ChangeO365LicensesTask.CheckConcurrenceTasks(itemId, _taskManager, _office365LicensesController.Value))
                {
                    return;
                }

                string actionsDataSerialized = topTask.GetParamValue(ActionsDataSerializedParameter).ToString();
                initiatorEmail = topTask.GetParamValue(InitiatorEmailParameter).ToString();

                _taskManager.WriteParameter("itemId", itemId);
                _taskManager.WriteParameter("actionsDataSerialized", actionsDataSerialized);

                Organization organization = _organizationController.Value.GetOrganization(itemId);

                customer = _packageController.Value.GetPackageOwner(organization.PackageId);

                string[] actionsData = JsonConvert.DeserializeObject<string[]>(actionsDataSerialized);

                // Starts at 10, but the lambda overwrites it with the setting's value, passing 0
                // as GetInt's second argument. The 10 therefore remains only if the lambda is
                // never invoked.
                int maxThreadsNumber = 10;

                // The setting is read through ExecuteBehalf with id 1, not under the task's own
                // context.
                _securityContext.ExecuteBehalf(1, () =>
                {
                    return maxThreadsNumber = _systemController.Value.GetSystemSettings("MultithreadingSettings").GetInt("MaxThreadsNumber", 0);
                });

                // The returned list replaces the empty one; if the call throws, nothing is
                // assigned and the catch adds the only entry.
                changeServicePlansResults = _office365LicensesController.Value.ChangeO365UsersServicePlans(actionsData, maxThreadsNumber);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                // A synthetic failed result makes isFail true, so the report reads "Fail" even
                // when no user was processed, for example after a malformed ITEM_ID.
                changeServicePlansResults.Add(new ChangeO365LicenseResultObject
                {
                    ErrorCodes = [ex.Message],
                    IsSuccess = false
                });
            }
            finally
            {
                _taskManager.Write("End ChangeO365ServicePlansTask");
                // Any over an empty list is false, so a run that produced no results is reported
                // as "Success".
                bool isFail = changeServicePlansResults.Any(item => !item.IsSuccess);
                // Unlike the licenses task, the report is sent whatever the result count, before
                // the schedule is deleted.
                SendNotifyMessage(changeServicePlansResults, isFail, customer, initiatorEmail);
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Unlike ChangeO365LicensesTask, the format, CSS settings and fallback recipient come from
        /// the user who owns the top task rather than the package owner. The template is still
        /// looked up for customer.
        /// </summary>
        private void SendNotifyMessage(List<ChangeO365LicenseResultObject> changeServicePlansResult, bool isFail, UserInfo customer, string initiatorEmail)
        {
            UserInfoInternal customerAdmin = _userController.Value.GetUser(_taskManager.TopTask.UserId);
            bool htmlMail = customerAdmin.HtmlMail;

            EnterpriseBaseMailTemplateItem template = _userController.Value.GetMailTemplate(customer.UserId, "ChangeO365ServicePlansLetter");
            string from = template.From;
            string cc = template.CC;
            string subject = template.Subject;
            MailPriority priority = template.Priority;
            string body = htmlMail ? template.HtmlBody : template.TextBody;

            // Each result becomes one line keyed by its user principal name. A success reads
            // "'License' Success changed", and a failure reads "'License' Error " followed by its
            // error message.
            UsersLogInfoLetter model = new()
            {
                Customer = customer,
                Result = isFail ? "Fail" : "Success",
                UsersLogInfo = [.. changeServicePlansResult.Select(r => new UsersLogInfoLetter.UserLogInfo
                {
                    UserPrincipalName = r.UserPrincipalName,
                    Text = r.IsSuccess ? "'" + r.LicenseName + "' Success changed" : "'" + r.LicenseName + "' Error " + r.ErrorMessage
                })]
            };

            // Falls back to the task owner's email when the INITIATOR_EMAIL parameter was empty.
            var initiatorEmailToNotify = string.IsNullOrEmpty(initiatorEmail) ? customerAdmin.Email : initiatorEmail;

            TemplateHashtable templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

            _taskManager.WriteParameter("to", initiatorEmailToNotify);
            _taskManager.WriteParameter("subject", subject);

            _mailHelper.Value.SendMessage(from, initiatorEmailToNotify, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(customerAdmin.UserId), priority, htmlMail);
        }
    }
}
