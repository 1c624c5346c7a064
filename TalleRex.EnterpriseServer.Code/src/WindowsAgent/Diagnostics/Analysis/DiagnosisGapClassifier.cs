/*
 * Treats a diagnosis gap as not applicable when its reason starts with "not applicable", ignoring
 * leading spaces and case, or when its subject is the network caveat.
 */
namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

public static class DiagnosisGapClassifier
{
    public const string NotApplicableStatus = "not applicable";
    public const string NetworkCaveatSubject = "Network caveat";

    public static bool IsNotApplicable(string subject, string reason)
    {
        if (!string.IsNullOrWhiteSpace(reason)
            && reason.TrimStart().StartsWith(NotApplicableStatus, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // The subject must match in full after trimming, unlike the prefix test used for the
        // reason.
        return !string.IsNullOrWhiteSpace(subject)
            && string.Equals(subject.Trim(), NetworkCaveatSubject, StringComparison.OrdinalIgnoreCase);
    }
}
