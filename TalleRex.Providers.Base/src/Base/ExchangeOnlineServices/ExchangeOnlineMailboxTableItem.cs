using System;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Common.Runspace.Getters;
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.Common.Runspace.Getters;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
	/// <summary>
	/// A mailbox list row built from PowerShell output. Properties without PsObjectProperty are
	/// filled by the caller.
	/// </summary>
	[Serializable]
	[AutoDataContract]
	public class ExchangeOnlineMailboxTableItem
	{
		[PsObjectProperty(null)]
		public string Name { get; set; }

		[PsObjectProperty(null)]
		public string FirstName { get; set; }

		[PsObjectProperty(null)]
		public string LastName { get; set; }

		[PsObjectProperty(null)]
		public string Initials { get; set; }

		[PsObjectProperty(null)]
		public string DisplayName { get; set; }

		[PsObjectProperty(null)]
		public string Alias { get; set; }

		/// <summary>
		/// Read from the result property PrimarySMTPaddress, not from a property named like this
		/// one.
		/// </summary>
		[PsObjectProperty("PrimarySMTPaddress")]
		public string PrimaryEmailAddress { get; set; }

		[PsObjectProperty(null)]
		public string UserPrincipalName { get; set; }

		[PsObjectProperty(null)]
		public string MailboxPlan { get; set; }

		public int AccountId { get; set; }

		public OrganizationUser OrganizationUser { get; set; }

		[PsObjectProperty(null)]
		public bool LitigationHoldEnabled { get; set; }

		/// <summary>
		/// True when ForwardingAddress is neither null nor empty; the address itself is not kept.
		/// </summary>
		[PsObjectProperty("ForwardingAddress", GetterType = typeof(PsObjectIsNotNullOrEmptyPropertyGetter))]
		public bool ForwardingEnabled { get; set; }

		/// <summary>
		/// Derived the same way from ArchiveDatabase, which is also kept as text in the next
		/// property.
		/// </summary>
		[PsObjectProperty("ArchiveDatabase", GetterType = typeof(PsObjectIsNotNullOrEmptyPropertyGetter))]
		public bool ArchiveEnabled { get; set; }

		[PsObjectProperty(null)]
		public string ArchiveDatabase { get; set; }

		public int OrganizationLocationId { get; set; }

		/// <summary>
		/// Defaults to true, so rows built without setting it count as enabled.
		/// </summary>
		public bool IsMailboxEnabled { get; set; } = true;

		public ExchangeAccountType AccountType { get; set; }

		[PsObjectProperty(null)]
		public string ExternalDirectoryObjectId { get; set; }

		/// <summary>
		/// Mapped from RecipientTypeDetails in the result.
		/// </summary>
		[PsObjectProperty("RecipientTypeDetails")]
		public ExchangeOnlineRecipientTypeDetails TypeDetails { get; set; }

		public bool EmailSecurityEnabled { get; set; }

		public bool DailyJournalEmailEnabled { get; set; }

		// The panel account's fields ExchangeOnlineController lays over the cloud listing (ExchangeAccount's of the same
		// names), and the mailbox's creation time as the usage listing reports it.
		public ExchangeAccountStatus AccountStatus { get; set; }

		public bool IsO365Account { get; set; }

		public bool IsO365PasswordSynced { get; set; }

		public bool O365WrongAccount { get; set; }

		public int LevelId { get; set; }

		public string WhenCreated { get; set; }
	}
}
