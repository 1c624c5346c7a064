/*
 * Edits the single user setting that turns documentation notes on or off, mapping one checkbox to
 * the DocumentationEnableNotes value.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Models.Documentation;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Documentation.Policy
{
    public partial class SettingsNotesPolicy : TalleRexControlBase, IUserSettingsEditorControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ModuleTitleName("SettingsNotesPolicy");
        }

        public void BindSettings(UserSettings settings)
        {
            // Convert.ToBoolean reads a missing value as false; SaveSettings writes
            // bool.ToString(), "True" or "False", which reads back correctly here.
            var chk = Convert.ToBoolean(settings["DocumentationEnableNotes"]);
            chkEnableNotes.Checked = chk;
        }

        public void SaveSettings(UserSettings settings)
        {
            settings["DocumentationEnableNotes"] = chkEnableNotes.Checked.ToString();
        }
    }

}
