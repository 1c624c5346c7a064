/*
 * Builds the tab strip used by the note log and note passwords pages. Page_Load reads the tag and
 * item identifiers from the query string, then binds a list of Tab entries to the repeater.
 * General and Passwords are always added, and Logs depends on the peer role access for
 * DocumentationNotes. Any exception from parsing or URL building is caught and shown in the
 * message box, and no tabs are bound.
 */
using TalleRex.Portal.Code;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.UserControls;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Documentation.Notes
{
    public class NotesLogTabs : TalleRexControlBase
    {
        protected SimpleMessageBox messageBox;
        protected Repeater dlTabs;

        public string SelectedTab { protected get; set; }

        private TagType TagType { get; set; }

        private int TagTypeId { get; set; }

        private int UserId { get; set; }

        private int ItemId { get; set; }

        private string ReturnTabUrl
        {
            get { return DocumentationHelper.ReturnUrl; }
        }

        private int LinkedItemId { get; set; }

        private string CancelUrl
        {
            get
            {
                return DocumentationHelper.CancelUrl;
            }
        }        

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                CheckParams();
                BindTabs();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Error occurred while loading notes tabs. Please, try again later.", ex);
            }
        }

        /// <summary>
        /// Each value is read only while it still has its default, so one already set is kept. A
        /// missing key gives 0 through Convert.ToInt32(null), and non-numeric text throws
        /// FormatException, which Page_Load catches. Enum.TryParse leaves the enum's zero value on
        /// failure and also accepts numeric text.
        /// </summary>
        private void CheckParams()
        {
            if (TagType == TagType.NotSet || TagType == TagType.Default)
            {
                TagType tagType;
                Enum.TryParse(Request.QueryString["tagType"], out tagType);
                TagType = tagType;
            }

            if (UserId == 0)
            {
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
            List<Tab> tabsList = new List<Tab>()
            {
                new Tab("linked_item_view", "General", DocumentationHelper.GetLinkedItemViewWithReturnUrl(Code.Helpers.DocumentationHelper.Page.DocumentationNotes, TagType, TagTypeId, LinkedItemId, PanelSecurity.SelectedUserId)),
            };

            var roleAccess = PeerRoleHelper.GetRoleAccess("DocumentationNotes", "linked_item_log");

            // Undefined counts as allowed, so the Logs tab is hidden only for other access values.
            // The tab order is General, Logs, Passwords, which gives two or three tabs.
            if (roleAccess == RoleAccessType.Allow || roleAccess == RoleAccessType.Undefined)
            {
                tabsList.Add(new Tab("linked_item_log", "Logs", DocumentationHelper.GetLogUrl(Code.Helpers.DocumentationHelper.Page.DocumentationNotes, LinkedItemId, PanelSecurity.SelectedUserId)));
            }
            tabsList.Add(new Tab("linked_item_password", "Passwords", DocumentationHelper.GetPasswordUrl(Code.Helpers.DocumentationHelper.Page.DocumentationNotes, LinkedItemId, PanelSecurity.SelectedUserId)));
            dlTabs.DataSource = tabsList;
            dlTabs.DataBind();
        }
    }
}
