using System;
using TalleRex.Providers.Base.Common.Runspace.Getters;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
	/// <summary>
	/// Storage figures per mailbox, in bytes.
	/// </summary>
	[AutoDataContract]
	public class ExchangeOnlineMailboxStorageUsageDetailed
	{
		public string MailboxName { get; set; }

		public int ItemsCount { get; set; }

		public long TotalSizeInBytes { get; set; }

		public DateTime? LastLogoffTime { get; set; }

		public DateTime? LastLogonTime { get; set; }

		public bool LitigationHoldEnabled { get; set; }

		public long LitigationSizeInBytes { get; set; }

		public string ArchiveDatabase { get; set; }

		/// <summary>
		/// Derived rather than stored: true whenever an archive database name is present.
		/// </summary>
		public bool ArchiveEnabled
		{
			get
			{
				return !string.IsNullOrEmpty(this.ArchiveDatabase);
			}
		}

		public long ArchiveSizeInBytes { get; set; }

		public long LimitSizeInBytes { get; set; }

		public bool? IsO365Account { get; set; }

		public string RetentionPolicy { get; set; }

		// The mailbox's creation time and recipient type, copied from its listing by ExchangeOnlineController.
		public string WhenCreated { get; set; }

		public ExchangeOnlineRecipientTypeDetails TypeDetails { get; set; }
	}
}
