/*
 * Keeps the application catalog in step with what a Windows agent reports, and edits single
 * settings of an agentless Intune compliance profile. PropagateApplications inserts unseen name,
 * vendor and version triples, links missing settings keys, and saves once at the end.
 * SetAgentlessComplianceSettings applies the requested changes to the profile's current values,
 * writes the whole profile back only when something differs, then reads it again to confirm what
 * was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        private async Task PropagateApplications(DeviceInfo_App[] applications, EnterpriseServerContext dbContext, Dictionary<string, int> settingsKeysLookup)
        {
            // Names are uppercased and de-duplicated only to narrow the database query; the full
            // match on name, vendor and version happens in memory below.
            var appNames = applications
                .Select(a => a.Name)
                .Where(n => !string.IsNullOrEmpty(n))
                .Select(n => n.ToUpper())
                .Distinct()
                .ToList();

            var existingApps = await dbContext.Applications
                .Where(a => appNames.Contains(a.Name))
                .ToListAsync();

            // An input application counts as known when name, vendor and version all match,
            // ignoring case. New entities are appended to existingApps, so a triple reported twice
            // in one array is inserted only once.
            foreach (var application in applications.Where(a => !existingApps.Any(e => e.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase) && e.Vendor.Equals(a.Vendor, StringComparison.OrdinalIgnoreCase) && e.Version.Equals(a.Version, StringComparison.OrdinalIgnoreCase))))
            {
                // A null key is looked up as an empty string, so a keyless or unknown key leaves
                // WinAgentSettingsKeyId null.
                var entity = new ApplicationsEntity
                {
                    Name = application.Name,
                    Vendor = application.Vendor,
                    Version = application.Version,
                    WinAgentSettingsKeyId = settingsKeysLookup.TryGetValue(application.WinAgentSettingsKey ?? "", out var keyId) ? keyId : null
                };
                dbContext.Applications.Add(entity);
                existingApps.Add(entity);
            }

            foreach (var application in applications.Where(a => !string.IsNullOrEmpty(a.WinAgentSettingsKey)))
            {
                // Only rows that still have no key are changed, so an existing link is never
                // overwritten; if the lookup misses, the value stays null.
                var app = existingApps.FirstOrDefault(d => d.WinAgentSettingsKeyId == null && d.Name.Equals(application.Name, StringComparison.OrdinalIgnoreCase) && d.Vendor.Equals(application.Vendor, StringComparison.OrdinalIgnoreCase) && d.Version.Equals(application.Version, StringComparison.OrdinalIgnoreCase));
                if (app != null)
                {
                    app.WinAgentSettingsKeyId = settingsKeysLookup.TryGetValue(application.WinAgentSettingsKey, out var id) ? id : null;
                }
            }

            // One save covers both the inserts and the keys filled in by the second loop.
            await dbContext.SaveChangesAsync();
        }

        public async Task<ProfileSettingsEditResult> SetAgentlessComplianceSettings(int profileId, IntuneSettingValueChange[] changes)
        {
            IntuneProfileSettingEdits.EnsureSomething(changes, hasName: false);

            var profile = await GetIntuneComplianceAgentlessProfile(profileId)
                ?? throw IntuneProfileSettingEdits.NotFound("agentless compliance profile", profileId);

            int orgItemId;
            int ownership;
            // Org item and ownership come from a separate context read; First throws if the row is
            // gone after the profile was loaded.
            await using (var dbContext = _dbContextFactory.Create())
            {
                var row = dbContext.IntuneComplianceAgentlessProfile
                    .Where(p => p.Id == profileId)
                    .Select(p => new
                    {
                        p.OrgItemId,
                        p.Ownership
                    })
                    .First();
                orgItemId = row.OrgItemId;
                ownership = row.Ownership;
            }

            var before = ValuesOf(profile.Settings);
            // Definitions are loaded for both the current and the requested setting ids, so
            // known[id] in the Apply callback can resolve either kind.
            var known = await LoadComplianceSettings(before.Keys.Concat(changes.Select(c => c.SettingId)));
            var (after, notApplied) = IntuneProfileSettingEdits.Apply(before, changes, id => known[id].DeviceProperty);
            var changed = IntuneProfileSettingEdits.Differences(before, after);

            // With no differences nothing is written, and only the changes that were not applied
            // are reported.
            if (changed.Length == 0)
            {
                return new ProfileSettingsEditResult
                {
                    Id = profileId,
                    NotApplied = notApplied.ToArray()
                };
            }

            // The whole profile is written back: name, platform, org item and ownership stay as
            // they were, and the settings are replaced by the merged values.
            await SetIntuneComplianceAgentlessProfile(new IntuneComplianceAgentlessProfile
            {
                Id = profileId,
                Name = profile.Name,
                Platform = profile.Platform,
                OrgItemId = orgItemId,
                Ownership = (IntuneDeviceOwnershipType)ownership,
                Settings = ToComplianceSettings(after)
            });

            var afterProfile = await GetIntuneComplianceAgentlessProfile(profileId);
            // The re-read settings are checked against the intended ones; a profile that has
            // vanished is passed as null.
            IntuneProfileSettingEdits.EnsureSaved(after, afterProfile is null ? null : ValuesOf(afterProfile.Settings), "agentless compliance profile");

            return new ProfileSettingsEditResult
            {
                Id = profileId,
                Changed = changed.Select(id => $"setting {id}").ToArray(),
                NotApplied = notApplied.ToArray(),
                Notes = [$"Pushed to the organization's tenant as the Intune compliance policy '{profile.Name}'; a push error is in the Audit Log."]
            };
        }
    }
}
