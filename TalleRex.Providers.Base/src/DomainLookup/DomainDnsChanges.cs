/*
 * Groups a domain's registrar, expiration date and package id with the DNS record changes found
 * for that domain.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Providers.DomainLookup
{
	[DataContract]
	[AutoDataContract]
	public class DomainDnsChanges
	{
		public DomainDnsChanges()
		{
			// The list starts empty, so callers can add changes without checking for null first.
			DnsChanges = new List<DnsRecordInfoChange>();
		}

		[DataMember]
		public string DomainName { get; set; }

		[DataMember]
		public string Registrar { get; set; }

		[DataMember]
		public DateTime? ExpirationDate { get; set; }

		[DataMember]
		public int PackageId { get; set; }

		[DataMember]
		public List<DnsRecordInfoChange> DnsChanges { get; set; }
	}
}
