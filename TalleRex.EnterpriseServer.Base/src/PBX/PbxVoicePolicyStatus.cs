/*
 * Voice policy check outcome: Missing is 0, the default, through Unreachable at 3.
 */
namespace TalleRex.EnterpriseServer.Base.PBX
{
    public enum PbxVoicePolicyStatus
    {
        Missing = 0,
        Present = 1,
        Misconfigured = 2,
        Unreachable = 3,
    }
}
