/*
 * Shows a label and a text box as one control. Every public property reads or writes straight
 * through to the ModelLabelText label or the ModelText box, so the control stores no state of its
 * own.
 */
using System;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineModelFieldBox : System.Web.UI.UserControl
    {
        public string LabelText
        {
            get { return ModelLabelText.Text; }
            set { ModelLabelText.Text = value; }
        }

        public string Text
        {
            get { return ModelText.Text; }
            set { ModelText.Text = value; }
        }

        public bool IsMultilineTextMode
        {
            get { return ModelText.TextMode == System.Web.UI.WebControls.TextBoxMode.MultiLine; }
            // Setting false always picks SingleLine, so any other mode, such as Password, is
            // replaced. The getter is true only for MultiLine.
            set
            {
                ModelText.TextMode = value
                    ? System.Web.UI.WebControls.TextBoxMode.MultiLine
                    : System.Web.UI.WebControls.TextBoxMode.SingleLine;
            }
        }

        public int Rows
        {
            get { return ModelText.Rows; }
            set { ModelText.Rows = value; }
        }

        public bool ReadOnly
        {
            get { return ModelText.ReadOnly; }
            set { ModelText.ReadOnly = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
