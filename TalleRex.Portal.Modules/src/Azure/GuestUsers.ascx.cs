/*
 * Manages guest users of a hosted item: it lists them in a table fed by a web API, shows one guest
 * for editing the expiry, deletes guests and sends invitations. Client script drives most actions
 * through postbacks whose event target and argument Page_Load reads. An update panel's ID loads
 * that guest, "delete" removes one, and the create panel's ID clears the invite form. The edit and
 * create buttons send an expiry in days to the enterprise services, with 0 when the no-expiry box
 * is checked. The hidden field hdObjectId carries the edited guest's object id from loading to
 * saving.
 */
using System;
using System.Net.Http.Formatting;
using System.Web.Mobile;

using TalleRex.Portal.UserControls;
using TalleRex.Providers.OfficeServer;
using TalleRex.Portal.SkinControls;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace TalleRex.Portal.Azure
{
    public partial class GuestUsers : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Message and error panel are reset on every request, so only the current action's
            // outcome shows.
            messageBox.HideMessage();
            errorMessagePanel.Visible = false;

            if (Request["__EVENTTARGET"] == GuestUserPanel.ID)
            {
                // The argument is the guest's object id, and the hidden field keeps it for
                // btnEditOk_OnClick on a later postback; Update then refreshes just the detail
                // panel.
                string objectId = Request["__EVENTARGUMENT"];
                hdObjectId.Value = objectId;
                BindGuestUser(objectId);
                GuestUserPanel.Update();
            }
            if (Request["__EVENTTARGET"] == "delete")
            {
                // The argument has the form "objectId|email", which DeleteGuestUser splits;
                // afterwards the response is held for five seconds.
                string objectId = Request["__EVENTARGUMENT"];
                DeleteGuestUser(objectId);
                System.Threading.Thread.Sleep(5000);
            }
            if (Request["__EVENTTARGET"] == CreateGuestUserPanel.ID)
            {
                // Clears the invite form before the create panel is shown again.
                txtEmailAddress.Text = "";
                CreateGuestUserPanel.Update();
            }
            // Set on every request so the table queries the guests of the current ItemID.
            GuestUsersTable.ApiUrl = string.Format("api/GuestUsers/GetGuestUsers?ItemID={0}", PanelRequest.ItemID);
        }

        private void DeleteGuestUser(string commandArgument)
        {
            var arg = commandArgument.Split(new string[]{"|"}, StringSplitOptions.RemoveEmptyEntries);
            string objectId = arg[0];
            string userEmail = arg[1];
            try
            {
                
                ES.Services.MicrosoftOnline.RemoveGuestUser(PanelRequest.ItemID, userEmail, objectId);
                messageBox.ShowSuccessMessage("AZURE_GUEST_USER_DELETE", userEmail);
            }
            catch (Exception ex)
            {
                // Shows the error under the same resource key as success, with text taken from the
                // server exception.
                messageBox.ShowErrorMessageWithExtractingFromServerException("AZURE_GUEST_USER_DELETE", ex);
            }
        }

        private void BindGuestUser(string objectId)
        {
            try
            {
                hdObjectId.Value = objectId;
                Providers.Base.MicrosoftOnlineServices.AzureAD.GuestUser user = ES.Services.MicrosoftOnline.GetGuestUser(PanelRequest.ItemID, objectId);
                txtDisplayName.Text = user.DisplayName;
                txtUserName.Text = user.EmailAddress;
                // No expiration time means the guest never expires: the no-expiry box is checked
                // and the days field hidden.
                if (user.ExpirationTime == null)
                {
                    chbGuestExpirationEdit.Checked = true;
                    divGuestExpirationEdit.Visible = false;
                }
                else
                {
                    chbGuestExpirationEdit.Checked = false;
                    divGuestExpirationEdit.Visible = true;
                    // Days remaining are rounded for display; an expiry 9.6 days away shows "10",
                    // and one already past shows a negative number.
                    txtGuestExpirationEdit.Text = user.ExpirationTime.Value.Subtract(DateTime.Now).TotalDays.ToString("N0");
                }
            }
            catch (Exception ex)
            {
                errorMessagePanel.Visible = true;
                errorMessage.InnerText = ex.Message;
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
 
        }

        protected void btnEditOk_OnClick(object sender, EventArgs e)
        {
            try
            {
                // 0 stands for no expiry when the box is checked; otherwise the days box must hold
                // an integer, or the parse error lands in the error panel.
                int expirationDays = chbGuestExpirationEdit.Checked ? 0 : int.Parse(txtGuestExpirationEdit.Text);
                ES.Services.MicrosoftOnline.UpdateGuestUserExpirationTime(PanelRequest.ItemID, this.hdObjectId.Value, expirationDays);
                messageBox.ShowSuccessMessage("AZURE_GUEST_USER_EDIT", txtUserName.Text);
            }
            catch (Exception ex)
            {
                errorMessagePanel.Visible = true;
                errorMessage.InnerText = ex.Message;
            }
        }

        protected void btCreateGuestUser_OnClick(object sender, EventArgs e)
        {
            try
            {
                int expirationDays = chbNoExpiration.Checked ? 0 : int.Parse(txtGuestExpirationDays.Text);
                var url = this.Request.Url;
                string redirectURL = PortalUtils.NavigateURL("PublicPage", "PublicPage", "guest_user_redirect_page", new[] { $"ItemID={PanelRequest.ItemID}" });
                redirectURL = redirectURL.Replace("~", Request.Url.Scheme+"://"+Request.Url.Authority);
                ES.Services.MicrosoftOnline.InviteGuestUser(PanelRequest.ItemID,
                                                            txtEmailAddress.Text,
                                                            txtPersonalMessage.Text.Trim(),
                                                            expirationDays, 
                                                            redirectURL
                                                            );
                messageBox.ShowSuccessMessage("AZURE_GUEST_USER_ADD", txtEmailAddress.Text);
                // Holds the response for five seconds after a successful invitation, as the delete
                // path does.
                System.Threading.Thread.Sleep(5000);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException("AZURE_GUEST_USER_ADD", ex);
            }
        }

        protected void chbNoExpiration_OnCheckedChanged(object sender, EventArgs e)
        {
            // Shows the days box only when an expiry is wanted.
            divExpirationDays.Visible = !chbNoExpiration.Checked;
        }

        protected void chbNoExpirationEdit_OnCheckedChanged(object sender, EventArgs e)
        {
            // Same toggle for the edit form.
            divGuestExpirationEdit.Visible = !chbGuestExpirationEdit.Checked;
        }
    }
}
