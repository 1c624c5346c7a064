/*
 * Describes the search-index document for a ConnectWise schedule entry, using Azure AI Search
 * field attributes. SimpleField marks exact values that can be filtered and faceted, and
 * SearchableField marks values analyzed for full-text queries. The file also holds
 * ScheduleEntryReferenceIndex, the slim schedule reference that TaskIndex embeds.
 */
using Azure.Search.Documents.Indexes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;
using System;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
    /// <summary>
    /// These document fields are added to those inherited from ConnectWiseDateEntered. Id is a
    /// filterable and facetable integer and is not text-searchable.
    /// </summary>
    public class ScheduleEntryIndex : ConnectWiseDateEntered
    {
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public int Id { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string Name { get; set; }
        [SearchableField()]
        public ConnectWiseRefNameIdentifier Member { get; set; }
        [SearchableField()]
        public ConnectWiseRef Where { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string DateStart { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string DateEnd { get; set; }
        [SearchableField()]
        public ConnectWiseRef Reminder { get; set; }
        [SearchableField()]
        public ConnectWiseRef Status { get; set; }
        [SearchableField()]
        public ConnectWiseRefIdentifier Type { get; set; }
        [SearchableField()]
        public ConnectWiseRefIdentifier Span { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? DoneFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? AcknowledgedFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? OwnerFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? MeetingFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? AllowScheduleConflictsFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? AddMemberToProjectFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public int? ProjectRoleId { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public string MobileGuid { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string AcknowledgedDate { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string CloseDate { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public double? Hours { get; set; }
        // Members of the API's schedule entry that the index does not fill (EsMapper leaves them unset).
        public int? Occurrences { get; set; }
        public ConnectWiseRef Parent { get; set; }
        public ConnectWiseRef Activity { get; set; }
        public ConnectWiseRef CompletedBy { get; set; }
        public ConnectWiseRef Ticket { get; set; }
        public bool? EmailReminderFlag { get; set; }
    }

    /// <summary>
    /// This trimmed schedule reference is embedded as TaskIndex.Schedule. Only its Description is
    /// indexed, as searchable text.
    /// </summary>
    public class ScheduleEntryReferenceIndex
    {
        [SearchableField]
        public string Description { get; set; }
    }
}
