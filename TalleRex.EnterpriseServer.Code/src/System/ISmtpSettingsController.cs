/*
 * Declares the SMTP settings contract. It covers completing an authorization with a code and
 * redirect URI, saving, reading and checking a refresh token, and storing the app client secret
 * with its client id.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.System;

/// <summary>
/// Settings controller interface handling SMTP configuration and application settings.
/// </summary>
public interface ISmtpSettingsController
{
    string GetRefreshToken();
    void SaveRefreshToken(string accountName, string refreshToken);
    Task<bool> CompleteAuthorization(string authorizationCode, string redirectUri);
    Task<bool> CheckRefreshToken();
    void SaveAppClientSecret(string secret, string clientId);
    string GetAppClientSecret();
    string GetAppClientSecret(SystemSettings smtpSettings);
    SystemSettings GetSmtpSettings();
}
