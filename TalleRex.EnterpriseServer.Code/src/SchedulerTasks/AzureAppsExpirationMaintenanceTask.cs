/*
 * Builds an Azure applications maintenance report in four independent stages and then mails it.
 * First it reads the task parameters and fetches application expiration data. Next it fetches
 * consented-app data and collects the applications catalog. Last it sends one notification that
 * combines the expiration and consented-app results. Each stage has its own try/catch, so an error
 * is logged and the later stages still run with whatever earlier stages left, such as an empty
 * expiration array, an empty consented-app list or an organization id of 0.
 * OperationCanceledException is rethrown in every stage, and the one-time schedule is deleted in a
 * finally block at the end.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class AzureAppsExpirationMaintenanceTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<IAzureApplicationsController> _azureApplicationsController;

        public AzureAppsExpirationMaintenanceTask(
            ITaskManager taskManager,
            Defer<IAzureApplicationsController> azureApplicationsController)
        {
            _taskManager = taskManager;
            _azureApplicationsController = azureApplicationsController;
        }

        public override async Task DoWorkAsync()
        {
            // These defaults are what the notification stage receives when an earlier stage fails
            // before assigning them.
            var emailToSend = string.Empty;
            var applicationsExpirationsReportItems = Array.Empty<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ApplicationExpiration>();
            var consentedAppsReportItems = new global::System.Collections.Generic.List<Providers.Base.MicrosoftOnlineServices.AzureAD.ConsentedAppReportItem>();

            // Declared outside the first try so the later stages can use it; it stays 0 if reading
            // parameters fails before ORGANIZATION_ITEM_ID is parsed.
            var organizationId = 0;

            try
            {
                _taskManager.Write("Start " + GetType().Name);

                var topTask = _taskManager.TopTask;
                // A missing DAYS_TO_EXPIRE falls back to "0" and so parses to 0; parsing uses the
                // invariant culture.
                var daysToExpire = int.Parse(_taskManager.TopTask.GetParamValue("DAYS_TO_EXPIRE")?.ToString() ?? "0",
                    global::System.Globalization.CultureInfo.InvariantCulture);
                emailToSend = _taskManager.TopTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();
                // A missing TEST_MODE defaults to true; bool.Parse accepts only true or false
                // text, case-insensitively.
                var testMode = bool.Parse(topTask.GetParamValue("TEST_MODE")?.ToString() ?? "true");
                // Entries may be separated by semicolons, commas or newlines. For "a; b\r\nc" the
                // split gives "a", " b\r" and "c", which trimming turns into a, b and c, and empty
                // entries are dropped.
                var whiteList = (_taskManager.TopTask.GetParamValue("WHITE_LIST")?.ToString() ?? "")
                    .Split([';', ',', '\n'], StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim().TrimEnd('\r')).ToArray();
                var notEscalateAfterHours = Helpers.ScheduleTaskParametersHelper.GetBoolParameter(topTask, "NOT_ESCALATE_AFTER_HOURS", _taskManager, false);
                organizationId = int.Parse(topTask.GetParamValue("ORGANIZATION_ITEM_ID")?.ToString() ?? "0",
                    global::System.Globalization.CultureInfo.InvariantCulture);

                // The values are written to the task log before the report call, so they are
                // recorded even if that call fails.
                _taskManager.WriteParameter("daysToExpire", daysToExpire);
                _taskManager.WriteParameter("mailTo", emailToSend);
                _taskManager.WriteParameter("whiteList", string.Join(";", whiteList));
                _taskManager.WriteParameter("NOT_ESCALATE_AFTER_HOURS", notEscalateAfterHours);
                _taskManager.WriteParameter("ORGANIZATION_ITEM_ID", organizationId);

                applicationsExpirationsReportItems = _azureApplicationsController.Value.GetApplicationsExpirationsReportData(daysToExpire, emailToSend, testMode, whiteList, notEscalateAfterHours, organizationId);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            try
            {
                _taskManager.Write("Retrieving Consented Apps data");
                consentedAppsReportItems = _azureApplicationsController.Value.GetConsentedAppsReportData(organizationId);
                _taskManager.Write($"Consented Apps data items: {consentedAppsReportItems.Count}");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error retrieving Consented Apps data");
            }

            try
            {
                _taskManager.Write("Collecting Applications catalog");
                _azureApplicationsController.Value.CollectApplicationsCatalog(organizationId);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error collecting Applications catalog");
            }

            // "End" is logged before the notification is sent, so an error from sending appears
            // after it in the log.
            _taskManager.Write("End " + GetType().Name);
            var oneTimeScheduleTask = _taskManager.TopTask;

            try
            {
                _taskManager.Write("Sending Notification Message");
                // Without a top task there is no ScheduleId to pass, so the message is skipped,
                // but the finally block still runs.
                if (oneTimeScheduleTask != null)
                {
                    await _azureApplicationsController.Value.SendAppsExpirationNotifyMessage(applicationsExpirationsReportItems, consentedAppsReportItems, emailToSend, oneTimeScheduleTask.ScheduleId, organizationId);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                // Runs after a send, a skipped send, a logged error or a rethrown cancellation
                // alike.
                _taskManager.TryDeleteOneTimeSchedule(oneTimeScheduleTask);
            }
        }
    }
}
