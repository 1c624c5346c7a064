/*
 * Manages one organization user's personal storage folder. On first load it shows either the
 * choices for creating one or the existing folder's settings, sets the quota validators, and lists
 * shared folders not yet used as personal folders. Saving either updates the existing folder or,
 * chosen by radio buttons, creates a new folder or attaches a shared one. Removing deletes the
 * folder or only unmaps and detaches it. Visibility set by BindSettings and BindFolderSettings is
 * read back on save to pick the path, and an allocated quota value of -1 skips a limit check.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ExchangeServer
{
	public partial class OrganizationUserPersonalFolder : TalleRexModuleBase
	{
		/// <summary>
		/// Units per gigabyte, used to turn stored folder sizes into the gigabyte figures in the
		/// text boxes and back; 2.5 entered becomes (int)(2.5 * 1024) = 2560.
		/// </summary>
		private const int OneGb = 1024;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Binding and quota setup run only on the first request, so postbacks keep what the
			// user typed.
			if (IsPostBack)
			{
				return;
			}

			// Runs before the quota setup so txtFolderSize already holds the existing folder's
			// size when the remaining quota is computed below.
			BindSettings();

			// Without a users domain the page cannot work, so the user is sent to the
			// organization's folders list instead.
			if (!ES.Services.CloudFolders.CheckUsersDomainExists(PanelRequest.ItemID))
			{
				Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "enterprisestorage_folders", new[] { $"ItemID={PanelRequest.ItemID}" }));
			}

			// init quotas
			var spaceId = PanelRequest.SpaceID;
			var quota = PackagesHelper.GetLongCachedPackageContext(spaceId)?.Quotas["EnterpriseStorage.DiskStorageSpace"];
			// A missing quota yields 0 for both the allocated value and the quota id.
			var quotaValue = quota?.QuotaAllocatedValue ?? 0;
			var quotaUsed = PackagesHelper.GetCachedPackageQuotaUsage(spaceId, quota?.QuotaId ?? 0);

			// Unlimited disk space leaves the validators without a maximum or a custom message.
			if (quotaValue != -1)
			{
				// With 10240 allocated and 4096 used, available is (10240 - 4096) / 1024 = 6; an
				// existing 2 GB folder then gives an error message quoting 4Gb.
				var availableQuota = ((decimal)quotaValue - quotaUsed) / OneGb;
				var rangeValidator = this.rangeFolderSize;
				var createrangeValidator = this.rangeCreateFolderSize;
				// Both validators cap entries at the whole allocation in gigabytes, not at what
				// remains.
				rangeValidator.MaximumValue = createrangeValidator.MaximumValue = Math.Round(quotaValue / (decimal)OneGb, 2).ToString();
				var availableQuotaAfterUsing = Math.Round(availableQuota - Utils.ParseDecimal(txtFolderSize.Text, 0), 2);
				rangeFolderSize.ErrorMessage = string.Format("The quota you've entered exceeds the available quota for organization ({0}Gb)", availableQuotaAfterUsing);
				var availableCreateQuotaAfterUsing = Math.Round(availableQuota - Utils.ParseDecimal(txtCreateFolderSize.Text, 0), 2);
				rangeCreateFolderSize.ErrorMessage = string.Format("The quota you've entered exceeds the available quota for organization ({0}Gb)", availableCreateQuotaAfterUsing);
			}

			PopulateAttachExistenFolders();
		}

		protected void btnSaveExit_Click(object sender, EventArgs e)
		{
			// Leaves the page only when the save succeeded, returning to the mailboxes or users
			// list depending on the Context request value.
			if (SaveSettings())
			{
				Response.Redirect(PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(), PanelRequest.Context == "Mailbox" ? "mailboxes" : "users", "SpaceID=" + PanelSecurity.PackageId.ToString()));
			}
		}

		protected void btnSave_Click(object sender, EventArgs e)
		{
			if (SaveSettings())
			{
				BindSettings();
			}
		}

		protected void btnRemoveExit_Click(object sender, EventArgs e)
		{
			if (RemovePersonalFolder())
			{
				BindSettings();
			}
		}

		#region Methods

		/// <summary>
		/// Loads the folder with GetPersonalFolder's third argument true and switches the page
		/// between creation mode and settings mode; hdFolderId is left empty when the user has no
		/// folder.
		/// </summary>
		private void BindSettings()
		{
			var personalFolder = ES.Services.CloudFolders.GetPersonalFolder(PanelRequest.ItemID, PanelRequest.AccountID, true);
			hdFolderId.Value = personalFolder?.Id.ToString();

			var userSettings = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);
			litDisplayName.Text = userSettings?.DisplayName?.ToString();

			if (personalFolder == null)
			{
				// In creation mode both option panels start hidden until a radio button is picked.
				ddlSharedFolders.Enabled = true;
				this.personalFolderCreation.Visible = true;
				this.panelCreatePersonalFolder.Visible = false;
				this.panelUseExistingPersonalFolder.Visible = false;
				this.panelFolderGeneralSettings.Visible = false;
				this.btnRemovePersonalFolder.Visible = false;
			}
			else
			{
				ddlSharedFolders.Enabled = false;
				personalFolderCreation.Visible = false;
				this.panelUseExistingPersonalFolder.Visible = false;
				this.panelCreatePersonalFolder.Visible = false;
				this.panelFolderGeneralSettings.Visible = true;
				this.btnRemovePersonalFolder.Visible = true;
				this.BindFolderSettings(personalFolder);
			}
		}

		/// <summary>
		/// Fetches all organization folders and all personal folders with int.MaxValue as the page
		/// size, then offers only folders whose FullName matches no personal folder; Name is both
		/// text and value, and SaveSettings passes the value to BindExistingFolder.
		/// </summary>
		private void PopulateAttachExistenFolders()
		{
			var orgFolders = ES.Services.CloudFolders.GetEnterpriseFoldersPaged(PanelRequest.ItemID, false, false, 0, "", "", 0, int.MaxValue).PageItems.ToList();
			var personalFolders = ES.Services.CloudFolders.GetPersonalFoldersPaged(PanelRequest.ItemID, string.Empty, string.Empty, 0, int.MaxValue, false).PageItems;

			var availableSharedFolders = orgFolders.Where(folder => personalFolders.All(personalFolder => personalFolder.FullName != folder.FullName));

			ddlSharedFolders.DataSource = availableSharedFolders;
			ddlSharedFolders.DataTextField = "Name";
			ddlSharedFolders.DataValueField = "Name";
			ddlSharedFolders.DataBind();
		}

		/// <summary>
		/// Returns true only when the chosen action succeeded; errors are shown in messageBox
		/// rather than thrown.
		/// </summary>
		private bool SaveSettings()
		{
			var result = new Providers.Common.ResultObject();

			if (!Page.IsValid)
			{
				return false;
			}

			try
			{
				// The no-change option in creation mode does nothing and still counts as success.
				if (personalFolderCreation.Visible && rbtnNoChange.Checked)
				{
					return true;
				}

				// An existing folder always takes the update path, whatever radio button is
				// checked.
				var personalFolder = ES.Services.CloudFolders.GetPersonalFolder(PanelRequest.ItemID, PanelRequest.AccountID, false);
				if (personalFolder != null)
				{
					return UpdatePersonalFolder(personalFolder.Name);
				}

				var userSettings = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);

				if (rbtnCreateNew.Checked)
				{
					// decimal.Parse throws on non-numeric text, which the catch below turns into
					// an error message.
					result = AddPersonalFolder(userSettings.DisplayName, userSettings.AccountId, createDriveLetter.DriveLetter, decimal.Parse(txtCreateFolderSize.Text), rbtnCreateQuotaSoft.Checked);
				}
				else if (rbtnUseExisten.Checked)
				{
					result = BindExistingFolder(userSettings.DisplayName, ddlSharedFolders.SelectedValue);
				}

				if (!result.IsSuccess)
				{
					messageBox.ShowMessage(result, "ENTERPRISE_STORAGE_CREATE_PERSONAL_FOLDER", "Personal Folder");
				}
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("ENTERPRISE_STORAGE_SAVE_PERSONAL_FOLDER", ex);
			}

			// When neither creation option is checked or an exception occurred, the outcome is
			// whatever result holds at that point.
			return result.IsSuccess;
		}

		/// <summary>
		/// Checks quotas, creates the folder, maps a drive when a letter was given and then updates
		/// the web-app account list, returning at the first failed step; earlier steps stay done,
		/// so a failed drive mapping still leaves the folder created.
		/// </summary>
		public static Providers.Common.ResultObject AddPersonalFolder(string folderName, int accountId, string driveLetter, decimal size, bool isSoft)
		{
			var result = new Providers.Common.ResultObject();
			var packageContext = PackagesHelper.GetLongCachedPackageContext(PanelRequest.SpaceID);

			var personalFolders = ES.Services.CloudFolders.GetPersonalFoldersPaged(PanelRequest.ItemID, string.Empty, string.Empty, 0, int.MaxValue, false).PageItems;
			var quota = packageContext?.Quotas["EnterpriseStorage.PersonalFolders"];
			if (quota?.QuotaAllocatedValue != -1)
			{
				// With 5 existing folders and 5 allowed, 5 + 1 > 5 rejects the new folder; a
				// missing quota compares against null, which is false, so creation is allowed.
				if (personalFolders.Length + 1 > quota?.QuotaAllocatedValue)
				{
					result.ErrorCodes.Add("ENTERPRISE_STORAGE_CANNOT_CREATE_NEW_PERSONAL_FOLDER");
					result.IsSuccess = false;
					return result;
				}
			}

			var diskSpaceQuota = packageContext?.Quotas["EnterpriseStorage.PersonalFoldersDiskStorageSpace"];
			if (diskSpaceQuota?.QuotaAllocatedValue != -1)
			{
				// The entered size is compared directly with the allocated value, before any
				// conversion by OneGb.
				if (size > diskSpaceQuota?.QuotaAllocatedValue)
				{
					result.ErrorCodes.Add("ENTERPRISE_STORAGE_PERSONAL_FOLDER_SIZE_MORE_AVAILABLE_QUOTA_SIZE");
					result.IsSuccess = false;
					return result;
				}
			}

			var folderSize = (int)(size * OneGb);
			var quotaType = isSoft ? Providers.Base.OS.QuotaType.Soft : Providers.Base.OS.QuotaType.Hard;

			result = ES.Services.CloudFolders.CreatePersonalFolder(PanelRequest.ItemID, accountId, folderName, folderSize, quotaType);
			// The created folder's URL comes back in AdditionalInfo and is needed for the
			// web-editing list.
			var folderUrl = (result as Providers.Base.ResultObjects.ResultObject)?.AdditionalInfo;
			if (!result.IsSuccess)
			{
				return result;
			}

			if (!string.IsNullOrEmpty(driveLetter))
			{
				result = ES.Services.CloudFolders.CreateMappedDrive(PanelRequest.ItemID, driveLetter, folderName, folderName);
				if (!result.IsSuccess)
				{
					return result;
				}
			}

			// Passing false removes this user from the folder's web-app account list.
			result = UpdateOwaAccount(folderName, folderUrl, false);

			return result;
		}

		/// <summary>
		/// Checks the size limit, then writes size, quota type and drive letter, share options,
		/// web-app access and quota notifications in that order; any exception shows a message and
		/// returns false.
		/// </summary>
		private bool UpdatePersonalFolder(string folderName)
		{
			try
			{
				var packageContext = PackagesHelper.GetLongCachedPackageContext(PanelRequest.SpaceID);

				var diskSpaceQuota = packageContext?.Quotas["EnterpriseStorage.PersonalFoldersDiskStorageSpace"];
				if (diskSpaceQuota?.QuotaAllocatedValue != -1)
				{
					// int.MaxValue as the parse fallback makes unreadable text fail the check
					// whenever the quota is limited.
					if (Utils.ParseDecimal(txtFolderSize.Text, int.MaxValue) > diskSpaceQuota?.QuotaAllocatedValue)
					{
						messageBox.ShowErrorMessage("ENTERPRISE_STORAGE_PERSONAL_FOLDER_SIZE_MORE_AVAILABLE_QUOTA_SIZE");
						return false;
					}

				}

				var folder = new Providers.Base.OS.SystemFile
				{
					Name = folderName,
					Url = lblFolderUrl.Text
				};

				ES.Services.CloudFolders.SetEnterpriseFolderGeneralSettings(PanelRequest.ItemID, folder, false, (int)(decimal.Parse(txtFolderSize.Text) * OneGb), rbtnQuotaSoft.Checked ? Providers.Base.OS.QuotaType.Soft : Providers.Base.OS.QuotaType.Hard, driveLetter.DriveLetter);
				// These rows are made visible by BindFolderSettings, so share settings are written
				// only after the folder's settings were loaded.
				if (edaRow.Visible && abeRow.Visible)
				{
					ES.Services.CloudFolders.SetEsFolderShareSettings(PanelRequest.ItemID, folderName, chkAbe.Checked, chkEda.Checked);
				}

				UpdateOwaAccount(folderName, lblFolderUrl.Text, cbOfficeWebAppEditing.Checked);

				UpdateQuotaNotifications(folderName);
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("ENTERPRISE_STORAGE_UPDATE_FOLDER_SETTINGS", ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// With cbDelete checked the folder itself is deleted; otherwise only its mapped drive is
		/// removed and, if that worked, the folder is detached from the user. With no folder, the
		/// outcome is whatever the new result holds.
		/// </summary>
		private bool RemovePersonalFolder()
		{
			var result = new Providers.Common.ResultObject();

			try
			{
				var personalFolder = ES.Services.CloudFolders.GetPersonalFolder(PanelRequest.ItemID, PanelRequest.AccountID, false);
				if (personalFolder != null)
				{
					if (cbDelete.Checked)
					{
						result = ES.Services.CloudFolders.DeletePersonalFolder(PanelRequest.ItemID, PanelRequest.AccountID, personalFolder.Name);
					}
					else
					{
						result = ES.Services.CloudFolders.DeleteMappedDrive(PanelRequest.ItemID, personalFolder.Name);
						if (result.IsSuccess)
						{
							ES.Services.CloudFolders.DetachFolder(personalFolder.Id);
						}
					}
				}
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("ENTERPRISE_STORAGE_REMOVE_PERSONAL_FOLDER", ex);
			}

			return result.IsSuccess;
		}

		public static Providers.Common.ResultObject BindExistingFolder(string folderName, string selectedFolderName)
		{
			var orgFolder = ES.Services.CloudFolders.GetEnterpriseFolderWithExtraData(PanelRequest.ItemID, selectedFolderName, true);

			return ES.Services.CloudFolders.SetFolderAsPersonal(PanelRequest.ItemID, PanelRequest.AccountID, orgFolder.Name, folderName);
		}

		/// <summary>
		/// Rewrites the folder's web-app account list: the user's first entry is removed and their
		/// settings are added back only when enableWebApp is true. Any exception becomes a failed
		/// result with ENTERPRISE_STORAGE_UPDATE_FOLDER_SETTINGS.
		/// </summary>
		public static Providers.Common.ResultObject UpdateOwaAccount(string folderName, string folderUrl, bool enableWebApp)
		{
			try
			{
				var osFolder = new Providers.Base.OS.SystemFile
				{
					Name = folderName,
					Url = folderUrl
				};

				var userSettings = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);
				var owaAccounts = ES.Services.CloudFolders.GetFolderOwaAccounts(PanelRequest.ItemID, osFolder).ToList();

				foreach (var perm in owaAccounts)
				{
					if (perm.AccountId == userSettings.AccountId)
					{
						owaAccounts.Remove(perm);
						// Leaving the loop right after Remove keeps the enumeration from
						// continuing over the changed list.
						break;
					}
				}

				if (enableWebApp && owaAccounts.All(perm => perm.AccountId != userSettings.AccountId))
				{
					owaAccounts.Add(userSettings);
				}

				ES.Services.CloudFolders.SetFolderOwaAccounts(PanelRequest.ItemID, osFolder, owaAccounts.ToArray());

				return new Providers.Common.ResultObject { IsSuccess = true };
			}
			catch (Exception)
			{
				return new Providers.Common.ResultObject
				{
					IsSuccess = false,
					ErrorCodes = { "ENTERPRISE_STORAGE_UPDATE_FOLDER_SETTINGS" }
				};
			}
		}

		private void BindFolderSettings()
		{
			var folder = ES.Services.CloudFolders.GetEnterpriseFolder(PanelRequest.ItemID, ddlSharedFolders.SelectedValue);
			BindFolderSettings(folder);
		}

		/// <summary>
		/// Fills the settings panel from the folder; any failure while loading shows an error
		/// message and leaves the remaining controls as they were.
		/// </summary>
		private void BindFolderSettings(Providers.Base.OS.SystemFile folder)
		{
			try
			{
				lblFolderUrl.Text = folder.Url;
				driveLetter.DriveLetter = folder.DriveLetter;
				if (folder.FRSMQuotaMB != -1)
				{
					// A stored 2560 shows as 2.5; -1 leaves the text box unchanged.
					txtFolderSize.Text = Math.Round(folder.FRSMQuotaMB / (decimal)OneGb, 2).ToString();
				}

				// Any other quota type leaves the radio buttons as they were (hard quota when the page opens).
				switch (folder.FsrmQuotaType)
				{
					case Providers.Base.OS.QuotaType.Soft:
						rbtnQuotaSoft.Checked = true;
						rbtnQuotaHard.Checked = false;
						break;

					case Providers.Base.OS.QuotaType.Hard:
						rbtnQuotaHard.Checked = true;
						break;
				}

				var owaAccounts = ES.Services.CloudFolders.GetFolderOwaAccounts(PanelRequest.ItemID, folder);
				// Checked when any web-app account on the folder belongs to the current account.
				cbOfficeWebAppEditing.Checked = owaAccounts.Any(permission => permission.AccountId == PanelRequest.AccountID);

				// The UNC path row is shown only to administrators.
				uncPathRow.Visible = PanelSecurity.LoggedUser.Role == UserRole.Administrator;
				edaRow.Visible = abeRow.Visible = true;
				lblUncPath.Text = folder.UncPath;

				chkAbe.Checked = ES.Services.StorageSpaces.GetStorageSpaceFolderAbeStatus(folder.Id);

				chkEda.Checked = ES.Services.StorageSpaces.GetStorageSpaceFolderEncryptDataAccessStatus(folder.Id);

				var storageFolder = ES.Services.StorageSpaces.GetStorageSpaceFolderById(folder.Id);
				txtAdministratorEmail.Text = storageFolder.AdministratorEmail;
				// A null limit leaves txtLimitPercent as it was.
				if (storageFolder.LimitPercent != null)
				{
					txtLimitPercent.Text = storageFolder.LimitPercent.Value.ToString();
				}
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("ENETERPRISE_STORAGE_GET_FOLDER_SETTINGS", ex);
			}
		}

		/// <summary>
		/// Sends notification settings to storage only when they differ from the stored folder's
		/// values.
		/// </summary>
		private void UpdateQuotaNotifications(string folderName)
		{
			int? limitPercent = null;
			// The percentage is used only when an email is also given; otherwise null is stored,
			// clearing any limit.
			if (!string.IsNullOrEmpty(txtAdministratorEmail.Text) && !string.IsNullOrEmpty(txtLimitPercent.Text))
			{
				// Convert.ToInt32 throws on non-numeric text, which UpdatePersonalFolder's catch
				// reports.
				limitPercent = Convert.ToInt32(txtLimitPercent.Text);
			}

			Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder storageFolder = null;

			var folder = ES.Services.CloudFolders.GetEnterpriseFolder(PanelRequest.ItemID, folderName);

			storageFolder = ES.Services.StorageSpaces.GetStorageSpaceFolderById(folder.Id);
			if (storageFolder != null && ((storageFolder.AdministratorEmail != txtAdministratorEmail.Text) || (storageFolder.LimitPercent != limitPercent)))
			{
				ES.Services.StorageSpaces.UpdateStorageSpaceNotifications(storageFolder.Id, txtAdministratorEmail.Text, limitPercent, storageFolder.StorageSpaceId);
			}
		}

		#endregion Methods

		#region radio buttons

		/// <summary>
		/// These handlers only switch which option panel is visible; SaveSettings reads the radio
		/// buttons themselves.
		/// </summary>
		protected void rbtnCreateNew_CheckedChanged(object sender, EventArgs e)
		{
			this.panelUseExistingPersonalFolder.Visible = false;
			this.panelCreatePersonalFolder.Visible = true;
		}

		protected void rbtnUseExisten_CheckedChanged(object sender, EventArgs e)
		{
			this.panelCreatePersonalFolder.Visible = false;
			this.panelUseExistingPersonalFolder.Visible = true;
		}

		protected void rbtnNoChange_CheckedChanged(object sender, EventArgs e)
		{
			this.panelUseExistingPersonalFolder.Visible = false;
			this.panelCreatePersonalFolder.Visible = false;
		}

		#endregion radio buttons

		#region Checks

		/// <summary>
		/// Applies the same folder-count rule as AddPersonalFolder without creating anything, so a
		/// missing quota or -1 passes.
		/// </summary>
		public static Providers.Common.ResultObject QuotaCheck()
		{
			var result = new Providers.Common.ResultObject();
			var packageContext = PackagesHelper.GetLongCachedPackageContext(PanelRequest.SpaceID);

			var personalFolders = ES.Services.CloudFolders.GetPersonalFoldersPaged(PanelRequest.ItemID, string.Empty, string.Empty, 0, int.MaxValue, false).PageItems;
			var quota = packageContext?.Quotas["EnterpriseStorage.PersonalFolders"];
			if (quota?.QuotaAllocatedValue != -1)
			{
				if (personalFolders.Length + 1 > quota?.QuotaAllocatedValue)
				{
					result.ErrorCodes.Add("ENTERPRISE_STORAGE_CANNOT_CREATE_NEW_PERSONAL_FOLDER");
					result.IsSuccess = false;
					return result;
				}
			}

			result.IsSuccess = true;

			return result;
		}

		#endregion Checks

		/// <summary>
		/// Converts the personal folder into a shared one after checking that its size fits the
		/// organization's remaining disk quota.
		/// </summary>
		protected void btnMakeShared_Click(object sender, EventArgs e)
		{
			int spaceId = PanelRequest.SpaceID;
			var quota = PackagesHelper.GetLongCachedPackageContext(spaceId)?.Quotas["EnterpriseStorage.DiskStorageSpace"];
			var quotaValue = quota?.QuotaAllocatedValue ?? 0;
			var quotaUsed = PackagesHelper.GetCachedPackageQuotaUsage(spaceId, quota?.QuotaId ?? 0);
			var availableQuota = ((decimal)quotaValue - quotaUsed) / OneGb;

			var availableQuotaAfterUsing = Math.Round(availableQuota - Utils.ParseDecimal(txtFolderSize.Text, 0), 2);

			// With 10240 allocated and 9216 used, 1 GB remains; a 2 GB folder gives -1 and the
			// conversion stops with a warning.
			if (availableQuotaAfterUsing < 0)
			{
				ShowWarningMessage(string.Format("The quota you've entered exceeds the available quota for organization ({0}Gb)", availableQuotaAfterUsing));
				return;
			}

			var personalFolder = ES.Services.CloudFolders.GetPersonalFolder(PanelRequest.ItemID, PanelRequest.AccountID, true);
			if (personalFolder != null)
			{
				var result = ES.Services.CloudFolders.ReassignPersonalFolderPermissions(PanelRequest.ItemID, personalFolder.DriveLetter, personalFolder, PanelRequest.AccountID, personalFolder.AccountID.ToString());
				if (result.IsSuccess)
				{
					ShowSuccessMessage("The personal folder has been successfully converted to the Shared folder. Reload this Page");
					var mid = Page.Request.Params["mid"];
					// On success the user goes to the permissions page of the folder, identified
					// by its name.
					Response.Redirect(
							EditUrl(
									"SpaceID", PanelSecurity.PackageId.ToString(), "enterprisestorage_folder_settings_folder_permissions", "SpaceExchangeServer", mid,
									$"FolderID={personalFolder.Name}", $"ItemID={PanelRequest.ItemID}"));
				}
				else
				{
					ShowErrorMessage("Error when convert personal folder to shared", result.ErrorCodes.FirstOrDefault());
				}
			}
		}
	}
}
