using System;
using System.Runtime.Serialization;
using TalleRex.ComponentModel;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.CoreBase.OS.Runtime;
using TalleRex.Core.Web.TestTools;
using TalleRex.Extensions;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core
{
    /// <summary>
    /// Version data carried for both the running build and the latest feed package.
    /// </summary>
    public class TalleRexVersion
    {
        [DataMember] public Version Version { get; set; }
        [DataMember] public DateTime BuildDate { get; set; }
        [DataMember] public ServerTypes ServerType { get; set; }
    }
}
