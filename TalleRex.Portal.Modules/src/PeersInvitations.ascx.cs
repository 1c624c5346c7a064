/*
 * Handles row commands from the peer invitations table. It either deletes an invitation or
 * regenerates its code and sends it again with a login link built from the current request.
 * Failures are shown in messageBox.
 */
using System;
using System.Web;
using TalleRex.Portal.UserControls;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace TalleRex.Portal
{
	public class PeersInvitations : TalleRexControlBase
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected TalleRex.Portal.SkinControls.CynedexDataTable PeersInvitationsDataTable;
		protected System.Web.UI.WebControls.Localize locTitle;
		protected TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;

		protected void Page_Load(object sender, EventArgs e)
		{

		}

		protected void PeersInvitationsDataTable_OnRowCommand(object s, CommandEventArgs e)
		{
			// Parsed before the command name is checked, so a non-numeric argument throws for any
			// command.
			int invitationId = Convert.ToInt32(e.CommandArgument.ToString());

			if (e.CommandName == "DeleteItem")
			{
				try
				{
					ES.Services.Users.DeletePeerInvitation(invitationId);
				}
				catch (Exception ex)
				{
					messageBox.ShowErrorMessage("ENTERPRISE_STORAGE_DELETE_PEER_INVITATION", ex);
					return;
				}
			}

			if (e.CommandName == "RegenerateAndSend")
			{
				try
				{
					var uriHttpContext = HttpContext.Current.Request.Url;
					// Current page's scheme, host with port, and path, without its query, ending
					// in "?pid=Login&invite=".
					var invitationRootUrl = uriHttpContext.Scheme + "://" + uriHttpContext.Authority + uriHttpContext.AbsolutePath + "?pid=Login&invite=";

					ES.Services.Users.UpdatePeerInvitationCreatedCode(invitationId, invitationRootUrl);
				}
				catch (Exception ex)
				{
					messageBox.ShowErrorMessage("ENTERPRISE_STORAGE_RESEND_PEER_INVITATION", ex);
					return;
				}
			}
		}
	}
}
