/*
 * Reports password reset policy: its enabled status and the selected group as both a
 * UserAdInfoModel and an ExchangeAccount.
 */
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EsPasswordResetPolicyModel
    {
        public PasswordResetPoliciesEnabledStatus EnabledStatus { get; set; }
        public UserAdInfoModel SelectedGroup { get; set; }
        public ExchangeAccount SelectedGroupAccount { get; set; }
    }
}
