using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft365Group = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.Microsoft365Group;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
	{
		public async Task SetIntuneAppDeviceSettingIds(int? orgItemId, int intuneAppId, List<int> settingIds)
		{
			RunningBackgroundTask task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(SetIntuneAppDeviceSettingIds), intuneAppId);

			try
			{
				_taskManager.Write($"Assigning Device Settings {JsonConvert.SerializeObject(settingIds)} to intune app {intuneAppId} (orgItemId {orgItemId}).");

				// Get the current assignments for this app before overwriting them.
				List<int> currentSettingIds = await GetDeviceSettingIdsByIntuneAppId(orgItemId, intuneAppId);
				_taskManager.Write($"Current device settings: {JsonConvert.SerializeObject(currentSettingIds)}.");

				// Get the org application entity that corresponds to this intune app.
				List<IntuneAppOrg> apps = await GetOrgIntuneApps(orgItemId);
				IntuneAppOrg orgApp = apps.FirstOrDefault(a => a.IntuneAppId == intuneAppId);
				if (orgApp == null)
				{
					throw new InvalidOperationException($"Can't find OrgIntuneApp with IntuneAppId {intuneAppId} (orgItemId {orgItemId}).");
				}

				// Settings that have the app in their new list but not currently.
				List<int> toAdd = settingIds.Except(currentSettingIds).ToList();
				// Settings that currently have the app but won't after this save.
				List<int> toRemove = currentSettingIds.Except(settingIds).ToList();

				_taskManager.Write($"Device Settings to add: {JsonConvert.SerializeObject(toAdd)}.");
				_taskManager.Write($"Device Settings to remove: {JsonConvert.SerializeObject(toRemove)}.");

				// Add the app to each newly-selected setting, preserving that setting's existing app list.
				foreach (int settingId in toAdd)
				{
					_taskManager.Write($"Adding intune app {intuneAppId} to Device Setting {settingId}.");
					List<IntuneAppOrg> settingApps = await GetOrgIntuneAppsByDeviceSettingId(orgItemId, settingId);
					List<int> appIds = settingApps.Select(a => a.Id).ToList();
					if (!appIds.Contains(orgApp.Id))
					{
						appIds.Add(orgApp.Id);
					}
					await SetIntuneAppsToDeviceSetting(orgItemId, settingId, appIds);
				}

				// Remove the app from each deselected setting, preserving that setting's other apps.
				foreach (int settingId in toRemove)
				{
					_taskManager.Write($"Removing intune app {intuneAppId} from Device Setting {settingId}.");
					List<IntuneAppOrg> settingApps = await GetOrgIntuneAppsByDeviceSettingId(orgItemId, settingId);
					List<int> appIds = settingApps.Select(a => a.Id).Where(id => id != orgApp.Id).ToList();
					await SetIntuneAppsToDeviceSetting(orgItemId, settingId, appIds);
				}
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
			finally
			{
				task?.Dispose();
			}
		}

		/// <summary>
		/// Saves the app's Device Setting assignments, reconciles the app's memberships in Microsoft 365
		/// and then syncs the organization's Intune apps. Failures of the reconcile and sync steps are
		/// logged as warnings and do not undo the local save.
		/// </summary>
		public async Task SaveIntuneAppDeviceSettings(int? orgItemId, int intuneAppId, List<int> settingIds)
		{
			RunningBackgroundTask task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(SaveIntuneAppDeviceSettings), intuneAppId);

			try
			{
				// 1. Persist the new Device Setting assignments.
				await SetIntuneAppDeviceSettingIds(orgItemId, intuneAppId, settingIds);

				// 2. Reconcile the app's Device Setting memberships in Microsoft 365.
				try
				{
					await ReconcileIntuneAppDeviceSettingMemberships(intuneAppId);
				}
				catch (Exception reconcileEx)
				{
					_taskManager.WriteWarning($"SaveIntuneAppDeviceSettings: reconcile step failed for app {intuneAppId}: {reconcileEx.Message}");
				}

				// 3. Sync the organization's Intune apps; failures are logged only.
				if (orgItemId.HasValue && orgItemId.Value > 0)
				{
					try
					{
						await SyncIntuneApps(orgItemId, skipNotChangedApps: true);
					}
			        catch (Exception syncEx)
			        {
				        _taskManager.WriteWarning($"SaveIntuneAppDeviceSettings: sync step failed for org {orgItemId}: {syncEx.Message}");
			        }
				}
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
			finally
			{
				task?.Dispose();
			}
		}

		/// <summary>
		/// Saves the Intune app list of a Device Setting, reconciles the setting's memberships in
		/// Microsoft 365 and then syncs the organization's Intune apps. Failures of the reconcile and
		/// sync steps are logged as warnings and do not undo the local save.
		/// </summary>
		public async Task SaveIntuneAppsForDeviceSetting(int? orgItemId, int settingId, List<int> appIds)
		{
			RunningBackgroundTask task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(SaveIntuneAppsForDeviceSetting), settingId);

			try
			{
				// 1. Persist the new Intune Apps assignment for this Device Setting.
				await SetIntuneAppsToDeviceSetting(orgItemId, settingId, appIds);

				// 2. Mirror the change to Microsoft 365.
				try
				{
					await ReconcileDeviceSettingIntuneAppMemberships(settingId);
				}
				catch (Exception reconcileEx)
				{
					_taskManager.WriteWarning($"SaveIntuneAppsForDeviceSetting: reconcile step failed for Device Setting {settingId}: {reconcileEx.Message}");
				}

				// 3. Sync the organization's Intune apps; failures are logged only.
				if (orgItemId.HasValue && orgItemId.Value > 0)
				{
					try
					{
						await SyncIntuneApps(orgItemId, skipNotChangedApps: true);
					}
					catch (Exception syncEx)
					{
						_taskManager.WriteWarning($"SaveIntuneAppsForDeviceSetting: sync step failed for org {orgItemId}: {syncEx.Message}");
					}
				}
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
			finally
			{
				task?.Dispose();
			}
		}

		/// <summary>
		/// Mirrors a Device Setting&rsquo;s Intune App assignments onto Microsoft 365.
		/// </summary>
		public async Task ReconcileDeviceSettingIntuneAppMemberships(int settingId)
		{
			using RunningBackgroundTask task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(ReconcileDeviceSettingIntuneAppMemberships), settingId);

			try
			{
				EnterpriseServerContext db = _dbContextFactory.Create();
				int? orgItemId;
				try
				{
					orgItemId = await db.IntuneAppsOrgs
						.AsNoTracking()
						.Where(a => a.DeviceSetting.Any(s => s.Id == settingId))
						.Select(a => (int?)a.OrgItemId)
						.FirstOrDefaultAsync();
				}
				finally
				{
					await db.DisposeAsync();
				}

				if (!orgItemId.HasValue)
				{
					_taskManager.Write($"ReconcileDeviceSettingIntuneAppMemberships: Device Setting {settingId} has no Intune app associations — nothing to reconcile.");
					return;
				}

				MicrosoftOnlineServicesProxy mos = GetIntuneMosProxy(out OrganizationO365Settings settings, orgItemId.Value);
				if (mos == null)
				{
					_taskManager.Write($"ReconcileDeviceSettingIntuneAppMemberships: org {orgItemId.Value} has no Intune Mos proxy — skipping.");
					return;
				}

				await _intuneAppSyncMembershipsService.ReconcileDeviceSettingIntuneAppMembershipsAsync(
					settingId, settings, mos);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}

		/// <summary>
		/// Mirrors a single Intune App&rsquo;s Device Setting assignments onto Microsoft 365.
		/// </summary>
		public async Task ReconcileIntuneAppDeviceSettingMemberships(int intuneAppId)
		{
			using RunningBackgroundTask task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(ReconcileIntuneAppDeviceSettingMemberships), intuneAppId);

			try
			{
				EnterpriseServerContext db = _dbContextFactory.Create();
				int? orgItemId;
				try
				{
					orgItemId = await db.IntuneAppsOrgs
						.AsNoTracking()
						.Where(o => o.IntuneAppId == intuneAppId)
						.Select(o => (int?)o.OrgItemId)
						.FirstOrDefaultAsync();
				}
				finally
				{
					await db.DisposeAsync();
				}

				if (!orgItemId.HasValue)
				{
					_taskManager.WriteWarning($"ReconcileIntuneAppDeviceSettingMemberships: app {intuneAppId} has no org assignment.");
					return;
				}

				MicrosoftOnlineServicesProxy mos = GetIntuneMosProxy(out OrganizationO365Settings settings, orgItemId.Value);
				if (mos == null)
				{
					_taskManager.Write($"ReconcileIntuneAppDeviceSettingMemberships: org {orgItemId.Value} has no Intune Mos proxy — skipping.");
					return;
				}

				await _intuneAppSyncMembershipsService.ReconcileIntuneAppDeviceSettingMembershipsAsync(
					intuneAppId, settings, mos);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}

		/// <summary>
		/// Returns the Intune App membership statuses of a Device Setting, using the first
		/// organization of the setting that the current user has access to. Returns an empty
		/// list when there is no such organization or no Intune Mos proxy.
		/// </summary>
		public async Task<List<IntuneAppMembershipStatus>> GetDeviceSettingIntuneAppMembershipStatuses(int settingId)
		{
			try
			{
				EnterpriseServerContext db = _dbContextFactory.Create();
				int? orgItemId;

				try
				{
					List<int> orgItemIds = await db.IntuneAppsOrgs
						.AsNoTracking()
						.Where(a => a.DeviceSetting.Any(s => s.Id == settingId))
						.Select(a => a.OrgItemId)
						.ToListAsync();
					orgItemId = orgItemIds.Where(_securityContext.HasAccessToOrganization).Select(i => (int?)i).FirstOrDefault();
				}
				finally
				{
					await db.DisposeAsync();
				}

				if (!orgItemId.HasValue)
				{
					return new List<IntuneAppMembershipStatus>();
				}

				MicrosoftOnlineServicesProxy mos = GetIntuneMosProxy(out OrganizationO365Settings settings, orgItemId.Value);
				if (mos == null)
				{
					return new List<IntuneAppMembershipStatus>();
				}

				return await _intuneAppSyncMembershipsService.GetDeviceSettingIntuneAppMembershipStatusesAsync(
					settingId, settings, mos);
			}
			catch (Exception ex)
			{
				using (_taskManager.StartTask(MicrosoftOnlineServices, nameof(GetDeviceSettingIntuneAppMembershipStatuses), settingId))
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		/// <summary>
		/// Returns the Device Setting membership statuses of an Intune App. Returns an empty list
		/// when the app's organization can't be resolved or there is no Intune Mos proxy.
		/// </summary>
		public async Task<List<IntuneAppMembershipStatus>> GetIntuneAppDeviceSettingMembershipStatuses(int? orgItemId, int intuneAppId)
		{
			try
			{
				int? resolvedOrg = await ResolveIntuneAppOrgItemId(orgItemId, intuneAppId, nameof(GetIntuneAppDeviceSettingMembershipStatuses));
				if (!resolvedOrg.HasValue)
				{
					return new List<IntuneAppMembershipStatus>();
				}

				MicrosoftOnlineServicesProxy mos = GetIntuneMosProxy(out OrganizationO365Settings settings, resolvedOrg.Value);
				if (mos == null)
				{
					return new List<IntuneAppMembershipStatus>();
				}

				return await _intuneAppSyncMembershipsService.GetIntuneAppDeviceSettingMembershipStatusesAsync(
					intuneAppId, resolvedOrg.Value, settings, mos);
			}
			catch (Exception ex)
			{
				using (_taskManager.StartTask(MicrosoftOnlineServices, nameof(GetIntuneAppDeviceSettingMembershipStatuses), intuneAppId))
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public MicrosoftOnlineServicesProxy GetIntuneMosProxy(out OrganizationO365Settings oO365Settings, int orgItemId)
		{
			MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out oO365Settings, orgItemId);
			if (proxy != null && oO365Settings?.TenantId is not null)
			{
				proxy.Timeout = TimeSpan.FromHours(3);
				if (!_organizationController.Value.OrgHasOfferWithIntuneResourceGroup(orgItemId))
				{
					_taskManager.Write($"[{orgItemId}] The organization does not have a license for Intune.");
				}
				else
				{
					_taskManager.Write($"[{orgItemId}] The organization has a license for Intune.");
				}
				return proxy;
			}
			return null;
		}

		public bool IsIntuneAppLogoEnabled()
		{
			try
			{
				return !string.IsNullOrEmpty(GetBlobConnectionString());
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Uploads the PNG logo to Azure Blob Storage ("intuneapps" container / "IntuneAppLogos" directory)
		/// and stores the blob URL on the IntuneApp entity. Pass null/empty to clear the logo.
		/// </summary>
		public async Task<string> SetIntuneAppLogo(int orgItemId, int intuneAppId, byte[] logo)
		{
			using (_taskManager.StartTask(MicrosoftOnlineServices, nameof(SetIntuneAppLogo), intuneAppId))
			{
				try
				{
					string connectionString = GetBlobConnectionString();
					if (string.IsNullOrEmpty(connectionString))
					{
						throw new InvalidOperationException("Azure Blob Storage is not configured. Cannot upload Intune App logo.");
					}

					await using (EnterpriseServerContext db = _dbContextFactory.Create())
					{
						IntuneAppsEntity dbApp = await db.IntuneApps.FirstOrDefaultAsync(a => a.Id == intuneAppId);
						if (dbApp is null)
						{
							throw new InvalidOperationException($"Can't find IntuneApp with Id {intuneAppId}");
						}
						_securityContext.CheckOwnedRowAccess(dbApp.OrgItemId, "Access to the application is denied.");

						// The application must belong to the organization being modified.
						if (dbApp.OrgItemId.HasValue && dbApp.OrgItemId.Value != orgItemId)
						{
							throw new UnauthorizedAccessException("Access to the application is denied.");
						}

						BlobService blobService = new BlobService(connectionString, _taskManager);

						// Delete the existing blob if there is one.
						if (!string.IsNullOrEmpty(dbApp.LogoUrl))
						{
							_taskManager.Write($"Deleting old logo blob for app {intuneAppId}");
							blobService.DeleteFile(dbApp.LogoUrl);
						}

						if (logo is null || logo.Length == 0)
						{
							// Logo cleared
							_taskManager.Write($"Clearing logo for app {intuneAppId}");
							dbApp.LogoUrl = null;
						}
						else
						{
							Guid newFileName = Guid.NewGuid();
							_taskManager.Write($"Uploading logo for app {intuneAppId} ({logo.Length} bytes)");

							using (MemoryStream logoStream = new MemoryStream(logo))
							{
								string fileName = $"{dbApp.Name.RemoveSpecialCharacters()}_logo.png";
								string newFileUrl = blobService.UpLoadFile("intuneapps", logoStream, newFileName, fileName, "IntuneAppLogos", null);

								if (newFileUrl is null)
								{
									throw new InvalidOperationException("Failed to upload logo to blob storage");
								}

								dbApp.LogoUrl = newFileUrl;
							}
						}

						dbApp.LastUpdated = DateTimeOffset.Now;
						db.IntuneApps.Update(dbApp);
						await db.SaveChangesAsync();

						return dbApp.LogoUrl;
					}
				}
				catch (Exception ex)
				{
					throw _taskManager.WriteError(ex);
				}
			}
		}

		private string GetBlobConnectionString()
		{
			// Same connection string policy as Documentation uses
			int userId = _securityContext.User.EffectiveUserId;
			UserSettings properties = _userController.Value.GetUserSettings(userId, UserSettings.AZURE_BLOB_CONNECTION_POLICY);
			return properties?[UserSettings.DOCUMENTATION_AZURE_BLOB_CONNECTION];
		}

		#region Intune Compliance Agentless Profile Settings Methods
		public async Task SetIntuneComplianceAgentlessProfile(IntuneComplianceAgentlessProfile profile)
		{
			try
			{
				_taskManager.Write($"Start SetIntuneComplianceAgentlessProfile");

				_taskManager.Write($"Processing profile Id: {profile.Id}, Name: {profile.Name}");

				// Log the settings being saved
				_taskManager.Write($"Saved Settings: {JsonConvert.SerializeObject(profile.Settings)}");

				OrganizationO365Settings o365Settings;

				MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, profile.OrgItemId);

				Microsoft365Group group = await mos.GetMicrosoft365GroupAsync(o365Settings, profile.Name);
				if (group is null)
				{
					await CreateDeviceGroupAsync(profile.Name, mos, o365Settings);
				}

				await mos.SetIntuneComplianceProfileAsync(o365Settings, new IntuneComplianceProfile()
				{
					Name = profile.Name,
					Platform = profile.Platform,
					Settings = await GetProfileSettings(profile)
				});

				await mos.AssignIntuneComplianceProfileAsync(o365Settings, profile.Name, profile.Name);

			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
			_taskManager.Write("SetIntuneAgentlessDevicesProfileSettings Completed");
		}

        public async Task DeleteComplianceAgentlessProfile(int orgItemId, string profileName)
        {
            _taskManager.Write($"Start DeleteComplianceAgentlessProfile");

            Organization org = _organizationController.Value.GetOrganization(orgItemId);

            OrganizationO365Settings o365Settings;
            MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, org.Id);

            try
            {
                await mos.DeleteIntuneComplianceProfileAsync(o365Settings, profileName);
			}
			catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }

            _taskManager.Write($"DeleteComplianceAgentlessProfile Completed");
        }
        #endregion
    }
}
