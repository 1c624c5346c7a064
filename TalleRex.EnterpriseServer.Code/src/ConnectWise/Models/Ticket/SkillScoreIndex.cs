/*
 * Holds one member's score. The numeric score and the selection flag can be filtered and faceted
 * exactly, while the member identifier and the reason are searchable text.
 */
using Azure.Search.Documents.Indexes;
using System;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
    public class SkillScoreIndex
    {
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public double? SkillScore { get; set; }
        [SearchableField(IsFilterable = true, IsFacetable = true)]
        public string SkillScoreMemberIdentifier { get; set; }
        [SearchableField()]
        public string SkillScoreReason { get; set; }
        [SimpleField(IsFilterable = true, IsFacetable = true)]
        public bool? IsSelected { get; set; }
        /// <summary>
        /// ScoredDate is a real DateTimeOffset, so it can be range-filtered as a date, but it is
        /// not facetable.
        /// </summary>
        [SimpleField(IsFilterable = true)]
        public DateTimeOffset? ScoredDate { get; set; }
    }

}
