/*
 * Settings editor that lets an administrator edit Azure offers. BindSettings fills the grid only
 * when the selected user is an administrator, and an EditItem row command loads that offer into a
 * form. The update button sends the edited values together with the id the row had before the
 * edit, then reloads the grid and clears the form. SaveSettings does nothing, so offer changes are
 * saved only through the update button.
 */
namespace TalleRex.Portal
{
    using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
    using System;

    public partial class SettingsAzureOffer : TalleRexControlBase, IUserSettingsEditorControl
    {
        public const string TempFolder = "DataTemp";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Update stays disabled until a row is picked for editing, and ClearOfferForm
                // disables it again after each update.
                btnUpdateOffer.Enabled = false;
            }
        }

        public void BindSettings(UserSettings settings)
        {
            ModuleTitleName("SettingsAzureOffer");

            if (PanelSecurity.SelectedUser.Role == UserRole.Administrator)
            {
                BindAzureOffers();
            }
        }

        public void SaveSettings(UserSettings settings)
        {
        }

        private void BindAzureOffers()
        {
            AzureOffer[] offers = ES.Services.MicrosoftOnline.GetAzureOffers();
            gvAzureOffers.DataSource = offers;
            gvAzureOffers.DataBind();
        }

        protected void gvAzureOffers_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
        {
            string id = e.CommandArgument.ToString();

            switch (e.CommandName)
            {
                case "EditItem":

                    // The id text box can be edited, so the previous id is kept in a hidden field;
                    // UpdateAzureOffer receives both the edited offer and this previous id.
                    hdOfferIdBefore.Value = id;

                    AzureOffer offer = ES.Services.MicrosoftOnline.GetAzureOfferById(id);
                    BindOffer(offer);
                    secOffer.Visible = true;
                    OfferPanel.Visible = true;
                    btnUpdateOffer.Enabled = true;
                    break;
            }
        }

        protected AzureOffer GetOffer()
        {
            var offerEdit = new AzureOffer();
            // Only the offer id is trimmed; the display name and URL are sent exactly as typed.
            offerEdit.OfferId = txtOfferId.Text.Trim();
            offerEdit.DisplayName = txtDisplayName.Text;
            offerEdit.OfferUrl = txtOfferUrl.Text;
            return offerEdit;
        }

        protected void BindOffer(AzureOffer offer)
        {
            this.txtOfferId.Text = offer.OfferId;
            this.txtDisplayName.Text = offer.DisplayName;
            this.txtOfferUrl.Text = offer.OfferUrl;
        }

        protected void btnUpdateOffer_Click(object sender, EventArgs e)
        {
            var offer = GetOffer();

            ES.Services.MicrosoftOnline.UpdateAzureOffer(offer, this.hdOfferIdBefore.Value);

            // The grid is rebound so it shows the updated offer, and the form is emptied and
            // hidden until another row is picked.
            ResetControls();
        }

        private void ResetControls()
        {
            this.BindAzureOffers();
            this.ClearOfferForm();
        }

        private void ClearOfferForm()
        {
            this.txtOfferId.Text = string.Empty;
            this.txtDisplayName.Text = string.Empty;
            this.txtOfferUrl.Text = string.Empty;
            this.txtDisplayName.Text = string.Empty;
            this.hdOfferIdBefore.Value = string.Empty;

            secOffer.Visible = false;
            OfferPanel.Visible = false;
            btnUpdateOffer.Enabled = false;
        }
    }
}
