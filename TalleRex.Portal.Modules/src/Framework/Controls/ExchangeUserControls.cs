using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    // The accounts of the dynamic distribution group models (TalleRex.Providers.HostedSolution) that the screens hand in and read back.
    using ExchangeAccount = TalleRex.Providers.HostedSolution.ExchangeAccount;

    /// <summary>
    /// An e-mail address of the organization in PanelRequest.ItemID: the account name and one of the
    /// organization's domains; Email is "account@domain".
    /// </summary>
    public class EmailAddress : TalleRexControlBase
    {
        private readonly TextBox _account = new TextBox { ID = "txtAccount", CssClass = "form-control" };
        private readonly DropDownList _domains = new DropDownList { ID = "ddlDomains", CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_account);
            Controls.Add(new LiteralControl("@"));
            Controls.Add(_domains);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
            if (!IsPostBack && _domains.Items.Count == 0)
                BindDomains();
        }

        private void BindDomains()
        {
            var selected = _domains.SelectedValue;
            _domains.Items.Clear();
            foreach (var domain in ES.Services.Organizations.GetOrganizationDomains(PanelRequest.ItemID) ?? new OrganizationDomainName[0])
                _domains.Items.Add(new ListItem(domain.DomainName, domain.DomainName));
            Utils.SelectListItem(_domains, selected);
        }

        public string AccountName
        {
            get { EnsureChildControls(); return _account.Text.Trim(); }
            set { EnsureChildControls(); _account.Text = value; }
        }

        public string DomainName
        {
            get
            {
                EnsureChildControls();
                if (_domains.Items.Count == 0) BindDomains();
                return _domains.SelectedValue;
            }
            set
            {
                EnsureChildControls();
                if (_domains.Items.Count == 0) BindDomains();
                Utils.SelectListItem(_domains, value);
            }
        }

        /// <summary>
        /// The domains to choose from when they are not the selected organization's (another organization's, on the
        /// move-user screen); an empty list falls back to the organization's own domains when a domain is read or set.
        /// </summary>
        public OrganizationDomainName[] DomainList
        {
            set
            {
                EnsureChildControls();
                var selected = _domains.SelectedValue;
                _domains.Items.Clear();
                foreach (var domain in value ?? new OrganizationDomainName[0])
                    _domains.Items.Add(new ListItem(domain.DomainName, domain.DomainName));
                Utils.SelectListItem(_domains, selected);
            }
        }

        public string Email => AccountName + "@" + DomainName;
    }

    /// <summary>The tab strip of an organization user's pages; each tab opens its control for the same account.</summary>
    public class UserTabs : TalleRexControlBase
    {
        public string SelectedTab { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            var tabs = new List<Tab> { CreateTab("edit_user", "Tab.General"), CreateTab("user_personal_folder", "Tab.PersonalFolder") };
            writer.Write("<ul class=\"nav nav-tabs\">");
            foreach (var tab in tabs)
            {
                writer.Write(string.Equals(tab.Id, SelectedTab, StringComparison.OrdinalIgnoreCase) ? "<li class=\"active\">" : "<li>");
                writer.Write("<a href=\"" + Page.ResolveUrl(tab.Url) + "\">");
                writer.WriteEncodedText(tab.Name ?? tab.Id);
                writer.Write("</a></li>");
            }
            writer.Write("</ul>");
        }

        private Tab CreateTab(string id, string text)
        {
            return new Tab(id, GetLocalizedString(text) ?? text.Substring(4),
                HostModule.EditUrl("AccountID", PanelRequest.AccountID.ToString(), id,
                    "SpaceID=" + PanelSecurity.PackageId, "ItemID=" + PanelRequest.ItemID));
        }
    }

    /// <summary>A drive letter for a mapped drive: none, or D to Z.</summary>
    public class DriveLetterSelector : UserControl
    {
        private readonly DropDownList _letters = new DropDownList { ID = "ddlDriveLetter", CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            _letters.Items.Add(new ListItem("", ""));
            for (var letter = 'D'; letter <= 'Z'; letter++)
                _letters.Items.Add(new ListItem(letter + ":", letter.ToString()));
            Controls.Add(_letters);
        }

        public string DriveLetter
        {
            get { EnsureChildControls(); return _letters.SelectedValue; }
            set
            {
                EnsureChildControls();
                var letter = (value ?? "").TrimEnd(':', '\\').ToUpperInvariant();
                if (letter != "" && _letters.Items.FindByValue(letter) == null)
                    _letters.Items.Add(new ListItem(letter + ":", letter));
                Utils.SelectListItem(_letters, letter);
            }
        }
    }

    /// <summary>
    /// A list of Exchange accounts (the rule's senders, recipients, members...): SetItems shows them, GetItems
    /// reads them back. CacheItems, when set, are the accounts the caller has already loaded.
    /// </summary>
    public class AccountsList : ItemsGridBase<ExchangeAccount>
    {
        private readonly GridView _grid = new GridView { ID = "gvAccounts", AutoGenerateColumns = false, CssClass = "table table-striped", DataKeyNames = new[] { "AccountName" } };

        public List<ExchangeAccount> CacheItems
        {
            get { return ViewState["CacheItems"] as List<ExchangeAccount>; }
            set { ViewState["CacheItems"] = value; }
        }

        protected override GridView Grid { get { EnsureChildControls(); return _grid; } }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            _grid.Columns.Add(new TemplateField { ItemTemplate = new SelectBoxTemplate() });
            _grid.Columns.Add(new BoundField { DataField = "DisplayName" });
            _grid.Columns.Add(new BoundField { DataField = "PrimaryEmailAddress" });
            Controls.Add(_grid);
        }

        public void SetItems(ExchangeAccount[] items) => base.SetItems(items ?? new ExchangeAccount[0]);

        protected override bool Compare(ExchangeAccount first, ExchangeAccount second)
        {
            return string.Equals(first.AccountName, second.AccountName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The row's account, from the loaded ones (CacheItems, else the ones set), when it is in the state asked.</summary>
        protected override ExchangeAccount GetGridItem(GridViewRow row, SelectedState state)
        {
            var selected = ((CheckBox)row.FindControl("chkSelect")).Checked;
            if (state == SelectedState.Selected && !selected || state == SelectedState.Unselected && selected)
                return null;
            // Under Mono the grid's data keys do not come back on a postback: then the row's e-mail address finds the account.
            var name = row.RowIndex < Grid.DataKeys.Count ? (string)Grid.DataKeys[row.RowIndex].Value : null;
            var email = System.Web.HttpUtility.HtmlDecode(row.Cells[2].Text);
            return (CacheItems ?? new List<ExchangeAccount>()).Concat(OriginalItems ?? new ExchangeAccount[0])
                .FirstOrDefault(a => name != null ? string.Equals(a.AccountName, name, StringComparison.OrdinalIgnoreCase)
                    : string.Equals(a.PrimaryEmailAddress, email, StringComparison.OrdinalIgnoreCase))
                ?? new ExchangeAccount { AccountName = name, DisplayName = row.Cells[1].Text, PrimaryEmailAddress = row.Cells[2].Text };
        }

        private class SelectBoxTemplate : ITemplate
        {
            public void InstantiateIn(Control container) => container.Controls.Add(new CheckBox { ID = "chkSelect" });
        }
    }
}

