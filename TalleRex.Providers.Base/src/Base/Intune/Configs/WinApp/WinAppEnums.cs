namespace TalleRex.Providers.Base.Intune.Configs.WinApp
{
    public enum RunAsAccount
    {
    }

    public enum DeviceRestartBehavior
    {
    }

    public enum MinimumSupportedWindowsRelease
    {
    }

    public enum WindowsArchitecture
    {
    }
}
