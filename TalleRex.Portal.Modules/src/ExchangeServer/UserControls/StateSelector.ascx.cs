/*
 * Collects a state either from a drop-down of states for CountryCode or from a free text box.
 * RefreshItems loads the states from the regional service, and RefreshVisibleElements then shows
 * whichever input fits the item count. State, Required and IsDropDownListIsActive all depend on
 * that visibility, so callers should run RefreshItems and RefreshVisibleElements before using
 * them. ValidationProperty lets page validators check State.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;


namespace TalleRex.Portal.ExchangeServer.UserControls
{
    [ValidationProperty("State")]
    public partial class StateSelector : UserControl
    {
        /// <summary>
        /// The placeholder has an empty value, so the drop-down's required validator fails while it
        /// is selected.
        /// </summary>
        private ListItem _defaultItem = new ListItem { Text = "Select State", Value = "" };

        public bool Enabled
        {
            get { return ddlStates.Enabled; }
            set { ddlStates.Enabled = value; }
        }

        public string State
        {
            get
            {
                // The drop-down counts as active exactly when the text box is hidden.
                if (IsDropDownListIsActive) {
                    return ddlStates.SelectedValue;
                } 
                return txtState.Text;
            }
            set
            {
                if (IsDropDownListIsActive) {
                    // If the first lookup finds no item, a second call with the flag set to true
                    // is tried.
                    if (!Utils.SelectListItem(ddlStates, value, false)) Utils.SelectListItem(ddlStates, value, true);
                } 
                else {
                    txtState.Text = value;
                }
            }
        }

        public string ValidationGroup
        {
            set
            {
                valReqState.ValidationGroup = value;
                valReqStateDropDown.ValidationGroup = value;
            }
        }

        public bool IsDropDownListIsActive
        {
            get { return !txtState.Visible; }
        }

        public string EditModeValue { get; set; }
        public string CountryCode { get; set; }
        public bool ExcludeDefault { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            if ((!IsPostBack) && (!String.IsNullOrEmpty(EditModeValue)))
                State = EditModeValue;

        }

        public void RefreshVisibleElements()
        {
            // The drop-down is shown only when it holds at least one real state. With the
            // placeholder that needs more than one item, without it more than zero: a country with
            // no states and the placeholder has 1 item and gets the text box.
            if ((ddlStates.Items.Count > 1 && !ExcludeDefault) || (ddlStates.Items.Count > 0 && ExcludeDefault))
            {
                txtState.Visible = false;
                ddlStates.Visible = true;
                valReqStateDropDown.Style.Remove("display");
            }
            else
            {
                txtState.Visible = true;
                ddlStates.Visible = false;
                valReqState.Style.Remove("display");
            }
        }

        public void RefreshItems()
        {
            State[] StateRow = ES.Services.RegionalDataNoSecure.GetStatesByCountryCode(CountryCode);
            ddlStates.Items.Clear();
            ddlStates.DataSource = StateRow;
            ddlStates.DataTextField = "Name";
            ddlStates.DataValueField = "Code";
            ddlStates.DataBind();
            // Inserted after DataBind so the placeholder is at index 0 and is not cleared by
            // binding.
            if (!ExcludeDefault) ddlStates.Items.Insert(0, _defaultItem);
        }

        public bool Required
        {
            set
            {
                // Only the active input's validator checks: the hidden drop-down keeps its placeholder.
                valReqState.Enabled = value && !IsDropDownListIsActive;
                valReqState.Visible = value && !IsDropDownListIsActive;
                valReqStateDropDown.Enabled = value && IsDropDownListIsActive;
                valReqStateDropDown.Visible = value && IsDropDownListIsActive;
            }
        }

        public void RefreshTxtState()
        {
            txtState.Text = string.Empty;
        }

        public Unit Width
        {
            get { return txtState.Width; }
            set { txtState.Width = value; }
        }

        protected void ddlStates_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The hidden text box mirrors the drop-down value.
            if (IsDropDownListIsActive)
                txtState.Text = ddlStates.SelectedValue;
        }
    }
}
