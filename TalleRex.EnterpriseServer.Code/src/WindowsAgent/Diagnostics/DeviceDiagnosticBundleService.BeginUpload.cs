/*
 * Starts a diagnostic bundle upload for a device: it finds the device, resolves its blob storage,
 * then resumes or creates a Pending bundle row and returns a short-lived write-only SAS upload URI
 * for that row's blob. Every failure comes back as a rejected ticket from Rejected rather than as
 * an exception. The database row is saved before storage is touched, so a storage failure still
 * leaves a Pending row behind.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    using Log = TalleRex.Base.Log.Log;
    public partial interface IDeviceDiagnosticBundleService
    {
        Task<DiagnosticBundleUploadTicket> BeginUploadAsync(Guid deviceGuid, DiagnosticBundleUploadBeginRequest request, int? orgItemId);

        Task<DiagnosticBundleDownloadLink> CreateDownloadLinkAsync(int bundleId, string sendTo, int? orgItemId, DiagnosticBundleLinkPurpose purpose);
    }

    public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
    {
        public async Task<DiagnosticBundleUploadTicket> BeginUploadAsync(Guid deviceGuid, DiagnosticBundleUploadBeginRequest request, int? orgItemId)
        {
            await using EnterpriseServerContext context = _dbContextFactory.Create();
            // Several non-deleted rows may share one GUID, so the one with the latest heartbeat
            // wins. With no match, FirstOrDefaultAsync yields 0, which the next check treats as an
            // unknown device.
            int deviceId = await context.Device
                .Where(d => d.Guid == deviceGuid && !d.Deleted)
                .OrderByDescending(d => d.LastHeartbeat)
                .Select(d => d.ID)
                .FirstOrDefaultAsync();
            if (deviceId == 0)
                return Rejected($"Device {deviceGuid} is not known to the platform.");

            var storage = ResolveStorage(deviceId);
            if (storage == null)
                return Rejected("Blob storage is not configured for this device. Set the 'Storage' field in Policy > Agent Settings > Server\\Workstation\\Default > IoT Connection String.");

            DeviceDiagnosticBundlesEntity entity = null;
            // A supplied BundleGuid resumes an existing bundle. If no row matches, the code falls
            // through to create a new row with a freshly generated GUID, not the supplied one.
            if (request.BundleGuid != null)
            {
                entity = await context.DeviceDiagnosticBundles
                    .FirstOrDefaultAsync(b => b.BundleGuid == request.BundleGuid.Value);
            }

            if (entity != null)
            {
                if (entity.DeviceId != deviceId)
                    return Rejected("Bundle does not belong to this device.");
                // Bundles that have left Pending refuse new upload URIs, so a finished or failed
                // bundle cannot be overwritten.
                if (entity.Status != (byte)DiagnosticBundleStatus.Pending)
                    return Rejected("Bundle is no longer accepting uploads.");
                // CollectedAtUtc is filled only once; a later request never overwrites a value
                // that is already stored.
                if (entity.CollectedAtUtc == null && request.CollectedAtUtc != null)
                {
                    entity.CollectedAtUtc = request.CollectedAtUtc;
                    await context.SaveChangesAsync();
                }
            }
            else
            {
                DateTime nowUtc = DateTime.UtcNow;
                // New rows are always recorded with a Manual trigger source. The row is kept for
                // 30 days from the request time, independent of the 8-hour SAS lifetime below.
                entity = new DeviceDiagnosticBundlesEntity
                {
                    BundleGuid = Guid.NewGuid(),
                    DeviceId = deviceId,
                    OrgItemId = orgItemId,
                    Profile = (byte)request.Profile,
                    Status = (byte)DiagnosticBundleStatus.Pending,
                    TriggerSource = (byte)DiagnosticBundleTriggerSource.Manual,
                    RequestedAtUtc = nowUtc,
                    CollectedAtUtc = request.CollectedAtUtc,
                    HashAlgorithm = request.HashAlgorithm,
                    ExpiresAtUtc = nowUtc.AddDays(30)
                };
                // Container and blob name are stored on the row, so a resumed bundle reuses the
                // same blob location instead of deriving a new one.
                entity.BlobContainer = storage.ContainerName;
                entity.BlobName = BuildBlobName(deviceId, entity.BundleGuid, nowUtc);
                context.DeviceDiagnosticBundles.Add(entity);
                await context.SaveChangesAsync();
            }

            try
            {
                var container = new BlobContainerClient(storage.ConnectionString, entity.BlobContainer);
                // The container must exist before the client uploads through the SAS, because the
                // SAS only grants blob-level Create and Write.
                await container.CreateIfNotExistsAsync();

                var blobClient = container.GetBlobClient(entity.BlobName);
                if (!blobClient.CanGenerateSasUri)
                {
                    Log.WriteWarning($"Cannot mint a SAS for diagnostic bundle {entity.BundleGuid}: the storage client has no shared key credential.");
                    return Rejected("Storage account does not permit SAS delegation for uploads.");
                }

                var now = DateTimeOffset.UtcNow;
                var sasExpiresAtUtc = now.AddHours(8);
                // Resource "b" scopes the SAS to this single blob. Together with Create|Write
                // only, the URI cannot read, list or delete anything.
                var sasBuilder = new BlobSasBuilder
                {
                    BlobContainerName = entity.BlobContainer,
                    BlobName = entity.BlobName,
                    Resource = "b",
                    ExpiresOn = sasExpiresAtUtc
                };
                sasBuilder.SetPermissions(BlobSasPermissions.Create | BlobSasPermissions.Write);

                return new DiagnosticBundleUploadTicket
                {
                    Accepted = true,
                    BundleGuid = entity.BundleGuid,
                    UploadUri = blobClient.GenerateSasUri(sasBuilder).ToString(),
                    SasExpiresAtUtc = sasExpiresAtUtc.UtcDateTime
                };
            }
            catch (Exception ex)
            {
                // Any storage exception, including one from container creation, becomes a generic
                // rejection, while the saved Pending row stays in the database.
                Log.WriteError($"Failed to prepare diagnostic bundle upload for device {deviceGuid}", ex);
                return Rejected("Storage is currently unavailable.");
            }
        }
    }
}
