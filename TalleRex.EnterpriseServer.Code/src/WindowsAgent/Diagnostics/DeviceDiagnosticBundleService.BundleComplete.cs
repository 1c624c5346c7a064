/*
 * Builds a mail notice when a diagnostic bundle finishes. It reads the bundle record and, only for
 * an available bundle with a requester email, mints a requester download link, reads the device's
 * name and guid, and fills a ready notice. A link that cannot be minted is logged as a warning,
 * and the notice then carries the rejection reason instead of a URL. Null means no mail is sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
    {
        public async Task<DiagnosticBundleReadyNotice?> OnBundleCompleteAsync(Guid bundleGuid)
        {
            // Each call opens its own context, which is disposed when the method returns.
            await using var db = _dbContextFactory.Create();

            var entity = await db.DeviceDiagnosticBundles
                .FirstOrDefaultAsync(b => b.BundleGuid == bundleGuid);

            // Null here covers an unknown guid, any status other than Available and a request
            // without an email address.
            if (entity == null || entity.Status != (int)DiagnosticBundleStatus.Available ||
                string.IsNullOrWhiteSpace(entity.RequestedByEmail))
            {
                return null;
            }

            //Mint first, so the mail carries the real expiry or the reason the link is missing.
            var download = await CreateDownloadLinkAsync(
                entity.Id, entity.RequestedByEmail, entity.OrgItemId, DiagnosticBundleLinkPurpose.Requester);

            // A link counts only when a result exists, reports Created and has a non-empty URL; a
            // Created result with an empty URL is treated as missing.
            bool downloadIncluded = download != null && download.Created && !string.IsNullOrEmpty(download.Url);
            if (!downloadIncluded)
            {
                _taskManager.WriteWarning(
                    $"Diagnostic bundle {bundleGuid} is available but no download link could be " +
                    $"minted: {download?.RejectionReason ?? "unknown reason"}. The mail will carry the " +
                    $"Diagnostics tab link and say why the download link is missing.");
            }

            // Only Guid and Name are read; if no device row matches, DeviceName is null and the
            // page URL is built with a null guid.
            var device = await db.Device.Where(d => d.ID == entity.DeviceId)
                .Select(d => new { d.Guid, d.Name })
                .FirstOrDefaultAsync();

            var notice = new DiagnosticBundleReadyNotice
            {
                BundleId = entity.Id,
                DeviceId = entity.DeviceId,
                OrgItemId = entity.OrgItemId,
                DeviceName = device?.Name,
                Profile = (DiagnosticCollectionProfile)entity.Profile,
                RequestedByUserId = entity.RequestedByUserId,
                SendTo = entity.RequestedByEmail,
                DownloadUrl = downloadIncluded ? download!.Url : null,
                DownloadUnavailableReason = downloadIncluded ? null : download?.RejectionReason,
                LinkExpiresAtUtc = downloadIncluded ? download!.ExpiresAtUtc : default,
                IsPartial = entity.IsPartial,
                FailedCollectors = entity.FailedCollectors,
                DiagnosticsPageUrl = BuildDiagnosticsPageUrl(entity, device?.Guid)
            };

            // With both links missing the mail would offer nothing to open, so the caller gets
            // null.
            if (notice.DownloadUrl == null && notice.DiagnosticsPageUrl == null)
            {
                _taskManager.WriteWarning(
                    $"Diagnostic bundle {bundleGuid}: neither a download link nor a Diagnostics page " +
                    "link could be built, so no mail was sent. Set the WebDav portal URL and the " +
                    "account portal URL in system settings.");
                return null;
            }

            return notice;
        }
    }
}
