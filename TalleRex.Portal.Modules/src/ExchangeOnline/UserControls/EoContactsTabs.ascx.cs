namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    #region Usings
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using TalleRex.Portal.Code.UserControls;
    #endregion

    #region class EoContactsTabs

    /// <summary>
    /// Tab strip for the contact edit screens. Every tab links to a control key of the same module.
    /// </summary>
    public class EoContactsTabs : TalleRexControlBase
    {
        #region Controls

        protected Repeater dlTabs;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the selected tab.
        /// </summary>
        /// <value>The selected tab.</value>
        public string SelectedTab { get; set; }

        #endregion

        #region Page Events

        /// <summary>
        /// The Page_Load server event handler on this user control is used
        /// to dynamically generate tabs
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">args</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.BindTabs();
        }

        /// <summary>
        /// Binds the tabs.
        /// </summary>
        private void BindTabs()
        {
            var tabs = new List<Tab>();

            tabs.Add(this.CreateTab("eo_contact_general_settings", "Tab.Settings"));
            tabs.Add(this.CreateTab("eo_contact_mail_flow", "Tabs.MailFlow"));

            this.dlTabs.DataSource = tabs;
            this.dlTabs.DataBind();
        }

        /// <summary>
        /// Creates the tab.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="text">The text.</param>
        /// <returns>Tab</returns>
        private Tab CreateTab(string id, string text)
        {
            // Each URL carries the current Name, SpaceID and ItemID, so switching tabs stays on
            // the same item.
            return new Tab(id, this.GetLocalizedString(text),
                HostModule.EditUrl("Name", PanelRequest.Name.ToString(), id, 
                    new string[]
                        {
                            "SpaceID=" + PanelSecurity.PackageId,
                            "ItemID=" + PanelRequest.ItemID
                        }));
        }

        #endregion
    }

    #endregion
}
