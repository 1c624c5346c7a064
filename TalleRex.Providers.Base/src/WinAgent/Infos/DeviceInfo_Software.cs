/*
 * Wraps the list of installed applications; ToString writes only that list as a JSON array.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.WinAgent.Infos;
using System.Collections.Generic;

namespace TalleRex.Providers.WinAgent.Infos
{
    [DataContract]
    [AutoDataContract]
    public class DeviceInfo_Software : DeviceInfo_Data
    {
        [DataMember]
        public List<DeviceInfo_App> Apps { get; set; }

        public DeviceInfo_Software()
        {
            Apps = new List<DeviceInfo_App>();
        }

        public override string ToString()
        {
            // Apps must be non-null; an empty list gives "[]", and each DeviceInfo_App is written
            // with all its properties.
            return ToString(Apps.ConvertAll(l => (object) l));
        }
    }
}
