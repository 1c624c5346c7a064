/*
 * Mailbox actions numbered 1 to 5, with None as the default 0.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.OS;
using TalleRex.Providers;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters;
namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public enum EoMailboxActionTypes
	{
        None,
        ConvertMailbox = 1,
        SetEmailSecurity = 2,
        UnsetEmailSecurity = 3,
        EnableDailyJournalEmail = 4,
        DisableDailyJournalEmail = 5,
        /// <summary>
        /// Undefined shares 0 with None, so the two compare equal.
        /// </summary>
        Undefined = None
    }
}
