/*
 * Builds the tab strip shown on a certificate's pages. Page_Load first fills the item properties
 * from the query string, then builds the tab list and binds it to the dlTabs repeater. Any
 * exception from either step is shown in the message box instead of propagating. A General tab is
 * always present, and the role access for linked_item_log decides whether history and log tabs
 * follow.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.UserControls;
using System;
using System.Collections.Generic;

namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesLogTabs : TalleRexControlBase
    {
        public string SelectedTab { protected get; set; }

        #region Props

        /// <summary>
        /// These start at their defaults and are only ever filled by CheckParams.
        /// </summary>
        TagType TagType { get; set; }
        int TagTypeId { get; set; }
        int UserId { get; set; }
        int ItemId { get; set; }

        string ReturnTabUrl => DocumentationHelper.ReturnUrl;
        int LinkedItemId { get; set; }

        string CancelUrl => DocumentationHelper.CancelUrl;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                CheckParams();
                BindTabs();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Error occurred while loading certificates tabs. Please, try again later.", ex);
            }
        }

        private void CheckParams()
        {
            // A missing or unparseable tagType leaves TryParse with the enum's zero value; numeric
            // strings also parse.
            if (TagType == TagType.NotSet || TagType == 0)
            {
                Enum.TryParse(Request.QueryString["tagType"], out TagType tagType);
                this.TagType = tagType;
            }

            if (UserId == 0)
            {
                // Convert.ToInt32 returns 0 for a missing parameter, and a non-numeric one throws
                // FormatException, which Page_Load catches. The same holds for the checks below.
                UserId = Convert.ToInt32(Request.QueryString["userId"]);
            }

            if (ItemId == 0)
            {
                ItemId = Convert.ToInt32(Request.QueryString["itemId"]);
            }

            if (TagTypeId == 0)
            {
                TagTypeId = Convert.ToInt32(Request.QueryString["tagTypeId"]);
            }

            if (LinkedItemId == 0)
            {
                LinkedItemId = Convert.ToInt32(Request.QueryString["linkedItemId"]);
            }
        }

        private void BindTabs()
        {
            // The General link is built from TagType, TagTypeId, LinkedItemId and the selected
            // user, so CheckParams must run first.
            var newTabs = new List<Tab>
            {
                new Tab("linked_item_view", "General", DocumentationHelper.GetLinkedItemViewWithReturnUrl(DocumentationHelper.Page.DocumentationCertificates, TagType, TagTypeId, LinkedItemId, PanelSecurity.SelectedUserId))
            };
            var accessType = PeerRoleHelper.GetRoleAccess("DocumentationCertificates", ViewAccessPermissions.linked_item_log.ToString());
            // History and log tabs are added only for NONE or ReadOnly; any other access type
            // leaves General alone.
            if (accessType == RoleAccessType.NONE || accessType == RoleAccessType.ReadOnly)
            {
                newTabs.Add(new Tab("linked_item_history", "Certificate History", DocumentationHelper.GetHistoryUrl(DocumentationHelper.Page.DocumentationCertificates, LinkedItemId, PanelSecurity.SelectedUserId)));
                newTabs.Add(new Tab("linked_item_log", "Logs", DocumentationHelper.GetLogUrl(DocumentationHelper.Page.DocumentationCertificates, LinkedItemId, PanelSecurity.SelectedUserId)));
            }
            dlTabs.DataSource = newTabs;
            dlTabs.DataBind();
        }
    }
}
