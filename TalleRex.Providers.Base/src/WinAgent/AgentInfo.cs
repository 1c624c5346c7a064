/*
 * Reports an agent's accounts, its system information, whether log analytics is installed and a
 * geolocation string.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.WinAgent.Infos;

namespace TalleRex.Providers.WinAgent
{
	[DataContract]
	[AutoDataContract]
	public class AgentInfo
	{
		[DataMember]
		public AccountInfo[] Accounts { get; set; }

		[DataMember]
		public SystemInfo SystemInfo { get; set; }

		[DataMember]
		public bool IsLogAnalyticsInstalled { get; set; }

		[DataMember]
		public string GeoLocation { get; set; }
	}
}
