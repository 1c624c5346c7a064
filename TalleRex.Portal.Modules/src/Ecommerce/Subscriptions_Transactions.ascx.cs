/*
 * Shows one subscription's (or add-on's) transaction history in a paged grid and routes to the
 * pages that act on it. Page_Load binds the grid, the caption and the action buttons once, and the
 * page-size and filter dropdowns rebind the grid. The row and grid bound events fill each row's
 * attachment list and hide the comment column by role. Every outgoing URL carries RecordId and,
 * when set, ParentId, which marks the subscription as an add-on of that parent and decides where
 * Cancel returns.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Portal.Code.Helpers;
using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Transactions : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindGridView();
				lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId);
				BindMenu();
			}
		}

		public string GetDisplayUrl(int id)
		{
			// Links a row to its transaction edit page; the current subscription goes along as
			// SubscriptionId so that page can come back here.
			return EditUrl("UserID", PanelRequest.UserID.ToString(),"subscriptions_transactions_edit", $"recordId={id}", $"SubscriptionId={RecordId}", (ParentId == 0) ? "" : $"ParentId={ParentId.ToString()}");
		}

		public string GetEcDetailsDisplayUrl(string id)
		{
			// Rows with no id get no link URL.
			if (string.IsNullOrEmpty(id))
				return null;
			return EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_transactions_ecdetails", $"recordId={id}", $"SubscriptionId={RecordId}", (ParentId == 0) ? "" : $"ParentId={ParentId.ToString()}");
		}

		private int RecordId => PanelRequest.GetInt("RecordId");

		private int ParentId => PanelRequest.GetInt("ParentId");

		private void BindGridView()
		{
			// Falls back to 10 rows when the dropdown value does not parse.
			gvItems.PageSize = Utils.ParseInt(ddlItemsPerPage.SelectedValue, 10);
			// Going back to the first page keeps a smaller page count or a new filter from leaving
			// the grid past its last page.
			gvItems.PageIndex = 0;
			gvItems.DataBind();
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			GoBack();
		}

		private void GoBack()
		{
			// An add-on returns to its parent's add-on list; a top-level subscription returns to
			// the subscriptions list.
			if (ParentId > 0)
			{
				Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_addons", new[] { $"RecordId={ParentId}" }));
				return;
			}

			Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions"));
		}

		protected void ddlItemsPerPage_SelectedIndexChanged(object sender, EventArgs e)
		{
			BindGridView();
		}

		protected void ddlTransactionsFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			BindGridView();
		}

		protected bool IsCommentAllowed()
		{
			RoleAccessType access = PeerRoleHelper.GetRoleAccess("Ecommerce", "rowCommentPayment");

			// Relies on access levels being ordered, so anything at or above Read compares greater
			// or equal.
			return access >= RoleAccessType.Read;
		}

		protected void gvItems_OnDataBound(object sender, EventArgs e)
		{
			// The column is found by its localized header text. SingleOrDefault throws if two
			// columns share that header, and nothing changes if none matches.
			var commentField = gvItems.Columns.Cast<DataControlField>().SingleOrDefault(fld => fld.HeaderText == GetLocalizedString("gvItemsComment.Header"));
			if (commentField != null)
				commentField.Visible = IsCommentAllowed();
		}

		protected void gvItems_OnRowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				var repAttachments = (Repeater)e.Row.FindControl("repAttachments");

				// The grid's rows arrive as DataRowView. Attachments holds a comma-separated list,
				// and a null or empty value binds the repeater to nothing.
				var attachmentsField = ((DataRowView)e.Row.DataItem).Row.Field<string>("Attachments");
				repAttachments.DataSource = string.IsNullOrEmpty(attachmentsField) ? null : attachmentsField.Split(',');
				repAttachments.DataBind();
			}
		}

		protected void btnOfflinePayment_Click(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl(
				"UserID",
				PanelRequest.UserID.ToString(),
				"subscriptions_offline_payment",
				$"RecordId={RecordId}",
				(ParentId == 0) ? "" : $"ParentId={ParentId.ToString()}"
			));
		}

		protected void btnAdjustBalance_Click(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl(
				"UserID",
				PanelRequest.UserID.ToString(),
				"subscriptions_adjust",
				$"RecordId={RecordId}",
				(ParentId == 0) ? "" : $"ParentId={ParentId.ToString()}"
			));
		}

		protected void btnRefund_Click(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl(
				"UserID",
				PanelRequest.UserID.ToString(),
				"subscriptions_refund",
				$"RecordId={RecordId}",
				(ParentId == 0) ? "" : $"ParentId={ParentId.ToString()}"
			));
		}

		private void BindMenu()
		{
			// Add-ons and canceled subscriptions keep the buttons as the markup sets them; only a
			// live top-level subscription gets role-based visibility.
			if (ParentId > 0)
				return;
			var subscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, RecordId);
			if (subscription.CanceledAt.HasValue)
				return;

			var accessType = PeerRoleHelper.GetRoleAccess("Ecommerce", "subscriptions_adjust");
			btnAdjustBalance.Visible = (
				accessType == RoleAccessType.Deny
				|| accessType == RoleAccessType.Write
			);

			accessType = PeerRoleHelper.GetRoleAccess("Ecommerce", "subscriptions_refund");
			btnRefund.Visible = (
				accessType == RoleAccessType.Deny
				|| accessType == RoleAccessType.Write
			);

			accessType = PeerRoleHelper.GetRoleAccess("Ecommerce", "subscriptions_offline_payment");
			btnOfflinePayment.Visible = (
				accessType == RoleAccessType.Deny
				|| accessType == RoleAccessType.Write
			);
		}


		protected string FormattedComment(string comment)
		{
			// Normalizes spacing around commas. For "a,b , c" the fold builds ", a, b, c",
			// TrimStart removes the leading comma and Trim the space, giving "a, b, c". Expects a
			// non-null comment.
			return comment.Split(',').Aggregate("", (s, s1) => s + ", " + s1.Trim()).TrimStart(',').Trim();
		}
	}
}
