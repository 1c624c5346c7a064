/*
 * Reports a device's internal IP and external IP, plus a separate external IPv6 address, as one
 * kind of DeviceInfo_Data.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
	[DataContract]
	[AutoDataContract]
	public class DeviceInfo_Ip : DeviceInfo_Data
	{
		[DataMember]
		public string InternalIp { get; set; }

		[DataMember]
		public string ExternalIp { get; set; }

		[DataMember]
		public string ExternalIpV6 { get; set; }
	}
}
