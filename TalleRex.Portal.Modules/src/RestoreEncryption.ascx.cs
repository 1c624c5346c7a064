/*
 * Restores the master encryption key from a password the user types in. All of the work happens in
 * the button handler.
 */
using TalleRex.Extensions;
using System;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
	public class RestoreEncryption : TalleRexModuleBase
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected CollapsiblePanel RestoreKey;
		protected Panel RestoreKeyPanel;
		protected Localize lblRestore;
		protected Label lblRestoreWithPasswordNote;
		protected Localize lblRestoreWithPassword;
		protected UserControls.PasswordControl txtRestoreWithPassword;
		protected Button btnRestoreWithPassword;

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		protected void btnRestoreWithPassword_OnClick(object sender, EventArgs e)
		{
			try
			{
				bool isRestore = ES.Services.Authentication.RestoreMasterKeyWithPassword(txtRestoreWithPassword.Text);
				// A true result sends the user to the Login page. A false result and a thrown
				// exception both show the RESTORE_ENCRYPTION_KEY error, and the exception is also
				// passed along in the second case.
				if (isRestore)
				{
					Response.Redirect(PortalUtils.NavigatePageURL("Login"));
				}
				else
				{
					ShowErrorMessage("RESTORE_ENCRYPTION_KEY");
				}
			}
			catch (Exception ex)
			{
				ShowErrorMessage("RESTORE_ENCRYPTION_KEY", ex);
			}
		}
	}
}
