/*
 * Pairs one action from each sync-action enum; a new instance leaves both at None.
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    public class IntuneAppsSyncArg
    {

        public IntuneAppsSyncTaskAutopilotAction AutopilotAct { get; set; }
        public IntuneAppsSyncTaskPureviewInfoProtectionAction PureviewInfoProtectionAct { get; set; }

    }
}
