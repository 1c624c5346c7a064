/*
 * Fills a per-mailbox storage grid and a set of summary labels for the current organization from
 * one breakdown object returned by ExchangeOnlineHelper. Binding happens only on the first request
 * of the page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineStorageUsageBreakdown : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindMailboxesStatistics();
			}
		}

		private void BindMailboxesStatistics()
		{
			var helper = new ExchangeOnlineHelper(this);

			var mailboxesStatistics = helper.GetAllMailboxesStorageUsageBreakdown(PanelRequest.ItemID);

			// The grid takes the per-mailbox list while the labels below take the totals from the
			// same object, so grid and totals come from one fetch.
			gvMailboxes.DataSource = mailboxesStatistics.MailboxesStatistics;
			gvMailboxes.DataBind();
			
			lblTotalMailboxItems.Text = mailboxesStatistics.TotalMailboxesItems.ToString();
			lblTotalMailboxSize.Text = mailboxesStatistics.TotalMailboxesSizeInMb.ToString();
			lblTotalLitigationMailboxSize.Text = mailboxesStatistics.TotalMailboxesLitigationSizeInMb.ToString();
			lblTotalArchivingMailboxSize.Text = mailboxesStatistics.TotalMailboxesArchivingSizeInMb.ToString();
			lblTotalMailboxes.Text = mailboxesStatistics.TotalMailboxes.ToString();
			// The average uses the N2 format, two decimals with the current culture's separators,
			// so 1234.5 shows as 1,234.50 under an English culture.
			lblAverageMailboxSize.Text = mailboxesStatistics.TotalMailboxesAverageSizeInMb.ToString("N2");
		}
	}
}
