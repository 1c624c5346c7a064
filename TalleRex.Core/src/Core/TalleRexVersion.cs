/*
 * Carries a version, a build date and a server type; the installer fills it for the running server
 * and for the newest feed package.
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Extensions;
using TalleRex.Core.Common;

namespace TalleRex.Core
{
    public class TalleRexVersion
    {
        [DataMember] public Version Version { get; set; }
        [DataMember] public DateTime BuildDate { get; set; }
        [DataMember] public ServerTypes ServerType { get; set; }
    }
}
