using System;

namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// A customer documentation note flagged for use in AI decisions, read by column name from the
    /// data reader (BotController.GetAIFlaggedNotesByCustomerId).
    /// </summary>
    public class AIFlaggedNote
    {
        public int Id { get; set; }
        public string NoteText { get; set; }
        public DateTime UpdatedDate { get; set; }
    }
}
