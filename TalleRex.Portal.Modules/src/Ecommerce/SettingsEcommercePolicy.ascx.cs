/*
 * Edits a user's ecommerce settings: live and sandbox gateway credentials, overdue and
 * credit-limit day counts, allowed payment methods, TaxJar settings, subscription texts and a
 * default hosting plan. As an IUserSettingsEditorControl it copies UserSettings key/value pairs
 * into the controls in BindSettings and back in SaveSettings, using the same keys and storing
 * booleans as bool.ToString text. Test buttons check the entered credentials or TaxJar address
 * through the enterprise server without saving. A grid manages nexus addresses, where
 * ViewState["NexusAddressID"] and the enabled state of the add and update buttons track whether
 * the form adds a new address or edits one picked from the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Extensions;
using TalleRex.Utility;

namespace TalleRex.Portal.Ecommerce
{
	public partial class SettingsEcommercePolicy : TalleRexControlBase, IUserSettingsEditorControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindNexusAddressesGridView();
				// The update button stays disabled until a grid row's EditItem command fills the
				// form.
				btnUpdateNexusAddress.Enabled = false;
			}
		}

		#region IUserSettingsEditorControl

		public void BindSettings(UserSettings settings)
		{
			ModuleTitleName("SettingsEcommercePolicy");

			// Only the exact text "True" checks the box, which is what SaveSettings writes through
			// bool.ToString.
			chkEnabled.Checked = settings["Enabled"] == bool.TrueString;
			// Missing values fall back to defaults: SANDBOX for the environment, empty
			// credentials, and "0" for both day counts.
			ddlEnvironment.SelectedValue = (String.IsNullOrEmpty(settings["Environment"])) ? "SANDBOX" : settings["Environment"];

			txtApiLoginId.Text = (String.IsNullOrEmpty(settings["ApiLoginID"])) ? "" : settings["ApiLoginID"];
			txtApiTransactionKey.Text = (String.IsNullOrEmpty(settings["ApiTransactionKey"])) ? "" : settings["ApiTransactionKey"];

			txtApiLoginIdTest.Text = (String.IsNullOrEmpty(settings["ApiLoginIDForTest"])) ? "" : settings["ApiLoginIDForTest"];
			txtApiTransactionKeyTest.Text = (String.IsNullOrEmpty(settings["ApiTransactionKeyForTest"])) ? "" : settings["ApiTransactionKeyForTest"];

			txtNumberOfOverduePaymentDays.Text = (String.IsNullOrEmpty(settings["NumberOfOverduePaymentDays"])) ? "0" : settings["NumberOfOverduePaymentDays"];
			txtNumberOfDaysExceedingCreditLimit.Text = (String.IsNullOrEmpty(settings["NumberOfDaysExceedingCreditLimit"])) ? "0" : settings["NumberOfDaysExceedingCreditLimit"];

			// Unlike the other switches, both payment methods default to enabled when the key is
			// unset or empty; only a stored value other than "True", such as "False", unchecks
			// them.
			chkCreditCardEnabled.Checked = settings["CreditCardEnabled"] == bool.TrueString || settings["CreditCardEnabled"].IsNullOrEmpty();
			chkBancAccountEnable.Checked = settings["BankAccountEnabled"] == bool.TrueString || settings["BankAccountEnabled"].IsNullOrEmpty();


			chkTaxJarEnabled.Checked = settings["TaxJarEnabled"] == bool.TrueString;
			txtTaxJarApiToken.Text = (String.IsNullOrEmpty(settings["TaxJarApiToken"])) ? "" : settings["TaxJarApiToken"];
			locationAddress.Street = (String.IsNullOrEmpty(settings["TaxJarFromStreet"])) ? "" : settings["TaxJarFromStreet"];
			locationAddress.City = (String.IsNullOrEmpty(settings["TaxJarFromCity"])) ? "" : settings["TaxJarFromCity"];
			// Country is set and CountrySelectedIndexChanged raised before State is assigned, so
			// the state is applied after the control has handled the country change; empty stored
			// values leave the control's current country and state.
			if (!String.IsNullOrEmpty(settings["TaxJarFromCountry"]))
			{
				locationAddress.Country = settings["TaxJarFromCountry"];
				locationAddress.CountrySelectedIndexChanged();
			}
			if (!String.IsNullOrEmpty(settings["TaxJarFromState"]))
			{
				locationAddress.State = settings["TaxJarFromState"];
			}
			locationAddress.PostalCode = (String.IsNullOrEmpty(settings["TaxJarFromZip"])) ? "" : settings["TaxJarFromZip"];

			txtCancellationNote.Text = settings["SubscriptionsCancellationNote"];
			txtInvoiceMessage.Text = settings["InvoiceMessage"];

			string defHostingPlan = settings["DefaultHostingPlan"];
			// Products are fetched for the selected user on each bind, and the list is rebuilt
			// from scratch.
			Product[] packages = ES.Services.Ecommerce.GetCustomerProducts(PanelSecurity.SelectedUserId, false);
			ddlDefaultHostingPlan.Items.Clear();
			// A blank "no default plan" entry heads the list, followed by the user's products
			// keyed by PlanId. A stored plan that is no longer present falls back to the blank
			// entry.
			ddlDefaultHostingPlan.DataSource = new List<System.Web.UI.WebControls.ListItem>() { new System.Web.UI.WebControls.ListItem("There is no Default Plan", "") }.Union(packages.Select(p => new System.Web.UI.WebControls.ListItem(p.Name, p.PlanId.ToString())));
			ddlDefaultHostingPlan.DataBind();
			ddlDefaultHostingPlan.SelectedValue = ddlDefaultHostingPlan.Items.FindByValue(defHostingPlan ?? "")?.Value ?? "";
			// Brings section visibility in line with the checkbox states just loaded.
			RefreshUi();
		}

		public void SaveSettings(UserSettings settings)
		{
			settings["Enabled"] = chkEnabled.Checked.ToString();
			settings["Environment"] = ddlEnvironment.SelectedValue;
			settings["ApiLoginID"] = txtApiLoginId.Text.Trim();
			settings["ApiTransactionKey"] = txtApiTransactionKey.Text.Trim();
			settings["ApiLoginIDForTest"] = txtApiLoginIdTest.Text.Trim();
			settings["ApiTransactionKeyForTest"] = txtApiTransactionKeyTest.Text.Trim();
			// Int32.Parse throws on non-numeric text, so the page validators must accept these
			// fields first; parsing and reformatting normalises the value, e.g. "007 " is stored
			// as "7".
			settings["NumberOfOverduePaymentDays"] = Int32.Parse(txtNumberOfOverduePaymentDays.Text.Trim()).ToString();
			settings["NumberOfDaysExceedingCreditLimit"] = Int32.Parse(txtNumberOfDaysExceedingCreditLimit.Text.Trim()).ToString();
			settings["CreditCardEnabled"] = chkCreditCardEnabled.Checked.ToString();
			settings["BankAccountEnabled"] = chkBancAccountEnable.Checked.ToString();


			settings["TaxJarEnabled"] = chkTaxJarEnabled.Checked.ToString();
			settings["TaxJarApiToken"] = txtTaxJarApiToken.Text.Trim();
			// Address parts are stored as the control returns them, without trimming, and every
			// key is written even when its feature is disabled.
			settings["TaxJarFromStreet"] = locationAddress.Street;
			settings["TaxJarFromCity"] = locationAddress.City;
			settings["TaxJarFromState"] = locationAddress.State;
			settings["TaxJarFromCountry"] = locationAddress.Country;
			settings["TaxJarFromZip"] = locationAddress.PostalCode;


			settings["SubscriptionsCancellationNote"] = txtCancellationNote.Text;
			settings["InvoiceMessage"] = txtInvoiceMessage.Text;
			settings["DefaultHostingPlan"] = ddlDefaultHostingPlan.SelectedValue;
		}
		#endregion

		protected void btnTestSettings_OnClick(object sender, EventArgs e)
		{
			try
			{
				if (!Page.IsValid)
				{
					return;
				}

				// Tests the live credential fields against the environment chosen in the dropdown
				// without saving them.
				var res = ES.Services.Ecommerce.VerifySettings(
					txtApiLoginId.Text.Trim(),
					txtApiTransactionKey.Text.Trim(),
					ddlEnvironment.SelectedValue);

                // The boolean outcome is wrapped in an IntResult so the message box can show
                // success or failure under ECOMMERCE_SETTINGS.
                var result = !res ? new Providers.ResultObjects.IntResult { IsSuccess = false } : new Providers.ResultObjects.IntResult { IsSuccess = true };
                wspMessageBox.ShowMessage(result, "ECOMMERCE_SETTINGS", null);
			}
			catch (Exception ex)
			{
				wspMessageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
		}

		protected void btnTestTaxJarSettings_OnClick(object sender, EventArgs e)
		{
			try
			{
				if (!Page.IsValid)
				{
					return;
				}

				// The token is verified with the origin address from locationAddress, not with a
				// nexus address.
				var addr = new Providers.Ecommerce.TaxJarAddress()
				{
					Zip = locationAddress.PostalCode,
					Street = locationAddress.Street,
					City = locationAddress.City,
					State = locationAddress.State,
					Country = locationAddress.Country
				};

				var res = ES.Services.Ecommerce.VerifyTaxJarSettings(txtTaxJarApiToken.Text.Trim(), addr);

				var result = !res ? new Providers.ResultObjects.IntResult { IsSuccess = false } : new Providers.ResultObjects.IntResult { IsSuccess = true };
				wspMessageBox.ShowMessage(result, "ECOMMERCE_SETTINGS", null);
			}
			catch (Exception ex)
			{
				wspMessageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
		}

		protected void chkEnabled_CheckedChanged(Object senter, EventArgs e)
		{
			RefreshUi();
		}
		/// <summary>
		/// Runs from BindSettings and on chkEnabled changes; gateway settings follow chkEnabled,
		/// while the TaxJar table and nexus list follow chkTaxJarEnabled.
		/// </summary>
		private void RefreshUi()
		{
			tblSettings.Visible = divEnvironment.Visible = chkEnabled.Checked;
			tblTaxJarSettings.Visible = divNexusAddresses.Visible = chkTaxJarEnabled.Checked;
		}

		#region Nexus Addresses

		private void BindNexusAddressesGridView()
		{
			// The address list is requested without a user argument and is rebound after each add,
			// update or grid command.
			gvItems.DataSource = ES.Services.Ecommerce.GetEcNexusAddresses();
			gvItems.DataBind();
		}

		#region Buttons Events 
		protected void btnAddNexusAddress_Click(object sender, EventArgs e)
		{
			try
			{
				var addr = new Providers.Ecommerce.TaxJarAddress()
				{
					Zip = nexusAddress.PostalCode,
					Street = nexusAddress.Street,
					City = nexusAddress.City,
					State = nexusAddress.State,
					Country = nexusAddress.Country
				};

				// Each new address is checked with TaxJar first; an invalid one returns early,
				// which also skips the grid rebind below.
				var res = ES.Services.Ecommerce.VerifyTaxJarSettings(txtTaxJarApiToken.Text.Trim(), addr);

				if (!res)
				{
					messageBox.ShowErrorMessage("TAXJAR_ADDRESS_INVALID");
					return;
				}

				ES.Services.Ecommerce.CreateEcNexusAddress(addr);
				// Only the form fields are cleared; the button states stay as they are.
				ClearNexusAddress();
				messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
			
			BindNexusAddressesGridView();
		}
		protected void btnUpdateNexusAddress_Click(object sender, EventArgs e)
		{
			// Without an address chosen through EditItem there is no ID to update, so the click is
			// ignored.
			if (ViewState["NexusAddressID"] == null)
			{
				return;
			}
			try
			{
				var addr = new Providers.Ecommerce.TaxJarAddress()
				{
					Id = (int)ViewState["NexusAddressID"],
					Zip = nexusAddress.PostalCode,
					Street = nexusAddress.Street,
					City = nexusAddress.City,
					State = nexusAddress.State,
					Country = nexusAddress.Country
				};

				var res = ES.Services.Ecommerce.VerifyTaxJarSettings(txtTaxJarApiToken.Text.Trim(), addr);

				if (!res)
				{
					messageBox.ShowErrorMessage("TAXJAR_ADDRESS_INVALID");
					return;
				}

				ES.Services.Ecommerce.UpdateEcNexusAddress(addr);
				// On success the form returns to add mode; a failed verification keeps the edited
				// values and ID so they can be corrected.
				ClearUpdateNexusPanel();
				messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
			}

			BindNexusAddressesGridView();
		}
		#endregion
		#region GridView Events

		protected void gvItems_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
		{
			// A CommandArgument that does not parse becomes 0 and is passed to the service as is.
			int ecNexusAddressId = Utils.ParseInt(e.CommandArgument.ToString(), 0);
			try
			{
				switch (e.CommandName)
				{
					case "DeleteItem":
						ES.Services.Ecommerce.DeleteEcNexusAddress(ecNexusAddressId);
						// Deleting also resets the form to add mode, discarding any edit in
						// progress.
						ClearUpdateNexusPanel();
						messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
						break;
					case "EditItem":
						var address = ES.Services.Ecommerce.GetEcNexusAddress(ecNexusAddressId);
						if (address != null)
						{
							nexusAddress.Street = address.Street;
							nexusAddress.City = address.City;
							if (!String.IsNullOrEmpty(address.Country))
							{
								nexusAddress.Country = address.Country;
								// Raised before State is set, in the same order as in
								// BindSettings.
								nexusAddress.CountrySelectedIndexChanged();
							}
							if (!String.IsNullOrEmpty(address.State))
							{
								nexusAddress.State = address.State;
							}
							nexusAddress.PostalCode = address.Zip;
							ViewState["NexusAddressID"] = ecNexusAddressId;
						}

						// If no address comes back, add stays enabled and update disabled, and
						// ViewState keeps whatever ID it held before.
						btnAddNexusAddress.Enabled = address == null;
						btnUpdateNexusAddress.Enabled = address != null;
						break;
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
			}

			// The grid is rebound after every command, including unknown names and failures.
			BindNexusAddressesGridView();
		}

		#endregion
		#region Utility methods

		/// <summary>
		/// Returns the form to add mode: fields reset, stored ID removed, add enabled and update
		/// disabled.
		/// </summary>
		private void ClearUpdateNexusPanel()
		{
			ClearNexusAddress();
			ViewState["NexusAddressID"] = null;
			btnAddNexusAddress.Enabled = true;
			btnUpdateNexusAddress.Enabled = false;
		}
		private void ClearNexusAddress()
		{
			nexusAddress.Street = nexusAddress.City = nexusAddress.State = nexusAddress.PostalCode = string.Empty;
			// State is cleared first; then the country is reset to the server's default and the
			// change event raised so the address control reflects it.
			nexusAddress.Country = ES.Services.System.GetDefaultCountry();
			nexusAddress.CountrySelectedIndexChanged();
		}

		#endregion

		#endregion

		protected void btnTestSettingsTest_OnClick(object sender, EventArgs e)
		{
			try
			{
				if (!Page.IsValid)
				{
					return;
				}

				// Tests the sandbox credential fields, always against SANDBOX whatever the
				// environment dropdown shows.
				var res = ES.Services.Ecommerce.VerifySettings(
					txtApiLoginIdTest.Text.Trim(),
					txtApiTransactionKeyTest.Text.Trim(),
					"SANDBOX");

				var result = !res ? new Providers.ResultObjects.IntResult { IsSuccess = false } : new Providers.ResultObjects.IntResult { IsSuccess = true };
				wspMessageBox.ShowMessage(result, "ECOMMERCE_SETTINGS", null);
			}
			catch (Exception ex)
			{
				wspMessageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
		}
	}
}
