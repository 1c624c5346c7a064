/*
 * On first load, reads the self-created-customers thank-you text into ThankYou. A missing value
 * becomes empty, and each "##" is collapsed to "#".
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
	public class SelfCreateUserThankYou : TalleRexModuleBase
	{
		protected string ThankYou { get; set; }
		protected Panel UserCreateUserAccountPanel;

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				UserSettings webPortalSettings = ES.Services.UsersNoSecure.GetUserSettings(1, "SelfCreatedCustomersPolicy");
				ThankYou = (webPortalSettings["SelfCreatedCustomersThankYou"] ?? string.Empty).Replace("##", "#");
			}
		}
	}
}
