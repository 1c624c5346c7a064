using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Portal
{
	/// <summary>
	/// Paging source for the Exchange account grids: one enterprise server call per page and one
	/// for the total.
	/// </summary>
	public class ExchangeHelper
	{
        /// <summary>
        /// Accounts of the given types ("1,3,10") in an organization. A filter value "abc" is sent as
        /// "abc%"; a null or empty filter goes through as it is.
        /// </summary>
        public ExchangeAccount[] GetExchangeAccountsPaged(int itemId, string accountTypes, string filterColumn, string filterValue,
            int maximumRows, int startRowIndex, string sortColumn, bool archiving = false, int organizationLocationId = 0,
            bool populateEmailSecurity = false)
        {
            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + "%";

            ExchangeAccountsPaged accounts = ES.Services.ExchangeServer.GetAccountsPaged(itemId, accountTypes, filterColumn, filterValue,
                sortColumn, startRowIndex, maximumRows, archiving, organizationLocationId, populateEmailSecurity);

            return accounts.PageItems;
        }

        /// <summary>
        /// Number of accounts that the same filter finds over all pages.
        /// </summary>
        public int GetExchangeAccountsPagedCount(int itemId, string accountTypes, string filterColumn, string filterValue)
        {
            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + "%";

            return ES.Services.ExchangeServer.GetAccountsPaged(itemId, accountTypes, filterColumn, filterValue,
                null, 0, 0, false, 0).RecordsCount;
        }

        /// <summary>
        /// The daily journal e-mail frequency that the hosting space's settings give new mailboxes.
        /// </summary>
        public EmailSecurityRecipientProtectionReportFrequencyEnum GetDefaultEmailSecurityRecipientProtectionReportFrequency(int itemId, int packageId)
        {
            return ES.Services.Servers.GetDailyJournalEmailsSettingsFrequency(packageId);
        }
	}
}
