/*
 * Describes one time entry as an Azure Search document, extending the last-update fields with who
 * worked, what was charged, hours, rates, billing flags, linked records and descriptive ticket and
 * company labels. Nested references such as company, member, work type, agreement, invoice and
 * project carry SearchableField without filter options, while scalar members are marked filterable
 * and facetable. SimpleField members are matched as whole values and SearchableField strings go
 * through full-text analysis. No member is marked sortable, so ordering by time or hours needs a
 * different field setup.
 */
using Azure.Search.Documents.Indexes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

public class TimeEntryIndex : ConnectWiseLastUpdated
{
    /// <summary>
    /// Numeric Id, filterable and facetable; it carries no IsKey setting in this class.
    /// </summary>
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int Id { get; set; }

    [SearchableField]
    public ConnectWiseRefNameIdentifier? Company { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int? ChargeToId { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? ChargeToType { get; set; }

    [SearchableField]
    public ConnectWiseRefNameIdentifier? Member { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int? LocationId { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public int? BusinessUnitId { get; set; }

    [SearchableField]
    public ConnectWiseRef? WorkType { get; set; }

    [SearchableField]
    public ConnectWiseRef? WorkRole { get; set; }

    [SearchableField]
    public AgreementIndex? Agreement { get; set; }

    /// <summary>
    /// TimeStart, TimeEnd and DateEntered are non-nullable DateTimeOffset values, so an unset one
    /// holds DateTimeOffset.MinValue rather than null, and filters on these fields will match that
    /// value.
    /// </summary>
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public DateTimeOffset TimeStart { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public DateTimeOffset TimeEnd { get; set; }

    /// <summary>
    /// Hour and rate amounts are nullable doubles, so a missing value stays null instead of reading
    /// as zero.
    /// </summary>
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double? HoursDeduct { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double? ActualHours { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? BillableOption { get; set; }

    /// <summary>
    /// Notes and InternalNotes are full-text searchable only; without IsFilterable they cannot
    /// appear in filter expressions.
    /// </summary>
    [SearchableField]
    public string? Notes { get; set; }

    [SearchableField]
    public string? InternalNotes { get; set; }

    /// <summary>
    /// Nullable flags keep three states: true, false, or not supplied.
    /// </summary>
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public bool? AddToDetailDescriptionFlag { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public bool? AddToInternalAnalysisFlag { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public bool? AddToResolutionFlag { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public bool? EmailResourceFlag { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public bool? EmailContactFlag { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public bool? EmailCcFlag { get; set; }

    /// <summary>
    /// EmailCc is a SimpleField, so its text is filterable as a whole value but not searched word
    /// by word.
    /// </summary>
    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public string? EmailCc { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double? HoursBilled { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double? InvoiceHours { get; set; }

    /// <summary>
    /// EnteredBy is a string and DateEntered a DateTimeOffset here, unlike the all-string pair in
    /// ConnectWiseDateEntered, which this class does not inherit.
    /// </summary>
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? EnteredBy { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public DateTimeOffset DateEntered { get; set; }

    [SearchableField]
    public InvoiceIndex? Invoice { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public string? MobileGuid { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double? HourlyRate { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double? OverageRate { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double? AgreementHours { get; set; }

    [SimpleField(IsFilterable = true, IsFacetable = true)]
    public double? AgreementAmount { get; set; }

    [SearchableField]
    public ConnectWiseRef? TimeSheet { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? Status { get; set; }

    [SearchableField]
    public ConnectWiseRef? Project { get; set; }

    [SearchableField]
    public ConnectWiseRef? Phase { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? CompanyType { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? BusinessGroupDesc { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? AgreementType { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? Territory { get; set; }

    /// <summary>
    /// HourlyCost, AgreementAdjustment, Adjustment and InvoiceReady hold text rather than numbers,
    /// so filters compare them as strings, where "9" comes after "10".
    /// </summary>
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? HourlyCost { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? AgreementAdjustment { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? Adjustment { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? InvoiceReady { get; set; }

    /// <summary>
    /// Ticket board, status, type and subtype are flat text values, not nested references.
    /// </summary>
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? TicketBoard { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? TicketStatus { get; set; }
    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? TicketType { get; set; }

    [SearchableField(IsFilterable = true, IsFacetable = true)]
    public string? TicketSubType { get; set; }
}
