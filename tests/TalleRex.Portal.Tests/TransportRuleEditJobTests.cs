using System.Collections.Generic;
using Xunit;
using BaseModels = TalleRex.Providers.Base.HostedSolution;
using HostedModels = TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.Tests
{
    /// <summary>
    /// The transport rule editor works on the 013 HostedSolution copy its account/property controls hold; the proxy
    /// carries the Base copy. The rule goes both ways with its account lists, property parameters and enums kept.
    /// </summary>
    public class TransportRuleEditJobTests
    {
        [Fact]
        public void ServedRuleReachesTheEditorsModelAndGoesBackUnchanged()
        {
            var served = new BaseModels.ExchangeTransportRule
            {
                Name = "Block outside",
                Priority = 2,
                ApplyIfFromScope = BaseModels.ExchangeTransportRuleFromScopeEnum.NotInOrganization,
                ApplyIfFrom = new List<BaseModels.ExchangeAccount> { new BaseModels.ExchangeAccount { AccountId = 7, PrimaryEmailAddress = "ann@contoso.test" } },
                ApplyIfSenderADAttributeContainsWords = new List<BaseModels.ExchangeTransportRulePropertyParameter> { new BaseModels.ExchangeTransportRulePropertyParameter { Name = "Department", Value = "Sales" } },
                SetAuditSeverity = BaseModels.ExchangeTransportRuleSetAuditSeverityEnum.High
            };

            var edited = ProviderModelConvert.To<HostedModels.ExchangeTransportRule>(served);

            Assert.Equal("Block outside", edited.Name);
            Assert.Equal(HostedModels.ExchangeTransportRuleFromScopeEnum.NotInOrganization, edited.ApplyIfFromScope);
            Assert.Equal("ann@contoso.test", Assert.Single(edited.ApplyIfFrom).PrimaryEmailAddress);
            Assert.Equal("Sales", Assert.Single(edited.ApplyIfSenderADAttributeContainsWords).Value);
            Assert.Equal(HostedModels.ExchangeTransportRuleSetAuditSeverityEnum.High, edited.SetAuditSeverity);

            var back = ProviderModelConvert.To<BaseModels.ExchangeTransportRule>(edited);
            Assert.Equal(7, Assert.Single(back.ApplyIfFrom).AccountId);
            Assert.Equal(2, back.Priority);
            Assert.Null(ProviderModelConvert.To<HostedModels.ExchangeTransportRule>(null));
        }
    }
}
