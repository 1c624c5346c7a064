/*
 * Shapes a ConnectWise service note as a search document. The note Text, member, contact, creation
 * date and creator are searchable, while Id and the nullable flags are exact values for filters
 * and facets.
 */
using Azure.Search.Documents.Indexes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
    public class ServiceNoteIndex : ConnectWiseDateEntered
    {
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public int Id { get; set; }
        [SearchableField()]
        public string Text { get; set; }
        /// <summary>
        /// These flags are nullable and stay null when unset, so a filter on false skips those
        /// notes.
        /// </summary>
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? DetailDescriptionFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? InternalAnalysisFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? ResolutionFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? IssueFlag { get; set; }
        [SearchableField()]
        public ConnectWiseRefNameIdentifier Member { get; set; }
        [SearchableField()]
        public ConnectWiseRef Contact { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? CustomerUpdatedFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? ProcessNotifications { get; set; }
        /// <summary>
        /// DateCreated is a string, so filtering and faceting act on its text rather than on a date
        /// type.
        /// </summary>
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string DateCreated { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string CreatedBy { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? InternalFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? ExternalFlag { get; set; }
        /// <summary>
        /// NoteType has no field attribute, unlike the same property on ServiceTicketNoteIndex, so
        /// it is not marked searchable, filterable or facetable.
        /// </summary>
        public string NoteType { get; set; }
    }
}
