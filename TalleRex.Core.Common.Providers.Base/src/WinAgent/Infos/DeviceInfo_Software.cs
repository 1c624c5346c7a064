/*
 * Installed application collection; Apps starts empty and ToString renders only that list as a
 * JSON array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Helpers;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_Software : DeviceInfo_Data
    {
        [DataMember]
        public List<DeviceInfo_App> Apps { get; set; }

        public override string ToString()
        {
            // Apps must be non-null here; with no apps the result is "[]".
            return ToString(Apps.ConvertAll(l => (object) l));
        }

        public DeviceInfo_Software()
        {
            Apps = new List<DeviceInfo_App>();
        }
    }
}
