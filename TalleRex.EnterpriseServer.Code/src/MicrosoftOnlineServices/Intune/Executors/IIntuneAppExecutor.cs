/*
 * Declares per-app work against an OrgContext. It exposes app info and its stored config, updates
 * version and URL, creates an app in Azure returning a Guid, updates it returning a string, and
 * reports through RequireExtraUpdate.
 */
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Configs;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors
{
    public interface IIntuneAppExecutor
    {
        IntuneAppInfo AppInfo { get; }
        IIntuneAppConfig DbConfig { get; }

        Task<bool> UpdateAppVersionAndUrl(OrgContext orgContext);
        Task<global::System.Guid> CreateAppInAzure(OrgContext orgContext);
        Task<string> UpdateAppInAzure(OrgContext orgContext);
        bool RequireExtraUpdate(OrgContext orgContext);
    }
}
