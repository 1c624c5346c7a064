/*
 * Lists the selected user's subscriptions in a grid and lets administrators delete them. The
 * status dropdown picks the filter: value "2" shows canceled subscriptions, and any other value
 * asks for non-canceled ones. On first load the grid is bound, then the page may redirect. If the
 * grid is empty and the user is not an ecommerce customer, it goes to payment profiles. If rows
 * exist and the request has no "mid", it reloads with mid set. Every load, postbacks included,
 * then sets which columns show, based on AllowDelete and Canceled. Deletes and dropdown changes
 * rebind through BindGridView.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Ecommerce.Code;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.Portal.Ecommerce
{
	public partial class Subscriptions : TalleRexModuleBase
	{
		/// <summary>
		/// The general cart, read once per control instance; btnAdd_Click may clear it before going
		/// to the buy page.
		/// </summary>
		private CartData CartData { get; } = CartData.Get(CartDataType.General);

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindGridView();

				if (gvItems.Rows.Count == 0)
				{
					if (!ES.Services.Ecommerce.IsEcommerceCustomer(PanelSecurity.SelectedUserId))
					{
						Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "payment_profiles"));
					}
				}
				else if (Request["mid"] == null)
				{
					// After this redirect Request["mid"] is set, so the next first load takes
					// neither branch and does not redirect again.
					Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions", "mid=" + ModuleID));
				}
			}

			// Bouble check of permission for 'delete button view'
			gvItems.Columns.Cast<object>().Where(o => o is TemplateField).Cast<TemplateField>().Last().Visible = AllowDelete;

			// First throws if no BoundField has DataField "CanceledAt". The cancel date column
			// shows only for the canceled filter, and the next billing column only for the other
			// filter.
			gvItems.Columns.Cast<object>().Where(o => o is BoundField).Cast<BoundField>().First(o => o?.DataField == "CanceledAt").Visible = Canceled;
			gvItems.Columns.Cast<object>().Where(o => o is TemplateField).Cast<TemplateField>().First(o => o?.AccessibleHeaderText == "gvItemsNextBillingAt").Visible = !Canceled;

			ShoppingCartIcon.Visible = !ShoppingCartIcon.IsEmpty();
		}
		public string GetDisplayUrl(string id)
		{
			return EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_edit", "RecordId=" + id);
		}

		public string GetSpaceUrl(string id)
		{
			return PortalControlBase.EditUrlStat(PortalConfiguration.SiteSettings["SpaceHomePage"], "SpaceDetails", "SpaceID", id, "edit_details", "Context=Subscriptions");
		}


		private void BindGridView()
		{
			// get data source
			var dataSource = ES.Services.Ecommerce.GetSubscriptionsDataSource(PanelSecurity.SelectedUserId, null, Canceled);

			// bind GridView
			gvItems.DataSource = dataSource;
			gvItems.DataBind();
		}

		/// <summary>
		/// Read by BindGridView and Page_Load, so the grid data and column visibility always follow
		/// the same dropdown value.
		/// </summary>
		public bool Canceled => ddlStatus.SelectedValue == "2";

		public bool AllowDelete
		{
			get
			{
				var user = PanelSecurity.EffectiveUser;
				// A null effective user yields false, so the delete column stays hidden.
				return user != null && user.Role == UserRole.Administrator;
			}
		}

		protected void gvItems_RowCommand(object sender, GridViewCommandEventArgs e)
		{
			if (e.CommandName == "DeleteItem")
			{
				// A command argument that does not parse falls back to the 0 passed here as the
				// default.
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

				// Rebinds after success and after failure alike, so the grid reflects the server
				// state either way.
				BindGridView();
			}
		}

		protected void btnAdd_Click(object sender, EventArgs e)
		{
			// A cart that already holds a hosting plan is kept for the buy page; otherwise
			// leftover general cart contents are cleared.
			if (CartData.HostingPlan.Count == 0)
				CartData.Clear(CartDataType.General);

			Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "subscriptions_buy"));
		}

		protected void ddlStatus_SelectedIndexChanged(object sender, EventArgs e)
		{
			BindGridView();
		}
	}
}
