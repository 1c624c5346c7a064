/*
 * Code-behind for editing one certificate. The first GET checks access and view rights, then fills
 * the form. Depending on admin status it shows either the peer-access tag selector or the user,
 * location and device selectors. It also fills read-only subject and expiry labels, a masked
 * password and, for a private certificate, the list of peers with access. Both save buttons check
 * the description and call Update, which sends tags, privacy flag, uploaded file and password to
 * the service and then rewrites the certificate's access items. Separate buttons download the
 * stored certificate bytes or reveal the stored password.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesEditCertificate : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The access check runs on every request, postbacks included, before any control is
            // touched.
            var availableAccessString = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(availableAccessString))
            {
                messageBox.ShowErrorMessage(availableAccessString);
                return;
            }

            // The form is filled only on the first GET. On postback the controls keep their posted
            // values, which Update reads.
            if (!IsPostBack)
            {
                if (!CanView())
                {
                    messageBox.ShowErrorMessage("You can't view this item.");
                    return;
                }

                try
                {
                    // Each block's visibility and its selector's PrevenLoad are set as opposites.
                    // For an admin only the peer-access block shows; otherwise only the users,
                    // locations and devices blocks show.
                    peerAccessMainBlock.Visible = IsSelectedUserServerAdmin;
                    peerAccessMain.PrevenLoad = !IsSelectedUserServerAdmin;
                    usersTagBlock.Visible = !IsSelectedUserServerAdmin;
                    usersTag.PrevenLoad = IsSelectedUserServerAdmin;
                    locationsTagBlock.Visible = !IsSelectedUserServerAdmin;
                    locationsTag.PrevenLoad = IsSelectedUserServerAdmin;
                    devicesTagBlock.Visible = !IsSelectedUserServerAdmin;
                    devicesTag.PrevenLoad = IsSelectedUserServerAdmin;

                    var certificate = ES.Services.Certificates.GetCertificateById(CertificateId);

                    // For an admin this list holds PeerAccess tags, otherwise User tags. The same
                    // list seeds both peerAccessMain and usersTag, and only one of the two is
                    // visible.
                    var peerAccessTags = IsSelectedUserServerAdmin
                        ? certificate.TagItemModels
                            .Where(ti => ti.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.PeerAccess)
                            .ToList()
                        : certificate.TagItemModels
                            .Where(ti => ti.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.User).ToList();
                    var locationTag = certificate.TagItemModels
                        .Where(ti => ti.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Location)
                        .ToList();
                    var deviceTag = certificate.TagItemModels
                        .Where(ti => ti.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Device).ToList();

                    // Selectors take tag type ids as strings; for example, a Location tag with
                    // TagTypeId 7 becomes "7" in locationsTag.
                    this.peerAccessMain.SelectedTagItemModels = peerAccessTags.Select(u => u.TagTypeId.ToString())
                        .ToList();
                    usersTag.SelectedTagItemModels =
                        peerAccessTags.Select(u => u.TagTypeId.ToString()).ToList();
                    locationsTag.SelectedTagItemModels =
                        locationTag.Select(u => u.TagTypeId.ToString()).ToList();
                    devicesTag.SelectedTagItemModels = deviceTag.Select(u => u.TagTypeId.ToString()).ToList();

                    // These values are display-only. The null-conditional leaves a label empty
                    // when the certificate has no value.
                    lblExpiresValue.Text = certificate.Expires?.ToString();
                    lblSubjectValue.Text = certificate.Subject?.ToString();
                    lblSubjectAlternativeNamesValue.Text = certificate.SubjectAlternativeNames?.ToString();
                    txtDescription.Text = certificate.Description;
                    // The password box starts with a fixed mask rather than the stored password;
                    // the real value is fetched only in lbShowPassword_Click.
                    txtPassword.Text = "********";

                    chkIsPrivate.Checked = certificate.IsPrivate;
                    // For a private certificate the hidden field is set to "1" and the access
                    // editor is given the existing access items. For a public one AddLoggedUser is
                    // called instead.
                    if (chkIsPrivate.Checked)
                    {
                        isPrivateValue.Value = "1";
                        var peersWithAccess = ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(CertificateId,
                            (int)EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate);

                        peerWithAccess1.DataSource = peersWithAccess.ToList();
                    }
                    else
                    {
                        peerWithAccess1.AddLoggedUser();
                    }

                    // If no user is returned, the title is just the fixed prefix.
                    var certUser = ES.Services.Users.GetUserById(certificate.UserId);

                    certificatesPageTitle.TitlePage = "Edit certificate for " + certUser?.UserName;
                    certificatesPageTitle.TitleDisplayName = "";
                    certificatesPageTitle.VisibleActionIcon = ActionIconTypes.Edit;

                    // DataBind runs after either branch, so the editor binds whichever data was
                    // set above.
                    peerWithAccess1.DataBind();


                    // When users edit their own certificates, the selectors get ItemId 0. When
                    // acting for another user, each selector gets the current organization id with
                    // IsOrg set; the out value from GetCurrentOrgId is discarded each time.
                    if (PanelSecurity.LoggedUserId == PanelSecurity.SelectedUserId)
                    {
                        usersTag.ItemId = 0;
                        locationsTag.ItemId = 0;
                        devicesTag.ItemId = 0;
                    }
                    else
                    {
                        usersTag.ItemId = Utils.GetCurrentOrgId(out var _);
                        usersTag.IsOrg = true;
                        locationsTag.ItemId = Utils.GetCurrentOrgId(out var _);
                        locationsTag.IsOrg = true;
                        devicesTag.ItemId = Utils.GetCurrentOrgId(out var _);
                        devicesTag.IsOrg = true;
                    }
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("An error occurred while getting certificate for edit. Try again later.",
                        ex);
                }
            }
        }

        /// <summary>
        /// Returns true only when the service says the logged-in user may view this certificate
        /// within the available hours. On a false answer or an exception it hides the download link
        /// and both save buttons before returning false, leaving the page without save actions.
        /// </summary>
        private bool CanView()
        {
            try
            {
                var availableHours = DocumentationHelper.GetAvailableHours();

                if (ES.Services.AccessItems.CanViewItem(
                    PanelSecurity.LoggedUserId,
                    TagType,
                    TagTypeId,
                    CertificateId,
                    availableHours,
                    EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate,
                    true))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error while open page.", ex);
            }

            lbShowCertificate.Visible = buttonPanel.ButtonSaveVisible = buttonPanel.ButtonSaveExitVisible = false;

            return false;
        }


        /// <summary>
        /// Update runs first. If the user then fails CanView, the page reloads from the current URL
        /// so the edit form is no longer served with stale rights.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type description text.");
                    return;
                }

                Update();
                if (!CanView())
                {
                    Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl), true);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while save a certificate. Try again later.", ex);
            }
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type description text.");
                    return;
                }

                // A successful update returns to the list. A failed one reloads only if the user
                // has lost view rights; otherwise the page stays showing Update's error.
                if (Update())
                {
                    RedirectToCertificatesPage(PanelRequest.UserID);
                }
                else
                {
                    if (!CanView())
                    {
                        Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl), true);
                    }
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while save a certificate. Try again later.", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToCertificatesPage(PanelRequest.UserID);
        }

        /// <summary>
        /// Returns true only when the access check, the ValGroup validators and every service call
        /// succeed. Any exception inside the try is shown and yields false.
        /// </summary>
        private bool Update()
        {
            string accessMessage = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessMessage))
            {
                messageBox.ShowErrorMessage(accessMessage);
                return false;
            }

            Page.Validate("ValGroup");
            if (!Page.IsValid)
            {
                return false;
            }

            try
            {
                var description = txtDescription.Text.Trim();
                // The merged tag list is, in order: the peer-access or users selector chosen by
                // admin status, then locations, then devices.
                var selectedTagsItem = IsSelectedUserServerAdmin
                    ? peerAccessMain
                    : usersTag;

                var userTagsModels = selectedTagsItem.GetSelectedTagItemModels;
                var locationTags = locationsTag.GetSelectedTagItemModels;
                var deviceTags = devicesTag.GetSelectedTagItemModels;

                var tagItems = new List<EnterpriseServer.Base.Documentation.Tags.TagItemModel>();
                tagItems.AddRange(userTagsModels);
                tagItems.AddRange(locationTags);
                tagItems.AddRange(deviceTags);

                // The uploaded file bytes and the password box text are passed on every save,
                // whether or not a file was chosen.
                ES.Services.Certificates.UpdateCertificateWithTags(
                    CertificateId,
                    description,
                    chkIsPrivate.Checked,
                    tagItems.ToArray(),
                    PanelSecurity.LoggedUserId,
                    uploadCert.FileBytes,
                    txtPassword.Text);

                // The labels are refreshed from the service only after a non-empty upload, so they
                // show the values stored for the new file.
                if (uploadCert.FileBytes != null && uploadCert.FileBytes.Length != 0)
                {
                    var cert = ES.Services.Certificates.GetCertificateById(CertificateId);
                    lblExpiresValue.Text = cert.Expires?.ToString();
                    lblSubjectValue.Text = cert.Subject?.ToString();
                    lblSubjectAlternativeNamesValue.Text = cert.SubjectAlternativeNames?.ToString();
                }

                // For a private certificate the access items are replaced: all existing ones are
                // deleted, then one is added per row in the editor. Each add copies the row's
                // status, dates, comment, updater and available-hours settings, with a one-element
                // array holding only the row's user id.
                if (chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(CertificateId,
                        EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate,
                        PanelSecurity.LoggedUserId);

                    foreach (var peerWithAccess in peerWithAccess1.DataSource)
                    {
                        var accessUsers = new[]
                        {
                            new AccessItemModel
                            {
                                AccessUserId = peerWithAccess.AccessUserId
                            }
                        };
                        ES.Services.AccessItems.AddAccessItem(
                            peerWithAccess.AccessStatus,
                            accessUsers,
                            EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate,
                            CertificateId,
                            peerWithAccess.CreatedDate,
                            peerWithAccess.Comment,
                            peerWithAccess.UpdatedBy,
                            peerWithAccess.UpdatedDate,
                            peerWithAccess.SettedAccessAvailable,
                            peerWithAccess.ViewAvaialbleHours);
                    }
                }

                // A public certificate keeps no access items, so all of them are deleted.
                if (!chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(CertificateId,
                        EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate,
                        PanelSecurity.LoggedUserId);
                }

                return true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(
                    "An error occurred while adding a certificate. Try again later.", ex);
            }

            return false;
        }


        /// <summary>
        /// Sends the stored certificate bytes as an attachment named cert.pfx. Writing to the
        /// buffered output, flushing, then suppressing content and calling End stops the rest of
        /// the page from being rendered after the file.
        /// </summary>
        protected void lbShowCertificate_Click(object sender, EventArgs e)
        {
            try
            {
                var certificateValue = ES.Services.Certificates.GetCertificateValueById(CertificateId);

                Response.ContentType = "application/octet-stream";
                Response.AddHeader("content-disposition", "attachment; filename=cert.pfx");
                Response.BufferOutput = true;
                Response.OutputStream.Write(certificateValue, 0, certificateValue.Length);
                Response.Flush();
                Response.SuppressContent = true;
                Response.End();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }

            Context.Response.Clear();
        }

        protected void lbShowPassword_Click(object sender, EventArgs e)
        {
            try
            {
                // ShowValue makes the password control display the real text. The link is then
                // hidden because the value is already on screen.
                txtPassword.ShowValue = true;
                txtPassword.Text = ES.Services.Certificates.GetPasswordValueById(CertificateId);
                lbShowPassword.Visible = false;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }
    }
}
