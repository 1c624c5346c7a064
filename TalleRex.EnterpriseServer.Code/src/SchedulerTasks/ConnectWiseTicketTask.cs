/*
 * Copies ConnectWise tickets into an Azure Search index in pages and moves a last-updated
 * watermark forward after each page. DoWorkAsync reads the schedule parameters and calls the
 * importer in a loop. After each page that advances the date, it writes the new watermark back
 * into the schedule, so a later run resumes there. After the loop it runs one of two follow-up
 * passes by ticket id: a full resync of open tickets, or a two-day reconciliation window. The
 * importer shares one cancellation token source and one growing list of imported ids with both
 * passes, and the finally block uses them for the email.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduler task run through DoWorkAsync; the task manager supplies parameters, logging and
    /// progress, and the schedule stores the watermark between runs.
    /// </summary>
    public class ConnectWiseTicketTask : SchedulerTask, IDisposable
    {
        private readonly ISchedulerController _schedulerController;
        private readonly IAzureIndexTicketImporter _azureIndexTicketImporter;
        private readonly ITaskManager _taskManager;
        private readonly IConnectWiseController _connectWiseController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IOrganizationController> _organizationController;
        /// <summary>
        /// Created per instance and cancelled only when the run is cancelled, so every importer
        /// call that shares its token sees that cancellation.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        public ConnectWiseTicketTask(Defer<ISchedulerController> schedulerController, Defer<IAzureIndexTicketImporter> ticketImport, ITaskManager taskManager, IConnectWiseController connectWiseController, Defer<IMailHelper> mailHelper, Defer<IUserController> userController, Defer<IOrganizationController> organizationController)
        {
            ArgumentNullException.ThrowIfNull(schedulerController);
            ArgumentNullException.ThrowIfNull(ticketImport);
            ArgumentNullException.ThrowIfNull(taskManager);
            ArgumentNullException.ThrowIfNull(mailHelper);

            // The scheduler controller and importer are resolved here, while the mail helper and
            // the user and organization controllers stay deferred until a notification is actually
            // sent.
            _schedulerController = schedulerController.Value;
            _taskManager = taskManager;
            _connectWiseController = connectWiseController;
            _mailHelper = mailHelper;
            _userController = userController;
            _organizationController = organizationController;
            _cancellationTokenSource = new CancellationTokenSource();
            _azureIndexTicketImporter = ticketImport.Value;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start ConnectWiseTicketTask");
            var topTask = _taskManager.TopTask;
            var allImportedTickets = new List<string>();
            string errorStr = null;
            // By default no stop date is configured: the limit sits one year past the current UTC
            // time.
            DateTimeOffset? syncTicketsStopDate = DateTime.UtcNow.AddYears(1);
            LogExtension.SetItemName(topTask.ItemName, _taskManager);
            var email = ScheduleTaskParametersHelper.GetStringParameter(topTask, "EMAIL_ADDRESS_TO_NOTIFY", _taskManager);
            var reSyncOpenTickets = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "RESYNC_OPEN_TICKETS", _taskManager);
            var useAltIndex = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "USE_ALTERNATIVE_INDEX", _taskManager);
            var closeChildTickets = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "CLOSE_CHILD_TICKETS", _taskManager);
            var queue = (QueueType)ScheduleTaskParametersHelper.GetIntParameter(topTask, "TICKET_QUEUE", _taskManager, 80);
            // A missing watermark falls back to DateTime.MinValue plus one year, the first day of
            // year 2. That is about 1.06 billion minutes before now, which still fits the int
            // progress maximum set further down.
            var startDate = ScheduleTaskParametersHelper.GetDateParameter(topTask, "LAST_UPDATED_TICKET_DATE", DateTime.MinValue.AddYears(1), _taskManager);
            // The raw value is tested for blank text first, so an empty SYNC_TICKET_STOP_DATE
            // keeps the one-year default instead of being parsed.
            if (!string.IsNullOrWhiteSpace(topTask.GetParamValue("SYNC_TICKET_STOP_DATE")?.ToString()))
            {
                syncTicketsStopDate = ScheduleTaskParametersHelper.GetDateParameter(topTask, "SYNC_TICKET_STOP_DATE", DateTime.UtcNow.AddYears(1), _taskManager);
            }
            var ticketsPageSize = ScheduleTaskParametersHelper.GetIntParameter(topTask, "TICKETS_PAGE_SIZE", _taskManager, 80);
            _taskManager.WriteParameter("LAST_UPDATED_TICKET_DATE", $"{startDate} UTC");
            _taskManager.WriteParameter("SYNC_TICKET_STOP_DATE", $"{syncTicketsStopDate} UTC");
            _taskManager.WriteParameter("RESYNC_OPEN_TICKETS", reSyncOpenTickets);
            _taskManager.WriteParameter("USE_ALTERNATIVE_INDEX", useAltIndex);
            _taskManager.WriteParameter("CLOSE_CHILD_TICKETS", closeChildTickets);
            _taskManager.WriteParameter("TICKET_QUEUE", queue);
            _taskManager.WriteParameter("TICKETS_PAGE_SIZE", ticketsPageSize);

            // Resync mode ignores the stored watermark and restarts from 2000-01-01 01:00 UTC. The
            // open-ticket selection itself is requested through the ReSyncOpenTickets flag passed
            // to the importer.
            if (reSyncOpenTickets)
            {
                _taskManager.Write("ReSync Mode is Enabled. Only All Open Tickets will be synced");
                startDate = new DateTimeOffset(2000, 1, 1, 1, 0, 0, TimeSpan.Zero);
            }

            // fromDate keeps the starting point for the progress maximum and the email's FromDate,
            // while startDate moves forward page by page.
            var fromDate = startDate;

            try
            {
                // The progress range is measured in minutes. If fromDate was 600 minutes ago, the
                // maximum is 600.
                _taskManager.IndicatorMaximum = (int)DateTimeOffset.UtcNow.Subtract(fromDate).TotalMinutes;
                while (true)
                {
                    // Called at the top of every pass, including passes that retry the same date.
                    _taskManager.InterruptionPoint($"{allImportedTickets.Count} tickets successfully synced");
                    _taskManager.Write($"--- START ({allImportedTickets.Count}) ---");
                    _taskManager.Write($"Continue from {startDate:G} UTC last update date (local time {startDate.ToLocalTime():G})");
                    CalculateProgress(startDate);

                    // Each page is requested from the current watermark. TicketsImported passes
                    // along the count gathered so far.
                    var parameters = new ImportTicketsParameters
                    {
                        ReSyncOpenTickets = reSyncOpenTickets,
                        UseAltIndex = useAltIndex,
                        CloseChildTickets = closeChildTickets,
                        Queue = queue,
                        LastUpdatedDate = startDate,
                        SyncTicketsStopDate = syncTicketsStopDate,
                        TopTask = topTask,
                        TicketsImported = allImportedTickets.Count,
                        TicketsPageSize = ticketsPageSize,
                        CancellationToken = _cancellationTokenSource.Token,
                        SendBusMessage = true
                    };
                    ImportTicketResult result;

                    try
                    {
                        // A TaskCanceledException judged to be a timeout is rethrown as
                        // TimeoutException. That sends it past the outer
                        // OperationCanceledException handler to the general handler, which records
                        // an error instead of treating it as a user cancellation. A non-timeout
                        // TaskCanceledException is rethrown unchanged and counts as a
                        // cancellation.
                        result = await _azureIndexTicketImporter.ImportTickets(parameters);
                    }
                    catch (TaskCanceledException tcEx) when (IsTimeoutException(tcEx))
                    {
                        var timeoutMessage = "Import Tickets to Azure operation failed due to timeout";
                        _taskManager.WriteError(tcEx, timeoutMessage);
                        throw new TimeoutException(timeoutMessage, tcEx);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Error on ImportTickets.");

                        throw;
                    }

                    // The importer asked for a retry, so the loop repeats with startDate unchanged
                    // and the same parameters.
                    if (result.RetryRequired)
                    {
                        _taskManager.Write($"Retrying import on {startDate:G} UTC last update date (local time {startDate.ToLocalTime():G})");
                        continue; // retry same date
                    }

                    // The loop continues only while the last ticket of the page carries a
                    // LastUpdated different from the current watermark. An empty page, or a page
                    // ending on the same timestamp, ends the sync. Ids from that final page are
                    // not added to allImportedTickets.
                    var lastTicket = result.Tickets.LastOrDefault();
                    if (lastTicket != null && lastTicket.LastUpdated?.ToDateTime() != startDate)
                    {
                        // The last ticket's LastUpdated becomes the next watermark. For example, a
                        // page ending at 10:15 UTC makes the next request start at 10:15.
                        startDate = (DateTimeOffset)lastTicket.LastUpdated.ToDateTime();
                        _taskManager.Write($"Successfully synced, new date is {startDate:G} UTC");
                        // The watermark is saved after every advancing page, so a run that stops
                        // midway resumes from the last completed page.
                        UpdateScheduledTask(topTask, startDate);
                        allImportedTickets.AddRange(result.Tickets.Select(t => t.Id));
                        _taskManager.Write($"--- END ({allImportedTickets.Count}) ---");
                    }
                    else
                    {
                        _taskManager.Write($"We finished sync (lastTicket == {lastTicket?.LastUpdated.ToDateTime()}, lastUpdatedDate = {startDate:G})");
                        break;
                    }
                }

                _taskManager.WriteWithoutInterruptionPoint($"Imported {allImportedTickets.Count} tickets");

                // Handle resync logic
                if (reSyncOpenTickets)
                {
                    // Both follow-up passes receive the shared list. Tickets already imported are
                    // left out of the resync, and ids each pass imports are added to the list for
                    // the final count.
                    await ReSyncOpenedInAzureTickets(allImportedTickets, topTask, useAltIndex, queue);
                }
                else
                {
                    // The final watermark becomes the end of the window checked for missed
                    // tickets.
                    await FindAndSyncMissedTickets(startDate, topTask, useAltIndex, queue, allImportedTickets);
                }

                _taskManager.Write("--- Successfully Finished ---");
            }
            catch (OperationCanceledException)
            {
                // The shared token is cancelled before rethrowing, and errorStr is set, so the
                // finally block still sends a failure email.
                _cancellationTokenSource.Cancel();
                errorStr = "Running task was canceled by user.";
                _taskManager.WriteWarningWithoutInterruptionPoint(errorStr);
                throw;
            }
            catch (Exception e)
            {
                // Other errors, including rewrapped timeouts, are logged and swallowed. The task
                // then ends normally and reports the failure only through the email.
                errorStr = $"{e.Message}. {e.InnerException?.Message}";
                _taskManager.WriteError(e, "Error happened on Azure Search sync with Connect Wise");
            }
            finally
            {
                // Send notification
                var ticketErrors = _azureIndexTicketImporter.GetTicketErrors();
                // An email goes out on a run error or when the importer reports per-ticket errors.
                // A clean run with no ticket errors only writes a log line.
                if (errorStr != null || !string.IsNullOrEmpty(ticketErrors))
                {
                    // Success stays true when the run finished but some tickets failed; those
                    // errors are appended to the status text.
                    var notification = new ConnectWiseAzureSearchSyncTaskLetter
                    {
                        Success = errorStr == null,
                        Status = errorStr == null
                            ? $"All tickets successfully imported from Connect Wise to Azure Search. {ticketErrors}"
                            : $"Error in tickets sync: {errorStr}. Please see Audit Log for details. {ticketErrors}",
                        FromDate = $"{fromDate.ToLocalTime():G} (UTC {fromDate:G})",
                        ToDate = $"{startDate.ToLocalTime():G} (UTC {startDate:G})",
                        NumberOfSuccessSync = allImportedTickets.Count
                    };
                    SendNotification(email, notification);
                }
                else
                {
                    _taskManager.WriteWithoutInterruptionPoint("Sending Notification is skipped because there were no errors in the ticket sync");
                }

                _taskManager.WriteWithoutInterruptionPoint($"End ConnectWiseTicketTask: {allImportedTickets.Count} tickets synced");
            }
        }

        /// <summary>
        /// Force-imports every ticket that is open in either Azure or ConnectWise and was not
        /// already imported by the main loop. A failure in either lookup is logged and rethrown to
        /// DoWorkAsync.
        /// </summary>
        private async Task ReSyncOpenedInAzureTickets(List<string> allImportedTickets, BackgroundTask topTask, bool useAltIndex, QueueType queue)
        {
            _taskManager.Write("---------------------------------------------------------------");
            _taskManager.Write("ReSync Mode requires to force sync Azure Search Opened Tickets.");

            List<string> openInConnectWiseTicketIds = null;
            List<string> azureOpenedTickets;

            try
            {
                var allAzureOpenedTicketLastUpdate = await _azureIndexTicketImporter.GetAzureOpenedTicketIds(_cancellationTokenSource.Token);
                // Ids are deduplicated because the index may return the same ticket more than
                // once; only the first 20 sorted ids are logged.
                azureOpenedTickets = allAzureOpenedTicketLastUpdate.Select(t => t.Id).Distinct().ToList();
                var ids = string.Join(", ", azureOpenedTickets.OrderBy(x => x).Take(20));
                _taskManager.Write($"Azure Index Open Ticket Ids ({azureOpenedTickets.Count}): {ids}{(azureOpenedTickets.Count > 20 ? "..." : "")}");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on GetAzureOpenedTicketIds.");
                throw;
            }

            try
            {
                openInConnectWiseTicketIds = (await _connectWiseController.GetAllOpenTicketIdsAsync()).Select(t => t.Id).Distinct().ToList();
                var ids = string.Join(", ", openInConnectWiseTicketIds.OrderBy(x => x).Take(20));
                _taskManager.Write($"Connect Wise Open Ticket Ids ({openInConnectWiseTicketIds.Count}): {ids}{(openInConnectWiseTicketIds.Count > 20 ? "..." : "")}");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on GetAllOpenTicketIdsAsync.");
                throw;
            }

            // Order uses the default string comparer, so ids sort as text: "10" comes before "9".
            var allOpenTicketIds = azureOpenedTickets.Union(openInConnectWiseTicketIds).Distinct().Order().ToList();
            var idsStr = string.Join(", ", allOpenTicketIds.Take(20));
            _taskManager.Write($"All Open Ticket Ids ({allOpenTicketIds.Count}): {idsStr}{(allOpenTicketIds.Count > 20 ? "..." : "")}");

            // Except drops ids already imported in the main loop and also removes duplicates. With
            // {1,2,3} open and {2} imported, tickets 1 and 3 are resynced.
            var resyncTicketIds = allOpenTicketIds.Except(allImportedTickets).ToList();
            _taskManager.Write($"Azure Index and CW have {allOpenTicketIds.Count} opened tickets and {resyncTicketIds.Count} of them haven't been updated. Will do it now.");

            // Tickets are selected by TicketIds here, without a LastUpdatedDate, and child-ticket
            // closing is off for this pass.
            var parameters = new ImportTicketsParameters
            {
                TicketIds = resyncTicketIds,
                ReSyncOpenTickets = false,
                UseAltIndex = useAltIndex,
                CloseChildTickets = false,
                Queue = queue,
                TopTask = topTask,
                TicketsImported = allImportedTickets.Count,
                CancellationToken = _cancellationTokenSource.Token,
                SendBusMessage = true
            };
            ImportTicketResult resCwAzure;

            try
            {
                resCwAzure = await _azureIndexTicketImporter.ImportTickets(parameters);
            }
            catch (TaskCanceledException tcEx) when (IsTimeoutException(tcEx))
            {
                var timeoutMessage = "Resync Opened in Azure Tickets operation failed due to timeout";
                _taskManager.WriteError(tcEx, timeoutMessage);
                throw new TimeoutException(timeoutMessage, tcEx);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on ReSyncOpenedInAzureTickets.ImportTickets.");
                throw;
            }

            allImportedTickets.AddRange(resCwAzure.Tickets.Select(t => t.Id));
            _taskManager.Write($"Imported {resCwAzure.Tickets.Count} tickets opened in Azure Search tickets");
        }

        /// <summary>
        /// Compares open tickets in Azure and ConnectWise over the two days before the final
        /// watermark and re-imports any ticket where the two sides disagree.
        /// </summary>
        private async Task FindAndSyncMissedTickets(DateTimeOffset endDate, BackgroundTask topTask, bool useAltIndex, QueueType queue, List<string> allImportedTickets)
        {
            var startDate = endDate.AddDays(-2);
            _taskManager.Write("---------------------------------------------------------------");
            _taskManager.Write($"Find And Sync Missed Tickets from {DateTimeOffsetExtensions.ToLocalString(startDate)} to {DateTimeOffsetExtensions.ToLocalString(endDate)}");
            _taskManager.Write("Waiting 10 seconds for updating Azure Index");

            // The log line attributes this fixed ten-second pause to waiting for the Azure index
            // to update before it is read back.
            await Task.Delay(TimeSpan.FromSeconds(10));

            // Both sides are queried from the window start, converted by ToCwDate, so both lists
            // cover the same period.
            var azureOpenedTickets = await _azureIndexTicketImporter.GetAzureOpenedTicketIds(_cancellationTokenSource.Token, startDate.ToCwDate());
            var idsAzure = string.Join(", ", azureOpenedTickets.Select(t => t.Id).Take(20));
            _taskManager.Write($"Azure Index Open Tickets ({azureOpenedTickets.Count}): {idsAzure}{(azureOpenedTickets.Count > 20 ? "..." : "")}");

            var cwOpenedTickets = await _connectWiseController.GetAllOpenTicketIdsAsync(startDate.ToCwDate());
            var idsCw = string.Join(", ", cwOpenedTickets.Select(t => t.Id).Take(20));
            _taskManager.Write($"Connect Wise Open Ticket Ids ({cwOpenedTickets.Count}): {idsCw}{(cwOpenedTickets.Count > 20 ? "..." : "")}");

            // A ticket counts as missed when the other side has no entry with both the same Id and
            // the same LastUpdated. For example, id 5 at 10:00 in Azure and 10:05 in ConnectWise
            // appears in both lists.
            var missedInAzure = azureOpenedTickets.Where(a => !cwOpenedTickets.Any(cw => cw.Id == a.Id && cw.LastUpdated == a.LastUpdated)).ToList();
            var missedMissedInAzureIdsStr = string.Join(", ", missedInAzure.Select(t => t.Id).Take(20));
            _taskManager.Write($"Missed Azure Tickets ({missedInAzure.Count}): {missedMissedInAzureIdsStr}{(missedInAzure.Count > 20 ? "..." : "")}");

            var missedInCwOpenedTickets = cwOpenedTickets.Where(cw => !azureOpenedTickets.Any(a => a.Id == cw.Id && a.LastUpdated == cw.LastUpdated)).ToList();
            var missedInCwOpenedTicketsStr = string.Join(", ", missedInCwOpenedTickets.Select(t => t.Id).Take(20));
            _taskManager.Write($"Missed Cw Tickets ({missedInCwOpenedTickets.Count}): {missedInCwOpenedTicketsStr}{(missedInCwOpenedTickets.Count > 20 ? "..." : "")}");

            // If the two lists match exactly, nothing is imported and the shared list is left
            // unchanged.
            if (missedInAzure.Count == 0 && missedInCwOpenedTickets.Count == 0)
            {
                _taskManager.Write("No missed tickets found.");
                return;
            }

            // The union is taken over ticket objects, so a ticket with different timestamps on
            // each side can appear twice. Only tickets whose LastUpdated falls between the window
            // start and endDate, both ends included, are kept.
            var missedTicketsAll = missedInAzure.Union(missedInCwOpenedTickets).Where(t => t.LastUpdated.IsGreaterOrEqual(startDate.ToCwDate()) && t.LastUpdated.IsLessOrEqual(endDate.ToCwDate())).ToList();
            var missedTicketsAllStr = string.Join(", ", missedTicketsAll.Select(t => t.Id).Take(20));
            _taskManager.WriteWarning($"Missed tickets from {DateTimeOffsetExtensions.ToLocalString(startDate)} to {DateTimeOffsetExtensions.ToLocalString(endDate)} ({missedTicketsAll.Count}): {missedTicketsAllStr}{(missedTicketsAll.Count > 20 ? "..." : "")}");

            // Duplicate entries for one ticket collapse here to a single id, sorted as text.
            var allMissedTicketIds = missedTicketsAll.Select(t => t.Id).Distinct().Order().ToList();
            var missedTicketIds = string.Join(", ", allMissedTicketIds.Take(20));
            _taskManager.WriteWarning($"Missed ticket Ids ({allMissedTicketIds.Count}): {missedTicketIds}{(allMissedTicketIds.Count > 20 ? "..." : "")}");

            var parameters = new ImportTicketsParameters
            {
                TicketIds = allMissedTicketIds,
                ReSyncOpenTickets = false,
                UseAltIndex = useAltIndex,
                CloseChildTickets = false,
                Queue = queue,
                TopTask = topTask,
                TicketsImported = allImportedTickets.Count,
                CancellationToken = _cancellationTokenSource.Token,
                SendBusMessage = true
            };
            ImportTicketResult resMissedTickets;

            try
            {
                resMissedTickets = await _azureIndexTicketImporter.ImportTickets(parameters);
            }
            catch (TaskCanceledException tcEx) when (IsTimeoutException(tcEx))
            {
                var timeoutMessage = "Sync Missed Tickets to Azure operation failed due to timeout";
                _taskManager.WriteError(tcEx, timeoutMessage);
                throw new TimeoutException(timeoutMessage, tcEx);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on FindAndSyncMissedTickets.ImportTickets.");
                throw;
            }

            allImportedTickets.AddRange(resMissedTickets.Tickets.Select(t => t.Id));
            _taskManager.Write($"Imported {resMissedTickets.Tickets.Count} tickets opened in Azure Search tickets");
        }

        /// <summary>
        /// Runs from DoWorkAsync's finally block. Every exception is caught and logged, so a mail
        /// failure cannot replace the exception already in flight or fail the task.
        /// </summary>
        private void SendNotification(string email, ConnectWiseAzureSearchSyncTaskLetter notification)
        {
            try
            {
                _taskManager.WriteWithoutInterruptionPoint("SendNotification: " + $"{notification.NumberOfSuccessSync} tickets successfully synced");
                // A blank EMAIL_ADDRESS_TO_NOTIFY parameter turns notifications off without error.
                if (string.IsNullOrWhiteSpace(email))
                {
                    _taskManager.WriteWarningWithoutInterruptionPoint("Email to notify is empty. No letter will be sent for admin.");
                    return;
                }

                // The letter is sent on behalf of the top task's effective user, whose mail
                // template settings decide whether anything is sent.
                var userData = _userController.Value.GetUser(_taskManager.TopTask.EffectiveUserId);
                _taskManager.WriteWithoutInterruptionPoint("UserName: " + userData.UserName);

                var template = _userController.Value.GetMailTemplate(userData.UserId, "ConnectWiseAzureSearchSyncTaskLetter");
                if (!template.Enable)
                {
                    _taskManager.WriteWarningWithoutInterruptionPoint("Mail template for admin level disabled. Letters will not be sent.");
                    return;
                }

                var user = _userController.Value;
                var organization = _organizationController.Value;
                // The letter fields are turned into template values using the user and
                // organization controllers, then mailed with the same template name.
                var hashtable = notification.GetTemplateHashtable(user, organization);
                _mailHelper.Value.SendMessageBasedOnTemplate(userData, "ConnectWiseAzureSearchSyncTaskLetter", email, hashtable);
            }
            catch (Exception e)
            {
                _taskManager.WriteErrorWithoutInterruptionPoint("Error on SendNotification.", e);
            }
        }

        /// <summary>
        /// Progress is the maximum minus the minutes still between the watermark and now. With a
        /// maximum of 600 and a watermark 120 minutes old, progress is 480.
        /// </summary>
        private void CalculateProgress(DateTimeOffset lastUpdatedDate)
        {
            _taskManager.IndicatorCurrent = _taskManager.IndicatorMaximum - (int)(DateTimeOffset.UtcNow.Subtract(lastUpdatedDate)).TotalMinutes;
        }

        /// <summary>
        /// Saves the watermark into the stored schedule so the next scheduled run starts from it.
        /// </summary>
        private void UpdateScheduledTask(BackgroundTask topTask, DateTimeOffset lastUpdatedDate)
        {
            var scheduleInfo = _schedulerController.GetSchedule(topTask.ScheduleId);
            // The schedule parameters are loaded separately and attached before editing, because
            // the whole array is written back by UpdateSchedule.
            scheduleInfo.Parameters = _schedulerController.GetScheduleParameters(scheduleInfo.TaskId, scheduleInfo.ScheduleId).ToArray();
            // The schedule must already contain LAST_UPDATED_TICKET_DATE; otherwise Find returns
            // null and the assignment throws. The round-trip "O" format with the invariant culture
            // keeps the offset and full precision, for example 2000-01-01T01:00:00.0000000+00:00.
            Array.Find(scheduleInfo.Parameters, p => p.ParameterId == "LAST_UPDATED_TICKET_DATE")!.ParameterValue =
                lastUpdatedDate.ToString("O", CultureInfo.InvariantCulture);
            _schedulerController.UpdateSchedule(scheduleInfo, false);
        }

        /// <summary>
        /// Standard dispose pattern: the virtual overload does the work and the finalizer is
        /// suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// A cancellation counts as a timeout when its inner exception is a TimeoutException, or
        /// when ContainsCI finds "timeout" in the message. HttpClient timeouts in current .NET
        /// arrive as TaskCanceledException wrapping a TimeoutException.
        /// </summary>
        private bool IsTimeoutException(TaskCanceledException ex)
        {
            return ex.InnerException is TimeoutException ||
                   ex.Message?.ContainsCI("timeout") == true;
        }
    }
}
