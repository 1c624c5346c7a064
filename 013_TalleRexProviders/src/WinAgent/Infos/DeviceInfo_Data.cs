using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class DeviceInfo_Data
    {
        /// <summary>
        /// A public field without DataMember, so the data contract serializer does not carry it,
        /// while JavaScriptSerializer output does include it.
        /// </summary>
        public double TimeTaken_Seconds;

        public DeviceInfo_Data()
        {
            TimeTaken_Seconds = 0.0;
        }

        public override string ToString()
        {
            return new JavaScriptSerializer().Serialize(this);
        }

        /// <summary>
        /// Returns an empty string for a null list, so collection sections never serialize a
        /// literal null.
        /// </summary>
        public string ToString(List<object> list)
        {
            if (list == null)
                return string.Empty;
            else
                return new JavaScriptSerializer().Serialize(list);
        }
    }
}
