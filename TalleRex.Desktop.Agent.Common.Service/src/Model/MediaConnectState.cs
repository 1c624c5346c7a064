namespace TalleRex.Desktop.Agent.Common.Service.Model
{
    /// <summary>
    /// MSFT_NetAdapter.MediaConnectState values.
    /// </summary>
    public enum MediaConnectState
    {
        Unknown = 0,
        Connected = 1,
        Disconnected = 2
    }
}
