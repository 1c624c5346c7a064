namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// Request body for adding a note to a ticket. The three Mark flags are separate booleans, so
    /// one note can set more than one.
    /// </summary>
    public class ConnectWiseApiAddTicketNoteModel
    {
        /// <summary>
        /// ConnectWise ticket id.
        /// </summary>
        public int TicketId { get; set; }

        /// <summary>
        /// Note text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Mark note as a discussion. Defaults to false.
        /// </summary>
        public bool MarkAsDiscussion { get; set; }

        /// <summary>
        /// Mark note as internal. Defaults to false.
        /// </summary>
        public bool MarkAsInternal { get; set; }

        /// <summary>
        /// Mark note as a resolution. Defaults to false.
        /// </summary>
        public bool MarkAsResolution { get; set; }

        /// <summary>
        /// Optional contact id.
        /// </summary>
        public int? ContactId { get; set; }

        /// <summary>
        /// Notify the contact that the note was added. Defaults to false.
        /// </summary>
        public bool EmailContact { get; set; }
    }
}
