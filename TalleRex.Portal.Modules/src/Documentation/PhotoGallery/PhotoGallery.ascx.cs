/*
 * Renders a photo gallery panel whose buttons, tag selectors and album list depend on policy
 * settings, role access and admin status. Page_Load first checks the effective user's
 * AzureBlobConnectionPolicy settings and stops after showing a message on any failure; otherwise
 * it registers client scripts, chooses which tag selectors load, writes user and tag values into
 * hidden fields for client script, sets role-based button states and binds the selected user's
 * albums. A hosting control sets the public properties before this Page_Load runs.
 */
using System;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;


namespace TalleRex.Portal.Documentation.PhotoGallery
{
    public partial class PhotoGallery : TalleRexDocumentationModule
    {
        /// <summary>
        /// Plain auto-properties, not kept across requests, so each holds only what the host
        /// assigns during the current request.
        /// </summary>
        public TagType SelectedTagType { get; set; }
        public int SelectedTagTypeId { get; set; }
        public bool HideManageButton { get; set; }
        public bool HideAddAlbumButton { get; set; }


        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // When a check fails nothing below runs: no scripts are registered, buttons keep their
            // markup state and the album list stays unbound.
            if (!IsAvalable())
            {
                return;
            }


            RegisterScripts();
            ShowTags();

            BindCurrentUser();

            CheckAccess();

            // Enum and bool ToString write names such as True or False, not numbers, so client
            // script reading these fields sees names.
            CurrentTagType.Value = SelectedTagType.ToString();
            CurrentTagTypeId.Value = SelectedTagTypeId.ToString();
            IsCurrentSelectedUserServerAdmin.Value = IsSelectedUserServerAdmin.ToString();


            // Visible false keeps the button out of the output entirely, whatever Disabled state
            // CheckAccess gave it.
            if(HideManageButton)
            {
                btnEditManageAlbum.Visible = false;
            }
            if (HideAddAlbumButton)
            {
                btnAddAlbum.Visible = false;
            }

            // Albums belong to the selected user, not the logged-in one, and are reloaded on every
            // request, postbacks included.
            var albums = ES.Services.Gallery.GetAlbumsByUserId(PanelSecurity.SelectedUserId, null);
            userAlbums.DataSource = albums;
            userAlbums.DataBind();
        }



        #endregion

        #region GUI helper methosds
        /// <summary>
        /// Maps role access for DocumentationPhotoGallery onto five buttons: Read and ReadSecure
        /// disable all, FullOwns and Owns enable all, SecureFull enables only manage, and
        /// ReadSecureFull enables add album, add image and manage but not the two deletes. Any
        /// other value keeps the markup defaults. For example, a ReadSecureFull user can create
        /// albums but cannot delete them.
        /// </summary>
        private void CheckAccess()
        {
            var access = PeerRoleHelper.GetRoleAccess("DocumentationPhotoGallery", "");

            if (access == RoleAccessType.Read || access == RoleAccessType.ReadSecure)
            {
                btnAddAlbum.Disabled = true;
                btnAddImage.Disabled = true;
                btnEditManageAlbum.Disabled = true;
                btnAlbumDelete.Disabled = true;
                btnImageDelete.Disabled = true;
            }

            if (access == RoleAccessType.FullOwns || access == RoleAccessType.Owns)
            {
                btnAddAlbum.Disabled = false;
                btnAddImage.Disabled = false;
                btnEditManageAlbum.Disabled = false;
                btnAlbumDelete.Disabled = false;
                btnImageDelete.Disabled = false;
            }


            if (access == RoleAccessType.SecureFull)
            {
                btnAddAlbum.Disabled = true;
                btnAddImage.Disabled = true;
                btnEditManageAlbum.Disabled = false;
                btnAlbumDelete.Disabled = true;
                btnImageDelete.Disabled = true;
            }


            if (access == RoleAccessType.ReadSecureFull)
            {
                btnAddAlbum.Disabled = false;
                btnAddImage.Disabled = false;
                btnEditManageAlbum.Disabled = false;
                btnAlbumDelete.Disabled = true;
                btnImageDelete.Disabled = true;
            }
        }

