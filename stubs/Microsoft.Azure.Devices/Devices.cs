// Stand-in for Microsoft.Azure.Devices (the Azure IoT Hub service SDK), which no registry here serves.
// Plain stand-in: there is no hub. Connection strings are parsed for real (a malformed one throws as the SDK's
// would); every call that would reach the hub fails as an unreachable service (IotHubCommunicationException).
// Only the members TalleRex.EnterpriseServer.Code calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Common.Exceptions;
using Microsoft.Azure.Devices.Shared;

namespace Microsoft.Azure.Devices
{
    /// <summary>The parts of an IoT Hub service connection string: HostName, SharedAccessKeyName, SharedAccessKey.</summary>
    public sealed class IotHubConnectionStringBuilder
    {
        public string HostName { get; private set; }
        public string IotHubName => HostName?.Split('.')[0];
        public string SharedAccessKeyName { get; private set; }
        public string SharedAccessKey { get; private set; }
        public string SharedAccessSignature { get; private set; }

        public static IotHubConnectionStringBuilder Create(string iotHubConnectionString)
        {
            if (string.IsNullOrWhiteSpace(iotHubConnectionString))
                throw new ArgumentNullException(nameof(iotHubConnectionString));
            var parts = iotHubConnectionString.Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2))
                .ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : string.Empty, StringComparer.OrdinalIgnoreCase);
            var builder = new IotHubConnectionStringBuilder
            {
                HostName = parts.GetValueOrDefault("HostName"),
                SharedAccessKeyName = parts.GetValueOrDefault("SharedAccessKeyName"),
                SharedAccessKey = parts.GetValueOrDefault("SharedAccessKey"),
                SharedAccessSignature = parts.GetValueOrDefault("SharedAccessSignature"),
            };
            if (string.IsNullOrEmpty(builder.HostName))
                throw new ArgumentException("Missing HostName in the IoT Hub connection string.");
            if (string.IsNullOrEmpty(builder.SharedAccessKey) && string.IsNullOrEmpty(builder.SharedAccessSignature))
                throw new ArgumentException("Should specify either SharedAccessKey or SharedAccessSignature.");
            if (!string.IsNullOrEmpty(builder.SharedAccessKey))
                Convert.FromBase64String(builder.SharedAccessKey);
            return builder;
        }
    }

    internal static class Hub
    {
        internal static Exception Unreachable(IotHubConnectionStringBuilder hub) =>
            new IotHubCommunicationException($"The IoT Hub '{hub.HostName}' cannot be reached: no IoT Hub is available to this installation.");
    }

    public class RegistryManager : IDisposable
    {
        private readonly IotHubConnectionStringBuilder _hub;

        private RegistryManager(IotHubConnectionStringBuilder hub) => _hub = hub;

        public static RegistryManager CreateFromConnectionString(string connectionString) =>
            new RegistryManager(IotHubConnectionStringBuilder.Create(connectionString));

        /// <summary>
        /// OpenAsync fails here, whereas the SDK's RegistryManager, which talks to the hub over
        /// HTTP, completes it at once without contacting the hub; code that opens first therefore
        /// meets the unreachable-hub error before any registry call.
        /// </summary>
        public Task OpenAsync() => Task.FromException(Hub.Unreachable(_hub));
        public Task CloseAsync() => Task.CompletedTask;
        public Task<Device> AddDeviceAsync(Device device) => Task.FromException<Device>(Hub.Unreachable(_hub));
        public Task<Device> GetDeviceAsync(string deviceId) => Task.FromException<Device>(Hub.Unreachable(_hub));
        public Task RemoveDeviceAsync(string deviceId) => Task.FromException(Hub.Unreachable(_hub));
        public Task<Twin> GetTwinAsync(string deviceId) => Task.FromException<Twin>(Hub.Unreachable(_hub));
        public Task<Twin> UpdateTwinAsync(string deviceId, Twin twinPatch, string etag) => Task.FromException<Twin>(Hub.Unreachable(_hub));
        public Task<Twin> ReplaceTwinAsync(string deviceId, Twin newTwin, string etag) => Task.FromException<Twin>(Hub.Unreachable(_hub));
        /// <summary>
        /// The query text and page size are ignored here, and nothing is sent until a page is
        /// fetched.
        /// </summary>
        public IQuery CreateQuery(string sqlQueryString, int? pageSize) => new HubQuery(_hub);
        public void Dispose() { }

        private sealed class HubQuery : IQuery
        {
            private readonly IotHubConnectionStringBuilder _hub;
            public HubQuery(IotHubConnectionStringBuilder hub) => _hub = hub;
            /// <summary>
            /// This stays true here. In the SDK's query it turns false after the last page. Since
            /// every fetch below fails, a loop on HasMoreResults ends only through that exception.
            /// </summary>
            public bool HasMoreResults => true;
            public Task<IEnumerable<Twin>> GetNextAsTwinAsync() => Task.FromException<IEnumerable<Twin>>(Hub.Unreachable(_hub));
            public Task<IEnumerable<string>> GetNextAsJsonAsync() => Task.FromException<IEnumerable<string>>(Hub.Unreachable(_hub));
        }
    }

    /// <summary>A query over the hub's device registry, read page by page.</summary>
    public interface IQuery
    {
        bool HasMoreResults { get; }
        Task<IEnumerable<Twin>> GetNextAsTwinAsync();
        Task<IEnumerable<string>> GetNextAsJsonAsync();
    }

    public class ServiceClient : IDisposable
    {
        private readonly IotHubConnectionStringBuilder _hub;

        private ServiceClient(IotHubConnectionStringBuilder hub) => _hub = hub;

        public static ServiceClient CreateFromConnectionString(string connectionString) =>
            new ServiceClient(IotHubConnectionStringBuilder.Create(connectionString));

        public Task SendAsync(string deviceId, Message message) => Task.FromException(Hub.Unreachable(_hub));
        public Task<CloudToDeviceMethodResult> InvokeDeviceMethodAsync(string deviceId, CloudToDeviceMethod cloudToDeviceMethod) =>
            Task.FromException<CloudToDeviceMethodResult>(Hub.Unreachable(_hub));
        public Task CloseAsync() => Task.CompletedTask;
        public void Dispose() { }
    }

    public enum DeliveryAcknowledgement
    {
        None,
        NegativeOnly,
        PositiveOnly,
        Full
    }

    /// <summary>A cloud-to-device message.</summary>
    public class Message
    {
        private readonly byte[] _body;

        public Message(byte[] byteArray) => _body = byteArray ?? Array.Empty<byte>();

        public string MessageId { get; set; }
        public DeliveryAcknowledgement Ack { get; set; }
        public DateTime ExpiryTimeUtc { get; set; }
        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        public byte[] GetBytes() => _body;
    }

    /// <summary>A direct method call on a device; its payload is JSON text.</summary>
    public class CloudToDeviceMethod
    {
        public CloudToDeviceMethod(string methodName) => MethodName = methodName;

        public string MethodName { get; }
        public string Payload { get; private set; }

        public CloudToDeviceMethod SetPayloadJson(string json)
        {
            Payload = json;
            return this;
        }

        public string GetPayloadJson() => Payload;
    }

    public class CloudToDeviceMethodResult
    {
        public int Status { get; set; }
        public string Payload { get; set; }
        public string GetPayloadAsJson() => Payload;
    }

    public class Device
    {
        public Device(string id) => Id = id;

        public string Id { get; }
        public AuthenticationMechanism Authentication { get; set; }
    }

    public sealed class AuthenticationMechanism
    {
        public SymmetricKey SymmetricKey { get; set; }
    }

    public sealed class SymmetricKey
    {
        public string PrimaryKey { get; set; }
        public string SecondaryKey { get; set; }
    }
}

