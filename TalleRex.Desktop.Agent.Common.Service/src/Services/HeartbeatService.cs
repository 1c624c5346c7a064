/*
 * Sends this agent's periodic heartbeat to the server, choosing between a full report and a light
 * ping, then runs any commands the server sends back. Heartbeat is the entry point: it refuses
 * overlapping calls, counts beats, gets an access model, calls SendHeartbeat, pushes optional IoT
 * data, flushes DEX data and hands the returned payload to ExecuteReturnedCommands. SendHeartbeat
 * runs entirely under lockObj, which it shares with Stop, and decides whether a light ping is
 * enough by comparing against _lastHeartbeat and InfoService.InfoCached. A successful full
 * heartbeat refreshes both the in-memory cache and a persisted copy, which the constructor reads
 * back on the next start.
 */
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.CommandRunners;
using TalleRex.Desktop.Agent.Common.Service.Model;
using TalleRex.Desktop.Agent.Common.Service.Services.AdSync;
using TalleRex.Desktop.Agent.Common.Service.Services.Diagnostics;
using TalleRex.Desktop.Agent.Common.Service.Services.Intall;
using TalleRex.Desktop.Agent.Common.Service.Services.Telemetry;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.ServiceProcess;
using System.Threading;
using DeviceSettings = TalleRex.Desktop.Agent.Common.Service.Setting.DeviceSettings;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Provides a mechanism for tracking heartbeat to TalleRex Enterprise Server.
    /// </summary>
    public class HeartbeatService : Singleton<HeartbeatService>
    {
        /// <summary>
        /// Record of the last successful full heartbeat, which SendHeartbeat compares against to
        /// decide whether a light ping is enough.
        /// </summary>
        private class HeartbeatCache
        {
            public Guid UserGuid { get; set; }
            public string UserName { get; set; }
            public string DeviceName { get; set; }
            /// <summary>
            /// Holds the serialized request JSON, but only in memory. The persisted copy written in
            /// SendHeartbeat leaves this out, so a cache loaded at startup never matches the
            /// message comparison.
            /// </summary>
            public string Message { get; set; }
            public DateTime Date { get; set; }
        }
        /// <summary>
        /// LightHeartbeat's outcome; HasCommands true makes SendHeartbeat go on to a full heartbeat
        /// so the server can return its commands.
        /// </summary>
        private class LightHeartbeatPayload
        {
            public HeartbeatResult Result { get; set; }
            public bool HasCommands { get; set; }
        }
        /// <summary>
        /// Timeout in minutes for the next heartbeat.
        /// </summary>
        private const int HeartbeatTimeoutInMinutes = 180;
        /// <summary>
        /// Null until a full heartbeat succeeds or a persisted cache is loaded; ResetCache sets it
        /// back to null.
        /// </summary>
        private HeartbeatCache _lastHeartbeat;
        /// <summary>
        /// Beat counter used only by ResetAllSettingsEveryNBeat; it is not persisted, so it starts
        /// again from zero in each process.
        /// </summary>
        private int _currentBeat = 0;
        private bool _stoped;
        /// <summary>
        /// Reentrancy flag for Heartbeat, changed only through Interlocked: 1 while a heartbeat
        /// runs, 0 otherwise.
        /// </summary>
        private int _heartbeating;
        /// <summary>
        /// Shared by SendHeartbeat and Stop, so Stop blocks until any running SendHeartbeat has
        /// finished.
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        /// Common constructor.
        /// </summary>
        private HeartbeatService()
        {
            try
            {
                // A read or parse failure is only logged, which leaves _lastHeartbeat null, so the
                // first heartbeat is a full one.
                HeartbeatCache lastHeartbeat = DeviceSettingsHelper.Get<HeartbeatCache>(DeviceSettings.Inst, DeviceSettingKeys.HeartbeatCache);
                _lastHeartbeat = lastHeartbeat;
                Log.Info(lastHeartbeat != null ? $"HeartbeatCache: UserName: {lastHeartbeat.UserName?.Ellipsis(10)}, UserGuid: {lastHeartbeat.UserGuid.ToString().Ellipsis(10)}, Date: {lastHeartbeat.Date}" : "HeartbeatCache: null");
            }
            catch (Exception e)
            {
                Log.Error(e, "HeartbeatCache read error");
            }
        }

        private void ResetAllSettingsEveryNBeat()
        {
            Log.Info($"Current beat: {_currentBeat}");
            // The counter is checked before it is incremented, so the reset runs on calls where
            // the counter is 5, 10, 15 and so on. The first call sees 0 and does not reset, and
            // the sixth call sees 5 and does.
            if ((_currentBeat > 0) && (_currentBeat % 5 == 0))
            {
                SystemSettingsService.Inst.ResetOrgAndDeviceSettings();
            }
            _currentBeat++;
        }

        /// <summary>
        /// Resets the last heartbeat cache.
        /// </summary>
        public void ResetCache()
        {
            _lastHeartbeat = null;
            DeviceSettingsHelper.Set<HeartbeatCache>(DeviceSettings.Inst, DeviceSettingKeys.HeartbeatCache, null);
        }

        /// <summary>
        /// Sends a basic heartbeat to the Server Manager with diagnostic data to ensure the communication is still open.
        /// </summary>
        public HeartbeatResult Heartbeat(bool isFull, Guid userGuid, string loggedUserName, string userToken)
        {
            // Atomically claims the flag. A second caller arriving while a heartbeat is still
            // running returns Successful at once without contacting the server.
            if (Interlocked.CompareExchange(ref _heartbeating, 1, 0) != 0)
            {
                Log.Warn("Heartbeat: previous heartbeat still running, skipping this one.");
                return HeartbeatResult.Successful;
            }

            try
            {
                // Runs before the access model is fetched, so a reset also happens on beats that
                // fail later on.
                ResetAllSettingsEveryNBeat();

                AgentAccessModel accessModel = SystemApiService.Inst.GetAgentAccessModel();
                if (accessModel == null)
                {
                    Log.Error("Heartbeat GetAgentAccessModel failed.");
                    // When no access model is available, the method returns before any heartbeat,
                    // IoT update, DEX flush or command runs. The finally block still releases the
                    // flag.
                    return HeartbeatResult.Failed;
                }

                // SendHeartbeat catches its own failures and always returns an object, so the code
                // below can read Result and Payload directly.
                HeartbeatPayloadResult heartbeatPayloadResult = SendHeartbeat(accessModel, userGuid, loggedUserName, userToken);
                if (AzureIoTService.Inst.IsIoTEnabled())
                {
                    SendIoTHeartbeat();
                }

                try
                {
                    // Flush errors are caught here so that a DEX failure cannot stop the returned
                    // commands from running.
                    Services.Diagnostics.DeviceDexMonitorService.Inst.FlushToServer();
                }
                catch (Exception exFlush)
                {
                    Log.Error(exFlush, "DeviceDexMonitorService FlushToServer failed in heartbeat");
                }

                //Executes returned commands
                if (isFull || heartbeatPayloadResult.Payload?.CommandsToExecute != null)
                {
                    // This runs for a full call even when Payload is null; ExecuteReturnedCommands
                    // then only logs and returns.
                    ExecuteReturnedCommands(heartbeatPayloadResult.Payload, accessModel);
                }

                return heartbeatPayloadResult.Result;

            }
            finally
            {
                // Clears the reentrancy flag on every exit path, including early returns and
                // exceptions, so later heartbeats are not skipped forever.
                Interlocked.Exchange(ref _heartbeating, 0);
            }
        }

        /// <summary>
        /// Sends a small POST that carries only the user guid. It returns Successful when the call
        /// completes, UnauthorizedAccess on HTTP 401 or 403, and Failed otherwise.
        /// </summary>
        private LightHeartbeatPayload LightHeartbeat(Guid? userGuid, AgentAccessModel accessModel)
        {
            Log.Info("LightHeartbeat started");
            try
            {
                string apiUrl = SystemApiService.Inst.GetApiKey()?.Url;
                if (string.IsNullOrEmpty(apiUrl))
                {
                    Log.Info("Api Url is null");
                    return new LightHeartbeatPayload { Result = HeartbeatResult.Failed };
                }

                // A null userGuid adds an empty value after "userGuid=", and a Guid adds its
                // standard hyphenated text form.
                string url = $"{apiUrl}/api/v2/heartbeats/LightHeartbeat?userGuid=" + userGuid;

                string responseJson = SystemApiService.Inst.UploadString(accessModel, url, "");

                // parse HasCommands from response (backward-compat: old server returns only result enum)
                bool hasCommands = false;
                // An empty body, or one that cannot be parsed as LightHeartbeatResult, leaves
                // hasCommands false. The result is still Successful, because the call itself
                // completed.
                if (!string.IsNullOrEmpty(responseJson))
                {
                    try
                    {
                        var parsed = Newtonsoft.Json.JsonConvert.DeserializeObject<LightHeartbeatResult>(responseJson);
                        hasCommands = parsed?.HasCommands == true;
                    }
                    catch {}
                }

                Log.Info($"LightHeartbeat executed successfully. HasCommands={hasCommands}");
                return new LightHeartbeatPayload { Result = HeartbeatResult.Successful, HasCommands = hasCommands };
            }
            catch (Exception e)
            {
                Log.Error(e, "LightHeartbeat unexpected failed.");
                Log.WriteWebException(e as WebException);
                // The using block disposes the error response. Only a WebException that carries an
                // HTTP response can produce UnauthorizedAccess; every other exception yields
                // Failed.
                using (HttpWebResponse response = (e as WebException)?.Response as HttpWebResponse)
                {
                    if (response != null && response.StatusCode == HttpStatusCode.Forbidden ||
                        response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return new LightHeartbeatPayload { Result = HeartbeatResult.UnauthorizedAccess };
                    }
                    return new LightHeartbeatPayload { Result = HeartbeatResult.Failed };
                }
            }
        }

        /// <summary>
        /// Pushes firewall states, location and the device guid to the IoT device twin, then sends
        /// telemetry. Any exception, including a null info object, is logged and swallowed, so the
        /// heartbeat itself is unaffected.
        /// </summary>
        private void SendIoTHeartbeat()
        {
            Log.Info($"SendIoTHeartbeat is started");
            try
            {
                var iotUpdatedData = new Dictionary<string, string>();

                // Prefers the cached info JSON; it calls GetInfo, which also refreshes the cache,
                // only when nothing is cached yet.
                var deviceInfoFirewall = (string.IsNullOrEmpty(InfoService.Inst.InfoCached)
                    ? InfoService.Inst.GetInfo()
                    : JsonConvert.DeserializeObject<AgentInfo>(InfoService.Inst.InfoCached)).SystemInfo.Firewall;

                iotUpdatedData["FirewallDomainNetworksStatus"] = deviceInfoFirewall.IsDomainNetworksEnabled.ToString();
                iotUpdatedData["FirewallPrivateNetworksStatus"] = deviceInfoFirewall.IsHomeOrWorkNetworksEnabled.ToString();
                iotUpdatedData["FirewallPublicNetworksStatus"] = deviceInfoFirewall.IsPublicNetworksEnabled.ToString();

                iotUpdatedData["Location"] = GeolocationService.Inst.Location;
                iotUpdatedData["DS_DeviceGuid"] = GuidService.Inst.GetDeviceGuid().ToString();

                AzureIoTService.Inst.UpdateDeviceTwin(iotUpdatedData);

                TelemetryService.Inst.SendTelemetry();
                Log.Info($"SendIoTHeartbeat is ended");            
            }
            catch (Exception e)
            {
                Log.Error(e, "Azure IoT Heartbeat unexpected failed.");
            }


        }

        /// <summary>
        /// Builds and posts the full heartbeat unless one of the two light-ping paths can answer
        /// instead. It records the cache on success and maps server and HTTP errors to
        /// HeartbeatResult values.
        /// </summary>
        private HeartbeatPayloadResult SendHeartbeat(AgentAccessModel accessModel, Guid userGuid, string loggedUserName, string userToken)
        {
            lock (lockObj)
            {
                // Once Stop has set _stoped, every later call ends here with Failed. Nothing in
                // this class clears the flag.
                if (_stoped)
                {
                    Log.Warn("Heartbeat: service was stopped");
                    return new HeartbeatPayloadResult { Result = HeartbeatResult.Failed };
                }

                // hasisiot is true when IoT is not enabled, and in that case both light-heartbeat
                // shortcuts below are skipped and every beat is a full one.
                var hasisiot = !AzureIoTService.Inst.IsIoTEnabled();

                // Takes a local copy so that the later check at the cache update can tell whether
                // ResetCache cleared _lastHeartbeat while this request was running.
                HeartbeatCache lastHeartbeat = _lastHeartbeat;
                //we need to check device name for cases when admin renames device in portal
                string deviceName = WindowsService.Inst.DeviceName;
                // Runs before the light-heartbeat check, so a rename is reported even on beats
                // that end up as light pings.
                HandleDeviceRenamed(deviceName);

                //check whether it's our first heartbeat after moving from another server
                bool isFirstHeartbeat = DeviceSettingsHelper.Get<bool>(DeviceSettings.Inst, DeviceSettingKeys.FirstHeartbeat);
                //check whether the last heartbeat was done less then HeartbeatTimeoutInMinutes and
                //it was done by the same user and device. If it's ok then just do lightHeartbeat with less information sending
                if (!hasisiot && !isFirstHeartbeat && lastHeartbeat != null && lastHeartbeat.UserGuid == userGuid && lastHeartbeat.UserName == loggedUserName)
                {
                    if (lastHeartbeat.DeviceName == null || lastHeartbeat.DeviceName == deviceName)
                    {
                        // The light path needs a recent full beat and existing cached info. With
                        // the 180-minute window, a full beat at 10:00 allows light pings until
                        // just before 13:00, and a call at 13:00 sends a full heartbeat.
                        if (lastHeartbeat.Date.AddMinutes(HeartbeatTimeoutInMinutes) > DateTime.Now && InfoService.Inst.InfoCached != null)
                        {
                            Log.Info("Heartbeat: timeout is not elapsed. Sending LightHeartbeat...");
                            var lightResult = LightHeartbeat(userGuid, accessModel);
                            // When the server reports pending commands, control falls through to
                            // the full heartbeat, because only the full response carries
                            // CommandsToExecute.
                            if (lightResult.HasCommands)
                            {
                                Log.Info("LightHeartbeat: server has commands — proceeding with full heartbeat.");
                                // fall through to full heartbeat below
                            }
                            else
                            {
                                return new HeartbeatPayloadResult { Result = lightResult.Result };
                            }
                        }
                    }
                }

                // GetInfo returns null when the info is unchanged and there is no local user data,
                // or when it fails. The model is then sent with Info set to null.
                AgentInfo agentInfo = InfoService.Inst.GetInfo();

                AgentResult payload = null;
                try
                {
                    string url = accessModel.ApiUrl + "/api/v2/heartbeats/Heartbeat";

                    //The DeviceName is sent in the JSON directly rather than reading it on the server from the WindowsAgent table.
                    //This is because in some scenarios the server cannot contact the device as the server name is no longer resolvable.
                    //In this case when the heartbeat is received the server has to look up the server name from the incoming IP address.
                    //In certain network scenarios this can lead to a server name that isn't correct so lets still include it in the heartbeat
                    //so this can be corrected.
                    HeartbeatModel model = new HeartbeatModel
                    {
                        Guid = userGuid,
                        UserName = loggedUserName,
                        DeviceName = deviceName,
                        Info = agentInfo,
                        IsRemoteAd = AdSyncService.Inst.IsAdSyncEnabled(),
                        NeedAzureIoT = !AzureIoTService.Inst.IsIoTEnabled(),
                        FirstHeartbeat = isFirstHeartbeat
                    };

                    Log.Info($"Heartbeat command: Url: {accessModel.ApiUrl}, Guid {model.Guid.Ellipsis(10)}, UserName {model.UserName?.Ellipsis(10)}, DeviceName {model.DeviceName?.Ellipsis(10)}, ApiKey {model.ApiKey?.Ellipsis(10)}.");

                    // The serialized request is both sent and used as the Message for later
                    // comparison, so identical user, device, info and flags produce identical
                    // JSON.
                    string requestModel = JsonConvert.SerializeObject(model);
                    if(!hasisiot)
                    { 
                        // Message is filled only in memory after a success, so this can match only
                        // after a full heartbeat earlier in the same process.
                        if (lastHeartbeat?.Message == requestModel)
                        {
                            Log.Info("Heartbeat: messages are the same. Sending LightHeartbeat...");
                            var lightResult = LightHeartbeat(userGuid, accessModel);
                            if (lightResult.HasCommands)
                            {
                                Log.Info("LightHeartbeat: server has commands — proceeding with full heartbeat.");
                                // fall through to full heartbeat below
                            }
                            else
                            {
                                return new HeartbeatPayloadResult { Result = lightResult.Result };
                            }
                        }
                    }

                    try
                    {

                        if (!string.IsNullOrEmpty(userToken))
                        {
                            // Writes the user token onto the shared access model, so the
                            // command-confirmation calls made later with this model use it too. An
                            // empty token leaves the existing one in place.
                            accessModel.JWToken = userToken;
                        }

                        var resultJson = SystemApiService.Inst.UploadString(
                                accessModel,
                                url,
                                requestModel,
                                default,
                                false);

                        // A null or non-JSON response makes this line throw. The outer catch then
                        // turns that into a Failed result.
                        payload = JsonConvert.DeserializeObject<AgentResult>(resultJson);

                        if (!payload.IsSuccess)
                        {
                            // This result code is handled by running the delete-device command
                            // runner and reporting Failed, without updating the cache.
                            if (payload.ResultCode == -3703)
                            {
                                Log.Error("Device is removed from the Portal");
                                (new DeleteDeviceCommandRunner()).Execute(new DeleteDeviceCommand());
                                return new HeartbeatPayloadResult { Result = HeartbeatResult.Failed };
                            }
                            else
                            {
                                // Any other unsuccessful result is raised as an exception, so the
                                // outer catch logs it and returns Failed with the payload
                                // attached.
                                throw new Exception(payload.Error);
                            }
                        }

                        //Cache This Heartbeat since execute is worked fine
                        HeartbeatCache cacheHBeat = new HeartbeatCache
                        {
                            UserGuid = userGuid,
                            UserName = loggedUserName,
                            DeviceName = deviceName,
                            Date = DateTime.Now,
                            Message = requestModel
                        };
                        // Persists only user name, guid, date and device name. The request JSON is
                        // left out, so a restart always skips the message comparison shortcut.
                        DeviceSettingsHelper.Set(DeviceSettings.Inst, DeviceSettingKeys.HeartbeatCache, new { cacheHBeat.UserName, cacheHBeat.UserGuid, cacheHBeat.Date, cacheHBeat.DeviceName });

                        // Prepare for next Api call if no exception for this time
                        // otherwise _lastHeartBeat will be set to null
                        if (_lastHeartbeat != null || lastHeartbeat == null)
                        {
                            _lastHeartbeat = cacheHBeat;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Heartbeat failed.");
                        Log.WriteWebException(e as WebException);
                        using (HttpWebResponse response = (e as WebException)?.Response as HttpWebResponse)
                        {
                            if (response != null && response.StatusCode == HttpStatusCode.Forbidden ||
                                response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                // A 401 or 403 from the server becomes UnauthorizedAccess. Any
                                // other failure is rethrown and ends up as Failed.
                                return new HeartbeatPayloadResult { Result = HeartbeatResult.UnauthorizedAccess };
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    finally
                    {
                        // This runs whether the send succeeded or not, so the first-heartbeat
                        // marker is cleared after the first full attempt, even a failed one.
                        if (model.FirstHeartbeat)
                        {
                            DeviceSettingsHelper.Set<string>(DeviceSettings.Inst, DeviceSettingKeys.FirstHeartbeat, null);
                        }
                    }
                    Log.Info("Heartbeat executed successfully");

                    // Reached only after a successful full heartbeat, and does nothing when
                    // agentInfo is null.
                    InfoService.Inst.SetWindows11Compatibility(agentInfo);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Heartbeat unexpected failed.");
                    // Payload is still returned here, so Heartbeat may run the commands in it even
                    // though the result is Failed.
                    return new HeartbeatPayloadResult { Result = HeartbeatResult.Failed, Payload = payload };
                }

                return new HeartbeatPayloadResult { Result = HeartbeatResult.Successful, Payload = payload };
            }
        }

        /// <summary>
        /// Handles device renaming during heartbeat
        /// </summary>        
        private void HandleDeviceRenamed(string deviceName)
        {
            try
            {
                // Calls the server only when the device name differs from the stored one. The new
                // name is stored only after the IoT connection string has been changed, so a
                // failure means the call is retried on the next beat.
                if (DeviceSettingsHelper.Get<string>(DeviceSettings.Inst, DeviceSettingKeys.DeviceName) != deviceName)
                {
                    var deviceRenamedResult = SystemApiService.Inst.GetFromApi<DeviceRenamedResult>(
                        SystemApiService.Inst.GetAgentAccessModel(),
                        "/api/v2/device/DeviceRenamed",
                        true,
                        deviceName
                        );
                    AzureIoTService.Inst.ChangeIoTConnectionString(deviceRenamedResult);
                    DeviceSettingsHelper.Set<string>(DeviceSettings.Inst, DeviceSettingKeys.DeviceName, deviceName);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to handle device renaming");
            }
        }

        /// <summary>
        /// Runs the commands returned by the server, userless ones first, and confirms each
        /// successful command to the server. A command that fails is only logged and is not
        /// confirmed.
        /// </summary>
        private void ExecuteReturnedCommands(AgentResult heartbeatResult, AgentAccessModel accessModel)
        {

            if (heartbeatResult?.CommandsToExecute == null)
            {
                Log.Info("heartbeatResult is empty");
                return;
            }

            string commandExecutedUrl = accessModel.ApiUrl + "/api/v2/heartbeats/CommandExecuted";

            //sorts array by placing user commands at the bottom
            IEnumerable<AgentCommand> commandsToReturnBack = heartbeatResult.CommandsToExecute;

            // Sorting is skipped when no command is userless. OrderBy is stable, so the server's
            // order is kept within each group.
            if (commandsToReturnBack.Any(c => CommandsService.Inst.IsUserLessCommand(c.CommandType)))
            {
                commandsToReturnBack = commandsToReturnBack.OrderBy(
                        c => CommandsService.Inst.IsUserLessCommand(c.CommandType) ? 0 : 1
                    ).ToArray();
            }

            //executes sorted array of commands so that commands, which don't require
            //logged user, are the first to execute
            foreach (AgentCommand command in commandsToReturnBack)
            {
                Log.Info($"Execute command: {command.Id}, {command.CommandType}");
                // The first callback runs after a command succeeds and the second after it fails.
                // The command object is passed both as the command and as its return-back value.
                CommandsService.Inst.Execute(command, command, (c) =>
                {
                    // After a userless command, the token is reset and fetched again with the API
                    // key before the confirmation call.
                    if (CommandsService.Inst.IsUserLessCommand(c.CommandType))
                    {
                        AuthenticationService.Inst.ResetToken();
                        accessModel.JWToken = AuthenticationService.Inst.GetToken(accessModel.ApiUrl, SystemApiService.Inst.GetApiKey().Key);
                    }
                    Log.Info("Delete executed command");
                    // The confirmation call is made inside the success callback, so it is skipped
                    // whenever the command fails.
                    SystemApiService.Inst.UploadString(accessModel, commandExecutedUrl + "?commandId=" + c.Id, "");
                    Log.Info("Command is done");
                },
                (c, returnBack, e) =>
                {
                    Log.Error(e, "Execute returned command failed.");
                });
            }
        }
        
        /// <summary>
        /// It waits if Heartbeat is executed, otherwise it's paused
        /// </summary>
        public void Stop()
        {
            // Taking lockObj makes Stop wait for any SendHeartbeat in progress. Heartbeat calls
            // that come after Stop still run their other steps, but their SendHeartbeat returns
            // Failed.
            lock (lockObj)
            {
                _stoped = true;
                Log.Info("Stopped...");
            }
        }
    }
}
