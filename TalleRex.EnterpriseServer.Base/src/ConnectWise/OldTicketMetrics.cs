/*
 * Groups three old-ticket counts with two per-technician breakdowns. Both lists start as empty
 * List instances, so readers get an empty list rather than null unless a caller assigns null.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public sealed class OldTicketMetrics
{
    public int CurrentOpenOlderThanN { get; set; }

    public int CrossedThresholdInRange { get; set; }

    public int BacklogOpenOlderThanN { get; set; }

    public IReadOnlyList<MemberCountMetric> CurrentByAssignedTech { get; set; }
        = new List<MemberCountMetric>();

    public IReadOnlyList<MemberCountMetric> CrossedByAssignedTech { get; set; }
        = new List<MemberCountMetric>();
}
