/*
 * Checks the credentials and SSO state of every enabled connector connection and returns one
 * ConnectorAuthFailure for each connection that fails. Both checks read the enabled connections
 * from the execution service and resolve each one's connector through it. CheckAllAsync calls each
 * connector's own connection test, while CheckSsoIssues reads the stored SSO status of connectors
 * that report the SSO capability. Every result is also written to the task log, so the log and the
 * returned list describe the same connections.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Connectors;

/// <summary>
/// Health check for the SaaS Connectors module. For every enabled connector connection, it resolves
/// the registered connector and runs that connector's own credential check
/// (<see cref="ISaaSConnector.TestConnectionAsync"/>). A connection fails when no connector is
/// registered for it or when its test fails. Each failure is reported as a
/// <see cref="ConnectorAuthFailure"/>.
/// </summary>
public sealed class ConnectorAuthHealthService : IConnectorAuthHealthService
{
    /// <summary>
    /// Supplies both checks with the enabled connections and with the connector lookup by key.
    /// </summary>
    private readonly IConnectorExecutionService _execution;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IConnectorSsoService> _ssoService;
    /// <summary>
    /// Used for logging and, in CheckAllAsync, as the place where a running task can be interrupted
    /// between connections.
    /// </summary>
    private readonly ITaskManager _taskManager;

    public ConnectorAuthHealthService(
        IConnectorExecutionService execution,
        Defer<IOrganizationController> organizationController,
        Defer<IConnectorSsoService> ssoService,
        ITaskManager taskManager)
    {
        _execution = execution;
        _organizationController = organizationController;
        _ssoService = ssoService;
        _taskManager = taskManager;
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<ConnectorAuthFailure>> CheckAllAsync(CancellationToken ct = default)
    {
        // The result is never null: a run in which every connection passes returns this empty
        // list.
        var failures = new List<ConnectorAuthFailure>();

        IReadOnlyList<TalleRex.Connectors.Base.Models.ConnectorConnection> connections =
            _execution.GetEnabledConnections();
        if (connections.Count == 0)
        {
            _taskManager.Write("No enabled connector connections found; nothing to check.");
            return failures;
        }

        _taskManager.Write(
            $"Connector auth health check starting for {connections.Count} enabled connection(s).");

        foreach (TalleRex.Connectors.Base.Models.ConnectorConnection connection in connections)
        {
            // Placed before the organization lookup and the connector call, so an interrupted task
            // stops at a connection boundary rather than partway through one.
            _taskManager.InterruptionPoint();

            // The organization item is cast to read its Name, and a missing organization falls
            // back to a label such as "OrgItemId 42", so each failure still names where it
            // belongs.
            string organizationName = ((TalleRex.Providers.Base.Common.ServiceProviderItem)_organizationController.Value
                .GetOrganization(connection.OrgItemId))
                ?.Name ?? $"OrgItemId {connection.OrgItemId}";

            // A false lookup result and a true result with a null connector are both treated as
            // "not registered".
            if (!_execution.TryResolveConnector(connection.ConnectorKey, out ISaaSConnector? connector) ||
                connector is null)
            {
                string message = $"No connector registered for '{connection.ConnectorKey}'.";
                _taskManager.WriteWarning(
                    $"[{connection.ConnectorKey}] {message} (connection {connection.ConnectionId}, '{connection.DisplayName}').");

                // No connector instance exists here, so ConnectorDisplayName falls back to the
                // connector key.
                failures.Add(new ConnectorAuthFailure
                {
                    ConnectionId = connection.ConnectionId,
                    OrgItemId = connection.OrgItemId,
                    OrganizationName = organizationName,
                    ConnectorKey = connection.ConnectorKey,
                    ConnectorDisplayName = connection.ConnectorKey,
                    ConnectionDisplayName = connection.DisplayName,
                    ErrorMessage = message
                });
                continue;
            }

            try
            {
                // The caller's token is passed on, so cancelling it can end a slow connector test.
                TalleRex.Connectors.Base.Models.ConnectorActionResult result =
                    await connector.TestConnectionAsync(connection, ct);

                if (result.Success)
                {
                    _taskManager.Write(
                        $"[{connection.ConnectorKey}] '{connection.DisplayName}' ({organizationName}): authenticated OK.");
                    continue;
                }

                // A failed result with a null or empty message is still reported, using the
                // generic text.
                string failure = string.IsNullOrEmpty(result.Message) ? "Authentication failed." : result.Message;
                _taskManager.WriteWarning(
                    $"[{connection.ConnectorKey}] '{connection.DisplayName}' ({organizationName}): {failure}");

                failures.Add(new ConnectorAuthFailure
                {
                    ConnectionId = connection.ConnectionId,
                    OrgItemId = connection.OrgItemId,
                    OrganizationName = organizationName,
                    ConnectorKey = connection.ConnectorKey,
                    ConnectorDisplayName = connector.DisplayName,
                    ConnectionDisplayName = connection.DisplayName,
                    ErrorMessage = failure
                });
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                // The task itself is being interrupted: let it propagate promptly.
                throw;
            }
            catch (Exception e)
            {
                // Reached by any other exception, including an OperationCanceledException raised
                // while ct is not cancelled, such as a connector's own timeout. It is recorded as
                // a failure and the loop continues with the next connection.
                _taskManager.WriteError(
                    e, $"Connector auth check threw for connection {connection.ConnectionId} ('{connection.DisplayName}').");

                failures.Add(new ConnectorAuthFailure
                {
                    ConnectionId = connection.ConnectionId,
                    OrgItemId = connection.OrgItemId,
                    OrganizationName = organizationName,
                    ConnectorKey = connection.ConnectorKey,
                    ConnectorDisplayName = connector.DisplayName,
                    ConnectionDisplayName = connection.DisplayName,
                    ErrorMessage = e.Message
                });
            }
        }

        return failures;
    }

    /// <inheritdoc />
    public IReadOnlyList<ConnectorAuthFailure> CheckSsoIssues()
    {
        // Runs synchronously with no interruption point and no exception handling, so an exception
        // from the SSO service or the organization lookup ends the whole check.
        var failures = new List<ConnectorAuthFailure>();

        foreach (TalleRex.Connectors.Base.Models.ConnectorConnection connection in
                 _execution.GetEnabledConnections())
        {
            if (!_execution.TryResolveConnector(connection.ConnectorKey, out ISaaSConnector? connector)
                || connector is null)
                continue; // an unresolvable connector is CheckAllAsync's job to report, not this check's
            // Only connectors that provide SSO are checked.
            if (!connector.GetEffectiveCapabilities(connection).HasFlag(ConnectorCapabilities.Sso))
                continue;

            // A null status leaves status?.Health null, which matches none of the three listed
            // states, so the connection is skipped.
            ConnectorSsoInfo? status = _ssoService.Value.GetSsoStatus(connection.OrgItemId, connection.ConnectionId);
            // Only an actionable state problem is an alert.
            if (status?.Health is not (
                    TalleRex.Connectors.Base.Models.ConnectorSsoHealth.Expired or
                    TalleRex.Connectors.Base.Models.ConnectorSsoHealth.Failed or
                    TalleRex.Connectors.Base.Models.ConnectorSsoHealth.Warning))
                continue;

            // The organization is only looked up for connections that actually raise an alert.
            string organizationName = ((TalleRex.Providers.Base.Common.ServiceProviderItem)_organizationController.Value
                .GetOrganization(connection.OrgItemId))
                ?.Name ?? $"OrgItemId {connection.OrgItemId}";

            // With Health Warning and 12 days left, this gives "Signing certificate expires <short
            // date> (12 day(s))." Expired drops the day count. A status with no expiry date gives
            // null, and the filter below removes it.
            string certificateNote = status.CertificateExpiresAt is { } expiresAt
                ? status.Health == TalleRex.Connectors.Base.Models.ConnectorSsoHealth.Expired
                    ? $"Signing certificate expired {expiresAt:d}."
                    : $"Signing certificate expires {expiresAt:d} ({status.DaysUntilExpiry} day(s))."
                : null;
            // Findings are joined with spaces. An empty list gives null rather than an empty
            // string.
            string findingsNote = status.Findings.Count > 0 ? string.Join(" ", status.Findings) : null;
            // Missing notes are filtered out, so a Failed status with neither a certificate date
            // nor findings gives just "SSO health: Failed.".
            string message = string.Join(" ",
                new[] { $"SSO health: {status.Health}.", certificateNote, findingsNote }
                    .Where(s => !string.IsNullOrEmpty(s)));

            _taskManager.WriteWarning(
                $"[{connection.ConnectorKey}] '{connection.DisplayName}' ({organizationName}): {message}");

            // Category "SSO" separates these entries from the ones CheckAllAsync produces, which
            // leave Category unset.
            failures.Add(new ConnectorAuthFailure
            {
                ConnectionId = connection.ConnectionId,
                OrgItemId = connection.OrgItemId,
                OrganizationName = organizationName,
                ConnectorKey = connection.ConnectorKey,
                ConnectorDisplayName = connector.DisplayName,
                ConnectionDisplayName = connection.DisplayName,
                Category = "SSO",
                ErrorMessage = message
            });
        }

        return failures;
    }
}
