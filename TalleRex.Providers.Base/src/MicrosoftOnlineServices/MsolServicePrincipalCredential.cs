/*
 * Serializable record of a service principal credential's key id and validity window, with every
 * value nullable.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices
{
	[AutoDataContract]
	[DataContract]
	public class MsolServicePrincipalCredential
	{
		[DataMember]
		public Guid? KeyId { get; set; }
		[DataMember]
		public DateTime? StartDate { get; set; }
		[DataMember]
		public DateTime? EndDate { get; set; }
	}
}
