/*
 * Declares one factory method that turns an IntuneAppsEntity row into an IIntuneAppExecutor.
 */
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune
{
    public interface IIntuneAppExecutorFactory
    {
        IIntuneAppExecutor Create(IntuneAppsEntity intuneApp);
    }
}
