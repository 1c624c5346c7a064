/*
 * Turns stored connector connection rows into runtime ConnectorConnection objects and resolves
 * connectors through the registry. Each row goes through Build, which reads the credential blob
 * from the password vault into case-insensitive secrets and merges connector default settings with
 * the row's stored settings. Credential and settings problems are logged as warnings or errors,
 * and the connection is still built with empty secrets or default settings. Only a missing row in
 * BuildRuntimeConnection throws.
 */
using TalleRex.Base.Defer;
using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.Connectors;

/// <summary>
/// Default <see cref="IConnectorExecutionService"/>. It builds each <see cref="ConnectorConnection"/>
/// at the execution boundary and fetches the credential blob from Key Vault through the password
/// vault service.
/// </summary>
public sealed class ConnectorExecutionService : IConnectorExecutionService
{
    private readonly IDbContextFactory _dbContextFactory;
    private readonly Defer<IPasswordsController> _passwordsController;
    /// <summary>
    /// Used both for connector lookup and, in ReadSettings, for the setting defaults a connector
    /// declares.
    /// </summary>
    private readonly ConnectorRegistry _registry;
    private readonly ITaskManager _taskManager;
    private readonly Defer<ISystemController> _systemController;

    public ConnectorExecutionService(
        IDbContextFactory dbContextFactory,
        Defer<IPasswordsController> passwordsController,
        ConnectorRegistry registry,
        ITaskManager taskManager,
        Defer<ISystemController> systemController)
    {
        _dbContextFactory = dbContextFactory;
        _passwordsController = passwordsController;
        _registry = registry;
        _taskManager = taskManager;
        _systemController = systemController;
    }

    /// <inheritdoc />
    public ISaaSConnector ResolveConnector(string connectorKey) => _registry.Get(connectorKey);

    /// <inheritdoc />
    public bool TryResolveConnector(string connectorKey, out ISaaSConnector? connector) =>
        _registry.TryGet(connectorKey, out connector);

    /// <inheritdoc />
    public ConnectorConnection BuildRuntimeConnection(int connectionId)
    {
        using TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db = _dbContextFactory.Create();
        // Find looks the row up by primary key. A missing row throws ArgumentException instead of
        // returning a partial connection.
        ConnectorConnectionEntity? entity = db.ConnectorConnections.Find(connectionId)
            ?? throw new ArgumentException($"Connector connection {connectionId} not found.", nameof(connectionId));
        return Build(entity);
    }

    /// <inheritdoc />
    public IReadOnlyList<ConnectorConnection> GetEnabledConnections()
    {
        using TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db = _dbContextFactory.Create();
        // The first ToList runs the query, so Build's vault and registry calls happen in memory
        // rather than inside the query. The second ToList makes every connection be built before
        // the method returns and the context is disposed.
        return db.ConnectorConnections
            .Where(c => c.IsEnabled)
            .ToList()
            .Select(Build)
            .ToList();
    }

    /// <inheritdoc />
    public IReadOnlyList<ConnectorConnection> GetEnabledConnections(int orgItemId)
    {
        using TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db = _dbContextFactory.Create();
        return db.ConnectorConnections
            .Where(c => c.IsEnabled && c.OrgItemId == orgItemId)
            .ToList()
            .Select(Build)
            .ToList();
    }

