/*
 * Reads and writes the Intune compliance setting catalog, device compliance profiles and agentless
 * compliance profiles, opening a new database context from _dbContextFactory for each call. Each
 * public method writes a start line to _taskManager, catches any exception, logs it with
 * WriteError and then falls back to a default result (an empty array, null, 0 or the profile's
 * current Id) instead of rethrowing. Both save paths follow the same order: create or rename the
 * profile row, delete all its stored setting rows, then insert the incoming settings so the stored
 * set matches the request. Agentless profiles also carry an OrgItemId that is checked through
 * _securityContext. After local changes are saved, an agentless profile is pushed to, or removed
 * from, the Microsoft online services controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {

        /// <summary>
        /// Maps every catalog row to the shared model, casting the stored integer Platform to
        /// IntuneSettingsPlatformType. On success the method returns from inside the try, so the
        /// completed line is written only after a failure, and callers then get an empty array
        /// rather than an exception.
        /// </summary>
        public async Task<IntuneComplianceSetting[]> GetIntuneComplianceSettings()
        {
            _taskManager.Write("GetIntuneComplianceSettings started.");

            try
            {
                await using var db = _dbContextFactory.Create();

                // Loads the whole table with no filter, so the projection below runs in memory on
                // this array.
                var data = await db.IntuneComplianceSetting.ToArrayAsync();

                return data.Select(s => new IntuneComplianceSetting
                {
                    AvailableValues = s.AvailableValues,
                    Category = s.Category,
                    ControlType = s.ControlType,
                    DisplayName = s.DisplayName,
                    Id = s.Id,
                    Name = s.Name,
                    Platform = (IntuneSettingsPlatformType)s.Platform,
                    DependsOnSetting = s.DependsOnSetting,
                    DependsOnValue = s.DependsOnValue
                }).ToArray();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("GetIntuneComplianceSettings completed.");
            return Array.Empty<IntuneComplianceSetting>();
        }

        /// <summary>
        /// Removes a device profile row by Id. An unknown Id does nothing, and any exception is
        /// logged and not rethrown, so the caller gets the same result for a deleted, missing or
        /// failed delete.
        /// </summary>
        public async Task DeleteIntuneComplianceTemplate(int templateId)
        {
            _taskManager.Write("DeleteIntuneComplianceTemplate started.");
            try
            {
                await using var db = _dbContextFactory.Create();

                var data = db.IntuneComplianceProfile.FirstOrDefault(t => t.Id == templateId);

                if (data != null)
                {
                    db.IntuneComplianceProfile.Remove(data);
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("DeleteIntuneComplianceTemplate completed.");
        }

        public async Task DeleteIntuneComplianceAgentlessProfile(int profileId)
        {
            _taskManager.Write("DeleteIntuneComplianceAgentlessProfile started.");
            try
            {
                await using var db = _dbContextFactory.Create();

                var profile = db.IntuneComplianceAgentlessProfile.FirstOrDefault(t => t.Id == profileId);

                if (profile != null)
                {
                    // The access check runs before anything is removed. Whatever it raises is
                    // caught and logged below, and then neither the row nor the remote profile is
                    // touched.
                    _securityContext.CheckAccess(profile.OrgItemId);

                    db.IntuneComplianceAgentlessProfile.Remove(profile);
                    await db.SaveChangesAsync();
                    // The remote delete is keyed by organization and profile name, not by Id, and
                    // runs after the local save. If it throws, the local row is already gone and
                    // the error is only logged.
                    await _microsoftOnlineServicesController.Value.DeleteComplianceAgentlessProfile(profile.OrgItemId, profile.Name);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("DeleteIntuneComplianceAgentlessProfile completed.");
        }

        /// <summary>
        /// Returns null both for an unknown Id and when loading fails.
        /// </summary>
        public async Task<IntuneComplianceDevicesProfile?> GetIntuneComplianceProfile(int templateId)
        {
            _taskManager.Write("GetIntuneComplianceProfile started.");
            try
            {
                await using var db = _dbContextFactory.Create();
                // Include and ThenInclude load the setting links and their Setting entities in one
                // query. Only the link fields are copied into the result, and ProfileId is taken
                // from the argument.
                var data = db.IntuneComplianceProfile.Include(t => t.IntuneComplianceProfileSettings)
                                                     .ThenInclude(s => s.Setting)
                                                     .FirstOrDefault(t => t.Id == templateId);

                if (data != null)
                {
                    var result = new IntuneComplianceDevicesProfile()
                    {
                        Id = data.Id,
                        Name = data.Name,
                        Platform = (IntuneComplianceProfilePlatform)data.Platform,
                        Settings = data.IntuneComplianceProfileSettings.Select(s => new IntuneComplianceProfileSettingItem
                        {
                            Id = s.Id,
                            SettingId = s.SettingId,
                            SettingValue = s.SettingValue,
                            ProfileId = templateId
                        }).ToArray()
                    };

                    // Returning here skips the completed log line, which is written only on the
                    // null paths.
                    return result;
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("GetIntuneComplianceProfile completed.");
            return null;
        }

        /// <summary>
        /// Follows the same shape as GetIntuneComplianceProfile, plus an organization access check
        /// on the stored OrgItemId before any data is returned.
        /// </summary>
        public async Task<IntuneComplianceAgentlessProfile?> GetIntuneComplianceAgentlessProfile(int profileId)
        {
            _taskManager.Write("GetIntuneComplianceAgentlessProfile started.");
            try
            {
                await using var db = _dbContextFactory.Create();
                var data = db.IntuneComplianceAgentlessProfile.Include(t => t.IntuneComplianceAgentlessProfileSettings)
                                                              .ThenInclude(s => s.Setting)
                                                              .FirstOrDefault(t => t.Id == profileId);

                if (data != null)
                {
                    // The check uses the OrgItemId read from the database, not any value from the
                    // caller. Whatever it raises is logged below, and the method then returns
                    // null.
                    _securityContext.CheckAccess(data.OrgItemId);

                    var result = new IntuneComplianceAgentlessProfile()
                    {
                        Id = data.Id,
                        Name = data.Name,
                        Platform = (IntuneComplianceProfilePlatform)data.Platform,
                        Settings = data.IntuneComplianceAgentlessProfileSettings.Select(s => new IntuneComplianceProfileSettingItem
                        {
                            Id = s.Id,
                            SettingId = s.SettingId,
                            SettingValue = s.SettingValue,
                            ProfileId = profileId
                        }).ToArray()
                    };

                    return result;
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("GetIntuneComplianceAgentlessProfile completed.");
            return null;
        }

        /// <summary>
        /// Writes its own start line and then delegates. The inner method catches its own errors,
        /// so this catch sees only failures that escape it.
        /// </summary>
        public async Task<int> SetIntuneComplianceDevicesProfile(IntuneComplianceDevicesProfile profile)
        {
            _taskManager.Write("SetIntuneComplianceProfile started.");

            try
            {
                return await SetIntuneComplianceProfile(profile);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            // Returns 0 when the inner call failed.
            return 0;
        }

        /// <summary>
        /// Upserts a device profile. An Id of 0 inserts a new row and writes the generated key back
        /// into profile.Id. Any other Id renames the existing row; if no row has that Id, the
        /// rename is skipped but settings are still replaced under that Id.
        /// </summary>
        public async Task<int> SetIntuneComplianceProfile(IntuneComplianceDevicesProfile profile)
        {
            _taskManager.Write("SetIntuneComplianceProfile started.");

            try
            {
                await using var db = _dbContextFactory.Create();

                if (profile.Id == 0)
                {
                    var data = await CreateProfile(profile, db);
                    // The settings written below use profile.Id, so this assignment must come
                    // first. If a later step fails, the method still returns the new Id.
                    profile.Id = data.Id;
                }
                else
                {
                    var data = await db.IntuneComplianceProfile.FindAsync(profile.Id);
                    if (data != null)
                    {
                        data.Name = profile.Name;
                        await db.SaveChangesAsync();
                    }
                }

                // Existing links are deleted and saved before the new ones are added, so an empty
                // Settings collection leaves the profile with no settings. Example: stored
                // settings A and B with a request of B and C deletes the rows for A and B, then
                // inserts B and C as new rows.
                var existSettings = db.IntuneComplianceProfileSettings.Where(s => s.ProfileId == profile.Id)
                                                                      .ToList();
                db.IntuneComplianceProfileSettings.RemoveRange(existSettings);
                await db.SaveChangesAsync();

                foreach (var setting in profile.Settings)
                {
                    // The incoming item Id and ProfileId are not used; each setting gets a fresh
                    // row tied to profile.Id.
                    db.IntuneComplianceProfileSettings.Add(new IntuneComplianceProfileSettingsEntity
                    {
                        ProfileId = profile.Id,
                        SettingValue = setting.SettingValue,
                        SettingId = setting.SettingId
                    });
                }

                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("SetIntuneComplianceProfile completed.");

            // Returns the Id even when a step above failed, so a nonzero result does not show that
            // the settings were saved.
            return profile.Id;
        }

        /// <summary>
        /// Checks the caller's rights before any write. A new profile is checked against the
        /// OrgItemId it names, and an existing one against the organization already stored for it.
        /// These checks sit outside the try below, so whatever they raise reaches the caller rather
        /// than being logged.
        /// </summary>
        public async Task<int> SetIntuneComplianceAgentlessProfile(IntuneComplianceAgentlessProfile profile)
        {
            if (profile.Id == 0)
            {
                _securityContext.CheckAccess(profile.OrgItemId);
            }
            else
            {
                // Re-fetch the existing row's OrgItemId from the database rather than trusting the body.
                // A non-admin caller may otherwise rewrite a profile owned by another organization.
                int? storedOrgItemId;
                await using (var contextCheck = _dbContextFactory.Create())
                {
                    // Projecting to int? makes FirstOrDefault return null for a missing row
                    // instead of 0. This separates a missing profile from one whose OrgItemId is
                    // 0.
                    storedOrgItemId = contextCheck.IntuneComplianceAgentlessProfile
                        .Where(t => t.Id == profile.Id)
                        .Select(t => (int?)t.OrgItemId)
                        .FirstOrDefault();
                }

                _securityContext.CheckOwnedRowAccess(storedOrgItemId, "Access to the profile is denied.");

                // Using the stored value keeps the profile in its organization, because the
                // create, the generated name and the remote push below all read this OrgItemId.
                // When no row matched, the OrgItemId from the request is checked instead.
                if (storedOrgItemId.HasValue)
                {
                    profile.OrgItemId = storedOrgItemId.Value;
                }
                else
                {
                    _securityContext.CheckAccess(profile.OrgItemId);
                }
            }

            _taskManager.Write("IntuneComplianceAgentlessProfile started.");

            try
            {
                // An empty name is built from the organization, platform and ownership. For
                // example, an organization named Sales gives "Sales-" followed by the Platform and
                // Ownership values. If the organization is not found, the name stays empty.
                if (string.IsNullOrEmpty(profile.Name))
                {
                    profile.Name = GetComplianceProfileName(profile);
                }

                await using var db = _dbContextFactory.Create();

                // Uses the same create-or-rename and replace-all settings order as
                // SetIntuneComplianceProfile, but on the agentless tables.
                if (profile.Id == 0)
                {
                    var data = await CreateProfile(profile, db);
                    profile.Id = data.Id;
                }
                else
                {
                    var data = await db.IntuneComplianceAgentlessProfile.FindAsync(profile.Id);
                    if (data != null)
                    {
                        data.Name = profile.Name;
                        await db.SaveChangesAsync();
                    }
                }

                var existSettings = db.IntuneComplianceAgentlessProfileSettings.Where(s => s.ProfileId == profile.Id)
                                                                      .ToList();
                db.IntuneComplianceAgentlessProfileSettings.RemoveRange(existSettings);
                await db.SaveChangesAsync();

                foreach (var setting in profile.Settings)
                {
                    db.IntuneComplianceAgentlessProfileSettings.Add(new IntuneComplianceAgentlessProfileSettingsEntity
                    {
                        ProfileId = profile.Id,
                        SettingValue = setting.SettingValue,
                        SettingId = setting.SettingId
                    });
                }

                await db.SaveChangesAsync();
                // The remote update runs only after every local save succeeds. It is passed the
                // updated profile, with its new Id, resolved OrgItemId and generated name. If it
                // throws, the local changes stay and the error is only logged.
                await _microsoftOnlineServicesController.Value.SetIntuneComplianceAgentlessProfile(profile);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("IntuneComplianceAgentlessProfile completed.");

            return profile.Id;
        }

        /// <summary>
        /// Inserts and saves at once so the database assigns the key, which the caller copies into
        /// profile.Id. Settings are not written here.
        /// </summary>
        private async Task<IntuneComplianceProfileEntity> CreateProfile(IntuneComplianceDevicesProfile profile, EnterpriseServerContext db)
        {
            var newProfile = new IntuneComplianceProfileEntity
            {
                Name = profile.Name,
                Platform = (int)profile.Platform
            };

            db.IntuneComplianceProfile.Add(newProfile);
            await db.SaveChangesAsync();

            return newProfile;
        }

        /// <summary>
        /// Agentless version of the same insert; it also stores OrgItemId, which later reads,
        /// updates and deletes use for their access checks.
        /// </summary>
        private async Task<IntuneComplianceAgentlessProfileEntity> CreateProfile(IntuneComplianceAgentlessProfile profile, EnterpriseServerContext db)
        {
            var newProfile = new IntuneComplianceAgentlessProfileEntity
            {
                Name = profile.Name,
                Platform = (int)profile.Platform,
                OrgItemId = profile.OrgItemId
            };

            db.IntuneComplianceAgentlessProfile.Add(newProfile);
            await db.SaveChangesAsync();

            return newProfile;
        }

        /// <summary>
        /// Returns an empty string when the organization lookup gives null. Both enum values are
        /// rendered with their ToString text through interpolation.
        /// </summary>
        private string GetComplianceProfileName(IntuneComplianceAgentlessProfile profile)
        {
            var org = _organizationController.Value.GetOrganization(profile.OrgItemId);

            if (org != null)
            {
                return $"{org.Name}-{profile.Platform}-{profile.Ownership}";
            }

            return string.Empty;
        }
    }
}
