/*
 * A flat note-with-tag row that puts note fields next to tag fields such as tag type, tag type id
 * and tagged item id. Id, IsPrivate, UserId and the tag fields are nullable, so a row can carry no
 * tag and leave them null.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Notes;

public class NoteTag
{
    public int? Id { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime UpdatedDate { get; set; }
    public bool? IsPrivate { get; set; }
    public string Note { get; set; }
    public int? UserId { get; set; }
    public int? TagItemId { get; set; }
    public int? TagItemTypeInt { get; set; }
    public int? TagTypeInt { get; set; }
    public int? TagTypeId { get; set; }
    public string UserName { get; set; }
    public long? TaggedItemId { get; set; }
    public string TagTypeName { get; set; }
    public int CreatedBy { get; set; }
    public int UpdatedBy { get; set; }
    public bool UseInAIDecisionMaking { get; set; }
}
