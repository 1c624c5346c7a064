/*
 * Lists passwords in a data table fed by a web API and runs single-password actions picked from
 * it. Page_Load sets the table's API URL and filter visibility from the selected user's admin
 * flag, then, if the access check passes, sends custom postbacks (delete, disable, enable, request
 * access) to private methods that call the enterprise server and show failures in messageBox. Row
 * commands reach the same delete and request-access methods.
 */
using System;
using System.Linq;
using TalleRex.Portal.Code.Framework.Documentation.Notes;

namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class Passwords : TalleRexDocumentationModule
    {
        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            var url = CurrentUrl;
            Code.Helpers.DocumentationHelper.ReturnUrl = url;
            Code.Helpers.DocumentationHelper.ReturnUrl = url;

            // The main list always queries with fixed -1 tag values and the mainView view type,
            // passing the selected user and the admin flag.
            PasswordsDataTable.ApiUrl =
                $"/api/Passwords/GetPasswordsPage?" +
                $"TagType={-1}&" +
                $"TagTypeId={-1}&" +
                $"ViewType=mainView&" +
                $"UserID={PanelRequest.UserID}&" +
                $"IsSelectedUserServerAdmin={IsSelectedUserServerAdmin}";

            // First throws InvalidOperationException when no action has the given ID, so these IDs
            // must match the table template. Admins see only the peer-access filter; other users
            // see the other three.
            PasswordsDataTable.Template.Actions.First(x => x.ID == "peerAccessMainFilterAction").Visible = IsSelectedUserServerAdmin;
            PasswordsDataTable.Template.Actions.First(x => x.ID == "usersPeersFilterAction").Visible = !IsSelectedUserServerAdmin;
            PasswordsDataTable.Template.Actions.First(x => x.ID == "locationsFilterAction").Visible = !IsSelectedUserServerAdmin;
            PasswordsDataTable.Template.Actions.First(x => x.ID == "devicesFilterAction").Visible = !IsSelectedUserServerAdmin;

            // A non-empty message stops the method after it is shown, so no postback action below
            // runs; the URL and filters above are already set.
            var azureConnectionStringErrorMessage = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(azureConnectionStringErrorMessage))
            {
                messageBox.ShowErrorMessage(azureConnectionStringErrorMessage);
                return;
            }

            // Custom postbacks carry the action name in __EVENTTARGET and the password id in
            // __EVENTARGUMENT. Convert.ToInt32 turns a missing argument into 0 and throws
            // FormatException on non-numeric text, which nothing here catches.
            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"])
                      && Request["__EVENTTARGET"] == "DeleteItem")
            {
                int passwordId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                DeletePassword(passwordId);
            }

            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"])
                      && Request["__EVENTTARGET"] == "DisableItem")
            {
                int passwordId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                DisablePassword(passwordId);
            }

            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"])
                      && Request["__EVENTTARGET"] == "EnableItem")
            {
                int passwordId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                EnablePassword(passwordId);
            }

            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"])
                      && Request["__EVENTTARGET"] == "RequestAccess")
            {
                int passwordId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                RequestAccess(passwordId);
            }
        }

        protected void btnAddPassword_OnClick(object sender, EventArgs e)
        {
            // Passing true ends the current response; the selected UserID goes along to the add
            // page.
            Response.Redirect(EditUrl("add_password", $"UserID={PanelRequest.UserID}"), true);
        }

        /// <summary>
        /// Only delete and request access are handled here; disable and enable arrive only as
        /// custom postbacks in Page_Load.
        /// </summary>
        protected void PasswordsDataTable_OnRowCommand(object s, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                int passwordId = Convert.ToInt32(e.CommandArgument);
                DeletePassword(passwordId);
            }

            if (e.CommandName == "RequestAccess")
            {
                int passwordId = Convert.ToInt32(e.CommandArgument);
                RequestAccess(passwordId);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Like the enable and delete wrappers below, this turns any service exception into an
        /// on-page error, so the page still renders.
        /// </summary>
        private void DisablePassword(int passwordId)
        {
            try
            {
                ES.Services.Passwords.DisablePassword(passwordId);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while disabling a password. Try again later.", ex);
            }
        }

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

        private void DeletePassword(int passwordId)
        {
            try
            {
                ES.Services.Passwords.DeletePassword(passwordId);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a password. Try again later.", ex);
            }
        }

        private void RequestAccess(int passwordId)
        {
            try
            {
                // Builds the confirmation URL for this password as a Password-type item with the
                // logged-in user, the module's TagType and TagTypeId and the selected user, then
                // makes it absolute against the current request URL.
                var confirmationPageUrl = TalleRex.WebPortal.Code.Documentation.AccessItemsHelper.GetConfirmationPageUrl(passwordId, PanelSecurity.LoggedUserId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Password, TagType, TagTypeId, PanelSecurity.SelectedUserId);
                var link = TalleRex.WebPortal.Code.Documentation.AccessItemsHelper.CreateFullUrl(System.Web.HttpContext.Current.Request.Url, confirmationPageUrl);

                // Records a Pending request with the logged-in user as requester, the absolute
                // link and the current UTC time, then reloads the page.
                ES.Services.AccessItems.RequestAccess(passwordId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Password, PanelSecurity.LoggedUserId, PanelSecurity.SelectedUserId, PanelSecurity.LoggedUserId, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus.Pending, link,DateTime.UtcNow);
                Response.Redirect(CurrentUrl);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while requesting access. Try again later.", ex);
                PasswordsDataTable.ApiUrl = $"/api/Passwords/GetPasswordsPage?TagType={(int)TagType}&TagTypeId={TagTypeId}&ViewType=tabView&ItemID={PanelRequest.ItemID}";
            }
        }
        #endregion


        protected void actions_ActionFinished(object sender, ExchangeServer.UserControls.MessageEventArgs e)
        {
        }
    }
}
