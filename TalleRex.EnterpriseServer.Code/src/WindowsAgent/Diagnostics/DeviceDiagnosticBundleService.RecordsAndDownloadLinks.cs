using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TalleRex.Base.Log;
using TalleRex.Base.Utilities;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Extensions;
using Microsoft.EntityFrameworkCore;
using File = System.IO.File;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using Log = TalleRex.Base.Log.Log;

/// <summary>
/// <para>Default <see cref="IDeviceDiagnosticBundleService"/> implementation.</para>
/// </summary>
public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
{
    /// <summary>
    /// Records a fresh device-diagnostics bundle: the set of files the agent collects for a
    /// particular device, placed in the device's storage.
    /// </summary>
    /// <param name="deviceId">The device identifier.</param>
    /// <param name="orgItemId">The organisation identifier.</param>
    /// <param name="profile">The collection profile.</param>
    /// <param name="triggerSource">What triggered the bundle.</param>
    /// <param name="triggerReason">Why the bundle was triggered.</param>
    /// <param name="requestedByUserId">The requesting user, if any.</param>
    /// <param name="requestedByEmail">The requester's email address, if any.</param>
    /// <param name="generateDiagnosis">Whether a diagnosis is to be generated.</param>
    /// <param name="complaint">The user's complaint, if any.</param>
    /// <param name="ticketId">The related ticket, if any.</param>
    /// <returns>The task result contains the new bundle's GUID, or null when the device has no storage.</returns>
    public async Task<Guid?> CreateBundleRecordAsync(int deviceId, int? orgItemId,
        DiagnosticCollectionProfile profile, DiagnosticBundleTriggerSource triggerSource,
        string triggerReason, int? requestedByUserId, string requestedByEmail,
        bool generateDiagnosis, string complaint, int? ticketId)
    {
        // Without configured storage there is no container to record, so nothing is written and
        // the caller receives null instead of a GUID.
        BundleStorage storage = ResolveStorage(deviceId);
        if (storage == null)
        {
            Log.WriteWarning($"Device {deviceId} has no diagnostic bundle storage configured; no bundle record was created.");
            return null;
        }

        await using var context = _dbContextFactory.Create();

        // One timestamp feeds the request time, the expiry and the blob name, so all three agree.
        // A bundle requested at time T expires at T + 30 days.
        DateTime now = DateTime.UtcNow;
        var entity = new DeviceDiagnosticBundlesEntity
        {
            BundleGuid = Guid.NewGuid(),
            DeviceId = deviceId,
            OrgItemId = orgItemId,
            Profile = (byte)profile,
            Status = (byte)DiagnosticBundleStatus.Pending,
            TriggerSource = (byte)triggerSource,
            TriggerReason = triggerReason,
            RequestedByUserId = requestedByUserId,
            RequestedByEmail = Truncate(requestedByEmail, MaxEmailChars),
            GenerateDiagnosis = generateDiagnosis,
            Complaint = Truncate(complaint, MaxComplaintChars),
            TicketId = ticketId > 0 ? ticketId : null,
            RequestedAtUtc = now,
            HashAlgorithm = Sha256AlgorithmName,
            ExpiresAtUtc = now.AddDays(30),
            BlobContainer = storage.ContainerName
        };
        // The blob name is built from the bundle GUID, so it is set after the initializer has
        // generated that GUID.
        entity.BlobName = BuildBlobName(deviceId, entity.BundleGuid, now);

        context.DeviceDiagnosticBundles.Add(entity);
        await context.SaveChangesAsync();

        return entity.BundleGuid;
    }

    /// <summary>
    /// Asynchronously deletes a created device-diagnostics bundle, the file included.
    /// </summary>
    /// <param name="bundleId">The bundle identifier.</param>
    /// <param name="orgItemId">The organisation identifier.</param>
    /// <returns>The task result contains the value.</returns>
    public async Task<bool> DeleteBundleAsync(int bundleId, int? orgItemId)
    {
        await using var context = _dbContextFactory.Create();

        DeviceDiagnosticBundlesEntity? entity = await context.DeviceDiagnosticBundles
            .FirstOrDefaultAsync(b => b.Id == bundleId);

        // With no organisation given, any bundle matches. A bundle from another organisation gets
        // the same false result as a missing one.
        if (entity == null || (orgItemId.HasValue && entity.OrgItemId != orgItemId))
            return false;

        // The file goes first: a file is the bulky part, so removing it is where most of the freed
        // storage is. The database record is then dropped, since a record left pointing at a file
        // that no longer exists would read as a bundle that can be downloaded when it cannot.
        if (!await TryDeleteBlobAsync(entity))
        {
            // Throwing before the record is removed keeps the row in place, so a later retry can
            // still find the bundle and its blob.
            throw new InvalidOperationException(
                "The bundle's file could not be removed from storage, so the bundle was kept. " +
                "Try again shortly.");
        }

        context.DeviceDiagnosticBundles.Remove(entity);
        await context.SaveChangesAsync();

        return true;
    }

    /// <summary>
    /// Resolves one download link from a created diagnostic bundle.
    /// </summary>
    /// <param name="bundleId">The bundle identifier.</param>
    /// <param name="orgItemId">The organisation identifier.</param>
    /// <param name="purpose">The link purpose.</param>
    /// <param name="sendTo">The email address the link is sent to.</param>
    /// <returns>The task result contains the link result.</returns>
    public async Task<DiagnosticBundleDownloadLink> CreateDownloadLinkAsync(int bundleId,
        string sendTo, int? orgItemId, DiagnosticBundleLinkPurpose purpose)
    {
        await using var context = _dbContextFactory.Create();

        DeviceDiagnosticBundlesEntity? entity = await context.DeviceDiagnosticBundles
            .FirstOrDefaultAsync(b => b.Id == bundleId);

        // Same scoping as delete: a bundle from another organisation is reported as "not found"
        // rather than revealing that it exists.
        if (entity == null || (orgItemId.HasValue && entity.OrgItemId != orgItemId))
            return LinkRejected("Bundle not found.");

        // Links are issued only for Ready bundles. Pending or other states are rejected before
        // anything is written.
        if (entity.Status != (byte)DiagnosticBundleStatus.Available)
            return LinkRejected("Bundle is not available for download.");

        SystemSettings settings = _systemController.Value.GetSystemSettingsInternal(
            "WebdavPortalSettings", false);

        // These checks run before the token fields are touched, so a rejection leaves the stored
        // record unchanged.
        if (settings == null || !settings.Contains("WebdavPortalUrl")
            || string.IsNullOrEmpty(settings["WebdavPortalUrl"]))
        {
            return LinkRejected("WebDav portal URL is not configured, so no link can be built.");
        }

        int lifetimeHours = settings.GetValueOrDefault(
            "WebdavDiagnosticBundleLinkLifeSpan", DefaultLinkLifetimeHours);

        DateTime now = DateTime.UtcNow;
        // A zero or negative configured lifetime falls back to the default. For example, a setting
        // of 0 gives now + DefaultLinkLifetimeHours.
        DateTime expiresAtUtc = now.AddHours(lifetimeHours > 0 ? lifetimeHours : DefaultLinkLifetimeHours);

        // The link may not outlive the bundle file it points at.
        if (entity.ExpiresAtUtc.HasValue && entity.ExpiresAtUtc.Value < expiresAtUtc)
            expiresAtUtc = entity.ExpiresAtUtc.Value;

        // A PIN is only possible for the BundleReady purpose. When the pincode setting is absent
        // it defaults to on.
        bool pincodeRequired = purpose == DiagnosticBundleLinkPurpose.BundleReady
            && settings.GetValueOrDefault("WebdavDiagnosticBundlePincodeEnabled", true);

        // A token of its own, so the one the agent collects files with is not reused as the
        // requester's download link, and vice versa.
        entity.DownloadTokenGuid = SecurityUtils.CreateSecureGuid();
        // Each call overwrites any token, creation time and expiry previously stored on this
        // record.
        entity.DownloadTokenCreatedAtUtc = DateTime.UtcNow;
        entity.DownloadTokenExpiresAtUtc = expiresAtUtc;

        string? pincode = pincodeRequired ? GeneratePincode() : null;
        // Only the encrypted form is stored. The plain PIN is returned in the result and nowhere
        // else, and stays null when no PIN is required.
        entity.DownloadPincode = CryptoUtils.Encrypt(pincode, _systemController.Value);
        entity.DownloadSentTo = sendTo;

        // The token is saved before the URL is built, so the link is never handed out for a token
        // the database does not hold.
        await context.SaveChangesAsync();

        var baseUri = new Uri(settings["WebdavPortalUrl"]);
        // The URL is the portal base plus the download route and the token GUID. The token is set
        // just above, so the null-forgiving access cannot fail here.
        Uri downloadUrl = baseUri.Append(DownloadRoute, entity.DownloadTokenGuid!.Value.ToString());

        return new DiagnosticBundleDownloadLink
        {
            Created = true,
            Url = downloadUrl.ToString(),
            Pincode = pincode,
            ExpiresAtUtc = expiresAtUtc
        };
    }
}
