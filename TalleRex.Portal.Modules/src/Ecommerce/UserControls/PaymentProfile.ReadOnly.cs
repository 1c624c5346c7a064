using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class PaymentProfile
    {
        /// <summary>
        /// ReadOnly's switch: turns every input of the form on or off together, those of the payment-method
        /// controls (card, bank account, credit account) included; labels and validators are left as they are.
        /// </summary>
        private void EnableControls(bool enable)
        {
            SetInputsEnabled(this, enable);
        }

        private static void SetInputsEnabled(Control parent, bool enable)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is TextBox || control is ListControl || control is CheckBox)
                    ((WebControl)control).Enabled = enable;
                SetInputsEnabled(control, enable);
            }
        }
    }
}
