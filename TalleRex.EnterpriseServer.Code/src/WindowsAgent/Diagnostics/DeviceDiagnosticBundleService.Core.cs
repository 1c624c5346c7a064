using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    using Log = TalleRex.Base.Log.Log;

    // The members of the bundle service that its callers use, and the
    // service's fields, constructor and limits. The limits follow the columns of
    // DeviceDiagnosticBundles (TalleRex.EnterpriseServer.DataBase's migrations 4912, 4914, 4947).
    public partial interface IDeviceDiagnosticBundleService
    {
        Task<DiagnosticBundleRawArtifacts> GetBundleRawArtifactsAsync(int bundleId, int? orgItemId, IReadOnlySet<string> rawArtifactLeafNames);

        Task<InFlightDiagnosticBundle> FindInFlightAsync(int deviceId);

        Task<Guid?> CreateRequestedAsync(int deviceId, int? orgItemId, DiagnosticCollectionProfile profile,
            int? requestedByUserId = null, DiagnosticBundleTriggerSource triggerSource = DiagnosticBundleTriggerSource.Manual,
            string reason = null, string requestedByEmail = null, bool generateDiagnosis = false, string complaint = null,
            int? ticketId = null);

        Task<DiagnosticBundleRedemption> GetDirectDownloadAsync(int bundleId, int? orgItemId);

        Task<DiagnosticBundleRedemption> GetDirectDownloadAsync(int bundleId, int? orgItemId, string via, string sentTo);

        Task<string> GetDiagnosticsPageUrlAsync(int bundleId);

        Task<byte[]> ReadBundleBytesAsync(int bundleId, long maxBytes);

        Task<DiagnosticBundleDelivery> GetDeliveryAsync(int bundleId);

        Task<DiagnosticBundlePurgeResult> PurgeExpiredAsync(int retentionDays, int abandonedUploadHours);

        Task<FindingSignatureBackfillResult> BackfillFindingSignaturesAsync(int maxBundles);

        Task<IReadOnlyList<string>> ExtractMinidumpsAsync(int bundleId, int? orgItemId, IReadOnlySet<string> skipFileNames,
            string targetDirectory, int max, long maxBytesEach, CancellationToken cancellationToken);
    }

    public partial class DeviceDiagnosticBundleService
    {
        /// <summary>RequestedByEmail is NVARCHAR(320).</summary>
        private const int MaxEmailChars = 320;

        /// <summary>Complaint is NVARCHAR(1000).</summary>
        private const int MaxComplaintChars = 1000;

        /// <summary>ProgressStage is NVARCHAR(200).</summary>
        private const int MaxProgressStageChars = 200;

        /// <summary>The one content-hash algorithm the agent declares and the server checks.</summary>
        private const string Sha256AlgorithmName = "SHA256";

        /// <summary>Link lifetime when the WebDav portal settings name none.</summary>
        private const int DefaultLinkLifetimeHours = 72;

        /// <summary>The WebDav portal's route that redeems a bundle download token (beside the public link's route).</summary>
        private const string DownloadRoute = "api/Shared/DiagnosticBundle/GetDownload";

        /// <summary>The largest digest stored on the row; a bundle still carries its own copy.</summary>
        private const int MaxDigestJsonChars = 1024 * 1024;

        /// <summary>Caps on what is read out of a bundle's archive into memory.</summary>
        private const int MaxFindingsJsonBytes = 4 * 1024 * 1024;
        private const int MaxRawTimelineArtifactBytes = 4 * 1024 * 1024;
        private const int MaxArtifactChars = 256 * 1024;

        private readonly IDbContextFactory _dbContextFactory;
        private readonly ITaskManager _taskManager;
        private readonly Defer<ISystemController> _systemController;
        private readonly WindowsAgentDataProvider _windowsAgentDataProvider;

        public DeviceDiagnosticBundleService(IDbContextFactory dbContextFactory, ITaskManager taskManager,
            Defer<ISystemController> systemController, WindowsAgentDataProvider windowsAgentDataProvider)
        {
            _dbContextFactory = dbContextFactory;
            _taskManager = taskManager;
            _systemController = systemController;
            _windowsAgentDataProvider = windowsAgentDataProvider;
        }

        /// <summary>The bundle the device is collecting now, or null (GetInFlightBundleAsync's answer).</summary>
        public Task<InFlightDiagnosticBundle> FindInFlightAsync(int deviceId) => GetInFlightBundleAsync(deviceId);

        /// <summary>
        /// A new Pending bundle record for the device (CreateBundleRecordAsync); null when the device has no
        /// diagnostics storage.
        /// </summary>
        public Task<Guid?> CreateRequestedAsync(int deviceId, int? orgItemId, DiagnosticCollectionProfile profile,
            int? requestedByUserId = null, DiagnosticBundleTriggerSource triggerSource = DiagnosticBundleTriggerSource.Manual,
            string reason = null, string requestedByEmail = null, bool generateDiagnosis = false, string complaint = null,
            int? ticketId = null)
        {
            return CreateBundleRecordAsync(deviceId, orgItemId, profile, triggerSource, reason, requestedByUserId,
                requestedByEmail, generateDiagnosis, complaint, ticketId);
        }

        /// <summary>
        /// A short-lived download of a stored bundle for a caller who may see it: counts the download and audits it
        /// with the way it was reached. Another organization's bundle reads as not found.
        /// </summary>
        public async Task<DiagnosticBundleRedemption> GetDirectDownloadAsync(int bundleId, int? orgItemId, string via, string sentTo)
        {
            await using EnterpriseServerContext db = _dbContextFactory.Create();
            DeviceDiagnosticBundlesEntity entity = await db.DeviceDiagnosticBundles.FirstOrDefaultAsync(b => b.Id == bundleId);
            if (entity == null || (orgItemId.HasValue && entity.OrgItemId != orgItemId))
                return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.Invalid };
            if (entity.Status != (byte)DiagnosticBundleStatus.Available)
                return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.BundleUnavailable };

            DiagnosticBundleRedemption redemption = await BuildDownloadAsync(entity);
            if (redemption.Status != DiagnosticBundleRedemptionStatus.Granted)
                return redemption;

            entity.DownloadCount += 1;
            entity.LastDownloadedAtUtc = DateTime.UtcNow;
            await db.SaveChangesAsync();
            WriteDownloadAudit(entity, via, sentTo);
            return redemption;
        }

        /// <summary>
        /// Mirrors the finding signatures of up to maxBundles stored bundles that never had them written, oldest
        /// first (WriteFindingSignaturesAsync for each). A bundle whose write fails stays unmarked, so the next run
        /// retries it.
        /// </summary>
        public async Task<FindingSignatureBackfillResult> BackfillFindingSignaturesAsync(int maxBundles)
        {
            List<int> bundleIds;
            await using (EnterpriseServerContext db = _dbContextFactory.Create())
            {
                bundleIds = await db.DeviceDiagnosticBundles.AsNoTracking()
                    .Where(b => b.Status == (byte)DiagnosticBundleStatus.Available && b.FindingSignaturesWrittenAtUtc == null)
                    .OrderBy(b => b.Id)
                    .Select(b => b.Id)
                    .Take(maxBundles)
                    .ToListAsync();
            }

            int written = 0, rows = 0, failed = 0;
            foreach (int bundleId in bundleIds)
            {
                int? count = await WriteFindingSignaturesAsync(bundleId);
                if (count == null)
                {
                    failed++;
                    continue;
                }
                written++;
                rows += count.Value;
            }
            return new FindingSignatureBackfillResult(bundleIds.Count, written, rows, failed);
        }

        /// <summary>
        /// Copies the bundle's crash dumps (*.dmp) into targetDirectory, newest first, at most max of them and none
        /// over maxBytesEach, leaving out the names in skipFileNames (dumps WER already analysed). The paths written;
        /// empty when the bundle is missing, another organization's, not stored or has no dump.
        /// </summary>
        public async Task<IReadOnlyList<string>> ExtractMinidumpsAsync(int bundleId, int? orgItemId, IReadOnlySet<string> skipFileNames,
            string targetDirectory, int max, long maxBytesEach, CancellationToken cancellationToken)
        {
            var written = new List<string>();
            await using EnterpriseServerContext db = _dbContextFactory.Create();
            DeviceDiagnosticBundlesEntity bundle = await db.DeviceDiagnosticBundles.AsNoTracking()
                .FirstOrDefaultAsync(b => b.Id == bundleId, cancellationToken);
            if (bundle == null || (orgItemId.HasValue && bundle.OrgItemId != orgItemId.Value)
                || bundle.Status != (byte)DiagnosticBundleStatus.Available || string.IsNullOrEmpty(bundle.BlobName))
                return written;
            BundleStorage storage = ResolveStorage(bundle.DeviceId);
            if (storage == null)
                return written;

            var blob = new global::Azure.Storage.Blobs.BlobContainerClient(storage.ConnectionString, bundle.BlobContainer).GetBlobClient(bundle.BlobName);
            await using var remote = await blob.OpenReadAsync(cancellationToken: cancellationToken);
            using var archive = new ZipArchive(remote, ZipArchiveMode.Read);
            var dumps = archive.Entries
                .Where(e => e.Name.EndsWith(".dmp", StringComparison.OrdinalIgnoreCase)
                    && (skipFileNames == null || !skipFileNames.Contains(e.Name))
                    && e.Length <= maxBytesEach)
                .OrderByDescending(e => e.LastWriteTime)
                .Take(max);
            foreach (var entry in dumps)
            {
                cancellationToken.ThrowIfCancellationRequested();
                string path = Path.Combine(targetDirectory, Path.GetFileName(entry.Name));
                await using (var source = entry.Open())
                await using (var target = File.Create(path))
                {
                    await source.CopyToAsync(target, cancellationToken);
                }
                written.Add(path);
            }
            return written;
        }

        /// <summary>
        /// Marks a bundle failed and saves it; the table has no column for the reason, so it goes to the log.
        /// </summary>
        private async Task FailAsync(EnterpriseServerContext db, DeviceDiagnosticBundlesEntity entity, string reason)
        {
            entity.Status = (byte)DiagnosticBundleStatus.Failed;
            entity.CompletedAtUtc = DateTime.UtcNow;
            await db.SaveChangesAsync();
            Log.WriteWarning($"Diagnostic bundle {entity.BundleGuid} of device {entity.DeviceId} failed: {reason}");
        }
    }
}
