// 019's GetSkypeOnlinePolicyList switches on the policy type; 001, 021, 023, 036 and 044 hand the value on as a
// route value.
namespace TalleRex.Providers.HostedSolution
{
    public enum LyncPolicyType
    {
        Telephony,
        Voice
    }
}
