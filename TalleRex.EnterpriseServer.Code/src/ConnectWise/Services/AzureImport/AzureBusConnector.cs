/*
 * Hands out Azure Service Bus senders, one per queue type, and sends ticket messages through them.
 * The first request for a queue type reads the bot policy settings, checks that the policy is
 * enabled and configured, then opens a new ServiceBusClient and a sender on that queue. Later
 * requests for the same queue type reuse the cached sender. Disposal closes every sender first,
 * then every client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.ServiceBus;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Extensions.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
	public class AzureBusConnector : IAzureBusConnector, IAsyncDisposable, IDisposable
	{
		private readonly Defer<IUserController> _userController;
		private readonly Dictionary<QueueType, ServiceBusSender> _busSenders = new();
		/// <summary>
		/// Each cached sender has its own client here, kept only so that disposal can close it.
		/// </summary>
		private readonly List<ServiceBusClient> _busClients = new();

		public AzureBusConnector(Defer<IUserController> userController)
		{
			ArgumentNullException.ThrowIfNull(userController);

			_userController = userController;
		}

		public ServiceBusSender GetBusClient(QueueType queueType)
		{
			// A cached sender is returned without rereading settings, so later policy edits do not
			// reach it.
			if (_busSenders.TryGetValue(queueType, out var existing))
			{
				return existing;
			}

			var queueParameterName = queueType switch
			{
				QueueType.Primary => UserSettings.BOT_POLICY_AZURE_BUS_PRIMARY_QUEUE,
				QueueType.Secondary => UserSettings.BOT_POLICY_AZURE_BUS_SECONDARY_QUEUE,
				QueueType.Security => UserSettings.BOT_POLICY_AZURE_BUS_SECURITY_QUEUE,
				_ => throw new global::System.NotSupportedException()
			};

			var settings = _userController.Value.GetUserSettings(1, 1, UserSettings.BOT_POLICY);

			// The enabled flag passes in any letter case, such as "true" or "True".
			if (settings == null || settings[UserSettings.BOT_POLICY_ENABLED].ToUpperInvariant() != "TRUE")
			{
				throw new global::System.InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
			}

			if (string.IsNullOrEmpty(settings[UserSettings.BOT_POLICY_AZURE_BUS_CONNECTION_STRING]) ||
				string.IsNullOrEmpty(settings[queueParameterName]))
			{
				throw new global::System.InvalidOperationException($"Please set Azure Service Bus settings in Settings -> Policies -> Bot policy (QueueType {queueType})");
			}

			// The client is recorded before CreateSender runs, so it is still disposed if creating
			// the sender throws.
			var client = new ServiceBusClient(settings[UserSettings.BOT_POLICY_AZURE_BUS_CONNECTION_STRING]);
			_busClients.Add(client);

			var sender = client.CreateSender(settings[queueParameterName]);
			_busSenders[queueType] = sender;

			return sender;
		}

		public async Task SendMessages(QueueType? queueType, TicketBusMessage[] messages, CancellationToken cancellationToken)
		{
			// A null queue type falls back to the default value of QueueType.
			var busClient = GetBusClient(queueType.GetValueOrDefault());

			await busClient.SendMessagesAsync(messages.Select(m => m.ConvertToBusMessage()).ToList(), cancellationToken);
		}

		public async ValueTask DisposeAsync()
		{
			// Both collections are snapshotted and cleared before any await, so a second dispose
			// call finds nothing left to close.
			var senders = _busSenders.Values.ToList();
			var clients = _busClients.ToList();

			_busSenders.Clear();
			_busClients.Clear();

			foreach (var sender in senders)
			{
				await sender.DisposeAsync();
			}

			foreach (var client in clients)
			{
				await client.DisposeAsync();
			}
		}

		public void Dispose()
		{
			DisposeAsync().AsTask().GetAwaiter().GetResult();
		}
	}
}
