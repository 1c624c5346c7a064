/*
 * Declares storage for helper records keyed by user id and instance Guid. A record is created with
 * an API secret, client IP, session, device and expiration date, and later carries a two-factor
 * code with an attempt counter and an access token. Expired records are removed in bulk by a call
 * that takes no arguments.
 */
using TalleRex.EnterpriseServer.Base.ScreenConnectHelper;
using System;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public interface IScreenConnectHelperDataProvider
    {
        void DeleteExpiredScreenConnectHelpers();
        void AddScreenConnectHelper(int userId, Guid instanceId, string apiSecret, string creationClientIp,
            DateTime creationDate, Guid creationSessionId, int creationDeviceId, DateTime expirationDate);

        ScHelperBase GetScreenConnectHelper(Guid instanceId);
        void UpdateScreenConnectHelperTwoFactorCode(int userId, Guid instanceId, string code, DateTime expirationDate);
        ScHelperTwoFactorCode GetScreenConnectHelperTwoFactorCode(int userId, Guid instanceId);
        void DeleteScreenConnectHelper(int userId, Guid instanceId);
        void IncreaseTwoFactorCodeAttemptsCount(int userId, Guid instanceId);
        void SetAccessToken(int userId, Guid instanceId, string token, DateTime expirationDate);
        /// <summary>
        /// Unlike the other lookups, the token read also takes a date next to the user and instance
        /// keys.
        /// </summary>
        string GetScreenConnectHelperToken(int userId, Guid instanceId, DateTime date);
        int GetDeviceOwnerId(int deviceId);
    }
}
