using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
    /// <summary>
    /// The search field of the top bar (SmartAdminTop's globalSearch). No line reads it and no search page is
    /// defined, so it is the field alone: the text typed is Text.
    /// </summary>
    public class BootstrapGlobalSearch : UserControl
    {
        private readonly TextBox _text = new TextBox { ID = "txtGlobalSearch", CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_text);
        }

        public string Text
        {
            get { EnsureChildControls(); return _text.Text.Trim(); }
            set { EnsureChildControls(); _text.Text = value; }
        }
    }
}
