using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Sas;
using TalleRex.Base.Defer;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics {
    using Log = TalleRex.Base.Log.Log;
    
    
    public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService {
        
        /// <summary>
        /// Caps the text read from one archive entry and reports whether it was cut short; binary entries
        /// yield no text.
        /// </summary>
        private static async global::System.Threading.Tasks.Task<(string Text, bool Truncated)> ReadEntryTextAsync(ZipArchiveEntry entry, int maxBytes) {
            if (DiagnosticArtifactPolicy.DescribeKind(entry.FullName) == "binary") {
                return (null, false);
            }
            global::System.IO.Stream entryStream = entry.Open();
            try {
                // The buffer is always maxBytes long, even for a small entry, so maxBytes bounds
                // memory per call.
                byte[] buffer = new byte[maxBytes];
                int total = 0;
                // A short read from the entry stream would otherwise cut the text early; this
                // fills the buffer or stops at end of stream.
                total = await DeviceDiagnosticBundleService.ReadUpToAsync(entryStream, buffer);
                // Truncated compares the entry's declared uncompressed length with the bytes read.
                // With maxBytes 4096 and a 10000-byte entry, only the first 4096 bytes are decoded
                // and Truncated is true. A multi-byte UTF-8 character split at the cap decodes as
                // a replacement character.
                return (Encoding.UTF8.GetString(buffer, 0, total), entry.Length > total);
            } finally {
                await entryStream.DisposeAsync();
            }
        }
        
        /// <summary>
        /// Reads until the buffer is full or the stream ends, so short reads do not truncate an entry.
        /// </summary>
        private static async global::System.Threading.Tasks.Task<int> ReadUpToAsync(global::System.IO.Stream stream, byte[] buffer) {
            int total = 0;
            // Stops as soon as the buffer is full, so the stream is never read past buffer.Length
            // bytes.
            while ((total < buffer.Length)) {
                int read = await stream.ReadAsync(buffer, total, (buffer.Length - total));
                // A zero-byte read means end of stream; without this check the loop would spin
                // forever on a short stream.
                if ((read <= 0)) {
                    break;
                }
                total = (total + read);
            }
            return total;
        }
        
        private static DiagnosticBundleArtifact ArtifactRejected(string path, string reason) {
            return new DiagnosticBundleArtifact {
                        Found = false,
                        Path = path,
                        RejectionReason = reason};
        }
        public global::System.Threading.Tasks.Task<DiagnosticBundleRedemption> GetDirectDownloadAsync(int bundleId, int? orgItemId) {
            return this.GetDirectDownloadAsync(bundleId, orgItemId, "PANEL", null);
        }
        
        private void WriteDownloadAudit(DeviceDiagnosticBundlesEntity entity, string via, string sentTo) {
            try {
                using (this._taskManager.StartTask("WINDOWS_AGENT", "DIAGNOSTIC_BUNDLE_DOWNLOAD", entity.DeviceId)) {
                    this._taskManager.WriteParameter("BundleGuid", entity.BundleGuid);
                    this._taskManager.WriteParameter("Via", via);
                    this._taskManager.WriteParameter("DownloadNumber", entity.DownloadCount);
                    if ((string.IsNullOrEmpty(sentTo) == false)) {
                        this._taskManager.WriteParameter("LinkSentTo", sentTo);
                    }
                }
            } catch (global::System.Exception exception) {
                // The download itself must still succeed; losing one audit row is better than losing the file.
                Log.WriteError($"Failed to audit the download of diagnostic bundle {entity.BundleGuid}", exception);
            }
        }
        
        public async global::System.Threading.Tasks.Task<DiagnosticBundlePurgeResult> PurgeExpiredAsync(int retentionDays, int abandonedUploadHours) {
            DiagnosticBundlePurgeResult result = new DiagnosticBundlePurgeResult();
            // One instant for the whole pass, so both cutoffs and the delivery check agree.
            global::System.DateTime now = global::System.DateTime.UtcNow;
            // Math.Abs makes a negative setting act like a positive one, so the cutoff always lies
            // in the past. With retentionDays 30, anything requested more than 30 days before now
            // expires.
            global::System.DateTime retentionCutoff = now.AddDays((0 - global::System.Math.Abs(retentionDays)));
            global::System.DateTime abandonedCutoff = now.AddHours((0 - global::System.Math.Abs(abandonedUploadHours)));
            EnterpriseServerContext db = this._dbContextFactory.Create();
            try {
                // The first pass handles PENDING rows that have never reported progress or a
                // collection time. The delivery rules decide whether to give up on them; they are
                // marked failed rather than deleted, so they still appear in the second query only
                // once past retention.
                global::System.Collections.Generic.List<DeviceDiagnosticBundlesEntity> stalePending = await db.DeviceDiagnosticBundles.Where((b => ((b.Status == (byte)DiagnosticBundleStatus.Pending) 
                            && ((b.ProgressAtUtc == null) 
                            && (b.CollectedAtUtc == null)))))
                            .ToListAsync();
                foreach (DeviceDiagnosticBundlesEntity abandoned in stalePending) {
                    string giveUpReason = DiagnosticDelivery.GiveUpReason(DeliveryState(abandoned), now);
                    if ((giveUpReason != null)) {
                        await this.FailAsync(db, abandoned, giveUpReason);
                        result.Undelivered++;
                    }
                }
                // The second pass expires every row past retention, whatever its status, plus
                // PENDING rows that did start (progress or collection seen) but are older than the
                // abandoned-upload cutoff. Ordering by Id keeps the pass deterministic across
                // runs.
                global::System.Collections.Generic.List<DeviceDiagnosticBundlesEntity> expired = await db.DeviceDiagnosticBundles.Where((b => ((b.RequestedAtUtc < retentionCutoff) 
                            || ((b.Status == (byte)DiagnosticBundleStatus.Pending) 
                            && (((b.ProgressAtUtc != null) 
                            || (b.CollectedAtUtc != null)) 
                            && (b.RequestedAtUtc < abandonedCutoff))))))
                            .OrderBy((b => b.Id))
                            .ToListAsync();

                foreach (DeviceDiagnosticBundlesEntity entity in expired) {
                    // Captured before deletion, because the entity's status is what splits the
                    // count between AbandonedRemoved and Deleted.
                    bool wasPending = (entity.Status == (byte)DiagnosticBundleStatus.Pending);
                    if ((await this.TryDeleteBlobAsync(entity) == false)) {
                        // The DB row stays until its blob is gone, so the next pass retries rather than leaking the object.
                        result.Failed++;
                        continue;
                    }
                    db.DeviceDiagnosticBundles.Remove(entity);
                    // Saved per row, so a failure partway through keeps the rows already purged
                    // instead of rolling the whole pass back.
                    await db.SaveChangesAsync();
                    if (wasPending) {
                        result.AbandonedRemoved++;
                        continue;
                    }
                    result.Deleted++;
                }
                return result;
            } finally {
                if ((db != null)) {
                    await db.DisposeAsync();
                }
            }
        }
        
        /// <summary>
        /// Removes the bundle's blob, or returns early when there is nothing to remove.
        /// </summary>
        /// <remarks>
        /// Returns <c>true</c> when the blob is gone or a missing name/container means it was never
        /// uploaded, so the DB row may follow it. Returns <c>false</c> only when the blob exists but could
        /// not be deleted, and the row must wait for a later pass to retry.
        /// </remarks>
        private async global::System.Threading.Tasks.Task<bool> TryDeleteBlobAsync(DeviceDiagnosticBundlesEntity entity) {
            // A row with no blob name or container never finished uploading, so there is nothing
            // in storage to remove.
            if ((string.IsNullOrEmpty(entity.BlobName) || string.IsNullOrEmpty(entity.BlobContainer))) {
                return true;
            }
            DeviceDiagnosticBundleService.BundleStorage storage = this.ResolveStorage(entity.DeviceId);
            if ((storage == null)) {
                // Storage re-pointed or rotated away. Nothing here can still reach that object, so delete the row and say so.
                Log.WriteWarning(("Purging diagnostic bundle " 
                                + (entity.BundleGuid + (" without deleting its blob: storage is no longer configured for device " 
                                + (entity.DeviceId + "."))))) ;
                return true;
            }
            try {
                BlobServiceClient service = new BlobServiceClient(storage.ConnectionString);
                BlobContainerClient container = service.GetBlobContainerClient(entity.BlobContainer);
                // DeleteIfExists returns false rather than throwing when the blob is already gone,
                // so a blob removed earlier still lets the row be purged.
                global::System.Threading.Tasks.Task<global::Azure.Response<bool>> taskDeleteIfExists = container.GetBlobClient(entity.BlobName).DeleteIfExistsAsync();
                await taskDeleteIfExists;
            } catch (global::System.Exception exception) {
                Log.WriteError($"Failed to delete the blob for diagnostic bundle {entity.BundleGuid}", exception);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// The single place that turns a stored bundle into a handout, shared by the panel and mail paths.
        /// </summary>
        private async global::System.Threading.Tasks.Task<DiagnosticBundleRedemption> BuildDownloadAsync(DeviceDiagnosticBundlesEntity entity) {
            DeviceDiagnosticBundleService.BundleStorage storage = this.ResolveStorage(entity.DeviceId);
            // With no storage or no blob name there is nothing to sign, so the caller gets
            // UNAVAILABLE rather than an error.
            if (((storage == null) 
                        || string.IsNullOrEmpty(entity.BlobName))) {
                return new DiagnosticBundleRedemption {
                            Status = DiagnosticBundleRedemptionStatus.BundleUnavailable};
            }
            try {
                BlobServiceClient service = new BlobServiceClient(storage.ConnectionString);
                BlobContainerClient container = service.GetBlobContainerClient(entity.BlobContainer);
                BlobClient blobClient = container.GetBlobClient(entity.BlobName);
                // CanGenerateSasUri is false when the client was not built from account-key
                // credentials; a link cannot be signed then, so the bundle is reported as
                // unavailable.
                if ((((await blobClient.ExistsAsync(global::System.Threading.CancellationToken.None)).Value && blobClient.CanGenerateSasUri) == false)) {
                    return new DiagnosticBundleRedemption {
                                Status = DiagnosticBundleRedemptionStatus.BundleUnavailable};
                }
                string fileName = DeviceDiagnosticBundleService.BuildDownloadFileName(entity);
                
                BlobSasBuilder sasBuilder = new BlobSasBuilder {
                            BlobContainerName = entity.BlobContainer,
                            BlobName = entity.BlobName,
                            Resource = "b",
                            ExpiresOn = global::System.DateTimeOffset.UtcNow.AddMinutes(30)};
                // Paired with the SAS. A header override can only be checked against the signature when it was signed at the same time.
                sasBuilder.ContentDisposition = $"attachment; filename=\"{fileName}\"";
                // Forces the zip content type on the download regardless of what was stored with
                // the blob.
                sasBuilder.ContentType = "application/zip";
                // Read only: the link cannot be used to overwrite or delete the bundle.
                sasBuilder.SetPermissions(BlobSasPermissions.Read);
                return new DiagnosticBundleRedemption {
                            Status = DiagnosticBundleRedemptionStatus.Granted, 
                            DownloadUri = blobClient.GenerateSasUri(sasBuilder).ToString(), 
                            FileName = fileName, 
                            SizeBytes = entity.SizeBytes};
            } catch (global::System.Exception exception) {
                Log.WriteError($"Failed to prepare a download for diagnostic bundle {entity.BundleGuid}", exception);
                return new DiagnosticBundleRedemption {
                            Status = DiagnosticBundleRedemptionStatus.BundleUnavailable};
            }
        }
        
        private static string BuildDownloadFileName(DeviceDiagnosticBundlesEntity entity) {
            global::System.DateTime generatedAt;
            // Prefers the collection time, falling back to the request time for a bundle never
            // marked collected. Device 42 collected at 2024-03-05 14:07 UTC gives
            // "diagnostics-42-20240305-1407.zip".
            if (entity.CollectedAtUtc.HasValue) {
                generatedAt = entity.CollectedAtUtc.Value;
            } else {
                generatedAt = entity.RequestedAtUtc;
            }
            return string.Format(CultureInfo.InvariantCulture, "diagnostics-{0}-{1:yyyyMMdd-HHmm}.zip", entity.DeviceId, generatedAt);
        }
        
        /// <summary>
        /// A six-digit code. Small on purpose: it is read aloud over the phone and typed once.
        /// </summary>
        /// <remarks>
        /// <c>RandomNumberGenerator</c> rather than <c>Random</c>, which is seedable from the clock and so
        /// worth guessing.
        /// </remarks>
        private static string GeneratePincode() {
            byte[] raw = new byte[4];
            uint value;
            using (global::System.Security.Cryptography.RandomNumberGenerator rng = global::System.Security.Cryptography.RandomNumberGenerator.Create()) {
                rng.GetBytes(raw);
            }
            // Maps the random value into 100000..999999, so the code always has exactly six
            // digits. The modulo leaves a very slight bias toward lower values, since 2^32 is not
            // a multiple of 900000.
            value = ((global::System.BitConverter.ToUInt32(raw, 0) % 900000) 
                        + 100000);
            return value.ToString(CultureInfo.InvariantCulture);
        }
        
        private static bool FixedTimeEquals(string expected, string actual) {
            byte[] left = Encoding.UTF8.GetBytes(expected);
            byte[] right = Encoding.UTF8.GetBytes(actual);
            // CryptographicOperations.FixedTimeEquals returns false on a length mismatch anyway;
            // the length check only skips the call. Timing still reveals whether lengths differ,
            // but not where the contents differ.
            return ((left.Length == right.Length) 
                        && global::System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(left, right));
        }
        
        /// <summary>
        /// Hashes the stored blob and compares that to what the agent reported.
        /// </summary>
        /// <remarks>
        /// A bundle whose reported hash does not match its bytes is useless as evidence, and worth knowing
        /// about. Says why a check could not be run, rather than passing it.
        /// </remarks>
        private static async global::System.Threading.Tasks.Task<HashVerification> VerifyContentHashAsync(BlobClient blobClient, string declaredAlgorithm, string reportedHash) {
            if (string.IsNullOrWhiteSpace(reportedHash)) {
                return HashVerification.Failed("Agent reported no content hash.");
            }
            // A missing algorithm name is taken as SHA-256; any other name is refused instead of
            // skipped, so an unsupported algorithm never counts as a pass.
            string algorithm = (string.IsNullOrWhiteSpace(declaredAlgorithm) 
                        ? DeviceDiagnosticBundleService.Sha256AlgorithmName 
                        : declaredAlgorithm.Trim());
            if ((string.Equals(algorithm, DeviceDiagnosticBundleService.Sha256AlgorithmName, global::System.StringComparison.OrdinalIgnoreCase) == false)) {
                return HashVerification.Failed($"Unsupported hash algorithm '{algorithm}'; expected {DeviceDiagnosticBundleService.Sha256AlgorithmName}.");
            }
            byte[] computed;
            using (global::System.Security.Cryptography.SHA256 sha = global::System.Security.Cryptography.SHA256.Create()) {
                // The blob is hashed as a stream, so a large bundle is never held in memory whole.
                global::System.IO.Stream stream = await blobClient.OpenReadAsync();
                try {
                    computed = (await sha.ComputeHashAsync(stream));
                } finally {
                    await stream.DisposeAsync();
                }
            }
            // Convert.ToHexString gives upper-case hex; the comparison ignores case so a
            // lower-case report from the agent still matches.
            string actual = global::System.Convert.ToHexString(computed);
            if ((string.Equals(actual, reportedHash.Trim(), global::System.StringComparison.OrdinalIgnoreCase) == false)) {
                return HashVerification.Failed($"Content hash mismatch: agent reported {reportedHash.Trim()}, storage holds {actual}.");
            }
            return HashVerification.Ok();
        }

        /// <summary>
        /// Builds the storage path: grouped by device and day, so a device's collections stay together
        /// and a bad day is easy to find. The GUID keeps two bundles from colliding when a day produces
        /// more than one.
        /// </summary>
        private static string BuildBlobName(int deviceId, global::System.Guid bundleGuid, global::System.DateTime nowUtc) {
            // Device 42, bundle GUID abc…, on 2024-03-05 gives "42/2024/03/05/<32 hex digits
            // without dashes>.zip". The date parts come from nowUtc, the time the name is built,
            // not from when collection happened.
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1:yyyy}/{1:MM}/{1:dd}/{2:N}.zip", deviceId, nowUtc, bundleGuid);
        }
        
        public async global::System.Threading.Tasks.Task<string> GetDiagnosticsPageUrlAsync(int bundleId) {
            DeviceDiagnosticBundlesEntity entity;
            EnterpriseServerContext db = this._dbContextFactory.Create();
            try {
                DeviceDiagnosticBundlesEntity bundle = await db.DeviceDiagnosticBundles.AsNoTracking().FirstOrDefaultAsync((b => (b.Id == bundleId)));
                entity = bundle;
                if ((entity == null)) {
                    return null;
                }
                // A device row that is missing gives a null GUID, which BuildDiagnosticsPageUrl
                // turns into a null URL.
                global::System.Nullable<global::System.Guid> deviceGuid = await db.Device.Where((d => (d.ID == entity.DeviceId)))
                            .Select((d => d.Guid)).FirstOrDefaultAsync();
                return this.BuildDiagnosticsPageUrl(entity, deviceGuid);
            } finally {
                if ((db != null)) {
                    await db.DisposeAsync();
                }
            }
        }
        
        /// <summary>
        /// Reads a finished bundle's stored bytes, or <c>null</c> when they are not there to read.
        /// </summary>
        /// <remarks>
        /// Backs the ticket attachment. Refuses anything without a COMPLETE status and a blob name: a
        /// PENDING or failed row has no deliverable artefact. A blob larger than <paramref name="maxBytes"/>
        /// is not read either.
        /// </remarks>
        public async global::System.Threading.Tasks.Task<byte[]> ReadBundleBytesAsync(int bundleId, long maxBytes) {
            // The outer catch covers database and storage errors alike, so the caller only ever
            // gets bytes or null.
            try {
                EnterpriseServerContext db = this._dbContextFactory.Create();
                try {
                    DeviceDiagnosticBundlesEntity entity = await db.DeviceDiagnosticBundles.AsNoTracking().FirstOrDefaultAsync((b => (b.Id == bundleId)));
                    if (((entity == null) 
                                || ((entity.Status != (byte)DiagnosticBundleStatus.Available) 
                                || string.IsNullOrEmpty(entity.BlobName)))) {
                        return null;
                    }
                    DeviceDiagnosticBundleService.BundleStorage storage = this.ResolveStorage(entity.DeviceId);
                    if ((storage == null)) {
                        return null;
                    }
                    // The container name comes from the row, not from the resolved storage, so a
                    // bundle stays readable where it was stored.
                    BlobContainerClient container = new BlobContainerClient(storage.ConnectionString, entity.BlobContainer);
                    BlobClient blobClient = container.GetBlobClient(entity.BlobName);
                    BlobProperties properties = (await blobClient.GetPropertiesAsync()).Value;
                    // Size is checked from the properties before download, so an oversized blob is
                    // never pulled into memory. A blob that grows between the two calls is not
                    // caught here.
                    if ((properties.ContentLength > maxBytes)) {
                        return null;
                    }
                    BlobDownloadResult download = (await blobClient.DownloadContentAsync()).Value;
                    return download.Content.ToArray();
                } finally {
                    if ((db != null)) {
                        await db.DisposeAsync();
                    }
                }
            } catch (global::System.Exception exception) {
                Log.WriteError($"Could not read diagnostic bundle {bundleId} for attachment", exception);
                return null;
            }
        }
        
        private string BuildDiagnosticsPageUrl(DeviceDiagnosticBundlesEntity entity, global::System.Nullable<global::System.Guid> deviceGuid) {
            // Both a missing device and an empty GUID yield no link rather than a URL with a blank
            // id.
            if (((deviceGuid == null) || (deviceGuid == global::System.Guid.Empty))) {
                return null;
            }
            string portalUrl = this._systemController.Value.GetSystemSettingsInternal("AccountSettings", false)?["PortalUrl"];
            if (string.IsNullOrWhiteSpace(portalUrl)) {
                return null;
            }
            // A missing OrgItemId becomes 0 in the URL. The device GUID goes in the accountId
            // parameter and the numeric device id in deviceId.
            return string.Format(CultureInfo.InvariantCulture, "{0}/organizations/devices/details?orgItemId={1}&accountId={2}&deviceId={3}", portalUrl.TrimEnd('/'), entity.OrgItemId.GetValueOrDefault(), deviceGuid.Value, entity.DeviceId);
        }
        
        private static string Truncate(string value, int max) {
            // Blank or whitespace-only input becomes null, not an empty string. Truncation counts
            // UTF-16 chars, so a surrogate pair at the cap can be split.
            if (string.IsNullOrWhiteSpace(value)) {
                return null;
            }
            string trimmed = value.Trim();
            if ((trimmed.Length > max)) {
                return trimmed.Substring(0, max);
            }
            return trimmed;
        }
        
        /// <summary>
        /// Resolves the storage account behind a device's Azure IoT connection, or null when the device has
        /// no IoT Hub or its connection string carries no storage account.
        /// </summary>
        private DeviceDiagnosticBundleService.BundleStorage ResolveStorage(int deviceId) {
            string ingesterConnectionString = this._windowsAgentDataProvider.GetAzureIotConnectionString(deviceId);
            if (string.IsNullOrEmpty(ingesterConnectionString)) {
                return null;
            }
            IoTConnectionString parsed = IoTConnectionString.Parse(ingesterConnectionString);
            if ((parsed == null) || string.IsNullOrEmpty(parsed.Storage)) {
                return null;
            }
            return new DeviceDiagnosticBundleService.BundleStorage(parsed.Storage, parsed.GetDiagnosticBundlesContainer());
        }
        
        private static void StoreDigest(DeviceDiagnosticBundlesEntity entity, DiagnosticBundleUploadCompleteRequest request) {
            // Cleared first so that a rejected or absent digest never leaves an older digest
            // paired with a new upload.
            entity.DigestJson = null;
            entity.DigestSchemaVersion = null;
            if (string.IsNullOrWhiteSpace(request.DigestJson)) {
                return;
            }
            // A digest with no usable schema version cannot be interpreted later, so it is
            // dropped, not stored under a guessed version.
            if ((request.DigestSchemaVersion.HasValue == false) 
                        || (request.DigestSchemaVersion.GetValueOrDefault() <= 0)) {
                Log.WriteWarning($"Diagnostic bundle {request.BundleGuid} sent a digest with no schema version; it was not stored.");
                return;
            }
            // The limit counts characters, not bytes.
            if ((request.DigestJson.Length > DeviceDiagnosticBundleService.MaxDigestJsonChars)) {
                Log.WriteWarning(($"Diagnostic bundle {request.BundleGuid} sent a {request.DigestJson.Length:N0}-character digest, " 
                                + $"over the {DeviceDiagnosticBundleService.MaxDigestJsonChars:N0} limit; it was not stored. The bundle still contains its own copy."));
                return;
            }
            entity.DigestJson = request.DigestJson;
            entity.DigestSchemaVersion = request.DigestSchemaVersion;
        }
    }
}
