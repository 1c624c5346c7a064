/*
 * Manages the Office 365 offer catalog from an administrator settings page through enterprise
 * server service calls. Offers are listed sorted by display name. Grid row commands delete an
 * offer, load one into the form for editing, or open a modal listing other offers as upgrade
 * targets. The add and update buttons build an offer from the form, then rebind the grid and clear
 * the form. The offer id chosen for upgrade is kept in view state between opening the modal and
 * confirming it, and SaveSettings imports offers from an uploaded file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Base;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using Office365OfferReference = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.Office365OfferReference;
using TalleRex.Portal.Code.Helpers.O365;
using System.IO;
using TalleRex.EnterpriseServer.Providers.MicrosoftOnlineServices;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal
{
    public partial class SettingsO365Offers : TalleRexControlBase, IUserSettingsEditorControl
    {
        /// <summary>
        /// Folder, mapped relative to the current request, where an uploaded import file is written
        /// before it is read; the folder is deleted afterwards.
        /// </summary>
        public const string TempFolder = "DataTemp";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Agreement type items are added only on the first request; on postbacks the list
            // comes back from view state, so adding them again would duplicate them. Update starts
            // disabled until a row is picked for editing.
            if (!IsPostBack)
            {
                ddlLicenseAgreementType.Items.Add(new ListItem(GetSharedLocalizedString("O365AgreementType.Corporate"), O365AgreementType.Corporate.ToString()));
                ddlLicenseAgreementType.Items.Add(new ListItem(GetSharedLocalizedString("O365AgreementType.Academic"), O365AgreementType.Academic.ToString()));
                btnUpdateOffer.Enabled = false;
            }
        }

        public void BindSettings(UserSettings settings)
        {
            ModuleTitleName("SettingsO365Offers");
            // The offer grid is bound only when the selected user is an administrator.
            if (PanelSecurity.SelectedUser.Role == UserRole.Administrator)
            {
                BindO365Offers();
            }
        }

        public void SaveSettings(UserSettings settings)
        {
            // Import runs only when a file was posted with a non-empty name.
            if ((offerImportFile.PostedFile != null) && !String.IsNullOrEmpty(offerImportFile.PostedFile.FileName))
            {
                string tempDirPath = Server.MapPath(TempFolder);
                // GetFileName strips any client-side path, so an upload named "C:\x\offers.csv" is
                // saved as DataTemp\offers.csv.
                string tempFilePath = tempDirPath + "\\" + System.IO.Path.GetFileName(offerImportFile.PostedFile.FileName);
                try
                {
                    Directory.CreateDirectory(tempDirPath);
                    offerImportFile.PostedFile.SaveAs(tempFilePath);
                    O365OfferReader reader = new O365OfferReader(tempFilePath);
                    // Only Corporate and Academic offers are passed to the service; rows of any
                    // other agreement type are dropped.
                    var offers = reader.GetData().Where(x => x.LicenseAgreementType == O365AgreementType.Corporate || x.LicenseAgreementType == O365AgreementType.Academic);
                    ES.Services.MicrosoftOnline.ImportO365Offers(offers.ToArray());
                }
                finally
                {
                    // The whole temp folder and its contents are removed whether the import
                    // succeeds or throws, and any exception still propagates to the caller.
                    Directory.Delete(tempDirPath, true);
                }
            }
        }

        private void BindO365Offers()
        {
            O365Offer[] offers = ES.Services.MicrosoftOnline.GetO365Offers();
            gvO365Offers.DataSource = offers.OrderBy(o => o.DisplayName);
            gvO365Offers.DataBind();
        }

        protected void gvO365Offers_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // CommandArgument carries the offer id for all three commands.
            string offerId = e.CommandArgument.ToString();
            switch (e.CommandName)
            {
                case "DeleteItem":
                    ES.Services.MicrosoftOnline.DeleteO365Offer(offerId);
                    ResetControls();
                    break;
                case "EditItem":
                    var offer = ES.Services.MicrosoftOnline.GetO365OfferById(offerId);
                    BindOffer(offer);
                    btnUpdateOffer.Enabled = true;
                    // Editing swaps the button states so the form updates the loaded offer instead
                    // of adding a new one; ResetControls swaps them back.
                    btnAddOffer.Enabled = false;
                    break;
                case "UpgradeTo":
                    // Kept in view state because btnOkUpgradeTo_Click runs on a later postback and
                    // reads it from there.
                    ViewState["CurrentOfferId"] = offerId;
                    ShowUpgradeUrls(offerId);
                    break;
            };
        }

        protected O365Offer GetOffer()
        {
            O365Offer offer = new O365Offer();

            // Only the id is trimmed; the other text fields are stored as typed.
            offer.OfferId = txtOfferId.Text.Trim();
            offer.DisplayName = txtDisplayName.Text;
            offer.OfferUrl = txtOfferUrl.Text;
            // Enum.Parse needs the selected value to be one of the enum names added in Page_Load.
            offer.LicenseAgreementType = (O365AgreementType)Enum.Parse(typeof(O365AgreementType), ddlLicenseAgreementType.SelectedValue);
            // Prices are built for the offer id, so the id must be assigned before this call.
            offer.Prices = priceControl.GetPrices(offer.OfferId);
            offer.ResourceGroups = resourceGroupsEditor.GetSelectedItems().ToList();
            return offer;
        }

        protected void BindOffer(O365Offer offer)
        {
            txtOfferId.Text = offer.OfferId.ToString();
            txtDisplayName.Text = offer.DisplayName;
            txtOfferUrl.Text = offer.OfferUrl;
            ddlLicenseAgreementType.SelectedValue = offer.LicenseAgreementType.ToString();

            resourceGroupsEditor.SetSelectedItems(offer.ResourceGroups);
            priceControl.SetPrices(offer.Prices);
        }

        protected void btnAddOffer_Click(object sender, EventArgs e)
        {
            O365Offer offer = GetOffer();
            ES.Services.MicrosoftOnline.AddO365Offer(offer);
            ResetControls();
        }

        protected void btnUpdateOffer_Click(object sender, EventArgs e)
        {
            O365Offer offer = GetOffer();
            ES.Services.MicrosoftOnline.UpdateO365Offer(offer);
            ResetControls();
        }

        private void ResetControls()
        {
            BindO365Offers();
            ClearOfferForm();
        }

        private void ClearOfferForm()
        {
            txtOfferId.Text = string.Empty;
            txtDisplayName.Text = string.Empty;
            txtOfferUrl.Text = string.Empty;
            txtDisplayName.Text = string.Empty;
            btnAddOffer.Enabled = true;
            btnUpdateOffer.Enabled = false;
            priceControl.ClearPrices();
            resourceGroupsEditor.Clear();
        }

        private void ShowUpgradeUrls(string currentOfferId)
        {
            // The current offer is left out so it can't be listed as its own upgrade target.
            var available = ES.Services.MicrosoftOnline.GetO365Offers().Where(o => o.OfferId != currentOfferId).OrderBy(o => o.DisplayName);
            Office365OfferReference[] selected = ES.Services.MicrosoftOnline.GetOfferReferences(currentOfferId);

            // A row's Selected flag is true when an existing reference matches its id ignoring
            // case, so current upgrade targets appear pre-checked.
            var source = available.Select(a => new
            {
                OfferId = a.OfferId,
                DisplayName = a.DisplayName,
                Selected = selected.Any(s => s.OfferId.Equals(a.OfferId, StringComparison.InvariantCultureIgnoreCase))
            });

            gvUpgradeOffers.DataSource = source;
            gvUpgradeOffers.DataBind();
            UpgradeOffersModal.Show();
        }

        protected void btnOkUpgradeTo_Click(object sender, EventArgs e)
        {
            var selected = GetSelectedOffers();
            // The checked ids become the references of the offer whose id was stored when the
            // modal was opened.
            ES.Services.MicrosoftOnline.AddOfferReferences(ViewState["CurrentOfferId"].ToString(), selected.ToArray());
        }

        private List<string> GetSelectedOffers()
        {
            var offers = new List<string>();
            // Row index i also indexes DataKeys, whose first value is read as the offer id; rows
            // with no chkSelect checkbox or with it unchecked are skipped.
            for (int i = 0; i < gvUpgradeOffers.Rows.Count; i++)
            {
                var chkSelected = (CheckBox)gvUpgradeOffers.Rows[i].FindControl("chkSelect");
                if (chkSelected != null && chkSelected.Checked)
                {
                    string offerId = (string)gvUpgradeOffers.DataKeys[i][0];
                    offers.Add(offerId);
                }
            }
            return offers;
        }
    }
}
