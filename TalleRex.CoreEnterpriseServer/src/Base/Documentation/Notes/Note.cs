/*
 * A note record with its text, owner, privacy flag, creation and update stamps with the user ids
 * behind them, and its attached tagged items.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Notes
{
    public class Note
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string NoteText { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public bool IsPrivate { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        /// <summary>
        /// Uses the TaggedItems.TaggedItem type, whose Id is a 64-bit integer.
        /// </summary>
        public List<TaggedItems.TaggedItem> TagItemModels { get; set; }
    }
}
