/*
 * Holds one DNS record seen for a domain: the server that answered, the record type, its value and
 * the time it was recorded.
 */
using System;
using System.Runtime.Serialization;
using TalleRex.Providers.DNS;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.Providers.DomainLookup
{
	[DataContract]
	[AutoDataContract]
	public class DnsRecordInfo
	{
		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public int DomainId { get; set; }
		
		[DataMember]
		public string DnsServer { get; set; }
		
		[DataMember]
		public DnsRecordType RecordType { get; set; }

		[DataMember]
		public string Value { get; set; }

		[DataMember]
		public DateTime Date { get; set; }
	}
}
