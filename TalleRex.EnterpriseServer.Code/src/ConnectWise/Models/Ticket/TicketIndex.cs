/*
 * Describes one ticket as a search-index document, using Azure.Search.Documents attributes to set,
 * per property, whether it is full-text searchable, filterable, sortable or facetable. Plain
 * strings such as SiteName, ContactName and the note text fields sit beside nested reference
 * objects and arrays. These plain values can be matched, ordered and counted directly. Note, time,
 * task, schedule and skill-score arrays, and the embedding list, start empty rather than null.
 * TicketIndexWithHistory inherits every property with its attribute settings and adds a history
 * list.
 */
using System;
using System.Collections.Generic;
using Azure.Search.Documents.Indexes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Metrics;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

public class TicketIndex
{
	/// <summary>
	/// Id is the document key, and the search service requires keys to be strings. Documents
	/// written with the same Id address one index entry. Sorting on Id is textual, so "10" comes
	/// before "9".
	/// </summary>
	[SearchableField(IsKey = true, IsFilterable = true, IsSortable = true)]
	public string Id { get; set; }

	[SearchableField]
	public string Summary { get; set; }

	/// <summary>
	/// A SearchableField that is also filterable, sortable or facetable keeps its whole value for
	/// those operations, while full-text queries match analyzed words. A filter such as RecordType
	/// eq 'X' therefore needs the exact stored text, with matching case.
	/// </summary>
	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string RecordType { get; set; }

	/// <summary>
	/// Board and the other reference-typed properties below are objects rather than strings. What
	/// they contribute to the index depends on the fields declared in their own classes.
	/// </summary>
	[SearchableField]
	public ConnectWiseRefIdIdentifier Board { get; set; }

	[SearchableField]
	public ConnectWiseRefIdIdentifier Status { get; set; }

	[SearchableField]
	public ConnectWiseRef WorkRole { get; set; }

	[SearchableField]
	public ConnectWiseRef WorkType { get; set; }

	[SearchableField]
	public ConnectWiseRefNameIdentifier Company { get; set; }

	[SearchableField]
	public ConnectWiseRef Site { get; set; }

	/// <summary>
	/// SiteName and the address lines copy site data into flat strings that can be filtered on
	/// exact value. Of the address fields, only City, StateIdentifier and Zip are also sortable and
	/// facetable.
	/// </summary>
	[SearchableField(IsFilterable = true)]
	public string SiteName { get; set; }

	[SearchableField(IsFilterable = true)]
	public string AddressLine1 { get; set; }

