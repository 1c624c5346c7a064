/*
 * Declares one asynchronous factory that builds an OrgContext from an organization item id, O365
 * settings, the proxy and a skipNotChangedApps flag. These are the same inputs as
 * IIntuneAppSyncService.SyncIntuneAppsForOrg, less the blob connection string.
 */
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune
{
    public interface IOrgContextFactory
    {
        Task<OrgContext> CreateOrgContext(
            int orgItemId,
            TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings,
            TalleRex.Core.Server.Client.MicrosoftOnlineServicesProxy mos,
            bool skipNotChangedApps);
    }
}
