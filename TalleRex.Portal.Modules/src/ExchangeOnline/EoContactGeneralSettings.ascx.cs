/*
 * Web Forms code-behind that loads one Exchange Online contact into an edit form and writes the
 * form back as a whole contact. The contact is identified by PanelRequest.ItemID and
 * PanelRequest.Name, and the same pair is used to read in BindSettings and to write in Save. On
 * the first request, Page_Load fills the rich-text dropdown and OnPreRender then binds the fields,
 * so the dropdown's items exist before one is selected. On postbacks nothing is re-read and the
 * posted values stay in the controls. Failures on either path are shown through messageBox instead
 * of escaping the page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;

using TalleRex.Portal.ExchangeOnline.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;


namespace TalleRex.Portal.ExchangeOnline
{
	public class EoContactGeneralSettings : EoContactsModuleBase
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected Image Image1;
		protected Localize locTitle;
		protected Literal litDisplayName;
		protected EoContactsTabs tabs;
		protected SimpleMessageBox messageBox;
		protected Localize locDisplayName;
		protected TextBox txtDisplayName;
		protected RequiredFieldValidator valRequireDisplayName;
		protected Localize locEmail;
		protected TextBox txtEmail;
		protected RequiredFieldValidator valRequireAccount;
		protected RegularExpressionValidator valCorrectEmail;
		protected Localize locMAPIRichTextFormat;
		protected BootstrapDropDownList ddlMAPIRichTextFormat;
		protected SimpleCheckBox chkHideAddressBook;
		protected Localize locFirstName;
		protected TextBox txtFirstName;
		protected Localize locInitials;
		protected TextBox txtInitials;
		protected Localize locLastName;
		protected TextBox txtLastName;
		protected Localize locNotes;
		protected TextBox txtNotes;
		protected CollapsiblePanel secCompanyInfo;
		protected Panel CompanyInfo;
		protected Localize locJobTitle;
		protected TextBox txtJobTitle;
		protected Localize locCompany;
		protected TextBox txtCompany;
		protected Localize locDepartment;
		protected TextBox txtDepartment;
		protected Localize locOffice;
		protected TextBox txtOffice;
		protected Localize locManager;
		protected ExchangeOnlineAccountSelector eoManager;
		protected CollapsiblePanel secContactInfo;
		protected Panel ContactInfo;
		protected Localize locBusinessPhone;
		protected TextBox txtBusinessPhone;
		protected Localize locFax;
		protected TextBox txtFax;
		protected Localize locHomePhone;
		protected TextBox txtHomePhone;
		protected Localize locMobilePhone;
		protected TextBox txtMobilePhone;
		protected Localize locPager;
		protected TextBox txtPager;
		protected Localize locWebPage;
		protected TextBox txtWebPage;
		protected CollapsiblePanel secAddressInfo;
		protected Panel AddressInfo;
		protected Localize locAddress;
		protected TextBox txtAddress;
		protected Localize locCity;
		protected TextBox txtCity;
		protected Localize locState;
		protected TextBox txtState;
		protected Localize locZip;
		protected TextBox txtZip;
		protected Localize locCountry;
		protected CountrySelector country;
		protected ItemButtonPanel buttonPanel;
		protected ValidationSummary ValidationSummary1;

		/// <summary>
		/// Binds only on the first request; the dropdown's items are rebuilt only then.
		/// </summary>
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			if (!IsPostBack)
				BindMapiRichTextFormat();
		}

		/// <summary>
		/// Runs after Page_Load, so the items added by BindMapiRichTextFormat already exist when
		/// BindSettings sets SelectedValue. Because it is skipped on postbacks, edits posted by the
		/// user are not replaced with the stored values.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!IsPostBack)
				BindSettings();
		}

		/// <summary>
		/// Item values are the integer values of the UseMapiRichTextFormats enum as strings.
		/// BindSettings selects an item by casting the contact's enum to int, and Save turns the
		/// selected value back into the enum with Enum.Parse. Changing a value here breaks that
		/// round trip.
		/// </summary>
		private void BindMapiRichTextFormat()
		{
			// Clearing first means a repeat call does not leave duplicate items.
			ddlMAPIRichTextFormat.Items.Clear();
			ddlMAPIRichTextFormat.Items.Add(new ListItem(GetLocalizedString("MAPIRichTextFormat.Always"), "1"));
			ddlMAPIRichTextFormat.Items.Add(new ListItem(GetLocalizedString("MAPIRichTextFormat.Never"), "0"));
			ddlMAPIRichTextFormat.Items.Add(new ListItem(GetLocalizedString("MAPIRichTextFormat.Default"), "2"));
		}

		private void BindSettings()
		{
			try
			{
				// A throw here, or while copying any field below, skips the rest of the
				// assignments and goes to the catch, so the form can be left partly filled.
				var contact = ES.Services.ExchangeOnline.GetContact(PanelRequest.ItemID, PanelRequest.Name);

				// The header Literal gets the encoded name, while the text box holds the raw value
				// for editing.
				litDisplayName.Text = PortalAntiXSS.Encode(contact.DisplayName);
				txtDisplayName.Text = contact.DisplayName;
				txtEmail.Text = contact.PrimaryEmailAddress;
				chkHideAddressBook.Checked = contact.HiddenFromAddressLists;
				txtFirstName.Text = contact.FirstName;
				txtInitials.Text = contact.Initials;
				txtLastName.Text = contact.LastName;

				txtJobTitle.Text = contact.Title;
				txtCompany.Text = contact.Company;
				txtDepartment.Text = contact.Department;
				txtOffice.Text = contact.Office;
				// The selector keeps the manager, and Save reads it back from
				// eoManager.SelectedItem.
				eoManager.SetSelectedItem(contact.Manager);

				txtBusinessPhone.Text = contact.Phone;
				txtFax.Text = contact.Fax;
				txtHomePhone.Text = contact.HomePhone;
				txtMobilePhone.Text = contact.MobilePhone;
				txtPager.Text = contact.Pager;
				txtWebPage.Text = contact.WebPage;

				txtAddress.Text = contact.StreetAddress;
				txtCity.Text = contact.City;
				txtState.Text = contact.StateOrProvince;
				txtZip.Text = contact.PostalCode;
				country.Country = contact.CountryOrRegion;

				txtNotes.Text = contact.Notes;
				// The cast yields the item value. For example, an enum member with underlying
				// value 0 becomes "0", which selects the "Never" item.
				ddlMAPIRichTextFormat.SelectedValue = ((int)contact.UseMapiRichTextFormat).ToString();
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_GET_CONTACT_SETTINGS", ex);
			}
		}

		/// <summary>
		/// Returns false when page validation fails or any step in the try throws. Returns true
		/// only after SetContact has completed.
		/// </summary>
		protected override bool Save()
		{
			if (!Page.IsValid)
				return false;

			try
			{
				// Every property is rebuilt from the form, not merged with the stored contact. An
				// emptied text box is sent as an empty string. Enum.Parse on the selected value,
				// for example "2", gives the enum member whose underlying value is 2. A throw here
				// is handled by the same catch.
				var contact = new ExchangeOnlineContact
				{
					DisplayName = txtDisplayName.Text,
					PrimaryEmailAddress = txtEmail.Text,
					HiddenFromAddressLists = chkHideAddressBook.Checked,
					FirstName = txtFirstName.Text,
					Initials = txtInitials.Text,
					LastName = txtLastName.Text,

					Title = txtJobTitle.Text,
					Company = txtCompany.Text,
					Department = txtDepartment.Text,
					Office = txtOffice.Text,
					Manager = eoManager.SelectedItem,

					Phone = txtBusinessPhone.Text,
					Fax = txtFax.Text,
					HomePhone = txtHomePhone.Text,
					MobilePhone = txtMobilePhone.Text,
					Pager = txtPager.Text,
					WebPage = txtWebPage.Text,

					StreetAddress = txtAddress.Text,
					City = txtCity.Text,
					StateOrProvince = txtState.Text,
					PostalCode = txtZip.Text,
					CountryOrRegion = country.Country,

					Notes = txtNotes.Text,
					UseMapiRichTextFormat = (Providers.Base.ExchangeOnlineServices.Enums.UseMapiRichTextFormats)Enum.Parse(typeof(Providers.Base.ExchangeOnlineServices.Enums.UseMapiRichTextFormats), ddlMAPIRichTextFormat.SelectedValue)
				};

				ES.Services.ExchangeOnline.SetContact(PanelRequest.ItemID, PanelRequest.Name, contact);
				
				// BindSettings does not run on postbacks, so the header shows the saved name only
				// through this line. It runs only after SetContact returns without throwing.
				litDisplayName.Text = PortalAntiXSS.Encode(txtDisplayName.Text);

				messageBox.ShowSuccessMessage("EXCHANGE_UPDATE_CONTACT_SETTINGS");
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_UPDATE_CONTACT_SETTINGS", ex);
				// On failure the message box shows the error, and the header and form keep the
				// posted values.
				return false;
			}

			return true;
		}
	}
}
