/*
 * Exposes Windows agent diagnostics, telemetry, device and local user operations as HTTP POST
 * actions on the partial esWindowsAgentController. The permission rules sit in the Access
 * attributes on each action and in the attributes on its parameters, so the bodies hold no checks
 * of their own. Each body forwards its arguments unchanged, mostly to _windowsAgentController, and
 * for telemetry tokens and relay state to _telemetryHubTokenService and _telemetryRelay.
 * IsRemoteAdUser is the one action that adds a check, through _securityContext, before it
 * forwards. Results go back to the caller exactly as the inner services return them, with no
 * mapping or error handling here.
 */
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Telemetry;
using TalleRex.EnterpriseServer.Code.WindowsAgent;

namespace TalleRex.EnterpriseServer.Controllers;

public partial class esWindowsAgentController : ControllerBase
{
    /// <summary>
    /// Needs Read on WindowsAgentDiagnostics. The complaint text and the optional org item and
    /// ticket ids are passed on untouched. Because the call is awaited, an exception from the inner
    /// controller surfaces from this action.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DeviceDiagnosticAnalysisInfo> AnalyseDiagnosticBundle(int bundleId, string complaint,
        [OrgItemId(AllowZero = true)]int? orgItemId = null, int? ticketId = null)
    {
        return await _windowsAgentController.AnalyseDiagnosticBundle(bundleId, complaint, orgItemId, ticketId);
    }

    /// <summary>
    /// Returns an array of analyses for the bundle, whereas GetLatestDiagnosticBundleAnalysis below
    /// returns a single analysis for the same bundle id.
    /// </summary>
    [HttpPost]
    [AiExposed]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DeviceDiagnosticAnalysisInfo[]> GetDiagnosticBundleAnalyses(int bundleId, [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.GetDiagnosticBundleAnalyses(bundleId, orgItemId);
    }

    [HttpPost]
    [AiExposed]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DeviceDiagnosticAnalysisInfo> GetLatestDiagnosticBundleAnalysis(int bundleId, [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.GetLatestDiagnosticBundleAnalysis(bundleId, orgItemId);
    }

    /// <summary>
    /// Same shape as the latest-analysis action, but it yields a timeline object rather than an
    /// analysis.
    /// </summary>
    [HttpPost]
    [AiExposed]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DeviceDiagnosticTimelineInfo> GetLatestDiagnosticBundleTimeline(int bundleId, [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.GetLatestDiagnosticBundleTimeline(bundleId, orgItemId);
    }

    /// <summary>
    /// The path string is forwarded as given, with no check against the bundle at this level.
    /// </summary>
    [HttpPost]
    [AiExposed]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DiagnosticBundleArtifact> GetDiagnosticBundleArtifact(int bundleId, string path, [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.GetDiagnosticBundleArtifact(bundleId, path, orgItemId);
    }

    /// <summary>
    /// Requires the Delete access level rather than Read. The id here names one analysis, while
    /// DeleteDeviceDiagnosticBundle below takes a bundle id.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Delete)]
    public async Task<bool> DeleteDiagnosticBundleAnalysis(int analysisId, [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.DeleteDiagnosticBundleAnalysis(analysisId, orgItemId);
    }

    [HttpPost]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Delete)]
    public async Task<bool> DeleteDeviceDiagnosticBundle(int bundleId, [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.DeleteDeviceDiagnosticBundle(bundleId, orgItemId);
    }

    /// <summary>
    /// Records feedback but needs only Read on diagnostics, the same level as viewing an analysis.
    /// The verdict and the free-text actualCause are passed through as received.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DiagnosticAnalysisFeedback> SubmitDiagnosisFeedback(int analysisId, DiagnosisFeedbackVerdict verdict, string actualCause,
        [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.SubmitDiagnosisFeedback(analysisId, verdict, actualCause, orgItemId);
    }

    [HttpPost]
    [AiExposed]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DiagnosticAnalysisFeedback[]> GetDiagnosisFeedback(int analysisId, [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.GetDiagnosisFeedback(analysisId, orgItemId);
    }

    /// <summary>
    /// sendTo is handed to the inner controller unchanged, and the link object it builds comes back
    /// as is.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DiagnosticBundleDownloadLink> CreateDiagnosticBundleDownloadLink(int bundleId, string sendTo,
        [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.CreateDiagnosticBundleDownloadLink(bundleId, sendTo, orgItemId);
    }

    [HttpPost]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DiagnosticBundleRedemption> GetDiagnosticBundleDirectDownload(int bundleId,
        [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.GetDiagnosticBundleDirectDownload(bundleId, orgItemId);
    }

    [HttpPost]
    [AiExposed]
    [Access((int)PeerPerm.WindowsAgentDiagnostics, RoleAccessType.Read)]
    public async Task<DiagnosticBundleAssistantLink> GetDiagnosticBundleAssistantLink(int bundleId,
        [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return await _windowsAgentController.GetDiagnosticBundleAssistantLink(bundleId, orgItemId);
    }

    /// <summary>
    /// AllowAnonymous makes ASP.NET Core skip authorization here, and there is no Access attribute.
    /// The link code and the caller-supplied ipAddress are the only inputs, so accepting or
    /// rejecting the link is left to the inner call.
    /// </summary>
    [HttpPost]
    [AllowAnonymous]
    [AnonymousAccess]
    public async Task<DiagnosticBundleRedemption> RedeemDiagnosticBundlePublicLink(string linkCode, string ipAddress)
    {
        return await _windowsAgentController.RedeemDiagnosticBundlePublicLink(linkCode, ipAddress);
    }

    /// <summary>
    /// The anonymous counterpart for token links takes a token Guid plus a pincode instead of a
    /// single link code.
    /// </summary>
    [HttpPost]
    [AllowAnonymous]
    [AnonymousAccess]
    public async Task<DiagnosticBundleRedemption> RedeemDiagnosticBundleDownloadLink(Guid tokenGuid, string pincode)
    {
        return await _windowsAgentController.RedeemDiagnosticBundleDownloadLink(tokenGuid, pincode);
    }

    /// <summary>
    /// From here on the actions check License permission instead of WindowsAgentDiagnostics. This
    /// action is synchronous and its return type is nullable, so callers must handle a null array.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    public TelemetryInfo[]? GetTelemetry(
        [DeviceId]
        int deviceId, DateTime dateStart, DateTime dateEnd)
    {
        return _windowsAgentController.GetTelemetry(deviceId, dateStart, dateEnd);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    public string GetTelemetryTokenPublicKey()
    {
        return _telemetryHubTokenService.GetTokenPublicKey();
    }

    /// <summary>
    /// Returns the relay's Status property as read at the time of the request. It is a plain
    /// property read, so there is no await.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    public TelemetryRelayStatus GetTelemetryRelayStatus()
    {
        return _telemetryRelay.Status;
    }

    /// <summary>
    /// The argument order is swapped on the way through: Issue takes subject first and deviceId
    /// second, the reverse of this action's parameters.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    public TelemetryHubTokenResult GetTelemetryHubToken([DeviceId]int deviceId, string subject)
    {
        return _telemetryHubTokenService.Issue(subject, deviceId);
    }

    /// <summary>
    /// AccountTypes set to IsManagedService narrows this action beyond the License Read permission.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read, AccountTypes = PeerPermContext.IsManagedService)]
    public string GetGeoLocationApiKey()
    {
        return _windowsAgentController.GetGeoLocationApiKey();
    }

    /// <summary>
    /// Returns the inner Task directly instead of awaiting it, so this action adds no async state
    /// machine of its own.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    public Task<decimal[]> GeocodeOrganizationLocation([OrgItemId] int orgItemId, int organizationLocationId)
    {
        return _windowsAgentController.GeocodeOrganizationLocation(orgItemId, organizationLocationId);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    [Access((int)PeerPerm.Granulated_WindowsAgentLicense, RoleAccessType.Read)]
    [AiExposed]
    public bool IsRemoteAdUser(int accountId)
    {
        // The && operator short-circuits. If HasAccessToExchangeAccount returns false, the action
        // returns false without calling IsRemoteAdUser. A caller therefore gets the same false for
        // an account it cannot access as for one that is not a remote AD user.
        return _securityContext.HasAccessToExchangeAccount(accountId) && _windowsAgentController.IsRemoteAdUser(accountId);
    }

    //Device Exculsion Data
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Write)]
    public void UpdateDeviceExclusionReasonData([DeviceId] int deviceId, bool excludeFromIntuneCompliance, string exclusionReason, int? exclusionReasonUpdatedBy)
    {
        // exclusionReasonUpdatedBy is nullable and is forwarded as is, null included. The
        // compliance flag and the reason text travel together in one call.
        _windowsAgentController.UpdateDeviceExclusionReasonData(deviceId, excludeFromIntuneCompliance, exclusionReason, exclusionReasonUpdatedBy);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    [AiExposed]
    public string GetUniqueDeviceName([DeviceId] int deviceId)
    {
        return _windowsAgentController.GetUniqueDeviceName(deviceId);
    }

    /// <summary>
    /// Identifies the device by Guid through DeviceGuid rather than by the integer DeviceId. The
    /// org item id defaults to null.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Write)]
    public DeviceRenamedResult DeviceRenamed(
        [DeviceGuid] Guid deviceGuid,
        string name,
        [OrgItemId(AllowZero = true)]int? orgItemId = null)
    {
        return _windowsAgentController.DeviceRenamed(deviceGuid, name, orgItemId);
    }

    /// <summary>
    /// Paging and filtering are all caller-supplied: column names arrive as strings, and startRow
    /// with maximumRows pick the page, all handed on unchanged.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    [AiExposed]
    public DeviceLocalUsersPaged GetDeviceLocalUsers([DeviceId] int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        return _windowsAgentController.GetDeviceLocalUsers(deviceId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    [AiExposed]
    public DeviceLocalGroupsPaged GetDeviceLocalGroups([DeviceId] int deviceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        return _windowsAgentController.GetDeviceLocalGroups(deviceId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
    }

    /// <summary>
    /// This lookup takes only the local user's Guid, with no DeviceId or OrgItemId parameter
    /// attribute, unlike the paged lists above. The group and membership lookups below follow the
    /// same pattern.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    [AiExposed]
    public DeviceLocalUser GetDeviceLocalUser(Guid id)
    {
        return _windowsAgentController.GetDeviceLocalUser(id);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    [AiExposed]
    public DeviceLocalGroup GetDeviceLocalGroup(Guid id)
    {
        return _windowsAgentController.GetDeviceLocalGroup(id);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    [AiExposed]
    public List<DeviceLocalGroup> GetDeviceLocalGroupsForUser(Guid localUserId)
    {
        return _windowsAgentController.GetDeviceLocalGroupsForUser(localUserId);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    [AiExposed]
    public DeviceLocalUser[] GetDeviceUsersForLocalGroup(Guid localGroupId)
    {
        return _windowsAgentController.GetDeviceUsersForLocalGroup(localGroupId);
    }

    /// <summary>
    /// Replaces or stores the local user data for one device, and needs Write permission.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Write)]
    public void SetLocalUsersInfo(
        [DeviceId]int deviceId, LocalUsersInfo localUsersInfo)
    {
        _windowsAgentController.SetLocalUsersInfo(deviceId, localUsersInfo);
    }

    /// <summary>
    /// Local user and group removal need the Delete access level, as does
    /// DeleteUserFromGroupCommand further down.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Delete)]
    public void DeleteLocalUserCommand(Guid localUserId)
    {
        _windowsAgentController.DeleteLocalUserCommand(localUserId);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Delete)]
    public void DeleteLocalGroupCommand(Guid groupId)
    {
        _windowsAgentController.DeleteLocalGroupCommand(groupId);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Write)]
    public void UpdateLocalUserCommand(DeviceLocalUserToUpdate deviceLocalUserToUpdate)
    {
        _windowsAgentController.UpdateLocalUserCommand(deviceLocalUserToUpdate);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Write)]
    public void UpdateLocalGroupCommand(DeviceLocalGroup deviceLocalGroup)
    {
        _windowsAgentController.UpdateLocalGroupCommand(deviceLocalGroup);
    }

    /// <summary>
    /// The new password is received as a plain string parameter and passed straight on.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Write)]
    public void ResetPasswordLocalUserCommand(Guid localUserId, string newPassword)
    {
        _windowsAgentController.ResetPasswordLocalUserCommand(localUserId, newPassword);
    }

    /// <summary>
    /// Takes the device id as well as both Guids. DeleteUserFromGroupCommand below mirrors it with
    /// Delete access.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Write)]
    public void AddUserToLocalGroupCommand([DeviceId]int deviceId, Guid groupId, Guid userId)
    {
        _windowsAgentController.AddUserToLocalGroupCommand(deviceId, groupId, userId);
    }

    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Delete)]
    public void DeleteUserFromGroupCommand(
        [DeviceId]int deviceId, Guid groupId, Guid userId)
    {
        _windowsAgentController.DeleteUserFromGroupCommand(deviceId, groupId, userId);
    }

    /// <summary>
    /// Needs Write access even though it returns data: the report comes back as a raw byte array.
    /// itemId uses OrgItemId without AllowZero.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Write)]
    public byte[] GenerateDevicesLocalUsersReportExcel([OrgItemId]int itemId)
    {
        return _windowsAgentController.GenerateDevicesLocalUsersReportExcel(itemId);
    }

    /// <summary>
    /// Limited to the IsManagedService account context like GetGeoLocationApiKey. It returns
    /// nothing, and emailToNotify is forwarded unchanged.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Write, AccountTypes = PeerPermContext.IsManagedService)]
    public void GenerateAllDevicesLocalUsersReportAndSendEmail(string emailToNotify)
    {
        _windowsAgentController.GenerateAllDevicesLocalUsersReportAndSendEmail(emailToNotify);
    }

    /// <summary>
    /// Returns whatever HeartbeatCommandFlag value the inner controller reports for the device.
    /// </summary>
    [HttpPost]
    [Access((int)PeerPerm.License, RoleAccessType.Read)]
    [AiExposed]
    public HeartbeatCommandFlag GetHeartbeatCommandFlag(
        [DeviceId] int deviceId)
    {
        return _windowsAgentController.GetHeartbeatCommandFlag(deviceId);
    }
}
