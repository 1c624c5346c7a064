/*
 * Persists Intune agentless device profiles and Intune device templates with their catalog
 * settings, and resets credentials on a managed device. Both create methods insert the parent row
 * first so the database assigns its id, write that id back onto the incoming model, then add one
 * setting row per supplied setting. Progress and errors go to the shared task manager, and
 * exceptions are rethrown after logging. ResetCredentials picks a path from the device's installed
 * agent type: Intune devices with an agentless profile go through Microsoft online services, and
 * every other agent type goes through the device's dispatcher client.
 */
using ConnectWiseProxy.Models;
using Microsoft.Azure.Devices.Shared;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using TalleRex.Core.Server.Client.Models.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        #region INTUNE AGENTLESS DEVICE PROFILES
        /// <summary>
        /// Returns the database id of the new profile; access to the profile's org item is checked
        /// before anything is written.
        /// </summary>
        public async Task<int> CreateIntuneAgentlessDeviceProfile(TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneAgentlessDeviceProfile profile)
        {
            _securityContext.CheckAccess(profile.OrgItemId);

            _taskManager.Write("CreateIntuneAgentlessDeviceProfile started.");

            try
            {

                // A blank or whitespace-only name is replaced by a generated one before the entity
                // is built, so the stored row and the caller's model carry the same name.
                if (string.IsNullOrWhiteSpace(profile.Name)) profile.Name = GetProfileName(profile);
                using var dbContext = _dbContextFactory.Create();

                IntuneAgentlessDeviceProfileEntity dbProfile = new IntuneAgentlessDeviceProfileEntity()
                {
                    Name = profile.Name,
                    PlatformType = (int)profile.Platform,
                    OrgItemId = profile.OrgItemId,
                    OwnershipType = (int)profile.OwnershipType
                };

                dbContext.IntuneAgentlessDeviceProfile.Add(dbProfile);
                // This save makes the database assign Id, which is copied back onto the caller's
                // profile so the settings and the online-services call below use it.
                await dbContext.SaveChangesAsync();
                profile.Id = dbProfile.Id;

                // Re-reads the row just inserted, checks access again against its stored org item
                // id, and removes any settings already attached to that id so only the supplied
                // list remains.
                dbProfile = dbContext.IntuneAgentlessDeviceProfile.FirstOrDefault(t => t.Id == profile.Id);
                if (dbProfile != null)
                {
                    _securityContext.CheckAccess(dbProfile.OrgItemId);
                    dbProfile.Name = profile.Name;
                    dbContext.IntuneAgentlessDeviceProfile.Update(dbProfile);
                    await dbContext.SaveChangesAsync();

                    var settingsToDelete = dbContext.IntuneAgentlessDeviceProfileSetting.Where(s => s.DeviceProfileId == dbProfile.Id).ToList();
                    dbContext.IntuneAgentlessDeviceProfileSetting.RemoveRange(settingsToDelete);
                    await dbContext.SaveChangesAsync();
                }


                // Each supplied setting becomes one row holding its value and catalog id; an empty
                // list adds no rows.
                foreach (var setting in profile.Settings)
                {
                    dbContext.IntuneAgentlessDeviceProfileSetting.Add(new IntuneAgentlessDeviceProfileSettingEntity()
                    {
                        DeviceProfileId = dbProfile.Id,
                        SettingValue = setting.Value,
                        SettingsCatalogId = setting.SettingCatalogId
                    });
                }

                // The settings are pushed to Microsoft online services before the final save, so
                // if this call throws, the new setting rows are never saved while the profile row
                // from the earlier save stays.
                await _microsoftOnlineServicesController.Value.SetIntuneAgentlessDevicesProfileSettings(profile);


                await dbContext.SaveChangesAsync();
                
                return dbProfile.Id;


            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);

                throw;

            }
            finally
            {
                // Runs after the catch has logged and rethrown, so the completed message is
                // written on failure too.
                _taskManager.Write("CreateIntuneAgentlessDeviceProfile completed.");
            }
        }

        #endregion

        #region INTUNE DEVICE TEMPLATES
        /// <summary>
        /// Stores name, platform and baseline policy, writes the new id back onto the template,
        /// replaces its settings, and returns that id.
        /// </summary>
        public async Task<int> CreateIntuneDeviceTemplate(TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneDeviceTemplate template)
        {
            _taskManager.Write("CreateIntuneDeviceTemplate started.");

            try
            {
                using var dbContext = _dbContextFactory.Create();

                IntuneDeviceTemplateEntity dbTemplate = new IntuneDeviceTemplateEntity()
                {
                    Name = template.Name,
                    PlatformType = (int)template.Platform,
                    BaselinePolicy = template.BaselinePolicy
                };

                dbContext.IntuneDeviceTemplate.Add(dbTemplate);
                await dbContext.SaveChangesAsync();
                // The assigned id is used below as the foreign key for every setting row.
                template.Id = dbTemplate.Id;

                dbTemplate = dbContext.IntuneDeviceTemplate.FirstOrDefault(t => t.Id == template.Id);
                if (dbTemplate != null)
                {
                    dbTemplate.Name = template.Name;
                    dbContext.IntuneDeviceTemplate.Update(dbTemplate);
                    await dbContext.SaveChangesAsync();

                    var settingsToDelete = dbContext.IntuneDeviceTemplateSetting.Where(s => s.DeviceTemplateId == dbTemplate.Id).ToList();
                    dbContext.IntuneDeviceTemplateSetting.RemoveRange(settingsToDelete);
                    await dbContext.SaveChangesAsync();
                }


                foreach (var setting in template.Settings)
                {
                    dbContext.IntuneDeviceTemplateSetting.Add(new IntuneDeviceTemplateSettingEntity()
                    {
                        DeviceTemplateId = template.Id,
                        SettingValue = setting.Value,
                        SettingsCatalogId = setting.SettingCatalogId
                    });
                }

                // One save commits all setting rows; nothing is sent to online services for
                // templates.
                await dbContext.SaveChangesAsync();

                return dbTemplate.Id;


            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);

                throw;

            }
            finally
            {
                _taskManager.Write("CreateIntuneDeviceTemplate completed.");
            }
        }

        #endregion




        /// <summary>
        /// Returns true when the chosen reset path finishes and false when any step inside the try
        /// fails; failures while loading the device or its info happen before the try and propagate
        /// to the caller.
        /// </summary>
        public async Task<bool> ResetCredentials(int deviceId)
        {
            // A fresh 32-character reset code is drawn from the strong password set extended with
            // extra punctuation; only the Intune path uses it.
            string randomString = RandomExtensions
                                 .GetString(AllowedChars.StrongPasswordSet.Concat(@"""!#$&()*+=?@-_").ToCharArray(), 32);

            RunningBackgroundTask task = null;
            using var dbContext = _dbContextFactory.Create();
            DeviceEntity dbDevice = await _deviceManager.GetDevice(deviceId);
            DeviceInfoEntity dbDeviceInfo = await _dispatceService.Value.GetDeviceInfo(deviceId);

            try
            {
                // The background task is registered first so that later failures can cancel it
                // with the exception.
                task = _taskManager.Add($"Reset agent credentials command");

                dbDevice.IsRackAccountPasswordActive = false;

                if (dbDevice == null)
                    throw new Exception($"Device not found for device id: {deviceId}");

                ProviderInfoMs365 providerInfo = null;
                _securityContext.CheckAccess(dbDevice.OrgItemId);

                // The dispatcher client is resolved for every device, although only the non-Intune
                // branch calls it.
                int dispatcherId = (await _dispatceService.Value.GetClientDispatcher(deviceId)).ClientDispatcherId;
                BaseDispatcherClient client = _behaviourDispatcher.Get(dispatcherId);
                if (dbDevice.InstalledWindowsAgentType == (int)WindowsAgentControllerType.IntuneDevice)
                {
                    var device = await dbContext.Device.Include(d => d.Org.OrgProperty).SingleOrDefaultAsync(d => d.Id == deviceId);
                    // An Intune device with no agentless profile id takes neither branch and still
                    // reports success.
                    if (dbDevice.IntuneAgentlessDeviceProfileId != null)
                    {
                        // Because the filter matches OrgId to the device's org item id, orgId is
                        // either that same id or 0 when no org-level property exists, and the
                        // license is then null.
                        int orgId = device.Org.OrgProperty.Where(p => p.OrgId == device.OrgItemId && p.ItemType == (int)ItemTypeValue.Org).Select(p => p.OrgId).FirstOrDefault();
                        string license = device.Org.OrgProperty.Where(p => p.OrgId == device.OrgItemId && p.ItemType == (int)ItemTypeValue.Org).Select(p => p.LicenseKey).FirstOrDefault();
                        var orgProp = device.Org.OrgProperty.Where(p => p.OrgId == device.OrgItemId && p.ItemType == (int)ItemTypeValue.Org).Select(p => p).FirstOrDefault();
                        // Both First calls throw if no default provider export has this type name
                        // or no default instance exists for its provider type; the catch turns
                        // that into false.
                        var ms365ProviderDefault = (await _providerManager.GetDefaultProviderExport()).First(p => p.TypeName == "TalleRex.Concord.Core.Providers.ProviderMS");
                        var ms365Definition = dbContext.ProviderInstance.Include("ProviderDefinition").Where(p => p.ProviderTypeId == ms365ProviderDefault.ProviderType && p.IsDefault == true).First();
                        providerInfo = new ProviderInfoMs365(orgProp, ms365Definition.ProviderDefinition, license, orgId);

                        var id = dbDevice.IntuneAgentlessDeviceProfileId;
                        var agentlessProfile = dbContext.IntuneAgentlessDeviceProfile.Include(d => d.IntuneAgentlessDeviceProfileSetting).ThenInclude(d => d.IntuneAgentlessDeviceProfileSettingValue)
                            .Where(p => p.Id == id && p.IsDeleted == false).Select(p => p).FirstOrDefault();

                        // A profile that is missing or flagged as deleted stops the reset here.
                        if (agentlessProfile == null)
                            throw new Exception($"Device not found for agentless profile id: {id}");

                        await _microsoftOnlineServicesController.Value.ResetIntuneAgentlessDeviceCredential(deviceInfo: dbDeviceInfo,
                                                            agentlessProfile: agentlessProfile, providerInfo: providerInfo, resetCode: randomString);
                    }

                }
                else
                    await client.ResetCredentials(deviceId);

                task.Refresh();
                await dbContext.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown; the task is cancelled with the error and the caller
                // only sees false.
                task?.Cancel(ex);
                return false;
            }
            finally
            {
                task?.Refresh();
            }

            return true;
        }
    }
}
