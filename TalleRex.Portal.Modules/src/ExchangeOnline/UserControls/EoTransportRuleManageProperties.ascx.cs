/*
 * Keeps a grid of name/value property entries for a transport rule. A user adds an entry by
 * picking a name from a dropdown, or by typing a custom name when that is enabled, and entering a
 * value. A user removes entries by checking rows and pressing Delete. Both actions read the
 * current rows with GetItems, change that list and rebind it through SetItems, which also decides
 * whether Delete shows. The name list and the custom-name switch are kept in ViewState and must be
 * set before the first load.
 */
namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;    
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using ES = TalleRex.EnterpriseServer;
    using TalleRex.Portal.UserControls;
    using TalleRex.Providers.ExchangeOnlineServices;

    public partial class EoTransportRuleManageProperties : Portal.UserControls.ItemsGridBase<ExchangeOnlineTransportRulePropertyParameter>
    {
        #region Properties

        private const string PropertiesNamesListKeyName = "PropertiesNamesList";
        /// <summary>
        /// Callers must assign a whole list through the setter, because a fresh empty list returned
        /// by the getter is not stored.
        /// </summary>
        public List<string> PropertiesNamesList
        {
            get
            {
                if (ViewState[PropertiesNamesListKeyName] == null)
                {
                    return new List<string>();
                }
                else
                {
                    return ViewState[PropertiesNamesListKeyName] as List<string>;
                }
            }
            set
            {
                ViewState[PropertiesNamesListKeyName] = value;
            }
        }

        private const string EnableCustomPropertyKeyName = "EnableCustomProperty";
        /// <summary>
        /// Defaults to false when never set. When true, btnAdd prefers a non-blank custom name over
        /// the dropdown choice.
        /// </summary>
        public bool EnableCustomProperty
        {
            get
            {
                if (ViewState[EnableCustomPropertyKeyName] == null)
                {
                    return false;
                }
                else
                {
                    // The stored value must be a bool, or this cast throws.
                    return (bool)ViewState[EnableCustomPropertyKeyName];
                }
            }
            set
            {
                ViewState[EnableCustomPropertyKeyName] = value;
            }
        }
        #endregion

        #region Page Events
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Each property name serves as both Name and Value, so the dropdown shows and
                // submits the same string.
                var propListSource = PropertiesNamesList.Select(x => new ExchangeOnlineTransportRulePropertyParameter
                {
                    Name = x,
                    Value = x
                }).ToList();
                ddlProperties.DataSource = propListSource;
                ddlProperties.DataBind();

                // On first load with no rows, Delete starts hidden.
                if (GetItems(SelectedState.All).Count == 0)
                {
                    btnDelete.Visible = false;
                }

                // Read only on first load, so EnableCustomProperty must be set before then.
                if(EnableCustomProperty)
                {
                    customPropertyRow.Visible = true;
                }

                // A new Guid per instance gives each copy of this control on a page its own
                // validation group, so its Add button checks only its own value validator.
                string uniqueName = string.Format("{0}-AddNewParameter", Guid.NewGuid());
                valPropertyValue.ValidationGroup = uniqueName;
                btnAdd.ValidationGroup = uniqueName;
            }

            // Runs on every request, after the first-load setup above.
            base.Page_Load(sender, e);
        }
        #endregion

        #region Grid Implementation

        protected override GridView Grid
        {
            get
            {
                return gvProperties;
            }
        }

        /// <summary>
        /// Two entries match only when both Name and Value agree, ignoring case and outer spaces.
        /// The same name with another value is a different entry.
        /// </summary>
        protected override bool Compare(ExchangeOnlineTransportRulePropertyParameter first, ExchangeOnlineTransportRulePropertyParameter second)
        {

            // Name and Value must both be non-null, since ToUpper is called on each before
            // comparing.
            return string.Compare(first.Name.ToUpper().Trim(), second.Name.ToUpper().Trim(), true) == 0 &&
                string.Compare(first.Value.ToUpper().Trim(), second.Value.ToUpper().Trim(), true) == 0;
        }

        protected override ExchangeOnlineTransportRulePropertyParameter GetGridItem(GridViewRow row, SelectedState state)
        {
            CheckBox chk = (CheckBox)row.FindControl("chkSelect");
            // With All, every row that has the checkbox passes. Rows without chkSelect yield null
            // for every state.
            if (chk == null
                || ((state == SelectedState.Selected) && !chk.Checked)
                || ((state == SelectedState.Unselected) && chk.Checked))
            {
                return null;
            }

            // Id comes from the grid's data keys, so "Id" must be among its DataKeyNames.
            return new ExchangeOnlineTransportRulePropertyParameter
            {
                Id = (int)gvProperties.DataKeys[row.RowIndex]["Id"],
                Name = ((Literal)row.FindControl("litName")).Text,
                Value = ((Literal)row.FindControl("litValue")).Text,
            };
        }

        public override void SetItems(IEnumerable<ExchangeOnlineTransportRulePropertyParameter> items)
        {
            // A null list binds as empty, which also hides Delete.
            if (items == null)
            {
                items = new List<ExchangeOnlineTransportRulePropertyParameter>();
            }

            base.SetItems(items);

            // Delete visibility follows the row count after rebinding, so it hides once the last
            // entry goes.
            btnDelete.Visible = gvProperties.Rows.Count > 0;
                        
        }
        #endregion

        #region Events

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            // Deleting means rebinding with only the unchecked rows. Remaining rows keep their Ids
            // and are not renumbered.
            var unselected = GetItems(SelectedState.Unselected);
            SetItems(unselected);
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // On failed validation the inputs are left as typed, so they can be corrected.
            if(!Page.IsValid)
            {
                return;
            }

            // Rows are read back from the grid, so the list holds the Name and Value text each row
            // displays.
            var allItems = GetItems(SelectedState.All);

            // Id is one more than the row count before the add: three rows give Id 4.
            allItems.Add(new ExchangeOnlineTransportRulePropertyParameter
            {
                Id = allItems.Count + 1,
                Name = (EnableCustomProperty && !string.IsNullOrWhiteSpace(txtCustomProperty.Text)) ? txtCustomProperty.Text.Trim() : ddlProperties.SelectedValue,
                Value = txtPropertyValue.Text.Trim()
            });

            SetItems(allItems);

            // The inputs are reset only after a successful add, ready for the next entry.
            ddlProperties.ClearSelection();
            txtPropertyValue.Text = string.Empty;
            txtCustomProperty.Text = string.Empty;
        }

        #endregion
    }
}
