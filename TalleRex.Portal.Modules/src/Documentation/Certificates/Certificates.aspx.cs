/*
 * Code-behind for the certificate list page. On every load it points the data table at the
 * certificates API for the selected user and shows only the tag-filter actions that match whether
 * that user is a server admin. It then stops with an error if the access check fails. Otherwise it
 * reads the ASP.NET postback target and argument to delete, disable, enable or request access to a
 * certificate by id. Row commands from the table reach the same delete and request-access helpers,
 * and each helper wraps one enterprise server call so a failure ends up in the message box.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.SkinControls.CynedexDataTableElements;
using TalleRex.WebPortal.Code.Documentation;

namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class Certificates : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var currentUrl = CurrentUrl;
            DocumentationHelper.ReturnUrl = currentUrl;
            DocumentationHelper.ReturnUrl = currentUrl;
            // The API URL is set before the access check, so the table is configured even when the
            // check below ends the load early. TagType and TagTypeId are fixed at -1 and ViewType
            // at mainView, while the selected user's id and admin flag come from the current
            // request.
            CertificatesDataTable.ApiUrl =
                $"/api/Certificates/GetCertificatesPage?TagType=-1&" +
                $"TagTypeId=-1&" +
                $"ViewType=mainView&" +
                $"UserID={PanelRequest.UserID}&" +
                $"IsSelectedUserServerAdmin={IsSelectedUserServerAdmin}";

            // An admin sees only the peer-access filter, and any other user sees the users-peers,
            // locations and devices filters instead. First throws if the template has no action
            // with the given ID.
            CertificatesDataTable.Template.Actions.First(x => x.ID == "peerAccessMainFilterAction").Visible =
                IsSelectedUserServerAdmin;
            CertificatesDataTable.Template.Actions.First(x => x.ID == "usersPeersFilterAction").Visible =
                !IsSelectedUserServerAdmin;
            CertificatesDataTable.Template.Actions.First(x => x.ID == "locationsFilterAction").Visible =
                !IsSelectedUserServerAdmin;
            CertificatesDataTable.Template.Actions.First(x => x.ID == "devicesFilterAction").Visible =
                !IsSelectedUserServerAdmin;

            // A non-empty string from CheckAvailableAccess is an error text. The page shows it and
            // skips all postback handling below, so no item action runs.
            var availableAccessString = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(availableAccessString))
            {
                messageBox.ShowErrorMessage(availableAccessString);
                return;
            }

            // __EVENTTARGET and __EVENTARGUMENT are the standard ASP.NET postback fields, carrying
            // the action name and the certificate id. Convert.ToInt32 turns a null argument into 0
            // and throws on non-numeric text, and that exception is not caught here.
            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "DeleteItem")
            {
                var certificateId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                DeleteCertificate(certificateId);
            }

            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "DisableItem")
            {
                var certificateId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                DisableCertificate(certificateId);
            }

            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "EnableItem")
            {
                var certificateId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                EnableCertificate(certificateId);
            }

            // On success RequestAccess redirects, so nothing later in this load runs.
            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "RequestAccess")
            {
                var certificateId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                RequestAccess(certificateId);
            }
        }

        protected void btnAddCertificate_OnClick(object sender, EventArgs e)
        {
            // Passing true ends the current response once the redirect is issued.
            Response.Redirect(EditUrl("add_certificate",
                "UserID=" + PanelRequest.UserID), true);
        }

        /// <summary>
        /// Only delete and request access are handled here; disable and enable arrive only as
        /// postback targets read in Page_Load.
        /// </summary>
        protected void CertificatesDataTable_OnRowCommand(object s, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                var certificateId = Convert.ToInt32(e.CommandArgument);
                DeleteCertificate(certificateId);
            }

            if (e.CommandName == "RequestAccess")
            {
                var certificateId = Convert.ToInt32(e.CommandArgument);
                RequestAccess(certificateId);
            }
        }

        /// <summary>
        /// Each of these helpers calls one service method and turns any exception into a message,
        /// so the page still renders after a failed call.
        /// </summary>
        private void DisableCertificate(int certificateId)
        {
            try
            {
                ES.Services.Certificates.DisableCertificate(certificateId);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while disabling a certificate. Try again later.", ex);
            }
        }

        private void EnableCertificate(int certificateId)
        {
            try
            {
                ES.Services.Certificates.EnableCertificate(certificateId);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while enabling a certificate. Try again later.", ex);
            }
        }

        private void DeleteCertificate(int certificateId)
        {
            try
            {
                ES.Services.Certificates.DeleteCertificate(certificateId);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a certificate. Try again later.", ex);
            }
        }

        private void RequestAccess(int certificateId)
        {
            try
            {
                // The confirmation URL carries the certificate, the logged-in user, the page's tag
                // context and the selected user. CreateFullUrl combines it with the current
                // request URL to make an absolute link.
                var confirmationUrl = AccessItemsHelper.GetConfirmationPageUrl(
                    certificateId,
                    PanelSecurity.LoggedUserId,
                    LinkedItemType.Certificate,
                    TagType,
                    TagTypeId,
                    PanelSecurity.SelectedUserId);
                var absoluteConfirmationUrl =
                    AccessItemsHelper.CreateFullUrl(HttpContext.Current.Request.Url, confirmationUrl);

                // The logged-in user id is passed twice, around the selected user id, and the
                // request is recorded as Pending at the current UTC time.
                ES.Services.AccessItems.RequestAccess(
                    certificateId,
                    LinkedItemType.Certificate,
                    PanelSecurity.LoggedUserId,
                    PanelSecurity.SelectedUserId,
                    PanelSecurity.LoggedUserId,
                    AccessStatus.Pending,
                    absoluteConfirmationUrl,
                    DateTime.UtcNow);

                // Redirecting to the current URL reloads the list for a fresh request.
                Response.Redirect(CurrentUrl);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a certificate. Try again later.", ex);
                // In the failure branch the table is pointed at the tab view for this page's tag
                // type, tag type id and item, not at the main view set in Page_Load.
                CertificatesDataTable.ApiUrl =
                    $"/api/Certificates/GetCertificatesPage?TagType={(int)TagType}&TagTypeId={TagTypeId}&ViewType=tabView&ItemID={PanelRequest.ItemID}";
            }
        }
    }
}
