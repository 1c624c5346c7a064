/*
 * Shows one certificate for viewing and editing, and saves the changes. On the first GET,
 * Page_Load checks view rights with CanView and access with CheckAvailableAccess. It then loads
 * the certificate and fills the tag selectors, the read-only labels, a masked password and the
 * access-item editor. The save buttons run the same description check and Update, then redirect
 * either back to this page or to the stored return URL. Two link handlers stream the certificate
 * bytes as a download and reveal the stored password on demand.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;
using TalleRex.Portal.Documentation.Tags;


namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesViewEditCertificate : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Filling runs only on the first request, so postbacks keep what the user has typed
            // instead of reloading it from the service.
            if (!IsPostBack)
            {
                // When CanView fails it has already hidden the download link and both save
                // buttons, so returning here leaves only the error message and a page that cannot
                // be saved.
                if (!CanView())
                {
                    messageBox.ShowErrorMessage("You can't view this item.");
                    return;
                }

                try
                {
                    // Server admins choose peers through peerAccessMain and see no user, location
                    // or device selectors; everyone else gets the reverse. PrevenLoad is set true
                    // on every selector that is hidden and false on every one that is shown.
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

                    // A non-empty message from CheckAvailableAccess stops loading before the
                    // certificate is fetched from the service.
                    string msgCheck = CheckAvailableAccess();
                    if (!String.IsNullOrEmpty(msgCheck))
                    {
                        messageBox.ShowErrorMessage(msgCheck);
                        return;
                    }

                    var currentItem = ES.Services.Certificates.GetCertificateById(CertificateId);

                    // The same TagItemModels list feeds the user slot from PeerAccess tags for
                    // admins and from User tags otherwise. Locations and devices are always
                    // filtered by their own type.
                    var usersTags = IsSelectedUserServerAdmin
                        ? currentItem.TagItemModels.Where(ti => ti.TagType == TagType.PeerAccess).ToList()
                        : currentItem.TagItemModels.Where(ti => ti.TagType == TagType.User).ToList();

                    var locationsTags = currentItem.TagItemModels.Where(ti => ti.TagType == TagType.Location).ToList();
                    var devicesTags = currentItem.TagItemModels.Where(ti => ti.TagType == TagType.Device).ToList();

                    // Selectors receive tag ids as strings; a tag with TagTypeId 42 is preselected
                    // as "42".
                    if (IsSelectedUserServerAdmin)
                        peerAccessMain.SelectedTagItemModels = usersTags.Select(u => u.TagTypeId.ToString()).ToList();
                    else
                        usersTag.SelectedTagItemModels = usersTags.Select(u => u.TagTypeId.ToString()).ToList();
                    locationsTag.SelectedTagItemModels = locationsTags.Select(u => u.TagTypeId.ToString()).ToList();
                    devicesTag.SelectedTagItemModels = devicesTags.Select(u => u.TagTypeId.ToString()).ToList();

                    // The ?. operator yields null for a missing value, so the label stays blank
                    // instead of throwing.
                    lblExpiresValue.Text = currentItem.Expires?.ToString();
                    lblSubjectValue.Text = currentItem.Subject?.ToString();
                    lblSubjectAlternativeNamesValue.Text = currentItem.SubjectAlternativeNames?.ToString();

                    txtDescription.Text = currentItem.Description;
                    // Only a fixed mask is shown here; the real password is fetched when
                    // lbShowPassword_Click runs.
                    txtPassword.Text = "********";

                    chkIsPrivate.Checked = currentItem.IsPrivate;

                    // A private certificate loads its stored access items into peerWithAccess1. A
                    // public one seeds the editor with the logged-in user through AddLoggedUser
                    // instead. DataBind runs after either branch.
                    if (chkIsPrivate.Checked)
                    {
                        isPrivateValue.Value = "1";

                        AccessItem[] accessItemsArray = ES.Services.AccessItems.
                            GetAccessItemsByLinkedItemIdAndLinkedItemType(CertificateId, LinkedItemType.Certificate);

                        peerWithAccess1.DataSource = accessItemsArray.ToList();
                    }
                    else
                    {
                        peerWithAccess1.AddLoggedUser();
                    }
                    peerWithAccess1.DataBind();

                    // A non-zero ItemId scopes all three tag selectors to that item with IsOrg set
                    // to true; zero leaves them unscoped.
                    if (ItemId != 0)
                    {

                        locationsTag.IsOrg = true;
                        locationsTag.ItemId = ItemId;

                        devicesTag.IsOrg = true;
                        devicesTag.ItemId = ItemId;

                        usersTag.IsOrg = true;
                        usersTag.ItemId = ItemId;

                    }

                    CreateCertificatesTitel(TagType);
                }
                catch (Exception ex)
                {
                    // Any exception from the service calls above is replaced by a generic message,
                    // and the fields filled before the failure stay as they are.
                    messageBox.ShowErrorMessage("An error occurred while getting certificate for edit. Try again later.", ex);
                }
            }
        }

        /// <summary>
        /// CanView asks the access service about the logged-in user, this module's TagType and
        /// TagTypeId, the certificate and the hours from DocumentationHelper.GetAvailableHours. A
        /// denial and an exception both return false, and both hide the download link and the two
        /// save buttons.
        /// </summary>
        private bool CanView()
        {
            try
            {
                int availableHours = DocumentationHelper.GetAvailableHours();

                var hasAccess = ES.Services.AccessItems.CanViewItem(PanelSecurity.LoggedUserId,
                    TagType, TagTypeId, CertificateId, availableHours, LinkedItemType.Certificate, true);

                if (!hasAccess)
                {
                    lbShowCertificate.Visible = buttonPanel.ButtonSaveExitVisible = buttonPanel.ButtonSaveVisible = false;

                    return false;
                }
                else
                    return true;
            }
            catch (Exception exc)
            {
                messageBox.ShowErrorMessage("An error while open page.", exc);
                lbShowCertificate.Visible = buttonPanel.ButtonSaveExitVisible = buttonPanel.ButtonSaveVisible = false;
            }

            return false;

        }

        /// <summary>
        /// Sets the page title from the tag type and marks it with the edit action icon.
        /// </summary>
        private void CreateCertificatesTitel(TagType tType)
        {

            certificatesPageTitle.TitlePage = GetNotesTitlePage(tType);
            certificatesPageTitle.VisibleActionIcon = ActionIconTypes.Edit;
            certificatesPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);

        }

        /// <summary>
        /// A description that is empty or only whitespace is rejected before Update runs. On
        /// success the page redirects to itself, so a fresh GET shows the saved state. If Update
        /// fails and the user can no longer view the item, the page reloads as well; otherwise it
        /// stays with the error that Update showed.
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

                if (Update())
                {
                    Response.Redirect(GetCurrentUrl(), true);
                }
                else if (!CanView())
                {
                    Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl), true);
                }
            }
            catch (Exception exc)
            {
                messageBox.ShowErrorMessage("An error occurred while save a certificate. Try again later.", exc);
            }
        }

        /// <summary>
        /// Same flow as btnSave_Click, except that success returns to DocumentationHelper.ReturnUrl
        /// instead of reloading this page.
        /// </summary>
        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type description text.");
                    return;
                }

                if (Update())
                {
                    Response.Redirect(GetBackUrl(), true);
                }
                else if (!CanView())
                {
                    Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl), true);
                }
            }
            catch (Exception exc)
            {
                messageBox.ShowErrorMessage("An error occurred while save a certificate. Try again later.", exc);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(GetBackUrl(), true);
        }

        /// <summary>
        /// Steps run in this order: access check, the "ValGroup" validators, the certificate
        /// update, a label refresh after an upload, and then the access items. The method returns
        /// true only when every step completes without an exception.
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
                string description = txtDescription.Text.Trim();

                // The user slot reads from peerAccessMain for admins. The location and device
                // selectors are read in every case, even when their blocks are hidden.
                var selectedUsers = IsSelectedUserServerAdmin ? peerAccessMain.GetSelectedTagItemModels : usersTag.GetSelectedTagItemModels;
                var selectedLocations = locationsTag.GetSelectedTagItemModels;
                var selectedDevices = devicesTag.GetSelectedTagItemModels;

                var tagItems = new List<TagItemModel>();

                tagItems.AddRange(selectedUsers);
                tagItems.AddRange(selectedLocations);
                tagItems.AddRange(selectedDevices);

                // A single call sends the description, the privacy flag, the combined tags, the
                // acting user, the uploaded file bytes and the password field text.
                ES.Services.Certificates.UpdateCertificateWithTags(CertificateId, description, chkIsPrivate.Checked,
                    tagItems.ToArray(), PanelSecurity.LoggedUserId, uploadCert.FileBytes, txtPassword.Text);


                // The labels are re-read from the service only when a file was uploaded, because a
                // new file can change expiry, subject and alternative names.
                if (uploadCert.FileBytes != null && uploadCert.FileBytes.Length > 0)
                {
                    var certificate = ES.Services.Certificates.GetCertificateById(CertificateId);
                    lblExpiresValue.Text = certificate.Expires?.ToString();
                    lblSubjectValue.Text = certificate.Subject?.ToString();
                    lblSubjectAlternativeNamesValue.Text = certificate.SubjectAlternativeNames?.ToString();
                }


                // The stored access list is deleted and then rebuilt from
                // peerWithAccess1.DataSource, so it ends up matching the editor. With two entries
                // in the editor, one delete is followed by two AddAccessItem calls, each carrying
                // one AccessItemModel and the entry's status, dates, comment and hours.
                if (chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(CertificateId, LinkedItemType.Certificate, PanelSecurity.LoggedUserId);

                    foreach (AccessItem dataSource in peerWithAccess1.DataSource)
                    {
                        var newItems = new[] {
                            new TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel {
                                AccessUserId = dataSource.AccessUserId
                            },
                        };

                        ES.Services.AccessItems.AddAccessItem(dataSource.AccessStatus, newItems, LinkedItemType.Certificate,
                            CertificateId, dataSource.CreatedDate, dataSource.Comment, dataSource.UpdatedBy, dataSource.UpdatedDate,
                            dataSource.SettedAccessAvailable, dataSource.ViewAvaialbleHours
                            );
                    }
                }

                // Switching to public removes every access item linked to this certificate.
                if (!chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(CertificateId, LinkedItemType.Certificate, PanelSecurity.LoggedUserId);
                }
                return true;
            }
            catch (Exception exc)
            {
                // An exception in any service call here shows an error and makes Update return
                // false.
                messageBox.ShowErrorMessage("An error occurred while adding a certificate. Try again later.", exc);
            }
            return false;
        }

        /// <summary>
        /// ReturnUrl is the list page's URL that CertificatesViewGrid stores on load; it is made
        /// absolute before redirecting.
        /// </summary>
        private string GetBackUrl()
        {
            return VirtualPathUtility.ToAbsolute(DocumentationHelper.ReturnUrl);
        }

        private string GetCurrentUrl()
        {
            return VirtualPathUtility.ToAbsolute(CurrentUrl);
        }

        /// <summary>
        /// Writes the certificate bytes as an attachment named cert.pfx. SuppressContent and End
        /// then keep the page markup from being appended to the file.
        /// </summary>
        protected void lbShowCertificate_Click(object sender, EventArgs e)
        {
            try
            {
                var certificateBytes = ES.Services.Certificates.GetCertificateValueById(CertificateId);
                Response.ContentType = "application/octet-stream";
                Response.AddHeader("content-disposition", "attachment; filename=cert.pfx");
                Response.BufferOutput = true;
                Response.OutputStream.Write(certificateBytes, 0, certificateBytes.Length);
                Response.Flush();
                Response.SuppressContent = true;
                Response.End();
            }
            catch (Exception exc)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", exc);
            }
            Context.Response.Clear();
        }

        /// <summary>
        /// Switches the password control to show its value and loads the real password. The link is
        /// then hidden, so the value is fetched only once per page.
        /// </summary>
        protected void lbShowPassword_Click(object sender, EventArgs e)
        {
            try
            {
                txtPassword.ShowValue = true;
                txtPassword.Text = ES.Services.Certificates.GetPasswordValueById(CertificateId);
                lbShowPassword.Visible = false;
            }
            catch (Exception exc)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", exc);
            }
        }
    }
}
