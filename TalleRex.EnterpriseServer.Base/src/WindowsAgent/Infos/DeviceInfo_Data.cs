/*
 * Base for collected device data, giving each record a Log, a seconds timing that starts at zero,
 * and Newtonsoft JSON text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_Data
    {
        public DeviceInfo_Data()
        {
            this.TimeTaken_Seconds = 0;
        }

        public string Log { get; set; }
        public double TimeTaken_Seconds { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);

        /// <summary>
        /// A null list gives an empty string, otherwise a JSON array; list-holding subclasses call
        /// this from their ToString.
        /// </summary>
        public string ToString(List<object> list)
        {
            if (list == null)
            {
                return String.Empty;
            }
            return JsonConvert.SerializeObject(list);
        }
    }
}
