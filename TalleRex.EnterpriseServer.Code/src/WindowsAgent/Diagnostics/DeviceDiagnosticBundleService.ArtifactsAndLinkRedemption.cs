/*
 * Serves one file out of a stored diagnostic bundle and redeems a bundle's download link.
 * GetArtifactAsync loads the bundle row, checks its org, its status and that the normalised path
 * is allowed by the bundle's digest. It then streams the zip from blob storage and returns either
 * size-only metadata or the start of the file as UTF-8 text. RedeemDownloadAsync finds the bundle
 * by token, checks expiry and an optional pincode with per-token failure counting, then builds the
 * download and records it only when granted. Each method creates its own db context and disposes
 * it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;
using TalleRex.Base.Log;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    using Log = TalleRex.Base.Log.Log;
    /// <summary>
    /// Portal side of device diagnostics. Serves single files out of a stored bundle and
    /// redeems the download link for a bundle.
    /// </summary>
    public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
    {
        /// <summary>
        /// A null orgItemId skips the org check. The additionalAllowed pairs go unchanged to
        /// DiagnosticArtifactPolicy.IsAllowed along with the digest.
        /// </summary>
        public async Task<DiagnosticBundleArtifact> GetArtifactAsync(int bundleId, int? orgItemId, string path, IEnumerable<(string Where, string What)> additionalAllowed)
        {
            var dbContext = _dbContextFactory.Create();
            try
            {
                var bundle = await dbContext.DeviceDiagnosticBundles
                    .FirstOrDefaultAsync(b => b.Id == bundleId);
                // A bundle owned by another org gets the same "Bundle not found." rejection as a
                // missing one.
                if (bundle == null || (orgItemId != null && bundle.OrgItemId != orgItemId))
                {
                    return ArtifactRejected(path, "Bundle not found.");
                }
                if (bundle.Status != (byte)DiagnosticBundleStatus.Available)
                {
                    return ArtifactRejected(path, "This bundle is not available.");
                }
                if (string.IsNullOrWhiteSpace(path))
                {
                    return ArtifactRejected(path, "No artifact was named.");
                }

                // Entry names are normalised the same way before comparison, so the requested path
                // and the archive entries must match only in normalised form.
                var wanted = DiagnosticArtifactPolicy.Normalise(path);
                if (!DiagnosticArtifactPolicy.IsAllowed(bundle.DigestJson, wanted, additionalAllowed))
                {
                    return ArtifactRejected(wanted, "That file is not referenced by this bundle's digest, so it cannot be opened here. Download the bundle to see everything it contains.");
                }

                // Storage is resolved per device. A missing storage config or an empty blob name
                // rejects the request before any blob call.
                var storage = ResolveStorage(bundle.DeviceId);
                if (storage == null || string.IsNullOrEmpty(bundle.BlobName))
                {
                    return ArtifactRejected(wanted, "The bundle's storage is not configured.");
                }

                try
                {
                    var client = new BlobContainerClient(storage.ConnectionString, bundle.BlobContainer).GetBlobClient(bundle.BlobName);
                    await using (var bundleStream = await client.OpenReadAsync())
                    using (var archive = new ZipArchive(bundleStream, ZipArchiveMode.Read))
                    {
                        var entry = archive.Entries.FirstOrDefault(
                            e => DiagnosticArtifactPolicy.Normalise(e.FullName) == wanted);
                        if (entry == null)
                        {
                            return ArtifactRejected(wanted, "That file is not in this bundle.");
                        }

                        var kind = DiagnosticArtifactPolicy.DescribeKind(wanted);
                        // Binary entries are reported with their size only, and the entry is never
                        // opened.
                        if (kind == "binary")
                        {
                            return new DiagnosticBundleArtifact
                            {
                                Found = true, Path = wanted, SizeBytes = entry.Length, Kind = kind
                            };
                        }

                        await using (var stream = entry.Open())
                        {
                            // The buffer holds MaxArtifactChars bytes, not characters, and
                            // ReadUpToAsync reads at most that many. Example: with a 100-byte cap
                            // and a 150-byte entry, read is 100 and Truncated is true. A cut
                            // inside a multi-byte character decodes as a replacement character.
                            var buffer = new byte[MaxArtifactChars];
                            var read = await ReadUpToAsync(stream, buffer);
                            return new DiagnosticBundleArtifact
                            {
                                Found = true,
                                Path = wanted,
                                SizeBytes = entry.Length,
                                Kind = kind,
                                Text = Encoding.UTF8.GetString(buffer, 0, read),
                                Truncated = entry.Length > read
                            };
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while opening the blob, the archive or the entry is logged and
                    // returned as a rejection that carries the exception message.
                    Log.WriteError($"Could not read {wanted} from bundle {bundleId}", ex);
                    return ArtifactRejected(wanted, $"The bundle could not be opened: {ex.Message}");
                }
            }
            finally
            {
                await dbContext.DisposeAsync();
            }
        }

        async Task<DiagnosticBundleRedemption> RedeemDownloadAsync(Guid tokenGuid, string pincode)
        {
            var dbContext = _dbContextFactory.Create();
            try
            {
                var bundle = await dbContext.DeviceDiagnosticBundles
                    .FirstOrDefaultAsync(b => b.DownloadTokenGuid == tokenGuid);
                if (bundle == null)
                {
                    return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.Invalid };
                }
                // A token without an expiry time counts as expired.
                if (bundle.DownloadTokenExpiresAtUtc == null || bundle.DownloadTokenExpiresAtUtc < DateTime.UtcNow)
                {
                    return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.Expired };
                }

                // Wrong codes are counted per token. Locked before the code is even looked at, so a correct code cannot be ground down.
                if (!string.IsNullOrEmpty(bundle.DownloadPincode))
                {
                    // When locked, the stored pincode is not decrypted and no further failure is
                    // recorded.
                    var locked = DownloadPincodeAttempts.IsLocked(tokenGuid);
                    var unmask = !string.IsNullOrEmpty(pincode) && !locked
                        ? CryptoUtils.DecryptOrPlain(bundle.DownloadPincode, _systemController.Value)
                        : null;
                    // A blank pincode returns PincodeRequired without counting as a failure. Only
                    // a non-empty wrong code on an unlocked token is recorded. The supplied code
                    // is trimmed before the fixed-time comparison.
                    if (locked || string.IsNullOrEmpty(pincode) || unmask == null || !FixedTimeEquals(unmask, pincode.Trim()))
                    {
                        if (!string.IsNullOrEmpty(pincode) && !locked)
                        {
                            DownloadPincodeAttempts.RecordFailure(tokenGuid);
                        }
                        return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.PincodeRequired };
                    }
                }
                // The counter is cleared both after a correct code and when the bundle has no
                // pincode. This happens before the availability check.
                DownloadPincodeAttempts.Reset(tokenGuid);

                // Availability is checked only after the pincode gate, so an unavailable bundle is
                // reported only to a caller who passed it.
                if (bundle.Status != (byte)DiagnosticBundleStatus.Available)
                {
                    return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.BundleUnavailable };
                }

                // A result from BuildDownloadAsync other than Granted is returned as is, with no
                // count change and no audit entry.
                var redemption = await BuildDownloadAsync(bundle);
                if (redemption.Status != DiagnosticBundleRedemptionStatus.Granted)
                {
                    return redemption;
                }

                // Count and time are saved before the audit entry is written. A failed save
                // therefore leaves no audit record.
                bundle.DownloadCount += 1;
                bundle.LastDownloadedAtUtc = DateTime.UtcNow;
                await dbContext.SaveChangesAsync();
                WriteDownloadAudit(bundle, "LINK", bundle.DownloadSentTo);
                return redemption;
            }
            finally
            {
                await dbContext.DisposeAsync();
            }
        }
    }
}
