// Intune app kinds and the contract of an app configuration (the configs beside this folder and the
// enterprise server's Intune executors use them).
namespace TalleRex.Providers.Base.Intune.Base
{
    public enum IntuneAppOs
    {
        Win
    }

    public enum IntuneAppType
    {
        WinApp,
        Win365,
        WinStore,
        WindowsAutopilotApp,
        OSDBased,
        Win32Based,
        Enroll,
        Win365Based,
        Autopilot,
        AutopilotBeta,
        Pureview,
        HuntressName
    }

    /// <summary>
    /// The configuration of one Intune app: the Graph type it is created as, and its kind.
    /// </summary>
    public interface IIntuneAppConfig
    {
        string ODataType { get; }

        IntuneAppOs Os { get; }

        IntuneAppType Type { get; }
    }
}
