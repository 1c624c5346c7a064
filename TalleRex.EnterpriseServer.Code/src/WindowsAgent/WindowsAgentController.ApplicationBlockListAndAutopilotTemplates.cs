/*
 * Keeps a device's application links in step with the inventory it reports, manages a block list
 * of application updates scoped to an organization item or globally, and reads and creates Windows
 * Autopilot templates. The two private static helpers work on a context and tracked device passed
 * in by the caller; every public method opens its own context from _dbContextFactory and disposes
 * it on return. A null organization item id means the global scope throughout: queries match
 * ItemId == null rather than ignoring the filter. The template methods run inside a _taskManager
 * task, log their parameters, check access, and on failure write the error to the task before
 * rethrowing.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Unlinks every application currently on the device that is absent from the reported list,
        /// matching name, vendor and version case-insensitively; for example a stored
        /// "Foo"/"Acme"/"1.0" is kept when the report has "FOO"/"acme"/"1.0". Catalog rows
        /// themselves are not deleted, only the device link.
        /// </summary>
        private static async Task RemoveMissingDeviceApplications(DeviceInfo_App[] applications, Data.Entity.EnterpriseServerContext dbContext, DeviceEntity device)
        {
            var missingApplications = device.Application
                .Where(a => !applications.Any(d =>
                    d.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase)
                    && d.Vendor.Equals(a.Vendor, StringComparison.OrdinalIgnoreCase)
                    && d.Version.Equals(a.Version, StringComparison.OrdinalIgnoreCase)
                ))
                .ToArray();
            
            var needSave = false;
            foreach (var missingApplication in missingApplications)
            {
                // Removal goes through the application side of the many-to-many link, so only a
                // device entry present in that application's Device collection can be removed.
                var deviceApp = missingApplication.Device.FirstOrDefault(a => a.ID == device.ID);
                
                if (deviceApp != null)
                {
                    missingApplication.Device.Remove(deviceApp);
                    needSave = true;
                }
            }

            // Saving only when a link was removed avoids a database round trip on an unchanged
            // inventory.
            if (needSave)
            {
                await dbContext.SaveChangesAsync();
            }
        }
        
        /// <summary>
        /// Links the device to catalog applications it reports but is not yet linked to; reported
        /// applications with no exact catalog match are skipped, not created.
        /// </summary>
        private static async Task UpdateDeviceApplications(
            DeviceInfo_App[] applications, Data.Entity.EnterpriseServerContext dbContext,
            DeviceEntity device, Dictionary<string, int> settingsKeysLookup)
        {
            var missingDeviceApplications = applications
                .Where(a => !device.Application.Any(d =>
                    d.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase)
                    && d.Vendor.Equals(a.Vendor, StringComparison.OrdinalIgnoreCase)
                    && d.Version.Equals(a.Version, StringComparison.OrdinalIgnoreCase)
                )).ToList();

            // Returning here skips both the catalog query and the save when everything reported is
            // already linked.
            if (missingDeviceApplications.Count == 0)
            {
                return;
            }

            // The query compares catalog names with these uppercased names, so which rows are
            // fetched depends on how names are stored or on the database collation; the in-memory
            // match below is then case-insensitive on all three fields.
            var appNames = missingDeviceApplications.Select(a => a.Name.ToUpper()).Distinct().ToList();
            var dbApplications = await dbContext.Applications
                .Where(a => appNames.Contains(a.Name))
                .ToListAsync();
            
            foreach (var application in missingDeviceApplications)
            {
                var dbApp = dbApplications.FirstOrDefault(a =>
                    a.Name.Equals(application.Name, StringComparison.OrdinalIgnoreCase) &&
                    a.Version.Equals(application.Version, StringComparison.OrdinalIgnoreCase) &&
                    a.Vendor.Equals(application.Vendor, StringComparison.OrdinalIgnoreCase));
                
                if (dbApp != null)
                {
                    // The settings key id is filled only when the catalog row has none; a key
                    // missing from the lookup leaves it null, while a key mapped to 7 sets it to
                    // 7.
                    if (dbApp.WinAgentSettingsKeyId == null && !string.IsNullOrEmpty(application.WinAgentSettingsKey))
                    {
                        dbApp.WinAgentSettingsKeyId = settingsKeysLookup.TryGetValue(application.WinAgentSettingsKey, out var keyId)
                            ? keyId
                            : null;
                    }

                    dbApp.Device.Add(device);
                }
            }
            
            // Saves once at least one reported application was unlinked, even if none of them
            // matched the catalog.
            await dbContext.SaveChangesAsync();
        }
        
        /// <summary>
        /// Adds (application, organization item) pairs to the update block list, with a null
        /// orgItemId meaning a global block; all new rows commit in one save at the end.
        /// </summary>
        public async Task AddApplicationsToBlockList(int? orgItemId, int[] applicationIds)
        {
            await using var db = _dbContextFactory.Create();

            foreach (var applicationId in applicationIds)
            {
                var alreadyExists = await db.ApplicationsWithBlockedUpdates
                    .FirstOrDefaultAsync(a => a.ApplicationId == applicationId && a.OrgItemId == orgItemId);

                // Pairs already stored are skipped, so repeating a call for stored pairs adds
                // nothing.
                if (alreadyExists == null)
                {
                    db.ApplicationsWithBlockedUpdates.Add(new ApplicationsWithBlockedUpdatesEntity
                    {
                        ApplicationId = applicationId,
                        OrgItemId = orgItemId
                    });
                }
            }

            await db.SaveChangesAsync();
        }

        /// <summary>
        /// Deletes the given pairs from the block list; pairs not found are ignored and all
        /// deletions commit in one save.
        /// </summary>
        public async Task RemoveApplicationsFromBlockList(int? orgItemId, int[] applicationIds)
        {
            await using var db = _dbContextFactory.Create();

            foreach (var applicationId in applicationIds)
            {
                var existingRecord = await db.ApplicationsWithBlockedUpdates
                    .FirstOrDefaultAsync(a => a.ApplicationId == applicationId && a.OrgItemId == orgItemId);

                if (existingRecord != null)
                {
                    db.ApplicationsWithBlockedUpdates.Remove(existingRecord);
                }
            }

            await db.SaveChangesAsync();
        }

        /// <summary>
        /// Returns the names of applications whose updates are blocked for this device, combining
        /// global entries with entries for the device's organization item.
        /// </summary>
        public async Task<string[]> GetApplicationsWithBlockedUpdates(Guid deviceGuid)
        {
            var device = GetDevice(deviceGuid);
            await using var db = _dbContextFactory.Create();

            // Distinct applies to application rows before projecting to names, so two blocked
            // versions sharing one name yield that name twice.
            return await db.ApplicationsWithBlockedUpdates
                .Include(a => a.Application)
                .Where(a => a.OrgItemId == null || (a.OrgItemId != null && a.OrgItemId == device.ItemID))
                .Select(a => a.Application)
                .Distinct()
                .Select(a => a.Name)
                .ToArrayAsync();
        }

        /// <summary>
        /// Gets Windows Autopilot templates
        /// </summary>
        public async Task<IEnumerable<Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate>> GetWindowsAutopilotTemplates(int? orgItemId)
        {
            // The task scope is disposed when the method returns, closing the logged task on
            // success or failure.
            using var task = _taskManager.StartTask("WINDOWS_AGENT", "GET_WINDOWS_AUTOPILOT_TEMPLATES");
            _taskManager.WriteParameter("OrgItemId", orgItemId);
            
            try
            {
                // The access check runs only when an organization item is given, whereas the
                // single-template getters check even for a null id.
                if (orgItemId.HasValue)
                {
                    CheckAccessToWindowsAutopilotTemplates(orgItemId);
                }

                await using var db = _dbContextFactory.Create();
                // A given id returns only that organization's templates and null returns only
                // global ones; for example orgItemId 5 selects rows with ItemId 5, never global
                // rows.
                var results = await db.WindowsAutopilotTemplate
                    .Where(o => orgItemId != null ? o.ItemId == orgItemId : o.ItemId == null)
                    .Select(item => item.ToWindowsAutopilotTemplate())
                    .ToListAsync();

                return results;
            }
            catch (Exception e)
            {
                // The exception is recorded on the task and rethrown with its original stack.
                _taskManager.WriteError(e);
                throw;
            }
        }

        /// <summary>
        /// Gets Windows Autopilot template by id
        /// </summary>
        public async Task<Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate?> GetWindowsAutopilotTemplate(int? orgItemId, int id)
        {
            using var task = _taskManager.StartTask("WINDOWS_AGENT", "GET_WINDOWS_AUTOPILOT_TEMPLATE");
            _taskManager.WriteParameter("OrgItemId", orgItemId);
            _taskManager.WriteParameter("Id", id);
            
            try
            {
                CheckAccessToWindowsAutopilotTemplates(orgItemId);

                await using var db = _dbContextFactory.Create();
                // The id must also belong to the requested scope, so a template of another
                // organization comes back as null instead of being found.
                var template = await db.WindowsAutopilotTemplate
                    .Where(o => o.Id == id && (orgItemId != null ? o.ItemId == orgItemId : o.ItemId == null))
                    .FirstOrDefaultAsync();

                return template?.ToWindowsAutopilotTemplate();
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                throw;
            }
        }

        /// <summary>
        /// Gets the default Windows Autopilot template
        /// </summary>
        public async Task<Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate?> GetWindowsAutopilotTemplateDefault(int? orgItemId)
        {
            using var task = _taskManager.StartTask("WINDOWS_AGENT", "GET_WINDOWS_AUTOPILOT_TEMPLATE_DEFAULT");
            _taskManager.WriteParameter("OrgItemId", orgItemId);
            
            try
            {
                CheckAccessToWindowsAutopilotTemplates(orgItemId);

                await using var db = _dbContextFactory.Create();
                // If several templates in the scope carry the default flag, one of them is
                // returned with no ordering; the add path below keeps the flag on a single
                // template per scope.
                var template = await db.WindowsAutopilotTemplate
                    .Where(o => (orgItemId != null ? o.ItemId == orgItemId : o.ItemId == null) && o.IsDefaultForNewDeviceSettings)
                    .FirstOrDefaultAsync();

                return template?.ToWindowsAutopilotTemplate();
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                throw;
            }
        }

        /// <summary>
        /// Add new Windows Autopilot template
        /// </summary>
        public async Task<int> AddWindowsAutopilotTemplate(Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate windowsAutopilotTemplate)
        {
            using var task = _taskManager.StartTask("WINDOWS_AGENT", "ADD_WINDOWS_AUTOPILOT_TEMPLATE");
            _taskManager.WriteParameter("OrgItemId", windowsAutopilotTemplate.ItemId);
            _taskManager.WriteParameter("Name", windowsAutopilotTemplate.Name);
            
            try
            {
                CheckAccessToWindowsAutopilotTemplates(windowsAutopilotTemplate.ItemId);

                await using var db = _dbContextFactory.Create();
                // When the new template is to be the default, existing defaults in the same scope
                // lose the flag first; these updates and the insert are written by the same
                // SaveChanges call.
                if (windowsAutopilotTemplate.IsDefaultForNewDeviceSettings)
                {
                    var alreadyDefaultWindowsAutopilotTemplate = await db.WindowsAutopilotTemplate
                        .Where(t => t.IsDefaultForNewDeviceSettings && 
                                    (windowsAutopilotTemplate.ItemId != null ? t.ItemId == windowsAutopilotTemplate.ItemId : t.ItemId == null))
                        .ToListAsync();

                    // Clear the default flag from existing default templates
                    foreach (var defaultTemplate in alreadyDefaultWindowsAutopilotTemplate)
                    {
                        defaultTemplate.IsDefaultForNewDeviceSettings = false;
                        _taskManager.Write($"Cleared default flag from template '{defaultTemplate.Name}' (Id: {defaultTemplate.Id})");
                    }

                    if (alreadyDefaultWindowsAutopilotTemplate.Any())
                    {
                        // The loaded templates are already tracked, and UpdateRange marks them
                        // modified before the save.
                        db.UpdateRange(alreadyDefaultWindowsAutopilotTemplate);
                    }
                }

                // Type is always set to Custom whatever the input holds, CreatedDate uses local
                // server time, and the id is not copied from the input but generated by the
                // database.
                var entity = new WindowsAutopilotTemplateEntity
                {
                    ItemId = windowsAutopilotTemplate.ItemId,
                    Type = (int)TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplateType.Custom,
                    Name = windowsAutopilotTemplate.Name,
                    Description = windowsAutopilotTemplate.Description,
                    DeploymentMode = (int)windowsAutopilotTemplate.DeploymentMode,
                    AzureAdJoinType = (int)windowsAutopilotTemplate.AzureAdJoinType,
                    HybridAzureADJoinSkipConnectivityCheck = windowsAutopilotTemplate.HybridAzureADJoinSkipConnectivityCheck,
                    EulaHidden = windowsAutopilotTemplate.EulaHidden,
                    PrivacySettingsHidden = windowsAutopilotTemplate.PrivacySettingsHidden,
                    EscapeLinkHidden = windowsAutopilotTemplate.EscapeLinkHidden,
                    UserAccountType = (int)windowsAutopilotTemplate.UserAccountType,
                    PreprovisioningAllowed = windowsAutopilotTemplate.PreprovisioningAllowed,
                    Locale = windowsAutopilotTemplate.Locale,
                    KeyboardSelectionPageSkipped = windowsAutopilotTemplate.KeyboardSelectionPageSkipped,
                    DeviceNameTemplate = windowsAutopilotTemplate.DeviceNameTemplate,
                    CreatedDate = DateTime.Now,
                    UpdatedDate = null,
                    ConvertAllTargetedDevicesToAutopilot = windowsAutopilotTemplate.ConvertAllTargetedDevicesToAutopilot,
                    IsDefaultForNewDeviceSettings = windowsAutopilotTemplate.IsDefaultForNewDeviceSettings
                };

                await db.AddAsync(entity);
                await db.SaveChangesAsync();

                // The generated key is available on the entity once SaveChangesAsync has
                // completed, and is returned to the caller.
                return entity.Id;
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                throw;
            }
        }
    }
}
