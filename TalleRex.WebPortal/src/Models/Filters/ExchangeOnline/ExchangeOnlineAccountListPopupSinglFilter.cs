namespace TalleRex.WebPortal.Models.Filters.ExchangeOnline
{
	/// <summary>
	/// ExchangeOnlineAccountListPopupSinglFilter
	/// </summary>
	public class ExchangeOnlineAccountListPopupSinglFilter: SortedPageDataTableFilter
	{
        /// <summary>
        /// Mailboxes Enabled
        /// </summary>
        public bool MailboxesEnabledValue { get; set; }

        /// <summary>
        /// Distribution Lists Enabled
        /// </summary>
        public bool DistributionListsEnabledValue { get; set; }

        /// <summary>
        /// Contacts Enabled
        /// </summary>
        public bool ContactsEnabledValue { get; set; }
    }
}
