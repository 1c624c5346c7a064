/*
 * Runs a scheduled check of Azure spending for the package owner and emails administrators when
 * total consumption has passed a warning threshold but not yet the limit. DoWork reads the admin
 * address list and the owner's "AzurePolicy" settings, derives the limit from those settings and
 * the package's systemwide spend quota, and sums consumption from GenerateReports. SendMessage
 * fills the "AzureSystemwideLimitWarningLetter" template and sends one mail per address, logging
 * each result. An exception anywhere in DoWork is logged on the task and ends the run without a
 * message.
 */
namespace TalleRex.EnterpriseServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TalleRex.CoreEnterpriseServer;
    using TalleRex.CoreEnterpriseServer.Base;
    using TalleRex.CoreEnterpriseServer.Base.Azure;
    using TalleRex.CoreEnterpriseServer.Base.MailTemplate;
    using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
    using TalleRex.CoreEnterpriseServer.MailTemplate;
    using TalleRex.EnterpriseServer.Code;
    using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
    using TalleRex.EnterpriseServer.Common.MailTemplate;

    public class AzureSystemwideLimitWarningTask : SchedulerTask
    {
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";

        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMailHelper> _mailHelper;

        public AzureSystemwideLimitWarningTask(
            Lazy<IPackageController> packageController,
            Lazy<IUserController> userController,
            Lazy<IMailHelper> mailHelper,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<ITaskManager> taskManager,
            Lazy<IOrganizationController> organizationController)
        {
            this._mailHelper = mailHelper;
            this._packageController = packageController;
            this._userController = userController;
            this._azureSubscriptionsController = azureSubscriptionsController;
            this._taskManager = taskManager;
            this._organizationController = organizationController;
        }

        public override void DoWork()
        {
            try
            {
                this._taskManager.Value.Write($"Start {nameof(AzureSystemwideLimitWarningTask)}");
                
                var topTask = this._taskManager.Value.TopTask;
                var adminEmails = this._taskManager.Value.TopTask
                    .GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();

                this._taskManager.Value.WriteParameter("adminEmails", adminEmails);

                var owner = this._packageController.Value.GetPackageOwner(topTask.PackageId);

                this._taskManager.Value.WriteParameter("user", owner.Username);

                var userSettings= this._userController.Value.GetUserSettings(owner.UserId, "AzurePolicy");
                // All billing settings come from one semicolon-separated "AzureBillingPolicy"
                // value: element 0 serves as the billing period start day, element 3 as the cost
                // limit and element 4 as the warning percentage.
                int startDayOfConsumption = userSettings.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 0);
                double maxCostSetupForSubscription= userSettings.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 3);
                int maxSystemwideSpendQuotaVal= this._packageController.Value.GetPackageQuota(topTask.PackageId, "Mos.AzureMaxSystemwideSpend").QuotaAllocatedValue;
                // A quota of -1 leaves the settings limit in force; otherwise the smaller value
                // wins, so settings 1000 and quota 800 give a limit of 800.
                double limit = maxSystemwideSpendQuotaVal == -1 ? maxCostSetupForSubscription : Math.Min(maxCostSetupForSubscription, maxSystemwideSpendQuotaVal);
                double warningThresholdPercentage = userSettings.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 4);

                // Only reports with positive consumed cost are kept, and the same filtered array
                // is both summed and listed in the mail.
                var reports = this.GenerateReports(startDayOfConsumption, owner, topTask.PackageId, 0).Where(r=>r.ConsumedCostForProvider>0).ToArray();
                double consumption = reports.Sum(r => r.ConsumedCostForProvider);
                // Both ends are exclusive: with limit 800 and threshold 80 a mail goes out only
                // for consumption above 640 and below 800, so reaching the limit itself sends
                // nothing; the division is floating point because the percentage is a double.
                if (consumption > limit * (warningThresholdPercentage/100)
                    && consumption < limit)
                {
                    this.SendMessage(owner, adminEmails, reports, warningThresholdPercentage, limit);
                }
            }
            catch (Exception ex)
            {
                this._taskManager.Value.WriteError(ex);
            }

            this._taskManager.Value.Write($"End {nameof(AzureSystemwideLimitWarningTask)}");
        }

        protected List<ConsumedReport>  GenerateReports(int azureBillingPeriodStartDay, UserInfo user, int packageId, int customerItemId)
        {
            // The current local year and month are passed with the configured start day as
            // separate values, together with the given package and customer item ids.
            DateTime now = DateTime.Now;
            int year = now.Year;
            int month = now.Month;
            int startDay = azureBillingPeriodStartDay;
            List<ConsumedReport> customerActiveSubscriptions = _azureSubscriptionsController.Value.GetAzureConsumedReports(
                year, month, startDay, packageId, customerItemId);
            return customerActiveSubscriptions;
        }

        protected void SendMessage(UserInfo user, string adminEmails, ConsumedReport[] reports, double warningPercentage, double consumptionLimit)
        {
            this._taskManager.Value.Write("SendMessage");
            MailTemplateItem mailTemplate = _userController.Value.GetMailTemplate(user.UserId, "AzureSystemwideLimitWarningLetter");
            string subject = mailTemplate.Subject;
            bool isHtml = user.HtmlMail;
            string text = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
            var azureSystemwideLimitWarningLetter = AzureSystemwideLimitWarningLetterExtension.GetModel(user.UserId, reports, warningPercentage, consumptionLimit, this._userController);

            TemplateHashtable templateHashHable = azureSystemwideLimitWarningLetter.GetTemplateHashtable(
                this._userController.Value, this._organizationController.Value);

            text = _packageController.Value.EvaluateTemplate(text, templateHashHable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashHable);

            string from = mailTemplate.From;

            string cc = mailTemplate.CC;
            System.Net.Mail.MailPriority priority = mailTemplate.Priority;

            this._taskManager.Value.WriteParameter("toEmails", adminEmails);
            // Empty entries are dropped but addresses are not trimmed; each address gets its own
            // message and a failed send does not stop the remaining ones.
            foreach (var email in adminEmails.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                this._taskManager.Value.WriteParameter("from", from);
                this._taskManager.Value.WriteParameter("email", email);
                this._taskManager.Value.WriteParameter("subject", subject);
               
                int success = _mailHelper.Value.SendMessage(from, email, cc, subject, text, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, null);
                // A return of 0 counts as success; any other value is written to the task as an
                // error with that code, without throwing.
                if (success == 0)
                {
                    this._taskManager.Value.Write("SendMessage OK");
                }
                else
                {
                    this._taskManager.Value.WriteError("SendMessage error ", "error code", success.ToString());
                }
            }

            this._taskManager.Value.Write("End SendMessage");
        }
    }
}
