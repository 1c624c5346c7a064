/*
 * Contract to run the watchlist upload task under a parent package id.
 */
namespace TalleRex.EnterpriseServer.Code.Azure
{
    public interface IAzureUploadSentinelWatchlistsTaskLogic
    {
        void Run(int parentPackageId);
    }
}
