// The installer of the running program, which the portal's update notice,
// first-login wizard and update dashboard read as TalleRex.Core.Runtime.OS.Setup (its CurrentVersion), and which
// TalleRexInstaller implements. TalleRex.Base's IOperatingSystem cannot name TalleRexVersion (this library's), so
// Setup is an extension property of it, in namespace TalleRex where every TalleRex.* caller finds it.
using TalleRex.Core;

namespace TalleRex.Core
{
    public interface ITalleRexInstaller
    {
        TalleRexVersion CurrentVersion { get; }
    }

    /// <summary>The running program's installer: its current version is the version the program runs.</summary>
    public class RunningInstaller : ITalleRexInstaller
    {
        public TalleRexVersion CurrentVersion => new TalleRexVersion()
        {
            Version = TalleRex.CoreBase.OS.Server.Version,
            ServerType = Server.Type
        };
    }
}

namespace TalleRex
{
    public static class OperatingSystemSetup
    {
        private static readonly ITalleRexInstaller setup = new RunningInstaller();

        extension(TalleRex.Base.OS.Contracts.IOperatingSystem os)
        {
            public ITalleRexInstaller Setup => setup;
        }
    }
}
