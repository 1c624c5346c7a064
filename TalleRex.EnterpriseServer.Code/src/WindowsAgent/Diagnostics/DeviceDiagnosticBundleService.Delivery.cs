using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    // The bundle-service members WindowsAgentController (.ConstructorAndBundleUpload, .BundleLinksAndTelemetry, .UserlessAccessAndDeviceCommands) calls through the interface:
    // those the service holds already, some under other names, and the upload completion, bundle lookup and
    // due-for-attempt list its parts lead up to (StoreDigest, Map, DiagnosticDelivery.IsDueForAttempt).
    public partial interface IDeviceDiagnosticBundleService
    {
        Task<bool> JoinRequestAsync(Guid bundleGuid, bool generateDiagnosis, string complaint, int? ticketId);

        Task<DiagnosticBundleDelivery> ClaimDeliveryAsync(Guid bundleGuid);

        Task RecordDispatchAsync(Guid bundleGuid, DateTime expiresAtUtc);

        Task<DiagnosticBundleReadyNotice> PrepareReadyNoticeAsync(Guid bundleGuid);

        Task<bool> CompleteUploadAsync(Guid deviceGuid, DiagnosticBundleUploadCompleteRequest request);

        Task<DeviceDiagnosticBundleInfo> GetBundleAsync(int bundleId, int? orgItemId);

        Task<DiagnosticBundleRedemption> RedeemDownloadLinkAsync(Guid tokenGuid, string pincode);

        Task<DeviceDiagnosticBundleInfo[]> GetDueForAttemptAsync(int deviceId, DateTime nowUtc);
    }

    public partial class DeviceDiagnosticBundleService
    {
        // The notice of a completed bundle (.BundleComplete holds it as OnBundleCompleteAsync).
        public Task<DiagnosticBundleReadyNotice> PrepareReadyNoticeAsync(Guid bundleGuid) => OnBundleCompleteAsync(bundleGuid);

        // .ArtifactsAndLinkRedemption holds the link redemption (token, expiry, pincode lockout) as RedeemDownloadAsync.
        public Task<DiagnosticBundleRedemption> RedeemDownloadLinkAsync(Guid tokenGuid, string pincode) => RedeemDownloadAsync(tokenGuid, pincode);

        /// <summary>
        /// Marks the device's Pending bundle as uploaded: Available, with its size, hash, partial flag, failed
        /// collectors and digest (StoreDigest). False when the bundle is unknown, another device's, or no longer
        /// Pending (a repeated completion changes nothing).
        /// </summary>
        public async Task<bool> CompleteUploadAsync(Guid deviceGuid, DiagnosticBundleUploadCompleteRequest request)
        {
            if (request == null || request.BundleGuid == Guid.Empty)
                return false;

            await using EnterpriseServerContext db = _dbContextFactory.Create();
            var deviceIds = await db.Device.Where(d => d.Guid == deviceGuid && !d.Deleted).Select(d => d.ID).ToListAsync();
            DeviceDiagnosticBundlesEntity entity = await db.DeviceDiagnosticBundles.FirstOrDefaultAsync(b => b.BundleGuid == request.BundleGuid);
            if (entity == null || !deviceIds.Contains(entity.DeviceId) || entity.Status != (byte)DiagnosticBundleStatus.Pending)
                return false;

            entity.Status = (byte)DiagnosticBundleStatus.Available;
            entity.CompletedAtUtc = DateTime.UtcNow;
            entity.SizeBytes = request.SizeBytes;
            entity.ContentHash = request.ContentHash;
            entity.IsPartial = request.IsPartial;
            entity.FailedCollectors = request.FailedCollectors;
            StoreDigest(entity, request);
            await db.SaveChangesAsync();
            return true;
        }

        /// <summary>The bundle, or null when there is none or it belongs to another organization than orgItemId.</summary>
        public async Task<DeviceDiagnosticBundleInfo> GetBundleAsync(int bundleId, int? orgItemId)
        {
            await using EnterpriseServerContext db = _dbContextFactory.Create();
            DeviceDiagnosticBundlesEntity entity = await db.DeviceDiagnosticBundles.AsNoTracking().FirstOrDefaultAsync(b => b.Id == bundleId);
            return entity == null || (orgItemId.HasValue && entity.OrgItemId != orgItemId) ? null : Map(entity);
        }

        /// <summary>The device's collections that did not reach it and are due for another attempt now (DiagnosticDelivery).</summary>
        public async Task<DeviceDiagnosticBundleInfo[]> GetDueForAttemptAsync(int deviceId, DateTime nowUtc)
        {
            await using EnterpriseServerContext db = _dbContextFactory.Create();
            var pending = await db.DeviceDiagnosticBundles.AsNoTracking()
                .Where(b => b.DeviceId == deviceId && b.Status == (byte)DiagnosticBundleStatus.Pending)
                .OrderBy(b => b.RequestedAtUtc)
                .ToListAsync();
            return pending.Where(b => DiagnosticDelivery.IsDueForAttempt(DeliveryState(b), nowUtc)).Select(Map).ToArray();
        }
    }
}
