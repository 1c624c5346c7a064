namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Pessimistic cloud-update readiness classification.
///
/// Pipeline: AAD-joined + MDM-enrolled + qualifying OS build →
/// not GPO-managed → resolvable user + qualifying license. Blocking reasons
/// short-circuit to NotReady.
/// </summary>
public static class CloudUpdateReadinessEvaluator
{
    /// <summary>
    /// Win10 builds below this fail the readiness check; Windows 11 captions skip the build check
    /// entirely.
    /// </summary>
    public const int MinSupportedWin10Build = 19042;

    // Reasons that can produce NotReady.
    private const CloudUpdateReadinessReasons BlockingReasons =
        CloudUpdateReadinessReasons.NotEntraJoined
      | CloudUpdateReadinessReasons.UnsupportedOsBuild
      | CloudUpdateReadinessReasons.NotIntuneEnrolled
      | CloudUpdateReadinessReasons.GpoManaged;

    /// <summary>
    /// Pessimistic classifier.
    /// </summary>
    /// <param name="wuPolicyGpoManaged">
    /// True if any WU policy IsPresent==True. Null when unknown (treated as not-blocked).
    /// </param>
    /// <param name="hasResolvableUser">
    /// True if at least one valid interactive user was found.
    /// </param>
    /// <param name="hasQualifyingLicense">
    /// True if that user has a qualifying license.
    /// </param>
    /// <param name="reasons">Populated with every blocking or non-blocking signal observed.</param>
    public static CloudUpdateReadiness Evaluate(
        bool azureAdJoined,
        bool intuneEnrolled,
        string? osCaption,
        string? osBuildNumber,
        bool? wuPolicyGpoManaged,
        bool hasResolvableUser,
        bool hasQualifyingLicense,
        out CloudUpdateReadinessReasons reasons)
    {
        // Every check below runs even after a blocking one fails, so callers see the full set of
        // reasons, not just the first.
        reasons = CloudUpdateReadinessReasons.None;

        if (!azureAdJoined)
            reasons |= CloudUpdateReadinessReasons.NotEntraJoined;
        if (!intuneEnrolled)
            reasons |= CloudUpdateReadinessReasons.NotIntuneEnrolled;
        if (!IsOsBuildSupported(osCaption, osBuildNumber))
            reasons |= CloudUpdateReadinessReasons.UnsupportedOsBuild;
        // Only an explicit true blocks; null (unknown GPO state) and false both leave the device
        // eligible.
        if (wuPolicyGpoManaged == true)
            reasons |= CloudUpdateReadinessReasons.GpoManaged;
        // License is only judged when a user exists, so NoResolvableUser and NoQualifyingLicense
        // are never both set.
        if (!hasResolvableUser)
            reasons |= CloudUpdateReadinessReasons.NoResolvableUser;
        else if (!hasQualifyingLicense)
            reasons |= CloudUpdateReadinessReasons.NoQualifyingLicense;

        // Blocking reasons short-circuit. No user-side reason can fix any of these.
        if ((reasons & BlockingReasons) != 0)
            return CloudUpdateReadiness.NotReady;

        // With no blocking reason, a missing user or license only downgrades the result: plain
        // WUfB still works, Autopatch does not.
        if (!hasResolvableUser || !hasQualifyingLicense)
            return CloudUpdateReadiness.ReadyForWufb;

        return CloudUpdateReadiness.ReadyForWufbAndAutopatch;
    }

    /// <summary>
    /// True for Win10 build &gt;= 19042, Win11 client, false for any Server/LTSC/Home caption.
    /// </summary>
    public static bool IsOsBuildSupported(string? osCaption, string? osBuildNumber)
    {
        // Null or empty caption is unsupported regardless of build, so unknown OS info makes the
        // device NotReady.
        if (string.IsNullOrEmpty(osCaption))
            return false;

        // Hard exclusions first — these captions can otherwise match the substring rules below.
        if (osCaption.IndexOf("Server", StringComparison.OrdinalIgnoreCase) >= 0)
            return false;
        // Exclusions run before the "Windows 11" match, so "Windows 11 Enterprise LTSC" returns
        // false.
        if (osCaption.IndexOf("LTSC", StringComparison.OrdinalIgnoreCase) >= 0)
            return false;
        // Case-insensitive, so any caption containing "home" in any casing is rejected.
        if (osCaption.IndexOf("Home", StringComparison.OrdinalIgnoreCase) >= 0)
            return false;

        // Windows 11 client needs no build check; the build number is ignored here.
        if (osCaption.IndexOf("Windows 11", StringComparison.OrdinalIgnoreCase) >= 0)
            return true;

        // A null or non-numeric build fails TryParse, so Windows 10 with an unreadable build is
        // unsupported. Example: "19041" fails, "19042" passes.
        if (osCaption.IndexOf("Windows 10", StringComparison.OrdinalIgnoreCase) >= 0
            && int.TryParse(osBuildNumber, out int build)
            && build >= MinSupportedWin10Build)
            return true;

        // Captions naming neither Windows 10 nor Windows 11 fall through to unsupported.
        return false;
    }
}
