/*
 * Nests per-ticket metric groups for the search index: missed appointments, touch points and
 * escalations, each with a total count and a per-member breakdown of counts. Totals are sortable
 * so tickets can be ranked by them, while flags and counts are filterable and facetable.
 */
using Azure.Search.Documents.Indexes;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Metrics;

public class TicketMetricsIndex
{
    /// <summary>
    /// Each group is nullable, so a ticket can carry none, some or all of them.
    /// </summary>
    public TicketMetricsIndexMissedAppointments? MissedAppointments { get; set; }
    public TicketMetricsIndexTouchPoints? TouchPoints { get; set; }
    
    public TicketMetricsIndexEscalations? Escalations { get; set; }
}

public class TicketMetricsIndexEscalations
{
    /// <summary>
    /// HasEscalated and TotalCount are separate settable values; nothing in this class keeps them
    /// consistent with each other.
    /// </summary>
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public bool HasEscalated { get; set; }

    [SimpleField(IsSortable = true, IsFilterable = true, IsFacetable = true)]
    public int TotalCount { get; set; }

    /// <summary>
    /// Breakdown lists start empty rather than null, so code can add to or enumerate them without a
    /// null check.
    /// </summary>
    public List<TicketMetricsIndexMemberBreakdown> Breakdown { get; set; } = [];
}

public class TicketMetricsIndexMemberBreakdown
{
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? MemberIdentifier { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? MemberName { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int Count { get; set; }
}

public class TicketMetricsIndexMissedAppointments
{
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public bool HasMissed { get; set; }

    [SimpleField(IsSortable = true, IsFilterable = true, IsFacetable = true)]
    public int TotalCount { get; set; }
    public List<TicketMetricsIndexMemberBreakdown> Breakdown { get; set; } = [];
}

public class TicketMetricsIndexTouchPoints
{
    [SimpleField(IsSortable = true, IsFilterable = true, IsFacetable = true)]
    public int TotalCount { get; set; }
    public List<TicketMetricsIndexMemberBreakdown> Breakdown { get; set; } = [];
}
