/*
 * Keeps a device's Veeam O365 job rows in line with a job list it reports, reads and sets the
 * archived flag of a Veeam O365 object within one device, creates a device for an API key, and
 * queues organization device settings changed commands. Settings flow from a setting id:
 * SendOrgDeviceSettingsChangedCommands either handles an organization-level setting directly or
 * walks the direct child settings of a template, and SendOrgDeviceSettingsChangedCommandsOrgLevel
 * collects the affected devices and queues one expiring command per device.
 * AddSendOrgDeviceSettingsChangedCommandsSchedule only registers a daily schedule carrying the
 * setting id. Group sync for organizations inheriting a template starts from the organization item
 * ids of its child settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Shared;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Microsoft.Extensions.Configuration;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent {
public partial class WindowsAgentController : IWindowsAgentController {

    /// <summary>
    /// Runs three passes over all stored jobs of the device, saving after each changed row. Stored
    /// jobs missing from the list are soft-deleted, matched jobs that were deleted or renamed are
    /// revived and renamed, and unknown VeeamIds are inserted. Example: stored A active, B deleted
    /// and C named "x", reported B and C named "y" and D; A gets DeltedAt, B is revived, C becomes
    /// "y", D is added. The returned list holds every stored row of the device, soft-deleted ones
    /// included, plus the new rows.
    /// </summary>
    private static List<VeeamO365JobsEntity> UpdateVeeamO365Jobs(EnterpriseServerContext dbContext, VeeamO365Job[] jobs, int deviceId) {
            var dbJobs = dbContext.VeeamO365Jobs
                                  .Where(x => x.DeviceId == deviceId)
                                  .ToList();

            // The ToArray snapshot is taken before any row changes. Rows already carrying DeltedAt
            // keep their first deletion time, and an empty jobs array marks every active row
            // deleted.
            foreach (var dbJob in dbJobs.Where(dbJob => !dbJob.DeltedAt.HasValue && !jobs.Any(job => job.VeeamId == dbJob.VeeamId)).ToArray()) {
                // Local server time, not UTC.
                dbJob.DeltedAt = DateTime.Now;
                dbContext.Update(dbJob);
                dbContext.SaveChanges();
            }

            foreach (var job in jobs) {
                // A row is picked only when it is soft-deleted or EqualsCI reports a different
                // name, so matching live rows are left untouched. Find returns the first such row
                // only.
                VeeamO365JobsEntity dbJob = dbJobs.Find(dbJob => dbJob.VeeamId == job.VeeamId && (!dbJob.Name.EqualsCI(job.Name) || dbJob.DeltedAt.HasValue));

                if (dbJob != null) {
                    // Clearing DeltedAt undoes the soft delete from the first pass or from an
                    // earlier call.
                    dbJob.DeltedAt = null;
                    dbJob.Name = job.Name;
                    dbContext.Update(dbJob);
                    dbContext.SaveChanges();
                }
            }

            // Matching uses dbJobs as loaded, before this pass adds to it, because the filter is
            // materialized by ToArray first.
            foreach (var job in jobs.Where(job => !dbJobs.Exists(dbJob => dbJob.VeeamId == job.VeeamId)).ToArray()) {
                var v = new VeeamO365JobsEntity {
                    DeviceId = deviceId,
                    Name     = job.Name,
                    VeeamId  = job.VeeamId
                };
                dbContext.Add(v);
                dbContext.SaveChanges();
                // Adding the new entity lets the caller see inserted jobs without querying again.
                dbJobs.Add(v);
            }

            return dbJobs;
        }



        /// <summary>
        /// Access is checked before any query. The object is found by its VeeamId among jobs of
        /// this device only, and FirstAsync throws when no such object exists.
        /// </summary>
        public async Task SetVeeamO365ObjectArchived(int deviceId, string veeamId, bool archived) {
            _securityContext.CheckDeviceAccess(deviceId);

            EnterpriseServerContext dbContext = _dbContextFactory.Create();

            var dbObject = await dbContext.VeeamO365Objects
                                          .Include(x => x.Job)
                                          .Where(x => x.VeeamId == veeamId && x.Job.DeviceId == deviceId)
                                          .FirstAsync();

            dbObject.IsArchived = archived;

            dbContext.Update(dbObject);
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Builds the edit model from the request values and the stored IsArchived flag. It uses
        /// the same device-scoped lookup as the setter, so an unknown object throws.
        /// </summary>
        public async Task<VeeamO365ObjectEditModel> GetVeeamO365ObjectEditModel(int deviceId, string veeamId) {
            _securityContext.CheckDeviceAccess(deviceId);

            EnterpriseServerContext dbContext = _dbContextFactory.Create();

            var dbObject = await dbContext.VeeamO365Objects
                                          .Include(x => x.Job)
                                          .Where(x => x.VeeamId == veeamId && x.Job.DeviceId == deviceId)
                                          .FirstAsync();

            return new VeeamO365ObjectEditModel {
                DeviceId   = deviceId,
                VeeamId    = veeamId,
                IsArchived = dbObject.IsArchived
            };
        }

        /// <summary>
        /// Same update as SetVeeamO365ObjectArchived, with the device, object id and flag taken
        /// from the model.
        /// </summary>
        public async Task SetVeeamO365ObjectEditModel(VeeamO365ObjectEditModel model) {
            _securityContext.CheckDeviceAccess(model.DeviceId);

            EnterpriseServerContext dbContext = _dbContextFactory.Create();

            var dbObject = await dbContext.VeeamO365Objects
                                          .Include(x => x.Job)
                                          .Where(x => x.VeeamId == model.VeeamId && x.Job.DeviceId == model.DeviceId)
                                          .FirstAsync();

            dbObject.IsArchived = model.IsArchived;

            dbContext.Update(dbObject);
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Checks access to the organization item and runs RequireOrganizationItem before the data
        /// provider creates the device. The returned int comes from that provider.
        /// </summary>
        public int CreateDeviceForApiKey(Guid guid, int orgItemId) {
            this._securityContext.CheckAccess(orgItemId);
            RequireOrganizationItem(orgItemId, nameof(CreateDeviceForApiKey), guid);
            return this._windowsAgentDataProvider.CreateDeviceForApiKey(guid, orgItemId);
        }

        /// <summary>
        /// Targets devices bound to this setting explicitly. For non-Client settings it also
        /// targets devices of the setting's organization item that match the device type and have
        /// no setting of their own. A failure for one device is logged and the loop goes on; any
        /// other failure is logged by the outer catch and nothing is rethrown.
        /// </summary>
        private void SendOrgDeviceSettingsChangedCommandsOrgLevel(WinAgentSettings setting) {
            try {
                this._taskManager.Write($"SendOrgDeviceSettingsChangedCommandsOrgLevel for settingId={setting.Id}, settingName={setting.Name}, settingType={setting.Type}");

                List<Int32> devices;
                using (EnterpriseServerContext dbContext = this._dbContextFactory.Create()) {
                    // Bound devices are taken from any organization, since the filter uses only
                    // SettingId.
                    devices = dbContext.Device.Where(x => x.SettingId == setting.Id).Select(x => x.ID).ToList();

                    // Built once and shared by every device, except where cloud-managed readiness
                    // needs its own copy.
                    OrganizationDeviceSettings orgSettings = GetOrgDeviceSettings(setting, null, setting.ItemId, null);
                    if (setting.Type != WinAgentSettingsType.Client) {
                        // Workstation settings select DeviceType 1 and every other non-Client type
                        // selects 0. Example: a Workstation setting for item 7 adds devices of
                        // item 7 with DeviceType 1 and SettingId null.
                        int deviceType = setting.Type == WinAgentSettingsType.Workstation ? 1 : 0;
                        devices.AddRange(dbContext.Device.Where(x => x.ItemID == setting.ItemId && x.DeviceType == deviceType && x.SettingId == null).Select(x => x.ID));
                    }

                    // For cloud-managed templates each device gets the settings built for its own
                    // readiness pair; one settings object is built per distinct pair.
                    Dictionary<int, (CloudUpdateReadiness, CloudUpdateReadinessReasons)> perDevicePair =
                        CloudUpdateModeResolver.IsCloudManaged(orgSettings.CloudUpdateTemplateMode)
                            ? dbContext.Device.Where(x => devices.Contains(x.ID))
                                       .Select(x => new { x.ID, x.CloudUpdateReadiness, x.CloudUpdateReadinessReasons })
                                       .ToDictionary(x => x.ID, x => ((CloudUpdateReadiness)x.CloudUpdateReadiness, (CloudUpdateReadinessReasons)x.CloudUpdateReadinessReasons))
                            : null;
                    // With cloud management on, 100 devices sharing 3 readiness pairs cause only 3
                    // calls to WithDeviceCloudUpdateReadiness. Devices without an entry in
                    // perDevicePair get the shared orgSettings.
                    var orgSettingsCache = new Dictionary<(CloudUpdateReadiness, CloudUpdateReadinessReasons), OrganizationDeviceSettings>();

                    foreach (int deviceId in devices) {
                        this._taskManager.Write($"Sending command for device {deviceId}");
                        try {
                            var command = new OrganizationDeviceSettingsChangedCommand {
                                Settings = perDevicePair != null && perDevicePair.TryGetValue(deviceId, out var pair)
                                    ? (orgSettingsCache.TryGetValue(pair, out OrganizationDeviceSettings cached)
                                        ? cached
                                        : orgSettingsCache[pair] = WithDeviceCloudUpdateReadiness(orgSettings, pair.Item1, pair.Item2))
                                    : orgSettings
                            };

                            // The command is given an expiry from
                            // GetSettingsCommandExpiredDateTimeUtc and is deleted when it expires.
                            this.AddDeviceCommand(deviceId, command, isDeleteOnCommandExpired: true, commandExpiredDateTimeUtc: GetSettingsCommandExpiredDateTimeUtc());
                        } catch (Exception ex) {
                            this._taskManager.WriteError(ex);
                        }
                    }
                }
            } catch (Exception ex) {
                this._taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Registers the schedule while acting on behalf of user 1 for package 1. It runs daily
        /// with an 86400-second interval inside a window covering the whole day. StartTime and
        /// NextRun are one minute in the past, so the first run time has already passed when the
        /// schedule is added. Each run may take up to 3600 seconds, and with HistoriesNumber 0 no
        /// history count is kept. Errors are logged, not thrown.
        /// </summary>
        public void AddSendOrgDeviceSettingsChangedCommandsSchedule(int settingId) {
            using (this._taskManager.StartTask("WINDOWS_AGENT", "AddSendOrgDeviceSettingsChangedCommandsSchedule")) {
                try {
                    this._securityContext.ExecuteBehalf(1, () => {
                                                            ISchedulerController schedulerController = this._schedulerController.Value;

                                                            var schedule = new ScheduleInfo {
                                                                                PackageId           = 1
                                                                              , TaskId              = "SCHEDULE_TASK_SEND_ORG_DEVICE_SETTINGS_CHANGED_COMMANDS"
                                                                              , ScheduleName        = $"Sending Device Settings Changed Commands For SettingId={settingId}"
                                                                              , ScheduleType        = ScheduleType.Daily
                                                                              , FromTime            = new DateTime(2000, 1, 1, 0, 0, 0)
                                                                              , ToTime              = new DateTime(2000, 1, 1, 23, 59, 59)
                                                                              , Interval            = 1 * 60 * 60 * 24
                                                                              , StartTime           = DateTime.Now.AddMinutes(-1)
                                                                              , NextRun             = DateTime.Now.AddMinutes(-1)
                                                                              , MaxExecutionTime    = 1 * 60 * 60 * 1
                                                                              , Priority            = SchedulePriority.High
                                                                              , Enabled             = true
                                                                              , MonthDay            = 1
                                                                              , WeekDays            = ScheduleWeekDays.Monday
                                                                              , HistoriesNumber     = 0
                                                                              , Parameters = new[] {
                                                                                                       new ScheduleTaskParameterInfo {
                                                                                                                                         // The parameter repeats the schedule's TaskId and
                                                                                                                                         // carries the setting id as a string typed Int under
                                                                                                                                         // SETTING_ID.
                                                                                                                                         TaskId         = "SCHEDULE_TASK_SEND_ORG_DEVICE_SETTINGS_CHANGED_COMMANDS"
                                                                                                                                       , DataType       = ScheduleTaskParameterType.Int
                                                                                                                                       , ParameterId    = "SETTING_ID"
                                                                                                                                       , ParameterValue = settingId.ToString()
                                                                                                                                     }
                                                                                                   }
                                                                            };

                                                            // AddScheduleInternal is called inside
                                                            // ExecuteBehalf, so it runs under user 1 and not the
                                                            // caller.
                                                            schedulerController.AddScheduleInternal(schedule);
                                                        }
                                                       );
                } catch (Exception ex) {
                    this._taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// A setting with an organization item is sent for that organization only. A setting
        /// without one is treated as a template, and each setting whose ParentId points to it is
        /// loaded and sent in turn. Only direct children are visited, and all errors are logged
        /// inside the task.
        /// </summary>
        public void SendOrgDeviceSettingsChangedCommands(int settingId) {
            using (this._taskManager.StartTask("WINDOWS_AGENT", "SendOrgDeviceSettingsChangedCommands")) {
                try {
                    WinAgentSettings setting = this.GetWinAgentSettings(settingId);
                    using (EnterpriseServerContext dbContext = this._dbContextFactory.Create()) {
                        if (setting.ItemId != null) {
                            SendOrgDeviceSettingsChangedCommandsOrgLevel(setting);
                        }
                        else {
                            // The context is used only for this child lookup; the org-level sends
                            // open their own contexts.
                            int[] settingIds = dbContext.WinAgentSettings.Where(x => x.ParentId == setting.Id).Select(x => x.Id).ToArray();
                            foreach (int id in settingIds) {
                                SendOrgDeviceSettingsChangedCommandsOrgLevel(this.GetWinAgentSettings(id));
                            }
                        }
                    }
                } catch (Exception ex) {
                    this._taskManager.WriteError(ex);
                }
            }
        }

        // Fingerprint of the cloud update mode and Cloud Update Settings values of a template.
        private static string GetDevicesGroupSyncInputs(WinAgentSettings settings) {
            // A missing template yields null, which compares as a distinct fingerprint from any
            // built string.
            if (settings == null) {
                return null;
            }

            WinAgentSettingsValue mode = settings[WinAgentSettingsKey.CloudUpdateMode];
            WinAgentSettingsValue cloudUpdateSettings = settings[WinAgentSettingsKey.CloudUpdateSettings];
            // Example: mode value 2 without user control and settings "abc" with user control give
            // "2|False|abc|True". Any change to these four parts changes the string.
            return $"{mode.Value}|{mode.AllowUserControl}|{cloudUpdateSettings.Value}|{cloudUpdateSettings.AllowUserControl}";
        }

        /// <summary>
        /// Collects the distinct organization item ids of settings whose parent is this template.
        /// Child settings without an organization item are skipped.
        /// </summary>
        private void StartDevicesGroupSyncForInheritingOrganizations(int parentSettingId) {
            using (this._taskManager.StartTask("WINDOWS_AGENT", "StartDevicesGroupSyncForInheritingOrganizations")) {
                try {
                    using (EnterpriseServerContext dbContext = this._dbContextFactory.Create()) {
                        List<int> orgItemIds = dbContext.WinAgentSettings
                                                        .Where(x => x.ParentId == parentSettingId && x.ItemId != null)
                                                        .Select(x => x.ItemId.Value)
                                                        .Distinct()
                                                        .ToList();

                        // No inheriting organization means no sync is started.
                        if (orgItemIds.Count == 0) {
                            return;
                        }

                        // The text names the cause of the sync and the template id.
                        StartDevicesGroupSync(orgItemIds, $"a cloud update change of shared template Id={parentSettingId}");
                    }
                } catch (Exception ex) {
                    // Failures are logged with the template id and not rethrown.
                    this._taskManager.WriteError(ex, $"Error starting devices group sync for organizations inheriting template Id={parentSettingId}");
                }
            }
        }

    }
}
