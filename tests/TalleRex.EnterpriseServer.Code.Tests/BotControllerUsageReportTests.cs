using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Code.Bot;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The bot history report's token columns (BotController.GetBotHistory writes FormatUsageInfo of each item's
    // PromptUsageInfos once for the prompt and once for the completion tokens).
    public class BotControllerUsageReportTests
    {
        [Fact]
        public void FormatUsageInfo_WritesOneLinePerFunctionWithThePromptOrCompletionTokens()
        {
            var item = new ConversationHistoryItemDetails
            {
                PromptUsageInfos = new List<PromptUsageInfo>
                {
                    new PromptUsageInfo { FunctionName = "Search", CompletionsUsage = new PromptUsageInfo.TokenUsage { PromptTokens = 120, CompletionTokens = 30 } },
                    new PromptUsageInfo { FunctionName = "Summarise", CompletionsUsage = new PromptUsageInfo.TokenUsage { PromptTokens = 45, CompletionTokens = 12 } },
                }
            };

            Assert.Equal("Search: 120\nSummarise: 45", BotController.FormatUsageInfo(item.PromptUsageInfos, true).Replace("\r\n", "\n"));
            Assert.Equal("Search: 30\nSummarise: 12", BotController.FormatUsageInfo(item.PromptUsageInfos, false).Replace("\r\n", "\n"));
            Assert.Equal("No Usage Info", BotController.FormatUsageInfo(new ConversationHistoryItemDetails().PromptUsageInfos, true));
        }
    }
}
