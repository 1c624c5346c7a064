using TalleRex.Base.Defer;
using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NodaTime;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Connectors;

public sealed class ConnectorsController : IConnectorsController
{
    private readonly IDbContextFactory _dbContextFactory;
    private readonly Defer<IPasswordsController> _passwordsController;
    private readonly ConnectorRegistry _registry;
    private readonly IConnectorExecutionService _execution;
    private readonly ITaskManager _taskManager;
    private readonly IClock _clock;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<ISystemController> _systemController;
    private readonly Defer<IConnectorAccessGroupService> _accessGroups;

    // All connector tasks are recorded against this audit source.
    private const string AuditSource = "CONNECTORS";

    public ConnectorsController(
        IDbContextFactory dbContextFactory,
        Defer<IPasswordsController> passwordsController,
        ConnectorRegistry registry,
        IConnectorExecutionService execution,
        ITaskManager taskManager,
        IClock clock,
        Defer<ISchedulerController> schedulerController,
        Defer<IOrganizationController> organizationController,
        Defer<ISystemController> systemController,
        Defer<IConnectorAccessGroupService> accessGroups)
    {
        _dbContextFactory = dbContextFactory;
        _passwordsController = passwordsController;
        _registry = registry;
        _execution = execution;
        _taskManager = taskManager;
        _clock = clock;
        _schedulerController = schedulerController;
        _organizationController = organizationController;
        _systemController = systemController;
        _accessGroups = accessGroups;
    }

    public IList<ConnectorDescriptor> GetAvailableConnectorTypes()
        => _registry.Describe().ToList();

    public List<ConnectorSettingDescriptorInfo> GetSettingDescriptors(string connectorKey)
    {
        // Unknown or unresolved connector keys yield an empty list rather than an error, so the UI
        // renders no settings form.
        if (!_registry.TryGet(connectorKey, out var connector) || connector == null)
        {
            return new List<ConnectorSettingDescriptorInfo>();
        }

        // Resolve the systems-managed public callback base once per call and
        // expand each Callback descriptor's path-only default into the absolute
        // URL pasted into the vendor admin console. An unset/HTTP BaseUrl folds
        // every callback to "" so the UI shows the reachability messaging
        // rather than a dead URL.
        var portalBaseUrl = ConnectorPortalAddress.Resolve(_systemController.Value);

        return connector.SettingDescriptors.Select(d => new ConnectorSettingDescriptorInfo
        {
            Key = d.Key,
            Label = d.Label,
            Kind = (int)d.Kind,
            Scope = (int)d.Scope,
            HelpText = d.HelpText,
            DefaultValue = d.Kind == ConnectorSettingKind.Callback
                ? CallbackUrl(portalBaseUrl, d.DefaultValue)
                : d.DefaultValue,
            Required = d.Required,
            Choices = d.Choices.Select(c => new ConnectorSettingChoiceInfo { Value = c.Value, Label = c.Label }).ToList()
        }).ToList();
    }

    // Joins the portal + path and collapses to "" when there is no usable base
    // (admin not yet configured, or an HTTP/blank base) so the UI's
    // "not reachable" messaging engages instead of a non-functional URL.
    private static string CallbackUrl(string portalBaseUrl, string? path)
        => portalBaseUrl.Length != 0 && !string.IsNullOrEmpty(path) ? portalBaseUrl + path! : string.Empty;

    public List<ConnectorCredentialDescriptorInfo> GetCredentialDescriptors(string connectorKey)
    {
        // Same fallback as the settings read: an unregistered key gives an empty credential list,
        // never an exception.
        if (!_registry.TryGet(connectorKey, out var connector) || connector == null)
        {
            return new List<ConnectorCredentialDescriptorInfo>();
        }

        return connector.CredentialDescriptors.Select(d => new ConnectorCredentialDescriptorInfo
        {
            Key = d.Key,
            Label = d.Label,
            Kind = (int)d.Kind,
            HelpText = d.HelpText,
            Required = d.Required,
            IsSecret = d.IsSecret,
            Choices = d.Choices.Select(c => new ConnectorSettingChoiceInfo { Value = c.Value, Label = c.Label }).ToList()
        }).ToList();
    }

    public IList<ConnectorConnectionInfo> GetConnections(int orgItemId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        // Only this organization's rows are read; ordering by DisplayName keeps the list stable
        // for the manager UI.
        List<ConnectorConnectionEntity> rows = db.ConnectorConnections
            .Where(c => c.OrgItemId == orgItemId)
            .OrderBy(c => c.DisplayName)
            .ToList();

        return rows.Select(Map).ToList();
    }

    public ConnectorConnectionInfo? GetConnection(int orgItemId, int connectionId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        // Find looks up by primary key across all organizations, so the org check below is what
        // keeps one tenant from reading another's connection.
        ConnectorConnectionEntity? row = db.ConnectorConnections.Find(connectionId);
        // A connection owned by a different organization is reported as absent (null), the same as
        // a missing id, rather than as an error.
        return row == null || row.OrgItemId != orgItemId ? null : Map(row);
    }

    public bool HasEnabledConnections(int orgItemId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        // Disabled connections do not count, so an organization whose connections are all switched
        // off reports false.
        return db.ConnectorConnections.Any(c => c.OrgItemId == orgItemId && c.IsEnabled);
    }

