using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled task that refreshes the status of open device diagnosis tickets in ConnectWise
    /// and reports how many of them were found closed.
    /// </summary>
    public class DeviceDiagnosisTicketStatusTask : SchedulerTask
    {
        /// <summary>
        /// Upper bound on tracked tickets handled in one run.
        /// </summary>
        public const string MAX_TICKETS = "MAX_TICKETS";

        /// <summary>Applied only when the schedule row carries no usable value.</summary>
        private const int FallbackMaxTickets = 200;

        private readonly Defer<IConnectWiseController> _connectWise;
        private readonly ITaskManager _taskManager;

        public DeviceDiagnosisTicketStatusTask(
            Defer<IConnectWiseController> connectWise,
            ITaskManager taskManager)
        {
            _connectWise = connectWise;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // This is read before the try block; ReadMaxTickets never throws and returns 200 on
            // any bad value.
            int maxTickets = ReadMaxTickets();
            _taskManager.WriteParameter("MaxTickets", maxTickets);

            try
            {
                // The count returned covers only tickets found closed, not all the tickets
                // checked.
                int closed = await _connectWise.Value.RefreshOpenDeviceDiagnosisTicketsAsync(maxTickets);
                _taskManager.Write($"Device diagnosis ticket sweep finished: {closed} ticket(s) found closed in ConnectWise.");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The next scheduled run retries.
                _taskManager.WriteError(ex, "Failed to refresh device diagnosis ticket statuses.");
            }
        }

        private int ReadMaxTickets()
        {
            try
            {
                object raw = _taskManager.TopTask?.GetParamValue(MAX_TICKETS);
                if (raw == null || string.IsNullOrEmpty(raw.ToString()))
                    return FallbackMaxTickets;

                int limit = Convert.ToInt32(raw, CultureInfo.InvariantCulture);
                // Zero or a negative number would mean "no tickets", so it is replaced with the
                // fallback instead.
                return limit > 0 ? limit : FallbackMaxTickets;
            }
            catch (Exception)
            {
                // A non-numeric or overflowing value falls back silently, without a warning,
                // unlike ReadParameter in the purge task.
                return FallbackMaxTickets;
            }
        }
    }
}
