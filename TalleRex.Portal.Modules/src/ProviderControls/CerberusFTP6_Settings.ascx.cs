/*
 * Binds three string settings (ServiceUrl, AdminUsername, AdminPassword) into the form and writes
 * them back on save. BindSettings must have run on an earlier request of the same page so that the
 * stored password is in view state. On save, a blank password box keeps that stored value.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ProviderControls
{
	public class CerberusFTP6_Settings : TalleRexControlBase, IHostingServiceProviderSettings
	{
		protected Label lblServiceUrl;
		protected TextBox txtServiceUrl;
		protected Label lblAdminLogin;
		protected TextBox txtUsername;
		protected HtmlGenericControl rowPassword;
		protected Label lblCurrPassword;
		protected Label lblAdminPassword;
		protected PasswordControl txtPassword;

		protected void Page_Load(object sender, EventArgs e)
		{
			// This is requested on every load, postbacks included, so each response carries the
			// stored password in encrypted form.
			Page.RegisterRequiresViewStateEncryption();
		}

		public void BindSettings(StringDictionary settings)
		{
			txtServiceUrl.Text = settings["ServiceUrl"];
			txtUsername.Text = settings["AdminUsername"];

			// The stored password is kept in encrypted view state across postbacks so SaveSettings can reuse
			// it; the row showing it is hidden when it is empty.
			ViewState["PWD"] = settings["AdminPassword"];
			rowPassword.Visible = (string)ViewState["PWD"] != "";
		}

		public void SaveSettings(StringDictionary settings)
		{
			// The URL and username are trimmed, but the password below is not.
			settings["ServiceUrl"] = txtServiceUrl.Text.Trim();
			settings["AdminUsername"] = txtUsername.Text.Trim();
			// An empty box means "keep the stored password". For example, with "x" stored, an
			// empty box saves "x" and a box holding "y" saves "y".
			settings["AdminPassword"] = (txtPassword.Text.Length > 0) ? txtPassword.Text : (string)ViewState["PWD"];
		}
	}
}
