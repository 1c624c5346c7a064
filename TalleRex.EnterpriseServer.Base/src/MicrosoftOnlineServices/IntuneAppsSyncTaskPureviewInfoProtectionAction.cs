/*
 * Same choices as the Autopilot actions minus DeleteAndDisable; unset fields hold None.
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    public enum  IntuneAppsSyncTaskPureviewInfoProtectionAction
    {
        None,
        Refresh,
        DeleteThenCreate,
        Delete
    }
}
