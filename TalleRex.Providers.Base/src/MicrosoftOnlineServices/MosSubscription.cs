using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.Providers.MicrosoftOnlineServices
{
	/// <summary>
	/// Subscription record sent as a data contract. Each member is serialized under its property
	/// name, so renaming a property changes the wire format.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class MosSubscription
	{
		[DataMember]
		public Guid OrderId { get; set; }

		[DataMember]
		public int Quantity { get; set; }

		[DataMember]
		public MosSubscriptionState State { get; set; }

		[DataMember]
		public string OfferUri { get; set; }

		[DataMember]
		public Guid Payer { get; set; }

		[DataMember]
		public DateTime StartDate { get; set; }

		[DataMember]
		public DateTime EndDate { get; set; }

		[DataMember]
		public string SuspensionReason { get; set; }

		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string NameChain { get; set; }

		[DataMember]
		public string OfferIdsChain { get; set; }

		[DataMember]
		public string FriendlyName { get; set; }

		// The offer, renewal flag and ordered quantity the Office 365 sync's renewal and license statistics read.
		[DataMember]
		public string OfferId { get; set; }

		[DataMember]
		public bool AutoRenewEnabled { get; set; }

		[DataMember]
		public int QuantityOrigin { get; set; }

		// Office365LicensesController leaves a renewing subscription's quantity alone; the expiration report shows it.
		[DataMember]
		public bool IsRenewing { get; set; }

		// Until when the subscription may still be cancelled (MicrosoftOnlineServicesController.CancelSoftwareSubscriptionCore); null when unknown.
		[DataMember]
		public DateTime? CancellationAllowedUntilDate { get; set; }

		// The expiration report's "Subscription Type" column (O365SubscriptionsExpirationReportTask); nothing sets it, so the cell stays blank.
		[DataMember]
		public string ProductType { get; set; }

	}
}
