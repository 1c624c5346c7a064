using System;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.SkinControls
{
    /// <summary>The drop-down of the bootstrap skin (service levels, ...): a DropDownList that also tells the chosen item's text.</summary>
    public class BootstrapKODropdownList : DropDownList
    {
        public string SelectedText => SelectedItem?.Text;
    }
}

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// A list of domain names (a registrar's name servers) edited one a line; Value is the list joined by ";".
    /// </summary>
    public class EditDomainsList : UserControl
    {
        private readonly TextBox txtDomains = new TextBox { ID = "txtDomains", TextMode = TextBoxMode.MultiLine, Rows = 4, CssClass = "form-control" };

        public string Value
        {
            get
            {
                return string.Join(";", (txtDomains.Text ?? "").Split(new[] { '\r', '\n', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(d => d.Trim()).Where(d => d.Length > 0));
            }
            set { txtDomains.Text = string.Join(Environment.NewLine, (value ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(txtDomains);
        }
    }

    /// <summary>The folding section of the modules whose designer files name it in this namespace (see TalleRex.Portal.CollapsiblePanel).</summary>
    public class CollapsiblePanel : TalleRex.Portal.CollapsiblePanel
    {
    }
}

namespace TalleRex.Portal
{
    /// <summary>The portal's version (of its modules' assembly), as the skin's footer shows it.</summary>
    public class ProductVersion : UserControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(typeof(ProductVersion).Assembly.GetName().Version.ToString());
        }
    }

    /// <summary>
    /// A time of day picked as hour and minute (a schedule's start time); SelectedValue carries it on today's date.
    /// </summary>
    public class ScheduleTime : UserControl
    {
        private readonly DropDownList ddlHour = new DropDownList { ID = "ddlHour" };
        private readonly DropDownList ddlMinute = new DropDownList { ID = "ddlMinute" };

        public ScheduleTime()
        {
            for (var h = 0; h < 24; h++) ddlHour.Items.Add(new ListItem(h.ToString("00"), h.ToString()));
            for (var m = 0; m < 60; m += 5) ddlMinute.Items.Add(new ListItem(m.ToString("00"), m.ToString()));
        }

        public DateTime SelectedValue
        {
            get { return DateTime.Today.AddHours(int.Parse(ddlHour.SelectedValue)).AddMinutes(int.Parse(ddlMinute.SelectedValue)); }
            set
            {
                ddlHour.SelectedValue = value.Hour.ToString();
                ddlMinute.SelectedValue = (value.Minute - value.Minute % 5).ToString();
            }
        }

        public bool Enabled
        {
            get { return ddlHour.Enabled; }
            set { ddlHour.Enabled = ddlMinute.Enabled = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(ddlHour);
            Controls.Add(new LiteralControl(":"));
            Controls.Add(ddlMinute);
        }
    }

    /// <summary>An account's postal address and phone numbers, one text box each.</summary>
    public class ContactDetails : UserControl
    {
        private readonly TextBox txtAddress = Box("txtAddress");
        private readonly TextBox txtCity = Box("txtCity");
        private readonly TextBox txtState = Box("txtState");
        private readonly TextBox txtZip = Box("txtZip");
        private readonly TextBox txtCountry = Box("txtCountry");
        private readonly TextBox txtPrimaryPhone = Box("txtPrimaryPhone");
        private readonly TextBox txtSecondaryPhone = Box("txtSecondaryPhone");
        private readonly TextBox txtFax = Box("txtFax");

        private static TextBox Box(string id) => new TextBox { ID = id, CssClass = "form-control" };

        public string Address { get => txtAddress.Text; set => txtAddress.Text = value; }
        public string City { get => txtCity.Text; set => txtCity.Text = value; }
        public string State { get => txtState.Text; set => txtState.Text = value; }
        public string Zip { get => txtZip.Text; set => txtZip.Text = value; }
        public string Country { get => txtCountry.Text; set => txtCountry.Text = value; }
        public string PrimaryPhone { get => txtPrimaryPhone.Text; set => txtPrimaryPhone.Text = value; }
        public string SecondaryPhone { get => txtSecondaryPhone.Text; set => txtSecondaryPhone.Text = value; }
        public string Fax { get => txtFax.Text; set => txtFax.Text = value; }

        /// <summary>Whether the form shows the "managed by" part; this plain form has none to show.</summary>
        public bool ManagedByVisible { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            foreach (var box in new[] { txtAddress, txtCity, txtState, txtZip, txtCountry, txtPrimaryPhone, txtSecondaryPhone, txtFax })
            {
                Controls.Add(new LiteralControl("<div class=\"form-group\"><label for=\"" + box.ID + "\">" + box.ID.Substring(3) + "</label>"));
                Controls.Add(box);
                Controls.Add(new LiteralControl("</div>"));
            }
        }
    }
}
