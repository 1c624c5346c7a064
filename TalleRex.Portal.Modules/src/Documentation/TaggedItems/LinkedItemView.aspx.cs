/*
 * Renders a read-only view of one documentation item, which is a password, a certificate or a note
 * chosen by the request's PID, and handles the buttons on that view. On the first load Page_Load
 * checks access through CanView. LoadData then fetches the item from the matching service, fills
 * the shared labels, tag lists and peer list, and shows only the rows that kind of item uses. The
 * postback handlers repeat the CanView check before they reveal a secret value or stream the
 * certificate file. LinkedItemType is recomputed from the PID on every use and drives every
 * branch, redirect and service choice.
 */
using System;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Documentation.Certificates;
using TalleRex.Portal.Documentation.Notes;
using TalleRex.Portal.Documentation.Passwords;

namespace TalleRex.Portal.Documentation.TaggedItems
{
    public partial class LinkedItemView : TalleRexDocumentationModule
    {
        /// <summary>
        /// Read on each access; a non-empty value takes precedence over the type-based redirects in
        /// btnCancel_Click.
        /// </summary>
        string CancelUrl => DocumentationHelper.CancelUrl;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // When access is refused the method returns before LoadData, so no item data
                    // is fetched, and CanView has already hidden the edit button.
                    if (!CanView())
                    {
                        messageBox.ShowErrorMessage("You can't view this item.");
                        return;
                    }

