/*
 * Stores and checks the credentials for OAuth-based SMTP sending: an app client secret and a
 * per-account refresh token, both kept through the passwords controller. The settings set named
 * SmtpSettings supplies the tenant id, client id and account name that every operation reads.
 * CompleteAuthorization exchanges an authorization code for a refresh token inside a tracked task
 * and saves it under the id built by GetSmtpAccountId. CheckRefreshToken trades that stored token
 * for an access token to confirm it still works. When the store rejects a save, the client secret
 * is written into the settings set instead; GetAppClientSecret reads that copy first, and a later
 * successful SaveAppClientSecret clears it.
 */
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Base.Extensions;

namespace TalleRex.EnterpriseServer.Code.System;

public class SmtpSettingsController : ISmtpSettingsController
{
    private readonly IPasswordsController _passwordsController;
    private readonly ITaskManager _taskManager;
    private readonly ISystemController _systemController;
    private readonly IHttpClientFactory _httpClientFactory;
    private const string SmtpSettingsName = "SmtpSettings";
    private const string SmtpOAuthScope = "email openid offline_access https://outlook.office.com/.default";

    public SmtpSettingsController(IPasswordsController passwordsController,
        ITaskManager taskManager, ISystemController systemController, IHttpClientFactory httpClientFactory)
    {
        _passwordsController = passwordsController;
        _taskManager = taskManager;
        _systemController = systemController;
        _httpClientFactory = httpClientFactory;
    }

    public string GetRefreshToken()
    {
        return GetRefreshToken(null);
    }

    /// <summary>
    /// Any failure, such as a settings read or a store lookup that throws, becomes null, so callers
    /// treat an unreadable token the same as no token. Passing settings that are already loaded
    /// avoids reading them a second time.
    /// </summary>
    private string GetRefreshToken(SystemSettings smtpSettings)
    {
        try
        {
            smtpSettings ??= _systemController.GetSystemSettings(SmtpSettingsName);
            var accountName = GetSmtpAccountId(smtpSettings[SystemSettings.SmtpRefreshTokenAccountName]);
            return _passwordsController.GetApplicationSecret(0, accountName);
        }
        catch
        {
            //if any error occurres return null
            return null;
        }
    }

    public SystemSettings GetSmtpSettings()
    {
        return _systemController.GetSystemSettings(SmtpSettingsName);
    }

    public void SaveRefreshToken(string accountName, string refreshToken)
    {
        var accountId = GetSmtpAccountId(accountName);
        _passwordsController.SaveApplicationSecret(0, accountId, refreshToken);
    }

    public async Task<bool> CompleteAuthorization(string authorizationCode, string redirectUri)
    {
        var smtpSettings = _systemController.GetSystemSettings(SmtpSettingsName);
        var clientId = smtpSettings[SystemSettings.SmtpAppTenantId];
        var appId = smtpSettings[SystemSettings.SmtpAppClientId];
        var accountName = smtpSettings[SystemSettings.SmtpRefreshTokenAccountName];
        var clientSecret = GetAppClientSecret(smtpSettings);

        // Returns false without contacting the token endpoint when the code, any needed setting or
        // the client secret is empty. The tenant id setting is passed as clientId and the client
        // id setting as appId.
        if (authorizationCode.IsNullOrEmpty() || clientId.IsNullOrEmpty() || appId.IsNullOrEmpty() ||
            accountName.IsNullOrEmpty() || clientSecret.IsNullOrEmpty())
        {
            return false;
        }

        // The task scope is disposed on every exit, including the early false return when no
        // refresh token comes back.
        using var task = _taskManager.StartTask("SYSTEM", "COMPLETE_SMTP_AUTHORIZATION");
        try
        {
            var refreshToken = await new OAuth2Utils(_httpClientFactory).GetRefreshTokenFromAuthorizationCode(clientId, appId, clientSecret,
                authorizationCode, redirectUri, SmtpOAuthScope);

            if (refreshToken.IsNullOrEmpty())
            {
                return false;
            }

            SaveRefreshToken(accountName, refreshToken);
            return true;
        }
        catch (Exception e)
        {
            // The error is logged to the task and rethrown, so callers see the exchange failure
            // rather than a false result.
            _taskManager.WriteError(e, "Failed to complete the SMTP OAuth authorization");
            throw;
        }
    }

