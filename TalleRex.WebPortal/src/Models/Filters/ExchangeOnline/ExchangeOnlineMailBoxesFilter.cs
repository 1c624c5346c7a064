namespace TalleRex.WebPortal.Models.Filters.ExchangeOnline
{
    /// <summary>
	/// ExchangeOnlineMailBoxesFilter
	/// </summary>
	public class ExchangeOnlineMailBoxesFilter: SortedPageDataTableFilter
	{
		/// <summary>
		/// Account Type
		/// </summary>
		public string AccountTypes { get; set; }

		/// <summary>
		/// Image Archiving
		/// </summary>
		public string ImageArchiving { get; set; }

		/// <summary>
		/// Image Forwarding
		/// </summary>
		public string ImageForwarding { get; set; }

		/// <summary>
		/// Image litigation
		/// </summary>
		public string ImageLitigation { get; set; }

        /// <summary>
        /// Checkbox Resource Mailboxes
        /// </summary>
        public string chkResourceMailboxes { get; set; }

        /// <summary>
        /// Checkbox Shared Mailboxes
        /// </summary>
        public string chkSharedMailboxes { get; set; }

        /// <summary>
        /// Checkbox Mailboxes
        /// </summary>
        public string chkMailboxes { get; set; }

        /// <summary>
        /// Is Mailbox
        /// </summary>
        public bool Mailbox => chkMailboxes == "on" || chkMailboxes == "true";

        /// <summary>
        /// Is Shared Mailboxes
        /// </summary>
        public bool SharedMailboxes => chkSharedMailboxes == "on" || chkSharedMailboxes == "true";

        /// <summary>
        /// Is Resource Mailboxes
        /// </summary>
        public bool ResourceMailboxes => chkResourceMailboxes == "on" || chkResourceMailboxes == "true";
    }
}
