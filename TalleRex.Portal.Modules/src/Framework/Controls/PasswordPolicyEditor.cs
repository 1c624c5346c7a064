using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
    /// <summary>
    /// Edits a stored password policy setting (SettingsVpsPolicy's AdministratorPasswordPolicy):
    /// one text box holding the setting's value as it is stored.
    /// </summary>
    public class PasswordPolicyEditor : UserControl
    {
        private readonly TextBox _value = new TextBox { ID = "txtPolicy", CssClass = "form-control" };

        public string Value
        {
            get { return _value.Text; }
            set { _value.Text = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(_value);
        }
    }
}
