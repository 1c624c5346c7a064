/*
 * Collects contact details and asks the enterprise server for a free or premium license,
 * prefilling the form from the current license when one exists. Both request handlers validate the
 * page and send the gathered LicenseFile. They pass any returned license XML to
 * CheckAndApplyLicense, which verifies it, stores it, and reports failures on the given module. On
 * success they redirect with a LicenseSuccess or PremiumLicenseSuccess flag, which the licensing
 * control turns into a message.
 */
namespace TalleRex.Portal
{
	using System;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using TalleRex.EnterpriseServer;
	using TalleRex.WebPortal.Code;

	public partial class LicensingRequest : TalleRexModuleBase
	{
		public List<LicenseQuotaModel> Quotas { get; set; }

		/// <summary>
		/// Premium reply meaning the request was recorded but no license XML came back; it is
		/// checked before the value is treated as XML.
		/// </summary>
		public const string REQUEST_SUCCESSFULLY_CREATED = "RequestCreated";

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				try
				{
					if (!IsPostBack)
					{
						BindLicense();
					}
				}
				catch (Exception ex)
				{
					ShowErrorMessage("SYSTEM_SETTINGS_LOAD", ex);
				}
			}
		}

		private void BindLicense()
		{
			lblMachineSID.Text = ES.Services.System.GetMachineSID();

			var licenseXml = ES.Services.System.GetCurrentLicense();

			// Without a license the form stays empty and the country list gets no preselected
			// value.
			if (string.IsNullOrEmpty(licenseXml))
			{
				SetCountryList(null);
				return;
			}

			var licenseFile = LicenseManager.GetLicenseFromString(licenseXml);

			txtAddress.Text = licenseFile.Address;
			txtCity.Text = licenseFile.City;
			txtCompanyName.Text = licenseFile.CompanyName;
			txtEmail.Text = licenseFile.Email;
			txtFax.Text = licenseFile.Fax;
			txtName.Text = licenseFile.Name;
			txtPhone.Text = licenseFile.Phone;
			txtState.Text = licenseFile.State;
			txtWebSite.Text = licenseFile.Website;

			lblMachineSID.Text = ES.Services.System.GetMachineSID();

			SetCountryList(licenseFile.Country);
		}

		private void SetCountryList(string defaultValue)
		{
			PortalUtils.LoadCountriesDropDownList(ddlCountry.Items, defaultValue, true);

			// Inserted at index 0 after loading, with an empty value, so choosing it sends an
			// empty Country.
			ddlCountry.Items.Insert(0, new ListItem("<Not specified>", ""));
		}

		protected void btnGetFreeLicense_Click(object sender, EventArgs e)
		{
			// Failing validators produce a generic fill-in message and nothing is sent.
			if (!Page.IsValid)
			{
				ShowErrorMessage("LICENSE_FILL_FIELD");
				return;
			}

			string licenseFile;
			try
			{
				// A null reply and any exception both end in one error message with no detail.
				licenseFile = ES.Services.System.RequestFreeLicense(GatherLicenseFile());

				if (licenseFile == null)
					throw new Exception();
			}
			catch
			{
				ShowErrorMessage("LICENSE_GET");
				return;
			}

			if (!CheckAndApplyLicense(licenseFile, this))
				return;

			Response.Redirect(EditUrl("LicenseSuccess", "1", ""));
		}

		protected void btnGetPremiumLicense_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				ShowErrorMessage("LICENSE_FILL_FIELD");
				return;
			}

			string licenseFile;
			try
			{
				licenseFile = ES.Services.System.RequestPremiumLicense(GatherLicenseFile());

				if (licenseFile == null)
					throw new Exception();
			}
			catch
			{
				ShowErrorMessage("LICENSE_GET");
				return;
			}

			if (licenseFile == REQUEST_SUCCESSFULLY_CREATED)
			{
				Response.Redirect(EditUrl("PremiumLicenseSuccess", "1", ""));
				return;
			}

			if (!CheckAndApplyLicense(licenseFile, this))
				return;

			Response.Redirect(EditUrl("LicenseSuccess", "1", ""));
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl(""));
		}

		private LicenseFile GatherLicenseFile()
		{
			return new LicenseFile
			{
				Address = txtAddress.Text,
				City = txtCity.Text,
				CompanyName = txtCompanyName.Text,
				Country = ddlCountry.SelectedValue,
				Email = txtEmail.Text,
				Fax = txtFax.Text,
				Name = txtName.Text,
				Phone = txtPhone.Text,
				State = txtState.Text,
				Website = txtWebSite.Text
			};
		}

        /// <summary>
        /// Static so the licensing control can reuse it; SetLicense runs only after verification
        /// passes, and a false return means a message is already shown on the given module.
        /// </summary>
        public static bool CheckAndApplyLicense(string licenseXml, TalleRexModuleBase page)
        {
            try
            {
                var verifyResult = ES.Services.System.VerifyLicense(licenseXml);
                if (verifyResult < 0)
                {
                    page.ShowResultMessage(verifyResult);
                    return false;
                }
            }
            catch
            {
                page.ShowErrorMessage("LICENSE_VERIFY");
                return false;
            }

            try
            {
                var result = ES.Services.System.SetLicense(licenseXml);
                if (result < 0)
                {
                    page.ShowResultMessage(result);
                    return false;
                }
            }
            catch (Exception ex)
            {
                page.ShowErrorMessage("SYSTEM_SETTINGS_SAVE", ex);
                return false;
            }
            return true;
        }
	}
}
