/*
 * Driver list held as an array that is not initialized, so it is null until assigned.
 */
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_Drivers : DeviceInfo_Data
    {
        [DataMember]
        public DeviceInfo_DriverInfo[] Drivers { get; set; }
    }
}
