using System;
using TalleRex.Core.Common.Providers.Base.OS;

namespace TalleRex.Core
{
    /// <summary>
    /// The running TalleRex server: which of the programs it is (set by the program's start), its
    /// name and version.
    /// </summary>
    public static class Server
    {
        /// <summary>Which program runs; the program's start sets it. None until then.</summary>
        public static ServerTypes Type { get; set; } = ServerTypes.None;

        public static bool IsPortal => (Type & ServerTypes.Portal) != 0;
        public static bool IsEnterpriseServer => (Type & ServerTypes.EnterpriseServer) != 0;
        public static bool IsServer => (Type & ServerTypes.Server) != 0;
        public static bool IsTests => (Type & ServerTypes.Tests) != 0;
        public static bool IsCombined => (Type & ServerTypes.Combined) != 0;
        public static bool IsWebDav => (Type & ServerTypes.WebDav) != 0;

        /// <summary>The bindings the Server section of the configuration allows; all when it names none.</summary>
        public static Bindings AvailableBindings => Settings.Server.AvailableBindings == Bindings.None ? Bindings.All : Settings.Server.AvailableBindings;

        /// <summary>The program's name as titles show it: the name of its type, e.g. "Server".</summary>
        public static string DisplayName => Type.ToString();

        /// <summary>The machine's name.</summary>
        public static string Name => Environment.MachineName;

        public static string ShortVersion => TalleRex.Base.OS.Server.ShortVersion;

        /// <summary>The running program's version (major.minor.build), as its installer reports it.</summary>
        public static Version Version => Version.Parse(ShortVersion);
    }
}

namespace TalleRex.CoreBase.OS
{
    /// <summary>The running server under the name TalleRex.Core's section classes use; see TalleRex.Core.Server.</summary>
    public static class Server
    {
        public static bool IsPortal => TalleRex.Core.Server.IsPortal;
        public static bool IsEnterpriseServer => TalleRex.Core.Server.IsEnterpriseServer;
        public static Version Version => TalleRex.Core.Server.Version;
    }
}
