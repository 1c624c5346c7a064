/*
 * Lists the passwords for the current tag type and tag id in a client-side data table and handles
 * the row actions posted back to it. Each load points the table's ApiUrl at the passwords page
 * API, stores the current URL as the return target for the edit pages, and checks access. Delete,
 * disable, enable and request-access actions arrive as raw postbacks named by __EVENTTARGET, and
 * delete and request-access also arrive as row commands. Each action calls the matching service;
 * all except enable then redirect back to this page.
 */
using TalleRex.WebPortal.Code.Documentation;

using TalleRex.Portal.Code.Helpers;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsViewGrid : TalleRexDocumentationModule
    {
        /// <summary>
        /// Kept in view state so it survives postbacks. Until it is set, it falls back to the
        /// module's TagType cast to int.
        /// </summary>
        public int ViewTagType
        {
            get { return ViewState["ViewTagType"] != null ? (int)ViewState["ViewTagType"] : (int)TagType; }
            set { ViewState["ViewTagType"] = value; }
        }

        /// <summary>
        /// Kept in view state; until it is set, it falls back to the module's TagTypeId.
        /// </summary>
        public int ViewTagTypeId
        {
            get { return ViewState["ViewTagTypeId"] != null ? (int)ViewState["ViewTagTypeId"] : TagTypeId; }
            set { ViewState["ViewTagTypeId"] = value; }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                var url = CurrentUrl;

                // The edit page's GetBackUrl reads this value, so Save & exit and Cancel there
                // lead back to this grid.
                DocumentationHelper.ReturnUrl = url;

                DocumentationHelper.ReturnUrl = url;

                // Built before the access check, so it is set even when access is refused.
                // Example: TagType 2, TagTypeId 7, ItemID 5, SpaceID 3 and selected user 10 give
                // /api/Passwords/GetPasswordsPage?TagType=2&TagTypeId=7&ViewType=tabView&ItemID=5&SpaceID=3&UserID=10.
                PasswordsDataTable.ApiUrl = string.Format("/api/Passwords/GetPasswordsPage?TagType={0}&", ViewTagType)
                                        + string.Format("TagTypeId={0}&", ViewTagTypeId)
                                        + "ViewType=tabView&"
                                        + string.Format("ItemID={0}&", PanelRequest.ItemID)
                                        + string.Format("SpaceID={0}&", PanelRequest.SpaceID)
                                        + string.Format("UserID={0}", PanelSecurity.SelectedUserId);

                var avalibleState = CheckAvailableAccess();
                if (!string.IsNullOrEmpty(avalibleState))
                {
                    messageBox.ShowErrorMessage(avalibleState);
                    return;
                }

                hdnReturnViewUrl.Value = HttpUtility.UrlEncode(CurrentUrl);

                // Only the Administrator, PlatformHelpdesk and PlatformCSR roles see the add
                // action, and its visibility is set only on the first load. First throws if the
                // template has no btnAddPasswordAction, and the outer catch shows that as an
                // error.
                bool isSupportManagerOrAdmin = PanelSecurity.LoggedUser.Role == UserRole.Administrator ||
                    PanelSecurity.LoggedUser.Role == UserRole.PlatformHelpdesk ||
                    PanelSecurity.LoggedUser.Role == UserRole.PlatformCSR;

                if (!IsPostBack)
                {
                    PasswordsDataTable.Template.Actions.First(x => x.ID == "btnAddPasswordAction").Visible = isSupportManagerOrAdmin;
                }

                // Client script can post back with __EVENTTARGET set to an action name and
                // __EVENTARGUMENT set to the password id. Convert.ToInt32 throws on a non-numeric
                // argument, which the outer catch reports. Only one action name can match a given
                // request.
                if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "DeleteItem")
                {
                    int passwordId = Convert.ToInt32(Request["__EVENTARGUMENT"]);

                    DeletePassword(passwordId);
                }

                if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "DisableItem")
                {
                    int passwordId = Convert.ToInt32(Request["__EVENTARGUMENT"]);

                    DisablePassword(passwordId);
                }

                if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "EnableItem")
                {
                    int passwordId = Convert.ToInt32(Request["__EVENTARGUMENT"]);

                    EnablePassword(passwordId);
                }

                if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "RequestAccess")
                {
                    int passwordId = Convert.ToInt32(Request["__EVENTARGUMENT"]);

                    RequestAccess(passwordId);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(string.Format("Error: {0} {1}", ex.Message, ex));
            }
        }

        /// <summary>
        /// The table's row commands cover only delete and request access, and CommandArgument holds
        /// the password id.
        /// </summary>
        protected void PasswordsDataTable_OnRowCommand(object s, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                int accesItemtId = Convert.ToInt32(e.CommandArgument);

                DeletePassword(accesItemtId);
            }

            if (e.CommandName == "RequestAccess")
            {
                int accesItemtId = Convert.ToInt32(e.CommandArgument);

                RequestAccess(accesItemtId);
            }
        }

        /// <summary>
        /// Opens the new-password page for the same view tag type and tag id, item and space, and
        /// ends the current response.
        /// </summary>
        protected void btnAddPassword_OnClick(object sender, EventArgs e)
        {
            Response.Redirect(DocumentationHelper.GetViewNewPasswordsControlUrl((EnterpriseServer.Base.Documentation.Tags.TagType)this.ViewTagType, this.ViewTagTypeId, ItemId, PanelRequest.SpaceID), true);
        }

        /// <summary>
        /// On success it redirects to the current URL, so the grid reloads without the deleted
        /// item. On failure it shows the error and sets ApiUrl again so the table still loads.
        /// </summary>
        private void DeletePassword(int passwordId)
        {
            try
            {
                ES.Services.Passwords.DeletePassword(passwordId);
                Response.Redirect(CurrentUrl);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a password. Try again later.", ex);

                PasswordsDataTable.ApiUrl = string.Format("/api/Passwords/GetPasswordsPage?TagType={0}&TagTypeId={1}&ViewType=tabView&ItemID={2}&UserID={3}", ViewTagType, ViewTagTypeId, PanelRequest.ItemID, PanelSecurity.SelectedUserId);
            }
        }

        /// <summary>
        /// Follows the same pattern as DeletePassword: redirect on success, and on failure show the
        /// error and reset ApiUrl.
        /// </summary>
        private void DisablePassword(int passwordId)
        {
            try
            {
                ES.Services.Passwords.DisablePassword(passwordId);
                Response.Redirect(CurrentUrl);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while disabling a password. Try again later.", ex);

                PasswordsDataTable.ApiUrl = string.Format("/api/Passwords/GetPasswordsPage?TagType={0}&TagTypeId={1}&ViewType=tabView&ItemID={2}&UserID={3}", ViewTagType, ViewTagTypeId, PanelRequest.ItemID, PanelSecurity.SelectedUserId);
            }
        }

        /// <summary>
        /// Does not redirect after enabling, so the page finishes rendering with the ApiUrl set in
        /// Page_Load.
        /// </summary>
        private void EnablePassword(int passwordId)
        {
            try
            {
                ES.Services.Passwords.EnablePassword(passwordId);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while enabling a password. Try again later.", ex);
            }
        }

        /// <summary>
        /// Builds a confirmation-page URL for this password, requester and view context, and makes
        /// it absolute against the current request URL. It then calls RequestAccess with status
        /// Requested and a UTC timestamp, passing the logged-in user twice along with the selected
        /// user. On success it reloads the page; on failure it shows an error and resets ApiUrl.
        /// </summary>
        private void RequestAccess(int passwordId)
        {
            try
            {
                var url = TalleRex.WebPortal.Code.Documentation.AccessItemsHelper.GetConfirmationPageUrl(passwordId, PanelSecurity.LoggedUserId, LinkedItemType.Password, (EnterpriseServer.Base.Documentation.Tags.TagType)ViewTagType, ViewTagTypeId, PanelSecurity.SelectedUserId);
                var fullurl = TalleRex.WebPortal.Code.Documentation.AccessItemsHelper.CreateFullUrl(HttpContext.Current.Request.Url, url);

                ES.Services.AccessItems.RequestAccess(passwordId,
                                                    LinkedItemType.Password,
                                                    PanelSecurity.LoggedUserId,
                                                    PanelSecurity.SelectedUserId,
                                                    PanelSecurity.LoggedUserId,
                                                    EnterpriseServer.Base.Documentation.Access.AccessStatus.Requested,
                                                    fullurl, DateTime.UtcNow);
                Response.Redirect(CurrentUrl);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a password. Try again later.", ex);

                PasswordsDataTable.ApiUrl = string.Format("/api/Passwords/GetPasswordsPage?TagType={0}&TagTypeId={1}&ViewType=tabView&ItemID={2}&UserID={3}", ViewTagType, ViewTagTypeId, PanelRequest.ItemID, PanelSecurity.SelectedUserId);
            }
        }
    }
}
