using System;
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

        public bool Enabled
        {
            get => _password.Enabled;
            set => _password.Enabled = value;
        }
    }

    /// <summary>An e-mail address field.</summary>
    public class EmailControl : UserControl
    {
        private readonly TextBox _email = new TextBox { ID = "txtEmail", CssClass = "form-control" };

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
    /// <summary>
    /// Whether to send the new user a password request, and where: by e-mail to Email or by text message to
    /// Mobile (one of the two).
    /// </summary>
    public class SendToControl : UserControl
    {
        private readonly CheckBox _send = new CheckBox { ID = "chkSendPasswordRequest" };
        private readonly RadioButton _byEmail = new RadioButton { ID = "rbEmail", GroupName = "SendTo", Checked = true, Text = "Email" };
        private readonly RadioButton _byMobile = new RadioButton { ID = "rbMobile", GroupName = "SendTo", Text = "Mobile" };
        private readonly TextBox _email = new TextBox { ID = "txtEmail", CssClass = "form-control" };
        private readonly TextBox _mobile = new TextBox { ID = "txtMobile", CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_send);
            Controls.Add(_byEmail);
            Controls.Add(_email);
            Controls.Add(_byMobile);
            Controls.Add(_mobile);
        }

        public bool IsRequestSend => _send.Checked;
        public bool SendEmail => IsRequestSend && _byEmail.Checked;
        public bool SendMobile => IsRequestSend && _byMobile.Checked;
        public string Email => _email.Text.Trim();
        public string Mobile => _mobile.Text.Trim();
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
    /// <summary>
    /// A bar of Progress (and a second part, ProgressTwo) out of Total, with Available shown beside it;
    /// a Total of 0 draws an empty bar.
    /// </summary>
    public class Gauge : UserControl
    {
        public int Total { get; set; }
        public int Progress { get; set; }
        public int ProgressTwo { get; set; }
        public int Available { get; set; }

        private int Percent(int value) => Total <= 0 ? 0 : (int)Math.Min(100, Math.Max(0, (long)value * 100 / Total));

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"progress\" title=\"" + Progress + " / " + Total + "\">");
            writer.Write("<div class=\"progress-bar\" style=\"width:" + Percent(Progress) + "%\"></div>");
            if (ProgressTwo > 0)
                writer.Write("<div class=\"progress-bar progress-bar-warning\" style=\"width:" + Percent(ProgressTwo) + "%\"></div>");
            writer.Write("</div><span class=\"gauge-available\">" + Available + "</span>");
        }
    }

    /// <summary>
    /// Edits one limit: a number, or -1 when the Unlimited box (labelled UnlimitedText) is ticked. While
    /// ParentQuotaValue limits the value (anything but -1), Unlimited is not offered.
    /// </summary>
    public class QuotaEditor : UserControl
    {
        private readonly TextBox _value = new TextBox { ID = "txtQuotaValue", CssClass = "form-control" };
        private readonly CheckBox _unlimited = new CheckBox { ID = "chkUnlimited", Text = "Unlimited" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_value);
            Controls.Add(_unlimited);
        }

        public string UnlimitedText
        {
            get => _unlimited.Text;
            set => _unlimited.Text = value;
        }

        public int ParentQuotaValue
        {
            get => (int?)ViewState["ParentQuotaValue"] ?? -1;
            set
            {
                ViewState["ParentQuotaValue"] = value;
                _unlimited.Visible = value == -1;
                if (value != -1) _unlimited.Checked = false;
            }
        }

        public int QuotaValue
        {
            get => _unlimited.Visible && _unlimited.Checked ? -1 : int.TryParse(_value.Text.Trim(), out var v) ? v : 0;
            set
            {
                _unlimited.Checked = value == -1 && _unlimited.Visible;
                _value.Text = value == -1 ? "" : value.ToString();
            }
        }
    }
}
