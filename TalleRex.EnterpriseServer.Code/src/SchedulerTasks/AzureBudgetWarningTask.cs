/*
 * Emails Azure budget warnings, each with an Excel consumption report attached, for the
 * organizations under one hosting package. DoWorkAsync reads three task parameters and resolves
 * the package owner. It takes the billing start day from the owner's Azure billing policy string
 * and has GenerateReports build one report and spreadsheet per organization. It keeps only reports
 * whose cost is past the warning share but still under budget, whose alert policy allows sending
 * and whose Azure subscription is not known to be dead. For each kept report it fills the owner's
 * mail template, uploads the spreadsheet and sends one message per recipient through SendMessage.
 * Cancellation propagates to the caller, while any other exception is logged and ends the run
 * early.
 */
using System.Globalization;
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common.Enums;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
/// Dependencies wrapped in Defer are reached through .Value at each use, while taskManager and
/// azureChartsController are used directly.
/// </summary>
public class AzureBudgetWarningTask(
    Defer<IPackageController> packageController,
    Defer<IUserController> userController,
    Defer<IOrganizationController> organizationController,
    Defer<IAzureSubscriptionsController> azureSubscriptionsController,
    ITaskManager taskManager,
    Defer<IMailHelper> mailHelper,
    IAzureChartsController azureChartsController,
    Defer<IReportBlobService> reportBlobService)
    : SchedulerTask
{
    /// <summary>
    /// The three keys name the task parameters that DoWorkAsync reads from the top task.
    /// </summary>
    private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
    private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
    private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

    /// <summary>
    /// Kept as a protected field so derived tasks share the same blob service used for uploads.
    /// </summary>
    protected readonly Defer<IReportBlobService> ReportBlobService = reportBlobService;

    public override async Task DoWorkAsync()
    {
        try
        {
            taskManager.Write("Start AzureBudgetWarningTask");

            var task = taskManager.TopTask;

            // Each parameter value is converted with ToString before parsing, so a malformed
            // number or boolean throws here and is logged by the general catch before any mail
            // goes out.
            var adminEmails = task.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString()!;
            var customerItemId = int.Parse(task.GetParamValue(CUSTOMER_ITEM_ID).ToString()!, CultureInfo.InvariantCulture);
            var notifyToAdmin = bool.Parse(task.GetParamValue(NOTIFY_ON_ADMIN).ToString()!);

            taskManager.WriteParameter("adminEmails", adminEmails);
            taskManager.WriteParameter("customerItemId", customerItemId);
            taskManager.WriteParameter("notifyToAdmin", notifyToAdmin);

            // The package owner supplies the billing policy, the mail template, the HTML
            // preference and the mail CSS used below.
            var user = packageController.Value.GetPackageOwner(task.PackageId);
            taskManager.WriteParameter("user", user.Username);

            var userAzureSettings = userController.Value.GetUserSettings(user.UserId, UserSettings.AZURE_POLICY);
            var userSetting = userAzureSettings[UserSettings.AZURE_BILLING_POLICY];
            // The policy string is semicolon-separated and its first field is the billing start
            // day, e.g. "5;…" gives 5. SendReportPolicy later reads field index 7 of the same
            // string.
            var billingStartDay = int.Parse(userSetting.Split(';')[0], CultureInfo.InvariantCulture);

            // The filter below keeps a report only when budget × warning% < consumed < budget. For
            // example, with a budget of 1000 and 80%, the threshold is 800, so 850 passes while
            // 800 and 1000 both fail.
            var reports = GenerateReports(billingStartDay, task.PackageId, customerItemId);

            // Filter by: usage over warning, alert policy per org, and live subscription.
            var reportsToSend = reports
                .Where(r => r.Item1.Budget * (r.Item1.WarningPercentage / 100d) < r.Item1.ConsumedCost &&
                    r.Item1.Budget > r.Item1.ConsumedCost)
                .Where(r => SendReportPolicy(r.Item1.OrganizationItemId, userSetting))
                .Where(r => HasLiveAzureSubscription(r.Item1.OrganizationItemId, r.Item1.OrganizationName))
                .ToArray();

            foreach (var reportAndAttachment in reportsToSend)
            {
                // The template is fetched again for each report, with the same owner and template
                // name every time.
                var mailTemplate = userController.Value.GetMailTemplate(user.UserId, "AzureBudgetWarningLetter");

                var isHtml = user.HtmlMail;
                var model = reportAndAttachment.Item1.GetModel("AzureBudgetWarningLetter");

                var subject = mailTemplate.Subject;
                var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

                // The attachment name is built from the model's organization name and period, and
                // is reused for every recipient of this report.
                var fileName = $"Report_{model.OrganizationName}_{model.Period}.xlsx";

                // The hashtable feeds placeholder evaluation for both the subject and the body.
                var templateHashTable = model.GetTemplateHashtable(userController.Value, organizationController.Value);

                subject = packageController.Value.EvaluateTemplate(subject, templateHashTable);
                body = packageController.Value.EvaluateTemplate(body, templateHashTable);

                var reportOrganizationId = reportAndAttachment.Item1.OrganizationItemId;
                var reportOrganizationName = organizationController.Value.GetOrganizationDisplayNameForReports(reportOrganizationId);
                // The spreadsheet bytes are uploaded before the mail is sent, and the same byte
                // array is then attached to every message.
                await ReportBlobUploadHelper.TryUploadAsync(
                    ReportBlobService.Value,
                    user.UserId,
                    reportAndAttachment.Item2,
                    "azure-budget-warning",
                    reportOrganizationId,
                    reportOrganizationName,
                    "azure-budget-warning");

                SendMessage(user, subject, body, isHtml, notifyToAdmin, adminEmails, reportAndAttachment.Item1, fileName, reportAndAttachment.Item2, mailTemplate);
            }
        }
        catch (OperationCanceledException)
        {
            // Rethrown so that cancellation stops the task instead of being logged as an ordinary
            // error.
            throw;
        }
        catch (Exception ex)
        {
            // A failure inside the loop leaves any remaining reports unsent, and the end message
            // below is still written.
            taskManager.WriteError(ex);
        }

        taskManager.Write("End AzureBudgetWarningTask");
    }

    /// <summary>
    /// The org setting decides: under SystemPolicy it defers to the owner's policy string, where
    /// fewer than 8 fields means send and otherwise only "1" at index 7 sends. For example,
    /// "5;a;b;c;d;e;f;0" returns false. NotDefined or Yes sends, and any other setting suppresses
    /// the alert.
    /// </summary>
    private bool SendReportPolicy(int organizationItemId, string userAzurePolicySetting)
    {
        var organizationAzureSettingsSnapshot = organizationController.Value.GetOrganizationO365Settings(organizationItemId);

        if (organizationAzureSettingsSnapshot.OrganizationAzureSettings.SendBudgetWarningAlert == AlertSetting.SystemPolicy)
        {
            var arr = userAzurePolicySetting.Split(';');
            return arr.Length <= 7 || arr[7] == "1";
        }

        return organizationAzureSettingsSnapshot.OrganizationAzureSettings.SendBudgetWarningAlert is AlertSetting.NotDefined or AlertSetting.Yes;
    }

    /// <summary>
    /// Returns false only when subscriptions were fetched and none is live. A missing plan, an
    /// empty result or a lookup error all let the alert through.
    /// </summary>
    protected bool HasLiveAzureSubscription(int organizationItemId, string organizationName)
    {
        try
        {
            // Gives the task manager a chance to stop the run between organizations. An
            // OperationCanceledException is rethrown below rather than treated as a lookup
            // failure.
            taskManager.InterruptionPoint();

            var organizationAzureSettings = organizationController.Value.GetOrganizationO365Settings(organizationItemId);
            var planId = organizationAzureSettings?.OrganizationAzureSettings?.AzurePlanId;
            if (string.IsNullOrEmpty(planId))
            {
                // No Azure plan configured: not Azure-subscribed, so don't suppress alerts.
                return true;
            }

            var subscriptions = azureSubscriptionsController.Value.GetCustomerAzurePlanSubscriptionsById(organizationItemId, planId);
            if (subscriptions is not { Length: > 0 })
            {
                // No fetchable Azure subscription: don't skip the alert.
                return true;
            }

            // Null entries and subscriptions that are Deleted, Expired or Suspended do not count,
            // and any other status makes the subscription live.
            var hasLiveSubscription = Array.Exists(subscriptions, s => s is not null &&
                s.Status != SubscriptionStatus.Deleted &&
                s.Status != SubscriptionStatus.Expired &&
                s.Status != SubscriptionStatus.Suspended);

            if (!hasLiveSubscription)
            {
                taskManager.Write($"Skipping '{organizationName}': no active Azure subscription in Partner Center");
            }

            return hasLiveSubscription;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // Don't let a single bad tenant fail the whole scheduled alert run: log a warning
            // on the task status page and let the alert go out.
            taskManager.WriteWarningWithoutInterruptionPoint(
                $"Could not verify the Azure subscription state for '{organizationName}' " +
                $"({ex.GetType().Name}: {ex.Message}); the budget alert will still be sent");
            // Fails open, so the budget warning is still sent when the subscription state is
            // unknown.
            return true;
        }
    }

    /// <summary>
    /// Requests consumed reports for the current calendar year and month with the configured start
    /// day. It then sets each report's forecast and renders that report alone into its own
    /// spreadsheet, returning the report paired with the file bytes.
    /// </summary>
    protected (ConsumedReport Report, byte[] Stream)[] GenerateReports(int azureBillingPeriodStartDay, int packageId, int customerItemId)
    {
        List<(ConsumedReport, byte[])> result = [];
        var today = DateTime.Today;
        var year = today.Year;
        var month = today.Month;
        var day = azureBillingPeriodStartDay;
        var reports = azureSubscriptionsController.Value.GetAzureConsumedReports(year, month, day, packageId, customerItemId);
        foreach (var report in reports)
        {
            taskManager.InterruptionPoint();
            // Burn-rate data runs up to today's day of the month. The two false flags and empty
            // arrays are passed unchanged for every organization.
            var burnRates = azureChartsController.GetAzureBurnRateData(
                    report.OrganizationItemId,
                    year,
                    month,
                    today.Day,
                    false,
                    [],
                    false,
                    []);
            // The last forecast point becomes the forecast, e.g. [120, 180, 240] gives 240. When
            // there are no points, the consumed cost is used instead.
            report.Forecast = burnRates.ForecastValues.Count > 0 ? burnRates.ForecastValues.Last() : report.ConsumedCost;
            // A single-item array makes each spreadsheet cover only this report's organization.
            var fileData = azureSubscriptionsController.Value.GetOrganizationsAzureConsumedReportExcelData(false, [report]);
            result.Add((report, fileData.ToArray()));
        }

        return result.ToArray();
    }

    /// <summary>
    /// Builds the recipient list from report and organization settings plus optional admin
    /// addresses, then sends a separate message with its own attachment to each address.
    /// </summary>
    protected void SendMessage(
        UserInfo user,
        string subject,
        string body,
        bool isHtml,
        bool notifyToAdmin,
        string adminEmails,
        ConsumedReport report,
        string fileName,
        byte[] reportData,
        MailTemplateItem mailTemplate)
    {
        taskManager.Write("SendMessage: " + report.OrganizationName);
        taskManager.WriteParameter("WarningPercentage", report.WarningPercentage);

        var organizationAzureSettingsSnapshot = organizationController.Value.GetOrganizationO365Settings(report.OrganizationItemId);
        var from = mailTemplate.From;
        var cc = mailTemplate.CC;
        var priority = mailTemplate.Priority;

        // The per-organization budget alert address takes priority over the general
        // notification address; when unset, the alert falls back to the notification
        // address. Admin recipients get appended below.
        var baseEmails = !string.IsNullOrEmpty(report.BudgetAlertEmail) ? report.BudgetAlertEmail : report.EmailForNotifications;
        // Disabling budget notifications blanks only the customer addresses, so the admin
        // addresses added below can still receive the mail.
        var toEmails = !organizationAzureSettingsSnapshot.OrganizationAzureSettings.DisableBudgetNotifications ? baseEmails : "";

        if (notifyToAdmin && !string.IsNullOrEmpty(adminEmails))
        {
            // An empty customer list yields a leading ";", e.g. ";a@x;b@x". RemoveEmptyEntries in
            // the split drops that empty entry, leaving two addresses.
            toEmails = toEmails + ";" + adminEmails;
        }

        taskManager.WriteParameter("toEmails", toEmails);

        // Both ';' and ',' separate addresses. Duplicates are not removed, so an address listed
        // twice receives two messages.
        var emails = toEmails.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var email in emails)
        {
            // Each recipient gets a fresh stream over the same bytes, disposed at the end of that
            // iteration.
            using var ms = new MemoryStream(reportData);
            var attachment = PrepareAttachment(fileName, ms);
            taskManager.WriteParameter("from", from);
            taskManager.WriteParameter("email", email);
            taskManager.WriteParameter("subject", subject);

            var result = mailHelper.Value.SendMessage(
                from,
                email,
                cc,
                subject,
                body,
                userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                priority,
                isHtml,
                [attachment],
                mailTemplate.AipLabelId);

            // Zero counts as success. Any other code is logged and the loop moves on to the next
            // recipient.
            if (result == 0)
            {
                taskManager.Write("SendMessage OK");
            }
            else
            {
                taskManager.WriteError("SendMessage error ", "error code", result.ToString());
            }
        }

        taskManager.Write("End SendMessage");
    }

    private static Attachment PrepareAttachment(string name, Stream stream)
    {
        // This is the standard MIME type for .xlsx workbooks, which matches the file name built in
        // DoWorkAsync.
        return new Attachment(stream, name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
    }
}
