/*
 * Shows the caption and current balance of subscription RecordId and posts a signed balance
 * adjustment with a comment and attached file ids. Save and Cancel both return to that
 * subscription's edit page, keeping ParentId when one was given.
 */
using System;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Adjustment : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId);
				lblCurrentBalanceValue.Text = ES.Services.Ecommerce.GetSubscriptionBalance(PanelSecurity.SelectedUserId, RecordId).ToString("F"); ;
			}
		}

		protected void btnSave_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				// Type "1" adds; any other type subtracts, so "12.50" becomes -12.50. A malformed
				// amount throws here, and the catch below shows it as an error.
				var ammount = (ddlAdjustmenType.SelectedValue == "1" ? 1 : -1) * decimal.Parse(txtAmount.Text.Trim());
				ES.Services.Ecommerce.AdjustSubscriptionBalance(PanelSecurity.SelectedUserId, RecordId, ammount, txtComment.Text, fileAttachment.FileIds);

				RedirectToSubscription();
			}
			catch (Exception ex)
			{
				ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			RedirectToSubscription();
		}

		public int RecordId => PanelRequest.GetInt("RecordId");

		public int ParentId => PanelRequest.GetInt("ParentId");

		private void RedirectToSubscription()
		{
			// A ParentId of 0 means a top-level subscription, so an empty argument is passed
			// instead of ParentId.
			Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_edit",
				"RecordId=" + RecordId,
				ParentId == 0 ? "" : "ParentId=" + ParentId));
		}
	}
}
