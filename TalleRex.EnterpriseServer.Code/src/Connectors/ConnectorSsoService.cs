using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.Connectors
{
	/// <inheritdoc cref="IConnectorSsoService" />
	public sealed class ConnectorSsoService : IConnectorSsoService
	{
		private readonly IConnectorExecutionService execution;
		private readonly IDbContextFactory dbContextFactory;
		private readonly ConnectorRegistry registry;
		private readonly IClock clock;
		private readonly ITaskManager taskManager;

		private const string AuditSource = "CONNECTORS";
		private const string ListSeparator = "\n";

		public ConnectorSsoService(IConnectorExecutionService execution, IDbContextFactory dbContextFactory,
			ConnectorRegistry registry, IClock clock, ITaskManager taskManager)
		{
			this.execution = execution;
			this.dbContextFactory = dbContextFactory;
			this.registry = registry;
			this.clock = clock;
			this.taskManager = taskManager;
		}

		/// <inheritdoc />
		public IList<ConnectorSsoInfo> GetSsoStatus(int orgItemId)
		{
			// The cached findings of every connection the organization owns, NOT a fresh vendor check.
			// A read of the page must be fast and must not depend on each connector being reachable
			// right now - the refresh keeps them current.
			using (EnterpriseServerContext db = dbContextFactory.Create())
			{
				List<ConnectorConnectionEntity> connections = db.ConnectorConnections
					.Where(c => c.OrgItemId == orgItemId)
					.OrderBy(c => c.DisplayName)
					.ToList();

				if (connections.Count == 0)
					return new List<ConnectorSsoInfo>();

				HashSet<int> connectionIds = connections.Select(c => c.Id).ToHashSet();
				// States are fetched in one query for all connections and matched in memory; a
				// connection with no row maps to null state.
				Dictionary<int, ConnectorSsoStateEntity> states = db.ConnectorSsoState
					.Where(s => connectionIds.Contains(s.ConnectionId))
					.ToList()
					.ToDictionary(s => s.ConnectionId);

				return connections
					.Select(c => Map(c, states.TryGetValue(c.Id, out ConnectorSsoStateEntity state) ? state : null))
					.ToList();
			}
		}

		/// <inheritdoc />
		public ConnectorSsoInfo GetSsoStatus(int orgItemId, int connectionId)
		{
			using EnterpriseServerContext db = dbContextFactory.Create();
			ConnectorConnectionEntity connection = db.ConnectorConnections.Find(connectionId);

			// A connection that exists but belongs to another organization answers the same as one
			// that does not exist.
			if (connection == null || connection.OrgItemId != orgItemId)
				return null;

			return Map(connection, db.ConnectorSsoState.Find(connectionId));
		}

		/// <inheritdoc />
		public async Task<ConnectorSsoInfo> RefreshAsync(int orgItemId, int connectionId, CancellationToken ct = default)
		{
			using RunningBackgroundTask task = taskManager.StartTask(AuditSource, "REFRESH_SSO", connectionId);

			try
			{
				ConnectorConnection connection = execution.BuildRuntimeConnection(connectionId);

				// The URL names the organization, but check it actually owns the connection rather than
				// asking a connector about some other organization's connection id.
				if (connection.OrgItemId != orgItemId)
				{
					taskManager.WriteWarning($"Connector connection {connectionId} does not belong to organization {orgItemId}.");
					return null;
				}

				await RefreshConnectionAsync(connection, ct);

				// The answer is re-read from the store, so it holds what WriteState kept,
				// including a prior finding when this check failed.
				return GetSsoStatus(orgItemId, connectionId);
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown untouched so it is not logged as an error of the run.
				throw;
			}
			catch (Exception ex)
			{
				taskManager.WriteError(ex, $"SSO refresh threw for connector connection {connectionId}.");
				throw;
			}
		}

		/// <inheritdoc />
		public async Task RefreshOrganizationAsync(int orgItemId, CancellationToken ct = default)
		{
			// One connection failing to report must not stop the others, so each is refreshed on its
			// own and a failure is logged inside RefreshConnectionAsync.
			foreach (ConnectorConnection connection in execution.GetEnabledConnections(orgItemId))
			{
				// Cancellation is checked between connections, so a cancelled run stops before
				// starting the next vendor call rather than after all of them.
				ct.ThrowIfCancellationRequested();
				await RefreshConnectionAsync(connection, ct);
			}
		}

		/// <inheritdoc />
		public async Task RefreshConnectionAsync(ConnectorConnection connection, CancellationToken ct = default)
		{
			// A connection whose connector is not registered, or does not offer SsoStatus, is
			// skipped without any stored row, which keeps it reading as unsupported rather than as
			// an error.
			if (!execution.TryResolveConnector(connection.ConnectorKey, out ISaaSConnector connector) || connector == null)
				return;

			// Most connectors cannot be signed into through, and asking them would just come back
			// "unsupported". Keeping the check off them spares every one of those a pointless vendor call.
			if (!connector.GetEffectiveCapabilities(connection).HasFlag(ConnectorCapabilities.SsoStatus))
				return;

			try
			{
				var started = global::System.Diagnostics.Stopwatch.StartNew();
				ConnectorSsoStatus status = await connector.GetSsoStatusAsync(connection, ct);
				started.Stop();

				// The stopwatch covers only the vendor call; storing the state happens after it
				// stops.
				WriteState(connection.ConnectionId, status, null);

				taskManager.Write($"[{connection.ConnectorKey}] SSO checked for '{connection.DisplayName}' " +
					$"in {started.ElapsedMilliseconds}ms: {status.Health}" +
					(status.GoverningExpiry is { } governing
						? $", identity provider certificate expires {governing:d} ({status.DaysUntilExpiry} day(s))."
						: ", certificate expiry not reported by the vendor.")
					+ (status.AppliesTo.Count > 0 ? " Applies to: " + string.Join(", ", status.AppliesTo) + "." : " Not assigned to anyone."));

				foreach (string finding in status.Findings)
					taskManager.WriteWarning($"[{connection.ConnectorKey}] SSO: {finding}");
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				taskManager.WriteError(ex, $"Could not read SSO configuration for connector connection {connection.ConnectionId} " +
					$"('{connection.DisplayName}', {connection.ConnectorKey}).");

				// Only the exception message is stored, cut to 2000 characters; the full exception
				// goes to the task log above.
				WriteState(connection.ConnectionId, null, ex.Message);
			}
		}

		/// <inheritdoc />
		public async Task<ConnectorActionResult> ProvisionAsync(ConnectorSsoProvisionModel model, CancellationToken ct = default)
		{
			ArgumentNullException.ThrowIfNull(model);

			using RunningBackgroundTask task = taskManager.StartTask(AuditSource, "PROVISION_SSO", model.ConnectionId);

			try
			{
				taskManager.WriteParameter("ConnectionId", model.ConnectionId);
				taskManager.WriteParameter("OrgItemId", model.OrgItemId);
				taskManager.WriteParameter("IdentityProviderEntityId", model.IdentityProviderEntityId);
				taskManager.WriteParameter("SignInUrl", model.SignInUrl);

				ConnectorConnection connection = execution.BuildRuntimeConnection(model.ConnectionId);

				// The URL names the organization, but check it actually owns the connection rather than
				// acting on some other organization's connection id.
				if (connection.OrgItemId != model.OrgItemId)
				{
					string message = $"Connector connection {model.ConnectionId} does not belong to organization {model.OrgItemId}.";
					taskManager.WriteWarning(message);
					return ConnectorActionResult.Fail(message);
				}

				if (!execution.TryResolveConnector(connection.ConnectorKey, out ISaaSConnector connector) || connector == null)
				{
					string message = "No connector is registered for '" + connection.ConnectorKey + "'.";
					taskManager.WriteWarning(message);
					return ConnectorActionResult.Fail(message);
				}

				// Asking a connector that cannot be signed into through comes back "unsupported"
				// without a vendor call, carrying the same reason the capability is reported with.
				if (!connector.GetEffectiveCapabilities(connection).HasFlag(ConnectorCapabilities.SsoProvision))
				{
					// The connector's own explanation is preferred; the generic message is only
					// used when it gives none.
					string message = connector.ExplainUnsupported(connection, ConnectorCapabilities.SsoProvision)
						?? connector.DisplayName + " cannot configure single sign-on from TalleRex. " +
							"Set it up in the platform's own admin console.";
					taskManager.WriteWarning(message);
					return ConnectorActionResult.Fail(message);
				}

				ConnectorActionResult result = await connector.ProvisionSsoAsync(
					connection,
					new ConnectorSsoProvisionRequest
					{
						DisplayName = model.DisplayName ?? string.Empty,
						IdentityProviderEntityId = model.IdentityProviderEntityId ?? string.Empty,
						SignInUrl = model.SignInUrl ?? string.Empty,
						SignOutUrl = model.SignOutUrl
					},
					ct);

				if (result.Success)
				{
					taskManager.Write($"Provisioned SSO on connection {model.ConnectionId} " +
						$"('{connection.DisplayName}'). {result.Message}");

					// A successful push is followed straight away by a check, so the stored state
					// reflects the new configuration; that check logs its own failure and never
					// turns this success into a failure.
					await RefreshConnectionAsync(connection, ct);
				}
				else
				{
					taskManager.WriteWarning($"SSO provisioning FAILED for connection {model.ConnectionId} " +
						$"('{connection.DisplayName}', {connection.ConnectorKey}): {result.Message}");
				}

				return result;
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				taskManager.WriteError(ex, $"SSO provisioning threw for connector connection {model.ConnectionId}.");
				throw;
			}
		}

		/// <summary>
		/// Stores what a connection's SSO status reported, or - when <paramref name="status"/> is null
		/// because the check could not be made - that it could not be read. A row is created the first
		/// time either is true, so "not checked" and "checked and nothing is wrong" are different
		/// answers for the same connection.
		/// </summary>
		private void WriteState(int connectionId, ConnectorSsoStatus status, string error)
		{
			DateTimeOffset now = clock.GetCurrentInstant().ToDateTimeOffset();

			using EnterpriseServerContext db = dbContextFactory.Create();

			// The state row is keyed by the connection id, so each connection has at most one row
			// that every check overwrites.
			ConnectorSsoStateEntity entity = db.ConnectorSsoState.Find(connectionId);
			bool isNew = entity == null;

			if (entity == null)
			{
				entity = new ConnectorSsoStateEntity { ConnectionId = connectionId };
				db.ConnectorSsoState.Add(entity);
			}

			if (status == null)
			{
				// The connection could not be read this time. What was stored is still the last
				// information there is, so the finding is left as it is rather than blanked.
				entity.ErrorMessage = Trim(error, 2000);
				entity.UpdatedAt = now;
				// Health is only forced to Error on a row created by this failure; an existing row
				// keeps the health of its last good check, and the error message alone says the
				// latest read failed.
				if (isNew)
					entity.Health = (int)ConnectorStatusHealth.Error;
			}
			else
			{
				// The certificate that decided the health - the one expiring soonest. Not every vendor
				// reports its expiry, so the decision and the certificate are kept apart.
				ConnectorSsoCertificate governing = status.GoverningExpiry == null ? null
					: status.Certificates.FirstOrDefault(c => c.NotAfter == status.GoverningExpiry);

				entity.Health = (int)status.Health;
				entity.Protocol = Trim(status.Protocol, 64);
				entity.DisplayName = Trim(status.DisplayName, 256);
				entity.IdentityProviderEntityId = Trim(status.IdentityProviderEntityId, 512);
				entity.SignInUrl = Trim(status.SignInUrl, 1024);
				entity.CertificateSubject = Trim(governing?.Subject, 512);
				entity.CertificateThumbprint = Trim(governing?.Thumbprint, 128);
				entity.CertificateExpiresAt = status.GoverningExpiry;
				// AppliesTo, BypassedBy and Findings are joined with a newline and split on it
				// again in Map, so an entry holding a newline comes back as two entries, and empty
				// entries are dropped on the way back.
				entity.AppliesTo = Trim(string.Join(ListSeparator, status.AppliesTo), 2000);
				entity.BypassedBy = Trim(string.Join(ListSeparator, status.BypassedBy), 2000);
				// Trimming cuts the joined text at a character count, not at an entry boundary, so
				// the last entry read back can be a truncated fragment.
				entity.Findings = Trim(string.Join(ListSeparator, status.Findings), 4000);
				entity.LastCheckedAt = now;
				entity.ErrorMessage = null;
				entity.UpdatedAt = now;
			}

			db.SaveChanges();
		}

		private ConnectorSsoInfo Map(ConnectorConnectionEntity connection, ConnectorSsoStateEntity state)
		{
			var info = new ConnectorSsoInfo
			{
				ConnectionId = connection.Id,
				ConnectionName = connection.DisplayName,
				ConnectorKey = connection.ConnectorKey,
				Health = (int)ConnectorStatusHealth.Unknown
			};

			// The registry is consulted directly here instead of the execution service, so a read
			// builds its own runtime connection from the stored entity and never calls a vendor.
			if (!registry.TryGet(connection.ConnectorKey, out ISaaSConnector connector) || connector == null)
			{
				info.UnsupportedReason = "No connector is registered for '" + connection.ConnectorKey + "'.";
				return info;
			}

			var runtime = new ConnectorConnection
			{
				ConnectionId = connection.Id,
				OrgItemId = connection.OrgItemId,
				ConnectorKey = connection.ConnectorKey,
				DisplayName = connection.DisplayName,
				ExternalOrgId = connection.ExternalOrgId,
				IsEnabled = connection.IsEnabled,
				Settings = ReadSettings(connector, connection.SettingsJson)
			};

			ConnectorCapabilities capabilities = connector.GetEffectiveCapabilities(runtime);
			info.IsSupported = capabilities.HasFlag(ConnectorCapabilities.SsoStatus);
			info.CanProvision = capabilities.HasFlag(ConnectorCapabilities.SsoProvision);

			// Support is judged on current capabilities, so a stored row for a connection that
			// lost SsoStatus is hidden behind the unsupported reason rather than shown stale.
			if (!info.IsSupported)
			{
				info.UnsupportedReason = connector.ExplainUnsupported(runtime, ConnectorCapabilities.SsoStatus);
				return info;
			}

			// A connection that supports the check but has no stored row yet is reported as
			// NotChecked rather than Unknown, so a page can tell "never refreshed" from "refreshed
			// with nothing to report".
			if (state == null)
			{
				info.Health = (int)ConnectorStatusHealth.NotChecked;
				return info;
			}

			info.Health = state.Health;
			info.Protocol = state.Protocol;
			info.DisplayName = state.DisplayName;
			info.IdentityProviderEntityId = state.IdentityProviderEntityId;
			info.SignInUrl = state.SignInUrl;
			info.CertificateSubject = state.CertificateSubject;
			info.CertificateThumbprint = state.CertificateThumbprint;
			info.CertificateExpiresAt = state.CertificateExpiresAt;
			info.DaysUntilExpiry = state.CertificateExpiresAt == null ? null
				: (int?)Math.Floor((state.CertificateExpiresAt.Value - clock.GetCurrentInstant().ToDateTimeOffset().UtcDateTime).TotalDays);
			info.AppliesTo = Split(state.AppliesTo);
			info.BypassedBy = Split(state.BypassedBy);
			info.Findings = Split(state.Findings);
			info.LastCheckedAt = state.LastCheckedAt;
			info.ErrorMessage = state.ErrorMessage;

			return info;
		}

		/// <summary>
		/// Parses the settings the UI stored, layering them on the connector's declared defaults - the
		/// same shape the execution service hands every other call.
		/// </summary>
		private static Dictionary<string, string> ReadSettings(ISaaSConnector connector, string settingsJson)
		{
			// Keys match without regard to case, so a stored setting replaces a default whose key
			// differs only in case.
			var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			foreach (ConnectorSettingDescriptor descriptor in connector.SettingDescriptors)
			{
				if (descriptor.DefaultValue != null)
					settings[descriptor.Key] = descriptor.DefaultValue;
			}

			if (string.IsNullOrWhiteSpace(settingsJson))
				return settings;

			try
			{
				Dictionary<string, string> stored = JsonConvert.DeserializeObject<Dictionary<string, string>>(settingsJson);
				if (stored != null)
				{
					foreach (KeyValuePair<string, string> pair in stored)
						settings[pair.Key] = pair.Value;
				}
			}
			catch (JsonException)
			{
				// Settings that no longer parse are the same as none entered - the capability
				// evaluation then rules on whether the connector can still serve without them.
			}

			return settings;
		}

		private static List<string> Split(string value) =>
			string.IsNullOrEmpty(value) ? new List<string>() : value.Split(ListSeparator, StringSplitOptions.RemoveEmptyEntries).ToList();

		private static string Trim(string value, int max)
		{
			// An empty string is stored as null, so an empty list and a list never written read
			// back the same way.
			if (string.IsNullOrEmpty(value))
				return null;

			return value.Length <= max ? value : value.Substring(0, max);
		}
	}
}
