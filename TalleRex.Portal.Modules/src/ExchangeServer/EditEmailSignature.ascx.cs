/*
 * Adds, edits or deletes one email signature of an organization item. Edit mode is chosen by a
 * non-zero EmailSignatureId query value. On the first request that signature is loaded into the
 * form, and its ID is kept in a hidden field across postbacks. Saving validates the page and
 * rejects a name already used by another signature of the same item. It then either adds or
 * updates the signature and returns to the management page only on success.
 */
using System;
using System.Linq;
using System.Web.UI;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class EditEmailSignature : TalleRexModuleBase
    {
        #region Properties

        /// <summary>
        /// The query value decides the mode; the hidden field below holds the ID actually saved or
        /// deleted.
        /// </summary>
        private bool IsEditMode => PanelRequest.GetInt("EmailSignatureId") != 0;

        /// <summary>
        /// Empty in add mode, which gives 0. int.Parse throws on a non-numeric value.
        /// </summary>
        private int CurrentSignatureId => !string.IsNullOrEmpty(hfEmailSignatureId.Value) ? int.Parse(hfEmailSignatureId.Value) : 0;

        #endregion

        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (IsEditMode)
                {
                    var signature = ES.Services.Organizations.GetEmailSignatureById(PanelRequest.GetInt("EmailSignatureId"));
                    txtSignatureName.Text = signature.Name;
                    txtHtmlBody.Text = signature.Html;
                    txtTextBody.Text = signature.Text;
                    hfEmailSignatureId.Value = signature.ID.ToString();
                }
                else
                {
                    // Nothing exists to delete in add mode.
                    btnDelete.Enabled = false;
                }
            }
        }

        protected void btnSaveChanges_Click(object sender, EventArgs e)
        {
            if (SaveOrAddEmailSignature())
                Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "email_signature_management", $"SpaceID={PanelSecurity.PackageId}"));
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                ES.Services.Organizations.DeleteEmailSignature(CurrentSignatureId, PanelRequest.ItemID);
                Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "email_signature_management", $"SpaceID={PanelSecurity.PackageId}"));
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("DELETE_EMAIL_SIGNATURE", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "email_signature_management", $"SpaceID={PanelSecurity.PackageId}"));
        }

        #endregion

        private bool SaveOrAddEmailSignature()
        {
            if (!Page.IsValid)
                return false;

            var signature = GatherEmailSignature();

            // The name check runs before both add and update, so an update can also be rejected
            // here.
            if (IsSignatureNameExist(signature.Name))
            {
                messageBox.ShowErrorMessage("EMAIL_SIGNATURE_NAME_EXIST");
                return false;
            }

            if (!IsEditMode)
            {
                return AddEmailSignature(signature);
            }
            
            return SaveEmailSignature(signature);
        }

        private bool AddEmailSignature(EmailSignature signature)
        {
            try
            {
                ES.Services.Organizations.AddEmailSignature(signature);
                return true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("ADD_EMAIL_SIGNATURE", ex);
                return false;
            }
        }

        /// <summary>
        /// Replace works left to right without overlap. "a##b" becomes "a#b", while "###" becomes
        /// "##".
        /// </summary>
        private EmailSignature GatherEmailSignature()
        {
            var html = txtHtmlBody.Text.Replace("##", "#");
            return new EmailSignature
            {
                ID = CurrentSignatureId,
                ItemID = PanelRequest.ItemID,
                Name = txtSignatureName.Text,
                Html = html,
                Text = txtTextBody.Text
            };
        }

        private bool SaveEmailSignature(EmailSignature signature)
        {
            try
            {
                ES.Services.Organizations.UpdateEmailSignature(signature);
                return true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("UPDATE_EMAIL_SIGNATURE", ex);
                return false;
            }
        }

        private bool IsSignatureNameExist(string signatureName)
        {
            // Compares names case-sensitively, so "Main" and "main" do not clash. Excluding
            // CurrentSignatureId lets an edited signature keep its own name; in add mode the ID is
            // 0.
            var nameExist =
                ES.Services.Organizations.GetOrganizationEmailSignatures(PanelRequest.ItemID)
                .Any(signature => signature.Name == signatureName && signature.ID != CurrentSignatureId);

            return nameExist;
        }
    }
}
