/*
 * Carries a customer profile's identifier, description, email and the merchant's numeric customer
 * id as a data contract.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.Ecommerce
{
	[DataContract]
	[AutoDataContract]
	public class CustomerProfile
	{
		[DataMember]
		public string CustomerProfileId { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public string Email { get; set; }
		[DataMember]
		public int MerchantCustomerId { get; set; }
	}
}
