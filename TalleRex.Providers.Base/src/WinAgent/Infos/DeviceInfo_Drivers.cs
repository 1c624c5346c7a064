/*
 * Wraps an array of driver records as one kind of DeviceInfo_Data.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
	[DataContract]
	[AutoDataContract]
	public class DeviceInfo_Drivers : DeviceInfo_Data
	{
		[DataMember]
		public DeviceInfo_DriverInfo[] Drivers { get; set; }
	}
}