	[SearchableField(IsFilterable = true)]
	public string AddressLine2 { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string City { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string StateIdentifier { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string Zip { get; set; }

	[SearchableField]
	public ConnectWiseRefNameIdentifier Country { get; set; }

	[SearchableField]
	public ConnectWiseRef Contact { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true)]
	public string ContactName { get; set; }

	/// <summary>
	/// Phone number and extension are strings, so leading zeros and punctuation are kept as stored.
	/// A filter must give the same exact text to match.
	/// </summary>
	[SearchableField(IsFilterable = true)]
	public string ContactPhoneNumber { get; set; }

	[SearchableField(IsFilterable = true)]
	public string ContactPhoneExtension { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true)]
	public string ContactEmailAddress { get; set; }

	[SearchableField]
	public ConnectWiseRef Type { get; set; }

	[SearchableField]
	public ConnectWiseRef SubType { get; set; }

	[SearchableField]
	public ConnectWiseRef Item { get; set; }

	[SearchableField]
	public ConnectWiseRef Team { get; set; }

	[SearchableField]
	public ConnectWiseRefNameIdentifier Owner { get; set; }

	[SearchableField]
	public PriorityIndex Priority { get; set; }

	[SearchableField]
	public ConnectWiseRef ServiceLocation { get; set; }

	[SearchableField]
	public ConnectWiseRef Source { get; set; }

	/// <summary>
	/// RequiredDate and the other date properties below are strings, so sorts and range filters
	/// compare text. They follow time order only when every value uses one fixed-width,
	/// most-significant-first format such as ISO 8601.
	/// </summary>
	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string RequiredDate { get; set; }

	/// <summary>
	/// Nullable numbers and flags leave the field empty when null. A filter such as BudgetHours gt
	/// 0 does not match a document whose value is empty.
	/// </summary>
	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? BudgetHours { get; set; }

	[SearchableField]
	public ConnectWiseRef Opportunity { get; set; }

	[SearchableField]
	public AgreementIndex Agreement { get; set; }

	/// <summary>
	/// Severity and Impact are simple string fields. They can be filtered, sorted and faceted on
	/// exact value, but full-text search text never matches them.
	/// </summary>
	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string Severity { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string Impact { get; set; }

	/// <summary>
	/// ExternalXRef supports only exact-match filters. PoNumber can also be sorted, textually.
	/// </summary>
	[SimpleField(IsFilterable = true)]
	public string ExternalXRef { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true)]
	public string PoNumber { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? KnowledgeBaseCategoryId { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? KnowledgeBaseSubCategoryId { get; set; }

	/// <summary>
	/// Faceting a nullable bool gives counts for true and false; documents with an empty value are
	/// counted in neither.
	/// </summary>
	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? AllowAllClientsPortalView { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? CustomerUpdatedFlag { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? AutomaticEmailContactFlag { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? AutomaticEmailResourceFlag { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? AutomaticEmailCcFlag { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string AutomaticEmailCc { get; set; }

	/// <summary>
	/// InitialDescription and InitialResolution carry no filter, sort or facet flags, so they can
	/// be reached only through search text.
	/// </summary>
	[SearchableField]
	public string InitialDescription { get; set; }

	[SearchableField]
	public string InitialResolution { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string InitialDescriptionFrom { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string ContactEmailLookup { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? ProcessNotifications { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? SkipCallback { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string ClosedDate { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string ClosedBy { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? ClosedFlag { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? ActualHours { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? Approved { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string SubDateAccepted { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string DateResolved { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string DateResplan { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string DateResponded { get; set; }

	/// <summary>
	/// These minute counts are whole numbers. Facets on them can be requested as value counts or as
	/// numeric intervals.
	/// </summary>
	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? ResolveMinutes { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? ResPlanMinutes { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? RespondMinutes { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? IsInSla { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? KnowledgeBaseLinkId { get; set; }

	/// <summary>
	/// Resources is one string, not a collection. Filters and facets therefore treat the whole
	/// stored text as a single value.
	/// </summary>
	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string Resources { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? ParentTicketId { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? HasChildTicket { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? HasMergedChildTicketFlag { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string KnowledgeBaseLinkType { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string BillTime { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string BillExpenses { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string BillProducts { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string PredecessorType { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? PredecessorId { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? PredecessorClosedFlag { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? LagDays { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? LagNonworkingDaysFlag { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string EstimatedStartDate { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? Duration { get; set; }

	[SearchableField]
	public ConnectWiseRef Location { get; set; }

	[SearchableField]
	public ConnectWiseRefNameIdentifier Department { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string MobileGuid { get; set; }

	[SearchableField]
	public ConnectWiseRef Sla { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string SlaStatus { get; set; }

	[SearchableField]
	public ConnectWiseRef Currency { get; set; }

	/// <summary>
	/// MergedParentTicket nests a TicketReferenceIndex, whose Id is an int? while this class's own
	/// Id is a string. Comparing the two needs a conversion, for example 42 to "42".
	/// </summary>
	[SearchableField]
	public TicketReferenceIndex MergedParentTicket { get; set; }

	/// <summary>
	/// Collection fields cannot be sortable in the search service, so only filter and facet are
	/// set. Filters test members with a lambda, for example IntegratorTags/any(t: t eq 'tag').
	/// </summary>
	[SearchableField(IsFilterable = true, IsFacetable = true)]
	public ICollection<string> IntegratorTags { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? RequestForChangeFlag { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string EscalationStartDateUtc { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? EscalationLevel { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? MinutesBeforeWaiting { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? RespondedSkippedMinutes { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? ResplanSkippedMinutes { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? RespondedHours { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string RespondedBy { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? ResplanHours { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string ResplanBy { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? ResolutionHours { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string ResolvedBy { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public int? MinutesWaiting { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string LastUpdated { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string UpdatedBy { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string DateEntered { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string EnteredBy { get; set; }

	[SearchableField]
	public string InitialInternalAnalysis { get; set; }

	/// <summary>
	/// Estimated costs and revenues are doubles. Sums such as cost against revenue are not stored
	/// and must be computed by the reader.
	/// </summary>
	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? EstimatedExpenseCost { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? EstimatedExpenseRevenue { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? EstimatedProductCost { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? EstimatedProductRevenue { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? EstimatedTimeCost { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? EstimatedTimeRevenue { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string BillingMethod { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? BillingAmount { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? HourlyRate { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string SubBillingMethod { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? SubBillingAmount { get; set; }

	/// <summary>
	/// Resolution and the note, task, time and schedule text properties that follow are searchable
	/// only. They can be matched by words but not filtered, sorted or faceted.
	/// </summary>
	[SearchableField]
	public string Resolution { get; set; }

	[SearchableField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public string PlanTemplateName { get; set; }

	[SearchableField]
	public string InternalNotesText { get; set; }

	[SearchableField]
	public string PlanNotesText { get; set; }

	[SearchableField]
	public string PublicNotesText { get; set; }

	[SearchableField]
	public string TasksText { get; set; }

	[SearchableField]
	public string TimesText { get; set; }

	[SearchableField]
	public string TimesInternalText { get; set; }

	[SearchableField]
	public string SchedulesText { get; set; }

	/// <summary>
	/// IsDocumentVectorized can be filtered and sorted but has no facet counts.
	/// </summary>
	[SimpleField(IsFilterable = true, IsSortable = true)]
	public bool? IsDocumentVectorized { get; set; }

	/// <summary>
	/// The SLA scores are nullable doubles, so a document with no score stays empty and drops out
	/// of range filters.
	/// </summary>
	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? SlaScoreRespond { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? SlaScorePlan { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? SlaScoreResolved { get; set; }

	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public double? SlaScore { get; set; }

	/// <summary>
	/// Declared as a simple field because it is a bool; full-text search applies only to strings.
	/// </summary>
	[SimpleField(IsFilterable = true, IsSortable = true, IsFacetable = true)]
	public bool? TelrivanSkipAfterHours { get; set; }

	/// <summary>
	/// MergedChildTicketsIds holds ids as strings in a collection, unlike the int? Id inside
	/// MergedParentTicket. Filters on it use any, as with IntegratorTags.
	/// </summary>
	[SearchableField(IsFilterable = true, IsFacetable = true)]
	public ICollection<string> MergedChildTicketsIds { get; set; }

	/// <summary>
	/// Metrics and the arrays below carry no field attributes, so none of these properties has
	/// searchable, filterable, sortable or facetable flags of its own.
	/// </summary>
	public TicketMetricsIndex Metrics { get; set; }

	/// <summary>
	/// Each array starts as an empty array, so code reading a new instance sees zero elements
	/// rather than null, unless a caller assigns null.
	/// </summary>
	public ServiceNoteIndex[] InternalNotes { get; set; } = Array.Empty<ServiceNoteIndex>();

	public ServiceNoteIndex[] PlanNotes { get; set; } = Array.Empty<ServiceNoteIndex>();

	public ServiceNoteIndex[] PublicNotes { get; set; } = Array.Empty<ServiceNoteIndex>();

	public TimeEntryIndex[] Times { get; set; } = Array.Empty<TimeEntryIndex>();

	public TaskIndex[] Tasks { get; set; } = Array.Empty<TaskIndex>();

	public ScheduleEntryIndex[] Schedules { get; set; } = Array.Empty<ScheduleEntryIndex>();

	/// <summary>
	/// The collection expression makes this a new empty List&lt;float&gt; for each instance, so
	/// adding values to one ticket never affects another.
	/// </summary>
	public List<float> CoreInfoEmbedding { get; set; } = [];

	public SkillScoreIndex[] SkillScores { get; set; } = Array.Empty<SkillScoreIndex>();

	/// <summary>Not copied to TicketIndexWithHistory (EsMapper ignores it).</summary>
	public bool? Locked { get; set; }

	/// <summary>
	/// CoreInfo and SlaScoreKey are plain strings with no field attributes.
	/// </summary>
	public string CoreInfo { get; set; }

	public string SlaScoreKey { get; set; }
}

/// <summary>
/// Extends TicketIndex with a History list and inherits every property and attribute setting
/// unchanged.
/// </summary>
public class TicketIndexWithHistory : TicketIndex
{
	/// <summary>
	/// History starts as a new empty list per instance, so appending needs no null check.
	/// </summary>
	public List<HistoryItemField> History { get; set; } = [];
}
