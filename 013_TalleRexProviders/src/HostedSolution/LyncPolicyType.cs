// Declared by no folder; the members are the two the tree names (019's GetSkypeOnlinePolicyList
// switches on them; 001, 021, 023, 036 and 044 hand the value on as a route value).
namespace TalleRex.Providers.HostedSolution
{
    public enum LyncPolicyType
    {
        Telephony,
        Voice
    }
}
