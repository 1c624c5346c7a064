using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
    /// <summary>
    /// The search field of the top bar (SmartAdminTop's globalSearch): the text typed is Text (no search page
    /// is defined).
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
