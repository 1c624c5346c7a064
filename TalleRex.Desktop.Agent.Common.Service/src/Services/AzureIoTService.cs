/*
 * Connects the agent to Azure IoT Hub as a device client over AMQP, using a connection string kept
 * in the credential store. It sends telemetry and DEX events, reads and writes the device twin,
 * answers three direct methods and runs cloud-to-device commands. Start creates the client under a
 * lock, registers the direct methods and a desired-property callback, then launches a background
 * loop that receives messages and passes DeviceCommand messages to CommandsService, which
 * completes, abandons or rejects each one. Stop cancels and waits for that loop, flushes
 * telemetry, then closes and disposes the client; Restart chains the two. Storing a new connection
 * string clears the twin cache, restarts the client and migrates old twin keys. Reported
 * properties are read through a twin copy cached for five minutes and patched locally after each
 * successful write, so only changed values are sent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Client;
using Microsoft.Azure.Devices.Shared;
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.Exceptions;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using Newtonsoft.Json;
using DeviceSettings = TalleRex.Desktop.Agent.Common.Service.Setting.DeviceSettings;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Holds at most one device client and one listening loop at a time. The constructor is
    /// private, so the class cannot be created with new from outside.
    /// </summary>
    public class AzureIoTService : Singleton<AzureIoTService>, IDisposable
    {
        // _twin cached for TwinCacheTtl to avoid hammering Azure IoT twin reads on hot paths
        private static readonly TimeSpan TwinCacheTtl = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Maximum time to wait for background tasks to complete in <see cref="Stop"/>.
        /// </summary>
        private static readonly TimeSpan StopTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Target name of the generic credential that holds the connection string; it also appears
        /// in log messages.
        /// </summary>
        public const string TalleRexIoTConnectionString = "TalleRexIoTConnectionString";
        /// <summary>
        /// Written only inside _lockObject, by Start and Stop. It is volatile so that lock-free
        /// readers such as GetClient and IsConnected see the latest reference.
        /// </summary>
        private volatile DeviceClient _deviceClient;
        /// <summary>
        /// Guards the client lifecycle, the twin cache and reported-property reads. Monitor locks
        /// are reentrant, so Restart can hold this lock while Stop and Start take it again.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// Created together with its token source in Start and set back to null in Stop.
        /// </summary>
        private Task _listeningTask;
        private CancellationTokenSource _listeningTaskCancellationTokenSource;

        /// <summary>
        /// Last twin fetched through GetTwinCached. It is null until the first fetch and again
        /// after ReseetTwinCached.
        /// </summary>
        private volatile Twin _twin;
        /// <summary>
        /// GetReportedProperty sets this on the first null twin, and Start clears it. While it is
        /// set, the null-client warnings in CheckTwinChanges, UpdateDeviceTwin and GetTwin are not
        /// logged again.
        /// </summary>
        private volatile bool _twinNullWarningLogged;
        /// <summary>
        /// MinValue marks the cache as expired, so the next GetTwinCached call always fetches.
        /// </summary>
        private DateTime _twinCachedAt = DateTime.MinValue;
        /// <summary>
        /// Used only to log once per change of the stored string. Zero stands for no credential,
        /// and a null password also hashes to zero.
        /// </summary>
        private int _lastLoggedConnectionStringHash;
        /// <summary>
        /// Null means the setting has not been read yet. IsIoTEnabled fills it, and Stop resets it
        /// so the next check reads the setting again.
        /// </summary>
        private bool? _iotDisabledCached;

        private AzureIoTService()
        {
        }

        /// <summary>
        /// Seconds ProcessMessages waits between receive cycles, including after a successful
        /// cycle.
        /// </summary>
        private int Delay => 10;

        /// <summary>
        /// Seconds ReceiveAsync waits for one cloud-to-device message before returning null.
        /// </summary>
        private int Timeout => 5;

        public void Dispose()
        {
            // Stop sets the client, the task and the token source to null, so a later Restart can
            // bring the service back after Dispose.
            Stop();
        }

        /// <summary>
        /// True as soon as a client object exists; the transport's actual link state is not
        /// checked.
        /// </summary>
        public bool IsConnected => _deviceClient != null;

        /// <summary>
        /// Callers copy the result into a local variable, so a concurrent Stop that clears the
        /// field cannot swap the client in the middle of their work.
        /// </summary>
        private DeviceClient GetClient()
        {
            return _deviceClient;
        }

        /// <summary>
        /// Returns true when a client already exists or has just been set up. Returns false when
        /// IoT is disabled or setup failed; in that case the inner catch runs Stop to undo the
        /// partial setup and rethrows to the outer catch, which logs the error.
        /// </summary>
        private bool Start()
        {
            try
            {
                lock (_lockObject)
                {
                    try
                    {
                        Log.Info("Start AzureIoTService client.");
                        // Makes repeated Start calls, including the auto-reconnect paths, do
                        // nothing once a client exists.
                        if (_deviceClient != null)
                        {
                            Log.Info("_deviceClient is not null... skipping..");
                            return true;
                        }

                        var connectionString = GetIoTConnectionString();
                        // An empty or missing connection string means IoT is off. Stop clears
                        // anything left over and resets the cached disabled flag.
                        if (string.IsNullOrEmpty(connectionString))
                        {
                            Log.Info("AzureIoTService is disabled on Agent side (connection string is not set up).");
                            Stop();
                            return false;
                        }

                        // Reads the setting directly instead of through _iotDisabledCached, so
                        // this check never fills that cache.
                        if (Singleton<DeviceSettings>.Inst.Get<bool>(DeviceSettingKeys.AzureIotDisabled) == true)
                        {
                            Log.Info("AzureIoTService is disabled in individual device settings.");
                            Stop();
                            return false;
                        }
                        // Create TransportType.Amqp client.
                        _deviceClient = DeviceClient.CreateFromConnectionString(connectionString, TransportType.Amqp);
                        // 20 seconds for the SDK's own operations on this client; the Wait
                        // timeouts elsewhere in this class apply on top of it.
                        _deviceClient.OperationTimeoutInMilliseconds = 20000;

                        Log.Info("Register user Direct Methods.");
                        // RegisterDirectMethods logs and swallows its own failures, so Start still
                        // succeeds if a registration fails.
                        RegisterDirectMethods("Unmap", UnmapIoT);
                        RegisterDirectMethods("Remap", RemapIoT);
                        RegisterDirectMethods("GetUpTime", GetUpTime);

                        Log.Info("Registering Device Twin update callback");
                        // The result of Wait is ignored, so Start goes on if the registration
                        // takes longer than 15 seconds.
                        _deviceClient.SetDesiredPropertyUpdateCallbackAsync(OnDesiredPropertiesUpdated, null).Wait(TimeSpan.FromSeconds(15));
                        // Re-enables the null-twin warnings, so a later disconnect is logged
                        // again.
                        _twinNullWarningLogged = false;

                        _listeningTaskCancellationTokenSource = new CancellationTokenSource();
                        // The loop runs on the thread pool until Stop cancels the token or
                        // ProcessMessages leaves after a device-not-found or unauthorized error.
                        _listeningTask = Task.Run(() => ListeningDevicesAsync(_listeningTaskCancellationTokenSource.Token));
                        return true;
                    }
                    catch
                    {
                        // Removes any client or loop created before the failure, so a later Start
                        // begins from nothing.
                        Stop();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Error in initializing ");
                return false;
            }
        }



        /// <summary>
        /// Direct-method handler that ignores its payload and has SystemProcessService run "Unmap"
        /// in user scope on the thread pool. It answers 200 with an empty body, or 500 with the
        /// serialized exception.
        /// </summary>
        public Task<MethodResponse> UnmapIoT(MethodRequest methodRequest, object userContext)
        {
            return Task.Run(() =>
            {
                try
                {
                    Singleton<SystemProcessService>.Inst.InvokeInUserScope("Unmap");

                    return OkResponse();
                }
                catch (Exception e)
                {
                    Log.Error(e, "UnmapIoT failed");
                    return ErrorResponse(e);
                }
            });
        }

        /// <summary>
        /// Same shape as UnmapIoT, but runs "Remap".
        /// </summary>
        public Task<MethodResponse> RemapIoT(MethodRequest methodRequest, object userContext)
        {
            return Task.Run(() =>
            {
                try
                {
                    Singleton<SystemProcessService>.Inst.InvokeInUserScope("Remap");
                    return OkResponse();
                }
                catch (Exception e)
                {
                    Log.Error(e, "RemapIoT failed");
                    return ErrorResponse(e);
                }
            });
        }
        /// <summary>
        /// The uptime is first formatted into a string and then JSON-serialized, so the payload is
        /// a quoted JSON string and not a number or an object.
        /// </summary>
        public Task<MethodResponse> GetUpTime(MethodRequest methodRequest, object userContext)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Any error from WindowsService is turned into a 500 response by the catch
                    // below.
                    var data = JsonConvert.SerializeObject($"{Singleton<WindowsService>.Inst.GetUpTime()}");
                    return new MethodResponse(Encoding.UTF8.GetBytes(data), 200);
                }
                catch (Exception e)
                {
                    Log.Error(e, "GetUpTime failed");
                    return ErrorResponse(e);
                }
            });
        }

        /// <summary>
        /// Sends a single item as one JSON object with the Telemetry property set to
        /// bool.TrueString ("True"). Unlike SendDexEvents, it only checks for a client, through
        /// SendMessage, and not IsIoTEnabled.
        /// </summary>
        public bool SendTelemetry(TelemetryInfo telemetry)
        {
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(telemetry));
            return SendMessage(data, nameof(SendTelemetry), m => m.Properties.Add("Telemetry", bool.TrueString));
        }

        /// <summary>
        /// Sends the list as one JSON array and puts the item count into the log context, for
        /// example "SendTelemetryBatch (batch of 3)".
        /// </summary>
        public bool SendTelemetryBatch(IReadOnlyList<TelemetryInfo> telemetry)
        {
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(telemetry));
            return SendMessage(data, $"{nameof(SendTelemetryBatch)} (batch of {telemetry.Count})",
                m => m.Properties.Add("Telemetry", bool.TrueString));
        }

        /// <summary>
        /// Wraps the single event in a one-element array, so the receiver always gets an array.
        /// </summary>
        public bool SendDexEvent(DeviceDexEventReportItem dexEvent)
        {
            return SendDexEvents(new[] { dexEvent });
        }

        /// <summary>
        /// A null or empty list counts as success, because nothing had to be sent. A missing client
        /// or disabled IoT returns false.
        /// </summary>
        public bool SendDexEvents(IReadOnlyList<DeviceDexEventReportItem> dexEvents)
        {
            try
            {
                if (dexEvents == null || dexEvents.Count == 0)
                {
                    return true;
                }

                if (GetClient() == null || !IsIoTEnabled())
                {
                    Log.Info($"{nameof(SendDexEvents)}: IoT is not enabled, skipping.");
                    return false;
                }

                var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dexEvents));
                return SendMessage(data, $"{nameof(SendDexEvents)} (batch of {dexEvents.Count})",
                    m =>
                    {
                        m.Properties.Add("DexEvent", bool.TrueString);
                        m.Properties.Add("DexEventBatch", bool.TrueString);
                        // Count as text; for three events the property is "3".
                        m.Properties.Add("DexEventBatchCount", dexEvents.Count.ToString());
                    });
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(SendDexEvents));
                return false;
            }
        }

        /// <summary>
        /// Shared send path. The configure callback adds application properties before sending. The
        /// result is true only if SendEventAsync finishes within one minute; a timeout or an
        /// exception returns false.
        /// </summary>
        private bool SendMessage(byte[] body, string logContext, Action<Microsoft.Azure.Devices.Client.Message> configure)
        {
            try
            {
                var client = GetClient();
                if (client == null)
                {
                    Log.Warn($"{logContext}: _deviceClient is null, skipping.");
                    return false;
                }

                using (var message = new Microsoft.Azure.Devices.Client.Message(body))
                {
                    configure(message);
                    Log.Info($"{logContext}: sending {body.Length} bytes....");
                    // Wait with a timeout does not cancel the send, so a message reported as timed
                    // out may still be delivered later.
                    if (client.SendEventAsync(message).Wait(TimeSpan.FromMinutes(1)))
                    {
                        Log.Info($"{logContext}: success.");
                        return true;
                    }

                    Log.Warn($"{logContext}: timeout.");
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, logContext);
                return false;
            }
        }

        private void RunSafe(string name, Action act, Action @finally = null)
        {
            try
            {
                Log.Info($"{name} - starting....");
                act();
                Log.Info($"{name} - success....");
            }
            catch (Exception e)
            {
                Log.Info(e, $"{name} - error....");
            }
            finally
            {
                @finally?.Invoke();
            }
        }

        /// <summary>
        /// Tears down in a fixed order: cancel the loop, wait up to five seconds, dispose the task
        /// and the token source, flush telemetry while the client still exists, close and dispose
        /// the client, then reset the disabled cache. Every step is guarded by a null check, so
        /// repeated calls are harmless.
        /// </summary>
        public void Stop()
        {
            try
            {
                lock (_lockObject)
                {
                    Log.Info($"Stop AzureIoT service (_listeningTaskCancellationTokenSource is null = {_listeningTaskCancellationTokenSource == null}, _listeningTask is null = {_listeningTask == null}, _deviceClient is null = {_deviceClient == null})");
                    if (_listeningTaskCancellationTokenSource != null)
                    {
                        // Cancelling first lets the loop's Task.Delay and token checks see the
                        // request, so the wait below can return early.
                        RunSafe("_listeningTaskCancellationTokenSource.Cancel()", () => _listeningTaskCancellationTokenSource?.Cancel());
                    }

                    if (_listeningTask != null)
                    {
                        RunSafe("_listeningTask?.Wait(timeout)", () =>
                        {
                            // ListeningDevicesAsync catches every exception, so this wait returns
                            // false only on timeout. When it times out, shutdown goes on while the
                            // loop is still running.
                            if (!_listeningTask.Wait(StopTimeout))
                            {
                                Log.Warn($"_listeningTask did not complete within {StopTimeout.TotalSeconds}s — proceeding with shutdown.");
                            }
                        });
                    }

                    if (_listeningTask != null)
                    {
                        // Task.Dispose throws for a task that has not completed. RunSafe logs
                        // that, and the finally still sets the field to null.
                        RunSafe("_listeningTask?.Dispose()", () => _listeningTask?.Dispose(), @finally: () => _listeningTask = null);
                    }

                    if (_listeningTaskCancellationTokenSource != null)
                    {
                        RunSafe("_listeningTaskCancellationTokenSource?.Dispose()", () => _listeningTaskCancellationTokenSource?.Dispose(), @finally: () => _listeningTaskCancellationTokenSource = null);
                    }

                    if (_deviceClient != null)
                    {
                        // Runs before CloseAsync so the flush still has an open client.
                        RunSafe("TelemetryService.FlushForShutdown()", Singleton<TelemetryService>.Inst.FlushForShutdown);
                    }

                    if (_deviceClient != null)
                    {
                        RunSafe("_deviceClient?.CloseAsync().Wait(timeout)", () =>
                        {
                            // Re-reads the field inside the lambda; on a 5-second timeout the
                            // close goes on in the background while disposal continues.
                            var closeTask = _deviceClient?.CloseAsync();
                            if (closeTask != null && !closeTask.Wait(StopTimeout))
                            {
                                Log.Warn($"_deviceClient.CloseAsync() did not complete within {StopTimeout.TotalSeconds}s — proceeding with shutdown.");
                            }
                        });
                    }

                    if (_deviceClient != null)
                    {
                        // Setting the field to null in finally makes IsConnected false even if
                        // Dispose throws.
                        RunSafe("_deviceClient?.Dispose()", () => _deviceClient?.Dispose(), @finally: () => _deviceClient = null);
                    }

                    // reset to re-read IoT disabled at next Start
                    _iotDisabledCached = null;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, $"Error in stopping ");
            }
        }

        /// <summary>
        /// Sends the raw UTF-8 string with no application properties. The enabled check runs before
        /// the client check. Because the Wait result is ignored, a one-minute timeout passes
        /// without a log line.
        /// </summary>
        public void SendMessageDeviceToCloud(string str)
        {
            try
            {
                var client = GetClient();
                if (!IsIoTEnabled())
                {
                    Log.Warn("IoT is not enabled");
                    return;
                }
                if (client == null)
                {
                    Log.Warn("DeviceClient is null");
                    return;
                }

                using (var message = new Microsoft.Azure.Devices.Client.Message(Encoding.UTF8.GetBytes(str)))
                {
                    client.SendEventAsync(message).Wait(TimeSpan.FromMinutes(1));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "SendMessageDeviceToCloud failed.");
            }
        }

        /// <summary>
        /// Returns true when the command should be skipped, meaning it was enqueued before the
        /// recorded installation time. If no installation time is stored, nothing is skipped.
        /// </summary>
        private bool CheckInstallationTime(Microsoft.Azure.Devices.Client.Message receivedMessage)
        {
            //not to execute command if the motification arrived before installation time
            //That may happened if failback to OnPremise is performed because azure was down
            var installationTimeUtc = Singleton<DeviceSettings>.Inst[DeviceSettingKeys.InstallationTimeUtc];
            // Example: installed at 10:00 UTC, command enqueued at 09:55 UTC, so the method
            // returns true and the caller completes the message without running it.
            if (!string.IsNullOrEmpty(installationTimeUtc) && receivedMessage.EnqueuedTimeUtc < DateTime.Parse(installationTimeUtc, CultureInfo.InvariantCulture))
            {
                Log.Warn($"DeviceCommand ({receivedMessage.Properties["CommandType"]}) EnqueuedTimeUtc ({receivedMessage.EnqueuedTimeUtc}) is earlier than InstallationTimeUtc ({installationTimeUtc}). Skipping...");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decodes the UTF-8 body into an AgentCommand typed by the CommandType property and hands
        /// it to CommandsService with two callbacks. Those callbacks settle the message with the
        /// hub, and each one fetches the current client because Stop may have cleared it while the
        /// command ran.
        /// </summary>
        private void ExecuteCommand(DeviceClient client, Microsoft.Azure.Devices.Client.Message receivedMessage, CancellationToken cancellationToken)
        {
            var command = new AgentCommand
            {
                SerializedContent = Encoding.UTF8.GetString(receivedMessage.GetBytes()),
                CommandType = receivedMessage.Properties["CommandType"]
            };
            Log.Info("Execute command: " + command.CommandType);
            Singleton<CommandsService>.Inst.Execute<Microsoft.Azure.Devices.Client.Message>(
                command,
                receivedMessage,
                msg =>
                {
                    Log.Info("Command is done");
                    var currentClient = GetClient();
                    if (currentClient != null)
                    {
                        // Marked as complete after successful execution
                        currentClient.CompleteAsync(receivedMessage, cancellationToken).Wait(cancellationToken);
                    }
                    else
                    {
                        Log.Warn("ExecuteCommand success callback: _deviceClient is null, cannot CompleteAsync.");
                    }
                },
                (msg, returnMessageBack, ex) =>
                {
                    Log.Error(ex, "Execute command failed.");
                    var currentClient = GetClient();
                    if (currentClient == null)
                    {
                        Log.Warn("ExecuteCommand error callback: _deviceClient is null, cannot acknowledge message.");
                        return;
                    }
                    // The returnMessageBack flag from CommandsService chooses between AbandonAsync
                    // and RejectAsync.
                    if (returnMessageBack)
                    {
                        // Client is busy or some other problem. Device Command will be executed again
                        currentClient.AbandonAsync(receivedMessage, cancellationToken).Wait(cancellationToken);
                    }
                    else
                    {
                        // The command is misconfigured. Device Command will be postposed to be executed again sometimes
                        currentClient.RejectAsync(receivedMessage, cancellationToken).Wait(cancellationToken);
                    }
                }
            );
        }

        /// <summary>
        /// One receive cycle: wait up to Timeout seconds for a message. A null result means nothing
        /// arrived. Only messages whose MessageType property equals DeviceCommand are acted on.
        /// </summary>
        private async Task ProcessMessage(CancellationToken cancellationToken)
        {
            var client = GetClient();
            if (client == null)
            {
                Log.Warn("ProcessMessage: _deviceClient is null, skipping receive.");
                return;
            }
            var receivedMessage = await client.ReceiveAsync(TimeSpan.FromSeconds(Timeout));
            if (receivedMessage != null)
            {
                if (receivedMessage.Properties["MessageType"] == "DeviceCommand")
                {
                    // Completing a stale command, instead of leaving it unsettled, stops the hub
                    // from delivering it again.
                    if (CheckInstallationTime(receivedMessage))
                    {
                        // Marked as complete without execution
                        var currentClient = GetClient();
                        if (currentClient != null)
                        {
                            currentClient.CompleteAsync(receivedMessage, cancellationToken).Wait(cancellationToken);
                        }
                        else
                        {
                            Log.Warn("ProcessMessage: _deviceClient is null after installation time check, cannot CompleteAsync.");
                        }
                        return;
                    }
                    // Passes the client read at the start of this cycle; the callbacks inside
                    // fetch their own.
                    ExecuteCommand(client, receivedMessage, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Runs ProcessMessage repeatedly through IoTRetryPolicyAsync. A device-not-found or
        /// unauthorized error drops the stored connection string and ends the loop, and
        /// cancellation through this token also ends it. Any other error is logged and retried.
        /// With a 5-second receive and a 10-second delay, there is about one receive every 10 to 15
        /// seconds.
        /// </summary>
        private async Task ProcessMessages(CancellationToken cancellationToken)
        {
            //This loop enables to reestablish azure connection, when token is expired
            while (true)
            {
                try
                {
                    // Throwing here sends a Stop request into the OperationCanceledException catch
                    // below, which leaves the loop.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    await ResiliencePolicies.IoTRetryPolicyAsync.ExecuteAsync(ct => ProcessMessage(ct), cancellationToken);
                }
                catch (Microsoft.Azure.Devices.Client.Exceptions.DeviceNotFoundException ex)
                {
                    Log.Error(ex, $"ListeningDevicesAsync can't find device. The device will be recreated. If it is Userless installation you have to reinstall using Userless Key");
                    // Storing an empty connection string triggers Restart. Start then finds the
                    // string empty and leaves IoT disabled until a new string is set.
                    DropAzureConnection();
                    break;
                }
                catch (Microsoft.Azure.Devices.Client.Exceptions.UnauthorizedException ex)
                {
                    Log.Error(ex, $"ListeningDevicesAsync can't authorize on Azure. The connection will be reestablished if possible. If it is Userless installation you have to reinstall using Userless Key");
                    DropAzureConnection();
                    break;
                }
                catch (OperationCanceledException ex)
                {
                    // Only cancellation of this loop's own token ends the loop; a cancellation
                    // from any other token is logged and retried after the delay.
                    if (ex.CancellationToken == cancellationToken)
                    {
                        Log.Info(ex, "ListeningDevicesAsync task was canceled");
                        break;
                    }
                    Log.Error(ex, "Listening Messages OperationCanceledException error.");
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"Listening Messages Cloud-To-Device error.");
                }

                // This delay is outside the try, so when Stop cancels during the wait, the
                // TaskCanceledException ends the loop and is caught in ListeningDevicesAsync.
                await Task.Delay(TimeSpan.FromSeconds(Delay), cancellationToken);
            }
        }

        /// <summary>
        /// Entry point of the background task started by Start. It catches every exception, so the
        /// task always ends without a fault and Stop's Wait does not throw.
        /// </summary>
        public async Task ListeningDevicesAsync(CancellationToken cancellationToken)
        {
            Log.Info("Listening Messages Cloud-To-Device is starting.");
            try
            {
                // Returns at once if Stop cancelled before the thread-pool task began.
                cancellationToken.ThrowIfCancellationRequested();
                await ProcessMessages(cancellationToken);
            }
            catch (TaskCanceledException)
            {
                //Because of stopping service ProcessMessages can be forcibly finished
                //Just skip all
                Log.Info("ListeningDevicesAsync was canceled.");
            }
            catch (Exception e)
            {
                Log.Error(e, "ListeningDevicesAsync was enforceability closed.");
            }
        }

        /// <summary>
        /// SetIoTConnectionString stores the empty string, then restarts, and Start treats the
        /// empty string as disabled.
        /// </summary>
        private void DropAzureConnection()
        {
            SetIoTConnectionString("");
        }

        /// <summary>
        /// Uses the field directly, because Start calls this inside the lock right after creating
        /// the client. Wait has no timeout here, and failures are logged and not rethrown.
        /// </summary>
        private void RegisterDirectMethods(string methodName, MethodCallback methodHandler)
        {
            try
            {
                _deviceClient.SetMethodHandlerAsync(methodName, methodHandler, null).Wait();
                Log.Info($"Method {methodName} is registred");
            }
            catch (Exception e)
            {
                Log.Error(e, $"RegisterDirectMethodsAsync method {methodName} failed.");
            }
        }

        /// <summary>
        /// Pulls the full twin on demand, bypassing the cache, and applies its desired properties
        /// the same way the push callback does. Unlike GetTwin, it does not try to reconnect when
        /// there is no client.
        /// </summary>
        public void CheckTwinChanges()
        {
            try
            {
                var client = GetClient();
                if (client == null)
                {
                    if (!_twinNullWarningLogged)
                    {
                        Log.Info($"Azure IoT is not connected, skip checking new Twin Desired properties");
                    }
                    return;
                }

                // Use Task.Wait with timeout instead of blocking .Result to prevent permanent hangs
                Log.Info($"Check new Twin Desired properties");
                var getTwinTask = client.GetTwinAsync();
                if (!getTwinTask.Wait(TimeSpan.FromSeconds(30)))
                {
                    Log.Warn($"CheckTwinChanges - GetTwinAsync timed out after 30s. Skipping.");
                    return;
                }
                // Result cannot block here, because the Wait above has already completed.
                var twin = getTwinTask.Result;
                CheckTwinDesiredProperties(twin.Properties.Desired);
            }
            catch (Exception e)
            {
                Log.Error(e, $"CheckTwinDesiredProperties failed.");
            }
        }

        /// <summary>
        /// The only consumer of desired properties here is FirewallService.
        /// </summary>
        private void CheckTwinDesiredProperties(TwinCollection desiredProperties)
        {
            Singleton<FirewallService>.Inst.SetFirewallStatusIoT(desiredProperties);
        }

        /// <summary>
        /// SDK callback for desired-property changes, run on the thread pool. Resetting the cache
        /// first makes later reported-property reads fetch a fresh twin. The firewall state is then
        /// applied, and a user-scope "Heartbeat" runs with limited token permissions.
        /// </summary>
        private Task OnDesiredPropertiesUpdated(TwinCollection desiredProperties, object userContext)
        {
            return Task.Run(() =>
            {
                Log.Info($"Twin Desired properties were updated");
                try
                {
                    ReseetTwinCached();
                    CheckTwinDesiredProperties(desiredProperties);
                    Singleton<SystemProcessService>.Inst.InvokeInUserScope("Heartbeat", limitedTokenPermissions: true);
                }
                catch (Exception e)
                {
                    Log.Error(e, $"OnDesiredPropertiesUpdated failed.");
                }
            });
        }


        /// <summary>
        /// Sends a reported-properties patch and then applies the same values to the cached twin,
        /// so GetReportedProperty shows them without another twin read. If there is no client, it
        /// tries Start when IoT is enabled. On a 30-second timeout the cache is left untouched.
        /// </summary>
        private void UpdateDeviceTwin(TwinCollection reportedProperties)
        {
            try
            {
                var client = GetClient();
                if (client == null)
                {
                    // Auto-reconnect: if IoT is configured, try to restart
                    if (IsIoTEnabled())
                    {
                        if (!_twinNullWarningLogged)
                        {
                            Log.Warn($"UpdateDeviceTwin - _deviceClient is null but IoT is enabled. Attempting auto-reconnect...");
                        }
                        // Start takes the lock itself and returns true without doing anything if
                        // another thread has already created a client.
                        Start();
                        client = GetClient();
                    }
                    if (client == null)
                    {
                        if (!_twinNullWarningLogged)
                        {
                            Log.Warn($"UpdateDeviceTwin - _deviceClient is still null. Skipping twin update.");
                        }
                        return;
                    }
                }
                if (!client.UpdateReportedPropertiesAsync(reportedProperties).Wait(TimeSpan.FromSeconds(30)))
                {
                    Log.Warn($"UpdateDeviceTwin - timed out after 30s. Skipping.");
                    return;
                }
                UpdateTwinCached(reportedProperties);
                Log.Info($"Twin Reported properties was updated");
            }
            catch (Exception e)
            {
                Log.Error(e, $"UpdateDeviceTwin failed.");
            }
        }

        /// <summary>
        /// Uncached twin read with the same reconnect attempt as UpdateDeviceTwin. It returns null
        /// when there is no client, on a 30-second timeout or on any exception.
        /// </summary>
        public Twin GetTwin()
        {
            try
            {
                var client = GetClient();
                if (client == null)
                {
                    // Auto-reconnect: if IoT is configured, try to restart
                    if (IsIoTEnabled())
                    {
                        if (!_twinNullWarningLogged)
                        {
                            Log.Warn($"GetTwin - _deviceClient is null but IoT is enabled. Attempting auto-reconnect...");
                        }
                        Start();
                        client = GetClient();
                    }
                    if (client == null)
                    {
                        if (!_twinNullWarningLogged)
                        {
                            Log.Warn($"GetTwin - _deviceClient is still null after reconnect attempt. Returning null.");
                        }
                        return null;
                    }
                }
                var twin = client.GetTwinAsync();
                if (!twin.Wait(TimeSpan.FromSeconds(30)))
                {
                    Log.Warn($"GetTwin - timed out after 30s. Returning null.");
                    return null;
                }
                Log.Info($"GetTwinAsync was executed successfully");
                return twin.Result;
            }
            catch (Exception e)
            {
                Log.Error(e, $"GetTwinAsync failed.");
                return null;
            }
        }

        /// <summary>
        /// Write changes to IoT twin. Update happens only for changed properties.
        /// </summary>
        /// <param name="reportedProperties">key=propertyName, value=value to be written</param>
        public void UpdateDeviceTwin(Dictionary<string, string> reportedProperties)
        {
            // Collects only keys whose value differs from the cached reported value. Example:
            // cached A="1" and B="2", input A="1" and B="3", so the patch holds only B="3". With
            // no twin every lookup is null, so every non-null value is sent.
            var twinReportedProperties = new TwinCollection();

            foreach (var pair in reportedProperties)
            {
                var oldValue = GetReportedProperty(pair.Key);
                // A null input for a key that is absent matches the null lookup and is skipped; a
                // null for an existing key is sent.
                if (oldValue != pair.Value)
                {
                    twinReportedProperties[pair.Key] = pair.Value;
                }
            }

            // An empty patch means nothing changed, so no twin write is made.
            if (twinReportedProperties.Count > 0)
            {
                UpdateDeviceTwin(twinReportedProperties);
            }
        }


        public Twin GetTwinCached()
        {
            // GetTwin is the cache-miss getter, so a miss can also trigger the auto-reconnect
            // inside GetTwin.
            return GetTwinCached(GetTwin);
        }

        /// <summary>
        /// Get value of Reported property. Use caching, not to overload IoT request limit.
        /// </summary>
        public string GetReportedProperty(string key)
        {
            // The value comes from the cached twin, so it can be up to five minutes old unless
            // this class wrote or reset it since then.
            var twin = GetTwinCached();
            if (twin == null)
            {
                // Only warn once per IoT disconnect to avoid log spam from polling loops
                if (!_twinNullWarningLogged)
                {
                    Log.Warn($"GetReportedProperty('{key}') - twin is null, IoT not connected. Suppressing further twin-null warnings until reconnected.");
                    _twinNullWarningLogged = true;
                }
                return null;
            }
            // UpdateTwinCached writes to the same cached twin under this lock, so a read never
            // sees a half-applied patch.
            lock (_lockObject) // prevent changing while reading
            {
                return twin.Properties.Reported.Contains(key) ? twin.Properties.Reported[key]?.ToString() : null;
            }
        }

        /// <summary>
        /// Status 200 with an empty body, used by the Unmap and Remap handlers.
        /// </summary>
        public MethodResponse OkResponse()
        {
            return new MethodResponse(new byte[0], 200);
        }

        /// <summary>
        /// The whole exception is serialized to JSON as the body of a 500 response.
        /// </summary>
        public MethodResponse ErrorResponse(Exception ex)
        {
            var data = JsonConvert.SerializeObject(ex);
            return new MethodResponse(Encoding.UTF8.GetBytes(data), 500);
        }

        /// <summary>
        /// Both conditions must hold: a non-empty stored connection string and a disabled flag that
        /// is false. The flag is cached until Stop, while the connection string is read from the
        /// credential store on every call.
        /// </summary>
        public bool IsIoTEnabled()
        {
            if (_iotDisabledCached == null)
            {
                _iotDisabledCached = Singleton<DeviceSettings>.Inst.Get<bool>(DeviceSettingKeys.AzureIotDisabled);
            }

            return string.IsNullOrEmpty(GetIoTConnectionString()) == false && _iotDisabledCached.Value == false;
        }

        /// <summary>
        /// The connection string is kept as the password of a generic credential. Changes are
        /// detected by comparing hash codes and are used only to write one log line per change.
        /// </summary>
        public string GetIoTConnectionString()
        {
            var credentialService = Singleton<CredentialService>.Inst;
            var cred = credentialService.Get(TalleRexIoTConnectionString, CredentialTypeModel.Generic);
            if (cred == null)
            {
                if (_lastLoggedConnectionStringHash != 0)
                {
                    Log.Info($"{TalleRexIoTConnectionString} credentials cleared.");
                    _lastLoggedConnectionStringHash = 0;
                }
                return null;
            }

            // A null password gives hash 0, the same as the cleared state, so moving between the
            // two is not logged.
            var hash = cred.Password?.GetHashCode() ?? 0;
            if (hash != _lastLoggedConnectionStringHash)
            {
                Log.Info($"{TalleRexIoTConnectionString} changed.");
                _lastLoggedConnectionStringHash = hash;
            }

            return cred.Password;
        }

        /// <summary>
        /// Same as SendMessageDeviceToCloud; it returns no result.
        /// </summary>
        public void SendMessageToCloud(string message)
        {
            SendMessageDeviceToCloud(message);
        }

        /// <summary>
        /// Opens a temporary client on the new connection string to push the supplied reported
        /// properties, then stores that string, which restarts the main client. A timeout is only
        /// logged and the string is still stored; an exception skips storing it.
        /// </summary>
        public void ChangeIoTConnectionString(DeviceRenamedResult deviceRenamedResult)
        {
            if (string.IsNullOrEmpty(deviceRenamedResult?.ConnectionString))
            {
                return;
            }

            try
            {
                using (var client = DeviceClient.CreateFromConnectionString(deviceRenamedResult.ConnectionString, TransportType.Amqp))
                {
                    client.OperationTimeoutInMilliseconds = 20000;
                    if (!client.UpdateReportedPropertiesAsync(new TwinCollection(deviceRenamedResult.ReportedProperties)).Wait(TimeSpan.FromSeconds(30)))
                    {
                        Log.Warn($"ChangeIoTConnectionString - UpdateReportedPropertiesAsync timed out after 30s.");
                    }

                    //if IoT Hub connection string should be changed, It has to be changed with successfull updating other properties
                    SetIoTConnectionString(deviceRenamedResult.ConnectionString);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(ChangeIoTConnectionString));
            }
        }

        /// <summary>
        /// Does nothing if the stored value is already equal. Otherwise it replaces the credential,
        /// then clears the twin cache before Restart so twin reads under the new connection do not
        /// use the old cache. UpgradeTwinVersion runs last because it needs the restarted client.
        /// </summary>
        public void SetIoTConnectionString(string connectionString)
        {
            Log.Info("SetIoTConnectionString.");
            var credentialService = Singleton<CredentialService>.Inst;
            var cred = credentialService.Get(TalleRexIoTConnectionString, CredentialTypeModel.Generic);
            if (cred != null)
            {
                Log.Info($"Old credentials {TalleRexIoTConnectionString} found.");
                if (cred.Password == connectionString)
                {
                    return;
                }
                Log.Info($"{TalleRexIoTConnectionString} changing, deleting old value...");
                credentialService.Delete(TalleRexIoTConnectionString, CredentialTypeModel.Generic);
            }

            Log.Info($"Create credentials for IoTDeviceConnectionString");
            credentialService.CreateOrUpdate(TalleRexIoTConnectionString, CredentialTypeModel.Generic, "IoTDeviceConnectionString", connectionString);
            ReseetTwinCached();
            Restart();
            UpgradeTwinVersion();
        }

        /// <summary>
        /// Get twin and save in cache for 5 minutes
        /// </summary>
        private Twin GetTwinCached(Func<Twin> getter)
        {
            var twin = _twin;
            // Example: cached at 10:00:00, a call at 10:04:59 is served from cache, and a call at
            // 10:05:01 fetches again.
            var out5Minute = DateTime.UtcNow - _twinCachedAt > TwinCacheTtl;
            if (twin == null || out5Minute)
            {
                lock (_lockObject) //first check for optimalization
                {
                    twin = _twin;
                    out5Minute = DateTime.UtcNow - _twinCachedAt > TwinCacheTtl;
                    if (twin == null || out5Minute)
                    {
                        twin = getter();
                        if (twin != null) //cache if only twin is not null
                        {
                            _twin = twin;
                            _twinCachedAt = DateTime.UtcNow;
                        }
                    }
                }
            }
            return twin;
        }

        /// <summary>
        /// Setting the time to MinValue together with the null twin makes the next GetTwinCached
        /// call fetch again.
        /// </summary>
        public void ReseetTwinCached()
        {
            lock (_lockObject)
            {
                _twin = null;
                _twinCachedAt = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Does nothing when no twin is cached. Otherwise it copies each patched value into the
        /// cached reported properties as a string.
        /// </summary>
        public void UpdateTwinCached(TwinCollection reportedProperties)
        {
            lock (_lockObject)
            {
                if (_twin == null)
                {
                    return;
                }

                foreach (KeyValuePair<string, object> p in reportedProperties)
                {
                    _twin.Properties.Reported[p.Key] = p.Value.ToString();
                }
            }
        }


        /// <summary>
        /// Upgrade Twin to -2 format.
        /// In -1 version keys look like "DeviceSettings_CurrentUser".
        /// In -2 version keys look like "DS_CurrentUser".
        /// </summary>
        public void UpgradeTwinVersion()
        {
            // For every DeviceSettingKeys value, looks for an old "DeviceSettings_" key; four
            // values use a different old suffix. If the key is found, the patch sets the old key
            // to null and copies its value to "DS_" plus the enum name. Example:
            // DeviceSettings_TalleRexApiKey=v gives DeviceSettings_TalleRexApiKey=null and
            // DS_ApiKey=v.
            Log.Info("UpgradeTwinVersion started");
            try
            {
                if (!IsIoTEnabled())
                {
                    return;
                }
                // If no twin is available, the property access below throws and the catch logs it.
                var twin = GetTwinCached();
                var reportedProperties = new Dictionary<string, string>();

                foreach (DeviceSettingKeys enumValue in Enum.GetValues(typeof(DeviceSettingKeys)))
                {
                    var keyNew = enumValue.ToString();
                    var keyOld = enumValue.ToString();
                    switch (enumValue)
                    {
                        case DeviceSettingKeys.ScreenConnectId:
                            // DeviceSettings_ScreenConnectClientId -> DS_ScreenConnectId
                            keyOld = "ScreenConnectClientId";
                            break;
                        case DeviceSettingKeys.ScreenConnectEnabled:
                            // DeviceSettings_ScreenConnectIntegrationEnabled -> DS_ScreenConnectEnabled
                            keyOld = "ScreenConnectIntegrationEnabled";
                            break;
                        case DeviceSettingKeys.LogAnalyticsEnabled:
                            // DeviceSettings_LogAnalyticsIntegrationEnabled -> DS_LogAnalyticsEnabled
                            keyOld = "LogAnalyticsIntegrationEnabled";
                            break;
                        case DeviceSettingKeys.ApiKey:
                            // DeviceSettings_TalleRexApiKey -> DS_ApiKey
                            keyOld = "TalleRexApiKey";
                            break;
                    }

                    // direct convert DeviceSettings_KeyName -> DS_KeyName
                    if (twin.Properties.Reported.Contains("DeviceSettings_" + keyOld))
                    {
                        reportedProperties.Add("DeviceSettings_" + keyOld, null);
                        reportedProperties.Add("DS_" + keyNew, twin.Properties.Reported["DeviceSettings_" + keyOld]?.ToString());
                    }
                }

                // Goes through the change-filtering UpdateDeviceTwin, so pairs that already match
                // the cached twin are left out.
                UpdateDeviceTwin(reportedProperties);
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(UpgradeTwinVersion));
            }
        }

        /// <summary>
        /// Holds the lock across Stop and Start so no other thread can start a client in between.
        /// It returns Start's result; an exception from either call is logged, followed by one more
        /// Stop.
        /// </summary>
        public bool Restart()
        {
            try
            {
                lock (_lockObject)
                {
                    this.Stop();
                    return this.Start();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, nameof(Restart));
                Stop();
                return false;
            }
        }
    }
}
