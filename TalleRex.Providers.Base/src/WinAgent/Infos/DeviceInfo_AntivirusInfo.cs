/*
 * Reports one antivirus product's status and manufacturer, both as free text.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
	[DataContract]
	[AutoDataContract]
	public class DeviceInfo_AntivirusInfo
	{
		[DataMember]
		public string Status { get; set; }
		
		[DataMember]
		public string Manufacturer { get; set; }
	}
}
