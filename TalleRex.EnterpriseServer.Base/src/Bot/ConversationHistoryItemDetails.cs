using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// One exchange with the chat assistant as the history service returns it (read case-insensitively
    /// from its JSON). UsedPrompts holds the prompts as a JSON-encoded string.
    /// </summary>
    public class ConversationHistoryItemDetails
    {
        public string AadObjectId { get; set; }
        public string UserMessage { get; set; }
        public string BotMessage { get; set; }
        public List<string> Exceptions { get; set; }
        public string UsedPrompts { get; set; }
        public int TotalPromptTokens { get; set; }
        public int TotalCompletionTokens { get; set; }
        public DateTime? DateTime { get; set; }
        public List<PromptUsageInfo> PromptUsageInfos { get; set; }
    }
}
