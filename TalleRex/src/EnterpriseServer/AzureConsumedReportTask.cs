/*
 * Builds Azure consumption spreadsheets for a package's billing periods and emails them: one
 * summary message to the address in the task parameters, then per-organization messages to
 * customers. DoWork reads the task parameters and the owner's billing start day into fields.
 * GenerateReports then collects one tagged tuple per consumed report, holding that report's own
 * spreadsheet, and DoWork splits the list by period tag for the admin and customer senders. Both
 * senders name periods through GetPeriodTitle, wrap bytes with PrepareAttachment and end in
 * SendMessage, which fills a mail template model and passes everything to the mail helper. The
 * period flags and start day are instance fields set in DoWork, so every other method relies on
 * DoWork having set them first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.Log;
using TalleRex.EnterpriseServer.Common.MailTemplate;

namespace TalleRex.EnterpriseServer
{
    public class AzureConsumedReportTask : SchedulerTask
    {
        /// <summary>
        /// Keys read from the top task. Each value is converted with ToString and parsed, so a
        /// missing key or text that is not a number or boolean throws and ends in DoWork's catch.
        /// </summary>
        private const string CustomerItemIdParameter = "CUSTOMER_ITEM_ID";
        private const string IncludeLastPeriodParameter = "INCLUDE_LAST_PERIOD";
        private const string IncludeCurrentPeriodParameter = "INCLUDE_CURRENT_PERIOD";
        private const string EmailParameter = "EMAIL";

        /// <summary>
        /// Each dependency is resolved on its first .Value access, so a run that fails early never
        /// creates the controllers used later.
        /// </summary>
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<IAzureChartsController> _azureChartsController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IOrganizationController> _organizationController;

        /// <summary>
        /// Set in DoWork and read by the generators and senders. If both flags are false, nothing
        /// is generated, no customer mail goes out, and the admin mail is still sent with no
        /// attachments and an empty period title.
        /// </summary>
        private bool _includeCurrentPeriod;
        private bool _includeLastPeriod;
        /// <summary>
        /// Day of the month on which a billing period starts, taken from the owner's
        /// AzureBillingPolicy setting.
        /// </summary>
        private int _azureBillingPeriodStartDay;
        /// <summary>
        /// Stored as Item1 of each generated tuple so DoWork can split the single result list by
        /// period.
        /// </summary>
        private string _currentPeriod = "currentPeriod";
        private string _lastPeriod = "lastPeriod";

        public AzureConsumedReportTask(
            Lazy<IPackageController> packageController,
            Lazy<IUserController> userController,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<IAzureChartsController> azureChartsController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper,
            Lazy<IOrganizationController> organizationController
        )
        {
            _organizationController = organizationController;
            _mailHelper = mailHelper;
            _packageController = packageController;
            _userController = userController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _azureChartsController = azureChartsController;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Any exception from parsing, lookups or sending is logged through WriteError and skips
        /// the remaining steps; the closing Write still runs afterwards.
        /// </summary>
        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start AzureConsumedReportTask");

                var task = _taskManager.Value.TopTask;
                string email = task.GetParamValue(EmailParameter).ToString();
                int customerItemId = int.Parse(task.GetParamValue(CustomerItemIdParameter).ToString());
                _includeCurrentPeriod = bool.Parse(task.GetParamValue(IncludeCurrentPeriodParameter).ToString());
                _includeLastPeriod = bool.Parse(task.GetParamValue(IncludeLastPeriodParameter).ToString());

                _taskManager.Value.WriteParameter("email", email);
                _taskManager.Value.WriteParameter("customerItemId", customerItemId);
                _taskManager.Value.WriteParameter("includeCurrentPeriod", _includeCurrentPeriod);
                _taskManager.Value.WriteParameter("includeLastPeriod", _includeLastPeriod);

                // The package owner supplies the billing settings, the mail template and the HTML
                // preference used later.
                UserInfo user = _packageController.Value.GetPackageOwner(task.PackageId);

                _taskManager.Value.WriteParameter("user", user.Username);

                var userSettings = _userController.Value.GetUserSettings(user.UserId, "AzurePolicy");
                var azureBillingPolicy = userSettings["AzureBillingPolicy"];
                // Only the text before the first ';' is used; for example, "5;anything" gives a
                // start day of 5.
                _azureBillingPeriodStartDay = int.Parse(azureBillingPolicy.Split(';')[0]);

                var reports = GenerateReports(task.PackageId, customerItemId);
                // GenerateReports returns both periods in one list, so the tags separate them
                // again here.
                var reportsCurrent = reports.Where(r => r.Item1 == _currentPeriod).ToList();
                var reportsLast = reports.Where(r => r.Item1 == _lastPeriod).ToList();

                // The admin mail gets only the report objects; SendAdminMessage builds one
                // combined spreadsheet per period from them instead of reusing the per-report
                // bytes.
                var adminReportsCurrent = reportsCurrent.Select(r => r.Item2).ToList();
                var adminReportsLast = reportsLast.Select(r => r.Item2).ToList();

                SendAdminMessage(adminReportsCurrent, adminReportsLast, user, email);

                // Only reports flagged for customer delivery that have an email address are kept.
                // SendCustomerMessage pairs the current and last lists by position, so both are
                // sorted by OrganizationItemId; positions refer to the same organization only when
                // both lists hold the same organizations.
                var customerReportsCurrent = reportsCurrent
                    .Where(r => r.Item2.NeedSendReportToCustomer && !String.IsNullOrEmpty(r.Item2.CustomerEmail))
                    .OrderBy(r => r.Item2.OrganizationItemId).Select(r => new Tuple<ConsumedReport, byte[]>(r.Item2, r.Item3)).ToList();
                var customerReportsLast = reportsLast
                    .Where(r => r.Item2.NeedSendReportToCustomer && !String.IsNullOrEmpty(r.Item2.CustomerEmail))
                    .OrderBy(r => r.Item2.OrganizationItemId).Select(r => new Tuple<ConsumedReport, byte[]>(r.Item2, r.Item3)).ToList();

                SendCustomerMessage(customerReportsCurrent, customerReportsLast, user);
            }
            catch (Exception e)
            {
                _taskManager.Value.WriteError(e);
            }

            _taskManager.Value.Write("End AzureBudgetWarningTask");
        }

        /// <summary>
        /// Adds at most two attachments, one per enabled period. Each is a single spreadsheet
        /// covering every report of that period, built with true as the first argument, unlike the
        /// per-report files that GenerateReportsForPeriod builds with false.
        /// </summary>
        private void SendAdminMessage(
            List<ConsumedReport> reportsCurrent,
            List<ConsumedReport> reportsLast,
            UserInfo user,
            String email)
        {
            var attachments = new List<System.Net.Mail.Attachment>();

            string periodTitles = "";

            if (_includeCurrentPeriod)
            {
                string currentPeriod = GetPeriodTitle(_azureBillingPeriodStartDay, 0);
                periodTitles += currentPeriod + "; ";

                var file = _azureSubscriptionsController.Value.GetOrganizationsAzureConsumedReportExcelData(
                    true,
                    reportsCurrent
                    );

                PrepareAttachment("AzureConsumptionReport_current_" + currentPeriod + ".xlsx", file.ToArray(), attachments);
            }

            if (_includeLastPeriod)
            {
                string lastPeriod = GetPeriodTitle(_azureBillingPeriodStartDay, -1);
                periodTitles += lastPeriod + "; ";

                var file = _azureSubscriptionsController.Value.GetOrganizationsAzureConsumedReportExcelData(
                    true,
                    reportsLast
                    );

                PrepareAttachment("AzureConsumptionReport_last_" + lastPeriod + ".xlsx", file.ToArray(), attachments);
            }

            // Titles are joined as "A; B; ". Trim removes the trailing space and TrimEnd(';') the
            // last separator, which leaves "A; B".
            SendMessage(user, email, periodTitles.Trim().TrimEnd(';'), attachments, false, null, null, reportsCurrent, reportsLast);
        }

        /// <summary>
        /// Sends one message per list position. Only a period whose report has ConsumedCost above 0
        /// adds an attachment, and if neither does, that position gets no mail. The recipient is
        /// taken from the contributing report, so the last-period address wins when both
        /// contribute.
        /// </summary>
        private void SendCustomerMessage(
            List<Tuple<ConsumedReport, byte[]>> reportsCurrent,
            List<Tuple<ConsumedReport, byte[]>> reportsLast,
            UserInfo user)
        {
            // The loop runs to the longer list's length, and each enabled period's list is indexed
            // with the same i.
            int reportsCount = Math.Max(reportsCurrent.Count, reportsLast.Count);

            for (int i = 0; i < reportsCount; i++ )
            {
                var attachments = new List<System.Net.Mail.Attachment>();
                var periodTitles = "";
                var email = "";

                if (_includeCurrentPeriod)
                {
                    var report = reportsCurrent[i];

                    if (report.Item1.ConsumedCost > 0)
                    {
                        string currentPeriod = GetPeriodTitle(_azureBillingPeriodStartDay, 0);

                        periodTitles += currentPeriod + "; ";

                        PrepareAttachment(
                            "AzureConsumptionReport_current_" + currentPeriod + ".xlsx",
                            report.Item2.ToArray(),
                            attachments
                            );

                        email = report.Item1.CustomerEmail;
                    }
                }

                if (_includeLastPeriod)
                {
                    var report = reportsLast[i];

                    if (report.Item1.ConsumedCost > 0)
                    {
                        string lastPeriod = GetPeriodTitle(_azureBillingPeriodStartDay, -1);

                        periodTitles += lastPeriod + "; ";

                        PrepareAttachment(
                            "AzureConsumptionReport_last_" + lastPeriod + ".xlsx",
                            report.Item2.ToArray(),
                            attachments
                            );

                        email = report.Item1.CustomerEmail;
                    }
                }

                if (attachments.Count > 0)
                {
                    // The model receives each enabled period's report even when that report had
                    // zero cost and added no attachment.
                    SendMessage(
                        user,
                        email,
                        periodTitles.Trim().TrimEnd(';'),
                        attachments,
                        true,
                        _includeCurrentPeriod ? reportsCurrent[i].Item1 : null,
                        _includeLastPeriod ? reportsLast[i].Item1 : null
                    );
                }
            }
        }

        /// <summary>
        /// Example: with start day 5 and offset 0, called on the 20th of month M, this gives start
        /// M/5 and end M/20 (today). With offset -1, the start is day 5 of the previous month and
        /// the end is startTime plus one month minus one day, i.e. M/4. Both dates are formatted
        /// yyyy-MM-dd and joined with an underscore.
        /// </summary>
        private string GetPeriodTitle(int azureBillingPeriodStartDay, int monthDecrementNumber)
        {
            DateTime dateTime = DateTime.Now.AddMonths(monthDecrementNumber);
            int year = dateTime.Year;
            int month = dateTime.Month;
            int startDay = azureBillingPeriodStartDay;

            DateTime startTime = new DateTime(year, month, startDay);
            // Only the current period ends on today's date; the previous period ends the day
            // before the next period starts.
            DateTime endTime = monthDecrementNumber == 0 ? new DateTime(year, month, dateTime.Day) : startTime.AddMonths(1).AddDays(-1);

            return $"{startTime:yyyy-MM-dd}_{endTime:yyyy-MM-dd}";
        }

        /// <summary>
        /// Current-period entries come first, then last-period ones; the order within each period
        /// is whatever the controller returns.
        /// </summary>
        private List<Tuple<String, ConsumedReport, byte[]>> GenerateReports(int packageId, int customerItemId)
        {
            var result = new List<Tuple<string, ConsumedReport, byte[]>>();

            if (_includeCurrentPeriod)
            {
                var currentDate = DateTime.Now;
                GenerateReportsForPeriod(_azureBillingPeriodStartDay, packageId, customerItemId, currentDate, result, _currentPeriod);
            }

            if (_includeLastPeriod)
            {
                var lastDate = DateTime.Now.AddMonths(-1);
                GenerateReportsForPeriod(_azureBillingPeriodStartDay, packageId, customerItemId, lastDate, result, _lastPeriod);
            }

            return result;
        }

        /// <summary>
        /// Queries reports using the billing date's year and month plus the configured start day.
        /// Each report gets its own spreadsheet so that a customer's attachment holds only their
        /// organization's data.
        /// </summary>
        private void GenerateReportsForPeriod(
            int azureBillingPeriodStartDay,
            int packageId,
            int customerItemId,
            DateTime billingDate,
            List<Tuple<string, ConsumedReport, byte[]>> result,
            string periodType
            )
        {
            var year = billingDate.Year;
            var month = billingDate.Month;
            var day = azureBillingPeriodStartDay;

            var consumedReports = _azureSubscriptionsController.Value.GetAzureConsumedReports(year, month, day, packageId, customerItemId);

            foreach (var consumedReport in consumedReports)
            {
                var file = _azureSubscriptionsController.Value.GetOrganizationsAzureConsumedReportExcelData(
                    false,
                    new List<ConsumedReport> { consumedReport }
                    );

                // The period tag lets DoWork split the combined list, and the bytes are kept so
                // customer mails can attach them directly.
                result.Add(new Tuple<string, ConsumedReport, byte[]>(periodType, consumedReport, file.ToArray()));
            }
        }

        /// <summary>
        /// The attachment reads from a MemoryStream over the given bytes and is labelled with the
        /// xlsx content type.
        /// </summary>
        private void PrepareAttachment(string name, byte[] fileData, List<System.Net.Mail.Attachment> attachments)
        {
            var memoryStream = new MemoryStream(fileData);
            System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(memoryStream, name,
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(attachment);
        }

        /// <summary>
        /// Customer mode fills spend figures from the two single reports. Admin mode totals
        /// ConsumedCostForProvider across the report lists and adds up a forecast for each
        /// current-period organization.
        /// </summary>
        private void SendMessage(UserInfo user, String email, string periodTitle, List<System.Net.Mail.Attachment> attachments,
            bool isCustomerReport, ConsumedReport currentReport = null, ConsumedReport lastReport = null,
            List<ConsumedReport> reportsCurrent = null, List<ConsumedReport> reportsLast = null)
        {
            _taskManager.Value.Write("SendMessage");

            // The template is the owner's AzureConsumedReportLetter; user.HtmlMail chooses between
            // its HTML and text body.
            var template = _userController.Value.GetMailTemplate(user.UserId, "AzureConsumedReportLetter");

            string from = template.From;
            string subject = template.Subject;
            bool isHtml = user.HtmlMail;
            string body = isHtml ? template.HtmlBody : template.TextBody;
            string copyTo = template.CC;
            System.Net.Mail.MailPriority priority = template.Priority;

            var model = new TalleRex.CoreEnterpriseServer.MailTemplate.Models.AzureConsumedReportLetter()
            {
                IsCustomerReport = isCustomerReport,
                Period = periodTitle
            };

            if (isCustomerReport)
            {
                if (currentReport != null)
                {
                    model.CurrentMonthDataExists = true;
                    model.Budget = currentReport.Budget;
                    // Rounded to two decimals, as are all the amounts placed in the model.
                    model.SpendAmountCurrentMonth = Math.Round(currentReport.ConsumedCost, 2);
                }
                if (lastReport != null)
                {
                    model.LastMonthDataExists = true;
                    // When both reports exist, this Budget overwrites the one taken from the
                    // current-period report.
                    model.Budget = lastReport.Budget;
                    model.SpendAmountLastMonth = Math.Round(lastReport.ConsumedCost, 2);
                }
            }
            else
            {
                double extCostForecast = 0.0;

                if (reportsCurrent != null)
                {
                    foreach (var r in reportsCurrent)
                    {
                        var year = r.BillingPeriodStartDate.Year;
                        var month = r.BillingPeriodStartDate.Month;

                        // Burn-rate data is requested for the month of the report's
                        // BillingPeriodStartDate, using today's day of the month.
                        var burnRateData = _azureChartsController.Value.GetAzureBurnRateData(
                            r.OrganizationItemId,
                            year,
                            month,
                            DateTime.Today.Day,
                            true,
                            new string[] {},
                            false
                        );

                        // The final forecast point of each organization is added; an empty
                        // forecast sequence adds 0 through LastOrDefault.
                        extCostForecast += burnRateData.ForecastValues.LastOrDefault();
                    }
                }

                // A null list gives 0. Example: provider costs of 1.234 and 2.5 sum to 3.734,
                // which rounds to 3.73.
                model.CurrentReportExtCost = reportsCurrent != null ? Math.Round(reportsCurrent.Sum(r => r.ConsumedCostForProvider), 2) : 0;
                model.CurrentReportExtCostForecast = Math.Round(extCostForecast, 2);
                model.LastReportExtCost = reportsLast != null ? Math.Round(reportsLast.Sum(r => r.ConsumedCostForProvider), 2) : 0;
            }

            // The same hashtable, built from the model, fills the placeholders in both the subject
            // and the body.
            TemplateHashtable hash = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // subject
            subject = _packageController.Value.EvaluateTemplate(subject, hash);

            // body
            body = _packageController.Value.EvaluateTemplate(body, hash);

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);

            // AIP labeling
            _taskManager.Value.WriteParameter("AipLabelId", template.AipLabelId);

            // The template's CC, priority and AIP label go through together with the owner's
            // global mail CSS settings.
            var error = _mailHelper.Value.SendMessage(from, email, copyTo, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, attachments.ToArray(),
                template.AipLabelId);

            // The helper returns a code, and any value other than 0 is logged as a failure.
            if (error != 0)
            {
                _taskManager.Value.WriteError("SendMessage error ", "error code", error.ToString());
            }
            else
            {
                _taskManager.Value.Write("SendMessage OK");
            }

            // The result code is logged under an empty parameter name whether or not the send
            // succeeded.
            _taskManager.Value.WriteParameter("", error);
            _taskManager.Value.Write("End SendMessage");
        }
    }
}
