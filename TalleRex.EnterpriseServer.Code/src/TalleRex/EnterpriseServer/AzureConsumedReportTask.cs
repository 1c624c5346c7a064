/*
 * Emails Azure consumption reports for one package. DoWork reads the task parameters and the
 * owner's billing start day. GenerateReports then fetches the per-organization consumed reports
 * for the current and/or previous billing period and renders each one into an Excel file.
 * SendAdminMessage sends the configured address one combined workbook per included period, while
 * SendCustomerMessage sends each flagged organization its own workbooks. DoWork stores the include
 * flags and start day in instance fields that every later step reads, so it must set them first;
 * both paths end in SendMessage, which fills the shared mail template from a letter model.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.IO;
using System.Net.Mail;

using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class AzureConsumedReportTask : SchedulerTask
	{
		/// <summary>
		/// Keys of the scheduler task parameters read in DoWork; EMAIL holds the admin recipient.
		/// </summary>
		private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
		private static readonly string INCLUDE_LAST_PERIOD = "INCLUDE_LAST_PERIOD";
		private static readonly string INCLUDE_CURRENT_PERIOD = "INCLUDE_CURRENT_PERIOD";
		private static readonly string EMAIL = "EMAIL";

        /// <summary>
        /// Set in DoWork from task parameters and read by GenerateReports and both send methods to
        /// decide which periods are fetched, attached and titled.
        /// </summary>
        private bool _includeCurrentPeriod;
        private bool _includeLastPeriod;

        /// <summary>
        /// Day of the month a billing period begins, taken from the first ';'-separated value of
        /// the owner's AzureBillingPolicy setting; used both to query reports and to build period
        /// titles.
        /// </summary>
        private int _azureBillingPeriodStartDay;

        /// <summary>
        /// Tags placed in the first tuple item by GenerateReports so DoWork can split the combined
        /// list back into current and last period reports.
        /// </summary>
        private string _currentPeriod = "currentPeriod";
        private string _lastPeriod = "lastPeriod";

        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start AzureConsumedReportTask");
                BackgroundTask topTask = TaskManager.TopTask;

                string email = topTask.GetParamValue(EMAIL).ToString();

                // int.Parse and bool.Parse throw on malformed values; the catch below logs the
                // exception and no mail is sent.
                int customerItemId = int.Parse(topTask.GetParamValue(CUSTOMER_ITEM_ID).ToString());

                _includeCurrentPeriod = bool.Parse(topTask.GetParamValue(INCLUDE_CURRENT_PERIOD).ToString());
                _includeLastPeriod = bool.Parse(topTask.GetParamValue(INCLUDE_LAST_PERIOD).ToString());

                TaskManager.WriteParameter("email", email);
                TaskManager.WriteParameter("customerItemId", customerItemId);
                TaskManager.WriteParameter("includeCurrentPeriod", _includeCurrentPeriod);
                TaskManager.WriteParameter("includeLastPeriod", _includeLastPeriod);

                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                var userSettings = UserController.GetUserSettings(user.UserId, "AzurePolicy");
                string billingPolicyStr = userSettings["AzureBillingPolicy"];
                string[] billingPolicy = billingPolicyStr.Split(';');

                // Only the first policy entry is used here; int.Parse throws if it is not a
                // number, ending the task through the catch.
                _azureBillingPeriodStartDay = int.Parse(billingPolicy[0]);

                // Each tuple is (period tag, report, single-report workbook bytes).
                List<Tuple<string, ConsumedReport, byte[]>> reports = GenerateReports(topTask.PackageId, customerItemId);
                var reportsCurrent = reports.Where(r => r.Item1 == _currentPeriod).ToList();
                var reportsLast = reports.Where(r => r.Item1 == _lastPeriod).ToList();

                // The admin path gets every report of a period, without the customer filters
                // below, and does not use the per-report workbooks.
                var reportCurrent = reportsCurrent.Select(r => r.Item2).ToList();
                var reportLast = reportsLast.Select(r => r.Item2).ToList();
                
                // Sorted by OrganizationItemId. SendCustomerMessage pairs current and last reports
                // by OrganizationItemId.
                var reportsCurrentCustomer = reportsCurrent.Where(r => r.Item2.NeedSendReportToCustomer && !string.IsNullOrEmpty(r.Item2.CustomerEmail))
                    .OrderBy(r => r.Item2.OrganizationItemId)
                    .Select(r => new Tuple<ConsumedReport, byte[]>(r.Item2, r.Item3)).ToList();
                var reportsLastCustomer = reportsLast.Where(r => r.Item2.NeedSendReportToCustomer && !string.IsNullOrEmpty(r.Item2.CustomerEmail))
                    .OrderBy(r => r.Item2.OrganizationItemId)
                    .Select(r => new Tuple<ConsumedReport, byte[]>(r.Item2, r.Item3)).ToList();

                // Admin mail goes out before customer mail, and both share one try block, so an
                // exception in the admin path skips all customer messages.
                SendAdminMessage(reportCurrent, reportLast, user, email);
                SendCustomerMessage(reportsCurrentCustomer, reportsLastCustomer, user);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; the end message below is written either way.
                TaskManager.WriteError(ex);
            }
            TaskManager.Write("End AzureBudgetWarningTask");
        }


        private void SendAdminMessage(List<ConsumedReport> reportsCurrent, List<ConsumedReport> reportsLast, UserInfo user, string email)
        {
            var attachments = new List<Attachment>();
            // Example: with both periods included, period becomes 'X; Y; ', which Trim turns into
            // 'X; Y;' and TrimEnd(';') into 'X; Y'; with neither flag set it stays empty.
            string period = "";
            if (_includeCurrentPeriod)
            {
                var periodTitle = GetPeriodTitle(_azureBillingPeriodStartDay, 0);
                period += periodTitle + "; ";
                // Builds one workbook covering all of the period's reports, unlike the
                // per-organization files from GenerateReportsForPeriod.
                var reportData = AzureSubscriptionsController.GetOrganizationsAzureConsumedReportExcelData(true, reportsCurrent);
                PrepareAttachment($"AzureConsumptionReport_current_{periodTitle}.xlsx", reportData.ToArray(), attachments);
            }
            if (_includeLastPeriod)
            {
                var periodTitle = GetPeriodTitle(_azureBillingPeriodStartDay, -1);
                period += periodTitle + "; ";
                var reportData = AzureSubscriptionsController.GetOrganizationsAzureConsumedReportExcelData(true, reportsLast);
                PrepareAttachment($"AzureConsumptionReport_last_{periodTitle}.xlsx", reportData.ToArray(), attachments);
            }
            // Sent even when neither period is included and there are no attachments; the report
            // lists are passed so SendMessage can compute totals and the forecast.
            SendMessage(user, email, period.Trim().TrimEnd(';'), attachments, false, null, null, reportsCurrent, reportsLast);
        }

        private void SendCustomerMessage(List<Tuple<ConsumedReport, byte[]>> reportsCurrent, List<Tuple<ConsumedReport, byte[]>> reportsLast, UserInfo user)
        {
            // Runs once per organization found in either list. The null checks below skip a period
            // the organization has no report in.
            var organizationIds = reportsCurrent.Select(r => r.Item1.OrganizationItemId)
                .Union(reportsLast.Select(r => r.Item1.OrganizationItemId)).ToList();
            foreach (var organizationId in organizationIds)
            {
                var currentReport = reportsCurrent.FirstOrDefault(r => r.Item1.OrganizationItemId == organizationId);
                var lastReport = reportsLast.FirstOrDefault(r => r.Item1.OrganizationItemId == organizationId);
                var attachments = new List<Attachment>();
                string period = "";
                string billingEmail = "";

                // An organization gets a period's workbook only if its report shows ConsumedCost
                // above zero; otherwise nothing is attached for that period.
                if (_includeCurrentPeriod && currentReport != null)
                {
                    var report = currentReport;
                    if (report.Item1.ConsumedCost > 0)
                    {
                        var periodTitle = GetPeriodTitle(_azureBillingPeriodStartDay, 0);
                        period += periodTitle + "; ";
                        PrepareAttachment($"AzureConsumptionReport_current_{periodTitle}.xlsx", report.Item2.ToArray(), attachments);
                        billingEmail = report.Item1.CustomerEmail;
                    }
                }
                if (_includeLastPeriod && lastReport != null)
                {
                    var report = lastReport;
                    if (report.Item1.ConsumedCost > 0)
                    {
                        var periodTitle = GetPeriodTitle(_azureBillingPeriodStartDay, -1);
                        period += periodTitle + "; ";
                        PrepareAttachment($"AzureConsumptionReport_last_{periodTitle}.xlsx", report.Item2.ToArray(), attachments);
                        // When both periods attach, the last period's CustomerEmail overwrites the
                        // current one as the recipient.
                        billingEmail = report.Item1.CustomerEmail;
                    }
                }

                // Organizations with no positive cost in any included period get no message.
                if (attachments.Count > 0)
                {
                    // The report objects are passed whenever they are present, even if their cost
                    // was zero and no workbook was attached; SendMessage then marks that period's
                    // data as existing.
                    SendMessage(user, billingEmail, period.Trim().TrimEnd(';'), attachments, true,
                        (_includeCurrentPeriod && currentReport != null ? currentReport.Item1 : null),
                        (_includeLastPeriod && lastReport != null ? lastReport.Item1 : null));
                }
            }
        }

        /// <summary>
        /// Builds 'yyyy-MM-dd_yyyy-MM-dd' from the month shifted by monthDecrementNumber. For
        /// offset 0 the title runs from the start day of this month to today. For other offsets it
        /// spans one month less a day: start day 5 with offset -1 gives the 5th of last month to
        /// the 4th of this month. new DateTime throws if the start day does not exist in that
        /// month, and DoWork's catch logs the exception.
        /// </summary>
        private static string GetPeriodTitle(int azureBillingPeriodStartDay, int monthDecrementNumber)
        {
            var date = DateTime.Now.AddMonths(monthDecrementNumber);
            var year = date.Year;
            var month = date.Month;
            var day = azureBillingPeriodStartDay;
            var periodStart = new DateTime(year, month, day);
            var periodFinish = monthDecrementNumber == 0 ? new DateTime(year, month, date.Day) : periodStart.AddMonths(1).AddDays(-1);
            return $"{periodStart:yyyy-MM-dd}_{periodFinish:yyyy-MM-dd}";
        }

        /// <summary>
        /// Appends current period reports before last period ones into one tagged list; each period
        /// is queried by the year and month of now, or of now minus one month.
        /// </summary>
        private List<Tuple<string, ConsumedReport, byte[]>> GenerateReports(int packageId, int customerItemId)
        {
            var result = new List<Tuple<string, ConsumedReport, byte[]>>();
            if (_includeCurrentPeriod)
            {
                DateTime dateTime = DateTime.Now;
                GenerateReportsForPeriod(_azureBillingPeriodStartDay, packageId, customerItemId, dateTime, result, _currentPeriod);
            }
            if (_includeLastPeriod)
            {
                DateTime dateTime = DateTime.Now.AddMonths(-1);
                GenerateReportsForPeriod(_azureBillingPeriodStartDay, packageId, customerItemId, dateTime, result, _lastPeriod);
            }
            return result;
        }

        /// <summary>
        /// Queries the period's reports by year, month and start day, then renders each into its
        /// own workbook and adds it with the period tag; an empty query adds nothing.
        /// </summary>
        private static void GenerateReportsForPeriod(
            int azureBillingPeriodStartDay,
            int packageId, int customerItemId,
            DateTime billingDate,
            List<Tuple<string, ConsumedReport, byte[]>> result,
            string periodType)
        {
            var year = billingDate.Year;
            var month = billingDate.Month;
            var startDay = azureBillingPeriodStartDay;
            var reports = AzureSubscriptionsController.GetAzureConsumedReports(year, month, startDay, packageId, customerItemId);
            foreach (var report in reports)
            {
                // The first argument is false here and true for the admin workbooks.
                var reportData = AzureSubscriptionsController.GetOrganizationsAzureConsumedReportExcelData(false, new List<ConsumedReport> { report });
                result.Add(new Tuple<string, ConsumedReport, byte[]>( periodType, report, reportData.ToArray()));
            }
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream and adds it as an xlsx attachment with the given file
        /// name.
        /// </summary>
        private static void PrepareAttachment(string name, byte[] fileData, List<Attachment> attachments)
        {
            Attachment reportAttachment = new Attachment(new MemoryStream(fileData), name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(reportAttachment);
        }

		/// <summary>
		/// Renders the AzureConsumedReportLetter template for the owner and sends it to one
		/// address. Customer mails fill the model from the single current and last reports, while
		/// admin mails fill it with totals from the report lists.
		/// </summary>
		private void SendMessage(UserInfo user, string email, string periodTitle, List<Attachment> attachments, 
            bool isCustomerReport, 
            ConsumedReport currentReport = null, ConsumedReport lastReport = null,
            List<ConsumedReport> reportsCurrent = null, List<ConsumedReport> reportsLast = null)
        {
            TaskManager.Write("SendMessage");

            var template = UserController.GetMailTemplate(user.UserId, "AzureConsumedReportLetter");
            var from = template.From;
            var subject = template.Subject;
            var isHtml = user.HtmlMail;
            // The HTML or text body is chosen by the owner's HtmlMail preference.
            var body = isHtml ? template.HtmlBody : template.TextBody;
            var cc = template.CC;
            var priority = template.Priority;
            var model = new AzureConsumedReportLetter { IsCustomerReport = isCustomerReport, Period = periodTitle };

            if (isCustomerReport)
            {
                if (currentReport != null)
                {
                    model.CurrentMonthDataExists = true;
                    model.Budget = currentReport.Budget;
                    // Math.Round to two decimals rounds midpoints to even by default.
                    model.SpendAmountCurrentMonth = Math.Round(currentReport.ConsumedCost, 2);
                }
                if (lastReport != null)
                {
                    model.LastMonthDataExists = true;
                    // If both reports exist, Budget ends up taken from the last period report.
                    model.Budget = lastReport.Budget;
                    model.SpendAmountLastMonth = Math.Round(lastReport.ConsumedCost, 2);
                }
            }
            else
            {
                // The forecast sums, over the current reports, the last forecast value of each
                // organization's burn rate data for the report's start month up to today's day; an
                // empty series adds the element type's default.
                var forecastSum = 0d;
                if (reportsCurrent != null)
                {
                    foreach (var report in reportsCurrent)
                    {
                        var year = report.BillingPeriodStartDate.Year;
                        var month = report.BillingPeriodStartDate.Month;
                        var burnRateData = AzureChartsController.GetAzureBurnRateData(report.OrganizationItemId, year, month, DateTime.Today.Day, true, new string[0], false);
                        var forecastValueLast = burnRateData.ForecastValues.LastOrDefault();
                        forecastSum += forecastValueLast;
                    }
                }
                // Admin totals use ConsumedCostForProvider, while customer letters use
                // ConsumedCost; null lists give 0.
                model.CurrentReportExtCost = reportsCurrent == null ? 0 : Math.Round(reportsCurrent.Sum(r => r.ConsumedCostForProvider), 2);
                model.CurrentReportExtCostForecast = Math.Round(forecastSum, 2);
                model.LastReportExtCost = reportsLast == null ? 0 : Math.Round(reportsLast.Sum(r => r.ConsumedCostForProvider), 2);
            }

            // Subject and body are evaluated against the same table built from the model.
            var table = model.GetTemplateHashtable();

            subject = PackageController.EvaluateTemplate(subject, table);
            body = PackageController.EvaluateTemplate(body, table);

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);
            TaskManager.WriteParameter("AipLabelId", template.AipLabelId);

            var mailResult = MailHelper.SendMessage(from, email, cc, subject, body, 
                UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, 
                attachments.ToArray(), template.AipLabelId);

            // A result of 0 counts as sent; other codes are logged but not thrown, so
            // SendCustomerMessage carries on with the next organization.
            if (mailResult == 0)
            {
                TaskManager.Write("SendMessage OK");
            }
            else
            {
                TaskManager.WriteError("SendMessage error ", "error code", mailResult.ToString());
            }
            TaskManager.WriteParameter("", mailResult);

            TaskManager.Write("End SendMessage");
        }
	}
}
