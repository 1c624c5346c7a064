/*
 * Shows an organization's locations in a drop-down, optionally headed by an "all" entry whose
 * value is -1. The organization and package start from the request and panel values. When
 * OrganizationDropBoxId names a sibling drop-down, BindVariables replaces them with the
 * organization selected there before each service call. BindLocations fills the list on the first
 * request only. A value set through LocationId is kept in _locationToSelect and applied by
 * UpdateLocationSelected both at set time and after each rebind, so it can be set before or after
 * the items exist.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class LocationSelector : TalleRexControlBase
    {
        /// <summary>
        /// These field initializers run when the control is constructed; BindVariables may
        /// overwrite both before any service call.
        /// </summary>
        private int _orgId = PanelRequest.ItemID;
        private int _packageId = PanelSecurity.PackageId;
        /// <summary>
        /// Pending value for LocationId; it is re-applied after BindLocations rebuilds the items
        /// and is returned while no item is selected.
        /// </summary>
        private string _locationToSelect;

        [IDReferenceProperty]
        [TypeConverter(typeof(ControlIDConverter))]

        public string OrganizationDropBoxId
        {
            get;
            set;
        }

        public string SelectedValue
        {
            get;
            set;
        }

        public string LocationId
        {
            get
            {
                try
                {
                    // With no selected item the pending value is returned, and any exception while
                    // reading gives an empty string.
                    return (ddlLocation.SelectedItem != null)
                        ? ddlLocation.SelectedItem.Value
                        : _locationToSelect;
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                _locationToSelect = value;
                // If the items are not bound yet, nothing matches here and BindLocations applies
                // the value later.
                UpdateLocationSelected();
            }
        }

        public int LocationIdInt
        {
            get
            {
                // Empty gives 0, and the "all" entry's "-1" parses to -1.
                if (!string.IsNullOrEmpty(LocationId))
                    return int.Parse(LocationId);

                return 0;
            }
            set
            {
                LocationId = value.ToString();
            }
        }

        public string LocationIdStr
        {
            get
            {
                // Only positive ids are looked up, so the "all" entry and an empty selection both
                // give an empty string; the result is the location's LocationId from the service,
                // not the numeric list value.
                if (LocationIdInt > 0)
                {
                    BindVariables();
                    return ES.Services.Organizations.GetOrganizationLocation(_orgId, LocationIdInt).LocationId;
                }
                return "";
            }
        }

        public bool IsLocationAllowed
        {
            get
            {
                BindVariables();
                return PackagesHelper.IsQuotaEnabled(_packageId, "HostedSolution.Locations");
            }
        }

       private string AddAllKey => "AddAll_" + ID;

        public bool AddAll
        {
            // Unset view state means false.
            get { return (bool)(ViewState[AddAllKey] ?? false); }
            set { ViewState[AddAllKey] = value; }
        }

        public int LocationsCount => ddlLocation.Items.Count;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Items are only bound on the first request; on postbacks the list keeps its own view
            // state.
            if (!IsPostBack)
                BindLocations();
            // Assigned on every load, so OnClientSelect must be set before Page_Load runs.
            ddlLocation.OnClientClick = OnClientSelect;
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Auto postback is on only while a Changed handler is attached; otherwise a new choice
            // is seen only on the next postback.
            ddlLocation.AutoPostBack = Changed != null;
            // This runs in PreRender, so a matching SelectedValue overrides any selection made
            // through LocationId; an unmatched value changes nothing.
            if (!string.IsNullOrEmpty(SelectedValue))
            {
                var item = ddlLocation.Items.FindByValue(SelectedValue);
                if (item != null)
                {
                    ddlLocation.SelectedIndex = ddlLocation.Items.IndexOf(item);
                }
            }
            
        }

        private void BindVariables()
        {
            if (!string.IsNullOrEmpty(OrganizationDropBoxId))
            {
                // The referenced control must be a BootstrapDropDownList found through Parent; if
                // no organization matches its value, the defaults stay.
                var entVal = ((BootstrapDropDownList)Parent.FindControl(OrganizationDropBoxId)).SelectedValue;
                var org = ES.Services.Organizations.GetOrganizationById(entVal);
                if (org != null)
                {
                    _orgId = org.Id;
                    _packageId = org.PackageId;
                }
            }
        }

        public void BindLocations()
        {
            BindVariables();

            var locations = ES.Services.Organizations.GetOrganizationLocationsFromDb(_orgId, true);

            ddlLocation.Items.Clear();

            // The "all" entry is added first and preselected, so it stays selected unless
            // UpdateLocationSelected finds a match.
            if (AddAll)
            {
                var itemAll = new ListItem
                {
                    Text = GetLocalizedString("OrganizationLocationAll"),
                    Value  = "-1",
                    Selected = true
                };
                ddlLocation.Items.Add(itemAll);
            }

            foreach (var location in locations)
            {
                var item = new ListItem
                {
                    Text = location.LocationName ?? GetLocalizedString("OrganizationLocationDefault"),
                    Value = location.Id.ToString(),
                    Selected = false
                };
                ddlLocation.Items.Add(item);
            }
            UpdateLocationSelected();
        }

        private void UpdateLocationSelected()
        {
            // Only the first item whose value equals the pending value is selected; with no match,
            // or a null pending value, the current selection is left as is.
            foreach (ListItem item in ddlLocation.Items)
            {
                if (item.Value != _locationToSelect)
                    continue;

                ddlLocation.ClearSelection();
                item.Selected = true;

                return;
            }
        }

        public event EventHandler Changed;

        protected void ddlLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            Changed?.Invoke(this, e);
        }

        public string OnClientSelect { get; set; } = "";
    }
}
