// TalleRex.Providers.MicrosoftOnline's GetSkypeOnlinePolicyList switches on the policy type; TalleRex.CoreEsToServerProxy, TalleRex.EnterpriseServer.Client, TalleRex.EnterpriseServer, TalleRex.EnterpriseServer.WebServices and TalleRex.Server hand the value on as a
// route value.
namespace TalleRex.Providers.HostedSolution
{
    public enum LyncPolicyType
    {
        Telephony,
        Voice
    }
}
