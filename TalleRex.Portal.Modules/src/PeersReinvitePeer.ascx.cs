/*
 * Shows a re-invite button on a peer's page. On click it asks the server to re-invite the peer
 * with a login link built from the current request, then reports success or failure.
 */
using System;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal
{
	public class PeersReinvitePeer : TalleRexModuleBase
	{
		protected SimpleButton btnReInvite;

		public bool IsSelf { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindButton();
			}
		}

		/// <summary>
		/// A non-peer administrator always sees the button. Otherwise Full access or -1 for
		/// edit_peer/reinvite_peer shows it, but a non-peer non-administrator and the peer's own
		/// page (IsSelf) hide it. With lesser access the markup's setting stays.
		/// </summary>
		private void BindButton()
		{
			if (!PanelSecurity.LoggedUser.IsPeer && PanelSecurity.LoggedUser.Role == UserRole.Administrator)
			{
				btnReInvite.Visible = true;
				return;
			}

			var roleAccess = PeerRoleHelper.GetRoleAccess("edit_peer", "reinvite_peer");

			if ((int)roleAccess == -1 || roleAccess == RoleAccessType.Full)
			{
				btnReInvite.Visible = true;
			}

			if (!PanelSecurity.LoggedUser.IsPeer && PanelSecurity.LoggedUser.Role != UserRole.Administrator)
			{
				btnReInvite.Visible = false;
				return;
			}

			if (IsSelf)
			{
				btnReInvite.Visible = false;
			}
		}


		protected void btnReInvite_OnClick(object sender, EventArgs e)
		{
			InvitePeer(PanelRequest.PeerID);
		}

		public void InvitePeer(int peerId)
		{
			try
			{
				var uriHttpContext = HttpContext.Current.Request.Url;
				string invitationRootUrl = uriHttpContext.Scheme + "://" + uriHttpContext.Authority + uriHttpContext.AbsolutePath + "?pid=Login&invite=";
				ES.Services.Users.ReinvitePeer(peerId, invitationRootUrl);
				ShowSuccessMessage("PEER_INVITATION_REINVITE_PEER");
			}
			catch (Exception ex)
			{
				ShowErrorMessage("PEER_INVITATION_REINVITE_PEER", ex);
				return;
			}

		}
	}
}
