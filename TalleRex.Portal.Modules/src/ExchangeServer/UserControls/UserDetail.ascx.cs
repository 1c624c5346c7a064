/*
 * Builds the user-details section of an organization user form: service level and VIP flag,
 * location and address, company and contact fields, manager, birth and hire dates, default device
 * profile, and links to remote Active Directory accounts. On the first request, Page_Load fills
 * the lookup lists; the hosting page then calls BindUser to load a user, and reads the public
 * properties and calls SaveRemoteAdMapping when it saves. ApplyRemoteAd loads a remote AD user's
 * data as JSON and sends it through BindUser. It also writes name, email and notes fields that
 * belong to the parent control, using the control IDs held in the Textboxes properties. The
 * applyLocationOnIndexChanged and _slBinded fields hold state across these calls within one
 * request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.HostedSolution;
using System.Web.Script.Serialization;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public class UserDetail : TalleRexControlBase
	{
		/// <summary>
		/// Guards BindServiceLevels so the list is bound only once per request, even though both
		/// Page_Load and BindUser call it.
		/// </summary>
		private bool _slBinded;

		protected CollapsiblePanel secRemoteAd;
		protected Panel RemoteAdPanel;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected HtmlGenericControl rowCreateInRemoteAd;
		protected Label lblCreateInRemoteAd;
		protected TalleRex.Portal.SkinControls.SimpleCheckBox chkCreateInRemoteAd;
		protected HtmlGenericControl rowRemoteAdDevice;
		protected Label lblRemoteAdDevice;
		protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlRemoteAdDevices;
		protected HtmlGenericControl rowRemoteAdAccount;
		protected Label locRemoteAd;
		protected RemoteAdUserSelectorField RemoteAdSelector;
		protected CollapsiblePanel colDefaultDeviceProfile;
		protected Panel pnlDefaultDeviceProfile;
		protected Label lblDefaultDeviceProfile;
		protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDefaultDeviceProfile;
		protected CollapsiblePanel secLocation;
		protected Panel LocationPanel;
		protected Label locLocation;
		protected LocationSelector locationSelector;
		protected CollapsiblePanel secAddressInfo;
		protected Panel AddressInfo;
		protected HiddenField hfLocationExcludeFromManagerRequirement;
		protected TalleRex.Portal.ExchangeServer.UserControls.Locations.LocationAddress locationAddress;
		protected CollapsiblePanel secServiceLevels;
		protected Panel ServiceLevels;
		protected Label locServiceLevel;
		protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlServiceLevels;
		protected CustomValidator reqServiceLevels;
		protected Label locVIPUser;
		protected TalleRex.Portal.SkinControls.SimpleCheckBox chkVIP;
		protected CollapsiblePanel secCompanyInfo;
		protected Panel CompanyInfo;
		protected Label locJobTitle;
		protected TextBox txtJobTitle;
		protected Label locCompany;
		protected TextBox txtCompany;
		protected Label locDepartment;
		protected TextBox txtDepartment;
		protected Label locOffice;
		protected TextBox txtOffice;
		protected Label locManager;
		protected UserSelector manager;
		protected CustomValidator cvRequiredManager;
		protected Label lblBirthDate;
		protected CalendarJQueryUi birthDate;
		protected Label lblHireDate;
		protected CalendarJQueryUi hireDate;
		protected CollapsiblePanel secContactInfo;
		protected Panel ContactInfo;
		protected Label locHomePhone;
		protected TextBox txtHomePhone;
		protected Label locPager;
		protected TextBox txtPager;
		protected Label locWebPage;
		protected TextBox txtWebPage;

		public string Address => locationAddress.Street;

		public string City => locationAddress.City;

		public string State => locationAddress.State;

		public string Zip => locationAddress.PostalCode;

		public string Country => locationAddress.Country;

		public string JobTitle => txtJobTitle.Text;

		public string Company => txtCompany.Text;

		public string Department => txtDepartment.Text;

		public string Office => txtOffice.Text;

		public string Manager => manager.GetAccount();

		public string BusinessPhone => locationAddress.PhoneNumber;

		public string Fax => locationAddress.Fax;

		public string HomePhone => txtHomePhone.Text;

		public string MobilePhone => locationAddress.SecondaryPhone;

		public string Pager => txtPager.Text;

		public string WebPage => txtWebPage.Text;

		/// <summary>
		/// Returns 0 when nothing is selected and also when the "&lt;Select Service Level&gt;"
		/// placeholder is selected, because that item's value is "0".
		/// </summary>
		public int ServiceLevel => (!string.IsNullOrEmpty(ddlServiceLevels.SelectedValue)) ? int.Parse(ddlServiceLevels.SelectedValue) : 0;

		public bool Vip => chkVIP.Checked;

		public int Location => locationSelector.LocationIdInt;

		public DateTime? BirthDate => birthDate.SelectedDate;

		public DateTime? HireDate => hireDate.SelectedDate;

		/// <summary>
		/// Index 0 is the "None" entry that Page_Load puts first in the list, so it gives null. Any
		/// other entry is parsed from its Id; for example, a profile row with Id "5" gives 5.
		/// </summary>
		public int? DefaultDeviceProfileId
		{
			get
			{
				if (ddlDefaultDeviceProfile.SelectedIndex != 0)
				{
					return int.Parse(ddlDefaultDeviceProfile.SelectedValue);
				}

				return null;
			}
		}

		/// <summary>
		/// Null when no remote AD device is selected, for example when Page_Load found no devices
		/// and the list is empty.
		/// </summary>
		public int? RemoteAdDeviceId
		{
			get
			{
				if (!string.IsNullOrEmpty(ddlRemoteAdDevices.SelectedValue))
				{
					return int.Parse(ddlRemoteAdDevices.SelectedValue);
				}

				return null;
			}
		}

		public bool ServiceLevelsAvailable => secServiceLevels.Visible;

		/// <summary>
		/// Write-only; puts the service level validator, the address control and the
		/// required-manager validator into one validation group, so the page validates them
		/// together.
		/// </summary>
		public string ValidationGroup
		{
			set
			{
				reqServiceLevels.ValidationGroup = value;
				locationAddress.ValidationGroup = value;
				cvRequiredManager.ValidationGroup = value;
			}
		}

		/// <summary>
		/// The lists and validator settings are built only on the first request. The visibility of
		/// the location and remote AD panels is set again on every request, postbacks included.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindServiceLevels();

				// Offers remote AD devices only when a new account is being created (AccountID 0).
				if (PanelRequest.AccountID == 0)
				{
					var workingDevices = ES.Services.WindowsAgent.GetAdSyncEnabledDevices(PanelRequest.ItemID);
					// A null device array makes the lifted comparison false, so the row stays
					// hidden.
					rowCreateInRemoteAd.Visible = workingDevices?.Length > 0;
					ddlRemoteAdDevices.DataSource = workingDevices;
					ddlRemoteAdDevices.DataBind();
					ddlRemoteAdDevices.SelectedValue = workingDevices?.FirstOrDefault()?.ID.ToString();
				}

				// The "None" entry with Id "0" comes first, so it is always at index 0, which
				// DefaultDeviceProfileId relies on. Union also drops any later row whose Id and
				// Name both match an entry already in the list. An ItemID of 0 is sent as null.
				ddlDefaultDeviceProfile.DataSource =
					new[] { new { Id = "0", Name = GetLocalizedString("None.Text") } }.Union(
						ES.Services.WindowsAgent.GetWinAgentSettingsDataSource(PanelRequest.ItemID == 0
							? (int?)null
							: PanelRequest.ItemID).Rows.Cast<DataRow>()
							.Select(row => new { Id = row["Id"].ToString(), Name = row["Name"].ToString() }));
				ddlDefaultDeviceProfile.DataBind();

				cvRequiredManager.Enabled = ES.Services.Organizations.CheckRequiredManager(PanelRequest.ItemID);
			}

			LocationPanel.Visible = secLocation.Visible = locationSelector.IsLocationAllowed;
			RemoteAdPanel.Visible = secRemoteAd.Visible = RemoteAdSelector.IsRemoteAdAllowed;
		}

		/// <summary>
		/// Runs after Page_Load and after the hosting page has had its chance to call BindUser. On
		/// the first request it either restores the remote AD links of an existing user or applies
		/// the default remote AD user named in the request.
		/// </summary>
		protected void Page_PreRender(object sender, EventArgs e)
		{
			if (!IsPostBack && RemoteAdSelector.IsRemoteAdAllowed)
			{
				if (PanelRequest.ItemID > 0 && PanelRequest.AccountID > 0)
				{
					RemoteAdUser[] users = ES.Services.WindowsAgent.GetOrgUserRemoteUsers(PanelRequest.ItemID, PanelRequest.AccountID);
					RemoteAdSelector.SetSelectedItems(users);
				}
				else if (DefaultRemoteAdUserId > 0)
				{
					RemoteAdSelector.SetSelectedItem(DefaultRemoteAdUserId);
					ApplyRemoteAd();
				}
			}
		}

		/// <summary>
		/// Lists only the service levels that pass the quota check against the organization's
		/// current statistics. It then inserts a placeholder with value "0" at the top and selects
		/// it. When the package has no "Service Levels" group, the whole section is hidden, and
		/// other code checks secServiceLevels.Visible.
		/// </summary>
		private void BindServiceLevels()
		{
			if (_slBinded)
				return;

			_slBinded = true;

			if (PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId).Groups.ContainsKey("Service Levels"))
			{
				List<ServiceLevel> serviceLevels = new List<ServiceLevel>();
				OrganizationStatistics stats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
				foreach (ServiceLevel serviceLevel in ES.Services.Organizations.GetSupportServiceLevels())
				{
					// check the limits
					if (OrganizationsHelper.CheckServiceLevelQuota(serviceLevel, stats.ServiceLevels))
						serviceLevels.Add(serviceLevel);
				}

				ddlServiceLevels.DataSource = serviceLevels;
				ddlServiceLevels.DataTextField = "LevelName";
				ddlServiceLevels.DataValueField = "LevelId";
				ddlServiceLevels.DataBind();
				ddlServiceLevels.Items.Insert(0, new ListItem("<Select Service Level>", "0"));
				ddlServiceLevels.Items.FindByValue("0").Selected = true;

				reqServiceLevels.Enabled = ES.Services.Organizations.CheckIsServiceLevelRequired(PanelRequest.ItemID);

				ServiceLevels.Visible = secServiceLevels.Visible = true;
			}
			else
			{
				ServiceLevels.Visible = secServiceLevels.Visible = false;
			}
		}

		/// <summary>
		/// Fills the controls from an OrganizationUser. When fromRemoteAd is true, service levels
		/// are not rebound, and the new-account location and company defaults are skipped.
		/// </summary>
		public void BindUser(OrganizationUser user, bool fromRemoteAd = false)
		{
			// Phone numbers are formatted using the user's country before they are shown.
			string busPhone = user.BusinessPhone.FormatForDisplaying(user.Country);
			string mobPhone = user.MobilePhone.FormatForDisplaying(user.Country);
			string fax = user.Fax.FormatForDisplaying(user.Country);

			// Stops LocationFilter_SelectedIndexChanged from overwriting the address and manager
			// values this method is about to set.
			applyLocationOnIndexChanged = false;

			if (!fromRemoteAd)
			{
				BindServiceLevels();
			}

			txtJobTitle.Text = user.JobTitle;
			txtCompany.Text = user.Company;
			txtDepartment.Text = user.Department;
			txtOffice.Text = user.Office;
			manager.SetAccount(user.Manager);
			locationAddress.Fax = fax;

			txtHomePhone.Text = user.HomePhone;
			locationAddress.SecondaryPhone = mobPhone;
			txtPager.Text = user.Pager;
			txtWebPage.Text = user.WebPage;

			locationSelector.LocationId = user.OrganizationLocationId.ToString();
			locationAddress.Street = user.Address;
			locationAddress.City = user.City;
			locationAddress.Country = user.Country;
			// Called after Country is set and before State, so State is assigned once the country
			// change has been handled.
			locationAddress.CountrySelectedIndexChanged();
			locationAddress.State = user.State;
			locationAddress.PostalCode = user.Zip;
			locationAddress.PhoneNumber = busPhone;

			#region Dates
			DateTime? birthday = ES.Services.Organizations.GetOrganizationUserDateProperty(user.AccountId, UserProperty.BirthDate);
			// A date at or below DateTime.MinValue is treated as unset and shown empty.
			if (birthday != null && (birthday.Value <= DateTime.MinValue))
			{
				birthday = null;
			}
			birthDate.SelectedDate = birthday;

			DateTime? hireDay = ES.Services.Organizations.GetOrganizationUserDateProperty(user.AccountId, UserProperty.HireDate);
			if (hireDay != null && hireDay.Value <= DateTime.MinValue)
			{
				hireDay = null;
			}
			hireDate.SelectedDate = hireDay;
			#endregion

			// manager exclude flag
			OrganizationLocation org_loc =
				ES.Services.Organizations.GetOrganizationLocation(PanelRequest.ItemID, user.OrganizationLocationId);
			if (org_loc != null)
			{
				hfLocationExcludeFromManagerRequirement.Value = org_loc.ExcludeFromManagerRequirement.ToString();
			}
			else
			{
				// With no location found, the flag falls back to "False".
				hfLocationExcludeFromManagerRequirement.Value = false.ToString();
			}

			// New account not filled from remote AD: the selected location's address, manager and
			// office are applied, and Company takes the selected user's company name.
			if (user.AccountId == 0 && !fromRemoteAd)
			{
				// apply location
				ApplyLocation();

				txtCompany.Text = UsersHelper.GetCachedUserById(PanelSecurity.SelectedUserId).CompanyName;
			}

			// The user's current level may have been left out by the quota filter. It is added
			// back only if the package has a "ServiceLevel.<name>" quota whose allocated value is
			// not 0. For example, a quota allocated 0 keeps the level out of the list, and the
			// selection stays on the placeholder.
			if ((user.LevelId > 0) && secServiceLevels.Visible)
			{
				secServiceLevels.IsCollapsed = false;
				var context = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
				var slItem = ES.Services.Organizations.GetSupportServiceLevel(user.LevelId);

				bool addSl = (ddlServiceLevels.Items.FindByValue(slItem.LevelId.ToString()) == null);
				addSl = addSl && context.Quotas.ContainsKey("ServiceLevel." + slItem.LevelName);
				addSl = addSl ? context.Quotas["ServiceLevel." + slItem.LevelName].QuotaAllocatedValue != 0 : addSl;

				if (addSl)
				{
					ddlServiceLevels.Items.Add(new ListItem(slItem.LevelName, slItem.LevelId.ToString()));
				}

				if (ddlServiceLevels.Items.FindByValue(slItem.LevelId.ToString()) != null)
				{
					ddlServiceLevels.ClearSelection();
					ddlServiceLevels.Items.FindByValue(slItem.LevelId.ToString()).Selected = true;
				}

			}
			// VIP is shown as checked only when the service levels section is visible.
			chkVIP.Checked = user.IsVIP && secServiceLevels.Visible;

			if (user.DeviceProfileOverride != null)
			{
				ddlDefaultDeviceProfile.SelectedValue = user.DeviceProfileOverride.ToString();
			}
		}

		protected void LocationFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (applyLocationOnIndexChanged)
			{
				ApplyLocation();
			}
		}

		/// <summary>
		/// Uses the location picked in locationSelector. The manager is set only when the location
		/// exists and has a manager. The address fields are always overwritten, and Office is set
		/// only for a real location (Location &gt; 0).
		/// </summary>
		private void ApplyLocation()
		{
			var location = ES.Services.Organizations.GetOrganizationLocation(PanelRequest.ItemID, Location);

			//manager
			if (location.Id > 0 && location.ManagerAccountId > 0)
			{
				manager.SetAccount(ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, location.ManagerAccountId));
			}

			//address
			locationAddress.Street = location.Address;
			locationAddress.City = location.City;
			locationAddress.Country = location.Country;
			locationAddress.CountrySelectedIndexChanged();
			locationAddress.State = location.State;
			locationAddress.PostalCode = location.Zip;
			locationAddress.PhoneNumber = location.PhoneNumber;
			locationAddress.SecondaryPhone = location.SecondaryPhone;
			locationAddress.Fax = location.Fax;
			//office
			if (Location > 0)
				txtOffice.Text = location.LocationName;
			//exclude from manager flag
			hfLocationExcludeFromManagerRequirement.Value = location.ExcludeFromManagerRequirement.ToString();
		}

		#region Remote AD
		/// <summary>
		/// Remote AD user ID taken from the request; PreRender applies it when it is greater than
		/// 0.
		/// </summary>
		public int DefaultRemoteAdUserId
		{
			get
			{
				return PanelRequest.RemoteAdUserId;
			}
		}

		#region Textboxes
		/// <summary>
		/// IDs of controls in the parent naming container that ApplyRemoteAd fills in; an empty ID
		/// means that field is skipped.
		/// </summary>
		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty]
		public string FirstNameTextbox { get; set; }

		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty]
		public string LastNameTextbox { get; set; }

		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty]
		public string MiddleNameTextbox { get; set; }

		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty]
		public string DisplayNameTextbox { get; set; }

		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty]
		public string AccountNameTextbox { get; set; }

		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty]
		public string EmailEmailAddress { get; set; }

		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty]
		public string AlternativeEmailTextbox { get; set; }

		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty]
		public string ExternalEmailTextbox { get; set; }

		[TypeConverter(typeof(ControlIDConverter))]
		[IDReferenceProperty]
		public string NotesTextbox { get; set; }
		#endregion

		/// <summary>
		/// Starts out true and is set to false by BindUser.
		/// </summary>
		private bool applyLocationOnIndexChanged = true;

		protected void RemoteAdSelector_OnApply(object sender, EventArgs e)
		{
			ApplyRemoteAd();
		}

		/// <summary>
		/// With no selected account, an empty OrganizationUser is bound. A missing remote user or
		/// unreadable JSON shows a warning and stops before anything is bound. Any exception,
		/// including a failed cast in the helpers below, is shown as an error message.
		/// </summary>
		private void ApplyRemoteAd()
		{
			try
			{
				var orgUser = new OrganizationUser();

				if (RemoteAdSelector.SelectedAccount != null)
				{
					var deviceId = RemoteAdSelector.SelectedAccount.DeviceId;
					var remoteUser = ES.Services.WindowsAgent.GetRemoteAdUser(deviceId, RemoteAdSelector.SelectedAccount.Id);

					if (remoteUser == null)
					{
						messageBox.ShowWarningMessage("DEVICES_REMOTE_AD_APPLYING_FIND");
						return;
					}

					orgUser = new JavaScriptSerializer().Deserialize<OrganizationUser>(remoteUser.Info);

					if (orgUser == null)
					{
						messageBox.ShowWarningMessage("DEVICES_REMOTE_AD_APPLYING");
						return;
					}

					if (!string.IsNullOrEmpty(orgUser.Manager?.UserPrincipalName))
					{
						// Loads all of the device's remote users in one page of size int.MaxValue.
						// It keeps those already mapped to a portal account and matches the
						// manager's UPN case-insensitively, so the manager becomes the mapped
						// portal account.
						var managerUser = ES.Services.WindowsAgent.GetRemoteAdUsersPaged(deviceId, true, null, null, null, 0, int.MaxValue, false).Items.Where(
							ru => ru.MappedAccountId > 0).FirstOrDefault(ru => ru.UserPrincipalName.Equals(orgUser.Manager.UserPrincipalName,
							StringComparison.InvariantCultureIgnoreCase));

						if (managerUser != null)
						{
							orgUser.Manager.AccountId = managerUser.MappedAccountId;
						}
					}
				}

				BindUser(orgUser, true);

				SetTextboxText(orgUser.FirstName, FirstNameTextbox);
				SetTextboxText(orgUser.LastName, LastNameTextbox);
				SetTextboxText(orgUser.Initials, MiddleNameTextbox);
				SetTextboxText(orgUser.DisplayName, DisplayNameTextbox);
				SetTextboxText(orgUser.SamAccountName, AccountNameTextbox);

				// The email control gets the SAM account name as its account part.
				SetEmailAddress(orgUser.SamAccountName, EmailEmailAddress);
				SetTextboxText(orgUser.AlternateEmailAddress, AlternativeEmailTextbox);
				SetTextboxText(orgUser.ExternalEmail, ExternalEmailTextbox);
				SetTextboxText(orgUser.Notes, NotesTextbox);
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("DEVICES_REMOTE_AD_APPLYING", ex);
			}
		}

		/// <summary>
		/// Looks up the control in Parent and casts it to TextBox; a control of another type
		/// throws.
		/// </summary>
		private void SetTextboxText(string propertyValue, string textboxName)
		{
			if (string.IsNullOrEmpty(textboxName))
				return;

			((TextBox)Parent.FindControl(textboxName)).Text = propertyValue;
		}

		private void SetEmailAddress(string propertyValue, string emailAddressName)
		{
			if (string.IsNullOrEmpty(emailAddressName))
				return;

			((EmailAddress)Parent.FindControl(emailAddressName)).AccountName = propertyValue;
		}

		/// <summary>
		/// Example: old links {A, B} and new selection {B, C} unmap A, then map B and C. Every
		/// selected account is mapped again, including ones already linked. Nothing happens when
		/// remote AD is not allowed.
		/// </summary>
		public void SaveRemoteAdMapping(int orgUserId)
		{
			if (!RemoteAdSelector.IsRemoteAdAllowed)
			{
				return;
			}

			var oldMappedUsers = ES.Services.WindowsAgent.GetOrgUserRemoteUsers(PanelRequest.ItemID, orgUserId);
			var newMappedUsers = RemoteAdSelector.GetSelectedAccounts();

			var unmap = oldMappedUsers.Where(cu => newMappedUsers.All(nu => nu.Id != cu.Id)).ToArray();
			foreach (var user in unmap)
			{
				ES.Services.WindowsAgent.UnmapRemoteAdUsers(user.DeviceId, user.Id);
			}
			foreach (var user in newMappedUsers)
			{
				ES.Services.WindowsAgent.MapRemoteAdUsers(user.DeviceId, user.Id, orgUserId);
			}
		}

		public List<RemoteAdUser> GetRemoteAdSelectedAccounts()
		{
			return RemoteAdSelector.GetSelectedAccounts();
		}

		public bool GetIsRemoteAdAllowed()
		{
			return RemoteAdSelector.IsRemoteAdAllowed;
		}

		protected void chkCreateInRemoteAd_OnCheckedChanged(object sender, EventArgs e)
		{
			// The device picker is shown only when more than one device exists and the box is
			// checked. The account selector row is hidden while the box is checked.
			rowRemoteAdDevice.Visible = ddlRemoteAdDevices.Items?.Count > 1 && chkCreateInRemoteAd.Checked;
			rowRemoteAdAccount.Visible = !chkCreateInRemoteAd.Checked;

			if (chkCreateInRemoteAd.Checked)
			{
				var remoteUsers = GetRemoteAdSelectedAccounts();
				if (remoteUsers?.Count > 0)
				{
					// Called with an empty array when accounts are already selected and the box is
					// checked.
					RemoteAdSelector.SetDisabledAccounts(new RemoteAdUser[0]);
				}
			}
		}
		#endregion
	}
}
