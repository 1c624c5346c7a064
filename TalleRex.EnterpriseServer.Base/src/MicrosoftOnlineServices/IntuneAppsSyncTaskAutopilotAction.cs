/*
 * Sync action choices; None is zero, so an unset field holds it.
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    public enum  IntuneAppsSyncTaskAutopilotAction
    {
        None,
        Refresh,
        DeleteThenCreate,
        Delete,
        DeleteAndDisable
    }
}
