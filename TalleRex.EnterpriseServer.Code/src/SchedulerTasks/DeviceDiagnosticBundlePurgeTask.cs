using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduled task that deletes device diagnostic bundles and their reports once they are
    /// outside the configured retention window, removes abandoned upload chunks, and then
    /// backfills missing finding signatures.
    /// </summary>
    public class DeviceDiagnosticBundlePurgeTask : SchedulerTask
    {
        /// <summary>Number of days a diagnostic bundle and its report are kept.</summary>
        public const string NUMBER_OF_DAYS = "NUMBER_OF_DAYS";

        /// <summary>Age limit, in hours, for abandoned upload chunks.</summary>
        public const string ABANDONED_UPLOAD_HOURS = "ABANDONED_UPLOAD_HOURS";

        /// <summary>Bundles per run whose finding signatures are written when not yet present.</summary>
        public const string FINDING_SIGNATURE_BACKFILL_BUNDLES = "FINDING_SIGNATURE_BACKFILL_BUNDLES";

        // apply only when the schedule row carries no usable value
        private const int FallbackRetentionDays = 30;
        private const int FallbackAbandonedUploadHours = 24;
        private const int FallbackSignatureBackfillBundles = 50;

        private readonly Defer<IDeviceDiagnosticBundleService> _bundleService;
        private readonly ITaskManager _taskManager;

        public DeviceDiagnosticBundlePurgeTask(
            Defer<IDeviceDiagnosticBundleService> bundleService,
            ITaskManager taskManager)
        {
            _bundleService = bundleService;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // ReadParameter passes zero and negative values through, so the check below has to
            // reject them itself.
            int retentionDays = ReadParameter(NUMBER_OF_DAYS, FallbackRetentionDays);
            int abandonedUploadHours = ReadParameter(ABANDONED_UPLOAD_HOURS, FallbackAbandonedUploadHours);

            // A retention of zero or less would make every bundle expired, so the whole purge is
            // skipped, including abandoned uploads.
            if (retentionDays <= 0)
            {
                _taskManager.WriteError("Diagnostic bundle purge skipped: {0} must be greater than zero, got {1}.",
                    NUMBER_OF_DAYS, retentionDays.ToString(CultureInfo.InvariantCulture));
                return;
            }

            _taskManager.WriteParameter("RetentionDays", retentionDays);
            _taskManager.WriteParameter("AbandonedUploadHours", abandonedUploadHours);

            try
            {
                DiagnosticBundlePurgeResult result = await _bundleService.Value.PurgeExpiredAsync(retentionDays, abandonedUploadHours);

                _taskManager.Write($"Diagnostic bundle purge finished. Deleted {result.Deleted}, " +
                                   $"abandoned uploads removed {result.AbandonedRemoved}, " +
                                   $"requests failed undelivered {result.Undelivered}, retried next run {result.Failed}.");

                if (result.Failed > 0)
                {
                    _taskManager.WriteWarning("{0} diagnostic bundle(s) kept because their blob could not be deleted; the next run will retry.",
                        result.Failed.ToString(CultureInfo.InvariantCulture));
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // the next scheduled run retries
                _taskManager.WriteError(ex, "Failed to purge expired diagnostic bundles.");
            }

            // This runs even when the purge threw, but not when retention was invalid, because
            // that path returns earlier.
            await BackfillFindingSignaturesAsync();
        }

        /// <summary>
        /// Writes missing finding signatures for up to the configured number of bundles.
        /// Runs after the purge, so expired bundles are deleted, never backfilled.
        /// </summary>
        private async Task BackfillFindingSignaturesAsync()
        {
            int maxBundles = ReadParameter(FINDING_SIGNATURE_BACKFILL_BUNDLES, FallbackSignatureBackfillBundles);
            // Zero or a negative value turns the backfill off.
            if (maxBundles <= 0)
                return;

            try
            {
                FindingSignatureBackfillResult result = await _bundleService.Value.BackfillFindingSignaturesAsync(maxBundles);
                // Nothing is logged when there was nothing to visit, to keep routine runs quiet.
                if (result.Visited == 0)
                    return; // nothing to report

                _taskManager.Write($"Finding signatures backfilled for {result.Written} of {result.Visited} bundle(s), " +
                                   $"{result.Rows} signature(s) written, {result.Failed} to retry next run.");
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Failed to backfill diagnostic finding signatures.");
            }
        }

        /// <summary>
        /// Reads one of this task's scheduler parameters from the schedule row, falling back when
        /// the value is absent or unreadable.
        /// </summary>
        private int ReadParameter(string parameterId, int fallback)
        {
            try
            {
                object raw = _taskManager.TopTask?.GetParamValue(parameterId);
                if (raw == null || string.IsNullOrEmpty(raw.ToString()))
                    return fallback;

                // Unlike the ticket task, zero and negative values are returned as they are; each
                // caller decides what they mean.
                return Convert.ToInt32(raw, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("Could not read schedule parameter {0} ({1}); using {2}.",
                    parameterId, ex.Message, fallback.ToString(CultureInfo.InvariantCulture));
                return fallback;
            }
        }
    }
}
