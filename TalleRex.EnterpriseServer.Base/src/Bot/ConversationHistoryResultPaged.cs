using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// One page of the chat assistant's history as the history service returns it.
    /// </summary>
    public class ConversationHistoryResultPaged
    {
        public List<ConversationHistoryItemDetails> Items { get; set; }
    }
}
