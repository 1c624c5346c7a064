namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;

/// <summary>
/// Numeric thresholds of the service watches.
/// </summary>
public sealed class ServiceWatchThresholds
{
	/// <summary>
	/// Reply count threshold for a customer follow-up (when the team was escalating).
	/// </summary>
	public int FollowUpThreshold { get; init; } = 3;

	/// <summary>
	/// Tickets created more than this many days ago are never bumped or revived (the
	/// relative last-update anchor would otherwise stall on them forever).
	/// </summary>
	public int OldTicketAgeDays { get; init; } = 2 * 7;
}
