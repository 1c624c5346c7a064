/*
 * Wraps one Azure IoT Hub, reached through a parsed connection string that also names a storage
 * account and blob container, to manage devices and their messages. Stored telemetry is read from
 * Avro blobs kept in hourly folders. ReadDeviceMessages reads device-to-cloud events from the
 * hub's Event Hub endpoint, deletes devices that send "RemoveMe", and then drains cloud-to-device
 * feedback. Other members register, look up, list and remove devices, read or patch twins, send
 * commands and invoke direct methods. Each call builds its own client from the hub string, so the
 * parsed string is the only state instances hold.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Net.Security;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.AzureIoT;
using Newtonsoft.Json;
using System.Linq;
using System.IO;
using Microsoft.WindowsAzure.Storage;
using System.Text;
using Microsoft.Azure.Devices;
using System.Threading.Tasks;
using System;
using TalleRex.CoreEsToServerProxy.Proxy;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.Hadoop.Avro.Container;
using Microsoft.ServiceBus.Messaging;
using Microsoft.Azure.Devices.Shared;
using Microsoft.Azure.Devices.Common.Exceptions;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers
{
    public class AzureIoTHubItem
    {
        /// <summary>
        /// Three parts are read: IotHub, the hub connection string used by every registry and
        /// service client; Storage, the storage account string; and StorageContainer, the blob
        /// container holding telemetry. It is set once in the constructor and never changed.
        /// </summary>
        readonly IoTConnectionString _connectionString = null;

        public AzureIoTHubItem(string connectionString)
        {
            _connectionString = IoTConnectionString.Parse(connectionString);
        }

        /// <summary>
        /// Other members read _connectionString.IotHub with no null check, so callers should test
        /// this before using an instance.
        /// </summary>
        public bool IsNull => _connectionString == null || String.IsNullOrEmpty(_connectionString.IotHub);

        private string GetConnectionString()
        {
            return _connectionString.IotHub;
        }

        /// <summary>
        /// Downloads the whole blob into memory and walks every block of the Avro container with a
        /// generic reader. A record is kept only when its connectionDeviceId system property equals
        /// deviceId and it carries a "Telemetry" application property. Its body is decoded as UTF-8
        /// JSON into a TelemetryInfo.
        /// </summary>
        private static IEnumerable<TelemetryInfo> ReadTelemetryFromBlob(
            CloudBlockBlob file, string deviceId
        )
        {
            using (var buffer = new MemoryStream())
            {
                // RunSync blocks here because this method is called inside PLINQ lambdas, which
                // cannot await.
                AsyncHelpers.RunSync(() => file.DownloadToStreamAsync(buffer));
                // The download leaves the stream position at the end. Without this rewind the
                // reader would find no data.
                buffer.Seek(0, SeekOrigin.Begin);

                using (var reader = AvroContainer.CreateGenericReader(buffer))
                {
                    var telemetry = new List<TelemetryInfo>();
                    while (reader.MoveNext())
                    {
                        // Each element in the avro file (the file is actually a container for objects)       
                        foreach (dynamic record in reader.Current.Objects.Cast<dynamic>()
                            .Where(record =>
                            {
                                dynamic properties = record.SystemProperties;
                                dynamic connectionDeviceId = properties["connectionDeviceId"];
                                return connectionDeviceId == deviceId && record.Properties.ContainsKey("Telemetry");
                            })
                        )
                        {
                            telemetry.Add(JsonConvert.DeserializeObject<TelemetryInfo>(Encoding.UTF8.GetString(record.Body)));
                        }
                    }
                    // The list is filled eagerly so it can be returned after the using blocks
                    // dispose the reader and the buffer. A lazy result would read a disposed
                    // stream.
                    return telemetry;
                }
            }
        }

        /// <summary>
        /// Assumes container/root/&lt;directory&gt;/yyyy/MM/dd/HH/&lt;minute&gt;_... as the layout.
        /// Hour folders run from startDate's hour through endTime's hour for every directory under
        /// root. For example, 10:20 to 12:05 gives hours 10, 11 and 12: hour 10 is the first hour
        /// because 10:00 &lt;= 10:20, and hour 12 is the last because 13:00 &gt; 12:05. The
        /// returned ParallelQuery is lazy, so blob listing and download happen when the caller
        /// enumerates it, and its order is not guaranteed.
        /// </summary>
        public async Task<IEnumerable<TelemetryInfo>> GetTelemetry(string ioTName, DateTime startDate, DateTime endTime)
        {
            var account = CloudStorageAccount.Parse(
                _connectionString.Storage);
            var cloudBlobClient = account.CreateCloudBlobClient();
            var containerReference = cloudBlobClient.GetContainerReference(_connectionString.StorageContainer);

            // Only the first listing segment is read, and its first entry is taken as the root.
            // First() throws if the container is empty, and the cast gives null if that entry is a
            // blob rather than a directory.
            var result = await containerReference.ListBlobsSegmentedAsync(null);
            var root = result.Results.First() as CloudBlobDirectory;

            var items = await root.ListBlobsSegmentedAsync(null);
            // Range(0, 0) produces an empty list whose element type is the anonymous type below,
            // so the loop can Add items of that same type.
            var folders = Enumerable.Range(0, 0).Select(o => new
            {
                Folder = "",
                IsFirstHour = false,
                IsLastHour = false
            }).ToList();

            foreach (var item in items.Results)
            {
                // Truncates startDate to the whole hour. If endTime is earlier than that hour, no
                // folder is added for this directory.
                var chHour = startDate.Date.AddHours(startDate.Hour);
                // Takes the second '/' segment of the directory prefix. A prefix "a/0/" gives "0",
                // which makes the folder path relative to root.
                var prefix = ((CloudBlobDirectory)item).Prefix.Split('/')[1];
                while (chHour <= endTime)
                {
                    folders.Add(new
                    {
                        Folder = string.Format("{0}/{1:yyyy/MM/dd/HH}", prefix, chHour),
                        IsFirstHour = (chHour <= startDate),
                        IsLastHour = (chHour.AddHours(1) > endTime)
                    });
                    chHour = chHour.AddHours(1);
                }
            }

            return folders.AsParallel().SelectMany(folder =>
            {
                var directory = root.GetDirectoryReference(folder.Folder);
                // Only the first listing segment of each hour folder is used, and every entry is
                // cast to CloudBlockBlob.
                var allFiles =
                    AsyncHelpers.RunSync(() => directory.ListBlobsSegmentedAsync(null))
                        .Results;
                return allFiles.Cast<CloudBlockBlob>().Select(o =>
                {
                    return new
                    {
                        Item = o,
                        Minute = folder.IsFirstHour || folder.IsLastHour ? int.Parse(((CloudBlob)o).Name.Split('/').Last().Split('_').First()) : 0
                    };
                })
                  .Where(o =>
                  {
                      // Middle hours keep every file. The first hour keeps minutes at or after
                      // startDate.Minute and the last hour keeps minutes at or before
                      // endTime.Minute. When both fall in one hour, a file must pass both tests,
                      // so e.g. a 10:20 to 10:40 range keeps only minutes 20 to 40 of that hour.
                      return (!folder.IsFirstHour || o.Minute >= startDate.Minute) &&
                             (!folder.IsLastHour || o.Minute <= endTime.Minute);
                  })
                  .Select(o => o.Item)
                  .ToArray()
                  .AsParallel()
                  .SelectMany(file => ReadTelemetryFromBlob(file, ioTName));
            });
        }

        /// <summary>
        /// Opens one receiver on the default consumer group for each partition, starting at
        /// startDate in UTC, and reads the partitions one after another. The return value is meant
        /// as the next call's startDate. It is endDate after a normal pass, and startDate after an
        /// unexpected failure so the same window is read again.
        /// </summary>
        public async Task<DateTime> ReadDeviceMessages(DateTime startDate, DateTime endDate,
            Guid logGuid, Lazy<ITaskManager> taskManager)
        {
            // Both the per-receive wait and the feedback wait are 10 seconds, so a pass takes
            // about 10 seconds per idle partition plus 10 for feedback.
            int waitForDataSecond = 10; // wait for data before timing out
            // Together with the wait time, a receive returns either all events that arrive within
            // 10 seconds or nothing.
            var listenForSeconds = int.MaxValue;
            EventHubClient eventHubClient = null;
            List<EventHubReceiver> eventHubReceivers = null;
            DateTime maxTime;
            try
            {
                eventHubClient = EventHubClient.CreateFromConnectionString(GetConnectionString(), "messages/events");
                var d2cPartitions = eventHubClient.GetRuntimeInformation().PartitionIds;

                eventHubReceivers = d2cPartitions.Select(pi =>
                eventHubClient.GetDefaultConsumerGroup().CreateReceiver(pi, startDate.ToUniversalTime())).ToList();

                // Events enqueued after endDate are logged and left unprocessed. The next call,
                // starting from the returned endDate, picks them up.
                maxTime = endDate;

                foreach (var eventHubReceiver in eventHubReceivers)
                {
                    taskManager.Value.Write(logGuid, $"Receiving d2c messages. PartitionId: {eventHubReceiver.PartitionId}, StartDate: {eventHubReceiver.StartingDateTimeUtc?.ToLocalTime()}", new string[] { });
                    var data = await eventHubReceiver.ReceiveAsync(listenForSeconds, TimeSpan.FromSeconds(waitForDataSecond));

                    var events = data.ToArray();
                    taskManager.Value.Write(logGuid, $"{events.Length} messages, from: {startDate}, to max time: {maxTime}", new string[] { });
                    int reqsucount = 1;
                    foreach (var e in events)
                    {
                        try
                        {
                            // Telemetry messages are left to GetTelemetry, which reads them from
                            // blob storage.
                            if (e.Properties.ContainsKey("Telemetry")) continue;

                            var reqInfo = Encoding.UTF8.GetString(e.GetBytes());
                            // DateTime comparison ignores Kind, so the check against maxTime below
                            // works only when endDate is in local time.
                            DateTime eventDateTime = e.EnqueuedTimeUtc.ToLocalTime();
                            string deviceName = e.SystemProperties["iothub-connection-device-id"].ToString();
                            
                            taskManager.Value.Write(logGuid, $"Got message {reqsucount++}: {reqInfo}, from device: {deviceName}, enqueuedTime: {eventDateTime}", 
                                new string[] { });

                            if (eventDateTime > maxTime)
                            {
                                taskManager.Value.Write(logGuid, $"Message skipped for now, we consider only messages earlier than {maxTime}", new string[] { });
                                continue;
                            }

                            // Only a body exactly equal to "RemoveMe" triggers removal. The device
                            // is matched by hub and device name, and an id of 0 means no local
                            // record exists, so the message is ignored.
                            if (reqInfo == "RemoveMe")
                            {
                                int deviceId = WindowsAgentDataProvider.Inst.GetDeviceIdByIoTName(_connectionString.IotHub, deviceName);
                                if (deviceId == 0) continue;

                                await RemoveDevice(deviceId, deviceName, logGuid, taskManager);
                            }
                        }
                        catch (Exception exc)
                        {
                            // A failure on one message is logged and the loop goes on with the
                            // next, so a single bad event does not stop the partition.
                            taskManager.Value.WriteError(logGuid, exc,
                                $"ListenDeviceMessages - error on processing message (date {e?.EnqueuedTimeUtc})",
                                new string[] { });
                        }
                    }
                }

                // Feedback is read only after every partition has been read without an outer
                // exception.
                await ReceiveC2DFeedbackAsync(logGuid, taskManager);
            }
            catch (Exception ex)
            {
                taskManager.Value.WriteError(logGuid, ex, $"ListenDeviceMessages - Unexpected stopped monitoring events", new string[] { });
                maxTime = startDate;
            }
            finally
            {
                // Receivers and client are closed on both paths. The null checks cover failures
                // before they were created.
                eventHubReceivers?.ForEach(r => r?.Close());
                eventHubClient?.Close();
            }

            return maxTime;
        }

        /// <summary>
        /// Waits up to 10 seconds for one feedback batch. A null batch means nothing arrived.
        /// Completing the batch acknowledges it so the hub does not send it again. Errors are
        /// logged and not rethrown.
        /// </summary>
        private async Task ReceiveC2DFeedbackAsync(Guid logGuid, Lazy<ITaskManager> taskManager)
        {
            int waitForFeedback = 10;

            ServiceClient serviceClient = null;
            try
            {
                serviceClient = ServiceClient.CreateFromConnectionString(GetConnectionString());
                var feedbackReceiver = serviceClient.GetFeedbackReceiver();

                taskManager.Value.Write(logGuid, "Receiving c2d feedback from service", new string[] { });
                FeedbackBatch feedbackBatch = await feedbackReceiver.ReceiveAsync(TimeSpan.FromSeconds(waitForFeedback));

                if (feedbackBatch == null)
                    return;

                // The status codes of all records in the batch are joined with commas into one log
                // entry.
                taskManager.Value.Write(logGuid, "Received feedback: {0}",
                    new string[] { string.Join(", ", feedbackBatch.Records.Select(f => f.StatusCode)) });

                await feedbackReceiver.CompleteAsync(feedbackBatch);
            }
            catch (Exception exc)
            {
                taskManager.Value.WriteError(logGuid, exc, "ReceiveFeedbackAsync - Unexpected error", new string[] { });
            }
            finally
            {
                serviceClient?.CloseAsync();
            }
        }

        /// <summary>
        /// Strips characters outside the allowed set, so "My PC" becomes "MyPC". It then tries that
        /// name, then name.2, name.3 and so on up to name.999. It throws when name.999 also exists,
        /// and any other error from the registry propagates. The same generated key pair is reused
        /// on every attempt. The returned Device is the one built locally, so its Id is the name
        /// that was actually registered and it carries the generated keys.
        /// </summary>
        public async Task<Device> CreateIoTDevice(string deviceName, Lazy<ITaskManager> taskManager)
        {
            RegistryManager _registryManager =
                RegistryManager.CreateFromConnectionString(GetConnectionString());
            AuthenticationMechanism authentication =
               new AuthenticationMechanism { SymmetricKey = { PrimaryKey = Microsoft.Azure.Devices.Common.CryptoKeyGenerator.GenerateKey(32),
                   SecondaryKey = Microsoft.Azure.Devices.Common.CryptoKeyGenerator.GenerateKey(32) } };
            Device item = null;
            string filtredDeviceName = Regex.Replace(deviceName, @"[^A-Za-z0-9.\-+%_#*?!(),=@$]", string.Empty);
            string currentDeviceName = filtredDeviceName;
            for (int i = 2; i <= 1000; i++)
            {
                item = new Device(currentDeviceName)
                {
                    Authentication = authentication
                };
                try
                {
                    await _registryManager.AddDeviceAsync(item);
                }
                catch (DeviceAlreadyExistsException e)
                {
                    taskManager.Value.Write("Device '" + currentDeviceName + "' (" + deviceName + ") already exists", new string[] { });
                    currentDeviceName = string.Format("{0}.{1}", filtredDeviceName, i);
                    if (i == 1000)
                        throw new Exception(string.Format("Can't generate name for {0}, max ind ({1}) is exceeded.", deviceName, i));
                    continue;
                }
                break;
            }
            taskManager.Value.Write("Device '" + currentDeviceName + " (" + deviceName + ") created", new string[] { });
            return item;
        }

        /// <summary>
        /// Returns null when the hub has no such device. Any other error is logged in its own task
        /// and rethrown.
        /// </summary>
        public async Task<Device> GetIoTDevice(string deviceName, Lazy<ITaskManager> taskManager)
        {
            try
            {
                RegistryManager _registryManager =
                RegistryManager.CreateFromConnectionString(GetConnectionString());
                return await _registryManager.GetDeviceAsync(deviceName);
            }
            catch (DeviceNotFoundException e)
            {
                return null;
            }
            catch (System.Exception e)
            {
                taskManager.Value.StartTask("WINDOWS_AGENT", "IOT_GETIOTDEVICE");
                taskManager.Value.WriteError(e, "Unexpected error on getting device " + deviceName + " \r\n");
                taskManager.Value.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Builds a device-side string from the hub host name, the device id and its primary key,
        /// so the device must have symmetric-key authentication set.
        /// </summary>
        public string BuildDeviceConnectionString(Device device)
        {
            var builder = IotHubConnectionStringBuilder.Create(GetConnectionString());
            return "HostName=" + builder.HostName + ";DeviceId=" + device.Id + ";SharedAccessKey=" + device.Authentication.SymmetricKey.PrimaryKey;
        }

        /// <summary>
        /// Tags the message with MessageType "DeviceCommand" and the command's full type name, and
        /// sends the command as UTF-8 JSON. Task.Run puts the send on the thread pool so the
        /// blocking Wait does not depend on the caller's synchronization context. Exceptions reach
        /// the caller wrapped in an AggregateException.
        /// </summary>
        public void SendDeviceCommand(string deviceId, object command, Lazy<ITaskManager> taskManager)
        {
            Dictionary<string, string> props = new Dictionary<string, string>();
            props.Add("MessageType", "DeviceCommand");
            props.Add("CommandType", command.GetType().ToString());
            Task.Run(async () => await SendDeviceCommand(deviceId, props, taskManager, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(command)))).Wait();
        }

        /// <summary>
        /// NegativeOnly makes the hub report feedback only for failed deliveries, which
        /// ReceiveC2DFeedbackAsync then drains. Every send gets a fresh MessageId. Errors are
        /// logged in their own task and rethrown.
        /// </summary>
        public async Task SendDeviceCommand(string deviceId, IDictionary<string, string> properties, Lazy<ITaskManager> taskManager, byte[] message = null)
        {
            try
            {
                ServiceClient serviceClient = ServiceClient.CreateFromConnectionString(GetConnectionString());
                Message msg = new Message(message);

                msg.Ack = DeliveryAcknowledgement.NegativeOnly;
                msg.MessageId = Guid.NewGuid().ToString();

                foreach (KeyValuePair<string, string> keyValuePair in properties)
                {
                    msg.Properties.Add(keyValuePair.Key, keyValuePair.Value);
                }

                await serviceClient.SendAsync(deviceId, msg);

                await serviceClient.CloseAsync();
            }
            catch (System.Exception e)
            {
                taskManager.Value.StartTask("WINDOWS_AGENT", "IOT_SENDMESSAGE");
                taskManager.Value.WriteError(e, "Unexpected error for device " + deviceId + " r\n");
                taskManager.Value.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Calls a direct method on the device with a JSON payload, "{}" by default, and returns
        /// the device's status and payload. Any error is logged and null is returned, so callers
        /// must check for null.
        /// </summary>
        public async Task<CloudToDeviceMethodResult> InvokeMethod(
            string deviceId, 
            string methodName,
            Lazy<ITaskManager> taskManager,
            string content = "{}"
        )
        {
            try
            {
                ServiceClient serviceClient = ServiceClient.CreateFromConnectionString(GetConnectionString());
                var method = new CloudToDeviceMethod(methodName);
                method.SetPayloadJson(content);

                var result = await serviceClient.InvokeDeviceMethodAsync(deviceId, method);
                await serviceClient.CloseAsync();
                return result;
            }
            catch (System.Exception e)
            {
                taskManager.Value.StartTask("WINDOWS_AGENT", "IOT_INVOKEMETHOD");
                taskManager.Value.WriteError(e, "Unexpected error for device " + deviceId + " r\n");
                taskManager.Value.CompleteTask();
                return null;
            }
        }

        /// <summary>
        /// Returns null after any exception, so a null result does not tell a missing device apart
        /// from a failed call.
        /// </summary>
        public async Task<Twin> GetTwin(string deviceName, Lazy<ITaskManager> taskManager)
        {
            try
            {
                var registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString());
                await registryManager.OpenAsync();
                var deviceTwin = await registryManager.GetTwinAsync(deviceName);
                await registryManager.CloseAsync();
                return deviceTwin;
            }
            catch (Exception e)
            {
                taskManager.Value.StartTask("WINDOWS_AGENT", "IOT_GETTWIN");
                taskManager.Value.WriteError(e, "Unexpected error for device " + deviceName + " r\n");
                taskManager.Value.CompleteTask();
                return null;
            }
        }

        /// <summary>
        /// Reads the twin, writes each key into its desired properties (a repeated key keeps its
        /// last value), and sends the update with the twin's ETag, so it fails if the twin changed
        /// in the meantime. The method returns void, so callers cannot await it. Errors are only
        /// logged.
        /// </summary>
        public async void UpdateDesiredProperies(string deviceName, List<TwinProperty> desiredProperties, Lazy<ITaskManager> taskManager)
        {
            try
            {
                var registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString());
                await registryManager.OpenAsync();
                var deviceTwin = await registryManager.GetTwinAsync(deviceName);
                foreach (var property in desiredProperties)
                {
                    deviceTwin.Properties.Desired[property.Key] = property.Value;
                }
                await registryManager.UpdateTwinAsync(deviceName, deviceTwin, deviceTwin.ETag);
                await registryManager.CloseAsync();
            }
            catch (System.Exception e)
            {
                taskManager.Value.StartTask("WINDOWS_AGENT", "IOT_UPDATE_DESIRED_PROPERTIES");
                taskManager.Value.WriteError(e, "Unexpected error for device " + deviceName + ", properties " + JsonConvert.SerializeObject(desiredProperties) + " r\n");
                taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns up to maxCount device identities, or null after any exception.
        /// </summary>
        public async Task<IEnumerable<Device>> GetDevices(Lazy<ITaskManager> taskManager, int maxCount = Int32.MaxValue)
        {
            try
            {
                var registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString());
                await registryManager.OpenAsync();
                var devices = await registryManager.GetDevicesAsync(maxCount);
                await registryManager.CloseAsync();
                return devices;
            }
            catch (System.Exception e)
            {
                taskManager.Value.StartTask("WINDOWS_AGENT", "IOT_GETDEVICES");
                taskManager.Value.WriteError(e, "Unexpected error r\n");
                taskManager.Value.CompleteTask();
                return null;
            }
        }

        /// <summary>
        /// Blocks for at most one minute on the registry removal. IoTName is cleared only when
        /// removal completed in time. On timeout the name stays, and the log says a later message
        /// task will delete it. The whole method is wrapped in its own task, and errors are logged
        /// and not rethrown.
        /// </summary>
        public void RemoveDevice(DeviceInfo device, Lazy<ITaskManager> taskManager)
        {
            taskManager.Value.StartTask("WINDOWS_AGENT", "RemoveDevice");

            try
            {
                taskManager.Value.Write(string.Format("Removing - {0}", device.ID));

                using (RegistryManager registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString()))
                {
                    taskManager.Value.Write("RegistryManager was created from connection string..");

                    if (registryManager.RemoveDeviceAsync(device.IoTName).Wait(TimeSpan.FromMinutes(1)))
                    {
                        taskManager.Value.Write("RemoveDeviceAsync - success..");

                        WindowsAgentDataProvider.SetDeviceIoTName(device.ID, null);
                        taskManager.Value.Write("Clear IoTName - success...");
                    }
                    else
                    {
                        taskManager.Value.Write("RemoveDeviceAsync - timout.. Device will be deleted by AzureIoTMessagesTask eventually.");
                    }

                    // A close failure is caught here, so it is only logged and does not skip the
                    // deleted marking below.
                    try { registryManager.CloseAsync().Wait(); taskManager.Value.Write("CloseAsync - success.."); } catch (Exception e) { taskManager.Value.Write("CloseAsync - error: " + e); }
                }

                WindowsAgentDataProvider.MarkDeviceAsDeleted(device.ID, removedFromServiceHub: true);
                taskManager.Value.Write(string.Format("Removed successfully - {0}", device.ID));
            }
            catch (Exception e)
            {
                taskManager.Value.WriteError(e, "Unexpected error r\n");
            }

            taskManager.Value.CompleteTask();
        }

        /// <summary>
        /// Used by ReadDeviceMessages for "RemoveMe" requests. The local record is marked deleted
        /// only after the hub removal succeeds. When the hub has no such device, the record is left
        /// as is. Other errors are logged under the caller's task id and not rethrown.
        /// </summary>
        public async Task RemoveDevice(int deviceId, string ioTName, Guid task, Lazy<ITaskManager> taskManager)
        {
            try
            {
                taskManager.Value.Write(task, "Removing - " + ioTName);
                RegistryManager registryManager = RegistryManager.CreateFromConnectionString(GetConnectionString());
                await registryManager.RemoveDeviceAsync(ioTName);
                await registryManager.CloseAsync();
                WindowsAgentDataProvider.MarkDeviceAsDeleted(deviceId, removedFromServiceHub: true);
                taskManager.Value.Write(task, "Removed successfully - " + ioTName);
            }
            catch (DeviceNotFoundException)
            {
                taskManager.Value.Write(task, "Device doesn't exist");
            }
            catch (Exception e)
            {
                taskManager.Value.WriteError(task, e, "Unexpected error on removing device '" + ioTName + "'", new string[] { });
            }
        }
    }
}
