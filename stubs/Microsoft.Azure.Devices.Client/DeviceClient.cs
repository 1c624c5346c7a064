// Stand-in for Microsoft.Azure.Devices.Client (Azure IoT Hub device SDK), which no registry here serves.
// Plain stand-in: there is no hub. A client accepts a well-formed device connection string, keeps the
// reported twin properties it is sent, completes sends, and receives no cloud-to-device messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Shared;

namespace Microsoft.Azure.Devices.Client
{
    public enum TransportType
    {
        Amqp = 0,
        Http1 = 1,
        Mqtt = 3
    }

    public delegate Task DesiredPropertyUpdateCallback(TwinCollection desiredProperties, object userContext);

    public delegate Task<MethodResponse> MethodCallback(MethodRequest methodRequest, object userContext);

    public sealed class DeviceClient : IDisposable
    {
        private readonly Twin _twin = new Twin();

        private DeviceClient(string deviceId)
        {
            _twin.DeviceId = deviceId;
        }

        public uint OperationTimeoutInMilliseconds { get; set; }

        /// <summary>
        /// The connection string must name HostName, DeviceId and SharedAccessKey.
        /// </summary>
        public static DeviceClient CreateFromConnectionString(string connectionString, TransportType transportType)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException(nameof(connectionString));
            var parts = connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
            if (!parts.ContainsKey("HostName") || !parts.ContainsKey("DeviceId") || !parts.ContainsKey("SharedAccessKey"))
                throw new FormatException("The connection string must name HostName, DeviceId and SharedAccessKey.");
            return new DeviceClient(parts["DeviceId"]);
        }

        public Task SetDesiredPropertyUpdateCallbackAsync(DesiredPropertyUpdateCallback callback, object userContext) => Task.CompletedTask;

        public Task SetMethodHandlerAsync(string methodName, MethodCallback methodHandler, object userContext) => Task.CompletedTask;

        public Task SendEventAsync(Message message) => Task.CompletedTask;

        public Task<Message> ReceiveAsync(TimeSpan timeout) => Task.Delay(timeout).ContinueWith(_ => (Message)null);

        public Task CompleteAsync(Message message, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task AbandonAsync(Message message, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task RejectAsync(Message message, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task<Twin> GetTwinAsync() => Task.FromResult(_twin);

        public Task UpdateReportedPropertiesAsync(TwinCollection reportedProperties)
        {
            foreach (KeyValuePair<string, object> pair in reportedProperties)
                _twin.Properties.Reported[pair.Key] = pair.Value;
            return Task.CompletedTask;
        }

        public Task CloseAsync() => Task.CompletedTask;

        public void Dispose()
        {
        }
    }

    public sealed class Message : IDisposable
    {
        private readonly byte[] _body;

        public Message(byte[] body)
        {
            _body = body ?? new byte[0];
        }

        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public DateTime EnqueuedTimeUtc { get; set; }

        public byte[] GetBytes() => _body;

        public void Dispose()
        {
        }
    }

    public sealed class MethodRequest
    {
        public MethodRequest(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }
        public byte[] Data { get; }
        public string DataAsJson => Data == null ? null : Encoding.UTF8.GetString(Data);
    }

    public sealed class MethodResponse
    {
        public MethodResponse(byte[] result, int status)
        {
            Result = result;
            Status = status;
        }

        public MethodResponse(int status) : this(null, status)
        {
        }

        public byte[] Result { get; }
        public int Status { get; }
    }
}

namespace Microsoft.Azure.Devices.Client.Exceptions
{
    public class IotHubException : Exception
    {
        public IotHubException(string message) : base(message)
        {
        }
    }

    public class IotHubCommunicationException : IotHubException
    {
        public IotHubCommunicationException(string message) : base(message)
        {
        }
    }

    public class ServerBusyException : IotHubException
    {
        public ServerBusyException(string message) : base(message)
        {
        }
    }

    public class IotHubThrottledException : IotHubException
    {
        public IotHubThrottledException(string message) : base(message)
        {
        }
    }

    public class UnauthorizedException : IotHubException
    {
        public UnauthorizedException(string message) : base(message)
        {
        }
    }

    public class DeviceNotFoundException : IotHubException
    {
        public DeviceNotFoundException(string message) : base(message)
        {
        }
    }
}
