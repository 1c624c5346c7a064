/*
 * Two site zones: Intranet is 0, and Trusted, left implicit, is 1.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{

    public enum TrustedSiteZone
    {
        Intranet = 0,
        Trusted
    }
}
