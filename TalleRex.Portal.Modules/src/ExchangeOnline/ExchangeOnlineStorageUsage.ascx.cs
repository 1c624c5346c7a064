/*
 * Shows the total mailbox storage of the current organization as a link to a details page, and
 * offers a button that asks the ExchangeOnline service to recalculate organization disk space.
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
using TalleRex.Portal.Code.Models;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineStorageUsage : TalleRexModuleBase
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
			var GetAllMailboxesStorageUsageInMb = helper.GetAllMailboxesStorageUsageInMb(PanelRequest.ItemID);
            // A negative total is displayed as the localized Unlimited text, so -1 shows that text
            // while 250 shows "250".
            btnUsedSize.Text = (GetAllMailboxesStorageUsageInMb < 0) ? GetLocalizedString("Unlimited.Text") : GetAllMailboxesStorageUsageInMb.ToString();
		}

		protected void btnRecalculate_Click(object sender, EventArgs e)
		{
			// Only the server call is made here; the size link was bound on first load and is not
			// rebound by this handler.
			ES.Services.ExchangeOnline.CalculateExchangeOnlineOrganizationDiskspace(PanelRequest.ItemID);
		}

        protected void btnUsedSize_Click(object sender, EventArgs e)
        {
            HttpContext.Current.Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_storage_usage_details", "SpaceID=" + PanelSecurity.PackageId.ToString()));
        }
    }
}
