using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class MicrosoftOnlineProxyErrorTests
    {
        [Fact]
        public void ShortenedProxyErrorKeepsOnlyTheMessage()
        {
            // The Entra ID user sync reports an agent error without its stack trace, "Error:" prefix or trailing dots.
            Assert.Equal("Mailbox 'ann@contoso.com' was not found",
                MicrosoftOnlineServicesController.ShortenErrorText("Error: Mailbox 'ann@contoso.com'   was not found..\n   at Agent.Sync.Run()\n   at Agent.Main()"));
            Assert.Equal("Request failed",
                MicrosoftOnlineServicesController.ShortenErrorText("Request failed\nSystem.InvalidOperationException: Sequence contains no elements"));
            Assert.Null(MicrosoftOnlineServicesController.ShortenErrorText("Error: ..."));
            Assert.True(MicrosoftOnlineServicesController.HasProxyErrorDetails("boom\n   at Agent.Main()"));
            Assert.False(MicrosoftOnlineServicesController.HasProxyErrorDetails("Mailbox not found"));
        }
    }
}
