/*
 * Scheduled task that handles Azure subscriptions whose consumed cost has gone past the suspend
 * threshold. It reads the same top-task parameters as the exceed task and passes field 0 of the
 * owner's AzureBillingPolicy to the inherited GenerateReports. Only reports over the threshold
 * whose subscription is still Enabled are kept. For each of these it mails the
 * AzureBudgetSuspendLetter through the inherited SendMessage and, if the report asks for it,
 * suspends the subscription. Exceptions are logged and end the run.
 */
using System;
using System.Linq;
using TalleRex.Core.Common.Enums;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreBase;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution.Azure;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class AzureBudgetSuspendTask : AzureBudgetWarningTask
    {
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<ITaskManager> _taskManager;
        /// <summary>
        /// Parameter keys read from the top task, with the same names the exceed task uses.
        /// </summary>
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";


        public AzureBudgetSuspendTask(
            Lazy<IPackageController> packageController,
            Lazy<IUserController> userController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper
        )
            : base(packageController, userController, organizationController, azureSubscriptionsController, taskManager, mailHelper)
        {
            _organizationController = organizationController;
            _packageController = packageController;
            _userController = userController;
            _organizationController = organizationController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start AzureBudgetExceedTask");
                BackgroundTask topTask = _taskManager.Value.TopTask;

                string adminEmails = topTask.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();
                int customerId = int.Parse(topTask.GetParamValue(CUSTOMER_ITEM_ID).ToString());
                bool notifyToAdmin = bool.Parse(topTask.GetParamValue(NOTIFY_ON_ADMIN).ToString());

                _taskManager.Value.WriteParameter("adminEmails", adminEmails);
                _taskManager.Value.WriteParameter("customerItemId", customerId);
                _taskManager.Value.WriteParameter("notifyToAdmin", notifyToAdmin);

                CoreEnterpriseServer.UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                // Only field 0 of the semicolon-separated policy is used here. There is no
                // per-organization alert check, so every report that passes the filter is mailed.
                var userSetting = _userController.Value.GetUserSettings(user.UserId, "AzurePolicy")["AzureBillingPolicy"];
                var globalSendOnBudgetExceedings = int.Parse(userSetting.Split(';')[0]);

                // Keeps reports where ConsumedCost > Budget × SuspendPercentage / 100 and the
                // subscription is Enabled. With Budget 1000 and SuspendPercentage 120, a cost of
                // 1250 qualifies and 1150 does not. The Enabled check skips a subscription that is
                // already suspended on later runs.
                var reports = GenerateReports(globalSendOnBudgetExceedings, topTask.PackageId, customerId).Where(r => r.Item1.Budget * (r.Item1.SuspendPercentage / 100d) < r.Item1.ConsumedCost && r.Item1.SubscriptionState == MosSubscriptionState.Enabled).ToArray();

                // One exception, whether from mailing or from suspending, stops every report after
                // it in the loop.
                foreach (Tuple<ConsumedReport, byte[]> item in reports)
                {
                    var template = _userController.Value.GetMailTemplate(user.UserId, EmailTypes.AzureBudgetSuspendLetter.ToString());
                    var isHtml = user.HtmlMail;
                    var report = item.Item1;
                    var p = AzureBudgetLetterExtension.GetModel(report, EmailTypes.AzureBudgetSuspendLetter.ToString());
                    string subject = template.Subject;
                    string body = isHtml ? template.HtmlBody : template.TextBody;
                    var filename = $"Report_{p.OrganizationName}_{p.Period}.xlsx";

                    var templateHashtable = StatementModelExtension.GetTemplateHashtable(p, _userController.Value, _organizationController.Value);
                    subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
                    body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

                    // The mail is sent before suspending, so an exception while sending leaves
                    // that subscription unsuspended.
                    SendMessage(user, subject, body, isHtml, notifyToAdmin, adminEmails, report, filename, item.Item2, template);

                    // Suspension happens only when the report's AutomaticallySuspendSubscription
                    // is set; otherwise the mail is the only action taken.
                    if (report.AutomaticallySuspendSubscription)
                    {
                        _azureSubscriptionsController.Value.SuspendAzureSubscription(report.OrganizationItemId);
                        _taskManager.Value.Write("Subscription Automatically Suspended.");
                    }
                }

            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            // Reached after a successful run or after the error has been logged.
            _taskManager.Value.Write("End AzureBudgetExceedTask");
        }
    }

}
