/*
 * Edits a list of transport-rule property name/value pairs held in gvProperties, relying on
 * ItemsGridBase for GetItems and SetItems. The host sets PropertiesNamesList and
 * EnableCustomProperty, both kept in view state, before the first load so Page_Load can fill
 * ddlProperties and show the custom-name row. Add and delete rebuild the whole list from the grid
 * rows through GetGridItem and rebind it through SetItems, which also toggles the delete button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class TransportRuleManageProperties : ItemsGridBase<TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter>
    {
        private const string PropertiesNamesListKeyName = "PropertiesNamesList";
        private const string EnableCustomPropertyKeyName = "EnableCustomProperty";

        public List<string> PropertiesNamesList
        {
            get
            {
                // When nothing is stored a fresh empty list is returned, so changes to it are kept
                // only if the list is assigned back.
                return this.ViewState[PropertiesNamesListKeyName] is null ? new() : this.ViewState[PropertiesNamesListKeyName] as List<string>;
            }
            set
            {
                this.ViewState[PropertiesNamesListKeyName] = value;
            }
        }

        public bool EnableCustomProperty
        {
            get
            {
                return this.ViewState[EnableCustomPropertyKeyName] is null ? false : (bool)this.ViewState[EnableCustomPropertyKeyName];
            }
            set
            {
                this.ViewState[EnableCustomPropertyKeyName] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Each name serves as both display text and value of its dropdown item.
                var properties = PropertiesNamesList.Select(x => new TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter { Name = x, Value = x }).ToList();
                ddlProperties.DataSource = properties;
                ddlProperties.DataBind();

                if (GetItems(SelectedState.All).Count == 0)
                {
                    btnDelete.Visible = false;
                }

                if (EnableCustomProperty)
                {
                    customPropertyRow.Visible = true;
                }

                // A GUID-based group keeps validation of this instance apart from other instances
                // on the same page.
                var valGroup = $"{Guid.NewGuid()}-AddNewParameter";
                valPropertyValue.ValidationGroup = valGroup;
                btnAdd.ValidationGroup = valGroup;
            }

            base.Page_Load(sender, e);
        }

        protected override GridView Grid
        {
            get { return gvProperties; }
        }

        protected override bool Compare(TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter first, TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter second)
        {
            // Items match when Name and Value are equal after trimming, ignoring case, so "
            // Subject "/"abc" equals "subject"/"ABC".
            return string.Compare(first.Name.ToUpper().Trim(), second.Name.ToUpper().Trim(), true) == 0
                && string.Compare(first.Value.ToUpper().Trim(), second.Value.ToUpper().Trim(), true) == 0;
        }

        protected override TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter GetGridItem(GridViewRow row, SelectedState state)
        {
            CheckBox chk = (CheckBox)row.FindControl("chkSelect");
            // Returns null for a row without chkSelect or whose checkbox does not match state;
            // otherwise rebuilds the item from the row's Id data key and its name and value
            // literals.
            if (chk is null || (state == SelectedState.Selected && !chk.Checked) || (state == SelectedState.Unselected && chk.Checked))
            {
                return null;
            }

            var item = new TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter();
            item.Id = (int)gvProperties.DataKeys[row.RowIndex]["Id"];
            item.Name = ((Literal)row.FindControl("litName")).Text;
            item.Value = ((Literal)row.FindControl("litValue")).Text;

            return item;
        }

        public override void SetItems(IEnumerable<TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter> items)
        {
            // A null list is bound as an empty one.
            if (items is null)
            {
                items = new List<TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter>();
            }

            base.SetItems(items);

            // Checked after binding, so the delete button appears only while rows exist.
            btnDelete.Visible = gvProperties.Rows.Count > 0;
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            // Keeping only unchecked rows removes the checked ones.
            var items = GetItems(SelectedState.Unselected);
            SetItems(items);
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            List<TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter> items = GetItems(SelectedState.All);

            // The new Id is the current count plus one, e.g. 4 after three rows; a non-blank
            // custom name, when enabled, takes precedence over the dropdown choice.
            items.Add(new TalleRex.Providers.HostedSolution.ExchangeTransportRulePropertyParameter()
            {
                Id = items.Count + 1,
                Name = EnableCustomProperty && !string.IsNullOrWhiteSpace(txtCustomProperty.Text) ? txtCustomProperty.Text.Trim() : ddlProperties.SelectedValue,
                Value = txtPropertyValue.Text.Trim()
            });
            SetItems(items);

            // Resets the inputs so the next entry starts empty.
            ddlProperties.ClearSelection();
            txtPropertyValue.Text = string.Empty;
            txtCustomProperty.Text = string.Empty;
        }
    }
}
