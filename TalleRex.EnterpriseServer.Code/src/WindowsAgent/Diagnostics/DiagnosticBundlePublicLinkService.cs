/*
 * Issues and redeems short-lived public download links for diagnostic bundles. CreateAssistantLink
 * refuses bundles that are not Available, and refuses when the portal address is missing.
 * Otherwise it stores a random link code with the bundle id, OrgItemId and recipient through the
 * public links controller, then returns the code, endpoint, expiry and plain-text instructions.
 * RedeemAsync looks the stored link up by that code, checks its type and expiry, and hands the
 * stored ids to the bundle service for the download. Deferred dependencies are read through Value
 * only when a method runs.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Connectors;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

public class DiagnosticBundlePublicLinkService : IDiagnosticBundlePublicLinkService
{
    /// <summary>
    /// Short on purpose: the link is handed to a third party and is
    /// redeemable without an account.
    /// </summary>
    public const int AssistantLinkLifetimeMinutes = 30;

    /// <summary>
    /// Appended to the portal address after a slash to form RedeemEndpoint.
    /// </summary>
    public const string RedeemRoute = "api/Shared/DiagnosticBundlePublic/GetDownload";

    /// <summary>
    /// Long enough that nothing guesses another link.
    /// </summary>
    private const int LinkCodeBytes = 32;

    private readonly Defer<TalleRex.EnterpriseServer.Code.PublicLinks.IPublicLinksController> _publicLinks;
    private readonly Defer<IDeviceDiagnosticBundleService> _bundles;
    private readonly Defer<TalleRex.EnterpriseServer.Code.System.ISystemController> _systemController;
    private readonly TalleRex.EnterpriseServer.Code.Tasks.ITaskManager _taskManager;

    public DiagnosticBundlePublicLinkService(
        Defer<TalleRex.EnterpriseServer.Code.PublicLinks.IPublicLinksController> publicLinks,
        Defer<IDeviceDiagnosticBundleService> bundles,
        Defer<TalleRex.EnterpriseServer.Code.System.ISystemController> systemController,
        TalleRex.EnterpriseServer.Code.Tasks.ITaskManager taskManager)
    {
        _publicLinks = publicLinks;
        _bundles = bundles;
        _systemController = systemController;
        _taskManager = taskManager;
    }

    /// <summary>
    /// Plain text on purpose: the asker may not drive a browser, so it gets
    /// the endpoint and the exact body, not a URL to click.
    /// </summary>
    public static string BuildHowToDownload()
    {
        // RedeemEndpoint, LinkCode and ExpiresAtUtc in this text are property names of the
        // returned link, so renaming those properties means updating this text.
        return string.Concat(
            "Redeem the link with one POST to RedeemEndpoint (Content-Type application/json). ",
            "Send a JSON body with the single property linkCode, set to LinkCode. ",
            "The answer holds downloadUri, a read-only address that works for about ",
            AssistantLinkLifetimeMinutes.ToString(),
            " minutes, and fileName. GET downloadUri to save the zip. Delete the file when the ",
            "analysis is done: a bundle holds a customer's logs and possibly memory dumps. ",
            "The link stops working at ExpiresAtUtc. Other links of the same bundle are not affected.");
    }

    public DiagnosticBundleAssistantLink CreateAssistantLink(
        DeviceDiagnosticBundleInfo bundle,
        int orgItemId,
        int userId,
        string issuedTo)
    {
        // Only Available bundles get a link. A rejection carries just a reason.
        if (bundle.Status != DiagnosticBundleStatus.Available)
        {
            return Rejected("Bundle is not available for download.");
        }

        string portalUrl = ConnectorPortalAddress.Resolve(_systemController.Value);
        // Checked before anything is stored, so a rejected request leaves no public link behind.
        if (string.IsNullOrEmpty(portalUrl))
        {
            return Rejected("The portal URL is not configured, so no link can be built.");
        }

        DateTimeOffset created = DateTimeOffset.UtcNow;
        DateTimeOffset expires = created.AddMinutes(AssistantLinkLifetimeMinutes);
        if (bundle.ExpiresAtUtc.HasValue)
        {
            // Never outlive the bundle itself.
            DateTimeOffset bundleExpiry = new DateTimeOffset(
                DateTime.SpecifyKind(bundle.ExpiresAtUtc.Value, DateTimeKind.Utc));
            // Example: if the bundle expires twenty minutes from now, the link expires then
            // instead of after thirty minutes.
            if (expires > bundleExpiry)
            {
                expires = bundleExpiry;
            }
        }

        // RedeemAsync later finds the link by this code. Its data supplies the bundle id,
        // OrgItemId and recipient used at redemption.
        string linkCode = GenerateLinkCode();
        _publicLinks.Value.CreatePublicLink(new PublicLink<DiagnosticBundleDownloadLinkData>
        {
            UserId = userId,
            Link = linkCode,
            LinkType = PublicLinkType.DiagnosticBundleDownload,
            CreatedDate = created,
            ExpirationDate = expires,
            Data = new DiagnosticBundleDownloadLinkData
            {
                BundleId = bundle.Id,
                OrgItemId = orgItemId,
                IssuedTo = issuedTo
            }
        });

        // Created is set only here. Rejected leaves it and every field but RejectionReason at
        // their defaults.
        return new DiagnosticBundleAssistantLink
        {
            Created = true,
            LinkCode = linkCode,
            RedeemEndpoint = portalUrl + "/" + RedeemRoute,
            ExpiresAtUtc = expires.UtcDateTime,
            SizeBytes = bundle.SizeBytes,
            HowToDownload = BuildHowToDownload()
        };
    }

    public async Task<DiagnosticBundleRedemption> RedeemAsync(string linkCode, string ipAddress)
    {
        try
        {
            PublicLink<DiagnosticBundleDownloadLinkData> link = _publicLinks.Value.GetPublicLinkDataByLink<DiagnosticBundleDownloadLinkData>(
                linkCode,
                ipAddress);
            // A missing link, missing data and a link of another type all answer Invalid.
            if (link?.Data == null || link.LinkType != PublicLinkType.DiagnosticBundleDownload)
            {
                return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.Invalid };
            }
            // Compared with the current UTC time, giving Expired rather than Invalid for an
            // out-of-date code.
            if (link.ExpirationDate < DateTimeOffset.UtcNow)
            {
                return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.Expired };
            }

            // The bundle id and OrgItemId come from the stored link data, not from the request.
            return await _bundles.Value.GetDirectDownloadAsync(
                link.Data.BundleId,
                link.Data.OrgItemId,
                "PUBLIC_LINK",
                link.Data.IssuedTo);
        }
        catch (Exception e)
        {
            // Any exception is logged and reported as Invalid, so the redeemer learns no detail of
            // the failure.
            _taskManager.WriteError(e, "Failed to redeem a diagnostic bundle public link");
            return new DiagnosticBundleRedemption { Status = DiagnosticBundleRedemptionStatus.Invalid };
        }
    }

    private static string GenerateLinkCode()
    {
        // 32 random bytes give 44 Base64 characters with one padding sign. After the swap and
        // trim, the code is 43 URL-safe characters.
        byte[] bytes = RandomNumberGenerator.GetBytes(LinkCodeBytes);
        // URL-safe without padding, so it can go straight into a query string.
        return Convert
            .ToBase64String(bytes)
            .Replace('+', '-')
            .Replace('/', '_')
            .TrimEnd('=');
    }

    private static DiagnosticBundleAssistantLink Rejected(string reason)
    {
        return new DiagnosticBundleAssistantLink { RejectionReason = reason };
    }
}
