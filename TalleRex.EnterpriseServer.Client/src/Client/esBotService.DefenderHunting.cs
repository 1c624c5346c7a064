/*
 * Forwards each call to an esBotService endpoint as a POST whose body is an anonymous object built
 * from the arguments, then unwraps the reply. Every operation comes as a pair: the synchronous
 * form runs the request through AsyncHelpers.RunSync and the async form awaits it. Both forms
 * build the same URI and body, so a change to one must be copied to the other. Both share one
 * failure path: when IsSuccess is false the exception from GetException is thrown, otherwise Data
 * is returned as received. No state is kept between calls; the members rely only on
 * SendPostRequestAsync from the ServiceProxy base and on EnviromentHelper.GetUri.
 */
using System;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.EnterpriseServer.Base.Auth;

namespace TalleRex.EnterpriseServer.Client;

public partial class esBotService : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
    /// <summary>
    /// Looks up one risky user for the item. The anonymous object's property names become the
    /// body's field names, so itemId and userId go out as ItemID and UserId, and renaming a
    /// property changes the request.
    /// </summary>
    public RiskyUserModel GetRiskyUser(int itemId, string userId)
    {
        // Every method in this class passes true as the final argument to SendPostRequestAsync.
        // The synchronous wrapper hands back the awaited result, so the caller gets a
        // RiskyUserModel without awaiting.
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<RiskyUserModel, object>(EnviromentHelper.GetUri("esBotService/GetRiskyUser"), new { ItemID = itemId, UserId = userId }, true));
        // A failed response becomes an exception instead of being returned, so callers get either
        // Data or a throw, never a response with IsSuccess false.
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    /// <summary>
    /// Async twin of GetRiskyUser: same endpoint, same ItemID and UserId body and the same
    /// throw-on-failure rule, awaited instead of run synchronously.
    /// </summary>
    public async System.Threading.Tasks.Task<RiskyUserModel> GetRiskyUserAsync(int itemId, string userId)
    {
        var response = await SendPostRequestAsync<RiskyUserModel, object>(EnviromentHelper.GetUri("esBotService/GetRiskyUser"), new { ItemID = itemId, UserId = userId }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Fetches a single risk detection by detectionId, which is sent under the body field
    /// DetectionId together with ItemID.
    /// </summary>
    public RiskDetection GetRiskyDetection(int itemId, string detectionId)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<RiskDetection, object>(EnviromentHelper.GetUri("esBotService/GetRiskyDetection"), new { ItemID = itemId, DetectionId = detectionId }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    /// <summary>
    /// Async twin of GetRiskyDetection; keep its URI and body in step with the synchronous form.
    /// </summary>
    public async System.Threading.Tasks.Task<RiskDetection> GetRiskyDetectionAsync(int itemId, string detectionId)
    {
        var response = await SendPostRequestAsync<RiskDetection, object>(EnviromentHelper.GetUri("esBotService/GetRiskyDetection"), new { ItemID = itemId, DetectionId = detectionId }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Sends the query text exactly as given, with no checks here. The result comes back as a raw
    /// string, and any parsing of it is left to the caller.
    /// </summary>
    public string ExecuteDefenderHuntingQuery(int itemId, string query)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esBotService/ExecuteDefenderHuntingQuery"), new { ItemID = itemId, Query = query }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    /// <summary>
    /// Async twin of ExecuteDefenderHuntingQuery, with the same string result and failure handling.
    /// </summary>
    public async System.Threading.Tasks.Task<string> ExecuteDefenderHuntingQueryAsync(int itemId, string query)
    {
        var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esBotService/ExecuteDefenderHuntingQuery"), new { ItemID = itemId, Query = query }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Asks for the schema of the table named by table; the name goes into the body field Table
    /// unchanged.
    /// </summary>
    public DefenderHuntingSchema GetDefenderHuntingSchema(int itemId, string table)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DefenderHuntingSchema, object>(EnviromentHelper.GetUri("esBotService/GetDefenderHuntingSchema"), new { ItemID = itemId, Table = table }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    /// <summary>
    /// Async twin of GetDefenderHuntingSchema.
    /// </summary>
    public async System.Threading.Tasks.Task<DefenderHuntingSchema> GetDefenderHuntingSchemaAsync(int itemId, string table)
    {
        var response = await SendPostRequestAsync<DefenderHuntingSchema, object>(EnviromentHelper.GetUri("esBotService/GetDefenderHuntingSchema"), new { ItemID = itemId, Table = table }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Lists investigations, filtered by state, machine, triggering alert and a start-time window.
    /// Null filters are still placed in the body as null properties. Only one page is fetched per
    /// call: cursor and top are forwarded, and nothing here follows the cursor to later pages.
    /// </summary>
    public DefenderInvestigationPage ListDefenderInvestigations(int itemId, string state, string machineId, string triggeringAlertId, DateTime? startedAfter, DateTime? startedBefore, string cursor, int? top)
    {
        // From this method down, the body keys start lowercase (itemID, state, cursor, …), unlike
        // the keys of the four operations above. Each method's spelling is what gets sent, so keep
        // it when editing.
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DefenderInvestigationPage, object>(EnviromentHelper.GetUri("esBotService/ListDefenderInvestigations"), new { itemID = itemId, state = state, machineId = machineId, triggeringAlertId = triggeringAlertId, startedAfter = startedAfter, startedBefore = startedBefore, cursor = cursor, top = top }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Async twin of ListDefenderInvestigations, with the same filters, paging fields and lowercase
    /// keys.
    /// </summary>
    public async System.Threading.Tasks.Task<DefenderInvestigationPage> ListDefenderInvestigationsAsync(int itemId, string state, string machineId, string triggeringAlertId, DateTime? startedAfter, DateTime? startedBefore, string cursor, int? top)
    {
        var response = await SendPostRequestAsync<DefenderInvestigationPage, object>(EnviromentHelper.GetUri("esBotService/ListDefenderInvestigations"), new { itemID = itemId, state = state, machineId = machineId, triggeringAlertId = triggeringAlertId, startedAfter = startedAfter, startedBefore = startedBefore, cursor = cursor, top = top }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Fetches one investigation by investigationId, sent under the body key investigationId.
    /// </summary>
    public DefenderInvestigation GetDefenderInvestigation(int itemId, string investigationId)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DefenderInvestigation, object>(EnviromentHelper.GetUri("esBotService/GetDefenderInvestigation"), new { itemID = itemId, investigationId = investigationId }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Async twin of GetDefenderInvestigation.
    /// </summary>
    public async System.Threading.Tasks.Task<DefenderInvestigation> GetDefenderInvestigationAsync(int itemId, string investigationId)
    {
        var response = await SendPostRequestAsync<DefenderInvestigation, object>(EnviromentHelper.GetUri("esBotService/GetDefenderInvestigation"), new { itemID = itemId, investigationId = investigationId }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Lists remediation activities filtered by status and a createdAfter/createdBefore window. As
    /// with investigations, one page is returned per call, driven by cursor and top.
    /// </summary>
    public DefenderRemediationActivityPage ListDefenderRemediationActivities(int itemId, string status, DateTime? createdAfter, DateTime? createdBefore, string cursor, int? top)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DefenderRemediationActivityPage, object>(EnviromentHelper.GetUri("esBotService/ListDefenderRemediationActivities"), new { itemID = itemId, status = status, createdAfter = createdAfter, createdBefore = createdBefore, cursor = cursor, top = top }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Async twin of ListDefenderRemediationActivities.
    /// </summary>
    public async System.Threading.Tasks.Task<DefenderRemediationActivityPage> ListDefenderRemediationActivitiesAsync(int itemId, string status, DateTime? createdAfter, DateTime? createdBefore, string cursor, int? top)
    {
        var response = await SendPostRequestAsync<DefenderRemediationActivityPage, object>(EnviromentHelper.GetUri("esBotService/ListDefenderRemediationActivities"), new { itemID = itemId, status = status, createdAfter = createdAfter, createdBefore = createdBefore, cursor = cursor, top = top }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Lists indicators using up to eight filters plus paging. Every argument is copied into the
    /// body under its own name, so a null string or DateTime is still sent as a property.
    /// </summary>
    public DefenderIndicatorPage ListDefenderIndicators(int itemId, string indicatorType, string indicatorValue, string action, string severity, string title, DateTime? createdAfter, DateTime? createdBefore, string cursor, int? top)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DefenderIndicatorPage, object>(EnviromentHelper.GetUri("esBotService/ListDefenderIndicators"), new { itemID = itemId, indicatorType = indicatorType, indicatorValue = indicatorValue, action = action, severity = severity, title = title, createdAfter = createdAfter, createdBefore = createdBefore, cursor = cursor, top = top }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Async twin of ListDefenderIndicators; its ten-field body must match the synchronous one.
    /// </summary>
    public async System.Threading.Tasks.Task<DefenderIndicatorPage> ListDefenderIndicatorsAsync(int itemId, string indicatorType, string indicatorValue, string action, string severity, string title, DateTime? createdAfter, DateTime? createdBefore, string cursor, int? top)
    {
        var response = await SendPostRequestAsync<DefenderIndicatorPage, object>(EnviromentHelper.GetUri("esBotService/ListDefenderIndicators"), new { itemID = itemId, indicatorType = indicatorType, indicatorValue = indicatorValue, action = action, severity = severity, title = title, createdAfter = createdAfter, createdBefore = createdBefore, cursor = cursor, top = top }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Looks up a file by hash. lookBackHours is nullable, and when the caller omits it the body
    /// carries it as null.
    /// </summary>
    public DefenderFileInfo GetDefenderFileInfo(int itemId, string hash, int? lookBackHours)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DefenderFileInfo, object>(EnviromentHelper.GetUri("esBotService/GetDefenderFileInfo"), new { itemID = itemId, hash = hash, lookBackHours = lookBackHours }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Async twin of GetDefenderFileInfo.
    /// </summary>
    public async System.Threading.Tasks.Task<DefenderFileInfo> GetDefenderFileInfoAsync(int itemId, string hash, int? lookBackHours)
    {
        var response = await SendPostRequestAsync<DefenderFileInfo, object>(EnviromentHelper.GetUri("esBotService/GetDefenderFileInfo"), new { itemID = itemId, hash = hash, lookBackHours = lookBackHours }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Gets statistics for one IP address over an optional lookBackHours window, sent as null when
    /// not given.
    /// </summary>
    public DefenderIpStatistics GetDefenderIpStatistics(int itemId, string ipAddress, int? lookBackHours)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DefenderIpStatistics, object>(EnviromentHelper.GetUri("esBotService/GetDefenderIpStatistics"), new { itemID = itemId, ipAddress = ipAddress, lookBackHours = lookBackHours }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Async twin of GetDefenderIpStatistics.
    /// </summary>
    public async System.Threading.Tasks.Task<DefenderIpStatistics> GetDefenderIpStatisticsAsync(int itemId, string ipAddress, int? lookBackHours)
    {
        var response = await SendPostRequestAsync<DefenderIpStatistics, object>(EnviromentHelper.GetUri("esBotService/GetDefenderIpStatistics"), new { itemID = itemId, ipAddress = ipAddress, lookBackHours = lookBackHours }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Finds the machines seen with ipAddress at timestampUtc. The DateTime is not nullable, so it
    /// is always sent, and it goes out as given: nothing here converts it to UTC.
    /// </summary>
    public DefenderMachinesByIp FindDefenderMachinesByIp(int itemId, string ipAddress, DateTime timestampUtc)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DefenderMachinesByIp, object>(EnviromentHelper.GetUri("esBotService/FindDefenderMachinesByIp"), new { itemID = itemId, ipAddress = ipAddress, timestampUtc = timestampUtc }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Async twin of FindDefenderMachinesByIp.
    /// </summary>
    public async System.Threading.Tasks.Task<DefenderMachinesByIp> FindDefenderMachinesByIpAsync(int itemId, string ipAddress, DateTime timestampUtc)
    {
        var response = await SendPostRequestAsync<DefenderMachinesByIp, object>(EnviromentHelper.GetUri("esBotService/FindDefenderMachinesByIp"), new { itemID = itemId, ipAddress = ipAddress, timestampUtc = timestampUtc }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Searches machines by the machine string and returns the matches as an array deserialized
    /// from Data.
    /// </summary>
    public DefenderMachine[] FindDefenderMachines(int itemId, string machine)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DefenderMachine[], object>(EnviromentHelper.GetUri("esBotService/FindDefenderMachines"), new { itemID = itemId, machine = machine }, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Async twin of FindDefenderMachines, returning the same array type.
    /// </summary>
    public async System.Threading.Tasks.Task<DefenderMachine[]> FindDefenderMachinesAsync(int itemId, string machine)
    {
        var response = await SendPostRequestAsync<DefenderMachine[], object>(EnviromentHelper.GetUri("esBotService/FindDefenderMachines"), new { itemID = itemId, machine = machine }, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Requests a JWT for the linked peer user of accountId. Unlike every other call here, the body
    /// is the bare integer, not an object with named fields.
    /// </summary>
    public JwtTokenResponse IssueJwtTokenForLinkedPeerUser(int accountId)
    {
        var response = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<JwtTokenResponse, object>(EnviromentHelper.GetUri("esBotService/IssueJwtTokenForLinkedPeerUser"), accountId, true));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Async twin of IssueJwtTokenForLinkedPeerUser, which also posts the bare accountId.
    /// </summary>
    public async System.Threading.Tasks.Task<JwtTokenResponse> IssueJwtTokenForLinkedPeerUserAsync(int accountId)
    {
        var response = await SendPostRequestAsync<JwtTokenResponse, object>(EnviromentHelper.GetUri("esBotService/IssueJwtTokenForLinkedPeerUser"), accountId, true);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
}
