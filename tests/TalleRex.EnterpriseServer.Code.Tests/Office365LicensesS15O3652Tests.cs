using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class Office365LicensesS15O3652Tests
    {
        [Fact]
        public void BusinessErrorCodeIsReadAsNumberOrNull()
        {
            Assert.Equal(800082, PartnerCenterErrorCodes.FromBusinessErrorCode("800082"));
            Assert.Null(PartnerCenterErrorCodes.FromBusinessErrorCode("SubscriptionNotReady"));
            Assert.Null(PartnerCenterErrorCodes.FromBusinessErrorCode(null));
        }

        [Fact]
        public void OnlyTransientCodesAreRetryable()
        {
            Assert.True(PartnerCenterErrorCodes.IsRetryable(800082));
            Assert.True(PartnerCenterErrorCodes.IsRetryable(900278));
            Assert.False(PartnerCenterErrorCodes.IsRetryable(900257));
            Assert.False(PartnerCenterErrorCodes.IsRetryable(null));
        }
    }
}
