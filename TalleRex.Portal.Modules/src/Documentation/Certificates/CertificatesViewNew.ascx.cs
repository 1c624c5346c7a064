/*
 * Adds a new certificate from an uploaded .pfx file, together with a description, password,
 * privacy flag and tag links. On first load, Page_Load picks which tag selectors are shown and
 * loaded, depending on whether the selected user is a server admin. It then checks access,
 * preselects the tag named by TagType and TagTypeId, and sets each selector's organization
 * context. Both save buttons check the description first. Save repeats the access check, validates
 * the form and file, and sends all selected tags in one AddCertificate call; for a private
 * certificate it also grants access to the chosen peers. On success the page redirects to itself
 * or to the return URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.EnterpriseServer.Base.Util;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesViewNew : TalleRexDocumentationModule
    {
        /// <summary>
        /// Page load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // The two branches are mirror images: a server admin picks peers from
                    // peerAccessMain alone, while others use the user, location and device
                    // selectors, and PrevenLoad keeps the hidden selectors from loading. Save
                    // chooses its peer source by the same flag, so both places must change
                    // together.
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

                    string error = CheckAvailableAccess();

                    // A non-empty message means access is denied; returning here skips
                    // preselection, organization context and the page title.
                    if (!string.IsNullOrEmpty(error))
                    {
                        messageBox.ShowErrorMessage(error);
                        return;
                    }

                    // TagType holds one value, so at most one selector gets a preselected id; e.g.
                    // TagType.Device with TagTypeId 7 selects "7" in devicesTag.
                    if (TagType == TagType.Location)
                        locationsTag.SelectedTagItemModels = new List<string>() { TagTypeId.ToString() };

                    if (TagType == TagType.Device)
                        devicesTag.SelectedTagItemModels = new List<string>() { TagTypeId.ToString() };

                    if (TagType == TagType.User)
                        usersTag.SelectedTagItemModels = new List<string>() { TagTypeId.ToString() };

                    peerWithAccess.IsLoadForAdmin = PanelSecurity.LoggedUser.Role == UserRole.Administrator;

                    // A non-zero ItemId puts all three selectors in organization mode for that
                    // item; otherwise they get the current organization id, the out itemId goes
                    // unused and IsOrg is left unchanged.
                    if (ItemId != 0)
                    {
                        locationsTag.IsOrg = true;
                        locationsTag.ItemId = ItemId;
                        devicesTag.IsOrg = true;
                        devicesTag.ItemId = ItemId;
                        usersTag.IsOrg = true;
                        usersTag.ItemId = ItemId;
                    }
                    else
                    {
                        int orgId, itemId;
                        orgId = Utils.GetCurrentOrgId(out itemId);
                        locationsTag.ItemId = orgId;
                        devicesTag.ItemId = orgId;
                        usersTag.ItemId = orgId;
                    }

                    CreateCertificatesTitel(TagType);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(string.Format("Error: {0} {1}", ex.Message, ex));
            }
        }

        /// <summary>
        /// Create header of page.
        /// </summary>
        private void CreateCertificatesTitel(TagType tType)
        {
            certificatesPageTitle.TitlePage = GetNotesTitlePage(tType);

            certificatesPageTitle.VisibleActionIcon = ActionIconTypes.Add;

            certificatesPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);
        }

        /// <summary>
        /// Save.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Trim makes a description of only spaces count as empty.
            if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type description text.");
                return;
            }

            // Redirect with true ends the request at once; on failure the page re-renders with
            // Save's error.
            if (Save())
                Response.Redirect(GetCurrentUrl(), true);
        }

        /// <summary>
        /// Save and exit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type description text.");
                return;
            }

            if (Save())
                Response.Redirect(GetBackUrl(), true);
        }

        /// <summary>
        /// Back.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(GetBackUrl(), true);
        }

        /// <summary>
        /// Adding certificate.
        /// </summary>
        private bool Save()
        {
            // Access is checked again because saving happens on a postback, where Page_Load's
            // check does not run.
            string accessMessage = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessMessage))
            {
                messageBox.ShowErrorMessage(accessMessage);
                return false;
            }

            // Only validators in the "ValGroup" group run, and IsValid reflects them.
            Page.Validate("ValGroup");

            if (!Page.IsValid) return false;

            try
            {
                #region Check forms

                // Validate form.
                if (uploadCert.FileBytes == null || uploadCert.FileBytes.Length == 0)
                {
                    messageBox.ShowErrorMessage(GetLocalizedString("CertIsRequired.Text"));
                    return false;
                }

                // EndsWith here is case-sensitive, so a file named "cert.PFX" is rejected.
                if (!uploadCert.FileName.EndsWith(".pfx"))
                {
                    messageBox.ShowErrorMessage(GetLocalizedString("InvalidCertExtension.Text"));
                    return false;
                }
                #endregion
                // Get form.
                string description = txtDescription.Text.Trim();
                // For a server admin the peers come from peerAccessMain, otherwise from usersTag,
                // matching the selector Page_Load showed.
                List<TagItemModel> selectedPeerAccess = IsSelectedUserServerAdmin ? peerAccessMain.GetSelectedTagItemModels : usersTag.GetSelectedTagItemModels;
                List<TagItemModel> selectedLocations = locationsTag.GetSelectedTagItemModels;
                List<TagItemModel> selectedDevices = devicesTag.GetSelectedTagItemModels;
                // All selections are merged in the order peers, locations, devices, with no
                // duplicate removal, and sent as one array with the Certificate link type.
                List<TagItemModel> totalCollection = new List<TagItemModel>();
                totalCollection.AddRange(selectedPeerAccess);
                totalCollection.AddRange(selectedLocations);
                totalCollection.AddRange(selectedDevices);
                // Add item.
                int itemId = ES.Services.Certificates.AddCertificate(description, chkIsPrivate.Checked, PanelSecurity.SelectedUser.Id,
                    totalCollection.ToArray(), EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate, DateTime.UtcNow,
                    DateTime.UtcNow, PanelSecurity.LoggedUserId, PanelSecurity.LoggedUserId, uploadCert.FileBytes, txtPassword.Text);
                // Access items are added only for a private certificate with at least one peer
                // chosen; a public one or an empty peer list skips this and still returns true.
                if (chkIsPrivate.Checked && peerWithAccess.GetSelectedTagItemModels.Count > 0)
                {
                    // Each chosen peer becomes one access item whose user id and name come from
                    // the tag's Id and Text.
                    var s = peerWithAccess.GetSelectedTagItemModels.Select(p => new EnterpriseServer.Base.Documentation.Access.AccessItemModel
                        {
                            AccessUserId = p.Id,
                            AccessUserName = p.Text
                        }
                    ).ToArray();
                    // The hour count is passed as the last argument, together with status Sent and
                    // the current UTC time.
                    int hours = DocumentationHelper.GetAvailableHours();
                    ES.Services.AccessItems.AddAccessItem(EnterpriseServer.Base.Documentation.Access.AccessStatus.Sent, s,
                        EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate, itemId,
                    DateTime.UtcNow, string.Empty, PanelSecurity.LoggedUserId, DateTime.UtcNow, DateTime.UtcNow, hours);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the upload, the service calls or the access step ends here,
                // and the false result keeps the button handlers from redirecting.
                messageBox.ShowErrorMessage("An error occurred while adding a certificate. Try again later.", ex);
            }

            return false;
        }

        /// <summary>
        /// Gets back url.
        /// </summary>
        /// <returns>Url.</returns>
        private string GetBackUrl()
        {
            // ToAbsolute turns an application-relative path such as "~/x" into a path rooted at
            // the site's virtual directory.
            return VirtualPathUtility.ToAbsolute(DocumentationHelper.ReturnUrl);
        }

        /// <summary>
        /// Gets current url.
        /// </summary>
        /// <returns></returns>
        private string GetCurrentUrl()
        {
            return VirtualPathUtility.ToAbsolute(CurrentUrl);
        }
    }
}
