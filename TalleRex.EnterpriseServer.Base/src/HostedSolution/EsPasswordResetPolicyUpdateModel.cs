/*
 * Carries a password reset policy update: like EsPasswordResetPolicyModel, but the group comes
 * only as an ExchangeAccount.
 */
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EsPasswordResetPolicyUpdateModel
    {
        public PasswordResetPoliciesEnabledStatus EnabledStatus { get; set; }
        public ExchangeAccount SelectedGroupAccount { get; set; }
    }
}