    /// <summary>Builds the runtime view from the DB row and its Key Vault credential blob.</summary>
    private ConnectorConnection Build(ConnectorConnectionEntity entity)
    {
        // Secret names are matched case-insensitively. This empty dictionary is what the
        // connection gets whenever credentials cannot be loaded.
        var secrets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // The vault key is derived from the connector key and the row id, so each connection has
        // its own entry.
        string vaultKey = ConnectorVaultKeys.For(entity.ConnectorKey, entity.Id);

        if (!entity.SecretExists)
        {
            _taskManager.WriteWarning(
                $"Connector connection {entity.Id} ('{entity.DisplayName}', {entity.ConnectorKey}) has no stored credentials. " +
                "Enter them on the organization's Connectors page.");
        }
        else
        {
            try
            {
                string? blob = _passwordsController.Value.GetValueFromVaultByKey(vaultKey);
                if (string.IsNullOrEmpty(blob))
                {
                    _taskManager.WriteWarning(
                        $"Connector connection {entity.Id} ('{entity.DisplayName}') is flagged as having credentials, " +
                        $"but Key Vault key '{vaultKey}' returned nothing. Re-enter the credentials.");
                }
                else
                {
                    // A blob of the literal JSON null gives null here. A blob that is a JSON array
                    // or invalid JSON throws and is handled by the catch below.
                    var parsed = JsonConvert.DeserializeObject<Dictionary<string, string>>(blob);
                    if (parsed is null)
                    {
                        _taskManager.WriteWarning(
                            $"Connector connection {entity.Id} ('{entity.DisplayName}'): stored credential blob in " +
                            $"'{vaultKey}' is not a JSON object. Re-enter the credentials.");
                    }
                    else
                    {
                        // Copying into a case-insensitive dictionary throws if two keys differ
                        // only in case. That exception also lands in the catch, which leaves the
                        // secrets empty.
                        secrets = new Dictionary<string, string>(parsed, StringComparer.OrdinalIgnoreCase);
                        // Only the secret names are logged, never their values.
                        _taskManager.Write(
                            $"Connector connection {entity.Id} ('{entity.DisplayName}', {entity.ConnectorKey}): loaded credential keys [{string.Join(", ", secrets.Keys)}].");
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(
                    e, $"Failed to read Key Vault key '{vaultKey}' for connector connection {entity.Id} ('{entity.DisplayName}').");
                // Logged only; the connection is still built with empty secrets, so one unreadable
                // vault entry does not fail the whole enabled-connections list.
                secrets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
        }

        // Built for every row, including rows whose credentials failed to load, so callers find
        // out through the connector test, not through an exception here.
        return new ConnectorConnection
        {
            ConnectionId = entity.Id,
            OrgItemId = entity.OrgItemId,
            ConnectorKey = entity.ConnectorKey,
            DisplayName = entity.DisplayName,
            ExternalOrgId = entity.ExternalOrgId,
            IsEnabled = entity.IsEnabled,
            Secrets = secrets,
            Settings = ReadSettings(entity),
            // Externally reachable portal address, for connectors that publish a URL pointing back at
            // this portal.
            PortalBaseUrl = ConnectorPortalAddress.Resolve(_systemController.Value)
        };
    }

    /// <summary>
    /// The connection's non-secret settings. The defaults from the connector's
    /// <see cref="ISaaSConnector.SettingDescriptors"/> form the base. A connection with no
    /// <c>SettingsJson</c> gets all defaults.
    /// </summary>
    private Dictionary<string, string> ReadSettings(ConnectorConnectionEntity entity)
    {
        // Defaults are applied first so that stored values can overwrite them key by key.
        var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        if (_registry.TryGet(entity.ConnectorKey, out ISaaSConnector? connector) && connector is not null)
        {
            foreach (ConnectorSettingDescriptor descriptor in connector.SettingDescriptors)
            {
                // Secret-kind descriptors and descriptors with no default add nothing, so secret
                // defaults never end up in the settings. An unregistered connector key contributes
                // no defaults at all.
                if (descriptor.DefaultValue is not null && descriptor.Kind is not ConnectorSettingKind.Secret)
                    settings[descriptor.Key] = descriptor.DefaultValue;
            }
        }

        if (string.IsNullOrWhiteSpace(entity.SettingsJson))
            return settings;

        try
        {
            // Example: defaults {region: eu} and stored {"Region":"us","x":"1"} give {region: us,
            // x: 1}. The lookup ignores case, so the existing key keeps its spelling and only the
            // value changes.
            var parsed = JsonConvert.DeserializeObject<Dictionary<string, string>>(entity.SettingsJson);
            // Stored JSON of null gives null here and keeps only the defaults.
            if (parsed is null)
            {
                _taskManager.WriteWarning(
                    $"Connector connection {entity.Id} ('{entity.DisplayName}'): settings blob is not a JSON object; using defaults.");
                return settings;
            }
            // A stored JSON null value is copied as a null setting and replaces any default for
            // that key.
            foreach (KeyValuePair<string, string?> kvp in parsed)
                settings[kvp.Key] = kvp.Value;
        }
        catch (JsonException e)
        {
            // Parse errors keep whatever is already in the dictionary, and that is still just the
            // defaults.
            _taskManager.WriteWarning(
                $"Connector connection {entity.Id} ('{entity.DisplayName}'): could not parse settings blob ({e.Message}); using defaults.");
        }

        return settings;
    }
}
