/*
 * Decides how SOC intake treats an email ticket, returning a decision and, only on Send, the
 * resolved organization id. Checks run in a fixed order: policy switch, closed ticket, SOC board,
 * existing incident or risk link, then organization resolution, and the first one that fails
 * decides. The link and organization checks are delegates, so they run only after the cheaper
 * checks pass. DecideForHandoff runs the same chain without the board check.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake;

public static class SocEmailTicketIntakeDecider
{
    /// <summary>
    /// Returns null when all three gating checks pass, so callers can filter tickets before running
    /// the costlier lookups.
    /// </summary>
    public static SocEmailTicketIntakeDecision? PreCheck(
        bool policyEnabled,
        bool closed,
        string boardName,
        IReadOnlyCollection<string> socBoards)
    {
        if (!policyEnabled)
            return SocEmailTicketIntakeDecision.PolicyDisabled;

        if (closed)
            return SocEmailTicketIntakeDecision.TicketClosed;

        if (!IsSocBoard(boardName, socBoards))
            return SocEmailTicketIntakeDecision.NotSocBoard;

        return null;
    }

    public static SocEmailTicketIntakeDecision Decide(
        bool policyEnabled,
        bool closed,
        string boardName,
        IReadOnlyCollection<string> socBoards,
        Func<bool> hasIncidentOrRiskLink,
        Func<OrganizationResolution> resolveOrganization,
        out int orgItemId)
    {
        ArgumentNullException.ThrowIfNull(hasIncidentOrRiskLink);
        ArgumentNullException.ThrowIfNull(resolveOrganization);

        // orgItemId is set before any early return, so every exit leaves it defined as 0 unless
        // Send is reached.
        orgItemId = 0;
        var preCheck = PreCheck(policyEnabled, closed, boardName, socBoards);
        if (preCheck.HasValue)
            return preCheck.Value;

        return DecideLinkAndOrganization(hasIncidentOrRiskLink, resolveOrganization, out orgItemId);
    }

    public static SocEmailTicketIntakeDecision DecideForHandoff(
        bool policyEnabled,
        bool closed,
        Func<bool> hasIncidentOrRiskLink,
        Func<OrganizationResolution> resolveOrganization,
        out int orgItemId)
    {
        ArgumentNullException.ThrowIfNull(hasIncidentOrRiskLink);
        ArgumentNullException.ThrowIfNull(resolveOrganization);

        orgItemId = 0;
        if (!policyEnabled)
            return SocEmailTicketIntakeDecision.PolicyDisabled;

        if (closed)
            return SocEmailTicketIntakeDecision.TicketClosed;

        return DecideLinkAndOrganization(hasIncidentOrRiskLink, resolveOrganization, out orgItemId);
    }

    private static SocEmailTicketIntakeDecision DecideLinkAndOrganization(
        Func<bool> hasIncidentOrRiskLink,
        Func<OrganizationResolution> resolveOrganization,
        out int orgItemId)
    {
        orgItemId = 0;
        // A linked ticket returns here without calling resolveOrganization at all.
        if (hasIncidentOrRiskLink())
            return SocEmailTicketIntakeDecision.AlreadyLinked;

        var resolution = resolveOrganization();
        switch (resolution.Status)
        {
            case OrganizationResolutionStatus.Resolved:
                orgItemId = resolution.OrgItemId;
                return SocEmailTicketIntakeDecision.Send;
            case OrganizationResolutionStatus.Ambiguous:
                return SocEmailTicketIntakeDecision.AmbiguousOrganization;
            // Any other status, such as the None result for an empty candidate list, maps to
            // NoOrganization.
            default:
                return SocEmailTicketIntakeDecision.NoOrganization;
        }
    }

    /// <summary>
    /// Names are trimmed and compared case-insensitively, so " SOC Alerts " matches "soc alerts". A
    /// null or blank board name never matches.
    /// </summary>
    public static bool IsSocBoard(string boardName, IReadOnlyCollection<string> socBoards)
    {
        var board = boardName?.Trim();
        if (string.IsNullOrEmpty(board))
            return false;

        return socBoards.Any(b =>
            !string.IsNullOrWhiteSpace(b)
            && string.Equals(b.Trim(), board, StringComparison.OrdinalIgnoreCase));
    }
}
