/*
 * Binds the control's data expressions and registers the nestable jQuery plugin script on load. It
 * also builds edit URLs that carry the selected user's ID, and Cancel redirects back with that
 * same UserID.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;

namespace TalleRex.Portal
{
	public partial class UserAccountMailTemplateSettings : TalleRexModuleBase
	{

		protected void Page_Load(System.Object sender, System.EventArgs e)
		{
			//Message templates
			this.DataBind();
			Page.ClientScript.RegisterClientScriptInclude("nestable", ResolveUrl("~/Scripts/plugin/jquery-nestable/jquery.nestable.min.js"));
		}

		public string GetSettingsLink(string settingsName, string settingsControl)
		{
			// The settings name and selected user ID travel as extra query parameters next to the
			// SettingsControl key.
			return EditUrl("SettingsControl", settingsControl, "edit_settings", new[] { "SettingsName=" + settingsName, "UserID=" + PanelSecurity.SelectedUserId });
		}

		public string GetLink(string settingsName)
		{
			return EditUrl("SettingsName", settingsName, "edit", "UserID=" + PanelSecurity.SelectedUserId);
		}

		protected void btnCancel_Click(System.Object sender, System.EventArgs e)
		{
			Response.Redirect(NavigateURL("UserID", PanelSecurity.SelectedUserId.ToString()));
		}
	}
}
