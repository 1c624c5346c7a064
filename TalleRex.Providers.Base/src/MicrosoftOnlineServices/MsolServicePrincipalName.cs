/*
 * Serializable holder for a service principal's object id, which may be null.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices
{
	[AutoDataContract]
	[DataContract]
	public class MsolServicePrincipalName
	{
		[DataMember]
		public Guid? ObjectId { get; set; }
	}
}
