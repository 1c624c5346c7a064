/*
 * Fills the balance, past-due, open-invoice and next-billing labels on every load, including
 * postbacks. The figures come from either one subscription's summary or a summary of all of the
 * selected user's subscriptions.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.Portal.Ecommerce.UserControls
{
	public partial class SubscriptionsBriefInfo : TalleRexControlBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			BindBriefInfo();
		}

		#region Properties

		private int RecordId => PanelRequest.GetInt("RecordId");

		#endregion
		#region Utils

		private void BindBriefInfo()
		{
			// A positive RecordId in the request selects a single subscription; otherwise the
			// summary covers all of them.
			TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo ecBriefInfo = (RecordId > 0)
				? ES.Services.Ecommerce.GetSubscriptionBriefInfo(PanelSecurity.SelectedUserId, RecordId)
				: ES.Services.Ecommerce.GetSubscriptionsBriefInfo(PanelSecurity.SelectedUserId);

			lblBalance.Text = ecBriefInfo.CurrentBalance.ToString();
			lblAmountPastDue.Text = ecBriefInfo.InvoicesAmountPastDue.ToString();
			lblOpenInvoices.Text = ecBriefInfo.OpenInvoices.ToString();

			// DateTime.MinValue means there is no next billing date, shown as "N/A"; otherwise the
			// short date is shown with the full value as a tooltip.
			if (ecBriefInfo.NextBillingDateTime == DateTime.MinValue)
			{
				lblNextBillingDate.Text = "N/A";
			}
			else
			{
				lblNextBillingDate.Text = ecBriefInfo.NextBillingDateTime.ToShortDateString();
				lblNextBillingDate.ToolTip = ecBriefInfo.NextBillingDateTime.ToString();
			}

			lblNextBillingAmount.Text = ecBriefInfo.NextBillingAmount.ToString();
		} 
		#endregion
	}
}
