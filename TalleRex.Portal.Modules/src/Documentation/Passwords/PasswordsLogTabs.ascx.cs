/*
 * Builds the tab strip shown above a password's history and log pages. Page_Load first fills the
 * tag type and ids from the query string through CheckParams, then BindTabs turns them into tab
 * links bound to the dlTabs repeater. The General tab is always added, and the history and log
 * tabs appear only when the current role may read the linked item log. Any exception in either
 * step is shown in the message box and leaves the repeater unbound.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.UserControls;

namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsLogTabs : TalleRexControlBase
    {
        /// <summary>
        /// Set by the hosting page: the markup marks the tab of this id as the selected one; it does
        /// not change which tabs are bound.
        /// </summary>
        public string SelectedTab
        {
            protected get;
            set;
        }

        private TagType TagType
        {
            get;
            set;
        }

        private int TagTypeId
        {
            get;
            set;
        }

        private int UserId
        {
            get;
            set;
        }

        private int ItemId
        {
            get;
            set;
        }

        private string ReturnTabUrl
        {
            get { return DocumentationHelper.ReturnUrl; }
        }

        private int LinkedItemId
        {
            get;
            set;
        }

        private string CancelUrl
        {
            get { return DocumentationHelper.CancelUrl; }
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
                messageBox.ShowErrorMessage("Error occurred while loading passwords tabs. Please, try again later.", ex);
            }
        }

        /// <summary>
        /// Each value is taken from the query string only while it still holds its default: None or
        /// Unknown for the tag type, 0 for the ids. A missing numeric parameter yields 0, because
        /// Convert.ToInt32 maps a null string to 0. A non-numeric one throws FormatException, which
        /// Page_Load reports.
        /// </summary>
        private void CheckParams()
        {
            if ((int)TagType == (int)TagType.None || TagType == TagType.Unknown)
            {
                TagType type;
                // When tagType does not parse, TryParse leaves type at the enum's default value,
                // and that default is stored.
                Enum.TryParse(Request.QueryString["tagType"], out type);
                TagType = type;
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
            List<Tab> tabs = new List<Tab>();
            // The General tab links back to the linked item view using the tag context read by
            // CheckParams and the panel's selected user, not UserId.
            tabs.Add(new Tab("linked_item_view", "General", DocumentationHelper.GetLinkedItemViewWithReturnUrl(DocumentationHelper.Page.DocumentationPasswords, TagType, TagTypeId, LinkedItemId, PanelSecurity.SelectedUserId)));

            string roleAccess = PeerRoleHelper.GetRoleAccess("DocumentationPasswords", "linked_item_log").ToString();
            // Both Full and Read grant the two extra tabs; any other access value shows only
            // General.
            if (roleAccess == RoleAccessType.Full.ToString() || roleAccess == RoleAccessType.Read.ToString())
            {
                tabs.Add(new Tab("linked_item_history", "Password History", DocumentationHelper.GetHistoryUrl(DocumentationHelper.Page.DocumentationPasswords, LinkedItemId, PanelSecurity.SelectedUserId)));
                tabs.Add(new Tab("linked_item_log", "Logs", DocumentationHelper.GetLogUrl(DocumentationHelper.Page.DocumentationPasswords, LinkedItemId, PanelSecurity.SelectedUserId)));
            }

            dlTabs.DataSource = tabs;
            dlTabs.DataBind();
        }
    }
}
