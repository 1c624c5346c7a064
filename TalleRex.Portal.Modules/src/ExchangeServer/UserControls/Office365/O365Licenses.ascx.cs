/*
 * Shows and edits the Microsoft 365 licenses of one organization user, taking the item and account
 * ids from the panel request. On the first load, BindSettings fetches the user, the OneDrive
 * figures and the tenant settings, and sets which controls are visible. For an O365 user it then
 * calls InitControls, which syncs and reloads the user's licenses, fills the offer drop-down and
 * the add-on list, and binds the license repeater. The click, checkbox and repeater handlers call
 * the enterprise server and then rerun InitControls so the lists match the server again. Values
 * needed across postbacks live in view state; per-request fields cache the statistics, the account
 * and the license being bound.
 */
namespace TalleRex.Portal.ExchangeServer.UserControls.Office365
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Portal;
	using TalleRex.EnterpriseServer;
	using TalleRex.Providers.Common;
	using TalleRex.Providers.Base.HostedSolution;
	using TalleRex.Portal.UserControls;
	using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
    using System.Text.RegularExpressions;

	public partial class O365Licenses : TalleRexControlBase
	{
		/// <summary>
		/// Set when a plan row shows the OneDrive gauge, so the gauge appears in at most one row
		/// per request.
		/// </summary>
		private bool _isOneDriveQuotaDisplayed;
		private OrganizationUser _currentUser;
		/// <summary>
		/// License whose repeater row is being bound; set in repLicenses_OnItemDataBound.
		/// </summary>
		private O365UserLicense _bindingLicense;
		private TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics _organizationStatistics;
		private ExchangeAccount _exchangeAccount;
		/// <summary>
		/// Regex matched against the first error code of a failed add; a match sends the user to
		/// the change button instead of showing the raw error.
		/// </summary>
		public static string ServicePlanMutuallyExclusive = @"service plan.+mutually exclusive";
		/// <summary>
		/// Regex matched against exception messages in BindSettings to pick the credentials error
		/// text over the generic settings error.
		/// </summary>
		public static string ErrorValidationCredentials = @"Error validating credentials.+Invalid client secret is provided";

		/// <summary>
		/// Raised by the CurrentUser setter each time a non-null user is assigned.
		/// </summary>
		public event EventHandler UserLoaded;
		/// <summary>
		/// Raised once for each bound exchange_ service plan that is not in use.
		/// </summary>
		public event EventHandler ExchangeOnlineMailboxDisabled;

		/// <summary>
		/// Settings bind only on the first request. On postbacks the controls keep their view
		/// state, and each handler refreshes what it changes. Page_Load runs before the event
		/// handlers, so the message box is cleared first and shows only messages from this request.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindSettings();
			}

			messageBox.HideMessage();
			// Reading ExchangeAccount here fetches the account and caches it for the rest of the
			// request.
			btnAddLicense.Visible = ExchangeAccount.IsO365Account;

			O365LicensesUpdatePanel.Update();
		}

		private bool ExchangeOnpremiseMailboxesEnabled
		{
			// Defaults to false when view state holds no value, for example when BindSettings
			// failed before setting it.
			get { return ((bool?)ViewState["ExchangeMailboxesEnabled"] ?? false); }
			set { ViewState["ExchangeMailboxesEnabled"] = value; }
		}

		private double OneDriveStorageQuota
		{
			// A quota of zero means none is known; dlServicePlans_OnItemDataBound shows the gauge
			// only for a positive quota.
			get { return (double)(ViewState["OneDriveInfo_StorageQuotaMB"] ?? 0d); }
			set { ViewState["OneDriveInfo_StorageQuotaMB"] = value; }
		}

		private double OneDriveStorageUsage
		{
			get { return (double)(ViewState["OneDriveInfo_StorageUsageCurrentMB"] ?? 0); }
			set { ViewState["OneDriveInfo_StorageUsageCurrentMB"] = value; }
		}

		/// <summary>
		/// Fetched on first access and reused for the rest of the request.
		/// </summary>
		private TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics OrganizationStatistics
		{
			get
			{
				return _organizationStatistics
					?? (_organizationStatistics = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID));
			}
		}

		/// <summary>
		/// Fetched lazily and held for the request. chkO365User_CheckedChanged clears the field so
		/// that the next read fetches the O365 flag again.
		/// </summary>
		public ExchangeAccount ExchangeAccount
		{
			get
			{
				return _exchangeAccount
					?? (_exchangeAccount = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID));
			}
			set
			{
				_exchangeAccount = value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				// Mirrors the O365 checkbox. Setting it changes only the box, not the licenses
				// shown.
				return chkO365User.Checked;
			}
			set
			{
				chkO365User.Checked = value;
			}
		}

		public OrganizationUser CurrentUser
		{
			get { return _currentUser; }
			private set
			{
				_currentUser = value;
				if (value != null)
				{
					OnUserLoaded(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Rebuilds license objects from the hidden fields and texts posted in each repeater row,
		/// without calling the server, so the plan flags reflect the user's edits. new Guid and
		/// bool.Parse throw if a row's hidden value is empty or malformed.
		/// </summary>
		public List<O365UserLicense> GetControlLicenses()
		{
			var result = new List<O365UserLicense>();
			for (int i = 0; i < this.repLicenses.Items.Count; i++)
			{
				var licence = this.repLicenses.Items[i];
				var l = new O365UserLicense();

				l.OfferId = ((HiddenField)licence.FindControl("hidOfferId")).Value;
				l.SkuId = new Guid(((HiddenField)licence.FindControl("hdnSkuId")).Value);
				l.ItemId = PanelRequest.ItemID;
				l.AccountId = PanelRequest.AccountID;
				l.Name = ((Literal)licence.FindControl("litName")).Text;
				l.IsAddon = bool.Parse(((HiddenField)licence.FindControl("hdnIsAddon")).Value);

				var dvServicePlans = (DataList)licence.FindControl("dlServicePlans");
				l.ServicePlans = this.GetServicePlans(dvServicePlans);
				result.Add(l);
			}

			return result;
		}

		/// <summary>
		/// Reads one entry per plan row; IsInUse comes from the posted checkbox state.
		/// </summary>
		public List<O365LicenseServicePlan> GetServicePlans(DataList dvServicePlans)
		{
			var result = new List<O365LicenseServicePlan>();
			for (int i = 0; i < dvServicePlans.Items.Count; i++)
			{
				var dataListItem = dvServicePlans.Items[i];
				var servicePlan = new O365LicenseServicePlan();

				servicePlan.ServicePlanId = new Guid(((HiddenField)dataListItem.FindControl("hdnServicePlanId")).Value);
				servicePlan.ServicePlanName = ((HiddenField)dataListItem.FindControl("hdnServicePlanName")).Value;
				servicePlan.IsInUse = ((CheckBox)dataListItem.FindControl("chkServicePlan")).Checked;

				result.Add(servicePlan);
			}

			return result;
		}

		/// <summary>
		/// Looks up a shared resource keyed by the plan name with a MosServicePlan. prefix, e.g.
		/// SHAREPOINTSTANDARD becomes MosServicePlan.SHAREPOINTSTANDARD. A missing or empty entry
		/// falls back to the raw name.
		/// </summary>
		public string GetServicePlanLocalizedName(string servicePlanName)
		{
			var servicePlanLocalizedString = GetSharedLocalizedString("MosServicePlan." + servicePlanName);
			return string.IsNullOrEmpty(servicePlanLocalizedString)
				? servicePlanName
				: servicePlanLocalizedString;
		}

		private void BindSettings()
		{
			try
			{
				// Assigning CurrentUser raises UserLoaded whenever the user is not null.
				CurrentUser = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);

				if (CurrentUser != null)
				{
					// Stores the OneDrive quota and usage in view state before any licenses bind,
					// because the plan rows read them.
					GetOneDriveInfo(CurrentUser, PanelRequest.ItemID);

					var cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
					var hasOfficeQuota = cntx.Groups.ContainsKey("MicrosoftOnlineServices");
					var o365Settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
					var o365Login = o365Settings.Username ?? string.Empty;
					// The O365 section is set up only when both the tenant id and the client id
					// are present and the package has the MicrosoftOnlineServices group; otherwise
					// an existing user gets no license list.
					var hasO365Settings = o365Settings.TenantId.HasValue && o365Settings.ClientId.HasValue;

					// Kept in view state so plan rows bound on later postbacks can still mark
					// exchange plans as on-premise.
					ExchangeOnpremiseMailboxesEnabled = cntx.Groups.ContainsKey("Exchange")
						&& Utils.CheckQouta("Exchange2007.Mailboxes", cntx);

					if (hasOfficeQuota && hasO365Settings)
					{
						var orgStats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);

						chkO365User.Checked = CurrentUser.IsO365Account;
						panelO365EnabledUser.Visible = CurrentUser.IsO365Account;
						// Every Azure object id control is hidden first; the branches below turn
						// back on only the ones that apply.
						lblAzureObjectId.Visible = false;
						lblAzureObjectIdTitle.Visible = false;
						txtAzureObjectId.Visible = false;
						anchorAzurePortal.Visible = false;
						btnAttachAzureObjectId.Visible = false;
						// The account whose login matches the tenant's service username, compared
						// case-insensitively, cannot be toggled.
						var isO365EditAllowed = !o365Login.Equals(CurrentUser.UserPrincipalName, StringComparison.OrdinalIgnoreCase);

						chkO365User.Enabled = isO365EditAllowed;
						if (orgStats.O365Users < orgStats.AllocatedO365Users && !CurrentUser.IsO365Account)
						{
							chkO365User.Enabled = isO365EditAllowed;
						}

						if (CurrentUser.IsO365Account)
						{
							lblAzureObjectIdTitle.Visible = true;

							// With no object id yet, the user can enter one and open the Azure
							// portal; otherwise the stored id is shown as a label.
							if (string.IsNullOrEmpty(CurrentUser.AzureObjectId))
							{
								txtAzureObjectId.Visible = true;
								anchorAzurePortal.Visible = true;
								btnAttachAzureObjectId.Visible = true;

								// The portal link uses the part after '@' in the service login. A
								// login with no '@' gives an empty part.
								var o365Company = o365Login.Split(new[] { '@' }).ElementAtOrDefault(1);
								anchorAzurePortal.HRef = "https://portal.azure.com/" + o365Company;
							}
							else
							{
								lblAzureObjectId.Visible = true;
								lblAzureObjectId.Text = CurrentUser.AzureObjectId;
							}

							// A user flagged as a wrong account gets the recreate link and no
							// license list until lnkRecreateO365User_Click succeeds.
							if (CurrentUser.O365WrongAccount)
							{
								litRecreateO365User.Visible = true;
								lnkRecreateO365User.Visible = true;
								InitControls(false);
							}
							else
							{
								InitControls(true);
							}
						}
					}
				}
				else
				{
					// With no user loaded, InitControls still runs; it loads licenses only if the
					// account is an O365 account.
					InitControls(true);
				}
			}
			catch (Exception ex)
			{
				// Any failure above lands here, and controls already set before the failure keep
				// their state.
				messageBox.ShowErrorMessage(
					Regex.Match(ex.Message, ErrorValidationCredentials).Success
					? "ERROR_VALIDATION_CREDENTIALS"
					: "ORGANIZATION_GET_USER_O365_SETTINGS", ex);
			}
		}

		/// <summary>
		/// With false it does nothing. With true it rebuilds the drop-down, the add-on list and the
		/// repeater. For a non-O365 account the used list stays empty, so the license panels hide.
		/// </summary>
		public void InitControls(bool initLicenses)
		{
			if (initLicenses)
			{
				var usedLicenses = new O365UserLicense[0];
				if (ExchangeAccount.IsO365Account)
				{
					// A failed sync is reported, but the licenses are still read, so the list
					// shows whatever the server holds.
					var res = ES.Services.MicrosoftOnline.SyncUserO365Licenses(PanelRequest.ItemID, PanelRequest.AccountID);
					if (!res.IsSuccess)
					{
						messageBox.ShowMessage(res, "MOS_SYNC_O365_USER_LICENSES", null);
					}
					usedLicenses = ES.Services.MicrosoftOnline.GetUserO365Licenses(PanelRequest.ItemID, PanelRequest.AccountID, true, false);
				}

				colLicensesPanel.Visible = LicensesPanel.Visible = usedLicenses.Any();

				InitDdlLicenses(usedLicenses);
				InitLicenses(usedLicenses);
			}
		}

		private void InitDdlLicenses(IEnumerable<O365UserLicense> usedLicenses)
		{
			// Takes offers whose quota is not used up. The Mos.O. prefix is cut from the quota
			// name to give the offer id, e.g. Mos.O.ABC gives ABC, and ", seats" is cut from the
			// text.
			var offers = OrganizationStatistics.O365Offers
				.Where(x => !x.QuotaExhausted)
				.Select(z => new ListItem
				{
					Value = z.QuotaName.Replace("Mos.O.", ""),
					Text = z.QuotaDescription.Replace(", seats", "")
				}).ToList();

			// Drops offers the user already holds, compared case-insensitively.
			offers = offers
				.Where(offer => usedLicenses.All(usedLicense => !usedLicense.OfferId.Equals(offer.Value, StringComparison.OrdinalIgnoreCase)))
				.ToList();

			// Makes one server call per remaining offer.
			offers = RemoveAddonsAndNotAvailableLicenses(offers);

			// Placeholder with an empty value; AddLicenseToUser treats an empty selection as no
			// main license.
			offers.Insert(0, new ListItem { Value = "", Text = "Select from List" });

			ddlLiceneses.DataSource = offers;
			ddlLiceneses.DataValueField = "Value";
			ddlLiceneses.DataTextField = "Text";
			ddlLiceneses.DataBind();

			// Runs after DataBind, so the selected value it reads belongs to the freshly bound
			// list.
			BindNotUsedOffersAddons(usedLicenses.ToList());

			var licenses = new List<KeyValuePair<string, string>>();
			foreach (var offer in offers)
			{
				licenses.Add(new KeyValuePair<string, string>(offer.Value, offer.Text));
			}
			// Kept, placeholder included, for ShowNewLicensePopup on later postbacks.
			ViewState["O365Licenses"] = licenses;

			btnAddLicense.Enabled = ddlLiceneses.Items.Count > 0;
		}

		private List<ListItem> RemoveAddonsAndNotAvailableLicenses(List<ListItem> offers)
		{
			var result = new List<ListItem>();
			foreach (var offer in offers)
			{
				var l =	ES.Services.MicrosoftOnline.GetO365OfferById(offer.Value);
				// Only offers that are not add-ons and are still available for purchase stay in
				// the main list.
				if (!l.IsAddOn && !l.IsNotAvailableForPurchase)
				{
					result.Add(offer);
				}
			}

			return result;
		}

		/// <summary>
		/// Lists add-ons for the held licenses plus the offer selected in the drop-down, so
		/// changing the selection changes which add-ons appear.
		/// </summary>
		private void BindNotUsedOffersAddons(List<O365UserLicense> usedLicenses)
		{
			var offers = new List<O365Offer>();
			var newLicense = new List<O365UserLicense>();
			if (!string.IsNullOrEmpty(ddlLiceneses.SelectedValue))
			{
				newLicense.Add(new O365UserLicense { OfferId = ddlLiceneses.SelectedValue });
			}

			// The selected offer counts as a held license when add-ons and their prerequisites are
			// looked up.
			var userlicenses = usedLicenses.Union(newLicense).ToList();

			foreach (var license in userlicenses)
			{
				var offerAddons = ES.Services.MicrosoftOnline.GetO365OfferAddons(license.OfferId, PanelRequest.ItemID);
				// Keeps only add-ons sold as licenses that the user does not already hold.
				foreach (var addon in offerAddons
					.Where(a => a.UnitType.Equals("Licenses", StringComparison.OrdinalIgnoreCase))
					.Where(a => usedLicenses.All(license1 => !license1.OfferId.Equals(a.OfferId, StringComparison.OrdinalIgnoreCase))))
				{
					if (AddonQuotaExists(addon))
					{
						// Of the add-on's prerequisite chains, the first one whose last offer is
						// held or selected is used.
						var prerequisiteOffers = O365Offer.GetPrerequisiteOffersInfo(addon)
							.FirstOrDefault(list => userlicenses.Any(ul => list.Last().OfferId.Equals(ul.OfferId, StringComparison.OrdinalIgnoreCase)));
						// The chain's offer ids are joined with colons: a chain A, B gives "A:",
						// then "A:B:", trimmed to "A:B". With no matching chain the id becomes
						// null and the display name becomes empty.
						addon.OfferId = prerequisiteOffers != null ? prerequisiteOffers.Aggregate("", (s, offer) => s + offer.OfferId + ":").TrimEnd(':') : null;
						addon.DisplayName = string.Join(" <- ", (prerequisiteOffers != null ? prerequisiteOffers.Select(o => o.DisplayName).ToArray() : null) ?? new string[] {});
						offers.Add(addon);
					}
				}
			}

			dlAddons.DataSource = offers;
			dlAddons.DataBind();

			divAddons.Visible = offers.Any();
			// When add-ons are listed, the plain add button hides and the add-with-add-ons button
			// shows; both stay hidden for non-O365 accounts.
			btnAddLicense.Visible = !offers.Any() && ExchangeAccount.IsO365Account;
			btnAddLicenseWithAddons.Visible = offers.Any() && ExchangeAccount.IsO365Account;
		}

		private bool AddonQuotaExists(O365Offer addon)
		{
			// The add-on needs an unexhausted organization quota named with the Mos.O. prefix and
			// its offer id, compared case-insensitively.
			return OrganizationStatistics.O365Offers.Any(o => !o.QuotaExhausted
				&& o.QuotaName.Equals("Mos.O." + addon.OfferId, StringComparison.OrdinalIgnoreCase));
		}

		private void InitLicenses(IEnumerable<O365UserLicense> assignedLicenses)
		{
			repLicenses.DataSource = assignedLicenses;
			repLicenses.DataBind();
		}

		/// <summary>
		/// A non-O365 user, or one with no drive owned by their principal name, gets a new
		/// O365OneDriveInfo, and its values are stored.
		/// </summary>
		private void GetOneDriveInfo(OrganizationUser user, int itemId)
		{
			var oneDriveInfo = new O365OneDriveInfo();
			if (user.IsO365Account)
			{
				oneDriveInfo = ES.Services.MicrosoftOnline.GetO365OneDrivesInfo(itemId, new[] { user.UserPrincipalName })
					.FirstOrDefault(d => d.Owner == user.UserPrincipalName) ?? new O365OneDriveInfo();
			}

			OneDriveStorageQuota = oneDriveInfo.StorageQuotaMB;
			OneDriveStorageUsage = oneDriveInfo.StorageUsageCurrentMB;
		}

		private void ShowNewLicensePopup(string currentOfferId, int currentLicenseId)
		{
			// Starts from the offer list saved by InitDdlLicenses, so it needs an earlier
			// InitControls call in this page's life.
			var licenses = ((List<KeyValuePair<string, string>>)ViewState["O365Licenses"])
				.Select(o => new { Value = o.Key, Text = o.Value }).ToList();

			var offerReferences = ES.Services.MicrosoftOnline.GetOfferReferences(currentOfferId)
				.Select(o => o.OfferId).ToList();

			// The id comes from the Change command. Only a positive id triggers the local lookup,
			// and only an external license is then added as an extra option.
			if (currentLicenseId > 0)
			{
				var license = ES.Services.MicrosoftOnline.GetLocalO365UserLicenses(PanelRequest.ItemID, PanelRequest.AccountID)
					.FirstOrDefault(l => l.Id == currentLicenseId);

				if (license != null && license.IsExternal)
				{
					offerReferences.Add(license.OfferId);
					licenses.Add(new { Value = license.OfferId, Text = license.Name });
				}
			}

			// Keeps only the saved offers that the current offer references, compared
			// case-insensitively.
			ddNewLicense.DataSource = licenses.Where(d => offerReferences.Any(s => s.Equals(d.Value, StringComparison.InvariantCultureIgnoreCase)));
			ddNewLicense.DataValueField = "Value";
			ddNewLicense.DataTextField = "Text";
			ddNewLicense.DataBind();

			btnChange.Enabled = ddNewLicense.Items.Count > 0;
			NewLicenseModalWindow.Show();
		}

		protected void chkO365User_CheckedChanged(object sender, EventArgs e)
		{
			// Clearing the cached account makes InitControls read the O365 flag again. Unchecking
			// the box only hides the panel, because InitControls(false) does nothing.
			_exchangeAccount = null;
			InitControls(chkO365User.Checked);
			panelO365EnabledUser.Visible = chkO365User.Checked;
		}

		protected void btnAddLicense_OnClick(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}

			AddLicenseToUser();
		}

		/// <summary>
		/// A user with no country gets an error and nothing is added. Otherwise the selected main
		/// license is added first, then each checked add-on, and the controls are rebuilt.
		/// </summary>
		public void AddLicenseToUser()
		{
			var settings = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);
			if (string.IsNullOrEmpty(settings.Country))
			{
				messageBox.ShowErrorMessage("MOS_ADD_O365_LICENSE_TO_USER_COUNTRY");
				return;
			}

			if (ddlLiceneses.Items.Count > 0 && !string.IsNullOrEmpty(ddlLiceneses.SelectedValue))
			{
				var result = AddLicenseToUser(ddlLiceneses.SelectedValue);

				if (result.IsSuccess)
				{
					try
					{
						// The Skype plan step runs only after a successful add. If it throws, a
						// warning shows, but the license already added stays.
						bool isSkypeOnlinePlanAdded
							= ES.Services.MicrosoftOnline.AssignSkypeOnlineUserPlanIfNeed(ddlLiceneses.SelectedValue, PanelRequest.ItemID, PanelRequest.AccountID, PanelSecurity.SelectedUser);

						messageBox.ShowMessage(result, isSkypeOnlinePlanAdded
							? "MOS_ADD_O365_LICENSE_TO_USER_WITH_SKYPEONLINE" : "MOS_ADD_O365_LICENSE_TO_USER", null);
					}
					catch (Exception ex)
					{
						messageBox.ShowWarningMessage("MOS_ADD_O365_LICENSE_TO_USER_WITH_SKYPEONLINE", ex);
					}
				}
				else
				{
					// When the add failed, missing customer agreements take priority over the
					// error text and end the method, so no add-ons are added.
					if (!ES.Services.MicrosoftOnline.CheckCustomerAgreementsExistanse(PanelRequest.ItemID))
					{
						messageBox.ShowWarningMessage("MOS_CLOUD_AGREEMENT_ACCEPTANCE_REQUIRED");
						return;
					}

					var o365Settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

					var validationResult = ServicePlanMutuallyExclusive;
					// Only the first error code is inspected.
					if (Regex.Match(result.ErrorCodes[0], validationResult).Success)
					{
						messageBox.ShowWarningMessage("MOS_ADD_O365_LICENSE_TO_USER_SHOULD_USE_CHANGE_BUTTON");
					}
					else if (result.ErrorCodes[0].Contains("Buy more licenses, and then try again") && !o365Settings.FullQuotaSubscription)
					{
						messageBox.ShowWarningMessage("MOS_ADD_O365_LICENSE_TO_USER_DELAY_WITH_SUBSCRIPTION_INCREASE");
					}
					else
					{
						// Other errors are cut down to the server's message before they are shown.
						result.ErrorCodes[0] = Utils.ExtractMessageFromServerError(result.ErrorCodes[0]);
						messageBox.ShowMessage(result, "MOS_ADD_O365_LICENSE_TO_USER", null);
					}
				}
			}

			var offerIds = GetAddonsOfferIds();
			foreach (var offerId in offerIds)
			{
				// Runs for each checked add-on even when the main license failed for reasons other
				// than missing agreements.
				var result = AddLicenseToUser(offerId);
				if (!result.IsSuccess)
				{
					messageBox.ShowMessage(result, "MOS_ADD_O365_LICENSE_TO_USER", null);
				}
			}

			InitControls(true);
			O365LicensesUpdatePanel.Update();
		}

		public List<string> GetAddonsOfferIds()
		{
			var result = new List<string>();

			// Reads the posted checkbox states, so only add-ons the user ticked are returned, in
			// row order.
			for (int i = 0; i < this.dlAddons.Items.Count; i++)
			{
				var dataListItem = this.dlAddons.Items[i];
				var offerId = ((HiddenField)dataListItem.FindControl("hdnOfferId")).Value;
				if (((CheckBox)dataListItem.FindControl("chkAddon")).Checked)
				{
					result.Add(offerId);
				}
			}

			return result;
		}

		private ResultObject AddLicenseToUser(string offerId)
		{
			var userLicense = new O365UserLicense
			{
				AccountId = PanelRequest.AccountID,
				ItemId = PanelRequest.ItemID,
				OfferId = offerId,
			};

			// Only the account, item and offer ids are set on the license sent to the server.
			return ES.Services.MicrosoftOnline.AddO365LicenseToUser(userLicense, false);
		}

		protected void repLicenses_OnItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			_bindingLicense = (O365UserLicense)e.Item.DataItem;
			var dlServicePlans = (DataList)e.Item.FindControl("dlServicePlans");
			// Binding the nested list fires dlServicePlans_OnItemDataBound for each plan.
			dlServicePlans.DataSource = _bindingLicense.ServicePlans;
			dlServicePlans.DataBind();
		}

		protected void repLicenses_OnItemCommand(object source, RepeaterCommandEventArgs e)
		{
			if (e.CommandName == "Delete")
			{
				// Delete takes the license id as its argument; int.Parse throws if the argument is
				// not a number.
				var id = int.Parse(e.CommandArgument.ToString());
				var result = ES.Services.MicrosoftOnline.DeleteUserO365License(PanelRequest.ItemID, id);

				if (result.IsSuccess)
				{
					// After a failed delete the list is not rebuilt, but the result message still
					// shows.
					InitControls(true);
				}

				messageBox.ShowMessage(result, "MOS_REMOVE_O365_LICENSE_FROM_USER", null);
				O365LicensesUpdatePanel.Update();
			}
			else if (e.CommandName == "Change")
			{
				// Change takes "id:offerId", e.g. "7:ABC" gives id 7 and offer ABC; any other
				// shape is ignored.
				var args = e.CommandArgument.ToString().Split(':');
				if (args.Count() == 2)
				{
					var id = int.Parse(args[0]);
					// Kept in view state because btnChange_Click runs on a later postback.
					ViewState["currentLicenseId"] = id;
					ShowNewLicensePopup(args[1], id);
				}
			}
		}

		protected void lnkRecreateO365User_Click(object sender, EventArgs e)
		{
			var result = ES.Services.MicrosoftOnline.RecreateO365Account(PanelRequest.ItemID, PanelRequest.AccountID);

			// A negative Value is treated as a result code and shown as is.
			if (result.Value < 0)
			{
				messageBox.ShowResultMessage(result.Value);
				return;
			}

			if (!result.IsSuccess)
			{
				messageBox.ShowMessage(result, "MOS_O365_USER_SYNC", null);
				return;
			}

			// Only a full success hides the recreate link and loads the licenses.
			litRecreateO365User.Visible = false;
			lnkRecreateO365User.Visible = false;
			InitControls(true);

			messageBox.ShowMessage(result, "MOS_CREATE_O365_USER", null);
		}

		protected void btnAttachAzureObjectId_OnClick(object sender, EventArgs e)
		{
			Guid parsedAzureObjectId;
			// Only text that parses as a GUID is saved, in the GUID's standard form.
			if (Guid.TryParse(txtAzureObjectId.Text, out parsedAzureObjectId))
			{
				messageBox.HideMessage();

				try
				{
					ES.Services.MicrosoftOnline.UpdateExchangeAccountAzureObjectId(PanelRequest.AccountID, parsedAzureObjectId.ToString());
					// Rebinding shows the stored id as a label and raises UserLoaded again.
					BindSettings();
				}
				catch (Exception ex)
				{
					messageBox.ShowErrorMessage("Azure Object ID save failed", ex);
				}
			}
			else
			{
				messageBox.ShowErrorMessage("Invalid Azure Object ID value");
			}
		}

		protected void dlServicePlans_OnItemDataBound(object sender, DataListItemEventArgs e)
		{
			var servicePlan = e.Item.DataItem as O365LicenseServicePlan;
			if (servicePlan != null)
			{
				((HiddenField)e.Item.FindControl("hdnServicePlanId")).Value = servicePlan.ServicePlanId.ToString();
				((HiddenField)e.Item.FindControl("hdnServicePlanName")).Value = servicePlan.ServicePlanName.ToString();

				var checkbox = (CheckBox)e.Item.FindControl("chkServicePlan");
				checkbox.Checked = servicePlan.IsInUse;
				// Only plans that target users can be toggled.
				checkbox.Enabled = servicePlan.TargetType.Equals("User", StringComparison.OrdinalIgnoreCase);

				var name = servicePlan.ServicePlanName.ToLower();
				((Label)e.Item.FindControl("lblExchangeOnpremiseText")).Visible = ExchangeOnpremiseMailboxesEnabled
					&& name.StartsWith("exchange_");

				// Fires for each exchange plan that is off, so listeners may be called several
				// times in one bind.
				if (name.StartsWith("exchange_") && !servicePlan.IsInUse)
				{
					ExchangeOnlineMailboxDisabled?.Invoke(this, EventArgs.Empty);
				}

				// The gauge goes only on the first checked OneDrive or SharePoint Standard plan,
				// and only with a positive quota. Example: quota 1024 and usage 300.4 give Total
				// 1024, Progress 300 and Available 724, because 723.6 rounds up.
				if (OneDriveStorageQuota > 0d && !_isOneDriveQuotaDisplayed && checkbox.Checked)
				{
					var panel = e.Item.FindControl("OneDrivaUsagePanel");
					if (name.Contains("onedrive") || name.Contains("sharepointstandard"))
					{
						panel.Visible = true;
						_isOneDriveQuotaDisplayed = true;

						var gauge = (Gauge)e.Item.FindControl("OneDriveGauge");
						gauge.Total = Convert.ToInt32(OneDriveStorageQuota);
						gauge.Progress = Convert.ToInt32(OneDriveStorageUsage);
						gauge.Available = Convert.ToInt32(OneDriveStorageQuota - OneDriveStorageUsage);

						((Label)e.Item.FindControl("OneDriveUsageText")).Text = $"OneDrive usage {Convert.ToInt32(OneDriveStorageUsage):N0}MB of {Convert.ToInt32(OneDriveStorageQuota):N0}MB, available {Convert.ToInt32(OneDriveStorageQuota - OneDriveStorageUsage):N0}MB";
					}
				}
			}
		}

		protected void btnChange_Click(object sender, EventArgs e)
		{
			var newLicense = new O365UserLicense
			{
				AccountId = PanelRequest.AccountID,
				ItemId = PanelRequest.ItemID,
				OfferId = ddNewLicense.SelectedValue,
			};

			// Convert.ToInt32 turns a missing view state entry into 0.
			var currentLicenseId = Convert.ToInt32(ViewState["currentLicenseId"]);
			var result = ES.Services.MicrosoftOnline.ChangeUserO365License(newLicense, currentLicenseId);

			if (result.IsSuccess)
			{
				// The list is rebuilt before the Skype step, so it shows the change even if that
				// step throws.
				InitControls(true);

				try
				{
					bool isSkypeOnlinePlanAdded
					   = ES.Services.MicrosoftOnline.AssignSkypeOnlineUserPlanIfNeed(newLicense.OfferId, newLicense.ItemId, newLicense.AccountId, PanelSecurity.SelectedUser);

					messageBox.ShowMessage(result, isSkypeOnlinePlanAdded
						? "MOS_CHANGE_O365_LICENSE_TO_USER_WITH_SKYPEONLINE" : "MOS_CHANGE_O365_LICENSE", null);
				}
				catch (Exception ex)
				{
					messageBox.ShowWarningMessage("MOS_CHANGE_O365_LICENSE_TO_USER_WITH_SKYPEONLINE", ex);
				}
			}
			else
			{
				// Only the first error code is reduced to the server message.
				result.ErrorCodes[0] = Utils.ExtractMessageFromServerError(result.ErrorCodes[0]);
				messageBox.ShowMessage(result, "MOS_CHANGE_O365_LICENSE", null);
			}
		}

		private void OnUserLoaded(object sender, EventArgs e)
		{
			UserLoaded?.Invoke(sender, e);
		}

		protected void ddlLiceneses_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			// Fetches the held licenses again without syncing, and rebuilds only the add-on list
			// for the new selection.
			var usedLicenses = ES.Services.MicrosoftOnline.GetUserO365Licenses(PanelRequest.ItemID, PanelRequest.AccountID, true, false);
			BindNotUsedOffersAddons(usedLicenses.ToList());
		}
	}
}
