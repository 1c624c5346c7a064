namespace TalleRex.EnterpriseServer.Base.Bot;

/// <summary>
/// The tokens one bot function used for a prompt (BotController.FormatUsageInfo prints one line per entry).
/// </summary>
public class PromptUsageInfo
{
    public string FunctionName { get; set; }
    public TokenUsage CompletionsUsage { get; set; }

    public class TokenUsage
    {
        public int PromptTokens { get; set; }
        public int CompletionTokens { get; set; }
    }
}
