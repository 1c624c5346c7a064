namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    /// <summary>
    /// Command to reset AIP.
    /// </summary>
    public class ResetAipSettingsCommand
    {

    }
}
