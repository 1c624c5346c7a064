/*
 * A stored note implementing IAccess, with its text, owner, privacy, creator and updater ids and
 * names, access status, an AI-use flag and tags.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Base.Documentation.Notes;

public class Note : IAccess
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public string UserName { get; set; }
    public string NoteText { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime UpdatedDate { get; set; }
    public bool IsPrivate { get; set; }
    public int CreatedBy { get; set; }
    public string CreatedByUsername { get; set; }
    public int UpdatedBy { get; set; }
    public string UpdatedByUsername { get; set; }
    public AccessStatus Access { get; set; }
    public bool UseInAIDecisionMaking { get; set; }

    /// <summary>
    /// This list has no initializer and is null until assigned, unlike AddNoteRequest.Tags.
    /// </summary>
    public List<TaggedItem> TagItemModels { get; set; }
}
