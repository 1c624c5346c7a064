/*
 * Edits the comment kept for an IP address that has no allocation, found either by the AddressID
 * query value or by the raw AddressValue. BindForm sends the user back when neither is given.
 * Otherwise it shows the existing comment if one is found, or just the address value. Saving
 * updates the found comment, keeping its LastSeen value, or creates a new comment for the trimmed
 * AddressValue.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.AllLocations
{
    public class UnallocatedIPEditComment : TalleRexModuleBase
	{
		private const string UpdateIPAddressMessageKey = "UPDATE_UNALLOCATED_IP_ADDRESS_COMMENT";

		protected PageTitleControl locTitle;
		protected SimpleMessageBox messageBox;
		protected Localize lblExternalIP;
		protected Label txtExternalIP;
		protected Localize lblComments;
		protected TextBox txtComments;
		protected SimpleButton btnUpdate;
		protected SimpleButton btnClose;

		private int AddressID
		{
			get { return PanelRequest.GetInt("AddressID"); }
		}

		private string AddressValue
		{
			get { return PanelRequest.GetString("AddressValue"); }
		}


		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				locTitle.TitlePage = DefaultPage.GetLocalizedModuleTitle("EditUnallocatedIPAddress");
				locTitle.VisibleActionIcon = ActionIconTypes.Edit;

				BindForm();
			}
		}

		protected void btnUpdate_Click(object sender, EventArgs e)
		{
			// Passes true, so a successful save redirects to the list instead of showing the
			// success message.
			UpdateIPAddress(true);
		}

		protected void btnClose_Click(object sender, EventArgs e)
		{
			RedirectBack();
		}

		private void BindForm()
		{
			// Both a non-positive ID and a blank value mean there is nothing to edit.
			if (AddressID <= 0 && string.IsNullOrWhiteSpace(AddressValue))
			{
				RedirectBack();
				return;
			}

			var ip = GetIPAddress();

			if (ip != null)
			{
				txtComments.Text = ip.Comments;
				txtExternalIP.Text = ip.ExternalIP;
			}
			else
			{
				txtExternalIP.Text = AddressValue;
			}
		}

		private void UpdateIPAddress(bool redirectToMainPage = false)
		{
			if (!Page.IsValid)
			{
				return;
			}

			try
			{
				var comment = txtComments.Text.Trim();

				var currentComment = GetIPAddress();

				if (currentComment != null)
				{
					ES.Services.Servers.UpdateUnallocatedIPAddressComment(PanelRequest.ItemID, currentComment.ID, comment, currentComment.LastSeen);
				}
				else
				{
					// No stored comment exists yet, so one is created, keyed by the item and the
					// trimmed external IP.
					ES.Services.Servers.AddUnallocatedIPAddressComment(new UnallocatedIPAddressComment
					{
						ItemID = PanelRequest.ItemID,
						ExternalIP = AddressValue.Trim(),
						Comments = comment
					});
				}

				if (redirectToMainPage)
				{
					RedirectBack();
					return;
				}

				messageBox.ShowSuccessMessage(UpdateIPAddressMessageKey);
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessageWithExtractingFromServerException(UpdateIPAddressMessageKey, ex);
			}
		}

		private UnallocatedIPAddressComment GetIPAddress()
		{
			// With AddressID above 0, an empty address string is passed so the lookup goes by ID;
			// otherwise the AddressValue is sent along with the non-positive ID.
			return ES.Services.Servers.GetUnallocatedIPAddressesComment(PanelRequest.ItemID, AddressID, AddressID <= 0 ? AddressValue : String.Empty);
		}

		private void RedirectBack()
		{
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				"all_locations_unallocated_ips_comments",
				"SpaceID=" + PanelSecurity.PackageId), true);
		}
	}
}
