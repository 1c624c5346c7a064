using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// Pure decision logic selecting which device a ticket's diagnostics should run on. The refusal
/// text carries the user-facing message directly, next to the outcome.
/// </summary>
public static class TicketDeviceDiagnosticsDecider
{
    /// <summary>
    /// Devices whose agent checked in within this window are "active". Anything staler is deemed
    /// offline and will not be asked for diagnostics.
    /// </summary>
    public static readonly TimeSpan ActiveAgentWindow = TimeSpan.FromDays(7);

    /// <summary>
    /// One of the ticket contact's devices, narrowed to what the decision needs.
    /// </summary>
    /// <param name="DeviceId">The device id.</param>
    /// <param name="Name">Device name, if any.</param>
    /// <param name="FriendlyName">Friendly name of the device, if any.</param>
    /// <param name="AgentLastSeenUtc">UTC of the agent's last check-in.</param>
    /// <param name="ContactLastSeenUtc">UTC of the contact's last login, when known.</param>
    public sealed record Candidate(
        int DeviceId,
        string? Name,
        string? FriendlyName,
        DateTime AgentLastSeenUtc,
        DateTime? ContactLastSeenUtc)
    {
        /// <summary>The most human name available for this device.</summary>
        public string DisplayName =>
            string.IsNullOrWhiteSpace(this.FriendlyName) ? this.Name ?? $"device {this.DeviceId}" : this.FriendlyName!;
    }

    /// <summary>The decision: either refuse (with a reason) or the chosen device.</summary>
    /// <param name="Refusal">Set when the decision is to refuse; null when a device was chosen.</param>
    /// <param name="Device">The chosen device; null on refusal.</param>
    /// <param name="NamedInTicket">True when the choice came from the ticket naming a device.</param>
    /// <param name="Message">The user-facing refusal text, when refused.</param>
    public sealed record Decision(
        TicketDeviceDiagnosticsOutcome? Refusal,
        Candidate? Device,
        bool NamedInTicket,
        string? Message);

    /// <summary>
    /// Chooses which of the ticket contact's devices diagnostics should run on.
    ///
    /// When the ticket names one or more of the devices, the named device whose agent checked in
    /// most recently is chosen if it is active; if none of the named devices is active the decision
    /// is a refusal. Otherwise the active device the contact used most recently is chosen, and the
    /// decision refuses when no device is active.
    /// </summary>
    /// <param name="contactEmail">Contact email, used in refusal text.</param>
    /// <param name="candidates">The contact's devices carrying the target agent.</param>
    /// <param name="ticketText">Ticket summary and conversation; may be null.</param>
    /// <param name="nowUtc">Current UTC, injected for testability.</param>
    /// <returns>A decision.</returns>
    public static Decision ChooseDevice(
        string contactEmail,
        IReadOnlyCollection<Candidate> candidates,
        string? ticketText,
        DateTime nowUtc)
    {
        // With no candidates, the refusal is NoManagedDevice; the stale-device paths below return
        // AgentNotActive.
        if (candidates.Count == 0)
        {
            return Refuse(
                TicketDeviceDiagnosticsOutcome.NoManagedDevice,
                $"No device with the TalleRex agent is linked to the ticket contact {contactEmail}: the contact's " +
                "computer is not managed by TalleRex, or the contact has no device. Diagnostics need the agent.");
        }

        // The cutoff is inclusive: an agent seen exactly seven days before nowUtc still counts as
        // active.
        DateTime cutoff = nowUtc - ActiveAgentWindow;
        List<Candidate> named = candidates.Where(c => IsNamedIn(ticketText, c)).ToList();

        // A device named in the ticket takes precedence, so when named devices exist but all are
        // stale, the result is a refusal even if other devices are active.
        if (named.Count > 0)
        {
            Candidate? live = named.Where(c => c.AgentLastSeenUtc >= cutoff)
                .OrderByDescending(c => c.AgentLastSeenUtc)
                .FirstOrDefault();
            if (live is not null)
            {
                return new Decision(null, live, true, null);
            }

            // Every named device is stale here, and named is non-empty, so First cannot throw; the
            // refusal quotes the freshest one.
            Candidate mostRecent = named.OrderByDescending(c => c.AgentLastSeenUtc).First();
            return Refuse(
                TicketDeviceDiagnosticsOutcome.AgentNotActive,
                $"The ticket names {mostRecent.DisplayName}, but its TalleRex agent last checked in " +
                $"{Ago(mostRecent.AgentLastSeenUtc, nowUtc)}. Diagnostics need an agent that is running and " +
                "online; check that the device is on and the agent is installed.");
        }

        Candidate? best =
            candidates
                .Where(c => c.AgentLastSeenUtc >= cutoff)
                .OrderByDescending(c => c.ContactLastSeenUtc ?? DateTime.MinValue)
                .ThenByDescending(c => c.AgentLastSeenUtc)
                .FirstOrDefault();

        if (best is not null)
        {
            return new Decision(null, best, false, null);
        }

        // Lists every device, freshest check-in first, so the refusal explains why each one was
        // rejected.
        string summary = string.Join(", ", candidates
            .OrderByDescending(c => c.AgentLastSeenUtc)
            .Select(c => $"{c.DisplayName} (agent last checked in {Ago(c.AgentLastSeenUtc, nowUtc)})"));
        return Refuse(
            TicketDeviceDiagnosticsOutcome.AgentNotActive,
            $"None of the ticket contact's devices has an active TalleRex agent: {summary}. Diagnostics need an " +
            $"agent that checked in within the last {ActiveAgentWindow.TotalDays:0} days.");
    }

