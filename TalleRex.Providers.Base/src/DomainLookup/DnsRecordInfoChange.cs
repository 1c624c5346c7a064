/*
 * Describes one difference in a domain's DNS record on a given server: the earlier and later
 * record, a status and the record type.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.DNS;
using TalleRex.Providers.Base.DNS;


namespace TalleRex.Providers.DomainLookup
{
	[DataContract]
	[AutoDataContract]
	public class DnsRecordInfoChange
	{
		[DataMember]
		public string DnsServer { get; set; }

		[DataMember]
		public DnsRecordInfo OldRecord { get; set; }

		[DataMember]
		public DnsRecordInfo NewRecord { get; set; }

		[DataMember]
		public DomainDnsRecordStatuses Status { get; set; }

		[DataMember]
		public DnsRecordType Type { get; set; }
	}
}
