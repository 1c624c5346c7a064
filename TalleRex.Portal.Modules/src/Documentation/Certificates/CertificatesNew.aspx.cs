/*
 * Creates a certificate from an uploaded .pfx file. On the first load, after the access check, it
 * shows either the peer-access selector (server admins) or the users, locations and devices tag
 * selectors. It also sets the title, seeds the access editor with the logged user and scopes the
 * tag selectors to the organization when another user is selected. Saving requires a description,
 * then Save rechecks access, validates input, stores the certificate with the collected tags and,
 * for private certificates, adds one access item per editor entry. The page redirects only when
 * Save succeeds.
 */
using TalleRex.Core;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.UserControls;
using System;
using System.Collections.Generic;

namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesNew : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                var availabilityMessage = CheckAvailableAccess();

                if (!String.IsNullOrEmpty(availabilityMessage))
                {
                    messageBox.ShowErrorMessage(availabilityMessage);
                    return;
                }

                // Setup runs only on the first request; postbacks do not reapply any of it.
                if (!IsPostBack)
                {
                    // Each block's Visible and its selector's PrevenLoad are always set as
                    // opposites. Only one path is shown: peerAccessMain alone, or the three tag
                    // selectors.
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

                    var user = ES.Services.Users.GetUserById(PanelRequest.UserID);

                    // If the user is not found, user?.UserName leaves the title as "Create
                    // certificate for " with no name.
                    certificatesPageTitle.TitlePage = "Create certificate for " + user?.UserName;
                    certificatesPageTitle.TitleDisplayName = "";
                    certificatesPageTitle.VisibleActionIcon = ActionIconTypes.Add;

                    // The logged user is added before DataBind so the editor's first render
                    // includes them.
                    peerWithAccess1.AddLoggedUser();
                    peerWithAccess1.DataBind();

                    // When viewing one's own account the selectors get ItemId 0. Otherwise all
                    // three get the current organization id with IsOrg set.
                    if (PanelSecurity.LoggedUserId == PanelSecurity.SelectedUserId)
                    {
                        usersTag.ItemId = 0;
                        locationsTag.ItemId = 0;
                        devicesTag.ItemId = 0;
                    }
                    else
                    {
                        usersTag.ItemId = Utils.GetCurrentOrgId(out _);
                        usersTag.IsOrg = true;

                        locationsTag.ItemId = Utils.GetCurrentOrgId(out _);
                        locationsTag.IsOrg = true;

                        devicesTag.ItemId = Utils.GetCurrentOrgId(out _);
                        devicesTag.IsOrg = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message includes the full exception text as well as its message.
                messageBox.ShowErrorMessage($"Error: {ex.Message} {ex}");
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Trimming makes a whitespace-only description fail this check too.
            if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type descripiton text.");
                return;
            }

            // On failure Save has already shown its reason, so the user stays on the page.
            if (Save())
            {
                RedirectToCertificatesPage(PanelRequest.UserID);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToCertificatesPage(PanelRequest.UserID);
        }

        bool Save()
        {
            // Access is checked again right before writing, independent of the Page_Load check.
            string accessMessage = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessMessage))
            {
                messageBox.ShowErrorMessage(accessMessage);
                return false;
            }

            // Only validators in "ValGroup" run. An invalid page returns false without a
            // message-box error.
            Page.Validate("ValGroup");

            if (!Page.IsValid)
            {
                return false;
            }

            try
            {
                // An empty upload is rejected before any service call.
                if (uploadCert.FileBytes == null || uploadCert.FileBytes.Length == 0)
                {
                    messageBox.ShowErrorMessage(GetLocalizedString("CertIsRequired.Text"));
                    return false;
                }

                // EndsWith here is case-sensitive, so "cert.pfx" passes and "cert.PFX" is
                // rejected.
                if (!uploadCert.FileName.EndsWith(".pfx"))
                {
                    messageBox.ShowErrorMessage(GetLocalizedString("InvalidCertExtension.Text"));
                    return false;
                }

                var noteText = txtDescription.Text.Trim();

                // User tags come from whichever selector was shown for this role. The location and
                // device selectors are read in both cases.
                var certTagSelector = IsSelectedUserServerAdmin ? peerAccessMain : usersTag;

                var tags = certTagSelector.GetSelectedTagItemModels;
                var locationTags = locationsTag.GetSelectedTagItemModels;
                var devicesTags = devicesTag.GetSelectedTagItemModels;

                var linkedTags = new List<EnterpriseServer.Base.Documentation.Tags.TagItemModel>();

                linkedTags.AddRange(tags);
                linkedTags.AddRange(locationTags);
                linkedTags.AddRange(devicesTags);

                // The created and updated times are both set to the current UTC time, and the
                // created and updated users are both the logged user. The password goes as typed,
                // and the returned id is what the access items below attach to.
                var newCertificateId = ES.Services.Certificates.AddCertificate(noteText, chkIsPrivate.Checked, PanelRequest.UserID, linkedTags.ToArray(), LinkedItemType.Certificate, DateTime.UtcNow, DateTime.UtcNow, PanelSecurity.LoggedUserId, PanelSecurity.LoggedUserId, uploadCert.FileBytes, txtPassword.Text);


                // Access items are written only for private certificates. Each editor entry
                // becomes its own AddAccessItem call with a one-element user array.
                if (chkIsPrivate.Checked)
                {
                    // A null DataSource makes the comparison false, so nothing is added.
                    if (peerWithAccess1.DataSource?.Count > 0)
                    {
                        foreach (AccessItem accessItem in peerWithAccess1.DataSource)
                        {
                            AccessItemModel[] accesses =
                            {
                                   new AccessItemModel { AccessUserId = accessItem.AccessUserId }
                           };
                            ES.Services.AccessItems.AddAccessItem(accessItem.AccessStatus, accesses, LinkedItemType.Certificate, newCertificateId, accessItem.CreatedDate, accessItem.Comment, accessItem.UpdatedBy, accessItem.UpdatedDate, accessItem.SettedAccessAvailable, accessItem.ViewAvaialbleHours);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // An exception after AddCertificate also lands here and returns false, even though
                // the certificate call has already run.
                messageBox.ShowErrorMessage("An error occurred while adding a certificate. Try again later.", ex);
            }

            return false;
        }
    }
}
