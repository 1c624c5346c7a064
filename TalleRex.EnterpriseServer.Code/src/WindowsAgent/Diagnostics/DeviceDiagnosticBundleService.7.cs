/*
 * Serves diagnostic bundle data from the database in three ways: redeeming a ready bundle for
 * download and counting the download, handing a device its recent pending collection requests, and
 * listing the devices that collected bundles with a given signature. Each public method opens its
 * own context from _dbContextFactory and disposes it on return. The fleet listing runs in stages:
 * it loads matching ready bundles since a cutoff, batch-loads their devices, then those devices'
 * organizations, and joins them in memory into rows, newest first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
    {
        public async Task<DiagnosticBundleRedemption> RedeemByBundleIdAsync(int bundleId, int? orgItemId, string via, string sentTo)
        {
            await using EnterpriseServerContext dbContext = _dbContextFactory.Create();

            var bundle = await dbContext.DeviceDiagnosticBundles
                .FirstOrDefaultAsync(b => b.Id == bundleId);
            // A missing bundle and one owned by another organization both return NotFound, so an
            // org-scoped caller cannot tell them apart; a null orgItemId skips the ownership
            // check.
            if (bundle == null || (orgItemId.HasValue && bundle.OrgItemId != orgItemId.Value))
            {
                return new DiagnosticBundleRedemption
                {
                    Status = DiagnosticBundleRedemptionStatus.NotFound
                };
            }

            // Any status other than Ready, including one still requested or in progress, is
            // reported as FileRemoved.
            if (bundle.Status != (int)DiagnosticBundleStatus.Ready)
            {
                return new DiagnosticBundleRedemption
                {
                    Status = DiagnosticBundleRedemptionStatus.FileRemoved
                };
            }

            var result = await BuildDownloadAsync(bundle);

            // The count and timestamp are saved only when BuildDownloadAsync returns Ok, and the
            // audit is written after the save, so a save that throws leaves no audit entry.
            if (result.Status == DiagnosticBundleRedemptionStatus.Ok)
            {
                bundle.DownloadCount++;
                bundle.LastDownloadedAtUtc = DateTime.UtcNow;
                await dbContext.SaveChangesAsync();
                WriteDownloadAudit(bundle, via, sentTo);
            }

            return result;
        }

        public async Task<DiagnosticCollectionRequest[]> FetchPendingRequestsForDeviceAsync(int deviceId, DateTime nowUtc)
        {
            await using EnterpriseServerContext dbContext = _dbContextFactory.Create();

            // The database filter keeps only requested bundles that have neither progress nor a
            // collection time; the age window is applied in memory after loading.
            var pending = await dbContext.DeviceDiagnosticBundles
                .Where(b => b.DeviceId == deviceId && b.Status == (int)DiagnosticBundleStatus.Requested
                    && b.ProgressAtUtc == null && b.CollectedAtUtc == null)
                .ToListAsync();

            // The comparison is strict: with nowUtc at 10:00, a request at 09:46 is kept but one
            // at exactly 09:45 is dropped; the kept requests are returned oldest first.
            var orderedPending = pending.Where(b => b.RequestedAtUtc > nowUtc.AddMinutes(-15))
                .OrderBy(b => b.RequestedAtUtc);

            return orderedPending.Select(b => new DiagnosticCollectionRequest
            {
                BundleGuid = b.BundleGuid,
                Profile = (DiagnosticCollectionProfile)b.Profile,
                RequestedByUserId = b.RequestedByUserId,
                RequestedByEmail = b.RequestedByEmail
            }).ToArray();
        }

        public async Task<IReadOnlyList<DiagnosticSignatureFleetDevice>> ListFleetDevicesForSignatureAsync(string signature, int days)
        {
            await using EnterpriseServerContext dbContext = _dbContextFactory.Create();

            // With days set to 7, the cutoff is seven days before now, and the later >= comparison
            // includes a bundle collected exactly at the cutoff.
            var cutoffUtc = DateTime.UtcNow.AddDays(-days);
            var candidates = await LoadSignatureBundleCandidatesAsync(dbContext, signature, cutoffUtc);
            // Returning here skips both device and organization lookups when nothing matched.
            if (candidates.Count == 0)
            {
                return Array.Empty<DiagnosticSignatureFleetDevice>();
            }

            var deviceIds = candidates.Select(c => c.DeviceId).Distinct().ToList();
            var devicesById = await LoadDevicesByIdsAsync(dbContext, deviceIds);

            // Organization ids come only from devices that were found, so a candidate whose device
            // row is missing adds no organization lookup.
            var orgIds = devicesById.Values.Select(d => d.OrgItemId).Distinct().ToList();
            var orgsById = await LoadOrgsByIdsAsync(dbContext, orgIds);

            return BuildFleetDevicesFromCandidates(candidates, devicesById, orgsById);
        }

        static async Task<List<DiagnosticSignatureBundleCandidate>> LoadSignatureBundleCandidatesAsync(
            EnterpriseServerContext ctx, string sig, DateTime cutoffUtc)
        {
            // The CollectedAtUtc null check is what makes the non-null access in the projection
            // below hold.
            var query = ctx.DeviceDiagnosticBundles
                .Where(b => b.Signature == sig && b.Status == (int)DiagnosticBundleStatus.Ready
                                               && b.CollectedAtUtc != null && b.CollectedAtUtc >= cutoffUtc);

            return await query
                .Select(b => new DiagnosticSignatureBundleCandidate(b.Id, b.DeviceId, b.CollectedAtUtc!.Value, b.Severity))
                .ToListAsync();
        }

        static async Task<Dictionary<int, DeviceAgentComputerDevicesEntity>> LoadDevicesByIdsAsync(
            EnterpriseServerContext ctx, List<int> deviceIds)
        {
            var devices = await ctx.DeviceAgentComputerDevices
                .Where(d => deviceIds.Contains(d.Id))
                .ToListAsync();
            // Grouping by id keeps the first row for any duplicate id, so ToDictionary cannot
            // throw on a repeated key.
            return devices
                .GroupBy(d => d.Id)
                .ToDictionary(g => g.Key, g => g.First());
        }

        static async Task<Dictionary<int, TalleRex.EnterpriseServer.Code.Data.Entity.Entities.OrganizationInformationItemsEntity>>
            LoadOrgsByIdsAsync(EnterpriseServerContext ctx, List<int> orgIds)
        {
            var orgs = await ctx.OrganizationInformationItems
                .Where(o => orgIds.Contains(o.Id))
                .ToListAsync();
            // Same duplicate-id guard as the device lookup, keeping the first organization row per
            // id.
            return orgs
                .GroupBy(o => o.Id)
                .ToDictionary(g => g.Key, g => g.First());
        }

        static List<DiagnosticSignatureFleetDevice> BuildFleetDevicesFromCandidates(
            List<DiagnosticSignatureBundleCandidate> candidates,
            Dictionary<int, DeviceAgentComputerDevicesEntity> devicesById,
            Dictionary<int, TalleRex.EnterpriseServer.Code.Data.Entity.Entities.OrganizationInformationItemsEntity> orgsById)
        {
            var devices = new List<DiagnosticSignatureFleetDevice>();
            // Rows are one per bundle, ordered by newest collection, so a device with several
            // matching bundles appears several times.
            foreach (var candidate in candidates.OrderByDescending(c => c.CollectedAtUtc).ToList())
            {
                // Candidates whose device was not loaded are dropped rather than shown without
                // details.
                if (!devicesById.TryGetValue(candidate.DeviceId, out var device))
                {
                    continue;
                }

                // An organization that is missing or null yields an empty name instead of failing.
                var orgName = orgsById.TryGetValue(device.OrgItemId, out var org) && org != null ? org.Name : "";
                var consoleHref = "/windows-agent/Diagnostics/" + candidate.BundleId;
                var label = DeviceDiagnosticBundleService.ResolveAgentDeviceDisplayLabel(device);
                // A null hostname gives an empty sort key; trimming and invariant lowercasing make
                // the key ignore case and surrounding spaces.
                var hostnameLower = (device.Hostname ?? "").Trim().ToLowerInvariant();

                devices.Add(new DiagnosticSignatureFleetDevice
                {
                    DeviceId = candidate.DeviceId,
                    DeviceName = label,
                    OrgName = orgName,
                    CollectedAtUtc = candidate.CollectedAtUtc,
                    Severity = candidate.Severity,
                    ConsoleUrlPath = consoleHref,
                    HostnameSortKey = hostnameLower
                });
            }

            return devices;
        }

        /// <summary>
        /// Holds only the bundle columns projected by the signature query, so full bundle entities
        /// are not loaded for the fleet listing.
        /// </summary>
        private record DiagnosticSignatureBundleCandidate(int BundleId, int DeviceId, DateTime CollectedAtUtc, int Severity);
    }
}
