#nullable enable
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

/// <summary>
/// Summary of archive / auto-expanding-archive entitlement for a user's license list.
/// Null for any flag means "unknown" (no usable license data).
/// </summary>
/// <param name="ArchiveIncluded">
/// True if any license entitles the archive; false if licenses were readable but none
/// entitle it; null if unknown.
/// </param>
/// <param name="AutoExpandingArchiveIncluded">
/// True if any license entitles the auto-expanding archive; false if none entitle it;
/// null if unknown.
/// </param>
/// <param name="LicenseNames">
/// Display names of the Exchange licenses, for "Skipped (...)" attribution; null when
/// none was found.
/// </param>
public sealed record MailboxArchiveLicense(
    bool? ArchiveIncluded,
    bool? AutoExpandingArchiveIncluded,
    string? LicenseNames)
{
    public static readonly MailboxArchiveLicense Unknown = new(null, null, null);
}

/// <summary>Decision derived from a license summary and the requested archive modes.</summary>
/// <param name="SkipMailbox">
/// True when the user's license does not entitle the archive -- the caller skips the
/// mailbox with SkipText.
/// </param>
/// <param name="EnableAutoExpanding">
/// Effective auto-expanding request: false when requested but unlicensed, so the caller
/// falls back to a plain archive.
/// </param>
/// <param name="SkipText">Reason text when something is skipped; null otherwise.</param>
public sealed record MailboxArchiveLicenseDecision(
    bool SkipMailbox,
    bool EnableAutoExpanding,
    string? SkipText);

/// <summary>
/// Detects unlicensed archive requests from the resource groups of the user's
/// Microsoft 365 license assignments. Pure and side-effect free.
/// </summary>
public static class MailboxArchiveLicensing
{
    /// <summary>
    /// Summarize archive entitlement from a user's license assignments.
    /// Null or empty license lists, lists without any license in the Exchange group, and
    /// lists holding a group-less license named like Exchange yield
    /// <see cref="MailboxArchiveLicense.Unknown"/>.
    /// Group names are matched case-insensitively and exactly.
    /// </summary>
    public static MailboxArchiveLicense Evaluate(IReadOnlyCollection<O365UserLicense>? licenses)
    {
        if (licenses == null || licenses.Count == 0)
            return MailboxArchiveLicense.Unknown;

        // Only licenses that carry resource groups can be read; group-less ones are kept out of
        // every flag below, so they never count as entitling anything.
        var mapped = licenses.Where(l => l.ResourceGroups is { Count: > 0 }).ToList();
        // Without any Exchange license there is nothing to judge archive entitlement by, so the
        // result is unknown rather than false.
        if (!mapped.Any(l => HasGroup(l, O365ResourceGroups.EXCHANGE)))
            return MailboxArchiveLicense.Unknown;

        // A license whose name suggests Exchange but that carries no resource groups
        // cannot be read, so the result is unknown.
        if (licenses.Any(l => l.ResourceGroups is not { Count: > 0 }
            && (l.Name ?? string.Empty).Contains("EXCHANGE", global::System.StringComparison.OrdinalIgnoreCase)))
        {
            // This check runs after the Exchange check, so a readable Exchange license does not
            // rescue a list that also holds an unreadable one named like Exchange.
            return MailboxArchiveLicense.Unknown;
        }

        // Names are trimmed and deduplicated ignoring case, so "Plan A" and " plan a" appear once;
        // blank names are dropped, and an all-blank list gives null rather than an empty string.
        var licenseNames = string.Join(", ", mapped
            .Where(l => HasGroup(l, O365ResourceGroups.EXCHANGE))
            .Select(l => l.Name?.Trim())
            .Where(n => !string.IsNullOrEmpty(n))
            .Distinct(global::System.StringComparer.OrdinalIgnoreCase));

        // Either flag is false only when the Exchange licenses were readable and none carries the
        // group; any one license with the group makes it true.
        return new MailboxArchiveLicense(
            ArchiveIncluded: mapped.Any(l => HasGroup(l, O365ResourceGroups.STANDARDWITHARCHIVED)),
            AutoExpandingArchiveIncluded: mapped.Any(l => HasGroup(l, O365ResourceGroups.PREMIUM)),
            LicenseNames: string.IsNullOrEmpty(licenseNames) ? null : licenseNames);
    }

    /// <summary>
    /// Decide whether to skip the mailbox and whether to keep the auto-expanding flag.
    /// No side effects.
    /// </summary>
    public static MailboxArchiveLicenseDecision Decide(
        MailboxArchiveLicense license,
        bool autoExpandingRequested)
    {
        // A null summary is treated exactly like unknown, which never skips and keeps the request.
        if (license == null)
            license = MailboxArchiveLicense.Unknown;

        // Archive unlicensed -> skip, with or without auto-expanding.
        if (license.ArchiveIncluded == false)
        {
            // A false archive flag wins over everything, so the auto-expanding flag is cleared
            // even if it was licensed.
            return new MailboxArchiveLicenseDecision(
                SkipMailbox: true,
                EnableAutoExpanding: false,
                SkipText: "Skipped: " + NotIncluded(license));
        }

        // Archive (or unknown) but auto-expanding specifically unlicensed -> keep the mailbox,
        // drop only the auto-expanding flag. Unknown (null) keeps the request.
        if (autoExpandingRequested && license.AutoExpandingArchiveIncluded == false)
        {
            // The prefix is lower case, unlike the full skip text.
            return new MailboxArchiveLicenseDecision(
                SkipMailbox: false,
                EnableAutoExpanding: false,
                SkipText: "auto-expanding archive skipped: " + NotIncluded(license));
        }

        // Reached when the archive is licensed or unknown and auto-expanding is licensed, unknown
        // or not requested; the request passes through unchanged.
        return new MailboxArchiveLicenseDecision(
            SkipMailbox: false,
            EnableAutoExpanding: autoExpandingRequested,
            SkipText: null);
    }

    private static string NotIncluded(MailboxArchiveLicense license)
    {
        // An example result is "not included in the user's license (Plan A, Plan B)".
        return !string.IsNullOrEmpty(license.LicenseNames)
            ? "not included in the user's license (" + license.LicenseNames + ")"
            : "not included in the user's license";
    }

    /// <summary>
    /// Compares against the enum member's name, so a resource group counts only when its name
    /// matches that name exactly, ignoring case.
    /// </summary>
    private static bool HasGroup(O365UserLicense license, O365ResourceGroups group) =>
        license.ResourceGroups.Any(g => string.Equals(g.Name, group.ToString(), global::System.StringComparison.OrdinalIgnoreCase));
}
