/*
 * Lets an administrator manage Office 365 offers. Client script posts back an event target and
 * argument, and Page_Load routes them to filling the edit form, clearing it, listing upgrade
 * candidates or deleting an offer. Hidden inputs offerForEdit and offerhidden hold the offer being
 * worked on, so the later OK-button postback knows which offer to save or link. GetOffer turns the
 * form back into an O365Offer, and btnImport_OnClick loads offers in bulk from an uploaded file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalleRex.Portal.Code.Helpers.O365;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Portal
{
	public class O365SettingsOffers : TalleRexControlBase
	{
		/// <summary>
		/// Folder name, mapped by Server.MapPath, where an uploaded import file is written; the
		/// folder is deleted with all its contents afterwards.
		/// </summary>
		public const string TempFolder = "DataTemp";

		protected EnableAsyncTasksSupport asyncTasks;
		protected System.Web.UI.UpdatePanel OfferPanel;
		protected System.Web.UI.HtmlControls.HtmlInputHidden offerForEdit;
		protected System.Web.UI.WebControls.Label lblOfferId;
		protected System.Web.UI.WebControls.TextBox txtOfferId;
		protected System.Web.UI.WebControls.RequiredFieldValidator valRequireOfferId;
		protected System.Web.UI.WebControls.Label lblDisplayName;
		protected System.Web.UI.WebControls.TextBox txtDisplayName;
		protected System.Web.UI.WebControls.RequiredFieldValidator valRequireDisplayName;
		protected System.Web.UI.WebControls.Label lblLicenseAgreementType;
		protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlLicenseAgreementType;
		protected System.Web.UI.WebControls.Label lblOfferUrl;
		protected System.Web.UI.WebControls.TextBox txtOfferUrl;
		protected System.Web.UI.WebControls.RequiredFieldValidator valRequiredOfferUrl;
		protected System.Web.UI.WebControls.Label lblIsAddon;
		protected TalleRex.Portal.SkinControls.SimpleCheckBox chkIsAddon;
		protected System.Web.UI.WebControls.Label lblUnitType;
		protected System.Web.UI.WebControls.TextBox txtUnitType;
		protected TalleRex.Portal.UserControls.O365PricesEditorControl priceControl;
		protected TalleRex.Portal.UserControls.O365OfferResourceGroupsEditor resourceGroupsEditor;
		protected TalleRex.Portal.UserControls.SettingsList SettingsList;
		protected TalleRex.Portal.SkinControls.SimpleButton btnEditOk;
		protected TalleRex.Portal.SkinControls.SimpleButton btnEditCancel;
		protected System.Web.UI.WebControls.Localize headerUpgradePanel;
		protected System.Web.UI.UpdatePanel UpgradeOfferPanel;
		protected System.Web.UI.HtmlControls.HtmlInputHidden offerhidden;
		protected System.Web.UI.WebControls.GridView gvUpgradeOffers;
		protected TalleRex.Portal.SkinControls.SimpleButton btnUpgradeOk;
		protected TalleRex.Portal.SkinControls.SimpleButton btnUpgradeCancel;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected TalleRex.Portal.SkinControls.SimpleButton btnAddOffer;
		protected CollapsiblePanel colOfferImport;
		protected System.Web.UI.WebControls.Panel OffersImportPanel;
		protected System.Web.UI.WebControls.FileUpload offerImportFile;
		protected TalleRex.Portal.SkinControls.SimpleButton offerImportFile1;
		protected TalleRex.Portal.SkinControls.SimpleButton btnImport;
		protected TalleRex.Portal.SkinControls.CynedexDataTable Offers;

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				// Items are added only on the first load, so postbacks don't add them twice.
				// GetOffer parses the selected value with Enum.Parse, so each value must be an
				// O365AgreementType name.
				ddlLicenseAgreementType.Items.Add(new System.Web.UI.WebControls.ListItem(GetSharedLocalizedString("O365AgreementType.Corporate"), O365AgreementType.Corporate.ToString()));
				ddlLicenseAgreementType.Items.Add(new System.Web.UI.WebControls.ListItem(GetSharedLocalizedString("O365AgreementType.Academic"), O365AgreementType.Academic.ToString()));
			}

			// The target is a panel ID. For the edit panel, the argument "add" resets the form and
			// any other argument is loaded as an offer ID.
			if (Request["__EVENTTARGET"] == OfferPanel.ID)
			{
				if (Request["__EVENTARGUMENT"] == "add")
				{
					ClearOfferForm();
				}
				else
				{
					BindOffer(Request["__EVENTARGUMENT"]);
				}
				OfferPanel.Update();
			}

			if (Request["__EVENTTARGET"] == UpgradeOfferPanel.ID)
			{
				ShowUpgradeUrls(Request["__EVENTARGUMENT"]);
				UpgradeOfferPanel.Update();
			}

			// "delete" is a plain string, not a control ID, and its argument is taken as the offer
			// ID to delete.
			if (Request["__EVENTTARGET"] == "delete")
			{
				ES.Services.MicrosoftOnline.DeleteO365Offer(Request["__EVENTARGUMENT"]);
			}
		}

		/// <summary>
		/// Storing the ID in offerForEdit makes btnEditOk_OnClick update instead of add. Unit type
		/// is shown only for add-ons, and the offer's existing references are preselected in
		/// SettingsList.
		/// </summary>
		private void BindOffer(string offerId)
		{
			var offer = ES.Services.MicrosoftOnline.GetO365OfferById(offerId);
			offerForEdit.Value = offerId;
			txtOfferId.Text = offer.OfferId;
			txtDisplayName.Text = offer.DisplayName;
			txtOfferUrl.Text = offer.OfferUrl;
			chkIsAddon.Checked = offer.IsAddOn;
			txtUnitType.Text = offer.IsAddOn ? offer.UnitType : "";
			txtUnitType.Visible = lblUnitType.Visible = offer.IsAddOn;
			ddlLicenseAgreementType.SelectedValue = offer.LicenseAgreementType.ToString();
			resourceGroupsEditor.SetSelectedItems(offer.ResourceGroups);
			priceControl.SetPrices(offer.Prices);
			var offers = ES.Services.MicrosoftOnline.GetO365Offers().Where(o => o.OfferId != offerId).OrderBy(o => o.DisplayName);
			var selected = ES.Services.MicrosoftOnline.GetOfferReferences(offerId);
			SettingsList.Select(selected.Select(off => off.OfferId).ToArray());
		}

		/// <summary>
		/// Binds every other offer, sorted by display name. IsSelected marks offers already
		/// referenced by the current one, comparing IDs without regard to case.
		/// </summary>
		private void ShowUpgradeUrls(string currentOfferId)
		{
			offerhidden.Value = currentOfferId;
			var offers = ES.Services.MicrosoftOnline.GetO365Offers().Where(o => o.OfferId != currentOfferId).OrderBy(o => o.DisplayName);
			var selected = ES.Services.MicrosoftOnline.GetOfferReferences(currentOfferId);
			var availableOffers = offers.Select(a => new { a.OfferId, DisplayName = a.DisplayName, IsSelected = selected.Any(s => s.OfferId.Equals(a.OfferId, StringComparison.InvariantCultureIgnoreCase)) });
			gvUpgradeOffers.DataSource = availableOffers;
			gvUpgradeOffers.DataBind();
		}

		protected void OnRowCommand(object s, System.Web.UI.WebControls.CommandEventArgs e)
		{

		}

		/// <summary>
		/// Only the ID is trimmed, and prices are fetched with that trimmed ID.
		/// </summary>
		protected O365Offer GetOffer()
		{
			var offer = new O365Offer();
			offer.OfferId = txtOfferId.Text.Trim();
			offer.DisplayName = txtDisplayName.Text;
			offer.OfferUrl = txtOfferUrl.Text;
			offer.IsAddOn = chkIsAddon.Checked;
			offer.UnitType = txtUnitType.Text;
			offer.LicenseAgreementType = (O365AgreementType)Enum.Parse(typeof(O365AgreementType), ddlLicenseAgreementType.SelectedValue);
			offer.Prices = priceControl.GetPrices(offer.OfferId);
			offer.ResourceGroups = resourceGroupsEditor.GetSelectedItems().ToList();
			return offer;
		}

		protected void btnImport_OnClick(object sender, EventArgs e)
		{
			if (offerImportFile.PostedFile != null && !string.IsNullOrEmpty(offerImportFile.PostedFile.FileName))
			{
				string tempSaveFolder = Server.MapPath(TempFolder);
				// Path.GetFileName keeps only the file name the browser sent and drops any client
				// directory part.
				string filePath = tempSaveFolder + "\\" + Path.GetFileName(offerImportFile.PostedFile.FileName);

				try
				{
					Directory.CreateDirectory(tempSaveFolder);
					offerImportFile.PostedFile.SaveAs(filePath);
					var reader = new O365OfferReader(filePath);
					// Only Corporate and Academic offers are imported; rows with any other
					// agreement type are dropped.
					var filteredOffers = reader.GetData().Where(x => x.LicenseAgreementType == O365AgreementType.Corporate || x.LicenseAgreementType == O365AgreementType.Academic);
					ES.Services.MicrosoftOnline.ImportO365Offers(filteredOffers.ToArray());
				}
				finally
				{
					// Runs whether the import succeeds or throws, and removes the whole temp
					// folder recursively.
					Directory.Delete(tempSaveFolder, true);
				}
			}
		}

		protected void btnUpgradeOk_OnClick(object sender, EventArgs e)
		{
			// offerhidden was set when ShowUpgradeUrls filled the grid; the checked rows become
			// this offer's references.
			var mainOfferId = offerhidden.Value.Trim();
			List<string> upgradeOffersIds = GetSelectedOffers();
			ES.Services.MicrosoftOnline.AddOfferReferences(mainOfferId, upgradeOffersIds.ToArray());
		}

		/// <summary>
		/// Reads each row's chkSelect box and takes the first DataKeys value at the same index as
		/// the offer ID. Rows without the box are skipped, and the list is empty when nothing is
		/// checked.
		/// </summary>
		private List<string> GetSelectedOffers()
		{
			var selectedOffers = new List<string>();
			for (int intCounter = 0; intCounter < gvUpgradeOffers.Rows.Count; intCounter++)
			{
				var upgradeOffer = (System.Web.UI.WebControls.CheckBox)gvUpgradeOffers.Rows[intCounter].FindControl("chkSelect");
				if (upgradeOffer != null && upgradeOffer.Checked)
				{
					var offerId = (string)gvUpgradeOffers.DataKeys[intCounter][0];
					selectedOffers.Add(offerId);
				}
			}

			return selectedOffers;
		}

		private void ClearOfferForm()
		{
			// The marker "add" makes btnEditOk_OnClick call AddO365Offer.
			offerForEdit.Value = "add";
			txtOfferId.Text = string.Empty;
			txtDisplayName.Text = string.Empty;
			txtOfferUrl.Text = string.Empty;
			txtDisplayName.Text = string.Empty;
			priceControl.ClearPrices();
			resourceGroupsEditor.Clear();
		}

		protected void btnEditOk_OnClick(object sender, EventArgs e)
		{
			var offer = GetOffer();

			// An empty marker also counts as a new offer. After saving, the offers chosen in
			// SettingsList are linked to the saved offer's ID.
			if (offerForEdit.Value == "add" || string.IsNullOrEmpty(offerForEdit.Value))
			{
				ES.Services.MicrosoftOnline.AddO365Offer(offer);
			}
			else
			{
				ES.Services.MicrosoftOnline.UpdateO365Offer(offer);
			}

			string[] offerIds = SettingsList.GetSelectedOffers();
			ES.Services.MicrosoftOnline.AddOfferReferences(offer.OfferId, offerIds.ToArray());
		}
	}
}
