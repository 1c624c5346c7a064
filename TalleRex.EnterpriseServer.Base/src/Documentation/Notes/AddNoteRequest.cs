/*
 * Request data for adding a note: text, privacy, audit fields, an AI-use flag, access items and
 * tags. Tags starts as an empty array, while AccessItems starts as null.
 */
using System;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Base.Documentation.Notes;

[Serializable]
public class AddNoteRequest
{
    public string Note { get; set; }
    public bool IsPrivate { get; set; }
    public int UserId { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime UpdatedDate { get; set; }
    public int CreatedBy { get; set; }
    public int UpdatedBy { get; set; }
    public bool UseInAIDecisionMaking { get; set; }
    public AccessItem[] AccessItems { get; set; }
    public TagItemModel[] Tags { get; set; } = [];
}