    public async Task<bool> CheckRefreshToken()
    {
        var smtpSettings = _systemController.GetSystemSettings(SmtpSettingsName);
        var clientSecret = GetAppClientSecret(smtpSettings);
        var refreshToken = GetRefreshToken(smtpSettings);

        // With no stored token there is nothing to verify, so the check reports success. A lookup
        // that failed also ends up here, because GetRefreshToken returns null on error.
        if (refreshToken.IsNullOrEmpty())
        {
            return true;
        }

        try
        {
            var oAuth2 = new OAuth2Utils(_httpClientFactory);
            // An empty string goes in the second position. The token counts as valid only when a
            // non-empty access token comes back, and any exception reports false.
            var accessToken = await oAuth2.GetAccessTokenFromRefreshToken(smtpSettings[SystemSettings.SmtpAppTenantId], string.Empty,
                smtpSettings[SystemSettings.SmtpAppClientId], clientSecret, refreshToken);
            return !accessToken.IsNullOrEmpty();
        }
        catch
        {
            return false;
        }
    }

    public void SaveAppClientSecret(string secret, string clientId)
    {
        _taskManager.RunActionInsideTask("SYSTEM", "SaveAppClientSecret", () =>
        {
            try
            {
                _passwordsController.SaveApplicationSecret(0, clientId, secret);

                // A fallback copy left in settings by an earlier rejected save would be read before
                // the store, so it is removed. Saving rewrites the whole settings set, so it is
                // left while another value cannot be read.
                var storedSettings = _systemController.GetSystemSettings(SmtpSettingsName);
                if (!string.IsNullOrEmpty(storedSettings[SystemSettings.SmtpAppClientSecret]) && !storedSettings.UnreadableKeys.Any())
                {
                    storedSettings[SystemSettings.SmtpAppClientSecret] = string.Empty;
                    _systemController.SetSystemSettings(SmtpSettingsName, storedSettings);
                }
            }
            catch (Exception)
            {
                // Any failure in the try block ends up here, including one while clearing an
                // earlier fallback copy, and the secret is then written into the settings set
                // instead.
                _taskManager.WriteWarning("SaveAppClientSecret: Failed to save to Azure Key Vault, saving to database instead");
                var smtpSettings = _systemController.GetSystemSettings(SmtpSettingsName);
                // An unreadable client secret is tolerated because it is about to be overwritten.
                // Any other unreadable key would be rewritten when the whole set is saved, so the
                // save is refused.
                if (smtpSettings.UnreadableKeys.Any(key => !string.Equals(key, SystemSettings.SmtpAppClientSecret, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new InvalidOperationException("A stored SMTP credential cannot be decrypted, so the settings were not changed. Check the SQL encryption key.");
                }
                smtpSettings[SystemSettings.SmtpAppClientSecret] = secret;
                _systemController.SetSystemSettings(SmtpSettingsName, smtpSettings);
            }
        }, false);
    }

    public string GetAppClientSecret()
    {
        return GetAppClientSecret(null);
    }
    
    public string GetAppClientSecret(SystemSettings smtpSettings)
    {
        smtpSettings ??= _systemController.GetSystemSettings(SmtpSettingsName);
        var clientId = smtpSettings[SystemSettings.SmtpAppClientId];
        var settingsValue = smtpSettings[SystemSettings.SmtpAppClientSecret];
        // A secret held in settings takes precedence over the one in the secret store. It is the
        // fallback copy of a save the store rejected, and SaveAppClientSecret removes it once the
        // store accepts a secret.
        if (!string.IsNullOrEmpty(settingsValue))
        {
            return settingsValue;
        }

        return _passwordsController.GetApplicationSecret(0, clientId);
    }

    /// <summary>
    /// A null name yields just "smtp-", because the null-conditional chain returns null and
    /// concatenation treats that as empty. For example, "mail.box" becomes "smtp-mail-box".
    /// </summary>
    public static string GetSmtpAccountId(string accountName)
    {
        return "smtp-" + accountName
            ?.Replace("@", "-", true, CultureInfo.InvariantCulture)
            .Replace(".", "-", true, CultureInfo.InvariantCulture);
    }
}
