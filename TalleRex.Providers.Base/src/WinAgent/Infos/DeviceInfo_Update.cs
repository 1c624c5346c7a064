/*
 * Describes one update: title, description, its update type as text and whether it is optional.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
	[DataContract]
	[AutoDataContract]
	public class DeviceInfo_Update
	{
		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public string UpdateType { get; set; }

		[DataMember]
		public bool IsOptional { get; set; }
	}
}
