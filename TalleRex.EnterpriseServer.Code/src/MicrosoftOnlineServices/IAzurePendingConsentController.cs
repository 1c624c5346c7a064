/*
 * Declares one call that runs a consent scan. Its organization and schedule ids both default to 0.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IAzurePendingConsentController
    {
        void RunConsentScan(int organizationItemId = 0, int scheduleId = 0);
    }
}
