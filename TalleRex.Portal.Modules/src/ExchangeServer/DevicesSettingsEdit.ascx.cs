/*
 * Hosts a settings editor for devices. On first load it binds the editor and shows a success
 * message when the query has "created". Both save buttons call the editor's SaveSettings, and any
 * exception is shown as an error. Save-and-exit (only after a successful save) and cancel redirect
 * to the devices settings page of the current item and space.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TalleRex.WebPortal;
using TalleRex.Portal.SkinControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ExchangeServer
{
	public partial class DevicesSettingsEdit : TalleRexModuleBase
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Binds only on the first request, so a postback keeps what the user has typed.
			if (!IsPostBack)
			{
				settingsEdit.BindSettings();
				if (Request["created"] != null)
				{
					ShowSuccessMessage("REQUEST_COMPLETE");
				}
			}
		}

		protected void btnSave_Click(object sender, EventArgs e)
		{
			if (Save())
			{
				ShowSuccessMessage("REQUEST_COMPLETE");
			}
		}

		protected void btnSaveExit_Click(object sender, EventArgs e)
		{
			if (Save())
			{
				GoBack();
			}
		}

		protected void btnCacel_Click(object sender, EventArgs e)
		{
			GoBack();
		}

	    private bool Save()
	    {
	        try
	        {
	            // Returns the editor's own result. An exception becomes an error message and
	            // false, so save-and-exit stays on the page.
	            return settingsEdit.SaveSettings();
	        }
	        catch (Exception ex)
	        {
	            ShowErrorMessage("REQUEST_COMPLETE", ex);
	            return false;
	        }
	    }

	    private void GoBack()
	    {
	        // Builds the devices_settings URL for the current item, with the current package as
	        // SpaceID.
	        var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", "ExchangeServer", "ItemID",
	            PanelRequest.ItemID.ToString(),
	            "devices_settings", $"SpaceID={PanelSecurity.PackageId.ToString()}");

	        Response.Redirect(url);
	    }
	}
}
