/*
 * Lists the user's transactions across all subscriptions in a paged grid. It uses the same
 * page-size, filter, attachment and comment-column handling as the subscription transactions page,
 * but its links carry only the record id.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal.Ecommerce
{
	public partial class Transactions : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindGridView();
			}
		}

		public string GetEcDetailsDisplayUrl(string id)
		{
			// No id means no details link for that row.
			if (string.IsNullOrEmpty(id))
				return null;
			return EditUrl("UserID", PanelRequest.UserID.ToString(), "transactions_ecdetails", $"recordId={id}");
		}

		public string GetDisplayUrl(int id)
		{
			return EditUrl("UserID", PanelRequest.UserID.ToString(), "transactions_edit", $"recordId={id}");
		}

		#region Utils

		private void BindGridView()
		{
			gvItems.PageSize = Utils.ParseInt(ddlItemsPerPage.SelectedValue, 10);
			// Resets to the first page so a new page size or filter cannot leave the grid past its
			// last page; unparsable sizes fall back to 10.
			gvItems.PageIndex = 0;
			gvItems.DataBind();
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

			return access >= RoleAccessType.Read;
		}

		protected void gvItems_OnDataBound(object sender, EventArgs e)
		{
			// Hides the comment column unless the role has at least Read access. The column is
			// matched by its localized header, and a duplicate header makes SingleOrDefault throw.
			var commentField = gvItems.Columns.Cast<DataControlField>().SingleOrDefault(fld => fld.HeaderText == GetLocalizedString("gvItemsComment.Header"));
			if (commentField != null)
				commentField.Visible = IsCommentAllowed();
		}

		protected void gvItems_OnRowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				var repAttachments = (Repeater)e.Row.FindControl("repAttachments");

				var attachmentsField = ((System.Data.DataRowView)e.Row.DataItem).Row.Field<string>("Attachments");
				// Splits the comma-separated Attachments value into repeater items; an empty value
				// shows none.
				repAttachments.DataSource = string.IsNullOrEmpty(attachmentsField) ? null : attachmentsField.Split(',');
				repAttachments.DataBind();
			}
		}

		protected string FormattedComment(string comment)
		{
			// Turns "a,b , c" into "a, b, c" by joining trimmed pieces with ", " and stripping the
			// leading comma and space.
			return comment.Split(',').Aggregate("", (s, s1) => s + ", " + s1.Trim()).TrimStart(',').Trim();
		}
		#endregion
	}
}
