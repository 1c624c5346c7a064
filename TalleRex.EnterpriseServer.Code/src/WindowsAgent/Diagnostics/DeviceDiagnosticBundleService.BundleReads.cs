using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    // The bundle reads and steps WindowsAgentController's diagnostics parts (.BundleLinksAndTelemetry, .Diagnostics) call through the
    // interface: the class's own ReportProgressAsync/GetBundleDigestAsync/RecordTicketAsync/
    // DeleteBundleAsync/GetArtifactAsync, and the device's bundle list and the abandon step. (GetBundleAsync: DeviceDiagnosticBundleService.Delivery.cs.)
    public partial interface IDeviceDiagnosticBundleService
    {
        Task ReportProgressAsync(Guid deviceGuid, DiagnosticBundleProgressRequest request);

        Task<string> GetBundleDigestAsync(int bundleId, int? orgItemId);

        Task RecordTicketAsync(int bundleId, int ticketId);

        Task<DeviceDiagnosticBundleInfo[]> GetBundlesAsync(int deviceId, int? orgItemId);

        Task AbandonUploadAsync(Guid deviceGuid, Guid bundleGuid, string reason);

        Task<bool> DeleteAsync(int bundleId, int? orgItemId);

        Task<DiagnosticBundleArtifact> ReadArtifactAsync(int bundleId, string path, int? orgItemId,
            IEnumerable<(string Collector, string Artifact)> additionalAllowed);

        Task<IReadOnlyList<DiagnosticSignatureFleetDevice>> GetSignatureFleetDevicesAsync(string signature, int days);
    }

    public partial class DeviceDiagnosticBundleService
    {
        /// <summary>The device's bundles within the organization, newest request first.</summary>
        public async Task<DeviceDiagnosticBundleInfo[]> GetBundlesAsync(int deviceId, int? orgItemId)
        {
            await using var db = _dbContextFactory.Create();
            var entities = await db.DeviceDiagnosticBundles.AsNoTracking()
                .Where(b => b.DeviceId == deviceId && (orgItemId == null || b.OrgItemId == orgItemId))
                .OrderByDescending(b => b.RequestedAtUtc)
                .ToListAsync();
            return entities.Select(Map).ToArray();
        }

        /// <summary>
        /// The device gives up an upload it began: a bundle still Pending is marked failed with the device's reason. As in
        /// ReportProgressAsync, the bundle must belong to the device holding both Guids; anything else is ignored.
        /// </summary>
        public async Task AbandonUploadAsync(Guid deviceGuid, Guid bundleGuid, string reason)
        {
            await using var db = _dbContextFactory.Create();
            var entity = await db.DeviceDiagnosticBundles.FirstOrDefaultAsync(b => b.BundleGuid == bundleGuid);
            if (entity == null || entity.Status != (byte)DiagnosticBundleStatus.Pending) return;
            if (!await db.Device.AnyAsync(d => d.ID == entity.DeviceId && d.Guid == deviceGuid)) return;
            await FailAsync(db, entity, string.IsNullOrWhiteSpace(reason) ? "upload abandoned by the device" : reason);
        }

        public Task<bool> DeleteAsync(int bundleId, int? orgItemId) => DeleteBundleAsync(bundleId, orgItemId);

        public Task<DiagnosticBundleArtifact> ReadArtifactAsync(int bundleId, string path, int? orgItemId,
            IEnumerable<(string Collector, string Artifact)> additionalAllowed)
            => GetArtifactAsync(bundleId, orgItemId, path, additionalAllowed);
    

        /// <summary>
        /// Every device whose bundles showed the finding signature within the last days, all organizations (the caller
        /// narrows them, DiagnosisFleetScope): one entry per device from its newest observation, with its organization.
        /// </summary>
        public async Task<IReadOnlyList<DiagnosticSignatureFleetDevice>> GetSignatureFleetDevicesAsync(string signature, int days)
        {
            var since = DateTime.UtcNow.AddDays(-days);
            await using var db = _dbContextFactory.Create();
            var rows = await db.DeviceDiagnosticFindingSignatures.AsNoTracking()
                .Where(s => s.Signature == signature && s.CollectedAtUtc >= since)
                .Select(s => new { s.DeviceId, s.OrgItemId, s.CollectedAtUtc, s.Count })
                .ToListAsync();
            if (rows.Count == 0)
                return Array.Empty<DiagnosticSignatureFleetDevice>();

            var latest = rows.GroupBy(r => r.DeviceId).Select(g => g.OrderByDescending(r => r.CollectedAtUtc).First()).ToList();
            var deviceIds = latest.Select(r => r.DeviceId).ToList();
            var devices = await db.Device.AsNoTracking().Where(d => deviceIds.Contains(d.ID))
                .Select(d => new { d.ID, d.Guid, d.FriendlyName, d.Name }).ToDictionaryAsync(d => d.ID);
            var orgIds = latest.Where(r => r.OrgItemId.HasValue).Select(r => r.OrgItemId.Value).Distinct().ToList();
            var orgs = await db.ServiceItems.AsNoTracking().Where(s => orgIds.Contains(s.ItemID))
                .Select(s => new { s.ItemID, s.ItemName, s.PackageID }).ToDictionaryAsync(s => s.ItemID);

            return latest.Select(r =>
            {
                devices.TryGetValue(r.DeviceId, out var d);
                var org = r.OrgItemId.HasValue && orgs.TryGetValue(r.OrgItemId.Value, out var o) ? o : null;
                return new DiagnosticSignatureFleetDevice
                {
                    DeviceId = r.DeviceId,
                    DeviceGuid = d?.Guid ?? Guid.Empty,
                    DeviceName = d?.FriendlyName ?? d?.Name,
                    OrgItemId = r.OrgItemId,
                    PackageId = org?.PackageID,
                    OrganizationName = org?.ItemName,
                    LastSeenUtc = r.CollectedAtUtc,
                    Count = r.Count
                };
            }).ToList();
        }
    }
}
