using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    /// <summary>
    /// Live store: device request queue, upload token registry, blob storage
    /// (Azure Blob, or the local filesystem in development), signature pass and
    /// retention sweep. The analysis and the alerting live on their own; this
    /// service only holds the data and moves it.
    /// </summary>
    public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
    {
        /// <summary>
        /// Compared ignoring case, so names differing only in letter case count as the same entry.
        /// </summary>
        private static readonly IReadOnlySet<string> NoRawArtifacts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Result of a hash check: Ok carries a null Reason, Failed carries the reason given.
        /// </summary>
        private sealed class HashVerification
        {
            private HashVerification(bool verified, string reason)
            {
                Verified = verified;
                Reason = reason;
            }
            public bool Verified { get; }
            public string Reason { get; }
            public static HashVerification Ok() => new HashVerification(true, null);
            public static HashVerification Failed(string reason) => new HashVerification(false, reason);
        }

        /// <summary>
        /// Returns false when the bundle is unknown or no longer Requested; otherwise merges this
        /// request into the existing one.
        /// </summary>
        public async Task<bool> JoinRequestAsync(Guid bundleGuid, bool generateDiagnosis,
            string complaint, int? ticketId = null)
        {
            await using var db = _dbContextFactory.Create();
            var entity = await db.DeviceDiagnosticBundles
                .FirstOrDefaultAsync(b => b.BundleGuid == bundleGuid);
            if (entity == null) return false;
            // Too late once uploading has started: the device's gzip of a bundle this request does not describe.
            if (entity.Status != (int)DiagnosticBundleStatus.Pending) return false;

            // OR-ed so a joining request can turn diagnosis on but never turn off one already
            // asked for.
            entity.GenerateDiagnosis |= generateDiagnosis;
            // The first non-blank complaint is kept; later requests never replace it.
            if (string.IsNullOrWhiteSpace(entity.Complaint) && !string.IsNullOrWhiteSpace(complaint))
                entity.Complaint = Truncate(complaint, MaxComplaintChars);
            // Only a positive ticket id is taken, and only when none is set yet; a null ticketId
            // compares false and changes nothing.
            if (!entity.TicketId.HasValue && ticketId > 0)
                entity.TicketId = ticketId;

            await db.SaveChangesAsync();
            return true;
        }

        public async Task RecordTicketAsync(int bundleId, int ticketId)
        {
            // Zero or negative ticket ids are ignored before any database work.
            if (ticketId <= 0) return;
            await using var db = _dbContextFactory.Create();
            var entity = await db.DeviceDiagnosticBundles.FirstOrDefaultAsync(b => b.Id == bundleId);
            // A ticket already linked is never overwritten; an unknown bundle id does nothing.
            if (entity != null && !entity.TicketId.HasValue)
            {
                entity.TicketId = ticketId;
                await db.SaveChangesAsync();
            }
        }

        public async Task<DiagnosticBundleDelivery> ClaimDeliveryAsync(Guid bundleGuid)
        {
            // A read that hands Beacon its request and then a second write to note that it was handed over means two believers could hold the same request at the same moment, because the gap between the read and the write is a gap both fit inside. ExecuteUpdate judges the condition on the row itself, so whoever loses the race sees zero changed rows and, knowing nothing, falls back to autonomy, which is what would have happened anyway.
            await using var db = _dbContextFactory.Create();

            // Only Stored bundles can be claimed; a bundle still Requested or in any other status
            // returns null and the claim is not recorded.
            var delivery = await db.DeviceDiagnosticBundles
                .Where(b => b.BundleGuid == bundleGuid
                        && b.Status == (int)DiagnosticBundleStatus.Available)
                .Select(b => new DiagnosticBundleDelivery
                {
                    BundleId = b.Id,
                    BundleGuid = b.BundleGuid,
                    DeviceId = b.DeviceId,
                    OrgItemId = b.OrgItemId,
                    RequestedByUserId = b.RequestedByUserId,
                    GenerateDiagnosis = b.GenerateDiagnosis,
                    Complaint = b.Complaint
                })
                .FirstOrDefaultAsync();
            if (delivery == null) return null;

            // The condition is checked on the row inside the update itself, so two callers that
            // both passed the read above cannot both see one changed row.
            var changed = await db.DeviceDiagnosticBundles
                .Where(b => b.Id == delivery.BundleId && b.NotifiedAtUtc == null)
                .ExecuteUpdateAsync(setters => setters.SetProperty(
                    b => b.NotifiedAtUtc, DateTime.UtcNow));

            // Only the caller whose update moved NotifiedAtUtc from null gets the delivery; a
            // second claimer matches zero rows and gets null, so each stored bundle is claimed at
            // most once.
            return changed == 1 ? delivery : null;
        }

        public async Task RecordDispatchAsync(Guid bundleGuid, DateTime expiresAtUtc)
        {
            // DispatchCount is what a second believing device would have shown us before committing to our own, and is the only sign this service has that the dispatch occurred at all.
            await using var db = _dbContextFactory.Create();
            var entity = await db.DeviceDiagnosticBundles
                .FirstOrDefaultAsync(b => b.BundleGuid == bundleGuid);
            // An unknown BundleGuid is ignored silently.
            if (entity != null)
            {
                entity.DispatchedAtUtc = DateTime.UtcNow;
                entity.DispatchExpiresAtUtc = expiresAtUtc;
                // Counted on every call, so a repeated dispatch of the same bundle raises the
                // count rather than replacing it; the expiry and time are those of the latest
                // dispatch.
                entity.DispatchCount = entity.DispatchCount + 1;
                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Unlike ClaimDeliveryAsync this reads without marking the bundle as notified, so it can
        /// be called any number of times.
        /// </summary>
        public async Task<DiagnosticBundleDelivery> GetDeliveryAsync(int bundleId)
        {
            await using var db = _dbContextFactory.Create();
            return await db.DeviceDiagnosticBundles
                .Where(b => b.Id == bundleId && b.Status == (int)DiagnosticBundleStatus.Available)
                .Select(b => new DiagnosticBundleDelivery
                {
                    BundleId = b.Id,
                    BundleGuid = b.BundleGuid,
                    DeviceId = b.DeviceId,
                    OrgItemId = b.OrgItemId,
                    RequestedByUserId = b.RequestedByUserId,
                    GenerateDiagnosis = b.GenerateDiagnosis,
                    Complaint = b.Complaint
                })
                .FirstOrDefaultAsync();
        }

        public async Task ReportProgressAsync(Guid deviceGuid, DiagnosticBundleProgressRequest request)
        {
            // DeviceGuid as well as BundleGuid in the query, for the reason UploadAsync gives: a Guid taken from an unauthenticated editor-auth body identifies the bundle, and the macs in it name the device, so on its own it would let anyone with BundleGuid overwrite the progress that names which collector is running. Not a secret, and no cap on how often this runs; what replaces those two is that it cannot be steered against any device but the one holding both Guids, which is the one that gets the glance anyway.
            await using var db = _dbContextFactory.Create();
            var entity = await db.DeviceDiagnosticBundles
                .FirstOrDefaultAsync(b => b.BundleGuid == request.BundleGuid);
            if (entity == null) return;

            // Ownership check: the bundle must belong to the device whose Guid the caller
            // supplied, so a BundleGuid alone cannot change another device's progress.
            var deviceOwnsIt = await db.Device
                .AnyAsync(d => d.ID == entity.DeviceId && d.Guid == deviceGuid);
            if (!deviceOwnsIt) return;

            // A device can attempt to report progress after the bundle it belonged to has already landed, and a status that said "gathering" over a bundle that arrived would be worse than none. Newest call wins, so a late report of an earlier stage can overwrite a later one, which costs a wider bar for a moment and is corrected by the next report.
            if (entity.Status != (int)DiagnosticBundleStatus.Pending) return;

            // Clamped to 0..100 before the byte cast, so -5 stores 0 and 250 stores 100 instead of
            // wrapping.
            var percent = request.Percent < 0 ? 0 : request.Percent > 100 ? 100 : request.Percent;
            var stage = request.Stage;
            // Stage is cut to MaxProgressStageChars; null or empty is stored as given, clearing
            // any earlier stage.
            if (!string.IsNullOrEmpty(stage) && stage.Length > MaxProgressStageChars)
                stage = stage.Substring(0, MaxProgressStageChars);

            entity.ProgressPercent = (byte)percent;
            entity.ProgressStage = stage;
            entity.ProgressAtUtc = DateTime.UtcNow;
            await db.SaveChangesAsync();
        }

        private static DiagnosticBundleUploadTicket Rejected(string reason) =>
            new DiagnosticBundleUploadTicket { Accepted = false, RejectionReason = reason };

        private static DiagnosticBundleDownloadLink LinkRejected(string reason) =>
            new DiagnosticBundleDownloadLink { Created = false, RejectionReason = reason };

        public async Task<string> GetBundleDigestAsync(int bundleId, int? orgItemId)
        {
            await using var db = _dbContextFactory.Create();
            // A null orgItemId skips the organisation filter; otherwise a bundle from another
            // organisation returns null, the same as a missing or unfinished one.
            return await db.DeviceDiagnosticBundles
                .Where(b => b.Id == bundleId
                    && (orgItemId == null || b.OrgItemId == orgItemId)
                    && b.Status == (int)DiagnosticBundleStatus.Available)
                .Select(b => b.DigestJson)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Builds the snapshot DiagnosticDelivery uses to decide whether a bundle is still
        /// undelivered, from status, progress and dispatch fields.
        /// </summary>
        private static DiagnosticDelivery.State DeliveryState(
            TalleRex.EnterpriseServer.Code.Data.Entity.Entities.DeviceDiagnosticBundlesEntity entity) =>
            new DiagnosticDelivery.State(
                (DiagnosticBundleStatus)entity.Status,
                entity.ProgressAtUtc,
                entity.CollectedAtUtc,
                entity.RequestedAtUtc,
                entity.DispatchExpiresAtUtc,
                entity.DispatchCount);

        /// <summary>
        /// Connection string and container name paired for one blob store.
        /// </summary>
        private sealed class BundleStorage
        {
            public BundleStorage(string connectionString, string containerName)
            {
                ConnectionString = connectionString;
                ContainerName = containerName;
            }
            public string ConnectionString { get; }
            public string ContainerName { get; }
        }

        /// <summary>
        /// Converts the stored integer codes back to their enums; the values are cast as stored.
        /// </summary>
        private static DeviceDiagnosticBundleInfo Map(
            TalleRex.EnterpriseServer.Code.Data.Entity.Entities.DeviceDiagnosticBundlesEntity entity) =>
            new DeviceDiagnosticBundleInfo
            {
                Id = entity.Id,
                BundleGuid = entity.BundleGuid,
                DeviceId = entity.DeviceId,
                OrgItemId = entity.OrgItemId,
                Profile = (DiagnosticCollectionProfile)entity.Profile,
                Status = (DiagnosticBundleStatus)entity.Status,
                TriggerSource = (DiagnosticBundleTriggerSource)entity.TriggerSource,
                TriggerReason = entity.TriggerReason,
                TicketId = entity.TicketId,
                RequestedByUserId = entity.RequestedByUserId,
                RequestedAtUtc = entity.RequestedAtUtc,
                CollectedAtUtc = entity.CollectedAtUtc,
                CompletedAtUtc = entity.CompletedAtUtc,
                SizeBytes = entity.SizeBytes,
                ContentHash = entity.ContentHash,
                HashAlgorithm = entity.HashAlgorithm,
                IsPartial = entity.IsPartial,
                FailedCollectors = entity.FailedCollectors,
                
                ProgressPercent = entity.ProgressPercent,
                ProgressStage = entity.ProgressStage,
                ProgressAtUtc = entity.ProgressAtUtc,
                DeliverUntilUtc = DiagnosticDelivery.IsUndelivered(DeliveryState(entity))
                    ? (DateTime?)DiagnosticDelivery.DeliverUntil(entity.RequestedAtUtc)
                    : null,

                DigestSchemaVersion = entity.DigestSchemaVersion,
                ExpiresAtUtc = entity.ExpiresAtUtc,
                DownloadTokenExpiresAtUtc = entity.DownloadTokenExpiresAtUtc,
                DownloadSentTo = entity.DownloadSentTo,
                DownloadCount = entity.DownloadCount,
                LastDownloadedAtUtc = entity.LastDownloadedAtUtc
            };
    }
}
