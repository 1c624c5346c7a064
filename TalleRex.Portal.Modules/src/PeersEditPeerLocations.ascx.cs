/*
 * Edits which organization locations a peer may use. On first load BindUser reads the stored
 * settings and keeps the location ids in view state. It then builds a JSON tree of organizations
 * and their locations in hdnLocations for client script. Saving reads that JSON back from the same
 * field, collects the checked ids and stores them together with the all-locations flag. Both save
 * buttons share SaveUser and differ only in whether they redirect.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal
{
    public partial class PeersEditPeerLocations : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Registered outside the IsPostBack check, so the script is included on every render.
            Page.ClientScript.RegisterClientScriptInclude("knockout", ResolveUrl("~/Scripts/knockout-3.4.0.js"));

            if (!IsPostBack)
            {
                BindUser();
            }
        }

        private void BindUser()
        {
            var info = ES.Services.Users.GetUserPeerLocations(PanelRequest.PeerID);
            
            chkAllLocations.Checked = info.AllLocations;

            // View state lets the ids survive postbacks; BindLocations reads them to mark entries
            // as checked.
            LocationIds = info.LocationIds;

            BindLocations();
        }

        private void BindLocations()
        {
            // Null entries and entries with a non-positive id are dropped before anything else
            // uses the list.
            var locations = ES.Services.Organizations
                .GetPeerAvailableOrganizationLocations(PanelRequest.PeerID)
                .Where(o => o != null && o.Id > 0)
                .ToArray();

            // The total counts the stored location ids, not the locations listed below.
            lblTotal.Text = LocationIds.Length.ToString();

            //here limit locations by organization quota
            
            var availableOrganizationIds = locations
                .Select(o => o.ItemId)
                .Distinct()
                .Select(o => new { itemId = o, org = ES.Services.Organizations.GetOrganization(o) })
                .Where(o => o.org != null)
                .Where(o => Utils.CheckQouta("HostedSolution.Locations", PackagesHelper.GetCachedPackageContext(o.org.PackageId)))
                .Select(o => o.itemId)
                .ToArray();

            // Keeps only locations whose organization exists and whose cached package passes the
            // "HostedSolution.Locations" quota check, with one GetOrganization call per distinct
            // ItemId. It then groups them by organization, and a location is checked when its id
            // is in LocationIds.
            var model = locations
                .Where(o => availableOrganizationIds.Contains(o.ItemId))
                .GroupBy(o => new { o.ItemId, o.ItemName })
                .Select(o => new LocationModel
                    {
                        name = o.Key.ItemName,
                        items = o.Select(o1 => new LocationModel { name = o1.LocationName, id = o1.Id, @checked = LocationIds.Contains(o1.Id)  }).ToArray()
                    })
                .ToArray();

            // The root node has no name and holds the organization nodes, as in {items:[{name:org,
            // items:[{id:5, name:loc, checked:true}]}]}.
            hdnLocations.Value = new JavaScriptSerializer().Serialize(new LocationModel { items = model });
        }

        /// <summary>
        /// Kept in view state, so the array round-trips through the page between requests.
        /// </summary>
        public int[] LocationIds
        {
            get { return (int[])ViewState["LocationIds"]; }
            set { ViewState["LocationIds"] = value; }
        }


        private void SaveUser(bool redirect)
        {
            try
            {
                // Flattens the two levels posted back, organizations then locations, keeping
                // checked ids; the example tree yields [5].
                LocationIds = new JavaScriptSerializer().Deserialize<LocationModel>(hdnLocations.Value)
                    .items
                    .SelectMany(o => o.items)
                    .Where(o => o.@checked)
                    .Select(o => o.id)
                    .ToArray();

                // The flag and the id list are sent together, so the ids are saved even when all
                // locations are allowed.
                ES.Services.Users.SetUserPeerLocations(new UserPeerLocationsInfo
                    {
                        UserId = PanelRequest.PeerID,
                        AllLocations = chkAllLocations.Checked,
                        LocationIds = LocationIds
                    });

            }
            catch (Exception ex)
            {
                ShowErrorMessage("PEER_DELETE_PEER", ex);
                return;
            }
  
            // Save and Exit redirects, while Save stays with a success message; neither happens
            // after an error.
            if (redirect)
            {
                RedirectBack();
            }
            else
            {
                ShowSuccessMessage("REQUEST_COMPLETED_SUCCESFULLY");
            }
        }

        private void DeleteUser()
        {
            try
            {
                // A negative result is a code shown to the user; the redirect happens only on
                // success.
                int result = PortalUtils.DeleteUserAccount(PanelRequest.PeerID, true, null, null);
                if (result < 0)
                {
                    ShowResultMessage(result);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("PEER_DELETE_PEER", ex);
                return;
            }

            RedirectBack();
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveUser(false);
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            SaveUser(true);
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectBack();
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            DeleteUser();
        }


        private void RedirectBack()
        {
            Response.Redirect(NavigateURL("UserID", PanelSecurity.SelectedUserId.ToString()));
        }

        /// <summary>
        /// One shape serves every tree level: root and organization nodes use name and items, and
        /// location leaves use id, name and checked. The lower-case names are the JSON keys the
        /// serializer writes and reads.
        /// </summary>
        private class LocationModel
        {
            public LocationModel[] items { get; set; }
            public int id { get; set; }
            public string name { get; set; }
            public bool @checked { get; set; }
        }
    }
}
