/*
 * Opens a ScreenConnect host session for a device, syncs Veeam O365 backup data reported by a
 * device into the database, and reads organization settings through a short-lived cache.
 * GetScreenConnectFrameUrl checks access, then GetScHostSession validates the ID and gets the
 * session through GetScreenConnectSession, which builds the connection from the device's agent
 * settings. If getting a pass fails, it tries the ID the agent reported, queues a client
 * reinstall, or looks up the session by name. SyncVeeamO365Backups runs inside a task scope and
 * uses one database context. It updates jobs first, then each job's objects, then that job's
 * sessions, which need the object rows to link to. The two org-settings helpers share
 * _agentHotPathCache with five-minute entries and turn failures into null.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Returns a host pass for the device's remote session, passing 3600 to GetHostPass. On
        /// failure it uses recovery paths that either return a pass from another session or throw
        /// with a message for the user.
        /// </summary>
        public string GetScreenConnectFrameUrl(int deviceId, Guid deviceGuid, string screenConnectId,
            string clientIp, string userName)
        {
            // Access is checked for both the numeric ID and the GUID, so the caller must be
            // allowed to reach the device under each form.
            _securityContext.CheckDeviceAccess(deviceId);
            _securityContext.CheckDeviceAccess(deviceGuid);
            // Throws when the ID is empty, is not a GUID, or ScreenConnect is not configured. Past
            // this line, screenConnectId is known to be non-empty.
            var session = GetScHostSession(deviceId, deviceGuid, screenConnectId, clientIp, userName);

            try
            {
                return session.GetHostPass(3600);
            }
            catch
            {
                // If the session exists, the failure is not about a missing session, so the
                // original exception is rethrown unchanged.
                if (session.Exists()) throw;

                // The device is found by GUID only to get its ID, then loaded again with true so
                // its stored Info JSON can be read.
                var deviceInfo = GetDevice(GetDevice(deviceGuid).ID, true);
                var infoJObject = JsonHelper.DeserializeExcludingNulls(deviceInfo.Info);
                // The null-conditional chain yields null when Info is missing or has no
                // SystemInfo.ScreenConnectID.
                var agentScreenConnectId =
                    infoJObject?["SystemInfo"]?["ScreenConnectID"]?.ToString();

                // When the caller's ID already equals the agent-reported one, no better ID exists,
                // so a client reinstall is requested instead.
                if (screenConnectId.Equals(agentScreenConnectId, StringComparison.InvariantCultureIgnoreCase))
                {
                    try
                    {
                        // Any exception from queuing the reinstall is replaced by a generic
                        // message, and the inner exception is dropped.
                        ReinstallScreenConnectClient(deviceId);
                    }
                    catch
                    {
                        throw new Exception(
                            "Session not found. Failed to send Command to reinstall ScreenConnect Client...");
                    }
                }
                else
                {
                    // Retries with the agent's ID. This ends after one step: if the retry fails,
                    // the two IDs are now equal, so the retry takes the reinstall branch. It
                    // cannot recurse again.
                    if (!string.IsNullOrEmpty(agentScreenConnectId))
                        return GetScreenConnectFrameUrl(deviceId, deviceGuid, agentScreenConnectId, clientIp, userName);
                }

                // Last fallback, a lookup by name in the form "<orgId>-<device name>". For
                // example, org "acme" and device "PC01" give "acme-PC01". With no organization,
                // the null orgId joins as empty and the name becomes "-PC01".
                var deviceName = GetUniqueDeviceName(deviceId);
                var organization = _exchangeServerController.Value.GetOrganization(deviceInfo.ItemID);
                var orgId = organization?.OrganizationId;
                var sessionName = orgId + "-" + deviceName;
                // FindSessions results are narrowed to an exact name match, ignoring case.
                var currentSession = session.Interface.FindSessions(sessionName)
                    .FirstOrDefault(x => x.Name.Equals(sessionName, StringComparison.InvariantCultureIgnoreCase));

                if (currentSession != null) return currentSession.GetHostPass(3600);

                throw new Exception(
                    "Session not found. Command to reinstall ScreenConnect Client was sent to Device. Please try again after 5-10 minutes...");
            }
        }

        /// <summary>
        /// Flattens the events of each connection in the session into telemetry rows. The window
        /// includes both startDate and endDate, and a connection with no participant name is
        /// labeled "Guest".
        /// </summary>
        public ScreenConnectTelemetry[] GetScreenConnectTimeLineTelemetry(Guid deviceGuid, string sessionId,
            DateTime startDate, DateTime endDate)
        {
            _securityContext.CheckDeviceAccess(deviceGuid);
            var session = GetScreenConnectSession(deviceGuid, sessionId);

            // A null session (ScreenConnect not configured) or a session with no connection
            // details gives an empty array, not an error.
            if (session?.Details?.Connections != null)
            {
                return session.Details.Connections
                    .SelectMany(
                        x => x.Events
                            .Where(@event => @event.Time >= startDate && @event.Time <= endDate)
                            .Select(y => new ScreenConnectTelemetry
                            {
                                Name = !string.IsNullOrEmpty(x.ParticipantName) ? x.ParticipantName : "Guest",
                                Time = y.Time,
                                Type = y.EventType
                            }))
                    .ToArray();
            }

            return Array.Empty<ScreenConnectTelemetry>();
        }
        /// <summary>
        /// Treats the stored setting as a vault reference name only when it starts with
        /// "ScreenConnectPassword-". For example, "ScreenConnectPassword-7" is looked up in the
        /// vault. A value without that prefix, or a failed vault lookup, falls back to the raw
        /// setting value.
        /// </summary>
        private string GetScreenConnectPasswordFromVault(WinAgentSettings settings)
        {
            if (settings.HasValue(WinAgentSettingsKey.ScreenConnectPassword))
            {
                var referenceName = settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue;
                if (referenceName?.StartsWith("ScreenConnectPassword-") == true)
                {
                    if (_systemController.Value.TryGetPasswordFromVault(referenceName, out var password))
                        return password;
                }
            }
            return settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue;
        }

        /// <summary>
        /// Builds an SCHostInterface from the URL, user and password in the device's agent settings
        /// and asks it for the session. Returns null when any of the three stays empty, and callers
        /// read that as not configured.
        /// </summary>
        private SCHostSession GetScreenConnectSession(Guid deviceGuid, string sessionId)
        {
            var settings = GetWinAgentSettingsByDeviceGuid(deviceGuid, true);
            var url = settings[WinAgentSettingsKey.ScreenConnectUrl].StringValue;
            var userName = settings[WinAgentSettingsKey.ScreenConnectUserName].StringValue;
            var password = settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue;
            if (string.IsNullOrEmpty(url)) url = settings[WinAgentSettingsKey.ScreenConnectUrl]?.StringValue;

            var allowUseCredentialsForPeers =
                settings[WinAgentSettingsKey.AllowUseCredentialsForPeers].BoolValue ?? false;

            // Only when both credentials are empty and the policy allows peer credentials does it
            // read the user again and resolve the password through the vault helper.
            if (string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(password) && allowUseCredentialsForPeers)
            {
                userName = settings[WinAgentSettingsKey.ScreenConnectUserName].StringValue;
                password = GetScreenConnectPasswordFromVault(settings);
            }

            return string.IsNullOrEmpty(url) || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password)
                ? null
                : new SCHostInterface(url, userName, password).GetHostSessionInfo(sessionId);
        }

        /// <summary>
        /// Checks the ID's format and configuration before any session is used, and writes a device
        /// log entry for each session that starts.
        /// </summary>
        private SCHostSession GetScHostSession(int deviceId, Guid deviceGuid, string screenConnectId,
            string clientIp, string userName)
        {
            if (string.IsNullOrEmpty(screenConnectId)) throw new Exception("ScreenConnectID is null or empty");
            // The ID must parse as a GUID. If it does not, a reinstall is queued and an exception
            // is thrown either way, so this branch never returns.
            var result = Guid.TryParse(screenConnectId, out _);
            if (!result)
            {
                try
                {
                    ReinstallScreenConnectClient(deviceId);
                }
                catch
                {
                    throw new Exception(
                        "Invalid SessionId. Failed to send Command to reinstall ScreenConnect Client...");
                }

                throw new Exception(
                    "Invalid SessionId. Command to reinstall ScreenConnect Client was sent to Device. Please try again after 5-10 minutes...");
            }

            var session = GetScreenConnectSession(deviceGuid, screenConnectId);
            if (session is null) throw new Exception("ScreenConnect is not configured in policies");

            _ = _securityContext.User;
            // The log line uses local server time together with the user name and IP given by the
            // caller.
            AddDeviceLog(deviceId, WriteLogCommandLogType.Info, "ScreenConnectIntegration",
                $"ScreenConnect session started (Date: {DateTime.Now}, User: {userName}, IP: {clientIp})");

            return session;
        }

        /// <summary>
        /// Writes the device GUID and name to the task log. Any exception is written to the task as
        /// an error and then rethrown, so the caller still sees the failure.
        /// </summary>
        public void SyncVeeamO365Backups(Guid deviceGuid, VeeamO365Package package)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "SyncVeeamO365Backups"))
            {
                _taskManager.Write("DeviceGuid", deviceGuid.ToString());
                try
                {
                    // Uses the check that covers all organizations, unlike the per-device checks
                    // used by the ScreenConnect methods.
                    _securityContext.CheckDeviceAccessAllOrganizations(deviceGuid);
                    var deviceIdName = _windowsAgentDataProvider.GetDeviceIdName(deviceGuid);
                    var deviceId = deviceIdName.Key;
                    _taskManager.Write($"DeviceName={deviceIdName.Value}, DeviceId={deviceId}");
                    _taskManager.ItemName = deviceIdName.Value;
                    // A single context is shared by every update below, and each helper saves its
                    // own changes step by step.
                    var dbContext = _dbContextFactory.Create();
                    var jobs = UpdateVeeamO365Jobs(dbContext, package.Jobs, deviceId);
                    foreach (var job in package.Jobs)
                    {
                        // First throws if a package job has no matching row among the updated
                        // jobs, and that stops the whole sync.
                        var dbJob = jobs.First(x => x.VeeamId == job.VeeamId);
                        // The returned object rows, including new ones, are passed to the session
                        // step so session objects can link to them.
                        var objects = UpdateVeeamO365Objects(dbContext, job.Objects, dbJob.Id);
                        UpdateVeeamO365JobSessions(dbContext, job.Sessions, objects, dbJob.Id);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Replaces each reported session. A stored session with the same VeeamId in this job is
        /// deleted with its object rows, then inserted again with its logs and objects.
        /// </summary>
        private void UpdateVeeamO365JobSessions(Data.Entity.EnterpriseServerContext dbContext,
            List<VeeamO365JobSession> sessions, List<Data.Entity.Entities.VeeamO365ObjectsEntity> objects, int jobId)
        {
            foreach (var session in sessions)
            {
                var dbSession = dbContext.VeeamO365JobSessions.FirstOrDefault(
                    dbSess => dbSess.VeeamId == session.VeeamId && dbSess.JobId == jobId);
                if (dbSession is not null)
                {
                    foreach (var obj in dbContext.VeeamO365JobSessionObjects.Where(x => x.SessionId == dbSession.Id))
                    {
                        _taskManager.Write($"Delete VeeamO365JobSessionObject - {obj.Id}");
                        dbContext.Remove(obj);
                    }

                    // The object rows are saved as deleted before the session row is removed, so
                    // the session is never deleted while rows still point to it.
                    dbContext.SaveChanges();

                    dbContext.VeeamO365JobSessions.Remove(dbSession);
                    _taskManager.Write($"Delete VeeamO365JobSession -  {dbSession.Id}");

                    dbContext.SaveChanges();
                }

                var dbJobSession = new Data.Entity.Entities.VeeamO365JobSessionsEntity
                {
                    JobId = jobId,
                    VeeamId = session.VeeamId,
                    StartDateUtc = session.StartDateUtc,
                    EndDateUtc = session.EndDateUtc,
                    Status = (int)session.Status!
                };

                dbContext.Add(dbJobSession);
                _taskManager.Write($"Insert VeeamO365JobSession - {session.VeeamId}");

                // Saving here gives dbJobSession its generated Id, which the log and object rows
                // below need as their SessionId.
                dbContext.SaveChanges();

                foreach (var log in session.Logs)
                {
                    var dbLog = new Data.Entity.Entities.VeeamO365JobSessionLogsEntity
                    {
                        SessionId = dbJobSession.Id,
                        VeeamId = log.VeeamId,
                        StartDateUtc = log.StartDateUtc,
                        EndDateUtc = log.EndDateUtc,
                        Title = log.Title
                    };
                    dbContext.Add(dbLog);
                }

                _taskManager.Write($"Insert VeeamO365JobSessionLog - {session.Logs.Count}");

                dbContext.SaveChanges();

                foreach (var obj in session.Objects)
                {
                    // A match needs the same type. User IDs are compared as parsed GUIDs, so case
                    // or format differences still match, and a user ID that is not a GUID throws.
                    // Other types are compared as exact strings.
                    var veeamObject = objects.FirstOrDefault(dbObj =>
                        dbObj.Type == (int)obj.ObjectType && (obj.ObjectType == VeeamO365ObjectType.User
                            ? new Guid(dbObj.VeeamId) == new Guid(obj.VeeamObjectId)
                            : dbObj.VeeamId == obj.VeeamObjectId));
                    var dbLog = new Data.Entity.Entities.VeeamO365JobSessionObjectsEntity
                    {
                        SessionId = dbJobSession.Id,
                        ObjectId = veeamObject?.Id,
                        VeeamObjectId = obj.VeeamObjectId,
                        ObjectType = (int)obj.ObjectType,
                        ObjectName = veeamObject?.Name ?? obj.ObjectName,
                        Status = (int)obj.Status
                    };
                    dbContext.Add(dbLog);
                }

                _taskManager.Write($"Insert  VeeamO365JobSessionObject - {session.Objects.Count}");

                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Syncs a job's object rows in three passes: soft-delete rows no longer reported, update
        /// or restore rows that changed, and insert new VeeamIds. The returned list holds every row
        /// for the job, including soft-deleted ones.
        /// </summary>
        private static List<Data.Entity.Entities.VeeamO365ObjectsEntity>
            UpdateVeeamO365Objects(Data.Entity.EnterpriseServerContext dbContext,
                ICollection<VeeamO365Object> objects, int jobId)
        {
            var dbObjects = dbContext.VeeamO365Objects.Where(x => x.JobId == jobId)
                .ToList();
            // The filter is copied to an array before the loop. Marking a row deleted only sets
            // DeltedAt to local time and keeps the row.
            foreach (var dbJob in dbObjects.Where(dbJob =>
                         !dbJob.DeltedAt.HasValue && objects.All(job => job.VeeamId != dbJob.VeeamId)).ToArray())
            {
                dbJob.DeltedAt = DateTime.Now;
                dbContext.Update(dbJob);
                dbContext.SaveChanges();
            }

            foreach (var obj in objects)
            {
                // Find returns a row only when it needs a change: a name that differs ignoring
                // case, a different type, or a soft delete. Rows that already match are left
                // alone.
                var dbObj = dbObjects.Find(dbObj =>
                    dbObj.VeeamId == obj.VeeamId &&
                    (!dbObj.Name.EqualsCI(obj.Name) || dbObj.Type != (int)obj.Type || dbObj.DeltedAt.HasValue));

                if (dbObj is not null)
                {
                    dbObj.DeltedAt = null;
                    dbObj.Name = obj.Name;
                    dbObj.Type = (int)obj.Type;
                    dbContext.Update(dbObj);
                    dbContext.SaveChanges();
                }
            }

            // Pass three inserts VeeamIds with no stored row. Each new entity is saved and then
            // added to dbObjects, so the returned list carries its generated Id.
            foreach (var obj in objects.Where(obj => !dbObjects.Exists(dbJob => dbJob.VeeamId == obj.VeeamId))
                         .ToArray())
            {
                var dbObj = new Data.Entity.Entities.VeeamO365ObjectsEntity
                {
                    JobId = jobId,
                    Name = obj.Name,
                    VeeamId = obj.VeeamId,
                    Type = (int)obj.Type
                };
                dbContext.Add(dbObj);
                dbContext.SaveChanges();
                dbObjects.Add(dbObj);
            }

            return dbObjects;
        }

        /// <summary>
        /// Returns the target O365 tenant id:
        /// destination org's O365 tenant id while migration mode is on,
        /// device's own org tenant id otherwise.
        /// Null when no tenant resolves.
        /// </summary>
        private string GetMigrationDestinationTenantId(Providers.Base.HostedSolution.OrganizationGeneralSettings deviceOrgSettings, DeviceInfoLite device)
        {
            var tenantOrgId = deviceOrgSettings?.OrgMigrationModeEnabled == true
                ? deviceOrgSettings?.OrgMigrationModeDestinationOrgItemId
                : device?.ItemId;

            if (tenantOrgId == null) return null;
            try
            {
                // Tenant IDs are cached per organization item ID for five minutes. The tenant GUID
                // is stored as a string, and a null tenant becomes null.
                var cacheKey = $"agent_org_o365_tenant_{tenantOrgId.Value}";
                if (!_agentHotPathCache.TryGetValue(cacheKey, out string cached))
                {
                    var tenantId = _organizationController.Value.GetOrganizationO365TenantId(tenantOrgId.Value);
                    cached = tenantId?.ToString();
                    _agentHotPathCache.Set(cacheKey, cached, TimeSpan.FromMinutes(5));
                }
                return cached;
            }
            catch (Exception ex)
            {
                // A failed lookup is logged to the task and returns null, which callers cannot
                // tell apart from having no tenant.
                _taskManager.WriteError(ex, $"Can't get Migration Destination Tenant ID (mode {deviceOrgSettings?.OrgMigrationModeEnabled}) for OrgItemId {tenantOrgId.Value}.");
                return null;
            }
        }

        /// <summary>
        /// An explicit itemId wins. Because ?? stops at the first non-null value, device.Value is
        /// read only when itemId is null, and 0 is used when neither gives an ID.
        /// </summary>
        private Providers.Base.HostedSolution.OrganizationGeneralSettings GetDeviceOrgSettings(Lazy<DeviceInfoLite> device, int? itemId)
        {
            try
            {
                var orgItemId = itemId ?? device.Value?.ItemId ?? 0;
                var cacheKey = $"agent_org_general_settings_{orgItemId}";
                if (!_agentHotPathCache.TryGetValue(cacheKey, out Providers.Base.HostedSolution.OrganizationGeneralSettings cached))
                {
                    cached = _organizationController.Value.GetOrganizationGeneralSettings(orgItemId);
                    // The result is cached for five minutes under the item ID, so settings changes
                    // can take up to that long to show here.
                    _agentHotPathCache.Set(cacheKey, cached, TimeSpan.FromMinutes(5));
                }
                return cached;
            }
            catch (Exception ex)
            {
                // The error message reads device.Value, so the lazy device is loaded here even
                // when an itemId was given.
                _taskManager.WriteError(ex, $"Can't get Device Org Settings for {device.Value?.ItemId}.");
                return null;
            }
        }
    }
}
