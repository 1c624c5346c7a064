/*
 * Holds per-member touchpoints, distinct tickets and an average. The values are stored as given
 * and not computed here.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public sealed class MemberTouchpointMetric
{
    public string MemberIdentifier { get; set; }

    public string MemberName { get; set; }

    public int? UserId { get; set; }

    public int TouchPoints { get; set; }

    public int DistinctTickets { get; set; }

    public double AvgTouchpoints { get; set; }
}
