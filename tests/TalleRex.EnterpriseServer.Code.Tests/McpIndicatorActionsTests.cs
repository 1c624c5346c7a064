using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.Bot;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class McpIndicatorActionsTests
    {
        [Fact]
        public void McpIndicatorOnlyActions_AreStoredTrimmedWithoutBlanksOrDuplicates_AndReadBackAsDefaultsWhenUnreadable()
        {
            var json = McpServersController.SerializeIndicatorOnlyActions(new List<string> { " send ", "", "Send", "post" });
            Assert.Equal(new List<string> { "send", "post" }, McpServersController.ParseIndicatorOnlyActions(json));
            Assert.Throws<ArgumentException>(() => McpServersController.SerializeIndicatorOnlyActions(new List<string> { "send mail" }));
            Assert.Equal(McpIndicatorOnlyActions.Defaults(), McpServersController.ParseIndicatorOnlyActions("{not json"));
        }

    }
}
