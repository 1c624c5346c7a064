/*
 * Cloud update readiness, from NotEvaluated 0 (the default) up to ReadyForWufbAndAutopatch 3.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum CloudUpdateReadiness
    {
        NotEvaluated = 0,
        NotReady = 1,
        ReadyForWufb = 2,
        ReadyForWufbAndAutopatch = 3
    }
}
