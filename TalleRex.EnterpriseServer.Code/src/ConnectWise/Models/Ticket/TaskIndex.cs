/*
 * Describes a ticket task as a search document built on ConnectWiseLastUpdated. Its notes,
 * resolution, child schedule action and summary are searchable text, while its id, closed state,
 * priority and child ticket id are exact filter and facet values.
 */
using Azure.Search.Documents.Indexes;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
    public class TaskIndex : ConnectWiseLastUpdated
    {
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public int Id { get; set; }
        [SearchableField()]
        public string Notes { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? ClosedFlag { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public int? Priority { get; set; }
        /// <summary>
        /// Schedule embeds the slim ScheduleEntryReferenceIndex, which carries only a Description,
        /// not a full ScheduleEntryIndex.
        /// </summary>
        [SearchableField()]
        public ScheduleEntryReferenceIndex Schedule { get; set; }
        [SearchableField()]
        public ConnectWiseRef Code { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string Resolution { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string ChildScheduleAction { get; set; }
        /// <summary>
        /// ChildTicketId is nullable, so a task with no value stays null and matches no equality
        /// filter on a number.
        /// </summary>
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public int? ChildTicketId { get; set; }
        [SearchableField()]
        public string Summary { get; set; }
    }
}
