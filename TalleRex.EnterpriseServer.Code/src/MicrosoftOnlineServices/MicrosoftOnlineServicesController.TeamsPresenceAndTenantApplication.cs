/*
 * Wraps Microsoft Online Services proxy calls for one organization item. It covers AD-to-Entra
 * user attribute change messages, the Teams presence app (create, validate, read, rotate secret,
 * delete passwords), Teams voice setup (PSTN gateway, usage, voice route, routing policy), and the
 * tenant application's credentials and roles. Each public method gets a proxy and the O365
 * settings from _microsoftOnlineServiceUtils by item id, requires a tenant id, and formats it as a
 * hyphenated GUID string before calling the proxy. Most methods run inside a _taskManager task
 * session that logs success and errors; GetTeamsPresenceApp, the voice policy snapshot and
 * CheckApplicationExistence open one only on failure. AdjustTenantApplication chains the proxy,
 * the password store and the organization settings in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;
using ADPhoneFormatUtils = TalleRex.EnterpriseServer.Base.Common.ADPhoneFormatUtils;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    /// <summary>
    /// Build human-readable change messages comparing AD source user with Entra (AAD) cloud user.
    /// </summary>
    private static List<string> GetAttributesChangeMessages(OrganizationUser adUser, OrganizationUser aadUser)
    {
        // One message is added per attribute that differs, in the order of the calls below. The
        // cloud user's UPN names the user in every message.
        var result = new List<string>();
        var userPrincipalName = aadUser.UserPrincipalName;
        // The phone and Extension1 are combined on each side before comparing, so a change to
        // either the number or the extension shows up as a single BusinessPhone difference. The
        // exact combined form comes from ADPhoneFormatUtils.
        var adBusinessPhone = ADPhoneFormatUtils.BuildPhoneWithExtension(adUser.BusinessPhone, adUser.Extension1);
        var aadBusinessPhone = ADPhoneFormatUtils.BuildPhoneWithExtension(aadUser.BusinessPhone, aadUser.Extension1);

        GetAttributeChangeMessage(result, adUser.DisplayName, aadUser.DisplayName, userPrincipalName, nameof(adUser.DisplayName));
        GetAttributeChangeMessage(result, adUser.FirstName, aadUser.FirstName, userPrincipalName, nameof(adUser.FirstName));
        GetAttributeChangeMessage(result, adUser.LastName, aadUser.LastName, userPrincipalName, nameof(adUser.LastName));
        GetAttributeChangeMessage(result, adUser.Address, aadUser.Address, userPrincipalName, nameof(adUser.Address));
        GetAttributeChangeMessage(result, adUser.Office, aadUser.Office, userPrincipalName, nameof(adUser.Office));
        GetAttributeChangeMessage(result, adUser.City, aadUser.City, userPrincipalName, nameof(adUser.City));
        GetAttributeChangeMessage(result, adUser.State, aadUser.State, userPrincipalName, nameof(adUser.State));
        GetAttributeChangeMessage(result, adUser.Zip, aadUser.Zip, userPrincipalName, nameof(adUser.Zip));
        GetAttributeChangeMessage(result, adUser.Country, aadUser.Country, userPrincipalName, nameof(adUser.Country));
        GetAttributeChangeMessage(result, adUser.JobTitle, aadUser.JobTitle, userPrincipalName, nameof(adUser.JobTitle));
        GetAttributeChangeMessage(result, adUser.Department, aadUser.Department, userPrincipalName, nameof(adUser.Department));
        GetAttributeChangeMessage(result, adBusinessPhone, aadBusinessPhone, userPrincipalName, nameof(adUser.BusinessPhone));
        GetAttributeChangeMessage(result, adUser.Fax, aadUser.Fax, userPrincipalName, nameof(adUser.Fax));
        GetAttributeChangeMessage(result, adUser.MobilePhone, aadUser.MobilePhone, userPrincipalName, nameof(adUser.MobilePhone));
        // The manager is compared by UPN only. A missing manager yields null, which the comparison
        // treats as an empty string, so a manager missing on both sides counts as equal.
        GetAttributeChangeMessage(result, adUser.Manager?.UserPrincipalName, aadUser.Manager?.UserPrincipalName, userPrincipalName, nameof(adUser.Manager));
        // Disabled is compared through its string form, so it passes through the same
        // null-or-empty and ordinal rules as the text attributes.
        GetAttributeChangeMessage(result, adUser.Disabled.ToString(), aadUser.Disabled.ToString(), userPrincipalName, nameof(adUser.Disabled));

        return result;
    }

    private static void GetAttributeChangeMessage(ICollection<string> result, string adUserAttribute, string aadUserAttribute, string userUserPrincipalName, string attributeName)
    {
        // Null and empty count as equal, so null versus "" adds nothing. The comparison is ordinal
        // and case-sensitive, so "Sales" versus "sales" is reported. The message runs from the
        // cloud value to the AD value. For example, AD City "Berlin" and cloud City "Bonn" give
        // "City changed from 'Bonn' to 'Berlin'". A null value prints as ''.
        if ((adUserAttribute ?? "") != (aadUserAttribute ?? ""))
            result.Add($"AAD User '{userUserPrincipalName}' {attributeName} changed from '{aadUserAttribute}' to '{adUserAttribute}'");
    }

    public TeamsPresenceAppInfo CreateTeamsPresenceApp(int orgItemId, string displayName)
    {
        // The task session groups the Write and WriteError lines below and is disposed on exit,
        // including when the catch rethrows.
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "CREATE_TEAMS_PRESENCE_APP"))
        {
            try
            {
                var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);

                // Without a tenant id there is nothing to address. The throw lands in the catch
                // below, which logs it and rethrows.
                if (settings.TenantId == null)
                    throw new InvalidOperationException(
                        $"Organization {orgItemId} has no Microsoft 365 tenant configured. " +
                        "Configure Microsoft Online Services on this organization before linking a Teams app.");

                // The "D" format gives 32 hex digits in hyphenated 8-4-4-4-12 groups without
                // braces. Every method here passes the tenant id to the proxy in this form.
                var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
                // A null or empty display name falls back to a fixed default name.
                var resolvedDisplayName = displayName.IsNullOrEmpty() ? "RenvedorPBX" : displayName;

                var result = microsoftOnlineServices.CreateTeamsPresenceApp(tenantId, resolvedDisplayName);

                // The result may be null. The null-conditionals keep this log line from throwing
                // and leave those values empty.
                _taskManager.Write($"CreateTeamsPresenceApp. TenantId={tenantId}, AppId={result?.ApplicationClientId}, Compliant={result?.IsCompliant}");
                // Provider diagnostics go into the same task log, after the summary line.
                DumpTeamsPresenceAppDiagnostics(result);
                return result;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "CreateTeamsPresenceApp error.");
                // A bare throw keeps the original stack, so callers see the proxy's or the tenant
                // check's exception unchanged.
                throw;
            }
        }
    }

    public TeamsPresenceAppInfo ValidateTeamsPresenceApp(int orgItemId, string clientId, string clientSecret)
    {
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "VALIDATE_TEAMS_PRESENCE_APP"))
        {
            try
            {
                var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);

                if (settings.TenantId == null)
                    throw new InvalidOperationException(
                        $"Organization {orgItemId} has no Microsoft 365 tenant configured. " +
                        "Configure Microsoft Online Services on this organization before linking a Teams app.");

                var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

                // The credentials go straight to the proxy. The log line below records only the
                // client id and the compliance flag.
                var result = microsoftOnlineServices.ValidateTeamsPresenceApp(tenantId, clientId, clientSecret);

                _taskManager.Write($"ValidateTeamsPresenceApp. TenantId={tenantId}, AppId={clientId}, Compliant={result?.IsCompliant}");
                DumpTeamsPresenceAppDiagnostics(result);
                return result;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "ValidateTeamsPresenceApp error.");
                throw;
            }
        }
    }

    public TeamsPresenceAppInfo GetTeamsPresenceApp(int orgItemId, string clientId)
    {
        try
        {
            // No task session is opened here, so a successful read writes nothing.
            var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);

            // Deliberately does NOT open a task session on success, so routine reads leave no trace rows.
            // Failures are still logged (WriteError) inside a task session.
            if (settings.TenantId == null || clientId.IsNullOrEmpty())
                return null;

            // This line is reached only when both the tenant and the client id are present.
            // Otherwise null is returned above, so callers must handle null as "nothing to read".
            var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
            return microsoftOnlineServices.GetTeamsPresenceApp(tenantId, clientId);
        }
        catch (Exception exception)
        {
            // The session exists only to hold this error record. It is disposed before the
            // exception is rethrown.
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_TEAMS_PRESENCE_APP"))
                _taskManager.WriteError(exception, "GetTeamsPresenceApp error.");
            throw;
        }
    }

    public TeamsPresenceAppInfo RotateTeamsPresenceAppSecret(int orgItemId, string clientId)
    {
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "ROTATE_TEAMS_PRESENCE_APP_SECRET"))
        {
            try
            {
                var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);

                if (settings.TenantId == null)
                    throw new InvalidOperationException(
                        $"Organization {orgItemId} has no Microsoft 365 tenant configured.");

                var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

                // The result carries the prior key ids and the new secret's expiry. The log
                // records the prior-key count (0 when the list or the result is null) and the
                // expiry in round-trip "o" format.
                var result = microsoftOnlineServices.RotateTeamsPresenceAppSecret(tenantId, clientId);

                _taskManager.Write(
                    $"RotateTeamsPresenceAppSecret. TenantId={tenantId}, AppId={clientId}, " +
                    $"PriorKeyIds={result?.PriorKeyIds?.Count ?? 0}, " +
                    $"NewExpires={result?.SecretExpirationUtc?.ToString("o")}");
                DumpTeamsPresenceAppDiagnostics(result);
                return result;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "RotateTeamsPresenceAppSecret error.");
                throw;
            }
        }
    }

    public void DeleteTeamsPresenceAppPasswords(int orgItemId, string clientId, string[] keyIds)
    {
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "DELETE_TEAMS_PRESENCE_APP_PASSWORDS"))
        {
            try
            {
                var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);

                if (settings.TenantId == null)
                    throw new InvalidOperationException(
                        $"Organization {orgItemId} has no Microsoft 365 tenant configured.");

                var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

                // A null keyIds becomes an empty array, so the proxy always receives an array. The
                // log count below also reports 0 in that case.
                microsoftOnlineServices.DeleteTeamsPresenceAppPasswords(tenantId, clientId, keyIds ?? Array.Empty<string>());

                _taskManager.Write($"DeleteTeamsPresenceAppPasswords. TenantId={tenantId}, AppId={clientId}, KeyIds={keyIds?.Length ?? 0}");
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "DeleteTeamsPresenceAppPasswords error.");
                throw;
            }
        }
    }

    private void DumpTeamsPresenceAppDiagnostics(TeamsPresenceAppInfo result)
    {
        // Nothing is written when the result or its diagnostics list is null.
        if (result?.Diagnostics == null) return;
        // Each diagnostic line becomes its own log entry, in list order.
        foreach (var line in result.Diagnostics)
            _taskManager.Write(line);
    }

    public Providers.Base.MicrosoftOnlineServices.Teams.TeamsTenantVoicePolicySnapshot GetTeamsTenantVoicePolicySnapshot(int orgItemId)
    {
        try
        {
            // Neither a missing tenant nor a failure throws to the caller. Both return a snapshot
            // with Reachable false and an ErrorMessage, so callers check Reachable instead of
            // catching.
            var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);
            if (settings.TenantId == null)
                return new Providers.Base.MicrosoftOnlineServices.Teams.TeamsTenantVoicePolicySnapshot
                {
                    Reachable = false,
                    ErrorMessage = $"Organisation {orgItemId} has no Microsoft 365 tenant configured."
                };
            var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
            return proxy.GetTeamsTenantVoicePolicySnapshot(tenantId);
        }
        catch (Exception exception)
        {
            // The error is logged in its own short session and then turned into an unreachable
            // snapshot that carries the exception message.
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_TEAMS_VOICE_POLICY_SNAPSHOT"))
                _taskManager.WriteError(exception, "GetTeamsTenantVoicePolicySnapshot error.");
            return new Providers.Base.MicrosoftOnlineServices.Teams.TeamsTenantVoicePolicySnapshot
            {
                Reachable = false,
                ErrorMessage = exception.Message
            };
        }
    }

    public Providers.Base.MicrosoftOnlineServices.Teams.TeamsPstnGatewayInfo CreateTeamsPstnGateway(int orgItemId, string sbcDomain)
    {
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "CREATE_TEAMS_PSTN_GATEWAY"))
        {
            try
            {
                // ResolveTenantOrThrow is called inside the try, so a missing tenant is logged in
                // this session before it is rethrown.
                var (proxy, tenantId) = ResolveTenantOrThrow(orgItemId);
                var result = proxy.CreateTeamsPstnGateway(tenantId, sbcDomain);
                _taskManager.Write($"CreateTeamsPstnGateway. TenantId={tenantId}, Identity={sbcDomain}");
                return result;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "CreateTeamsPstnGateway error.");
                throw;
            }
        }
    }

    public void EnsureTeamsPstnUsageUnrestricted(int orgItemId)
    {
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "ENSURE_TEAMS_PSTN_USAGE_UNRESTRICTED"))
        {
            try
            {
                var (proxy, tenantId) = ResolveTenantOrThrow(orgItemId);
                // Nothing is returned. Success is marked only by the log line after the proxy call
                // completes.
                proxy.EnsureTeamsPstnUsageUnrestricted(tenantId);
                _taskManager.Write($"EnsureTeamsPstnUsageUnrestricted. TenantId={tenantId}");
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "EnsureTeamsPstnUsageUnrestricted error.");
                throw;
            }
        }
    }

    public Providers.Base.MicrosoftOnlineServices.Teams.TeamsOnlineVoiceRouteInfo CreateTeamsVoiceRoute(int orgItemId, string identity, string sbcDomain, int minDigits)
    {
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "CREATE_TEAMS_VOICE_ROUTE"))
        {
            try
            {
                var (proxy, tenantId) = ResolveTenantOrThrow(orgItemId);
                // minDigits is passed to the proxy unchanged; this method applies no range check.
                var result = proxy.CreateTeamsVoiceRoute(tenantId, identity, sbcDomain, minDigits);
                _taskManager.Write($"CreateTeamsVoiceRoute. TenantId={tenantId}, Identity={identity}, Gateway={sbcDomain}");
                return result;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "CreateTeamsVoiceRoute error.");
                throw;
            }
        }
    }

    public Providers.Base.MicrosoftOnlineServices.Teams.TeamsOnlineVoiceRoutingPolicyInfo CreateTeamsVoiceRoutingPolicy(int orgItemId, string identity)
    {
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "CREATE_TEAMS_VOICE_ROUTING_POLICY"))
        {
            try
            {
                var (proxy, tenantId) = ResolveTenantOrThrow(orgItemId);
                var result = proxy.CreateTeamsVoiceRoutingPolicy(tenantId, identity);
                _taskManager.Write($"CreateTeamsVoiceRoutingPolicy. TenantId={tenantId}, Identity={identity}");
                return result;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "CreateTeamsVoiceRoutingPolicy error.");
                throw;
            }
        }
    }

    /// <summary>
    /// The four voice methods share this helper. It returns the proxy together with the tenant id
    /// in the same "D" form used elsewhere. It throws InvalidOperationException when no tenant is
    /// set, so callers must call it inside their try for the error to be logged.
    /// </summary>
    private (MicrosoftOnlineServicesProxy Proxy, string TenantId) ResolveTenantOrThrow(int orgItemId)
    {
        var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);
        if (settings.TenantId == null)
            throw new InvalidOperationException(
                $"Organisation {orgItemId} has no Microsoft 365 tenant configured. " +
                "Configure Microsoft Online Services on this organisation first.");
        var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
        return (proxy, tenantId);
    }

    public ResultObject RegenerateO365ApiClientCredential(int itemId)
    {
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "REGENERATE_O365_API_CLIENT_CREDENTIAL"))
        {
            ResultObject res = new ResultObject() { IsSuccess = true };

            try
            {
                // The initial res is replaced by AdjustTenantApplication's result. A null refresh
                // token makes it use the application's own credentials for both the
                // create-or-update and the role assignment.
                res = AdjustTenantApplication(itemId, null);
                var assignResult = AssignAzureSubscriptionRoles(itemId);
                // Only the info messages from the subscription role assignment are merged into
                // res; its other contents are not copied.
                res.InfoMessages.AddRange(assignResult.InfoMessages);
            }
            catch (Exception ex)
            {
                // The error is recorded on res, but the exception is rethrown, so callers get the
                // exception rather than res.
                res.AddError("MICROSOFT_ONLINE_SERVICES_REGENERATE_O365_API_CLIENT_CREDENTIAL",
                    ex);
                _taskManager.WriteError(ex);
                throw;
            }
            return res;
        }

    }

    public ResultObject UpdateO365ApiClientCredential(int itemId)
    {
        using (var sample = _taskManager.StartTask(MicrosoftOnlineServices, "UPDATE_O365_API_CLIENT_CREDENTIAL"))
        {
            var res = new ResultObject { IsSuccess = true };

            try
            {
                // This step runs before subscription roles are assigned, matching the order in
                // RegenerateO365ApiClientCredential.
                res = AdjustTenantApplicationWithUsingAppCredentials(itemId);
                var assignResult = AssignAzureSubscriptionRoles(itemId);
                res.InfoMessages.AddRange(assignResult.InfoMessages);
            }
            catch (Exception ex)
            {
                // Errors are not rethrown here: res carries the error and is returned. If the
                // first step threw, res is still the initial object. If the role assignment threw,
                // res is the first step's result.
                res.AddError("MICROSOFT_ONLINE_SERVICES_REGENERATE_O365_API_CLIENT_CREDENTIAL", ex);
                _taskManager.WriteError(ex);
            }
            return res;
        }
    }

    /// <summary>
    /// Probe whether the Exchange Online Entra service principal has been provisioned for this
    /// org's tenant. Returns true when the service principal is resolved; false when there is no
    /// tenant or application configured, when none is found, or when the probe throws.
    /// </summary>
    public bool IsExchangeOnlineServiceAvailable(int itemId)
    {
        try
        {
            // Any exception, including one from resolving the proxy, is logged and mapped to
            // false. A false result therefore does not tell a missing principal apart from a
            // failed probe.
            var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
            if (settings.TenantId == null)
                return false;

            var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
            var appId = settings.TenantApplicationClientId;
            if (appId.IsNullOrEmpty())
                return false;

            // True only when the proxy resolves the principal for this tenant and client id.
            return proxy.IsExchangeOnlinePrincipalExists(tenantId, appId);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"IsExchangeOnlineServiceAvailable probe failed. ItemId={itemId}");
            return false;
        }
    }

    public bool CheckApplicationExistence(int itemId)
    {
        try
        {
            var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            // Both the tenant and the client id must be present before the proxy is called;
            // otherwise the answer is false without any remote call.
            if (settings.TenantId == null || string.IsNullOrEmpty(settings.TenantApplicationClientId))
                return false;

            var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
            // Only the AppId is filled in; no secret is sent for this check.
            var credentials = new TenantAppCredentials
            {
                AppId = settings.TenantApplicationClientId
            };

            var existed = proxy.CheckApplicationExists(tenantId, credentials);

            return existed;
        }
        catch (Exception exception)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "CHECK_APP_EXISTENCE"))
                _taskManager.WriteError(exception);
            // Unlike IsExchangeOnlineServiceAvailable, failures here are rethrown after logging.
            throw;
        }
    }

    public ResultObject AdjustTenantApplication(int itemId, string tenantAdminRefreshToken)
    {
        using (_taskManager.StartTask(MicrosoftOnlineServices, "CREATE_OR_UPDATE_TENANT_APP"))
        {
            var resultObject = new ResultObject { IsSuccess = true };

            try
            {
                    // When no tenant is set, the success object is returned and no step below
                    // runs.
                    var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
                    if (!settings.TenantId.HasValue)
                        return resultObject;

                    // The current secret is read from the password store, keyed by the item and
                    // the stored client id. That id may be empty before the application has been
                    // created.
                    var secret = _passwordsController.Value.GetApplicationSecret(itemId, settings.TenantApplicationClientId);
                    var credentials = new TenantAppCredentials
                    {
                        AppId = settings.TenantApplicationClientId,
                        AppSecret = secret
                    };

                    var tenantId = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
                    var redirectUris = GetWebRedirectUris();
                    TenantAppCredentials appCredentials;
                    try
                    {
                        // Without an admin refresh token, the application is created or updated
                        // with its own credentials. With a token, the call acts on behalf of the
                        // tenant admin.
                        appCredentials = string.IsNullOrEmpty(tenantAdminRefreshToken)
                            ? proxy.CreateOrUpdateApplication(tenantId, credentials, redirectUris)
                            : proxy.CreateOrUpdateApplicationByAdminCredentials(tenantId, credentials, tenantAdminRefreshToken, redirectUris);
                    }
                    catch (Exception cex)
                    {
                        // With no stored client id there is nothing to update by, so the error is
                        // logged and rethrown. Otherwise one fallback update with the stored
                        // credentials is tried; if that also throws, the outer catch handles it.
                        if (string.IsNullOrEmpty(settings.TenantApplicationClientId))
                        {
                            _taskManager.WriteError(cex, $"CreateOrUpdateApplication error. ItemId={itemId}");
                            throw;
                        }
                        appCredentials = proxy.UpdateApplicationByTenantAppCredentials(tenantId, credentials, redirectUris);
                    }
                    _taskManager.Write($"CreateOrUpdateApplication. TenantId={tenantId}");

                    // The secret is saved only when the proxy returned a different one, keyed by
                    // the returned AppId. This keeps the store in step with the application before
                    // the client id is persisted.
                    if (appCredentials.AppSecret != secret)
                        _passwordsController.Value.SaveApplicationSecret(itemId, appCredentials.AppId, appCredentials.AppSecret);

                    // The client id is persisted only when the returned id is non-empty and
                    // differs ignoring case. For example, a stored empty id plus a returned id
                    // gets saved, while stored "ABC" versus returned "abc" does not.
                    if (!appCredentials.AppId.EqualsCI(settings.TenantApplicationClientId) &&
                        !string.IsNullOrEmpty(appCredentials.AppId))
                    {
                        settings.TenantApplicationClientId = appCredentials.AppId;
                        _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);

                        // Add a delay to ensure Microsoft Graph has propagated the app ID
                        global::System.Threading.Thread.Sleep(EntraAccessGroupAddDelayMs);
                    }

                    // The proxy is obtained again after any settings update above, so role
                    // assignment runs with the current settings.
                    proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out _, itemId);
                    // The same token choice as the creation step decides whether roles are
                    // assigned as the application or on behalf of the tenant admin.
                    if (string.IsNullOrEmpty(tenantAdminRefreshToken))
                        proxy.AssignRolesForTenantApplication(settings.TenantId!.Value);
                    else
                        proxy.AssignRolesForTenantApplicationOnBehalfOfTenantAdmin(settings.TenantId!.Value, tenantAdminRefreshToken);

                    _taskManager.Write($"AssignRolesForTenantApplication. TenantId={settings.TenantId.Value}");
            }
            catch (Exception e)
            {
                // The error is added to resultObject and logged, then rethrown, so callers receive
                // the exception.
                var result = $"AdjustApplications error. ItemId = {itemId}. ";
                resultObject.AddError(result, e);
                _taskManager.WriteError(e, result);
                throw;
            }

            return resultObject;
        }
    }

    public void AssignRolesForTenantApplication(int itemId)
    {
        using (_taskManager.StartTask(MicrosoftOnlineServices, "APP_ASSIGN_ROLES"))
        {
            // Only the role assignment sits in the try below. An exception from resolving the
            // proxy passes up without this method's error message.
            var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            // When the tenant or the client id is missing, the method returns silently and assigns
            // no roles.
            if (settings.TenantId != null &&
                !string.IsNullOrEmpty(settings.TenantApplicationClientId))
            {
                try
                {
                    var tenantId = settings.TenantId.Value;
                    // This overload passes the tenant id as a Guid rather than the formatted
                    // string used by the calls above.
                    proxy.AssignRolesForTenantApplication(tenantId);
                    _taskManager.Write($"AssignRolesForTenantApplication. TenantId={tenantId}");
                }
                catch (Exception exception)
                {
                    _taskManager.WriteError(exception, "AssignRolesForTenantApplication error.");
                    throw;
                }
            }
        }
    }

    public void AssignRolesForTenantApplication(int itemId, string tenantAdminRefreshToken)
    {
        using (_taskManager.StartTask(MicrosoftOnlineServices, "APP_ASSIGN_ROLES"))
        {
            var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

            if (settings.TenantId != null &&
                !string.IsNullOrEmpty(settings.TenantApplicationClientId))
            {
                try
                {
                    var tenantId = settings.TenantId.Value;
                    // This overload acts on behalf of the tenant admin with the given refresh
                    // token. The token is not checked for null or empty here.
                    proxy.AssignRolesForTenantApplicationOnBehalfOfTenantAdmin(tenantId, tenantAdminRefreshToken);
                    _taskManager.Write($"AssignRolesForTenantApplication. TenantId={tenantId}");
                }
                catch (Exception exception)
                {
                    _taskManager.WriteError(exception, "AssignRolesForTenantApplication error.");
                    throw;
                }
            }
        }
    }
}