    public IList<ConnectorLicenseInfo> GetLicenses(int orgItemId, bool enabledOnly = false)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        // Scope licenses to this organization's connector connections — the
        // connection is the license authority, and its org ownership is the
        // tenant scope the manager UI relies on.
        Dictionary<int, (string? DisplayName, string ConnectorKey)> connections = db.ConnectorConnections
            .Where(c => c.OrgItemId == orgItemId && (!enabledOnly || c.IsEnabled))
            .ToDictionary(c => c.Id, c => (c.DisplayName, c.ConnectorKey));

        // No connections means no license rows can qualify, so this skips the second query
        // entirely.
        if (connections.Count == 0)
        {
            return new List<ConnectorLicenseInfo>();
        }

        // The id set is materialized so the license query can translate Contains into an IN
        // filter.
        HashSet<int> connectionIds = connections.Keys.ToHashSet();

        return db.ConnectorLicenses
            .Where(l => connectionIds.Contains(l.ConnectionId))
            .ToList()
            .Select(l => new ConnectorLicenseInfo
            {
                ConnectionId = l.ConnectionId,
                ConnectionName = connections[l.ConnectionId].DisplayName,
                ConnectorKey = connections[l.ConnectionId].ConnectorKey,
                Sku = l.Sku,
                Name = l.Name,
                Total = l.Total,
                Assigned = l.Assigned,
                Available = l.Total == null ? null : Math.Max(0, l.Total.Value - l.Assigned),
                UnitCostMonthly = l.UnitCostMonthly,
                Currency = l.Currency
            })
            .ToList();
    }

    public IList<ConnectorUserLicenseInfo> GetUserLicenses(int orgItemId, int accountId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        // Scope the account to the org first so one org's manager UI can never
        // read another org's assignments by guessing an account id.
        int? accountOrgItemId = db.ExchangeAccounts
            .Where(a => a.AccountID == accountId)
            .Select(a => a.ItemID)
            .FirstOrDefault();

        // Both the nonexistent and the wrong-organization cases throw here before any assignment
        // is read.
        if (accountOrgItemId != orgItemId)
        {
            throw new ArgumentException(
                $"Account {accountId} does not belong to organization {orgItemId}.");
        }

        // Assignments are filtered by account only; the org guard above is what confines them to
        // this tenant.
        List<ConnectorUserLicenseEntity> assignments = db.ConnectorUserLicenses
            .Where(u => u.CynedexAccountId == accountId)
            .ToList();

        return MapAssignments(db, assignments);
    }

    public IList<ConnectorUserLicenseInfo> GetOrganizationUserLicenses(int orgItemId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        List<int> connectionIds = db.ConnectorConnections
            .Where(c => c.OrgItemId == orgItemId)
            .Select(c => c.Id)
            .ToList();

        // An organization without connections returns early, so MapAssignments never sees an empty
        // Contains filter.
        if (connectionIds.Count == 0)
        {
            return new List<ConnectorUserLicenseInfo>();
        }

        List<ConnectorUserLicenseEntity> assignments = db.ConnectorUserLicenses
            .Where(u => connectionIds.Contains(u.ConnectionId))
            .ToList();

        return MapAssignments(db, assignments);
    }

    // Shared value mapping for the account- and org-level assignment reads:
    // batch-resolves the owning connection's display/key and matching
    // license-catalog row so neither caller N+1s, and keeps the stable
    // connection-name/license-name ordering the manager UI relies on.
    private static IList<ConnectorUserLicenseInfo> MapAssignments(
        EnterpriseServerContext db,
        List<ConnectorUserLicenseEntity> assignments)
    {
        // Returning early avoids two lookup queries that could not match anything.
        if (assignments.Count == 0)
        {
            return new List<ConnectorUserLicenseInfo>();
        }

        HashSet<int> connectionIds = assignments
            .Select(a => a.ConnectionId)
            .Distinct()
            .ToHashSet();

        Dictionary<int, (string? DisplayName, string ConnectorKey)> connections = db.ConnectorConnections
            .Where(c => connectionIds.Contains(c.Id))
            .ToDictionary(c => c.Id, c => (c.DisplayName, c.ConnectorKey));

        // Keyed by (ConnectionId, Sku); ToDictionary throws if two catalog rows share a connection
        // and SKU, so that pair is expected to be unique.
        Dictionary<(int ConnectionId, string Sku), ConnectorLicenseEntity> licenses = db.ConnectorLicenses
            .Where(l => connectionIds.Contains(l.ConnectionId))
            .ToList()
            .ToDictionary(l => (l.ConnectionId, l.Sku));

        return assignments
            .Select(a =>
            {
                // A missing catalog row leaves license null; the mapping below falls back to the
                // SKU for the name and "USD" for the currency.
                licenses.TryGetValue((a.ConnectionId, a.Sku), out ConnectorLicenseEntity? license);
                // An unmatched connection leaves the tuple at its default (both fields null),
                // which the ?? below turns into empty strings.
                connections.TryGetValue(a.ConnectionId, out (string? DisplayName, string ConnectorKey) connection);

                return new ConnectorUserLicenseInfo
                {
                    ConnectionId = a.ConnectionId,
                    ConnectionName = connection.DisplayName ?? string.Empty,
                    ConnectorKey = connection.ConnectorKey ?? string.Empty,
                    ExternalUserId = a.ExternalUserId,
                    Email = a.Email,
                    Sku = a.Sku,
                    // Fall back to the SKU id when no license-catalog row is
                    // cached for it, so callers can still show something.
                    Name = string.IsNullOrEmpty(license?.Name) ? a.Sku : license.Name,
                    AssignedDate = a.AssignedDate,
                    LastActivityDate = a.LastActivityDate,
                    Status = a.Status ?? string.Empty,
                    UnitCostMonthly = license?.UnitCostMonthly,
                    Currency = string.IsNullOrEmpty(license?.Currency) ? "USD" : license.Currency,
                    CynedexAccountId = a.CynedexAccountId
                };
            })
            .OrderBy(l => l.ConnectionName)
            .ThenBy(l => l.Name)
            .ToList();
    }

    public IList<ConnectorUserStorageInfo> GetUserStorage(int orgItemId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        Dictionary<int, (string? DisplayName, string ConnectorKey)> connections = StorageConnections(db, orgItemId);

        // No connections for the org means no storage can be scoped to it, so the storage table is
        // not queried.
        if (connections.Count == 0)
        {
            return new List<ConnectorUserStorageInfo>();
        }

        HashSet<int> connectionIds = connections.Keys.ToHashSet();

        return db.ConnectorUserStorage
            .Where(s => connectionIds.Contains(s.ConnectionId))
            .ToList()
            .Select(s => MapUserStorage(s, connections))
            .OrderByDescending(s => s.TotalBytes ?? 0)
            .ToList();
    }

    public IList<ConnectorUserStorageInfo> GetUserStorage(int orgItemId, int accountId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        // Tenant guard mirrors GetUserLicenses: the account must belong to the
        // requested org before we read its storage.
        int? accountOrgItemId = db.ExchangeAccounts
            .Where(a => a.AccountID == accountId)
            .Select(a => a.ItemID)
            .FirstOrDefault();

        // Same guard as GetUserLicenses: an unknown account id gives null from FirstOrDefault and
        // throws like a foreign account.
        if (accountOrgItemId != orgItemId)
        {
            throw new ArgumentException(
                $"Account {accountId} does not belong to organization {orgItemId}.");
        }

        // Org-scoped connection map so a stray ConnectionId can never resolve
        // another org's connection.
        Dictionary<int, (string? DisplayName, string ConnectorKey)> connections = StorageConnections(db, orgItemId);

        if (connections.Count == 0)
        {
            return new List<ConnectorUserStorageInfo>();
        }

        // The account filter runs in the database; the connection filter runs in memory against
        // the org-scoped map, so rows tied to other organizations' connections are dropped.
        return db.ConnectorUserStorage
            .Where(s => s.CynedexAccountId == accountId)
            .ToList()
            .Where(s => connections.ContainsKey(s.ConnectionId))
            .Select(s => MapUserStorage(s, connections))
            .OrderBy(s => s.ConnectionName)
            .ToList();
    }

    public IList<ConnectorSharedStorageInfo> GetSharedStorage(int orgItemId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        Dictionary<int, (string? DisplayName, string ConnectorKey)> connections = StorageConnections(db, orgItemId);

        if (connections.Count == 0)
        {
            return new List<ConnectorSharedStorageInfo>();
        }

        HashSet<int> connectionIds = connections.Keys.ToHashSet();

        // Orphaned shared resources first, then a stable name order within
        // each group.
        return db.ConnectorSharedStorage
            .Where(s => connectionIds.Contains(s.ConnectionId))
            .ToList()
            .Select(s => new ConnectorSharedStorageInfo
            {
                ConnectionId = s.ConnectionId,
                ConnectionName = connections[s.ConnectionId].DisplayName,
                ConnectorKey = connections[s.ConnectionId].ConnectorKey,
                ExternalId = s.ExternalId,
                Name = s.Name,
                CreatedDate = s.CreatedDate,
                AdministratorEmails = s.AdministratorEmails,
                MemberCount = s.MemberCount,
                ActiveMemberCount = s.ActiveMemberCount,
                SizeBytes = s.SizeBytes,
                IsOrphaned = s.IsOrphaned
            })
            .OrderByDescending(s => s.IsOrphaned)
            .ThenBy(s => s.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    public IList<ConnectorStoragePositionInfo> GetStoragePositions(int orgItemId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();

        Dictionary<int, (string? DisplayName, string ConnectorKey)> connections = StorageConnections(db, orgItemId);

        if (connections.Count == 0)
        {
            return new List<ConnectorStoragePositionInfo>();
        }

        HashSet<int> connectionIds = connections.Keys.ToHashSet();

        // One position row per connection is what the per-connection mapping below assumes;
        // several rows for one connection would all be listed.
        return db.ConnectorStoragePosition
            .Where(p => connectionIds.Contains(p.ConnectionId))
            .ToList()
            .Select(p => new ConnectorStoragePositionInfo
            {
                ConnectionId = p.ConnectionId,
                ConnectionName = connections[p.ConnectionId].DisplayName,
                ConnectorKey = connections[p.ConnectionId].ConnectorKey,
                TotalBytes = p.TotalBytes,
                UsedBytes = p.UsedBytes,
                UserCount = p.UserCount,
                AsOf = p.AsOf
            })
            .OrderBy(p => p.ConnectionName)
            .ToList();
    }

    // Org-scoped ConnectionId -> (display name, connector key) map shared by
    // the storage reads.
    private static Dictionary<int, (string? DisplayName, string ConnectorKey)> StorageConnections(
        EnterpriseServerContext db,
        int orgItemId)
        => db.ConnectorConnections
            .Where(c => c.OrgItemId == orgItemId)
            .Select(c => new { c.Id, c.DisplayName, c.ConnectorKey })
            .ToList()
            .ToDictionary(c => c.Id, c => (c.DisplayName, c.ConnectorKey));

    private static ConnectorUserStorageInfo MapUserStorage(
        ConnectorUserStorageEntity s,
        Dictionary<int, (string? DisplayName, string ConnectorKey)> connections)
    {
        // A storage row whose connection is absent from the map gets empty name and key instead of
        // throwing.
        connections.TryGetValue(s.ConnectionId, out (string? DisplayName, string ConnectorKey) connection);

        return new ConnectorUserStorageInfo
        {
            ConnectionId = s.ConnectionId,
            ConnectionName = connection.DisplayName ?? string.Empty,
            ConnectorKey = connection.ConnectorKey ?? string.Empty,
            ExternalUserId = s.ExternalUserId,
            Email = s.Email,
            TotalBytes = s.TotalBytes,
            FilesBytes = s.FilesBytes,
            MailBytes = s.MailBytes,
            PhotosBytes = s.PhotosBytes,
            AsOf = s.AsOf,
            CynedexAccountId = s.CynedexAccountId
        };
    }

    public int AddConnection(ConnectorConnectionSaveModel model)
    {
        ArgumentNullException.ThrowIfNull(model);

        // The task scope wraps the whole save, so every parameter, warning and error written
        // inside lands on one audit entry.
        using (_taskManager.StartTask(AuditSource, "ADD_CONNECTION", model.DisplayName, model.OrgItemId))
        {
            try
            {
                _taskManager.WriteParameter("ConnectorKey", model.ConnectorKey);
                _taskManager.WriteParameter("ExternalOrgId", model.ExternalOrgId);
                _taskManager.WriteParameter("IsEnabled", model.IsEnabled);
                // Only whether a secret was supplied is logged, never its keys or values.
                _taskManager.WriteParameter("SecretProvided", model.Secret is { Count: > 0 });
                // Save runs before the schedule step, so a failed save throws past
                // EnsureSyncSchedule and no schedule is created for a connection that was never
                // stored.
                int connectionId = Save(model, isNew: true);
                _taskManager.WriteParameter("ConnectionId", connectionId);

                // Guarantee the connectors sync schedule exists for the
                // organization the moment it has a connection.
                EnsureSyncSchedule(model.OrgItemId);

                return connectionId;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Failed to add connector connection '{model.DisplayName}' ({model.ConnectorKey}).");
                throw;
            }
        }
    }

    // Creates the connectors sync schedule for the connection's org when none
    // exists, or brings the name of existing ones up to date. Failures are
    // logged as task warnings and never fail the caller.
    private void EnsureSyncSchedule(int orgItemId)
    {
        try
        {
            // Schedules are keyed by the organization's package, not the org item id, so every org
            // sharing a package shares the one schedule check.
            TalleRex.Providers.Base.Common.ServiceProviderItem organization = _organizationController.Value.GetOrganization(orgItemId);
            int packageId = organization.PackageId;
            string taskId = "SCHEDULE_TASK_CONNECTOR_SYNC";
            string scheduleName = SyncScheduleName(organization.Name);

            // The existence check is only for Daily schedules of this task id; a schedule of
            // another type for the same task would not stop a new one being added.
            if (_schedulerController.Value.AnySchedule(packageId, taskId, ScheduleType.Daily))
            {
                // The schedule already exists (a prior connection, or the
                // service-plan path) — only make sure it carries the current
                // name.
                RenameSyncSchedules(packageId, taskId, scheduleName);
                return;
            }

            // First connection on this org: an hourly run across the whole
            // day, with the very first run one minute out.
            _schedulerController.Value.AddScheduleInternal(new ScheduleInfo
            {
                PackageId = packageId,
                TaskId = taskId,
                ScheduleName = scheduleName,
                ScheduleTypeId = ScheduleType.Daily.ToString(),
                FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
                ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
                Interval = 3600,
                StartTime = DateTimeOffset.Now.AddMinutes(1).DateTime,
                MaxExecutionTime = 3600,
                PriorityId = "Normal",
                Enabled = true,
                MonthDay = 1,
                WeekDays = ScheduleWeekDays.None,
                HistoriesNumber = 0,
                Parameters = Array.Empty<ScheduleTaskParameterInfo>()
            });

            _taskManager.Write($"Created daily connector sync schedule '{scheduleName}' for package {packageId} (first run in ~1 minute).");
        }
        catch (Exception ex)
        {
            // Written as a warning, not an error, so the add task still completes successfully.
            _taskManager.WriteWarning(ex, $"Could not auto-create the connector sync schedule for organization {orgItemId}.");
        }
    }

    // Connector sync schedule naming: a fixed user-facing name stored on the
    // ScheduleName column.
    private static string SyncScheduleName(string organizationName)
        => $"Connectors Sync for '{organizationName}'";

    // Renames every connector sync schedule for the package whose stored name
    // differs (ordinal) from the expected one; a schedule that already has the
    // right name costs no write.
    private void RenameSyncSchedules(int packageId, string taskId, string scheduleName)
    {
        foreach (ScheduleInfo schedule in _schedulerController.Value.GetSchedulesByTask(packageId, taskId))
        {
            // Ordinal comparison means a change in letter case alone still counts as a rename and
            // is written.
            if (string.Equals(schedule.ScheduleName, scheduleName, StringComparison.Ordinal))
            {
                continue;
            }

            schedule.ScheduleName = scheduleName;
            // calculateNextStartTime: false keeps a rename from triggering an immediate sync run.
            _schedulerController.Value.UpdateSchedule(schedule, calculateNextStartTime: false);
        }
    }

    public void UpdateConnection(ConnectorConnectionSaveModel model)
    {
        ArgumentNullException.ThrowIfNull(model);

        using (_taskManager.StartTask(AuditSource, "UPDATE_CONNECTION", model.DisplayName, model.OrgItemId))
        {
            try
            {
                _taskManager.WriteParameter("ConnectionId", model.Id);
                _taskManager.WriteParameter("ConnectorKey", model.ConnectorKey);
                _taskManager.WriteParameter("ExternalOrgId", model.ExternalOrgId);
                _taskManager.WriteParameter("IsEnabled", model.IsEnabled);
                _taskManager.WriteParameter("SecretProvided", model.Secret is { Count: > 0 });
                // ClearSecret is logged alongside SecretProvided; when both are set, Save clears
                // the vault and ignores the submitted secret.
                _taskManager.WriteParameter("ClearSecret", model.ClearSecret);
                Save(model, isNew: false);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Failed to update connector connection {model.Id} ('{model.DisplayName}').");
                throw;
            }
        }
    }

    private int Save(ConnectorConnectionSaveModel model, bool isNew)
    {
        // Validate before any write (including the group-membership side
        // effects below) so a bad secret leaves the connection untouched.
        Dictionary<string, string>? preparedCredentials = PrepareSecret(model);

        // Access-group change shape, known before the transaction: a change
        // implies a membership sync that runs after the save.
        (bool syncRequired, string? newGroupId, string? newGroupName) = PrepareAccessGroup(model, isNew);

        using EnterpriseServerContext db = _dbContextFactory.Create();

        // One instant is used for both CreatedAt and UpdatedAt, so a new row has them equal.
        DateTimeOffset now = _clock.GetCurrentInstant().ToDateTimeOffset();

        ConnectorConnectionEntity entity;
        if (isNew)
        {
            entity = new ConnectorConnectionEntity
            {
                OrgItemId = model.OrgItemId,
                CreatedAt = now
            };
            db.ConnectorConnections.Add(entity);
        }
        else
        {
            entity = db.ConnectorConnections.Find(model.Id)
                ?? throw new ArgumentException($"Connector connection {model.Id} not found.", nameof(model));

            // The connection is found by id alone, so this ownership check is what stops one
            // organization updating another's connection.
            if (entity.OrgItemId != model.OrgItemId)
            {
                throw new ArgumentException(
                    $"Connector connection {model.Id} does not belong to organization {model.OrgItemId}.",
                    nameof(model));
            }
        }

        entity.ConnectorKey = model.ConnectorKey;
        entity.DisplayName = model.DisplayName;
        entity.ExternalOrgId = model.ExternalOrgId;
        entity.IsEnabled = model.IsEnabled;
        entity.UpdatedAt = now;

        if (syncRequired)
        {
            // Group fields are written only when the group actually changed; otherwise the stored
            // id and name are left as they are.
            entity.EntraAccessGroupId = newGroupId;
            entity.EntraAccessGroupName = newGroupName;
            _taskManager.WriteParameter(
                "EntraAccessGroup",
                newGroupId == null ? "(cleared)" : $"{newGroupName} ({newGroupId})");

            // A new connection has no prior members or state, so the cleanup only applies to
            // updates.
            if (!isNew)
            {
                // A group change invalidates the previous group's snapshot:
                // drop the synced members and the group state for the
                // connection and start fresh.
                db.ConnectorAccessGroupMembers.RemoveRange(
                    db.ConnectorAccessGroupMembers.Where(m => m.ConnectionId == entity.Id));
                ConnectorAccessGroupStateEntity? state = db.ConnectorAccessGroupState.Find(entity.Id);
                if (state != null)
                {
                    db.ConnectorAccessGroupState.Remove(state);
                }
            }
        }

        if (model.Settings != null)
        {
            // Drop keys the connector does not declare (and Callback-kind
            // settings): an unknown key could never be edited and would only
            // linger in the store. An undeclared key arriving gets a task
            // warning rather than a silent strip.
            HashSet<string> allowed = _registry.TryGet(model.ConnectorKey, out ISaaSConnector? claimed) && claimed != null
                ? claimed.SettingDescriptors.Where(d => d.Kind != ConnectorSettingKind.Callback)
                    .Select(d => d.Key)
                    .ToHashSet(StringComparer.OrdinalIgnoreCase)
                : new HashSet<string>();

            Dictionary<string, string> trimmedSettings = model.Settings
                .Where(kvp => allowed.Contains(kvp.Key))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value ?? string.Empty, StringComparer.OrdinalIgnoreCase);

            // Collapse the empty object to null so a connection saved with no
            // connector settings keeps a null column instead of a lingering "{}".
            entity.SettingsJson = trimmedSettings.Count > 0
                ? JsonConvert.SerializeObject(trimmedSettings)
                : null;
            _taskManager.WriteParameter("SettingKeys", string.Join(", ", trimmedSettings.Keys));

            // Callback keys count as declared here, so they are stripped silently without a
            // warning; with no registered connector every submitted key is reported.
            HashSet<string> declared = claimed != null
                ? claimed.SettingDescriptors.Select(d => d.Key).ToHashSet(StringComparer.OrdinalIgnoreCase)
                : allowed;
            List<string> dropped = model.Settings.Keys.Where(k => !declared.Contains(k)).ToList();
            if (dropped.Count > 0)
            {
                _taskManager.WriteWarning(
                    $"Ignored setting key(s) not declared by connector '{model.ConnectorKey}': {string.Join(", ", dropped)}.");
            }
        }

        // The row must be saved first so a new connection has its generated Id before the vault
        // key is built from it.
        db.SaveChanges();

        // The vault key derives from connector key and id, so changing a connection's ConnectorKey
        // points it at a different vault item.
        var vaultKey = ConnectorVaultKeys.For(entity.ConnectorKey, entity.Id);

        if (model.ClearSecret)
        {
            // Clearing is a no-op when nothing is stored, which avoids a vault write and an audit
            // line.
            if (entity.SecretExists)
            {
                // Empty value deletes the vault item. Clear the vault FIRST so
                // a partial failure cannot leave SecretExists=true with an
                // empty vault item.
                _passwordsController.Value.SaveValueToVaultByKey(vaultKey, string.Empty);
                entity.SecretExists = false;
                // This second SaveChanges only persists the flag; if the vault write above throws,
                // SecretExists stays true and the row is already saved.
                db.SaveChanges();

                _taskManager.Write($"Cleared stored credentials for connection {entity.Id} (vault key '{vaultKey}').");
            }
        }
        else if (preparedCredentials is { Count: > 0 })
        {
            // Persist every input the connector collects as one JSON vault item.
            _passwordsController.Value.SaveValueToVaultByKey(
                vaultKey,
                JsonConvert.SerializeObject(preparedCredentials));
            entity.SecretExists = true;
            // Vault first, flag second: a vault failure leaves SecretExists unchanged rather than
            // claiming a secret that was not written.
            db.SaveChanges();

            _taskManager.Write($"Stored credentials for connection {entity.Id} in vault key '{vaultKey}' (keys: [{string.Join(", ", preparedCredentials.Keys)}]).");
        }
        else if (!entity.SecretExists)
        {
            // Connection saved without any credentials and none are stored —
            // warn so the log justifies why later connector calls 401.
            _taskManager.WriteWarning($"Connection {entity.Id} ('{entity.DisplayName}') saved without credentials — connector calls will fail until they are entered.");
        }

        // Clearing the group (newGroupId null) needs no reconcile; the old members were already
        // removed above.
        if (syncRequired && newGroupId != null)
        {
            // Run the new group's first membership sync right away, now that
            // the connection is saved.
            _accessGroups.Value.Reconcile(
                entity.OrgItemId,
                entity.Id,
                entity.ConnectorKey,
                CancellationToken.None);
        }

        return entity.Id;
    }

    // Prunes the submitted credential dictionary to the connector's declared
    // keys and enforces the Required descriptors. Connectors without
    // descriptors keep the raw dictionary. Returns null only when there is no
    // work to do — a ClearSecret request (vault must be cleared, not written)
    // or an empty input dictionary.
    private Dictionary<string, string>? PrepareSecret(ConnectorConnectionSaveModel model)
    {
        // ClearSecret wins over a supplied secret: the submitted values are discarded and the
        // vault is cleared instead.
        if (model.ClearSecret || model.Secret == null || model.Secret.Count == 0)
        {
            return null;
        }

        if (!_registry.TryGet(model.ConnectorKey, out ISaaSConnector? c)
            || c == null
            || c.CredentialDescriptors.Count == 0)
        {
            // No connector metadata to validate against: persist the raw
            // dictionary unchanged.
            return new Dictionary<string, string>(model.Secret, StringComparer.OrdinalIgnoreCase);
        }

        IReadOnlyList<ConnectorCredentialDescriptor> declared = c.CredentialDescriptors;
        // ToDictionary throws if the connector declares two credential keys that differ only by
        // case.
        Dictionary<string, ConnectorCredentialDescriptor> allowed = declared.ToDictionary(
            d => d.Key,
            StringComparer.OrdinalIgnoreCase);

        var kept = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        List<string> undeclared = new();
        foreach (KeyValuePair<string, string> kvp in model.Secret)
        {
            if (allowed.ContainsKey(kvp.Key))
            {
                // Keys keep the spelling the caller sent, not the descriptor's spelling; a null
                // value is stored as "".
                kept[kvp.Key] = kvp.Value ?? string.Empty;
            }
            else
            {
                undeclared.Add(kvp.Key);
            }
        }

        if (undeclared.Count > 0)
        {
            _taskManager.WriteWarning(
                $"Ignored credential key(s) not declared by connector '{model.ConnectorKey}': {string.Join(", ", undeclared)}.");
        }

        List<string> missing = declared
            .Where(d => d.Required && string.IsNullOrWhiteSpace(kept.TryGetValue(d.Key, out string? v) ? v : null))
            .Select(d => d.Label)
            .ToList();

        if (missing.Count > 0)
        {
            // Throwing here happens before any database or vault write in Save.
            throw new ArgumentException(
                $"These credentials are required for a {c.DisplayName} connection and were not supplied: {string.Join(", ", missing)}.",
                nameof(model));
        }

        return kept;
    }

    public void DeleteConnection(int orgItemId, int connectionId)
    {
        using (_taskManager.StartTask(AuditSource, "DELETE_CONNECTION", connectionId))
        {
            try
            {
                using EnterpriseServerContext db = _dbContextFactory.Create();

                ConnectorConnectionEntity? entity = db.ConnectorConnections.Find(connectionId);
                // A missing or foreign connection is a logged no-op, not an exception, so repeated
                // deletes succeed quietly.
                if (entity == null || entity.OrgItemId != orgItemId)
                {
                    _taskManager.WriteWarning($"Connector connection {connectionId} not found for organization {orgItemId}; nothing deleted.");
                    return;
                }

                // Audit the doomed connection's identity BEFORE the row is
                // removed — connection ids are per-database reusable, so the
                // id alone can't identify what was deleted after the fact.
                _taskManager.WriteParameter("ConnectorKey", entity.ConnectorKey);
                _taskManager.WriteParameter("DisplayName", entity.DisplayName);
                _taskManager.WriteParameter("OrgItemId", entity.OrgItemId);

                // The vault item is cleared before the row is removed; if the row delete then
                // fails, the connection survives with SecretExists true but an empty vault item.
                if (entity.SecretExists)
                {
                    _passwordsController.Value.SaveValueToVaultByKey(
                        ConnectorVaultKeys.For(entity.ConnectorKey, entity.Id),
                        string.Empty);
                }

                // Member and group-state rows are not removed here; whether they go with the
                // connection depends on the database's delete rules.
                db.ConnectorConnections.Remove(entity);
                db.SaveChanges();

                _taskManager.Write($"Deleted connector connection {connectionId} ('{entity.DisplayName}').");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Failed to delete connector connection {connectionId}.");
                throw;
            }
        }
    }

    public async Task<ConnectorActionResult> TestConnectionAsync(int orgItemId, int connectionId, CancellationToken ct = default)
    {
        using RunningBackgroundTask? task = _taskManager.StartTask(AuditSource, "TEST_CONNECTION", connectionId);

        try
        {
            // The runtime connection is built before the ownership check, so an id belonging to
            // another organization is still loaded and its details are written to this audit
            // entry.
            ConnectorConnection connection = _execution.BuildRuntimeConnection(connectionId);

            _taskManager.WriteParameter("ConnectorKey", connection.ConnectorKey);
            _taskManager.WriteParameter("DisplayName", connection.DisplayName);
            _taskManager.WriteParameter("ExternalOrgId", connection.ExternalOrgId);
            _taskManager.WriteParameter("OrgItemId", connection.OrgItemId);

            // Ownership failure returns a failed result instead of throwing, so the caller sees a
            // message rather than an error.
            if (connection.OrgItemId != orgItemId)
            {
                string tenantMessage = $"Connector connection {connectionId} does not belong to organization {orgItemId}.";
                _taskManager.WriteWarning(tenantMessage);
                return ConnectorActionResult.Fail(tenantMessage);
            }

            if (!_execution.TryResolveConnector(connection.ConnectorKey, out ISaaSConnector? connector) || connector == null)
            {
                string message = $"No connector is registered for '{connection.ConnectorKey}'.";
                _taskManager.WriteWarning(message);
                return ConnectorActionResult.Fail(message);
            }

            ConnectorActionResult result = await connector.TestConnectionAsync(connection, ct);

            // Record the per-call breakdown so a customer can diagnose auth/permission
            // failures from the audit trail.
            foreach (string diagnostic in result.Diagnostics.Take(30))
            {
                _taskManager.Write($"[{connection.ConnectorKey}] {diagnostic}");
            }

            // Surface the access-group verification: a group that cannot be
            // verified converts an otherwise-OK test into a failure, with the
            // verification line added to the message and the audit breakdown.
            if (_accessGroups.Value.CheckForTestConnection(orgItemId, connectionId) is
                (bool backstopOk, string backstopLine))
            {
                _taskManager.Write($"[{connection.ConnectorKey}] {backstopLine}");
                // Trim removes the joining space when the connector's message is empty.
                string message = (result.Message + " " + backstopLine).Trim();
                // Success needs both the connector test and the group check; either failing turns
                // the result into a failure while keeping ExternalUserId and diagnostics.
                result = (result.Success && backstopOk
                        ? ConnectorActionResult.Ok(message, result.ExternalUserId)
                        : ConnectorActionResult.Fail(message, result.ExternalUserId))
                    .WithDiagnostics(result.Diagnostics);
            }

            if (result.Success)
            {
                _taskManager.Write($"Test connection succeeded for {connectionId} ('{connection.DisplayName}'). {result.Message}");
            }
            else
            {
                _taskManager.WriteWarning($"Test connection FAILED for {connectionId} ('{connection.DisplayName}', {connection.ConnectorKey}): {result.Message}");
            }

            return result;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Test connection threw for connector connection {connectionId}.");
            throw;
        }
    }

    // Canonicalizes a submitted group id and determines what the membership
    // sync must do once the row is saved: a change implies the sync (a new
    // group's snapshot, or a cleared group); an unchanged value needs none
    // ("" counts as "none" on both sides; equality is case-insensitive).
    // Runs BEFORE the saving context opens.
    private (bool SyncRequired, string? NewGroupId, string? NewGroupName) PrepareAccessGroup(
        ConnectorConnectionSaveModel model,
        bool isNew)
    {
        // Whitespace-only input means "no group"; otherwise surrounding spaces are trimmed before
        // comparing and storing.
        var submitted = string.IsNullOrWhiteSpace(model.EntraAccessGroupId) ? null : model.EntraAccessGroupId!.Trim();

        string? current = null;
        if (!isNew)
        {
            // A short-lived context for the current value.
            using EnterpriseServerContext db = _dbContextFactory.Create();
            // The lookup is scoped to the org, so a foreign or missing id yields null and is
            // treated as having no current group.
            current = db.ConnectorConnections
                .Where(c => c.Id == model.Id && c.OrgItemId == model.OrgItemId)
                .Select(c => c.EntraAccessGroupId)
                .FirstOrDefault();
        }

        // Comparing as "" vs "" makes null and empty equal; a case-only difference counts as
        // unchanged, so the stored casing is kept.
        if (string.Equals(submitted ?? string.Empty, current ?? string.Empty, StringComparison.OrdinalIgnoreCase))
        {
            // SyncRequired is false here, so Save ignores the returned id and name.
            return (false, current, null);
        }

        if (submitted == null)
        {
            // A cleared group needs no validation; it only triggers the snapshot cleanup in Save.
            return (true, (string?)null, (string?)null);
        }

        // ValidateForSave runs only for a real change to a non-empty group and supplies the
        // display name stored with it.
        var groupName = _accessGroups.Value.ValidateForSave(model.OrgItemId, submitted);
        return (true, submitted, groupName);
    }

    public EntraAccessGroupCandidatesInfo GetEntraAccessGroupCandidates(int orgItemId)
        => _accessGroups.Value.GetCandidates(orgItemId);

    public IList<ConnectorUserAccessGroupStatusInfo> GetUserAccessGroupStatus(int orgItemId, int accountId)
        => _accessGroups.Value.GetUserStatus(orgItemId, accountId);

    private ConnectorConnectionInfo Map(ConnectorConnectionEntity e)
    {
        var info = new ConnectorConnectionInfo
        {
            Id = e.Id,
            OrgItemId = e.OrgItemId,
            ConnectorKey = e.ConnectorKey,
            DisplayName = e.DisplayName,
            ExternalOrgId = e.ExternalOrgId,
            IsEnabled = e.IsEnabled,
            SecretExists = e.SecretExists,
            EntraAccessGroupId = e.EntraAccessGroupId,
            EntraAccessGroupName = e.EntraAccessGroupName,
            CreatedAt = e.CreatedAt,
            UpdatedAt = e.UpdatedAt
        };

        // An unregistered connector key still returns the base info, without settings,
        // capabilities or reasons.
        if (!_registry.TryGet(e.ConnectorKey, out ISaaSConnector? connector) || connector == null)
        {
            return info;
        }

        // Expose the merged settings only after the connector is resolved —
        // the effective view needs its descriptors to fall back on.
        Dictionary<string, string> settings = MergeDeclaredDefaults(connector, e.SettingsJson);
        info.Settings = settings;

        var connection = new ConnectorConnection
        {
            ConnectionId = e.Id,
            OrgItemId = e.OrgItemId,
            ConnectorKey = e.ConnectorKey,
            DisplayName = e.DisplayName,
            ExternalOrgId = e.ExternalOrgId,
            IsEnabled = e.IsEnabled,
            Settings = settings
        };

        ConnectorCapabilities effective = connector.GetEffectiveCapabilities(connection);
        info.EffectiveCapabilities = (int)effective;

        // For the account-operating capabilities the connector could not grant,
        // surface why so the admin can fix the cause instead of hitting an
        // opaque 'unsupported' error on a customer portal action.
        foreach (ConnectorCapabilities capability in AccountCapabilities)
        {
            // Only capabilities the connector did not grant are explained; a granted one never
            // gets a reason.
            if (!effective.HasFlag(capability))
            {
                string? reason = connector.ExplainUnsupported(connection, capability);
                // An empty or null reason adds no entry, so UnsupportedReasons may miss some
                // denied capabilities.
                if (!string.IsNullOrEmpty(reason))
                {
                    info.UnsupportedReasons[capability.ToString()] = reason!;
                }
            }
        }

        return info;
    }

    // The capabilities that map to a concrete account operation a customer
    // portal action triggers — the ones where "unsupported" must be
    // diagnosable.
    private static readonly ConnectorCapabilities[] AccountCapabilities =
    {
        ConnectorCapabilities.CreateUser,
        ConnectorCapabilities.ResetPassword,
        ConnectorCapabilities.DisableUser,
        ConnectorCapabilities.EnableUser
    };

    // Declared defaults first, persisted SettingsJson second — so a connection
    // still surfaces effective values for keys it never saved, while every
    // persisted value overrides the descriptor default.
    private static Dictionary<string, string> MergeDeclaredDefaults(ISaaSConnector connector, string? settingsJson)
    {
        var merged = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (ConnectorSettingDescriptor d in connector.SettingDescriptors)
        {
            // Skip Callback-kind settings from the seed so the persisted-
            // settings view stays clean.
            if (d.DefaultValue != null && d.Kind != ConnectorSettingKind.Callback)
            {
                // Later persisted values overwrite these seeds, so a default only shows for keys
                // never saved.
                merged[d.Key] = d.DefaultValue!;
            }
        }

        if (string.IsNullOrWhiteSpace(settingsJson))
        {
            return merged;
        }

        try
        {
            // A JSON null literal deserializes to null, which the check below treats as "no
            // persisted settings".
            var persisted = JsonConvert.DeserializeObject<Dictionary<string, string>>(settingsJson!);
            if (persisted != null)
            {
                foreach (KeyValuePair<string, string> kvp in persisted)
                {
                    // Persisted keys the connector no longer declares still pass through into the
                    // merged view.
                    merged[kvp.Key] = kvp.Value;
                }
            }
        }
        catch (JsonException)
        {
            // Malformed settings JSON (hand-edited DB row, failed migration) would
            // otherwise 500 every list call for the org. Serve the descriptor
            // defaults and swallow — the admin can re-save through the controller
            // to overwrite the bad row with a validated payload.
        }

        return merged;
    }
}
