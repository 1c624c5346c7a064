using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using System.Data;
using TalleRex.Base.Access;
using TalleRex.Providers.Base.Web;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Code.Common;
using SystemInfo = TalleRex.EnterpriseServer.Base.WindowsAgent.Infos.SystemInfo;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.Base.Defer;

using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	public partial class WindowsAgentController : IWindowsAgentController
	{
		/// <summary>
		/// Updates an existing Windows Autopilot profile with the given settings.
		/// </summary>
		/// <param name="windowsAutopilotTemplate">The autopilot profile to update.</param>
		public async Task UpdateWindowsAutopilotTemplate(WindowsAutopilotTemplate windowsAutopilotTemplate)
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", "UPDATE_WINDOWS_AUTOPILOT_TEMPLATE"))
			{
				_taskManager.WriteParameter("OrgItemId", windowsAutopilotTemplate.ItemId);
				_taskManager.WriteParameter("Id", windowsAutopilotTemplate.Id);

				try
				{
					CheckAccessToWindowsAutopilotTemplates(windowsAutopilotTemplate.ItemId);

					await using var db = _dbContextFactory.Create();

					// FirstAsync throws if the Id does not exist within the caller's ItemId scope.
					// A template owned by another organization is therefore not found here, and
					// the failure is logged below.
					var entity = await db.WindowsAutopilotTemplate.FirstAsync(o => o.Id == windowsAutopilotTemplate.Id
						&& (windowsAutopilotTemplate.ItemId.HasValue ? o.ItemId == windowsAutopilotTemplate.ItemId.Value : o.ItemId == null));

					// Ensure only one profile is marked as default per organization
					if (windowsAutopilotTemplate.IsDefaultForNewDeviceSettings && !entity.IsDefaultForNewDeviceSettings)
					{
						// The other defaults are cleared only when this template is becoming the
						// default. A template that was already the default leaves the others as
						// they are. The query uses the same ItemId scope as the lookup, so a null
						// ItemId touches only templates with no organization, not those of any
						// tenant.
						var otherDefaultProfiles = await db.WindowsAutopilotTemplate
							.Where(t => t.Id != windowsAutopilotTemplate.Id 
							         && t.IsDefaultForNewDeviceSettings
							         && (windowsAutopilotTemplate.ItemId.HasValue ? t.ItemId == windowsAutopilotTemplate.ItemId.Value : t.ItemId == null))
							.ToListAsync();

						foreach (var profile in otherDefaultProfiles)
						{
							profile.IsDefaultForNewDeviceSettings = false;
							_taskManager.Write($"Cleared default flag from template '{profile.Name}' (Id: {profile.Id})");
						}

						if (otherDefaultProfiles.Any())
						{
							db.UpdateRange(otherDefaultProfiles);
						}
					}

					// Copy the supplied property values
					entity.Name = windowsAutopilotTemplate.Name;
					entity.Description = windowsAutopilotTemplate.Description;
					entity.DeploymentMode = (int)windowsAutopilotTemplate.DeploymentMode;
					entity.AzureAdJoinType = (int)windowsAutopilotTemplate.AzureAdJoinType;
					entity.HybridAzureADJoinSkipConnectivityCheck = windowsAutopilotTemplate.HybridAzureADJoinSkipConnectivityCheck;
					entity.EulaHidden = windowsAutopilotTemplate.EulaHidden;
					entity.PrivacySettingsHidden = windowsAutopilotTemplate.PrivacySettingsHidden;
					entity.EscapeLinkHidden = windowsAutopilotTemplate.EscapeLinkHidden;
					entity.UserAccountType = (int)windowsAutopilotTemplate.UserAccountType;
					entity.PreprovisioningAllowed = windowsAutopilotTemplate.PreprovisioningAllowed;
					entity.Locale = windowsAutopilotTemplate.Locale;
					entity.KeyboardSelectionPageSkipped = windowsAutopilotTemplate.KeyboardSelectionPageSkipped;
					entity.DeviceNameTemplate = windowsAutopilotTemplate.DeviceNameTemplate;
					entity.ConvertAllTargetedDevicesToAutopilot = windowsAutopilotTemplate.ConvertAllTargetedDevicesToAutopilot;
					// This is set after the other defaults are cleared above, and all of it is
					// saved in one SaveChangesAsync, so the default flag moves as a single change.
					entity.IsDefaultForNewDeviceSettings = windowsAutopilotTemplate.IsDefaultForNewDeviceSettings;
					entity.UpdatedDate = DateTime.Now;

					db.Update(entity);

					await db.SaveChangesAsync();
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Removes the specified Windows autopilot Template from the database.
		/// </summary>
		/// <param name="orgItemId">The organization item identifier.</param>
		/// <param name="id">The Windows autopilot Template identifier.</param>
		/// <returns>True if deletion was successful; false if profile is in use.</returns>
		public async Task<bool> RemoveWindowsAutopilotTemplate(int? orgItemId, int id)
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", "REMOVE_WINDOWS_AUTOPILOT_TEMPLATE"))
			{
				try
				{
					CheckAccessToWindowsAutopilotTemplates(orgItemId);

					await using var db = _dbContextFactory.Create();

					var entity = await db.WindowsAutopilotTemplate.FirstOrDefaultAsync(o => o.Id == id
						&& (orgItemId.HasValue ? o.ItemId == orgItemId.Value : o.ItemId == null));

					if (entity == null)
					{
						throw new Exception($"Windows Autopilot template with ID {id} not found.");
					}

					// The Default template is the fallback for copy and the source for reset, so
					// removing it would break both.
					if (entity.Type == (int)WindowsAutopilotTemplateType.Default)
					{
						throw new Exception("Cannot delete the default Windows Autopilot template.");
					}

					// Usage is checked only for a tenant template, against that organization's
					// agent settings. An admin-level template (null orgItemId) is removed without
					// this check.
					if (orgItemId != null)
					{
						foreach (var windowsAgentProfile in GetWinAgentSettingsDataList(orgItemId))
						{
							var windowsAgentSettings = GetWinAgentSettings(windowsAgentProfile.Id);
							string? windowsAutopilotProfileIdString = windowsAgentSettings[WinAgentSettingsKey.WindowsAutopilotProfileId].StringValue?.Trim();
							// A setting that is not an integer refers to an external profile, not
							// a local template, so it can never block removal.
							if (!string.IsNullOrWhiteSpace(windowsAutopilotProfileIdString) && int.TryParse(windowsAutopilotProfileIdString, out int windowsAutopilotProfileId))
							{
								if (windowsAutopilotProfileId == id)
								{
									_taskManager.Write($"Cannot delete Windows Autopilot template '{entity.Name}' (Id: {id}) because it is currently in use by profile '{windowsAgentProfile.Name}' (Id: {windowsAgentProfile.Id})");
									return false;
								}
							}
						}
					}

					db.WindowsAutopilotTemplate.Remove(entity);
					await db.SaveChangesAsync();
					
					return true;
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Creates a copy of the specified Windows Autopilot Template with cleared name and description.
		/// If neither the template nor the default template is found, returns null.
		/// </summary>
		/// <param name="orgItemId">Organization item identifier (for tenant members); null for administrators.</param>
		/// <param name="id">WindowsAutopilotTemplate id to copy from.</param>
		/// <returns>A WindowsAutopilotTemplate with cleared name and description, or null if not found.</returns>
		public async Task<WindowsAutopilotTemplate?> CopyWindowsAutopilotTemplate(int? orgItemId, int id)
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", "COPY_WINDOWS_AUTOPILOT_TEMPLATE"))
			{
				_taskManager.WriteParameter("Id", id);

				try
				{
					CheckAccessToWindowsAutopilotTemplates(orgItemId);
					await using var db = _dbContextFactory.Create();

					IQueryable<WindowsAutopilotTemplateEntity> query = db.WindowsAutopilotTemplate
						.Where(o => o.Id == id);

					// Non-administrators may copy their own organization's templates or shared
					// ones with a null ItemId. Administrators may copy any template by Id.
					if (!_securityContext.IsAdministrator)
					{
						query = query.Where(o => o.ItemId == null || o.ItemId == orgItemId);
					}

					var entity = await query.FirstOrDefaultAsync();

					if (entity == null)
					{
						// fall back to default template
						entity = await db.WindowsAutopilotTemplate.FirstOrDefaultAsync(o => o.Type == (int)WindowsAutopilotTemplateType.Default);
					}

					if (entity == null)
					{
						return null;
					}

					var windowsAutopilotTemplate = entity.ToWindowsAutopilotTemplate();

					// clear name and description on copy
					windowsAutopilotTemplate.Name = string.Empty;
					windowsAutopilotTemplate.Description = string.Empty;
					// ensure this copy cannot be the default template by accident
					windowsAutopilotTemplate.Type = WindowsAutopilotTemplateType.Custom;

					return windowsAutopilotTemplate;
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Resets a Windows Autopilot Template to the default one.
		/// </summary>
		/// <param name="orgItemId">The organization item identifier.</param>
		/// <param name="id">The ID of the profile to reset.</param>
		public async Task ResetWindowsAutopilotTemplateToDefault(int? orgItemId, int id)
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", "COPY_WINDOWS_AUTOPILOT_TEMPLATE_TO_DEFAULT"))
			{
				_taskManager.WriteParameter("OrgItemId", orgItemId);
				_taskManager.WriteParameter("Id", id);

				try
				{
					CheckAccessToWindowsAutopilotTemplates(orgItemId);

					await using var db = _dbContextFactory.Create();

					var entity = await db.WindowsAutopilotTemplate.FirstAsync(o => o.Id == id
						&& (orgItemId.HasValue ? o.ItemId == orgItemId.Value : o.ItemId == null));

					// Name, Description, Type and the default-for-new-devices flag are not copied,
					// so a reset template keeps its identity and its default status.
					var defaultEntity = await db.WindowsAutopilotTemplate.FirstOrDefaultAsync(o => o.Type == (int)WindowsAutopilotTemplateType.Default)
						?? throw new Exception("Default Windows Autopilot Template not found");

					// Reset the template to the default template settings
					entity.DeploymentMode = defaultEntity.DeploymentMode;
					entity.AzureAdJoinType = defaultEntity.AzureAdJoinType;
					entity.HybridAzureADJoinSkipConnectivityCheck = defaultEntity.HybridAzureADJoinSkipConnectivityCheck;
					entity.EulaHidden = defaultEntity.EulaHidden;
					entity.PrivacySettingsHidden = defaultEntity.PrivacySettingsHidden;
					entity.EscapeLinkHidden = defaultEntity.EscapeLinkHidden;
					entity.UserAccountType = defaultEntity.UserAccountType;
					entity.PreprovisioningAllowed = defaultEntity.PreprovisioningAllowed;
					entity.Locale = defaultEntity.Locale;
					entity.KeyboardSelectionPageSkipped = defaultEntity.KeyboardSelectionPageSkipped;
					entity.DeviceNameTemplate = defaultEntity.DeviceNameTemplate;
					entity.ConvertAllTargetedDevicesToAutopilot = defaultEntity.ConvertAllTargetedDevicesToAutopilot;
					entity.UpdatedDate = DateTime.Now;
					db.Update(entity);

					await db.SaveChangesAsync();
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Gets the list of available locales for Windows Autopilot profiles.
		/// </summary>
		/// <returns>Collection of available locale list items.</returns>
		public async Task<IEnumerable<WindowsAutopilotTemplateLocaleListItem>> GetWindowsAutopilotTemplateLocaleList()
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", "GET_WINDOWS_AUTOPILOT_TEMPLATE_LOCALE_LIST"))
			{
				try
				{
					await using var db = _dbContextFactory.Create();

					var localeList = await db.WindowsAutopilotTemplateLocaleList
						.Select(item => item.ToWindowsAutopilotTemplateLocaleListItem())
						.ToListAsync();

					return localeList;
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Gets the name of the Windows Autopilot profile that is currently assigned to the device settings.
		/// For numeric profile IDs, looks up the local template.
		/// For other profile IDs, retrieves from Microsoft Intune via Microsoft Graph API.
		/// </summary>
		/// <param name="organizationId">The organization ID.</param>
		/// <param name="settings">The Windows Agent settings containing the Autopilot profile ID.</param>
		/// <returns>The name of the assigned Autopilot profile, or null if unable to retrieve it.</returns>
		public async Task<string?> GetAssignedWindowsAutopilotProfileNameToDeviceSettings(int organizationId, WinAgentSettings settings)
		{
			try
			{
				string? windowsAutopilotProfileId = settings[WinAgentSettingsKey.WindowsAutopilotProfileId].StringValue?.Trim();
				if (string.IsNullOrEmpty(windowsAutopilotProfileId))
				{
					return null;
				}

				// Try to parse as an integer (built-in template Id)
				if (int.TryParse(windowsAutopilotProfileId, out int profileTemplateId))
				{
					// Look up the local built-in template
					var template = await GetWindowsAutopilotTemplate(organizationId, profileTemplateId);
					if (template != null)
					{
						return template.Name;
					}
					// This falls through to return null rather than trying Graph.
					_taskManager.WriteWarning($"Autopilot template with ID {profileTemplateId} not found for organization {organizationId}");
				}
				else
				{
					// Retrieve Autopilot profiles from Intune via Microsoft Graph API by ID
					var microsoftOnlineServicesPackageService = _microsoftOnlineServicesController.Value;
					var profile = microsoftOnlineServicesPackageService.GetWindowsAutopilotProfileById(organizationId, windowsAutopilotProfileId);
					if (profile != null)
					{
						return profile.DisplayName;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, local or remote, is logged as a warning and gives null, so a
				// display lookup never throws to the caller.
				_taskManager.WriteWarning($"Failed to retrieve autopilot profile for organization {organizationId}: {ex.Message}");
			}
			return null;
		}

		private void CheckAccessToWindowsAutopilotTemplates(int? orgItemId)
		{
			// A null orgItemId means admin scope and needs admin rights. Any value is checked
			// against tenant access for that organization.
			if (orgItemId != null)
			{
				// tenant/tenant user - explicitly check tenant access
				_securityContext.CheckAccess(orgItemId.Value);
			}
			else
			{
				// admin - check admin access
				_securityContext.CheckAccessAdmin();
			}
		}
		
		/// <summary>
		/// Upserts the device connection alert state.
		/// </summary>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="disconnectedAt">Agent-supplied disconnect time.</param>
		public async Task UpsertDeviceConnectionAlertState(int deviceId, DateTime disconnectedAt)
		{
			await using var db = _dbContextFactory.Create();
			var entity = await db.DeviceConnectionAlertState.FirstOrDefaultAsync(x => x.DeviceId == deviceId);
			// No row yet: this is the device's first recorded outage, with no alert sent and no
			// reconnect.
			if (entity == null)
			{
				db.DeviceConnectionAlertState.Add(new DeviceConnectionAlertStateEntity { DeviceId = deviceId, DisconnectedAt = disconnectedAt });
			}
			else if (entity.ConnectedAt.HasValue && disconnectedAt > entity.ConnectedAt.Value)
			{
				entity.DisconnectedAt = disconnectedAt;
				entity.AlertSentAt = null;
				entity.ConnectedAt = null;
			}
			await db.SaveChangesAsync();
		}

		/// <summary>
		/// Marks an outage as closed. If an online alert is owed, records the connect time; otherwise removes the state row.
		/// </summary>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="connectedAt">Agent-supplied connect time.</param>
		/// <param name="onlineAlertWanted">Whether the admin requested online alerts.</param>
		public async Task CloseDeviceConnectionOutage(int deviceId, DateTime connectedAt, bool onlineAlertWanted)
		{
			await using var db = _dbContextFactory.Create();
			var entity = await db.DeviceConnectionAlertState.FirstOrDefaultAsync(x => x.DeviceId == deviceId);
			// Only an open outage is closed: a row whose ConnectedAt is already set, or a connect
			// time earlier than the recorded disconnect, leaves the state unchanged. A stale
			// reconnect report therefore cannot end a newer outage.
			if (entity != null && !entity.ConnectedAt.HasValue && connectedAt >= entity.DisconnectedAt)
			{
				// The row is kept with ConnectedAt set only when an offline alert went out and the
				// admin wants online alerts, so the device then shows up in
				// GetDevicesPendingOnlineAlert. Otherwise the outage leaves no trace and no online
				// alert is raised.
				if (entity.AlertSentAt.HasValue && onlineAlertWanted)
					entity.ConnectedAt = connectedAt;
				else
					db.DeviceConnectionAlertState.Remove(entity);
				await db.SaveChangesAsync();
			}
		}

		/// <summary>
		/// Deletes a device's outage tracking state once the device has reconnected.
		/// </summary>
		/// <param name="deviceId">The device identifier.</param>
		public async Task DeleteDeviceConnectionAlertState(int deviceId)
		{
			await using var db = _dbContextFactory.Create();
			// Only closed outages are deleted. A row whose ConnectedAt is still null is an outage
			// that is still open, and it survives this call.
			await db.DeviceConnectionAlertState.Where(x => x.DeviceId == deviceId && x.ConnectedAt != null).ExecuteDeleteAsync();
		}

		/// <summary>
		/// Gets all devices currently pending an online (reconnect) alert.
		/// </summary>
		/// <returns>List of pending-reconnect devices.</returns>
		public async Task<IReadOnlyList<DeviceConnectionAlertPending>> GetDevicesPendingOnlineAlert()
		{
			await using var db = _dbContextFactory.Create();
			// Rows with ConnectedAt set are closed outages whose online alert is still owed. The
			// inner join drops any state row whose device no longer exists.
			var pending = await db.DeviceConnectionAlertState
				.Where(state => state.ConnectedAt != null)
				.Join(db.Device, state => state.DeviceId, device => device.ID, (state, device) => new DeviceConnectionAlertPending
				{
					DeviceId = state.DeviceId,
					DisconnectedAt = state.DisconnectedAt,
					ConnectedAt = state.ConnectedAt,
					Name = device.Name,
					FriendlyName = device.FriendlyName
				})
				.ToListAsync();
			return pending;
		}

		/// <summary>
		/// Marks the connection alert state as sent (timestamp = now).
		/// </summary>
		/// <param name="deviceId">The device identifier.</param>
		public async Task MarkConnectionAlertSent(int deviceId)
		{
			await using var db = _dbContextFactory.Create();
			var entity = await db.DeviceConnectionAlertState.FirstOrDefaultAsync(x => x.DeviceId == deviceId);
			if (entity != null)
			{
				// This stamp guards the offline alert: once it is set, a repeated upsert for the
				// same outage does not reset it. CloseDeviceConnectionOutage also reads it to
				// decide whether an online alert is owed. No row means nothing is stamped.
				entity.AlertSentAt = DateTime.Now;
				await db.SaveChangesAsync();
			}
		}
	}
}
