/*
 * Creates a new password entry from the form and attaches tags, plus per-peer access records for
 * private entries. On the first request only, Page_Load checks access, chooses which tag selectors
 * are shown, sets the title, seeds the peer list with the logged user and points the selectors at
 * either no item or the current organization. btnSave_Click repeats the access check, requires a
 * description and calls Save. Save validates, creates the password through the enterprise service
 * and then adds access items under the returned id. The page goes back to the password list only
 * after a successful save or on cancel.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Framework.Documentation.Tags;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsNew : TalleRexDocumentationModule
    {
        /// <summary>
        /// Stops with the access message before any control is configured; the form still renders,
        /// so btnSave_Click checks access again.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string accessMessage = CheckAvailableAccess();
                if (!String.IsNullOrEmpty(accessMessage))
                {
                    messageBox.ShowErrorMessage(accessMessage);
                    return;
                }

                if (!IsPostBack)
                {
                    //Check user is admin or user
                    if (IsSelectedUserServerAdmin)
                    {
                        peerAccessMainBlock.Visible = true;
                        peerAccessMain.PrevenLoad = false;

                        usersTagBlock.Visible = false;
                        usersTag.PrevenLoad = true;

                        locationsTagBlock.Visible = false;
                        locationsTag.PrevenLoad = true;

                        devicesTagBlock.Visible = false;
                        devicesTag.PrevenLoad = true;
                    }
                    else
                    {
                        peerAccessMainBlock.Visible = false;
                        peerAccessMain.PrevenLoad = true;

                        usersTagBlock.Visible = true;
                        usersTag.PrevenLoad = false;

                        locationsTagBlock.Visible = true;
                        locationsTag.PrevenLoad = false;

                        devicesTagBlock.Visible = true;
                        devicesTag.PrevenLoad = false;
                    }

                    UserInfo user = ES.Services.Users.GetUserById(PanelRequest.UserID);
                    // If the lookup returns null, the null-conditional leaves the title as the
                    // bare prefix instead of throwing.
                    passwordsPageTitle.TitlePage = "Create password for " + user?.UserName;
                    passwordsPageTitle.TitleDisplayName = "";
                    passwordsPageTitle.VisibleActionIcon = ActionIconTypes.Add;

                    //Users, that has access
                    peerWithAccess1.AddLoggedUser();
                    peerWithAccess1.DataBind();

                    // When the logged user views their own panel, the selectors get item id 0.
                    // Otherwise each gets the current organization id and IsOrg, and the out
                    // values from GetCurrentOrgId are not used.
                    if (PanelSecurity.LoggedUserId == PanelSecurity.SelectedUserId)
                    {
                        usersTag.ItemId = 0;
                        locationsTag.ItemId = 0;
                        devicesTag.ItemId = 0;
                        notesTag.ItemId = 0;
                    }
                    else
                    {
                        int itemId;
                        usersTag.ItemId = Utils.GetCurrentOrgId(out itemId);
                        usersTag.IsOrg = true;
                        int locationItemId;
                        locationsTag.ItemId = Utils.GetCurrentOrgId(out locationItemId);
                        locationsTag.IsOrg = true;
                        int itemIdDevice;
                        devicesTag.ItemId = Utils.GetCurrentOrgId(out itemIdDevice);
                        devicesTag.IsOrg = true;

                        notesTag.ItemId = Utils.GetCurrentOrgId(out itemIdDevice);
                        notesTag.IsOrg = true;
                    }
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(string.Format("Error: {0} {1}", ex.Message, ex));
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            string accessMessage = CheckAvailableAccess();
            if (!String.IsNullOrEmpty(accessMessage))
            {
                messageBox.ShowErrorMessage(accessMessage);
                return;
            }

            // A description of only whitespace counts as empty, so "   " is rejected before Save
            // runs.
            if (String.IsNullOrEmpty(txtDescription.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type description text.");
                return;
            }

            // Save returns false both on validation failure and on a service error it has already
            // reported, so the page stays put in either case.
            if (Save())
            {
                RedirectToPasswordsPage(PanelRequest.UserID);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToPasswordsPage(PanelRequest.UserID);
        }

        /// <summary>
        /// Returns true only when the password was created and every access item call finished;
        /// validators of group ValGroup must pass first.
        /// </summary>
        private bool Save()
        {
            Page.Validate("ValGroup");
            if (!Page.IsValid)
            {
                return false;
            }

            try
            {
                string description = txtDescription.Text.Trim();
                // For a server admin the peer selector replaces the users selector. The location
                // and device selectors are still read, and their selections are added even though
                // they were hidden on load. Tags are combined in the order users or peers,
                // locations, devices, notes.
                List<TagItemModel> usersSelTags = IsSelectedUserServerAdmin ? peerAccessMain.GetSelectedTagItemModels : usersTag.GetSelectedTagItemModels;
                List<TagItemModel> locationsTags = locationsTag.GetSelectedTagItemModels;
                List<TagItemModel> devicesSelTags = devicesTag.GetSelectedTagItemModels;
                List<TagItemModel> notesSelTags = notesTag.GetSelectedTagItemModels;

                List<TagItemModel> selTags = new List<TagItemModel>();
                selTags.AddRange(usersSelTags);
                selTags.AddRange(locationsTags);
                selTags.AddRange(devicesSelTags);
                selTags.AddRange(notesSelTags);

                // The returned id is passed to every AddAccessItem call below. Both timestamps are
                // the current UTC time, and both user arguments are the logged user.
                int noteItemId = ES.Services.Passwords.AddPassword(description, chkIsPrivate.Checked, PanelRequest.UserID, selTags.ToArray(), LinkedItemType.Password, DateTime.UtcNow, DateTime.UtcNow, PanelSecurity.LoggedUserId, PanelSecurity.LoggedUserId, txtPassword.Text);

                // Peer entries are sent only for private passwords, and for a public one the peer
                // list is ignored. Each peer becomes its own AddAccessItem call with a one-element
                // model array.
                if (chkIsPrivate.Checked)
                {
                    if (peerWithAccess1.DataSource?.Count > 0)
                    {
                        foreach (AccessItem item in peerWithAccess1.DataSource)
                        {
                            AccessItemModel[] models =
                            {
                                new AccessItemModel
                                {
                                    AccessUserId = item.AccessUserId,
                                }
                            };

                            ES.Services.AccessItems.AddAccessItem(item.AccessStatus, models, LinkedItemType.Password,
                                noteItemId, item.CreatedDate, item.Comment, item.UpdatedBy, item.UpdatedDate, item.SettedAccessAvailable, item.ViewAvaialbleHours);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // An exception thrown after AddPassword leaves the created password in place. The
                // method still returns false, so no redirect happens.
                messageBox.ShowErrorMessage("An error occurred while adding a password. Try again later.", ex);
            }

            return false;
        }

        protected void lbShowPassword_Click(object sender, EventArgs e)
        {
            try
            {
                txtPassword.ShowValue = true;
                lbShowPassword.Visible = false;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }
    }
}