namespace TalleRex.Portal.ExchangeServer.UserControls.Locations
{
    /// <summary>
    /// A postal address with phones. The country list is the enterprise server's; CountrySelectedIndexChanged fills
    /// the state selector with the selected country's states (free text where it has none).
    /// </summary>
    public class LocationAddress : UserControl
    {
        private readonly TextBox _street = new TextBox { ID = "txtStreet", CssClass = "form-control" };
        private readonly TextBox _address2 = new TextBox { ID = "txtAddress2", CssClass = "form-control" };
        private readonly TextBox _city = new TextBox { ID = "txtCity", CssClass = "form-control" };
        private readonly TextBox _postalCode = new TextBox { ID = "txtPostalCode", CssClass = "form-control" };
        private readonly DropDownList _country = new DropDownList { ID = "ddlCountry", CssClass = "form-control", AutoPostBack = true };
        private readonly TextBox _phone = new TextBox { ID = "txtPhone", CssClass = "form-control" };
        private readonly TextBox _secondaryPhone = new TextBox { ID = "txtSecondaryPhone", CssClass = "form-control" };
        private readonly TextBox _fax = new TextBox { ID = "txtFax", CssClass = "form-control" };
        private StateSelector _state;
        private Country[] _countries;

        private Country[] Countries => _countries ?? (_countries = ES.Services.RegionalDataNoSecure.GetAllCountries() ?? new Country[0]);

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            _state = (StateSelector)Page.LoadControl("~/DesktopModules/ExchangeServer/UserControls/StateSelector.ascx");
            _state.ID = "stateSelector";
            _country.SelectedIndexChanged += (s, e) => CountrySelectedIndexChanged();
            foreach (var control in new Control[] { _street, _address2, _city, _state, _postalCode, _country, _phone, _secondaryPhone, _fax })
                Controls.Add(control);
            if (!Page.IsPostBack)
            {
                _country.Items.Add(new ListItem("", ""));
                foreach (var country in Countries)
                    _country.Items.Add(new ListItem(country.Name, country.Code));
                CountrySelectedIndexChanged();
            }
        }

        public void CountrySelectedIndexChanged()
        {
            EnsureChildControls();
            _state.CountryCode = _country.SelectedValue;
            _state.RefreshItems();
            _state.RefreshVisibleElements();
            // As the payment profile's address: a state is required only where the country demands one and it is typed.
            _state.Required = !_state.IsDropDownListIsActive && Countries.Any(c => c.Code == _country.SelectedValue && c.IsStateRequired);
        }

        private TextBox Box(TextBox box) { EnsureChildControls(); return box; }

        public string Street { get => Box(_street).Text; set => Box(_street).Text = value; }
        public string Address2 { get => Box(_address2).Text; set => Box(_address2).Text = value; }
        public string City { get => Box(_city).Text; set => Box(_city).Text = value; }
        public string PostalCode { get => Box(_postalCode).Text; set => Box(_postalCode).Text = value; }
        public string PhoneNumber { get => Box(_phone).Text; set => Box(_phone).Text = value; }
        public string SecondaryPhone { get => Box(_secondaryPhone).Text; set => Box(_secondaryPhone).Text = value; }
        public string Fax { get => Box(_fax).Text; set => Box(_fax).Text = value; }

        public string State
        {
            get { EnsureChildControls(); return _state.State; }
            set { EnsureChildControls(); _state.State = value; }
        }

        public string Country
        {
            get { EnsureChildControls(); return _country.SelectedValue; }
            set
            {
                EnsureChildControls();
                if (!string.IsNullOrEmpty(value) && _country.Items.FindByValue(value) == null)
                    _country.Items.Add(new ListItem(value, value));
                Utils.SelectListItem(_country, value);
            }
        }

        public string ValidationGroup
        {
            set { EnsureChildControls(); _state.ValidationGroup = value; }
        }
    }
}
