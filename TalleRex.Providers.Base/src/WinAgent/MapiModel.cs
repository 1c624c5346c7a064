/*
 * Reports whether on-premises and online Exchange accounts exist, along with a server name and an
 * autodiscover redirect server FQDN.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent
{
	[DataContract]
	[AutoDataContract]
	public class MapiModel
	{
		[DataMember]
		public bool IsExchangeOnPremiseAccountExist { get; set; }
		[DataMember]
		public string ServerName { get; set; }
		[DataMember]
		public string AutodiscoverRedirectServerFqdn { get; set; }
		[DataMember]
		public bool IsExchangeOnlineAccountExist { get; set; }
	}
}
