using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
    /// <summary>A search field over a list (the remote users page's): the text typed is Text.</summary>
    public class SearchBox : UserControl
    {
        private readonly TextBox _text = new TextBox { ID = "txtSearchValue", CssClass = "form-control" };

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
