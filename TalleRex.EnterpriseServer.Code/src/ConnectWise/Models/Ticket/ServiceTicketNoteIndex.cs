/*
 * Defines the search-index document for a note on a service ticket. SimpleField covers Id and the
 * flags used in exact filters and facets, and SearchableField covers text and string-typed times.
 * The Ticket property embeds a TicketReferenceIndex inside the same document.
 */
using Azure.Search.Documents.Indexes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
    public class ServiceTicketNoteIndex : ConnectWiseDateEntered
    {
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public int Id { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string NoteType { get; set; }
        /// <summary>
        /// The parent ticket is held as a nested TicketReferenceIndex rather than a bare id, so its
        /// indexed details travel with each note.
        /// </summary>
        [SearchableField()]
        public TicketReferenceIndex Ticket { get; set; }
        [SearchableField()]
        public string Text { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? IsMarkdownFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? DetailDescriptionFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? InternalAnalysisFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? ResolutionFlag { get; set; }
        /// <summary>
        /// TimeStart and TimeEnd are strings, filterable and facetable on their stored text rather
        /// than as dates.
        /// </summary>
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string TimeStart { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string TimeEnd { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? BundledFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? MergedFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? IssueFlag { get; set; }
        /// <summary>
        /// OriginalAuthor is a plain string, kept apart from the Member and Contact references
        /// below.
        /// </summary>
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string OriginalAuthor { get; set; }
        [SearchableField()]
        public ConnectWiseRefNameIdentifier Member { get; set; }
        [SearchableField()]
        public ConnectWiseRef Contact { get; set; }
    }
}
