// Enums that no folder declares; their members are the ones their callers name.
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
