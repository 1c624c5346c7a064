/*
 * Builds the tab strip for editing a peer and rebinds dlTabs on every load, postbacks included.
 * The General tab is always shown. The Locations tab is added only for an existing peer (PeerID
 * not 0) when any package of the user passes Utils.CheckQouta for "HostedSolution.Locations". Each
 * tab links through HostModule.EditUrl and carries PeerID, UserID and SpaceID.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.UserControls;

namespace TalleRex.Portal.UserControls
{
    public partial class PeerEditTabs : TalleRexControlBase
    {
        private string selectedTab;

        public string SelectedTab
        {
            get { return selectedTab; }
            set { selectedTab = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            BindTabs();
        }

        private void BindTabs()
        {
            var tabs = new List<Tab>();

            tabs.Add(CreateTab("edit_peer", "Tab.General"));

            if (PanelRequest.PeerID != 0)
            {
                // Fetches the user's packages from the enterprise server on every load and stops
                // at the first package whose cached context passes the quota check.
                if (ES.Services.Packages.GetPackages(PanelRequest.UserID).Any(package =>
                    Utils.CheckQouta("HostedSolution.Locations", PackagesHelper.GetCachedPackageContext(package.PackageId))))
                {
                    tabs.Add(CreateTab("edit_peer_locations", "Tab.Locations"));
                }
            }

            dlTabs.DataSource = tabs;
            dlTabs.DataBind();
        }

        private Tab CreateTab(string id, string text)
        {
            // The tab ID is also passed to EditUrl as the control key, and the text key is
            // localized.
            return new Tab(id, GetLocalizedString(text), HostModule.EditUrl(
                "PeerID", PanelRequest.PeerID.ToString(), id,
                "UserID=" + PanelRequest.UserID,
                "SpaceID=" + PanelSecurity.PackageId
            ));
        }
    }
}
