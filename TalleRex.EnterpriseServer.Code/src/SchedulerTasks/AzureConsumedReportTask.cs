/*
 * Builds Azure consumption spreadsheets for the organisations of a package, for the current
 * billing period, the previous one or both. It mails one combined report to the address in the
 * task parameters, and mails each flagged customer its own organisation's report. DoWorkAsync
 * reads the task parameters and the owner's billing start day into instance fields, then calls
 * GenerateReports to collect per-organisation tuples tagged by period. Those tuples feed
 * SendAdminMessageAsync and then SendCustomerMessageAsync; both upload the spreadsheets through
 * ReportBlobUploadHelper and end in SendMessage, which fills the mail template. Every later method
 * reads the fields DoWorkAsync sets, so it must run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduler task whose work is done in DoWorkAsync; the period flags and start day are
    /// instance state shared by all helper methods during one run.
    /// </summary>
    public class AzureConsumedReportTask : SchedulerTask
    {
        /// <summary>
        /// Parameter names read from the top background task; each value is converted with ToString
        /// and then parsed, except the e-mail, which is used as is.
        /// </summary>
        private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
        private static readonly string INCLUDE_LAST_PERIOD = "INCLUDE_LAST_PERIOD";
        private static readonly string INCLUDE_CURRENT_PERIOD = "INCLUDE_CURRENT_PERIOD";
        private static readonly string EMAIL = "EMAIL";

        /// <summary>
        /// Each service is reached through .Value at the point of use, not in the constructor.
        /// </summary>
        private readonly Defer<IAzureChartsController> _azureChartsController;
        private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IReportBlobService> _reportBlobService;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        /// <summary>
        /// Tags stored as the first tuple item in GenerateReports, so DoWorkAsync can split the
        /// combined result list back into periods.
        /// </summary>
        private readonly string _currentPeriod = "currentPeriod";
        private readonly string _lastPeriod = "lastPeriod";

        /// <summary>
        /// Day of month on which a billing period starts; it is passed to GetAzureConsumedReports
        /// and used by GetPeriodTitle to build attachment names and mail titles.
        /// </summary>
        private int _azureBillingPeriodStartDay;
        private bool _includeCurrentPeriod;
        private bool _includeLastPeriod;


        public AzureConsumedReportTask(Defer<IPackageController> packageController, Defer<IUserController> userController,
                                       Defer<IAzureSubscriptionsController> azureSubscriptionsController, Defer<IAzureChartsController> azureChartsController,
                                       ITaskManager taskManager, Defer<IMailHelper> mailHelper, Defer<IOrganizationController> organizationController, Defer<IReportBlobService> reportBlobService)
        {
            this._organizationController = organizationController;
            this._mailHelper = mailHelper;
            this._packageController = packageController;
            this._userController = userController;
            this._azureSubscriptionsController = azureSubscriptionsController;
            this._azureChartsController = azureChartsController;
            this._taskManager = taskManager;
            this._reportBlobService = reportBlobService;
        }

        /// <summary>
        /// Any failure, from parameter parsing to mail sending, is logged through the task manager
        /// instead of thrown; only cancellation propagates.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            try
            {
                _taskManager.Write("Start AzureConsumedReportTask");

                BackgroundTask topTask = _taskManager.TopTask; // Azure consumed report task
                string email = topTask.GetParamValue(EMAIL).ToString();
                var customerItemId = int.Parse(topTask.GetParamValue(CUSTOMER_ITEM_ID).ToString());
                _includeCurrentPeriod = bool.Parse(topTask.GetParamValue(INCLUDE_CURRENT_PERIOD).ToString());
                _includeLastPeriod = bool.Parse(topTask.GetParamValue(INCLUDE_LAST_PERIOD).ToString());


                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("customerItemId", customerItemId);
                _taskManager.WriteParameter("includeCurrentPeriod", _includeCurrentPeriod);
                _taskManager.WriteParameter("includeLastPeriod", _includeLastPeriod);


                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", user.Username);
                // get billing period settings
                string azurePolicySettings = _userController.Value.GetUserSettings(user.UserId, UserSettings.AZURE_POLICY)[UserSettings.AZURE_BILLING_POLICY];
                // The billing policy setting is semicolon-separated and only its first field is
                // used; for a value such as "15;x" the start day becomes 15.
                _azureBillingPeriodStartDay = int.Parse(azurePolicySettings.Split(';')[0]);


                var reportTuples = GenerateReports(topTask.PackageId, customerItemId);

                // Splits the tagged tuples by period; a period that was not included simply yields
                // an empty list.
                var reportsCurrentTuples = reportTuples.Where(r => r.Item1 == _currentPeriod).ToList();
                var reportsLastTuples = reportTuples.Where(r => r.Item1 == _lastPeriod).ToList();

                var reportsCurrent = reportsCurrentTuples.Select(r => r.Item2).ToList();
                var reportsLast = reportsLastTuples.Select(r => r.Item2).ToList();

                // The admin mail gets every report of each period, whether or not the customer is
                // flagged; it is sent before any customer mail.
                await SendAdminMessageAsync(reportsCurrent, reportsLast, user, email);

                // Only reports flagged NeedSendReportToCustomer with a non-empty CustomerEmail go
                // to customers, ordered by OrganizationItemId; the period tag is dropped, keeping
                // the report and its single-organisation spreadsheet bytes.
                var reportsToCustomerCurrentTuples = reportsCurrentTuples
                    .Where(r => r.Item2.NeedSendReportToCustomer && !string.IsNullOrEmpty(r.Item2.CustomerEmail))
                    .OrderBy(r => r.Item2.OrganizationItemId)
                    .Select(r => new Tuple<ConsumedReport, byte[]>(r.Item2, r.Item3)).ToList();

                var reportsToCustomerLastTuples = reportsLastTuples
                    .Where(r => r.Item2.NeedSendReportToCustomer && !string.IsNullOrEmpty(r.Item2.CustomerEmail))
                    .OrderBy(r => r.Item2.OrganizationItemId)
                    .Select(r => new Tuple<ConsumedReport, byte[]>(r.Item2, r.Item3)).ToList();
                await SendCustomerMessageAsync(reportsToCustomerCurrentTuples, reportsToCustomerLastTuples, user);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so it reaches the caller instead of being logged as an
                // ordinary error.
                throw;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception);
            }
            _taskManager.Write("End AzureBudgetWarningTask");
        }

        /// <summary>
        /// Produces one aggregate spreadsheet per included period from all reports of that period.
        /// The streams are disposed when this method returns, after SendMessage has used the
        /// attachments built on them.
        /// </summary>
        private async Task SendAdminMessageAsync(List<ConsumedReport> reportsCurrent, List<ConsumedReport> reportsLast, 
                                                UserInfo user, string email)
        {
            var attachments = new List<Attachment>();
            string messageTitle = "";
            
            // A period that is not included gets an empty stream, so both using declarations
            // always hold an object; that stream is never attached or uploaded.
            using var reportsCurrentStream = _includeCurrentPeriod 
                ? _azureSubscriptionsController.Value.GetOrganizationsAzureConsumedReportExcelData(true, reportsCurrent)
                : new MemoryStream(Array.Empty<byte>());
            using var reportsLastStream = _includeLastPeriod
                ? _azureSubscriptionsController.Value.GetOrganizationsAzureConsumedReportExcelData(true, reportsLast)
                : new MemoryStream(Array.Empty<byte>());
            
            if (_includeCurrentPeriod)
            {
                var periodTitle = GetPeriodTitle(_azureBillingPeriodStartDay, 0);
                messageTitle += $"{periodTitle}; ";
                PrepareAttachment($"AzureConsumptionReport_current_{periodTitle}.xlsx", reportsCurrentStream, attachments);
            }
            if (_includeLastPeriod)
            {
                var periodTitle = GetPeriodTitle(_azureBillingPeriodStartDay, -1);
                messageTitle += $"{periodTitle}; ";
                PrepareAttachment($"AzureConsumptionReport_last_{periodTitle}.xlsx", reportsLastStream, attachments);
            }
            
            // Upload happens only for included periods whose spreadsheet has content, under the
            // owner's user id with no organisation.
            if (_includeCurrentPeriod && reportsCurrentStream.Length > 0)
            {
                await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, reportsCurrentStream, "azure-consumed", "azure-consumed-current");
            }
            if (_includeLastPeriod && reportsLastStream.Length > 0)
            {
                await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, reportsLastStream, "azure-consumed", "azure-consumed-last");
            }
            
            // Admin mail: isCustomerReport is false, no single reports are passed, and the full
            // lists are passed so SendMessage can compute totals and a forecast.
            SendMessage(user, email, messageTitle.Trim().TrimEnd(';'), attachments, false, null, null, reportsCurrent, reportsLast);
        }

        /// <summary>
        /// Sends at most one mail per organisation; the organisation ids are the union of both
        /// lists, so duplicates collapse and FirstOrDefault picks the first match.
        /// </summary>
        private async Task SendCustomerMessageAsync(List<Tuple<ConsumedReport, byte[]>> reportsCurrent, List<Tuple<ConsumedReport, byte[]>> reportsLast, UserInfo user)
        {
            // Customer reports are paired by OrganizationItemId: one mail per organisation found in
            // either list, with a null report for a period the organisation has none in.
            var organizationIds = reportsCurrent.Select(r => r.Item1.OrganizationItemId)
                .Union(reportsLast.Select(r => r.Item1.OrganizationItemId)).ToList();
            foreach (var organizationId in organizationIds)
            {
                var reportCurrent = reportsCurrent.FirstOrDefault(r => r.Item1.OrganizationItemId == organizationId);
                var reportLast = reportsLast.FirstOrDefault(r => r.Item1.OrganizationItemId == organizationId);

                var attachments = new List<Attachment>();
                string messageTitle = "";
                string email = "";

                // Each organisation gets fresh streams copied from its stored bytes; a missing
                // report yields an empty stream, so later length checks also tell whether the
                // report was found.
                using var memoryStreamCurrent = new MemoryStream(reportCurrent?.Item2.ToArray() ?? Array.Empty<byte>());
                using var memoryStreamLast = new MemoryStream(reportLast?.Item2.ToArray() ?? Array.Empty<byte>());

                // A period is attached only when it is included, present and has ConsumedCost
                // above zero. If neither period qualifies, no mail is sent. When both qualify, the
                // recipient comes from the last-period report, because it is assigned second.
                if (_includeCurrentPeriod && reportCurrent != null && reportCurrent.Item1.ConsumedCost > 0)
                {
                    var periodTitle = GetPeriodTitle(_azureBillingPeriodStartDay, 0);
                    messageTitle += $"{periodTitle}; ";
                    PrepareAttachment($"AzureConsumptionReport_current_{periodTitle}.xlsx", memoryStreamCurrent, attachments);
                    email = reportCurrent.Item1.CustomerEmail;
                }
                if (_includeLastPeriod && reportLast?.Item1.ConsumedCost > 0)
                {
                    var periodTitle = GetPeriodTitle(_azureBillingPeriodStartDay, -1);
                    messageTitle += $"{periodTitle}; ";
                    PrepareAttachment($"AzureConsumptionReport_last_{periodTitle}.xlsx", memoryStreamLast, attachments);
                    email = reportLast.Item1.CustomerEmail;
                }

                if (attachments.Count > 0)
                {
                    // A non-empty stream implies the matching report was found, which the
                    // null-forgiving access relies on; uploads are keyed by organisation id and
                    // display name.
                    if (_includeCurrentPeriod && memoryStreamCurrent.Length > 0)
                    {
                        int orgId = reportCurrent!.Item1.OrganizationItemId;
                        var orgName = _organizationController.Value.GetOrganizationDisplayNameForReports(orgId);
                        await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, memoryStreamCurrent, "azure-consumed", orgId, orgName, "azure-consumed-current");
                    }
                    if (_includeLastPeriod && memoryStreamLast.Length > 0)
                    {
                        int orgId = reportLast!.Item1.OrganizationItemId;
                        var orgName = _organizationController.Value.GetOrganizationDisplayNameForReports(orgId);
                        await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, memoryStreamLast, "azure-consumed", orgId, orgName, "azure-consumed-last");
                    }
                    // Passes each period's single report for the template, or null when that
                    // period is not included.
                    SendMessage(user, email, messageTitle.Trim().TrimEnd(';'), attachments, true,
                        _includeCurrentPeriod ? reportCurrent?.Item1 : null,
                        _includeLastPeriod ? reportLast?.Item1 : null);
                }
            }
        }

        /// <summary>
        /// Returns "from_to" with both dates as yyyy-MM-dd. The start is the billing start day in
        /// the month shifted by monthDecrementNumber from local now. For offset 0 the end is today;
        /// otherwise it is one day before the same start day a month later. With start day 10 and
        /// offset -1, the range runs from the 10th of last month to the 9th of this month.
        /// </summary>
        private string GetPeriodTitle(int azureBillingPeriodStartDay, int monthDecrementNumber)
        {
            var today = DateTime.Now.AddMonths(monthDecrementNumber);
            var year = today.Year;
            var month = today.Month;


            var fromPeriodDate = new DateTime(year, month, azureBillingPeriodStartDay);
            DateTime toPeriodDate;

            // current date
            if (monthDecrementNumber == 0)
            {
                // Uses today's date without its time of day as the end of the running period.
                toPeriodDate = new DateTime(year, month, today.Day);
            }
            else
            {
                toPeriodDate = fromPeriodDate.AddMonths(1).AddDays(-1);
            }
            return $"{fromPeriodDate:yyyy-MM-dd}_{toPeriodDate:yyyy-MM-dd}";
        }

        /// <summary>
        /// Current-period tuples are added before last-period ones; each period is generated only
        /// when its flag is set.
        /// </summary>
        private List<Tuple<string, ConsumedReport, byte[]>> GenerateReports(int packageId, int customerItemId)
        {
            var result = new List<Tuple<string, ConsumedReport, byte[]>>();

            if (_includeCurrentPeriod)
            {
                // current month
                var billingDate = DateTime.Now;
                GenerateReportsForPeriod(_azureBillingPeriodStartDay, packageId, customerItemId, billingDate, result, _currentPeriod);
            }

            if (_includeLastPeriod)
            {
                // last month
                var billingDate = DateTime.Now.AddMonths(-1);
                GenerateReportsForPeriod(_azureBillingPeriodStartDay, packageId, customerItemId, billingDate, result, _lastPeriod);
            }
            return result;
        }

        /// <summary>
        /// Fetches the consumed reports for the billing year and month, then renders a separate
        /// single-organisation spreadsheet for each report and stores its bytes with the period
        /// tag.
        /// </summary>
        private void GenerateReportsForPeriod(int azureBillingPeriodStartDay, int packageId, int customerItemId, DateTime billingDate,
            List<Tuple<string, ConsumedReport, byte[]>> result, string periodType)
        {
            var yearBilling = billingDate.Year;
            var monthBilling = billingDate.Month;

            var reports = _azureSubscriptionsController.Value.GetAzureConsumedReports(yearBilling, monthBilling, azureBillingPeriodStartDay, packageId, customerItemId);

            foreach (var report in reports)
            {
                // Checked once per report, so a cancellation request can stop generation between
                // spreadsheets.
                _taskManager.InterruptionPoint();

                var reportsByOrganizationExists = _azureSubscriptionsController.Value.GetOrganizationsAzureConsumedReportExcelData(
                    false,
                    [report]);

                // Storing a byte array lets the customer path build new streams later, independent
                // of this stream.
                result.Add(new Tuple<string, ConsumedReport, byte[]>(periodType, report, reportsByOrganizationExists.ToArray()));
            }
        }

        /// <summary>
        /// The attachment keeps the caller's stream, so the stream must stay open until the mail is
        /// sent; the caller disposes it afterwards.
        /// </summary>
        private static void PrepareAttachment(string name, Stream stream, ICollection<Attachment> attachments)
        {
            var attachment = new Attachment(stream, name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(attachment);
        }

        /// <summary>
        /// Fills the AzureConsumedReportLetter template from the owner's settings and sends one
        /// mail. Customer mails use the single reports; the admin mail uses the lists to compute
        /// totals and a forecast.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string periodTitle, List<Attachment> attachments, bool isCustomerReport 
            ,ConsumedReport currentReport = null, ConsumedReport lastReport = null
            ,List<ConsumedReport> reportsCurrent = null, List<ConsumedReport> reportsLast = null)
        {
            _taskManager.Write("SendMessage");

            // Send e-mail
            MailTemplateItem template = _userController.Value.GetMailTemplate(user.UserId, "AzureConsumedReportLetter");
            string from = template.From;
            string subject = template.Subject;
            bool usingHtml = user.HtmlMail;
            // The body variant follows the owner's HtmlMail setting, which is also passed on as
            // the HTML flag when sending.
            string body = usingHtml ? template.HtmlBody : template.TextBody;
            string cc = template.CC;
            var msgPierority = template.Priority;

            var hashModel = new AzureConsumedReportLetter()
            {
                IsCustomerReport = isCustomerReport,
                Period = periodTitle,
            };

            // When both customer reports exist, Budget is taken from the last-period report,
            // because it is assigned second.
            if (isCustomerReport)
            {
                if (currentReport != null)
                {
                    hashModel.CurrentMonthDataExists = true;
                    hashModel.Budget = currentReport.Budget;
                    hashModel.SpendAmountCurrentMonth = Math.Round(currentReport.ConsumedCost, 2);
                }
                if (lastReport != null)
                {
                    hashModel.LastMonthDataExists = true;
                    hashModel.Budget = lastReport.Budget;
                    hashModel.SpendAmountLastMonth = Math.Round(lastReport.ConsumedCost, 2);
                }    
            }   
            else
            {
                // The admin forecast adds, for each current report, the last forecast value of its
                // organisation's burn-rate data, using today's day of month; an empty forecast
                // series contributes 0.
                double pred = 0;
                if (reportsCurrent is not null)
                {
                    foreach (var report in reportsCurrent)
                    {
                        var billingDate = report.BillingPeriodStartDate;
                        var yearBilling = billingDate.Year;
                        var monthBilling = billingDate.Month;
                        var data = _azureChartsController.Value.GetAzureBurnRateData(report.OrganizationItemId, yearBilling, monthBilling, DateTime.Today.Day, true); 
                        pred += data.ForecastValues.LastOrDefault();
                    }
                }

                // Provider-side totals are summed over each list and rounded to two decimals with
                // .NET's default midpoint-to-even rounding; a null list gives 0.
                hashModel.CurrentReportExtCost = reportsCurrent is not null ? Math.Round(reportsCurrent.Sum(r => r.ConsumedCostForProvider), 2) : 0;
                hashModel.CurrentReportExtCostForecast = Math.Round(pred, 2);
                hashModel.LastReportExtCost = reportsLast is not null ? Math.Round(reportsLast.Sum(r => r.ConsumedCostForProvider), 2) : 0;
            }
            // The model is turned into a hashtable that the package controller uses to evaluate
            // placeholders in both subject and body.
            var hash = hashModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // format template
            subject = _packageController.Value.EvaluateTemplate(subject, hash);
            body = _packageController.Value.EvaluateTemplate(body, hash);

            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("AipLabelId", template.AipLabelId);

            // send message
            int result = _mailHelper.Value.SendMessage(from, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), msgPierority, usingHtml,
                attachments.ToArray(), template.AipLabelId, null, null);

            // A zero result counts as success; any other code is logged as an error and not
            // thrown, so the remaining customer mails are still attempted.
            if (result == 0)
            {
                _taskManager.Write("SendMessage OK");
            }
            else
            {
                _taskManager.WriteError("SendMessage error ", "error code", result.ToString(CultureInfo.InvariantCulture));
            }

            // The raw send result is also written as an unnamed parameter to the task log.
            _taskManager.WriteParameter("", result);
            _taskManager.Write("End SendMessage");
        }
    }
}