        /// <summary>
        /// Each include is keyed by name and registered only once per page, so several instances of
        /// this control add each script a single time.
        /// </summary>
        private void RegisterScripts()
        {
            if (!Page.ClientScript.IsClientScriptIncludeRegistered("dropzone"))
                Page.ClientScript.RegisterClientScriptInclude("dropzone", this.Page.ResolveUrl("~/Scripts/plugin/dropzone/dropzone.min.js"));

            if (!Page.ClientScript.IsClientScriptIncludeRegistered("photogallery"))
                Page.ClientScript.RegisterClientScriptInclude("photogallery", this.Page.ResolveUrl("~/Scripts/photogallery.js"));

            if (!Page.ClientScript.IsClientScriptIncludeRegistered("twbsPagination"))
                Page.ClientScript.RegisterClientScriptInclude("twbsPagination", this.Page.ResolveUrl("~/Scripts/jquery.twbsPagination.min.js"));

            if (!Page.ClientScript.IsClientScriptIncludeRegistered("superbox"))
                Page.ClientScript.RegisterClientScriptInclude("superbox", this.Page.ResolveUrl("~/Scripts/plugin/superbox/superbox.min.js"));

            if (!Page.ClientScript.IsClientScriptIncludeRegistered("chosen"))
                Page.ClientScript.RegisterClientScriptInclude("chosen", this.Page.ResolveUrl("~/Scripts/chosen.jquery.min.js"));
        }

        /// <summary>
        /// Reads settings for the effective user, who may differ from the selected user whose
        /// albums are shown, and returns false at the first failing check after showing its
        /// message. Convert.ToBoolean gives false for null but throws FormatException on text other
        /// than True or False, which Page_Load does not catch.
        /// </summary>
        private bool IsAvalable()
        {
            var userId = PanelSecurity.EffectiveUserId;
            var azureSetting = ES.Services.Users.GetUserSettings(userId, "AzureBlobConnectionPolicy");

            if (azureSetting == null)
            {
                messageBox.ShowErrorMessage("AzureBlobConnectionPolicy setting not found.");
                return false;
            }
            if (string.IsNullOrEmpty(azureSetting["DocumentationAzureBlobConnection"]))
            {
                messageBox.ShowErrorMessage("You need to add Azure Blob Connection string into Policy for current user.");
                return false;
            }

            if (!Convert.ToBoolean(azureSetting["DocumentationEnablePhotos"]))
            {
                messageBox.ShowErrorMessage("This page is not available. Please enable it on Photo Policy");
                return false;
            }

            if (string.IsNullOrEmpty(azureSetting["DocumentationPhotosAvailableHours"]))
            {
                messageBox.ShowErrorMessage("Need to setup access expiration for private albums. Please enable it on Photo Policy");
                return false;
            }

            return true;

        }

        private void BindCurrentUser()
        {
            // Both values describe the logged-in user, not the selected one; the role is written
            // as its enum name.
            LoggedIserId.Value = PanelSecurity.LoggedUserId.ToString();
            LoggedIserRole.Value = PanelSecurity.LoggedUser.Role.ToString();
        }

        /// <summary>
        /// Server admins get the peer-access selectors and other users get the users, locations and
        /// devices selectors, in both the album and main areas. In every pair, PrevenLoad is true
        /// exactly when the selector's container is hidden.
        /// </summary>
        private void ShowTags()
        {
            if (IsSelectedUserServerAdmin)
            {
                peerWithAccessAdmin.PrevenLoad = false;
                tagsPeerAccess.Visible = true;
                peerAccessMain.PrevenLoad = false;
                tagsPeerAccessMain.Visible = true;
                usersTag.PrevenLoad = true;
                tagsUsers.Visible = false;
                locationsTag.PrevenLoad = true;
                tagsLocations.Visible = false;
                devicesTag.PrevenLoad = true;
                tagsDevices.Visible = false;
                usersTagsMain.PrevenLoad = true;
                tagsUsersMain.Visible = false;
                locationTagsMain.PrevenLoad = true;
                tagsLocationsMain.Visible = false;
                deviceTagsMain.PrevenLoad = true;
                tagsDevicesMain.Visible = false;
            }
            else
            {
                peerWithAccessAdmin.PrevenLoad = true;
                tagsPeerAccess.Visible = false;
                peerAccessMain.PrevenLoad = true;
                tagsPeerAccessMain.Visible = false;
                usersTag.PrevenLoad = false;
                tagsUsers.Visible = true;
                locationsTag.PrevenLoad = false;
                tagsLocations.Visible = true;
                devicesTag.PrevenLoad = false;
                tagsDevices.Visible = true;
                usersTagsMain.PrevenLoad = false;
                tagsUsersMain.Visible = true;
                locationTagsMain.PrevenLoad = false;
                tagsLocationsMain.Visible = true;
                deviceTagsMain.PrevenLoad = false;
                tagsDevicesMain.Visible = true;
            }
        }




        #endregion


    }
}
