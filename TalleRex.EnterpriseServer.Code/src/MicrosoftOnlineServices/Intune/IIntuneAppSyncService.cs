/*
 * Declares one asynchronous entry point that syncs Intune apps for an organization. It takes a
 * skipNotChangedApps flag, the O365 settings, the proxy and a blob connection string.
 */
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune
{
    public interface IIntuneAppSyncService
    {
        Task SyncIntuneAppsForOrg(
            int orgItemId,
            bool skipNotChangedApps,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos,
            string blobConnectionString);
    }
}
