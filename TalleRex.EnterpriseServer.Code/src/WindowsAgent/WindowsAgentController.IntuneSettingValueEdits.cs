/*
 * Lets callers edit or create Intune device templates, agentless device profiles and compliance
 * templates by sending setting id/value pairs instead of whole objects. An update reads the stored
 * object and turns its settings into an id-to-value dictionary. It loads catalog or compliance
 * rows for both the stored and the requested ids, then hands the pairs to
 * IntuneProfileSettingEdits.Apply with a callback that returns a refusal reason or null. It writes
 * only when Differences, a rename or a flag change finds something, then reads the object back and
 * passes the saved values to EnsureSaved. A create instead rejects the whole call if any pair is
 * refused.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base;
using TalleRex.Base.MvcWebApi;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    /// <summary>
    /// Windows agent management (agents, mappings, messages). 
    /// </summary>
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Bulk update (or rename, or flip the baseline flag of) an Intune device template
        /// in one call. A pair that names no catalog entry of the template's platform is
        /// refused and listed in NotApplied.
        /// </summary>
        public async Task<ProfileSettingsEditResult> UpdateIntuneDeviceTemplateSettingValues(int templateId,
            IntuneSettingValueChange[] changes, string? name, bool? baselinePolicy)
        {
            // The second argument tells EnsureSomething whether a rename or baseline change counts
            // as work even without setting pairs, which is why changes is null-guarded below.
            IntuneProfileSettingEdits.EnsureSomething(changes, !string.IsNullOrWhiteSpace(name) || baselinePolicy.HasValue);
            var template = await GetIntuneDeviceTemplate(templateId) ?? 
                           throw IntuneProfileSettingEdits.NotFound("Intune device template", templateId);
            // before holds the stored values keyed by setting id; it is both Apply's starting
            // point and the baseline that Differences compares against.
            var before = ValuesOf(template.Settings);
            // Stored ids are loaded along with requested ones because ToTemplateSettings later
            // gets the full merged values together with this catalog, not just the changed ids.
            var catalog = await LoadCatalog(before.Keys.Concat(changes?.Select(c => c.SettingId) 
                                          ?? Array.Empty<int>()));
            // The lambda is the per-id check: a non-null string from WhyNotCatalogSetting becomes
            // the refusal reason, and refused pairs come back in refused instead of throwing.
            var (values, refused) = IntuneProfileSettingEdits.Apply(before, changes, id => 
                WhyNotCatalogSetting(id, template.Platform, catalog));
            // A blank or whitespace name keeps the stored one; a given name is trimmed, so "  Base
            // " becomes "Base" and counts as a change only if that differs from the stored name.
            var newName = string.IsNullOrWhiteSpace(name) ? template.Name : name.Trim();
            var newBaseline = baselinePolicy ?? template.BaselinePolicy;
            // changed holds readable labels; for example, ids 12 and 40 differing plus a rename to
            // X give "setting 12", "setting 40", "Name: X".
            var changed = IntuneProfileSettingEdits.Differences(before, values).Select(id => "setting " + id).ToList();

            if (newName != template.Name)
                changed.Add("Name: " + newName);

            if (newBaseline != template.BaselinePolicy)
                changed.Add($"BaselinePolicy: {newBaseline}");

            // With nothing to change, nothing is written, but refused pairs are still returned so
            // the caller sees why they were ignored.
            if (changed.Count == 0)
                return new ProfileSettingsEditResult { Id = templateId, NotApplied = refused.ToArray() };

            // The whole template is sent: Platform is copied from the stored template, and
            // Settings carries every merged value, not only the changed ones.
            await UpdateIntuneDeviceTemplate(new IntuneDeviceTemplate
            {
                Id = templateId, Name = newName, Platform = template.Platform, BaselinePolicy = newBaseline,
                Settings = ToTemplateSettings(values, catalog)
            });
            // Re-reading after the write shows what the store actually holds; EnsureSaved receives
            // null when the template can no longer be read.
            var saved = await GetIntuneDeviceTemplate(templateId);
            IntuneProfileSettingEdits.EnsureSaved(values, saved != null ? ValuesOf(saved.Settings) : null, "Intune device template");

            // EnsureSaved compares only settings, so the name and baseline flag are checked here
            // separately, and a mismatch is reported with status 500.
            if (saved!.Name != newName || saved.BaselinePolicy != newBaseline)
                throw CallerFacingError.Mark(new InvalidOperationException("The template's name or baseline flag was not saved. The Audit Log has the error."), 500, null);

            return new ProfileSettingsEditResult
            {
                Id = templateId, Changed = changed.ToArray(), NotApplied = refused.ToArray(),
                Notes = new[] { "A template is a starting point: device settings profiles that imported it keep their own copy until they import it again or are edited." }
            };
        }

        /// <summary>
        /// Create an Intune device template with a name and catalog settings. Nothing is created
        /// if any pair names no catalog entry of the platform.
        /// </summary>
        public async Task<int> CreateIntuneDeviceTemplateWithSettings(string name,
            IntuneSettingsPlatformType platform, bool baselinePolicy, IntuneSettingValueChange[] settings)
        {
            // Unlike the update, a create requires a name; a whitespace-only name counts as
            // missing and gives a 400.
            if (string.IsNullOrWhiteSpace(name))
                throw CallerFacingError.Mark(new ArgumentException("Give the template a name."), 400, null);

            // Passing false means there is no rename alternative: the settings pairs are the only
            // thing that counts as work.
            IntuneProfileSettingEdits.EnsureSomething(settings, false);
            var catalog = await LoadCatalog(settings.Select(s => s.SettingId));
            // Apply starts from an empty dictionary, so every pair is treated as a new value.
            var (values, refused) = IntuneProfileSettingEdits.Apply(new Dictionary<int, string>(), settings, a => 
                WhyNotCatalogSetting(a, platform, catalog));

            // Any refused pair stops the create before anything is written, whereas updates apply
            // the accepted pairs and only report the refusals.
            RefuseAll(refused);

            var id = await CreateIntuneDeviceTemplate(new IntuneDeviceTemplate
            {
                Name = name.Trim(), Platform = platform, BaselinePolicy = baselinePolicy, 
                Settings = ToTemplateSettings(values, catalog)
            });
            // An id of zero or less is treated as a failed create, so EnsureSaved receives null
            // instead of a read-back.
            var saved = id > 0 ? await GetIntuneDeviceTemplate(id) : null;
            IntuneProfileSettingEdits.EnsureSaved(values, saved != null ? ValuesOf(saved.Settings) : null, "Intune device template");
            return id;
        }

        /// <summary>
        /// Joins every refusal into one 400 message, for example "Nothing was created: 7: reason;
        /// 9: reason".
        /// </summary>
        private static void RefuseAll(List<ProfileSettingNotApplied> refused)
        {
            if (refused.Count > 0)
                throw CallerFacingError.Mark(new ArgumentException("Nothing was created: " + string.Join("; ", refused.Select(r => r.Setting + ": " + r.Reason))), 400, null);
        }

        /// <summary>
        /// Bulk update the settings of an agentless device profile in one call. A pair that names
        /// no catalog entry of the profile's platform is refused and listed in NotApplied.
        /// </summary>
        public async Task<ProfileSettingsEditResult> UpdateIntuneAgentlessDeviceProfileSettingValues(int profileId,
            IntuneSettingValueChange[] changes)
        {
            // Agentless profiles have no name or flag edit here, so the pairs are the only
            // possible change.
            IntuneProfileSettingEdits.EnsureSomething(changes, false);
            var profile = await GetIntuneAgentlessDeviceProfile(profileId) ?? 
                          throw IntuneProfileSettingEdits.NotFound("agentless device profile", profileId);
            var before = ValuesOf(profile.Settings);
            var catalog = await LoadCatalog(before.Keys.Concat(changes.Select(c => c.SettingId)));
            var (values, refused) = IntuneProfileSettingEdits.Apply(before, changes, id => 
                WhyNotCatalogSetting(id, profile.Platform, catalog));
            // Here Differences gives the raw ids; they become "setting N" labels only in the
            // returned result.
            var changed = IntuneProfileSettingEdits.Differences(before, values);

            if (changed.Length == 0)
                return new ProfileSettingsEditResult { Id = profileId, NotApplied = refused.ToArray() };

            // The loaded profile object is modified and sent back, so its other fields go back
            // exactly as they were read.
            profile.Settings = ToTemplateSettings(values, catalog);
            await UpdateIntuneAgentlessDeviceProfile(profile);
            var saved = await GetIntuneAgentlessDeviceProfile(profileId);
            IntuneProfileSettingEdits.EnsureSaved(values, saved != null ? ValuesOf(saved.Settings) : null, "agentless device profile");

            // The note names the profile as it was loaded, since this method never renames it.
            return new ProfileSettingsEditResult
            {
                Id = profileId, Changed = changed.Select(id => "setting " + id).ToArray(), NotApplied = refused.ToArray(),
                Notes = new[] { "Pushed to the organization's tenant as the Intune profile '" + profile.Name + "'; a push error is in the Audit Log." }
            };
        }

        /// <summary>
        /// Create an agentless Intune device profile with catalog settings. Nothing is created
        /// if any pair names no catalog entry of the profile's platform.
        /// </summary>
        public async Task<int> CreateIntuneAgentlessDeviceProfileWithSettings(int orgItemId, 
            IntuneSettingsPlatformType platform, IntuneDeviceOwnershipType ownership, IntuneSettingValueChange[] settings)
        {
            // Access to the organization is checked before any catalog lookup or write.
            _securityContext.CheckAccess(orgItemId);
            IntuneProfileSettingEdits.EnsureSomething(settings, false);
            var catalog = await LoadCatalog(settings.Select(s => s.SettingId));
            // Apply starts from an empty dictionary, so every pair is treated as new for the new
            // profile.
            var (values, refused) = IntuneProfileSettingEdits.Apply(new Dictionary<int, string>(), settings, a => 
                WhyNotCatalogSetting(a, platform, catalog));

            RefuseAll(refused);

            var id = await CreateIntuneAgentlessDeviceProfile(new IntuneAgentlessDeviceProfile
            {
                OrgItemId = orgItemId, Platform = platform, OwnershipType = ownership, 
                Settings = ToTemplateSettings(values, catalog)
            });
            // As with templates, an id of zero or less skips the read-back and passes null to
            // EnsureSaved.
            var saved = id > 0 ? await GetIntuneAgentlessDeviceProfile(id) : null;
            IntuneProfileSettingEdits.EnsureSaved(values, saved != null ? ValuesOf(saved.Settings) : null, "agentless device profile");
            return id;
        }

        /// <summary>
        /// Reads compliance setting rows in batches of up to 1000 ids per Contains query and keys
        /// the rows by Id for the per-id checks.
        /// </summary>
        private async Task<Dictionary<int, IntuneComplianceSettingEntity>> LoadComplianceSettings(IEnumerable<int> ids)
        {
            return (await DataAccessHelperCommon.GetEntitiesInBatchsAsync(ids, page =>
            {
                return DataContext.IntuneComplianceSettingEntities.Where(a => page.Contains(a.Id)).ToListAsync()!;
            }, 1000)).ToDictionary(a => a.Id);
        }

        /// <summary>
        /// Why a compliance setting id is refused for building a <paramref name="platform"/> compliance template, or
        /// null when it is a known row of that platform.
        /// </summary>
        private static string? WhyNotComplianceSetting(int settingId, 
                                                       IntuneComplianceProfilePlatform platform, 
                                                       Dictionary<int, IntuneComplianceSettingEntity> settings)
        {
            // For an unknown id, the refusal points the caller to GetIntuneComplianceSettings for
            // valid ids.
            if (settings.TryGetValue(settingId, out var known) == false)
                return "no such compliance setting id; GetIntuneComplianceSettings lists them"; 

            // The entity stores the platform as an int, so it is cast for the comparison and back
            // to the enum for the message, as in "it is a X setting, not a Y one".
            if (known.Platform != (int)platform)
                return $"it is a {(IntuneComplianceProfilePlatform)known.Platform} setting, not a {platform} one";

            return null;
        }

        /// <summary>
        /// Null settings give an empty dictionary; if an id repeats, the last item wins, so id 5
        /// with values "a" then "b" gives 5 → "b".
        /// </summary>
        private static Dictionary<int, string> ValuesOf(IEnumerable<IntuneComplianceProfileSettingItem>? settings)
        {
            return (settings ?? Enumerable.Empty<IntuneComplianceProfileSettingItem>())
                        .GroupBy(s => s.SettingId).ToDictionary(g => g.Key, g => g.Last().SettingValue);
        }

        /// <summary>
        /// Each dictionary entry becomes one item, in the dictionary's enumeration order.
        /// </summary>
        private static IntuneComplianceProfileSettingItem[] ToComplianceSettings(Dictionary<int, string> values)
        {
            return values.Select(v => new IntuneComplianceProfileSettingItem 
                                { SettingId = v.Key, SettingValue = v.Value }).ToArray();
        }

        /// <summary>
        /// Bulk update (or rename) an Intune compliance template in one call. A pair that names
        /// no compliance setting of the template's platform is refused and listed in NotApplied.
        /// </summary>
        public async Task<ProfileSettingsEditResult> UpdateIntuneComplianceProfileSettingValues(int templateId,
            IntuneSettingValueChange[] changes, string? name)
        {
            // As with device templates, a non-blank name alone is enough to proceed without
            // setting pairs.
            IntuneProfileSettingEdits.EnsureSomething(changes, !string.IsNullOrWhiteSpace(name));
            var profile = await GetIntuneComplianceProfile(templateId) ?? 
                          throw IntuneProfileSettingEdits.NotFound("Intune compliance template", templateId);
            var before = ValuesOf(profile.Settings);
            // Both stored and requested ids are looked up, so known covers every id that Apply's
            // callback may be asked about.
            var known = await LoadComplianceSettings(before.Keys.Concat(changes?.Select(c => c.SettingId) ?? Array.Empty<int>()));
            var (values, refused) = IntuneProfileSettingEdits.Apply(before, changes, id => 
                WhyNotComplianceSetting(id, profile.Platform, known));
            // Same trimming rule as device templates: blank keeps the stored name, and anything
            // else is trimmed.
            var newName = string.IsNullOrWhiteSpace(name) ? profile.Name : name.Trim();
            var changed = IntuneProfileSettingEdits.Differences(before, values).Select(id => "setting " + id).ToList();

            if (newName != profile.Name)
                changed.Add("Name: " + newName);

            if (changed.Count == 0)
                return new ProfileSettingsEditResult { Id = templateId, NotApplied = refused.ToArray() };

            // Platform is copied from the stored template and Settings carries the full merged
            // list, not only the changed pairs.
            await SetIntuneComplianceProfile(new IntuneComplianceDevicesProfile { Id = templateId, Name = newName, 
                        Platform = profile.Platform, Settings = ToComplianceSettings(values) });

            var saved = await GetIntuneComplianceProfile(templateId);
            IntuneProfileSettingEdits.EnsureSaved(values, saved != null ? ValuesOf(saved.Settings) : null, "Intune compliance template");

            // The name is checked separately because EnsureSaved compares only setting values; a
            // mismatch is reported with status 500.
            if (saved!.Name != newName)
                throw CallerFacingError.Mark(new InvalidOperationException("The template's name was not saved. The Audit Log has the error."), 500, null);

            return new ProfileSettingsEditResult
            {
                Id = templateId, Changed = changed.ToArray(), NotApplied = refused.ToArray(),
                Notes = new[] { "A template is a starting point: device settings profiles that use it keep their own copy until they are edited and synced." }
            };
        }
    }
}
