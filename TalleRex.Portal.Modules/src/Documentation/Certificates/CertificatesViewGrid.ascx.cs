/*
 * Lists certificates in a data table that loads its rows from an API URL built from the view's tag
 * type and id, ItemID and SpaceID. On every load it stores the current URL as
 * DocumentationHelper.ReturnUrl, which is where the edit page's back and cancel buttons return.
 * Delete, disable, enable and request-access actions arrive as __EVENTTARGET postbacks or as row
 * commands, and each one calls the certificate or access service. Delete, disable and request
 * access then redirect to the current URL so the list reloads. Only administrators, users and
 * maintainers see the add action.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Framework.Documentation.Props;
using TalleRex.Portal.Code.Helpers;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.WebPortal.Code.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal.UserControls;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesViewGrid : TalleRexDocumentationModule
    {
        /// <summary>
        /// Both values are set by the hosting page and go straight into the API query string.
        /// </summary>
        public int ViewTagType { get; set; }
        public int ViewTagTypeId { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string url = CurrentUrl;

                DocumentationHelper.ReturnUrl = url;

                DocumentationHelper.ReturnUrl = url;

                // With ViewTagType 2, ViewTagTypeId 15, ItemID 7 and SpaceID 3, this gives
                // "/api/Certificates/GetCertificatesPage?TagType=2&TagTypeId=15&ViewType=tabView&ItemID=7&SpaceID=3".
                CertificatesDataTable.ApiUrl = string.Format("/api/Certificates/GetCertificatesPage?TagType={0}&", ViewTagType)
                                             + string.Format("TagTypeId={0}&", ViewTagTypeId)
                                             + "ViewType=tabView&"
                                             + string.Format("ItemID={0}&", PanelRequest.ItemID)
                                             + string.Format("SpaceID={0}", PanelRequest.SpaceID);

                // A denied access check stops here, before any posted action is handled.
                string msgCheck = CheckAvailableAccess();
                if (!String.IsNullOrEmpty(msgCheck))
                {
                    messageBox.ShowErrorMessage(msgCheck);
                    return;
                }

                hdnReturnViewUrl.Value = HttpUtility.UrlEncode(CurrentUrl);

                // Administrator, User and Maintainer count as managers; any other role has the add
                // action hidden.
                bool isManager = PanelSecurity.LoggedUser.Role == UserRole.Administrator || PanelSecurity.LoggedUser.Role == UserRole.User || PanelSecurity.LoggedUser.Role == UserRole.Maintainer;
                if (!IsPostBack)
                {
                    // First throws when the template has no action with ID
                    // "btnAddCertificateAction", and the catch below then shows that error.
                    var actions = CertificatesDataTable.Template.Actions.First(x=> x.ID == "btnAddCertificateAction");

                    actions.Visible = isManager;
                }

                // The event argument is parsed as the certificate id; a non-numeric value throws
                // and is reported by the catch below.
                if (!String.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "DeleteItem")
                {
                    int certificateId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                    DeleteCertificate(certificateId);
                }

                if (!String.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "DisableItem")
                {
                    int certificateId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                    DisableCertificate(certificateId);
                }

                if (!String.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "EnableItem")
                {
                    int certificateId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                    EnableCertificate(certificateId);
                }

                if (!String.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "RequestAccess")
                {
                    int certificateId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                    RequestAccess(certificateId);
                }



            }
            catch (Exception ex)
            {
                // The message includes both the exception text and its full string form.
                messageBox.ShowErrorMessage(string.Format("Error: {0} {1}", ex.Message, ex));
            }
        }

        /// <summary>
        /// Row commands handle only delete and request access; disable and enable arrive only
        /// through the __EVENTTARGET path.
        /// </summary>
        protected void CertificatesDataTable_OnRowCommand(object s, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                var certId = Convert.ToInt32(e.CommandArgument);
                DeleteCertificate(certId);
            }

            if (e.CommandName == "RequestAccess")
            {
                var certId = Convert.ToInt32(e.CommandArgument);
                RequestAccess(certId);
            }
        }

        protected void btnAddCertificate_OnClick(object sender, EventArgs e)
        {
            // Opens the new-certificate page with this module's tag type, tag id, item and space.
            Response.Redirect(DocumentationHelper.GetViewNewCertificatesControlUrl(this.TagType, this.TagTypeId, this.ItemId, PanelRequest.SpaceID), true);
        }

        /// <summary>
        /// On failure the table URL is rebuilt from the module's TagType and TagTypeId and ItemID,
        /// with no SpaceID.
        /// </summary>
        private void DeleteCertificate(int certificateId)
        {
            try
            {
                ES.Services.Certificates.DeleteCertificate(certificateId);
                Response.Redirect(CurrentUrl); 
            }
            catch (Exception exc)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a certificate. Try again later.", exc);
                CertificatesDataTable.ApiUrl = string.Format("/api/Certificates/GetCertificatesPage?TagType={0}&TagTypeId={1}&ViewType=tabView&ItemID={2}",
                (int)this.TagType, this.TagTypeId, PanelRequest.ItemID);
            }
        }

        private void DisableCertificate(int certificateId)
        {
            try
            {
                ES.Services.Certificates.DisableCertificate(certificateId);
                Response.Redirect(CurrentUrl);
            }
            catch (Exception exc)
            {
                messageBox.ShowErrorMessage("An error occurred while disabling a certificate. Try again later.", exc);
                CertificatesDataTable.ApiUrl = string.Format("/api/Certificates/GetCertificatesPage?TagType={0}&TagTypeId={1}&ViewType=tabView&ItemID={2}",
                    (int)this.TagType, this.TagTypeId, PanelRequest.ItemID);
            }
        }

        /// <summary>
        /// No redirect follows, so the rest of this request carries on after the service call.
        /// </summary>
        private void EnableCertificate(int certificateId)
        {
            try
            {
                ES.Services.Certificates.EnableCertificate(certificateId);
            }
            catch (Exception exc)
            {
                messageBox.ShowErrorMessage("An error occurred while enabling a certificate. Try again later.", exc);
            }
        }

        /// <summary>
        /// Builds the confirmation page URL for this certificate and the logged-in and selected
        /// users, and makes it absolute against the current request URL. It then files the request
        /// as Open with the current UTC time and reloads the list.
        /// </summary>
        private void RequestAccess(int certificateId)
        {
            try
            {
                string redirectUrl = AccessItemsHelper.GetConfirmationPageUrl(certificateId,
                    PanelSecurity.LoggedUserId, LinkedItemType.Certificate, this.TagType, this.TagTypeId,
                    PanelSecurity.SelectedUserId);
                var fullRedirectUrl = AccessItemsHelper.CreateFullUrl(System.Web.HttpContext.Current.Request.Url,
                    redirectUrl);

                ES.Services.AccessItems.RequestAccess(certificateId, LinkedItemType.Certificate,
                    PanelSecurity.LoggedUserId, PanelSecurity.SelectedUserId, PanelSecurity.LoggedUserId, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus.Open,
                    fullRedirectUrl, DateTime.UtcNow);

                Response.Redirect(CurrentUrl);
            }
            catch (Exception exc)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a certificate. Try again later.", exc);
                CertificatesDataTable.ApiUrl = string.Format("/api/Certificates/GetCertificatesPage?TagType={0}&TagTypeId={1}&ViewType=tabView&ItemID={2}",
                    (int)this.TagType, this.TagTypeId, PanelRequest.ItemID);
            }
        }
    }
}
