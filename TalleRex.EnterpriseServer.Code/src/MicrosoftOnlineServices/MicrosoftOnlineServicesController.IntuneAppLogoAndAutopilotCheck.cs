using System.Buffers;
using System.Data;
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base;
using TalleRex.Base.Extensions;
using TalleRex.Base.Utilities;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.Licensing;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;
using Domain = Microsoft.Graph.Models.Domain;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        public async Task<byte[]> GetIntuneAppLogo(int intuneAppId)
        {
            using var task = _taskManager.StartTask(MicrosoftOnlineServices, nameof(GetIntuneAppLogo), intuneAppId);

            try
            {
                string connectionString = GetBlobConnectionString();

                // Return null immediately if we can't get the blob connection string
                if (string.IsNullOrEmpty(connectionString))
                {
                    return null;
                }

                await using (EnterpriseServerContext context = _dbContextFactory.Create())
                {
                    var appMetadata = await context.IntuneApps
                        .Where(a => a.Id == intuneAppId)
                        .Select(a => new { a.LogoUrl, a.OrgItemId }).FirstOrDefaultAsync();

                    string logoUrl = appMetadata?.LogoUrl;

                    if (string.IsNullOrEmpty(logoUrl))
                    {
                        return null;
                    }

                    // Ensure user has access: either tenant-level (no org) or correct org
                    if (appMetadata.OrgItemId.HasValue && appMetadata.OrgItemId > 0)
                    {
                        if (!_securityContext.HasAccessToOrganization(appMetadata.OrgItemId.Value))
                        {
                            return null;
                        }
                    }

                    var blobService = new BlobService(connectionString, _taskManager);

                    return blobService.DownloadByExternalPath(logoUrl).Item1;
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return null;
            }
        }

       /// <summary>
/// Exchanges the provided tenant administrator authorization code for a refresh token, resolving the tenant identifier from stored settings when not supplied and reading the partner application credentials of the effective user.
/// </summary>
/// <param name="tenantId">The tenant identifier; if null or empty the method attempts to resolve it from organization O365 settings using <paramref name="itemId"/>.</param>
/// <param name="itemId">The organization item identifier used to look up stored tenant settings when <paramref name="tenantId"/> is not provided.</param>
/// <param name="authorizationCode">The authorization code obtained from the tenant administrator authentication flow.</param>
/// <param name="redirectUri">The redirect URI associated with the authorization code.</param>
/// <returns>The refresh token string if the code is successfully exchanged; `null` if required inputs (authorization code, tenant id, partner credentials) are missing. Throws if the token exchange fails.</returns>
public async Task<string> GetAuthTenantAdminRefreshToken(string tenantId, int itemId, string authorizationCode, string redirectUri)
        {
            if (tenantId.IsNullOrEmpty())
            {
                tenantId = _organizationController.Value.GetOrganizationO365Settings(itemId)?.TenantId?.ToString("D");
            }

            var parameters = new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value, false);

            if (authorizationCode.IsNullOrEmpty() ||
                tenantId.IsNullOrEmpty() ||
                parameters.PartnerApplicationClientId.IsNullOrEmpty() ||
                parameters.PartnerApplicationClientSecret.IsNullOrEmpty())
            {
                return null;
            }
            var task = _taskManager.StartTask(MicrosoftOnlineServices, "GET_TENANT_ADMIN_REFRESH_TOKEN");

            try
            {
                return await new OAuth2Utils(_httpClientFactory)
                    .GetRefreshTokenFromAuthorizationCode(
                        tenantId,
                        parameters.PartnerApplicationClientId,
                        parameters.PartnerApplicationClientSecret,
                        authorizationCode,
                        redirectUri,
                        TenantAdminOAuthScope
                    );
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Failed to exchange the tenant administrator authorization code");
                throw;
            }
            finally
            {
                task?.Dispose();
            }
        }

        /// <summary>
        /// Determines whether a device is registered with Autopilot.
        /// </summary>
        /// <param name="deviceGuid">The device GUID to query for Autopilot registration.</param>
        /// <param name="orgItemId">The organization item id owning the device.</param>
        /// <returns>`true` if the device has an associated Azure AD ID and the organization's Microsoft Graph reports Autopilot registration; `false` otherwise.</returns>
        public async Task<bool> IsDeviceAutopilotRegistered(Guid deviceGuid, int? orgItemId)
        {
            DeviceInfoBase deviceInfo = _windowsAgentController.Value.GetDevice(deviceGuid, false, orgItemId);

            if (deviceInfo == null)
            {
                return false;
            }

            bool isAutopilotRegistered = false;

            await using (EnterpriseServerContext context = _dbContextFactory.Create())
            {
                DeviceInfoEntity deviceInfoEntity = await context.DeviceInfo.FindAsync(deviceInfo.ID);

                if (deviceInfoEntity?.AzureAdId == null)
                {
                    return isAutopilotRegistered;
                }

                MicrosoftOnlineServicesProxy microsoftOnlineServicesProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, deviceInfo.ItemID);

                isAutopilotRegistered = await microsoftOnlineServicesProxy.IsDeviceAutopilotRegisteredAsync(o365Settings, deviceInfoEntity.AzureAdId.Value.ToString());
            }

            return isAutopilotRegistered;
        }
    }
}
