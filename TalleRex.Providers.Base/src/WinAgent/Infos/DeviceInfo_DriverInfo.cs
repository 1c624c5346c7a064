/*
 * Describes one device driver: device name, INF file name, manufacturer and whether the driver is
 * signed.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
	[DataContract]
	[AutoDataContract]
	public class DeviceInfo_DriverInfo
	{
		[DataMember]
		public string DeviceName { get; set; }

		[DataMember]
		public string InfName { get; set; }

		[DataMember]
		public bool IsSigned { get; set; }

		[DataMember]
		public string Manufacturer { get; set; }
	}
}