                    LoadData();
                }
            }
            catch (Exception ex)
            {
                // Any exception from CanView or LoadData that they do not catch themselves, such
                // as a failing service call in LoadData, is shown here in the message box.
                messageBox.ShowErrorMessage($"Error: {ex.Message} {ex}");
            }
        }

        #region Get data from object

        /// <summary>
        /// Maps the request PID to an item kind: 'DocumentationPasswords' gives Password,
        /// 'DocumentationCertificates' gives Certificate, and any other value falls back to Note.
        /// </summary>
        private TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType LinkedItemType =>
            PanelRequest.GetPID() == "DocumentationPasswords"
                ? TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Password
                : (PanelRequest.GetPID() == "DocumentationCertificates"
                    ? TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate
                    : TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Note);

    /// <summary>
    /// Asks the access service whether the logged-in user may view this item for its tag and kind,
    /// passing the hours from DocumentationHelper.GetAvailableHours. Returns true only when the
    /// service agrees. A refusal or an exception hides the edit button and returns false. An
    /// exception also shows its own error, and callers then add a second message.
    /// </summary>
    private bool CanView()
        {
            try
            {
                var availableHours = DocumentationHelper.GetAvailableHours();

                if (ES.Services.AccessItems.CanViewItem(PanelSecurity.LoggedUserId, TagType, TagTypeId, LinkedItemId, availableHours, LinkedItemType, true))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error while open page.", ex);
            }

            btnEdit.Visible = false;
            return false;
        }

        /// <summary>
        /// Fills the page for the current item kind. All three branches read the same common fields
        /// (creator, dates, private flag, tags, access list) from their own model type, so a change
        /// to one branch usually needs the same change in the other two.
        /// </summary>
        private void LoadData()
        {

            if (LinkedItemType == TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Password)
            {
                tabsPasswords.Visible = true;
                rowPassword.Visible = true;
                // The fetched password model supplies both the description and the Value shown in
                // lblPasswordValue.
                var note = ES.Services.Passwords.GetPasswordById(LinkedItemId);

                lblLinkedItemTypeText.Text = LinkedItemType.ToString();
                lblItemValue.Text = HttpUtility.HtmlEncode(note.Description);
                this.titlePage.Text = @"View password";
                this.lblItemValueLabel.Text = GetLocalizedString("lblDescription.Text");

                this.lblPasswordValue.Text = HttpUtility.HtmlEncode(note.Value);
                // Resolves the creator id to a user name through one extra service call.
                this.lblCreatedByValue.Text = HttpUtility.HtmlEncode(ES.Services.Users.GetUserById(note.CreatedBy).UserName);
                this.lblCreatedOnValue.Text = note.CreatedDate.ToString();
                this.lblLastModifiedValue.Text = note.UpdatedDate.ToString();
                lblReqAuthorizationValue.Text = note.IsPrivate ? "Yes" : "No";
                // User and Client tags are listed together in one comma-separated label. For
                // example, tags User 'a', Device 'd' and Client 'c' give 'a, c' here and 'd' in
                // the devices label. The names are joined before encoding, so the separator stays
                // plain text.
                this.lblUsersTagValue.Text = HttpUtility.HtmlEncode(
                    string.Join(", ", note.TagItemModels
                        .Where(o => o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.User || o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Client)
                        .Select(o => o.TagTypeName)));


                this.lblDevicesTagValue.Text = HttpUtility.HtmlEncode(
                    string.Join(", ", note.TagItemModels.Where(o => o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Device).Select(o => o.TagTypeName)));


                this.lblLocationsTagValue.Text = HttpUtility.HtmlEncode(
                    string.Join(", ", note.TagItemModels.Where(o => o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Location).Select(o => o.TagTypeName)));


                // The access list is fetched by item id together with the numeric kind value, so
                // the id alone does not pick the item across kinds.
                var accessItems = ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(LinkedItemId, (int)TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Password);

                peerWithAccess1.DataSource = accessItems.ToList();
                
                // The device and location rows are hidden when the item's UserId equals 1 and
                // shown otherwise.
                this.rowDevices.Visible = this.rowLocations.Visible = note.UserId == 1 ? false : true;
                // The peer row is shown only for private items, which are also the items that get
                // 'Yes' in the authorization label.
                this.rowPeerWithAccess.Visible = note.IsPrivate;
            }
            else if (LinkedItemType == TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate)
            {
                tabCertificates.Visible = true;
                rowCertificate.Visible = true;
                // Certificates reuse the password row, which starts masked until
                // lbShowPassword_Click fetches the real value.
                rowPassword.Visible = true;

                rowCertSubject.Visible = true;
                rowCertSubjectAlternativeName.Visible = true;
                rowCertExpires.Visible = true;


                this.lblPasswordValue.Text = "********";
                var note = ES.Services.Certificates.GetCertificateById(LinkedItemId);

                lblLinkedItemTypeText.Text = LinkedItemType.ToString();
                lblItemValue.Text = HttpUtility.HtmlEncode(note.Description);
                this.titlePage.Text = @"View certificate";
                this.lblItemValueLabel.Text = GetLocalizedString("lblDescription.Text");

                this.lblCreatedByValue.Text = HttpUtility.HtmlEncode(ES.Services.Users.GetUserById(note.CreatedBy).UserName);
                this.lblCreatedOnValue.Text = note.CreatedDate.ToString();
                this.lblLastModifiedValue.Text = note.UpdatedDate.ToString();
                lblReqAuthorizationValue.Text = note.IsPrivate ? "Yes" : "No";
                this.lblUsersTagValue.Text = HttpUtility.HtmlEncode(
                    string.Join(", ", note.TagItemModels
                        .Where(o => o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.User || o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Client)
                        .Select(o => o.TagTypeName)));


                this.lblDevicesTagValue.Text = HttpUtility.HtmlEncode(
                    string.Join(", ", note.TagItemModels.Where(o => o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Device).Select(o => o.TagTypeName)));


                this.lblLocationsTagValue.Text = HttpUtility.HtmlEncode(
                    string.Join(", ", note.TagItemModels.Where(o => o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Location).Select(o => o.TagTypeName)));


                var accessItems = ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(LinkedItemId, (int)TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate);

                peerWithAccess1.DataSource = accessItems.ToList();

                this.rowDevices.Visible = this.rowLocations.Visible = note.UserId == 1 ? false : true;
                this.rowPeerWithAccess.Visible = note.IsPrivate;


                // Expires, Subject and SubjectAlternativeNames may be null, and the
                // null-conditional calls then leave their labels empty.
                this.lblCertExpiresValue.Text = note.Expires?.ToString();
                this.lblSubjectValue.Text = HttpUtility.HtmlEncode(note.Subject?.ToString());
                this.lblSubjectAlternativeNamesValue.Text = HttpUtility.HtmlEncode(note.SubjectAlternativeNames?.ToString());
            }
            else
            {
                // Notes set neither the password and certificate rows nor lblItemValueLabel, so
                // these keep whatever the markup gives them.
                tabsNotes.Visible = true;
                var note = ES.Services.Notes.GetNoteById(LinkedItemId);

                lblLinkedItemTypeText.Text = LinkedItemType.ToString();
                // For notes the main value is the note text rather than a description.
                lblItemValue.Text = HttpUtility.HtmlEncode(note.NoteText);
                this.titlePage.Text = @"View note";

                this.lblCreatedByValue.Text = HttpUtility.HtmlEncode(ES.Services.Users.GetUserById(note.CreatedBy).UserName);
                this.lblCreatedOnValue.Text = note.CreatedDate.ToString();
                this.lblLastModifiedValue.Text = note.UpdatedDate.ToString();
                lblReqAuthorizationValue.Text = note.IsPrivate ? "Yes" : "No";
                this.lblUsersTagValue.Text = HttpUtility.HtmlEncode(
                    string.Join(", ", note.TagItemModels
                        .Where(o => o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.User || o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Client)
                        .Select(o => o.TagTypeName)));


                this.lblDevicesTagValue.Text = HttpUtility.HtmlEncode(
                    string.Join(", ", note.TagItemModels.Where(o => o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Device).Select(o => o.TagTypeName)));


                this.lblLocationsTagValue.Text = HttpUtility.HtmlEncode(
                    string.Join(", ", note.TagItemModels.Where(o => o.TagType == EnterpriseServer.Base.Documentation.Tags.TagType.Location).Select(o => o.TagTypeName)));


                var accessItems = ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(LinkedItemId, (int)TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Note);

                peerWithAccess1.DataSource = accessItems.ToList();

                this.rowDevices.Visible = this.rowLocations.Visible = note.UserId == 1 ? false : true;
                this.rowPeerWithAccess.Visible = note.IsPrivate;
            }

            // A single bind here covers whichever branch set the data source.
            peerWithAccess1.DataBind();
        }

        #endregion

        #region Event Handlers

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Response.Redirect with true ends the request, so the type-based redirects below run
            // only when CancelUrl is empty.
            if (!String.IsNullOrEmpty(CancelUrl))
            {
                Response.Redirect(VirtualPathUtility.ToAbsolute(CancelUrl), true);
            }

            // Returns to the list page for the item kind, scoped to the user currently selected in
            // the panel.
            if (LinkedItemType == TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Password)
            {
                RedirectToPasswordsPage(PanelSecurity.SelectedUserId);
            }
            else if (LinkedItemType == TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate)
            {
                RedirectToCertificatesPage(PanelSecurity.SelectedUserId);
            }
            else
            {
                RedirectToNotesPage(PanelSecurity.SelectedUserId);
            }
        }

        /// <summary>
        /// Reveals the password of the current item. The access check is repeated because this
        /// click arrives as a separate request from the one that rendered the page.
        /// </summary>
        protected void lbShowPassword_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CanView())
                {
                    messageBox.ShowErrorMessage("You can't view this item.");
                    return;
                }

                // Any kind other than Password, Note included, is looked up through the
                // certificate service.
                if (LinkedItemType == TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Password)
                {
                    lblPasswordValue.Text = HttpUtility.HtmlEncode(ES.Services.Passwords.GetPasswordValueById(LinkedItemId));
                }
                else
                {
                    lblPasswordValue.Text = HttpUtility.HtmlEncode(ES.Services.Certificates.GetPasswordValueById(LinkedItemId));
                }

                // The link is hidden only after a successful fetch; when an exception occurs it
                // stays visible.
                lbShowPassword.Visible = false;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            // Picks the edit page with the same three-way mapping as LinkedItemType and redirects
            // there with the item id and the selected user.
            Response.Redirect(DocumentationHelper.GetEditItemPageUrl(LinkedItemType == EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Password ? DocumentationHelper.Page.DocumentationPasswords : (LinkedItemType == EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate ? DocumentationHelper.Page.DocumentationCertificates : DocumentationHelper.Page.DocumentationNotes), LinkedItemId, PanelSecurity.SelectedUserId), true);
        }

        /// <summary>
        /// Sends the certificate as a file download named cert.pfx, after repeating the access
        /// check.
        /// </summary>
        protected void lbShowCertificate_Click(object sender, EventArgs e)
        {


            try
            {
                if (!CanView())
                {
                    messageBox.ShowErrorMessage("You can't view this item.");
                    return;
                }

                // The whole certificate is loaded as one byte array and written out with its full
                // length.
                var item = ES.Services.Certificates.GetCertificateValueById(LinkedItemId);
                Response.ContentType = "application/octet-stream";
// The attachment disposition makes the browser save the bytes as a file instead of displaying
// them.
Response.AddHeader("content-disposition", "attachment; filename=cert.pfx");
                Response.BufferOutput = true;
Response.OutputStream.Write(item, 0 , item.Length);
Response.Flush();
// This ends the request, and no page markup is sent after the certificate bytes even where the end is caught.
Response.SuppressContent = true;
Response.End(); 
             }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
            // Clears whatever the response buffer still holds when control reaches this point
            // after the try block.
            this.Context.Response.Clear();
        }
        #endregion
    }
}
