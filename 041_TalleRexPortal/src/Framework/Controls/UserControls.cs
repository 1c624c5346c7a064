using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.UserControls
{
    /// <summary>A password field; ShowValue writes the current value back into the box (a password box empties itself).</summary>
    public class PasswordControl : UserControl
    {
        private readonly TextBox _password = new TextBox { ID = "txtPassword", TextMode = TextBoxMode.Password, CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_password);
        }

        public string Text
        {
            get => _password.Text;
            set
            {
                _password.Text = value;
                if (ShowValue) _password.Attributes["value"] = value;
            }
        }

        public bool ShowValue
        {
            get => (bool?)ViewState["ShowValue"] ?? false;
            set
            {
                ViewState["ShowValue"] = value;
                if (value) _password.Attributes["value"] = _password.Text;
                else _password.Attributes.Remove("value");
            }
        }

        public string ValidationGroup
        {
            get => _password.ValidationGroup;
            set => _password.ValidationGroup = value;
        }
    }

    /// <summary>An e-mail address field.</summary>
    public class EmailControl : UserControl
    {
        private readonly TextBox _email = new TextBox { ID = "txtEmail", TextMode = TextBoxMode.Email, CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_email);
        }

        public string Text
        {
            get => _email.Text.Trim();
            set => _email.Text = value;
        }
    }

    /// <summary>The title bar of a page: the title, the object it is about, and the icon of the action (add, edit, list).</summary>
    public class PageTitleControl : UserControl
    {
        public string TitlePage { get; set; }
        public string TitleDisplayName { get; set; }
        public ActionIconTypes VisibleActionIcon { get; set; } = ActionIconTypes.List;

        protected override void Render(HtmlTextWriter writer)
        {
            var icon = VisibleActionIcon == ActionIconTypes.Add ? "fa-plus" : VisibleActionIcon == ActionIconTypes.Edit ? "fa-pencil" : "fa-list";
            writer.Write("<h1 class=\"page-title txt-color-blueDark\"><i class=\"fa " + icon + " fa-fw\"></i> ");
            writer.WriteEncodedText(TitlePage ?? "");
            if (!string.IsNullOrEmpty(TitleDisplayName))
            {
                writer.Write(" <span>");
                writer.WriteEncodedText(TitleDisplayName);
                writer.Write("</span>");
            }
            writer.Write("</h1>");
        }
    }
}

namespace TalleRex.Portal
{
    /// <summary>
    /// One quota: "used of allocated", where used counts this item's own (QuotaUsedValue) and the others'
    /// (QuotaUsedOthersValue) and QuotaAvailable is what is left; a negative allocation means unlimited.
    /// </summary>
    public class QuotaViewer : UserControl
    {
        public int QuotaValue { get; set; }
        public int QuotaUsedValue { get; set; }
        public int QuotaUsedOthersValue { get; set; }
        public int QuotaAvailable { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            var used = QuotaUsedValue + QuotaUsedOthersValue;
            writer.Write("<span class=\"quota\">");
            writer.WriteEncodedText(QuotaValue < 0 ? used + " / Unlimited" : used + " / " + QuotaValue);
            writer.Write("</span>");
        }
    }
}
