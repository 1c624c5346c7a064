/*
 * Lists the add-on subscriptions of the subscription given by the request's RecordId, using the
 * same status filter and delete rules as the top-level list. On first load it binds the grid,
 * shows the caption, and shows the add button only for ecommerce customers. Buying an add-on keeps
 * the cart only when it already belongs to this parent. Cancel returns to the top-level
 * subscriptions list.
 */
using System;

using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.Ecommerce.Code;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions_Addons : TalleRexModuleBase
	{
		private CartData CartData { get; } = CartData.Get(CartDataType.General);

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindGridView();

				btnAdd.Visible = ES.Services.Ecommerce.IsEcommerceCustomer(PanelSecurity.SelectedUserId);
				lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId);
			}

			// Bouble check of permission for 'delete button view'
			gvItems.Columns.Cast<object>().Where(o => o is TemplateField).Cast<TemplateField>().Last().Visible = AllowDelete;

			gvItems.Columns.Cast<object>().Where(o => o is BoundField).Cast<BoundField>().First(o => o?.DataField == "CanceledAt").Visible = Canceled;
			gvItems.Columns.Cast<object>().Where(o => o is TemplateField).Cast<TemplateField>().First(o => o?.AccessibleHeaderText == "gvItemsNextBillingAt").Visible = !Canceled;
		}

		/// <summary>
		/// Read from the request on every access; it serves as the parent filter and the ParentId
		/// carried in links.
		/// </summary>
		public int RecordId => PanelRequest.GetInt("RecordId");

		public string GetDisplayUrl(string id)
		{
			// ParentId tells the edit page the row is an add-on of this subscription.
			return EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_edit", "RecordId=" + id, "ParentId=" + RecordId);
		}

		/// <summary>
		/// Passes RecordId as the parent, so only its add-ons come back; the filter flag matches
		/// Canceled.
		/// </summary>
		private void BindGridView()
		{
			// get data source
			var dataSource = ES.Services.Ecommerce.GetSubscriptionsDataSource(PanelSecurity.SelectedUserId, RecordId, ddlStatus.SelectedValue == "2");

			// bind GridView
			gvItems.DataSource = dataSource;
			gvItems.DataBind();
		}

		protected void gvItems_RowCommand(object sender, GridViewCommandEventArgs e)
		{
			if (e.CommandName == "DeleteItem")
			{
				// An unparseable command argument falls back to 0 before the delete call.
				var id = Utils.ParseInt(e.CommandArgument.ToString(), 0);

				try
				{
					ES.Services.Ecommerce.DeleteEcSubscription(PanelSecurity.SelectedUserId, id);
					ShowSuccessMessage("REQUEST_COMPLETE");
				}
				catch (Exception ex)
				{
					ShowErrorMessage("REQUEST_COMPLETE", ex);
				}

				// Rebinds whether the delete succeeded or failed.
				BindGridView();
			}
		}

		public bool Canceled => ddlStatus.SelectedValue == "2";

		public bool AllowDelete
		{
			get
			{
				var user = PanelSecurity.EffectiveUser;
				// Only an Administrator effective user sees the delete column; null yields false.
				return user != null && user.Role == UserRole.Administrator;
			}
		}

		protected void btnAdd_Click(object sender, EventArgs e)
		{
			var parentSubscription = CartData.ParentSubscriptionId;
			var subscription = RecordId;

			// A cart built for parent 5, opened from add-ons of 7, is cleared; if it was built for
			// 7 it is kept.
			if (parentSubscription != subscription)
				CartData.Clear(CartDataType.General);

			// ParentId on the buy page links the new purchase to this subscription.
			Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_buy", "ParentId=" + RecordId));
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			GoBack();
		}

		private void GoBack()
		{
			Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions"));
		}

		protected void ddlStatus_SelectedIndexChanged(object sender, EventArgs e)
		{
			BindGridView();
		}
	}
}
