/*
 * Declares a contract where one method issues an API secret from credentials, client IP and
 * instance, session and device ids, and every other method takes a secret back with the instance
 * id and client IP to resolve a user, send, resend or verify a two-factor code, or return
 * passwords.
 */
using System;
using TalleRex.EnterpriseServer.Base.ScreenConnectHelper;

namespace TalleRex.EnterpriseServer.Code.ScreenConnectHelper
{
    public interface IScreenConnectHelperController
    {
        string GenerateScHelperApiSecret(string userName, string password, string clientIp, Guid instanceId, Guid sessionId, int deviceId);
        int GetUserIdByApiSecret(Guid instanceId, string apiSecret, string clientIp);
        ScHelperTwoFactorCodeSendingResult SendTwoFactorCode(Guid instanceId, string apiSecret, string clientIp);
        ScHelperTwoFactorCodeResendingResult ResendTwoFactorCode(Guid instanceId, string apiSecret, string clientIp);
        ScHelperTwoFactorCodeResult VerifyTwoFactorCode(Guid instanceId, string apiSecret, string clientIp, string code);
        ScHelperPasswordsResult GetPasswords(Guid instanceId, string apiSecret, string clientIp, string token, int deviceId);
        ScHelperPasswordResult GetPassword(Guid instanceId, string apiSecret, string clientIp, string token, int id);
    }
}
