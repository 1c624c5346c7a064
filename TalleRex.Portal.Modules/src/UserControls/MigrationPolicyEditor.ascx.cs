/*
 * Exposes enablePolicyCheckBox as a string: reads give Checked.ToString(), and writes parse text
 * with Utils.ParseBool, passing true as its second argument.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Portal.UserControls
{
    public partial class MigrationPolicyEditor : System.Web.UI.UserControl
    {
        public String Value
        {
            get { return enablePolicyCheckBox.Checked.ToString(); }
            set { enablePolicyCheckBox.Checked = Utils.ParseBool(value, true); }
        }
    }
}
