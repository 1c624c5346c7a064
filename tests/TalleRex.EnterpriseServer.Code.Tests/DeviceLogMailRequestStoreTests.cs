using System;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.Exceptions;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // Both rules are checked before the database is reached, so no context factory is needed.
    public class DeviceLogMailRequestStoreTests
    {
        [Fact]
        public void OpenRefusesAMissingOrOverlongAddress()
        {
            var store = new DeviceLogMailRequestStore(null);

            Assert.Throws<BasePanelException>(() => store.Open(1, 2, "   ", DateTime.UtcNow));
            Assert.Throws<BasePanelException>(() => store.Open(1, 2, new string('a', 310) + "@example.org", DateTime.UtcNow));
        }

        [Fact]
        public void CheckAttachmentAcceptsOnlyAZipWithinTheLimit()
        {
            DeviceLogMailRequestStore.CheckAttachment(new byte[] { 0x50, 0x4B, 0x03, 0x04, 0 });

            Assert.Throws<BasePanelException>(() => DeviceLogMailRequestStore.CheckAttachment(new byte[] { 0x50, 0x4B, 0x05, 0x06 }));
            var big = new byte[DeviceLogMailRequestStore.MaxAttachmentBytes + 1];
            big[0] = 0x50; big[1] = 0x4B; big[2] = 0x03; big[3] = 0x04;
            Assert.Throws<BasePanelException>(() => DeviceLogMailRequestStore.CheckAttachment(big));
        }
    }
}
