/*
 * Manages Intune agentless device profiles and the links between devices and notification groups,
 * as one part of a larger controller class. A profile update first reads the stored owner
 * organization and checks access with a short-lived context. It then saves the profile row, pushes
 * settings to Microsoft Online Services and syncs the local setting rows, all on a second context.
 * Update and delete write any exception to the task log instead of rethrowing it. The notification
 * group methods check device access and query the device-to-group links, marking groups with
 * UserId 1 for separate handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Polly;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public async Task UpdateIntuneAgentlessDeviceProfile(IntuneAgentlessDeviceProfile profile)
        {
            // This context exists only for the ownership lookup and is disposed before any access
            // check runs, so the update below uses a fresh context.
            var dbContext = _dbContextFactory.Create();
            int? storedOrgItemId;

            try
            {
                storedOrgItemId = dbContext.IntuneAgentlessDeviceProfile
                    .Where(t => t.Id == profile.Id)
                    .Select(t => t.OrgItemId)
                    .FirstOrDefault();
            }
            finally
            {
                await dbContext.DisposeAsync();
            }

            // Runs before the caller's OrgItemId is trusted, so an existing profile is checked
            // against the organization stored in the database.
            _securityContext.CheckOwnedRowAccess(storedOrgItemId, "Access to the profile is denied.");

            if (storedOrgItemId.HasValue)
            {
                // The stored organization overrides the one sent in, so this call cannot move an
                // existing profile to another organization.
                profile.OrgItemId = storedOrgItemId.Value;
            }
            else
            {
                // With no stored owner, the caller must have access to the organization named in
                // the request.
                _securityContext.CheckAccess(profile.OrgItemId);
            }

            _taskManager.Write("UpdateIntuneAgentlessDeviceProfile started.");
            try
            {
                var db = _dbContextFactory.Create();
                try
                {
                    if (string.IsNullOrWhiteSpace(profile.Name))
                    {
                        profile.Name = GetProfileName(profile);
                    }

                    var existingProfile = db.IntuneAgentlessDeviceProfile.FirstOrDefault(t => t.Id == profile.Id);
                    // When no row has this Id, no profile row is created here, yet the remote
                    // settings and local setting rows below are still written.
                    if (existingProfile is not null)
                    {
                        _securityContext.CheckAccess(existingProfile.OrgItemId);
                        existingProfile.Name = profile.Name;
                        existingProfile.PlatformType = (int)profile.Platform;
                        existingProfile.OwnershipType = (int)profile.OwnershipType;
                        db.IntuneAgentlessDeviceProfile.Update(existingProfile);
                        await db.SaveChangesAsync();
                    }

                    // Runs after the profile row is saved, so a remote failure leaves the row
                    // updated but the local settings unsynced; the catch below only logs it.
                    await _microsoftOnlineServicesController.Value.SetIntuneAgentlessDevicesProfileSettings(profile);

                    await SetIntuneAgentlessDeviceProfileSettings(profile, db);
                }
                finally
                {
                    await db.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("UpdateIntuneAgentlessDeviceProfile completed.");
        }

        /// <summary>
        /// Makes the stored settings match profile.Settings by catalog id and saves them once at
        /// the end. For example, stored A and B with incoming A and C leaves A with the new value,
        /// adds C and removes B.
        /// </summary>
        private async Task SetIntuneAgentlessDeviceProfileSettings(IntuneAgentlessDeviceProfile profile, EnterpriseServerContext db)
        {
            foreach (var setting in profile.Settings)
            {
                var profileSetting = db.IntuneAgentlessDeviceProfileSetting.FirstOrDefault(s =>
                    s.DeviceProfileId == profile.Id && s.SettingsCatalogId == setting.SettingCatalogId);

                if (profileSetting != null)
                {
                    profileSetting.SettingValue = setting.Value;
                }
                else
                {
                    db.IntuneAgentlessDeviceProfileSetting.Add(new Data.Entity.Entities.IntuneAgentlessDeviceProfileSettingEntity()
                    {
                        DeviceProfileId = profile.Id,
                        SettingValue = setting.Value,
                        SettingsCatalogId = setting.SettingCatalogId
                    });
                }
            }

            // The first ToList loads this profile's rows from the database, and the filter then
            // runs in memory against the local Settings list. Rows added in the loop above are not
            // saved yet, so they are not in this result and cannot be removed.
            var forRemove = db.IntuneAgentlessDeviceProfileSetting.Where(s => s.DeviceProfileId == profile.Id).ToList()
                .Where(es => !profile.Settings.Any(s => s.SettingCatalogId == es.SettingsCatalogId)).ToList();

            db.IntuneAgentlessDeviceProfileSetting.RemoveRange(forRemove);
            await db.SaveChangesAsync();
        }

        /// <summary>
        /// An unknown profileId does nothing beyond writing the start and completion messages.
        /// </summary>
        public async Task DeleteIntuneAgentlessDeviceProfile(int profileId)
        {
            _taskManager.Write("DeleteIntuneAgentlessDeviceProfile started.");
            try
            {
                var db = _dbContextFactory.Create();
                try
                {
                    var profile = db.IntuneAgentlessDeviceProfile
                        .FirstOrDefault(t => t.Id == profileId);

                    if (profile is not null)
                    {
                        _securityContext.CheckAccess(profile.OrgItemId);
                        db.IntuneAgentlessDeviceProfile.Remove(profile);
                        await db.SaveChangesAsync();
                        // Runs after the local delete is saved, using the org id and name read
                        // from the removed entity. If the remote call fails, the row is already
                        // gone and the error is only logged.
                        await _microsoftOnlineServicesController.Value.DeleteAgentlessProfile(profile.OrgItemId, profile.Name);
                    }
                }
                finally
                {
                    await db.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("DeleteIntuneAgentlessDeviceProfile completed.");
        }

        private bool IsSettingDefinitionDeleted(IntuneConfigurationSettingDefinition settingDefinition)
        {
            // A definition counts as deleted purely from its CategoryMissingInList flag.
            return settingDefinition.CategoryMissingInList;
        }

        private bool IsSettingDefinitionDeprecated(IntuneConfigurationSettingDefinition settingDefinition)
        {
            // True only when the display name contains "(deprecated)" or "[deprecated]" in any
            // letter case; a null or empty name gives false.
            return !string.IsNullOrEmpty(settingDefinition.DisplayName)
                && (settingDefinition.DisplayName.Contains("(deprecated)", StringComparison.InvariantCultureIgnoreCase)
                    || settingDefinition.DisplayName.Contains("[deprecated]", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Builds organization-platform-ownership from the enum names. For example, with OrgItemId
        /// 7 and no organization name found, the result is "org-7-" followed by the platform and
        /// ownership names.
        /// </summary>
        private string GetProfileName(IntuneAgentlessDeviceProfile profile)
        {
            string organizationName = _organizationController.Value.GetOrganization(profile.OrgItemId)?.Name;
            if (string.IsNullOrWhiteSpace(organizationName))
            {
                organizationName = $"org-{profile.OrgItemId}";
            }
            return $"{organizationName}-{profile.Platform}-{profile.OwnershipType}";
        }

        /// <summary>
        /// Keeps settings whose Technologies is empty or not exactly equal to a skipped value, and
        /// whose Visibility is empty or not equal to VisibilityToSkip. The whole string is
        /// compared, not a part of it.
        /// </summary>
        private IQueryable<Data.Entity.Entities.IntuneSettingsCatalogEntity> FilterSettings(IQueryable<Data.Entity.Entities.IntuneSettingsCatalogEntity> settings)
        {
            settings = settings.Where(s => string.IsNullOrEmpty(s.Technologies) || !TechnologiesToSkip.Any(t => s.Technologies.Equals(t)));
            settings = settings.Where(s => string.IsNullOrEmpty(s.Visibility) || !s.Visibility.Equals(VisibilityToSkip));

            return settings;
        }

        /// <summary>
        /// Returns the ids of every group linked to the device, or an empty array when there are
        /// none.
        /// </summary>
        public async Task<int[]> GetDeviceNotificationGroups(int deviceId)
        {
            _securityContext.CheckDeviceAccess(deviceId);

            var dbContext = _dbContextFactory.Create();

            try
            {
                return await dbContext.Device
                    .Where(s => s.ID == deviceId)
                    .SelectMany(s => s.NotificationGroup.Select(ng => ng.Id))
                    .ToArrayAsync();
            }
            finally
            {
                await dbContext.DisposeAsync();
            }
        }

        public async Task<NotificationGroupInfo[]> GetDeviceLinkedGlobalNotificationGroups(int deviceId)
        {
            _securityContext.CheckDeviceAccess(deviceId);

            var dbContext = _dbContextFactory.Create();

            try
            {
                // Keeps only linked groups with UserId 1, sorted by name and projected to
                // NotificationGroupInfo.
                return await dbContext.Device
                    .Where(d => d.ID == deviceId)
                    .SelectMany(d => d.NotificationGroup)
                    .Where(g => g.UserId == 1)
                    .OrderBy(g => g.Name)
                    .Select(g => new NotificationGroupInfo
                    {
                        Id = g.Id,
                        Name = g.Name,
                        Description = g.Description,
                        UserId = g.UserId
                    })
                    .ToArrayAsync();
            }
            finally
            {
                await dbContext.DisposeAsync();
            }
        }

        /// <summary>
        /// Has no access check and uses the caller's context, so the caller must check device
        /// access and owns the context's disposal.
        /// </summary>
        private static Task<List<int>> GetLinkedGlobalGroupIds(EnterpriseServerContext dbContext, int deviceId)
        {
            return dbContext.Device
                .Where(d => d.ID == deviceId)
                .SelectMany(d => d.NotificationGroup)
                .Where(g => g.UserId == 1)
                .Select(g => g.Id)
                .ToListAsync();
        }

        public async Task DeleteDeviceNotificationGroupConnection(int deviceId, int notificationGroupId)
        {
            var dbContext = _dbContextFactory.Create();

            try
            {
                // The returned groups are checked below so that non-administrators cannot remove
                // links to groups with UserId 1.
                var notificationGroups = await CheckDeviceNotificationGroupsAccess(dbContext, deviceId, [notificationGroupId]);

                if (!_securityContext.IsAdministrator)
                {
                    if (notificationGroups.Any(g => g.UserId == 1))
                    {
                        throw new UnauthorizedAccessException("Access to the notification group is denied.");
                    }
                }

                // Include loads the linked groups so that removing one from the collection is
                // tracked; FirstAsync throws if the device does not exist.
                var device = await dbContext.Device
                .Include(s => s.NotificationGroup)
                .FirstAsync(s => s.ID == deviceId);

                var notificationGroup = device.NotificationGroup.FirstOrDefault(ng => ng.Id == notificationGroupId);

                // When the group is not linked to this device, nothing is changed or saved.
                if (notificationGroup != null)
                {
                    device.NotificationGroup.Remove(notificationGroup);
                    await dbContext.SaveChangesAsync();
                }
            }
            finally
            {
                await dbContext.DisposeAsync();
            }
        }
    }
}
