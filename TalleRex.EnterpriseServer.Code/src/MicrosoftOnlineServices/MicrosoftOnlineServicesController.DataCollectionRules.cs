/*
 * Manages Azure Monitor data collection rules for an organization's Log Analytics workspace, and
 * serves read-only Defender incident and alert queries. Each rule operation opens a task through
 * _taskManager and finds the workspace by scanning every Azure subscription of the organization
 * (GetAzureWorkspace). It then checks the subscription where appropriate and calls the service
 * proxy with the organization's O365 settings. Most errors are written to the task log and
 * rethrown, but association steps only log them. Device methods read the device's agent settings
 * to decide whether to associate or to remove an association. Defender reads pass RunDefenderRead
 * a lambda that builds a Graph path, checks the response and parses its JSON.
 */
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataCollectionRules;
using System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text.Json;
using global::System.Threading.Tasks;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
  /// <summary>
  /// Returns the rules in the workspace's resource group. The workspace is matched by customer id
  /// across all subscriptions, so one found in a subscription other than subscriptionId is reported
  /// as not found.
  /// </summary>
  public async Task<DataCollectionRuleModel[]> GetDataCollectionRules(int orgItemId, string azureWorkspaceId, string subscriptionId)
  {
    // The handle returned by StartTask is disposed when the block exits, including when an
    // exception escapes.
    using (var _ = _taskManager.StartTask(MicrosoftOnlineServices, "GET_DATA_COLLECTION_RULES", azureWorkspaceId))
    {
      try
      {
        var azureWorkspace = GetAzureWorkspace(orgItemId, azureWorkspaceId);

        // IsWorkspaceInSubscription also rejects a null lookup result, so this one check covers
        // both an unknown workspace and a workspace in the wrong subscription.
        if (!IsWorkspaceInSubscription(azureWorkspace, subscriptionId))
          throw new NullReferenceException("Azure workspace not found");

        // The out parameter fills o365Settings, which must accompany every proxy call that
        // follows.
        var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
        return await mos.GetDataCollectionRulesAsync(o365Settings, azureWorkspace.Item1.GroupName, subscriptionId);

      }
      catch (Exception e)
      {
        _taskManager.WriteError(e);
        // A bare throw rethrows after logging, so the caller still gets the original exception and
        // stack trace.
        throw;
      }

    }
  }

  public async Task UpdateDataCollectionRule(DataCollectionRuleModel dataCollectionRule, string azureWorkspaceId, int orgItemId, string subscriptionId)
  {
    using var _ = _taskManager.StartTask(MicrosoftOnlineServices, "CREATE_DATA_COLLECTION_RULE", dataCollectionRule.Name);

    try
      {
        // A rule that selects nothing returns silently, before the workspace is looked up or Azure
        // is contacted. In that case an invalid workspace id is never reported.
        if(IsDataCollectionRuleEmpty(dataCollectionRule))
          return;

        var azureWorkspace = GetAzureWorkspace(orgItemId, azureWorkspaceId);

        if (!IsWorkspaceInSubscription(azureWorkspace, subscriptionId))
          throw new NullReferenceException("Azure workspace not found");

        var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
        // OrganizationId from this record names the organization in both the update request and
        // the associate request.
        var organization = _organizationController.Value.GetOrganization(orgItemId)
                           ?? throw new NullReferenceException("Organization not found");

        var request = new UpdateDataCollectionRuleRequest {
          WorkspaceId = azureWorkspace.Item1.Id,
          AzureLocation = azureWorkspace.Item1.LocationName,
          OrganizationName = organization.OrganizationId,
          ResourceGroup = azureWorkspace.Item1.GroupName,
          Rule = dataCollectionRule,
          WorkspaceName = azureWorkspace.Item1.Name
        };

        // The rule is written before it is associated. Association failures are swallowed inside
        // AssociateRule, so this method can succeed even when the association did not; only the
        // task log shows it.
        await mos.UpdateDataCollectionRuleAsync(o365Settings, request, subscriptionId);
        await AssociateRule(mos, o365Settings, organization, azureWorkspace, dataCollectionRule.Name);
      
    }
    catch (Exception e)
    {
      _taskManager.WriteError(e);
      throw;
    }
  }

  /// <summary>
  /// azureWorkspace.Item2 is the subscription id in which the workspace was found, and it is the
  /// subscription the association targets.
  /// </summary>
  private async Task AssociateRule(Core.Server.Client.MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings, Organization organization, Tuple<AzureOMSWorkspace, string> azureWorkspace, string ruleName)
  {
    try
    {
      var associateRequest = new AssociateDataCollectionRuleRequest
      {
        OrganizationName = organization.OrganizationId,
        AzureLocation = azureWorkspace.Item1.LocationName,
        RespurceGroupName = azureWorkspace.Item1.GroupName,
        RuleName = ruleName
      };

      await mos.AssociateDataCollectionRuleAsync(o365Settings, associateRequest, azureWorkspace.Item2);
    }
    catch (Exception e)
    {
      // There is no rethrow, so a failed association never fails the calling operation.
      _taskManager.WriteError(e);
    }
  }

  /// <summary>
  /// Removes the resource group's rule associations first and then the named rule, after the same
  /// workspace and subscription check used by the other rule operations.
  /// </summary>
  public async Task RemoveDataCollectionRule(string ruleName, string azureWorkspaceId, int orgItemId, string subscriptionId)
  {
    using var _ = _taskManager.StartTask(MicrosoftOnlineServices, "REMOVE_DATA_COLLECTION_RULE", ruleName);

      try
      {
        var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
        var azureWorkspace = GetAzureWorkspace(orgItemId, azureWorkspaceId);

        if (!IsWorkspaceInSubscription(azureWorkspace, subscriptionId))
          throw new NullReferenceException("Azure workspace not found");

        try
        {
          // A failure here is logged and ignored, so deleting the rule is still attempted.
          await mos.RemoveDataCollectionRuleAssociationsAsync(o365Settings, azureWorkspace.Item1.GroupName, subscriptionId);
        }
        catch (Exception e)
        {
          _taskManager.WriteError(e);
        }
      
        // Unlike removing the associations, a failure here propagates to the caller.
        await mos.RemoveDataCollectionRuleAsync(o365Settings, ruleName, azureWorkspace.Item1.GroupName, subscriptionId);
      }
      catch (Exception e)
      {
        _taskManager.WriteError(e);
        throw;
      }
    }

  /// <summary>
  /// Returns null without contacting Azure when Log Analytics integration is disabled in the
  /// device's organization settings.
  /// </summary>
  public async Task<AssociateDataCollectionRuleResponse> AssociateDataCollectionRule(Guid deviceGuid)
  {
    using var _ = _taskManager.StartTask(MicrosoftOnlineServices, "ASSOCIATE_DATA_COLLECTION_RULE", deviceGuid);

    try
    {
      await using var dbContext = _dbContextFactory.Create();
      // deviceInfo.ItemID is the organization item id used for the service, organization and
      // workspace lookups below.
      var deviceInfo = _windowsAgentController.Value.GetDevice(deviceGuid, true);
      var agentSettings = _windowsAgentController.Value.GetOrganizationDeviceSettingsByDeviceGuid(deviceGuid);

      if (!agentSettings.LogAnalyticsIntegrationEnabled)
        return null;

      var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, deviceInfo.ItemID);
      var organization = _organizationController.Value.GetOrganization(deviceInfo.ItemID) ?? throw new ArgumentException("Organization not found");
      // The workspace comes from the agent settings and is not checked against any subscription;
      // the subscription it was found in is used.
      var azureWorkspace = GetAzureWorkspace(deviceInfo.ItemID, agentSettings.LogAnalyticsWorkspaceId);
      if (azureWorkspace?.Item1 == null)
        throw new ArgumentException("Azure workspace not found");
      // The device's current user must exist in the organization. The ! only silences the nullable
      // warning on AzureObjectId and adds no runtime check.
      var organizationUser = _organizationController.Value.GetUserGeneralSettings(deviceInfo.ItemID, deviceInfo.CurrentUserId) ?? throw new ArgumentException("Account not found");

      var request = new AssociateDataCollectionRuleRequest
      {
        AzureLocation = azureWorkspace.Item1.LocationName,
        DeviceGuid = deviceGuid,
        ObjectId = organizationUser.AzureObjectId!,
        OrganizationName = organization.OrganizationId,
        RespurceGroupName = azureWorkspace.Item1.GroupName,
      };

      return await mos.AssociateDataCollectionRuleAsync(o365Settings, request, azureWorkspace.Item2);
    }
    catch (Exception e)
    {
      _taskManager.WriteError(e);
      throw;
    }
  }

  /// <summary>
  /// Reverses a device association only once integration is disabled; while integration is still
  /// enabled it returns without changes. objectId must be non-empty.
  /// </summary>
  public async Task RemoveDataCollectionRuleAssociation(Guid deviceGuid, string objectId)
  {
    using var _ = _taskManager.StartTask(MicrosoftOnlineServices, "ASSIGN_DATA_COLLECTION_RULES", deviceGuid);

    try
    {
      if(String.IsNullOrEmpty(objectId))
        throw new ArgumentException("Association info not valid");

      var deviceInfo = _windowsAgentController.Value.GetDevice(deviceGuid, true);
      var agentSettings = _windowsAgentController.Value.GetOrganizationDeviceSettingsByDeviceGuid(deviceGuid);

      if (agentSettings.LogAnalyticsIntegrationEnabled)
        return;
      
      var azureWorkspace = GetAzureWorkspace(deviceInfo.ItemID, agentSettings.LogAnalyticsWorkspaceId);
      if (azureWorkspace?.Item1 == null)
        throw new ArgumentException("Azure workspace not found");
      var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, deviceInfo.ItemID);

      // The association is removed in the subscription where the configured workspace was found.
      await mos.RemoveDataCollectionRuleAssociationAsync(o365Settings, objectId, azureWorkspace.Item2);
    }
    catch (Exception e)
    {
      _taskManager.WriteError(e);
      throw;
    }
  }

  /// <summary>
  /// Reads the entire DataCollectionRules table into memory and then takes the first row matching
  /// both ids, so the cost grows with every organization's rules. Array.Find yields null when
  /// nothing matches.
  /// </summary>
  public DataCollectionRuleModel GetDataCollectionRule(int orgItemId, int workspaceId)
  {
    using var dbContext = _dbContextFactory.Create();
    return Array.Find(
        dbContext
          .DataCollectionRules
          .ToArray(),
        r => r.OrgItemId == orgItemId && r.WorkspaceId == workspaceId)
      .ToDataCollectionRuleModel();
  }

  #region Utils functions

  /// <summary>
  /// A rule counts as empty only when both the event group and the performance counter group are
  /// unselected.
  /// </summary>
  private static bool IsDataCollectionRuleEmpty(DataCollectionRuleModel rule)
  {
    return EventsAreNotSelected(rule) && PerfomanceCountersAreNotSelected(rule);
  }

  private static bool PerfomanceCountersAreNotSelected(DataCollectionRuleModel rule)
  {
    // A missing counters block counts as nothing selected.
    if (rule.PerformanceCounters == null)
      return true;

    return !rule.PerformanceCounters.IncludeDiskData 
          && !rule.PerformanceCounters.IncludeMemoryData
          && !rule.PerformanceCounters.IncludeNetworkData
          && !rule.PerformanceCounters.IncludeCpuData
          && rule.PerformanceCounters.Custom.Any() == false;
  }

  private static bool EventsAreNotSelected(DataCollectionRuleModel rule)
  {
    if (rule.EventLogs == null)
      return true;

    // Custom queries count only if at least one is non-blank. For Custom = ["", "  "], Any returns
    // false and false != true is true, so events still count as unselected; a null Custom gives
    // null != true, which is also true.
    return rule.EventLogs.ApplicationEventsLogsLevels.Any() == false
           && rule.EventLogs.SystemEventsLogsLevels.Any() == false
           && rule.EventLogs.IncludeSecurityEvents == false
           && rule.EventLogs.Custom?.Any(query => !String.IsNullOrWhiteSpace(query)) != true;
  }

  private static bool IsWorkspaceInSubscription(Tuple<AzureOMSWorkspace, string> azureWorkspace, string subscriptionId)
  {
    // The subscription comparison ignores case, so "ABC-1" matches "abc-1". A null tuple or null
    // workspace gives false.
    return azureWorkspace?.Item1 != null && String.Equals(azureWorkspace.Item2, subscriptionId, StringComparison.OrdinalIgnoreCase);
  }

  // try to find the Azure workspace in the logged subscriptions
  private Tuple<AzureOMSWorkspace, string> GetAzureWorkspace(int orgItemId, string azureWorkspaceId)
  {
    var subscriptions = GetAzureSubscriptions(orgItemId);
    var result = new global::System.Collections.Generic.List<Tuple<AzureOMSWorkspace, string>>();

    // subscription id -> (AzureOMSWorkspace)
    foreach (var subscriptionId in subscriptions.Select(s => s.SubscriptionId))
    {
      // If listing one subscription's workspaces throws, the error is logged and that subscription
      // is skipped, so the search continues with the rest.
      try
      {
        var workspaces = GetAzureWorkspacesSimplify(orgItemId, subscriptionId);
        if (workspaces != null && workspaces.Any())
          result.AddRange(workspaces.Select(s => new Tuple<AzureOMSWorkspace, string>(s, subscriptionId)));
      }
      catch (Exception e)
      {
        _taskManager.WriteError(e);
      }
    }

    // Customer ids are compared exactly, case included. The first match wins if the same id
    // appears in several subscriptions, and the result is null when there is no match.
    return Array.Find(result.ToArray(), x => x.Item1.CustomerId.Equals(azureWorkspaceId, StringComparison.InvariantCulture));
  }

  #endregion

  #region Defender triage read-only

  public DefenderIncidentPage ListMicrosoftDefenderIncidents(
    int itemId,
    string status,
    string severity,
    string assignedTo,
    string classification,
    DateTime? createdAfter,
    DateTime? createdBefore,
    DateTime? updatedAfter,
    string cursor,
    int? top
  )
  {
    return RunDefenderRead(itemId, "LIST_DEFENDER_INCIDENTS", "Defender incidents", (mos, settings) =>
    {
      // When a cursor is given, every filter and top are ignored and the path is rebuilt from the
      // cursor, which is scoped to "incidents" and this itemId.
      var graphPath = string.IsNullOrEmpty(cursor) ? DefenderTriageRequests.IncidentList(status, severity, assignedTo, classification, createdAfter, createdBefore, updatedAfter, top) : DefenderTriageRequests.GraphPathFromCursor(cursor, "incidents", itemId);
      var response = mos.GetGraphSecurityResource(settings, graphPath);
      // The response is checked before its content is parsed, and the incident-read permission is
      // passed along with it.
      DefenderTriageErrors.EnsureSuccess(response, "Defender incidents", PermissionSecurityIncidentRead);
      var (incidents, nextLink) = DefenderTriageJson.ParseIncidentPage(response.Content);

      return new DefenderIncidentPage
      {
        Incidents = incidents,
        NextCursor = DefenderTriageRequests.GraphCursor("incidents", itemId, graphPath, incidents.Count, nextLink)
      };
    });
  }

  public DefenderIncident GetDefenderIncident(int itemId, string incidentId)
  {
    var what = "Defender incident " + incidentId;
    return RunDefenderRead(itemId, "GET_DEFENDER_INCIDENT", what, (mos, settings) =>
    {
      // Uses the same request that ListMicrosoftDefenderAlerts uses for a single incident's
      // alerts.
      var response = mos.GetGraphSecurityResource(settings, DefenderTriageRequests.IncidentWithAlerts(incidentId));
      DefenderTriageErrors.EnsureSuccess(response, what, PermissionSecurityIncidentRead);
      return DefenderTriageJson.ParseIncident(response.Content);
    });
  }

  public DefenderAlertPage ListMicrosoftDefenderAlerts(
    int itemId,
    string incidentId,
    string status,
    string severity,
    string serviceSource,
    string classification,
    DateTime? createdAfter,
    DateTime? createdBefore,
    string cursor,
    int? top
  )
  {
    return RunDefenderRead(itemId, "LIST_DEFENDER_ALERTS", "Defender alerts", (mos, settings) =>
    {
      // With an incidentId, cursor and top are ignored and no NextCursor is set; every matching
      // alert comes back on one page after local filtering.
      if (!string.IsNullOrWhiteSpace(incidentId))
      {
        // incident alerts endpoint has no server-side filtering, filter locally.
        var what = "Alerts of Defender incident " + incidentId;
        var response = mos.GetGraphSecurityResource(settings, DefenderTriageRequests.IncidentWithAlerts(incidentId));
        DefenderTriageErrors.EnsureSuccess(response, what, PermissionSecurityIncidentRead);
        var alerts = DefenderTriageJson.ParseIncidentAlerts(response.Content);
        return new DefenderAlertPage
        {
          Alerts = DefenderTriageRequests.FilterAlerts(alerts, status, severity, serviceSource, classification, createdAfter, createdBefore)
        };
      }

      // Without an incidentId, paging works as it does for incidents, but the cursor is scoped to
      // "alerts".
      var graphPath = string.IsNullOrEmpty(cursor) ? DefenderTriageRequests.AlertList(status, severity, serviceSource, classification, createdAfter, createdBefore, top) : DefenderTriageRequests.GraphPathFromCursor(cursor, "alerts", itemId);
      var alertsResponse = mos.GetGraphSecurityResource(settings, graphPath);
      // Alert listing and alert lookup check the alert-read permission, while incident-based reads
      // check the incident-read permission.
      DefenderTriageErrors.EnsureSuccess(alertsResponse, "Defender alerts", PermissionSecurityAlertRead);
      var (pageAlerts, next) = DefenderTriageJson.ParseAlertPage(alertsResponse.Content);

      return new DefenderAlertPage
      {
        Alerts = pageAlerts,
        NextCursor = DefenderTriageRequests.GraphCursor("alerts", itemId, graphPath, pageAlerts.Count, next)
      };
    });
  }

  public DefenderAlert GetMicrosoftDefenderAlert(int itemId, string alertId)
  {
    var what = "Defender alert " + alertId;
    return RunDefenderRead(itemId, "GET_DEFENDER_ALERT", what, (mos, settings) =>
    {
      // Fetches a single alert by id; a non-success response stops before parsing.
      var response = mos.GetGraphSecurityResource(settings, DefenderTriageRequests.Alert(alertId));
      DefenderTriageErrors.EnsureSuccess(response, what, PermissionSecurityAlertRead);
      return DefenderTriageJson.ParseAlert(response.Content);
    });
  }

  #endregion

}