    /// <summary>
    /// True when the ticket text names this device by name, whole word, case-insensitively.
    ///
    /// N.B. Word-boundary matching matters: a device name must not match inside a longer word.
    /// The min length avoids a device named "PC" or "SAM" hijacking any ticket describing a PC or SAM.
    /// </summary>
    /// <param name="ticketText">Ticket summary and conversation; may be null.</param>
    /// <param name="device">The candidate device.</param>
    /// <returns>True when a known device name appears as a whole word in the ticket text.</returns>
    public static bool IsNamedIn(string? ticketText, Candidate device)
    {
        if (string.IsNullOrWhiteSpace(ticketText))
        {
            return false;
        }

        // Both names are tried, and either one matching is enough to count the device as named.
        foreach (string? name in new[] { device.Name, device.FriendlyName })
        {
            // Names shorter than four characters after trimming are never matched, so a device
            // named "PC" is never picked from the ticket text.
            if (string.IsNullOrWhiteSpace(name) || name.Trim().Length < 4)
            {
                continue;
            }

            // Lookarounds rather than \b: a hyphen counts as part of the name, so "LAB-PC01" does
            // not match inside "LAB-PC01-B", and names starting or ending in a non-word character
            // still anchor correctly.
            string pattern = @"(?<![\w-])" + global::System.Text.RegularExpressions.Regex.Escape(name.Trim()) + @"(?![\w-])";
            // The one-second timeout makes a pathological match throw RegexMatchTimeoutException
            // instead of hanging; nothing here catches it, so it reaches the caller.
            if (global::System.Text.RegularExpressions.Regex.IsMatch(
                    ticketText,
                    pattern,
                    global::System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                    global::System.Text.RegularExpressions.RegexOptions.CultureInvariant,
                    TimeSpan.FromSeconds(1)))
            {
                return true;
            }
        }

        return false;
    }

    private static Decision Refuse(TicketDeviceDiagnosticsOutcome outcome, string message)
    {
        // A refusal never carries a device, and NamedInTicket is always false, even when the
        // ticket named the stale device.
        return new Decision(outcome, null, false, message);
    }

    private static string Ago(DateTime whenUtc, DateTime nowUtc)
    {
        // An agent timestamp at or within a day of DateTime.MinValue reads as "never", so a
        // missing check-in is not shown as a date thousands of years ago.
        if (whenUtc <= DateTime.MinValue.AddDays(1))
        {
            return "never";
        }

        // Floor counts whole days, so a check-in 30 hours ago shows "(1 days ago)" and one under
        // 24 hours ago shows only the date.
        int days = (int)Math.Floor((nowUtc - whenUtc).TotalDays);
        return whenUtc.ToString("yyyy-MM-dd", global::System.Globalization.CultureInfo.InvariantCulture) +
               (days > 0 ? $" ({days} days ago)" : "");
    }
}
