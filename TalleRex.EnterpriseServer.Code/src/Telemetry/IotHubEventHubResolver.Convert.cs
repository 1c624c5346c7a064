using System;
using System.Threading.Tasks;
using Microsoft.Azure.Amqp;
using Microsoft.Azure.Devices;
using Microsoft.Extensions.Logging;

namespace TalleRex.EnterpriseServer.Code.Telemetry;

public sealed partial class IotHubEventHubResolver
{
	private static readonly TimeSpan ConvertTimeout = TimeSpan.FromMinutes(1);

	/// <summary>
	/// Asks the hub for its built-in endpoint: a receiving link on "messages/events" is answered with an
	/// amqp:link:redirect error whose "address" names the Event Hubs-compatible namespace and entity.
	/// </summary>
	private async Task<string> ConvertAsync(string iotHubConnectionString)
	{
		var builder = IotHubConnectionStringBuilder.Create(iotHubConnectionString);
		var serviceEndpoint = new Uri($"amqps://{builder.HostName}/messages/events");

		var connection = await CreateAndOpenConnectionAsync(serviceEndpoint, builder.IotHubName, builder.SharedAccessKeyName, builder.SharedAccessKey, ConvertTimeout).ConfigureAwait(false);
		try
		{
			var link = await CreateRedirectLinkAsync(connection, serviceEndpoint, ConvertTimeout).ConfigureAwait(false);
			try
			{
				await link.OpenAsync(ConvertTimeout).ConfigureAwait(false);
				await ((ReceivingAmqpLink)link).ReceiveMessageAsync(ConvertTimeout).ConfigureAwait(false);
			}
			catch (AmqpException e) when (e.Error?.Condition.Value == AmqpErrorCode.LinkRedirect.Value && e.Error.Info != null)
			{
				var address = e.Error.Info["address"]?.ToString();
				var match = address == null ? null : EventHubNameExpression.Match(address);
				if (match == null || !match.Success)
					throw new InvalidOperationException($"The IoT Hub redirect address '{address}' names no event hub.", e);

				var eventHubHost = new Uri(address).Host;
				var eventHubName = match.Groups["eventHubName"].Value;
				_logger.LogInformation("IoT Hub {HostName} telemetry is read from {EventHubHost}/{EventHubName}.", builder.HostName, eventHubHost, eventHubName);
				return $"Endpoint=sb://{eventHubHost}/;EntityPath={eventHubName};SharedAccessKeyName={builder.SharedAccessKeyName};SharedAccessKey={builder.SharedAccessKey}";
			}
			finally
			{
				link.Abort();
			}
		}
		finally
		{
			await connection.CloseAsync(ConvertTimeout).ConfigureAwait(false);
		}

		throw new InvalidOperationException($"The IoT Hub {builder.HostName} did not redirect to its Event Hubs-compatible endpoint.");
	}
}
