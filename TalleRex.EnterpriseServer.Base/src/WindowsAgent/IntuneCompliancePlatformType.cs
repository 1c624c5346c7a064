/*
 * Compliance platform filter; All is -1, so Windows (0) is the default.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum IntuneCompliancePlatformType
    {
        All = -1,
        Windows = 0,
        MacOS = 1,
        iOS = 2,
        Android = 3
    }
}
