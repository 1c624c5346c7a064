/*
 * Two-value enum: Pending has the underlying value 0 and Running has 1.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public enum PstEDiscoverySearchStatus
    {
        Pending,
        Running
    }
}