namespace Microsoft.Azure.Devices.Common.Exceptions
{
    public class IotHubException : Exception
    {
        public IotHubException(string message) : base(message) { }
    }

    /// <summary>The hub could not be reached.</summary>
    public class IotHubCommunicationException : IotHubException
    {
        public IotHubCommunicationException(string message) : base(message) { }
    }

    public class DeviceNotFoundException : IotHubException
    {
        public DeviceNotFoundException(string deviceId) : base($"Device {deviceId} is not registered.") { }
    }

    public class DeviceAlreadyExistsException : IotHubException
    {
        public DeviceAlreadyExistsException(string deviceId) : base($"Device {deviceId} already registered.") { }
    }
}

namespace Microsoft.Azure.Devices.Shared
{
    /// <summary>A device twin: its id, ETag and desired properties.</summary>
    public class Twin
    {
        public string DeviceId { get; set; }
        public string ETag { get; set; }
        public TwinProperties Properties { get; set; } = new TwinProperties();
    }

    public class TwinProperties
    {
        public TwinCollection Desired { get; set; } = new TwinCollection();
        public TwinCollection Reported { get; set; } = new TwinCollection();
    }

    public class TwinCollection
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get => _values[propertyName];
            set => _values[propertyName] = value;
        }

        public bool Contains(string propertyName) => _values.ContainsKey(propertyName);

        /// <summary>The properties as name/value pairs.</summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        /// <summary>The properties as one JSON object.</summary>
        public string ToJson() => Newtonsoft.Json.JsonConvert.SerializeObject(_values);
    }
}
