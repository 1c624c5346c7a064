/*
 * Base for device inventory sections: a time-taken field and JSON rendering through Newtonsoft,
 * plus a list helper that the collection subclasses call.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;
using Newtonsoft.Json;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_Data
    {
        public double TimeTaken_Seconds;

        public DeviceInfo_Data()
        {
            TimeTaken_Seconds = 0;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public string ToString(List<object> list)
        {
            // A null list gives an empty string rather than JSON null; an empty list gives "[]".
            if (list == null)
                return string.Empty;

            return JsonConvert.SerializeObject(list);
        }
    }
}
