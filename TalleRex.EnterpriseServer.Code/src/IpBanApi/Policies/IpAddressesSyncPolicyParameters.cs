/*
 * Reads the current user's IP address sync policy once at construction and exposes each stored
 * string as a typed property. Booleans default to false and DaysToExpire defaults to 1 when
 * parsing fails. Values are parsed again on every property access, but the settings snapshot
 * itself is not reloaded.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.IpBanApi.Policies
{
    public class IpAddressesSyncPolicyParameters
    {
        private readonly UserSettings _userSettings;

        public IpAddressesSyncPolicyParameters(int userId, IUserController userController)
        {
            // Only the sync-policy group of settings is fetched. Every property below indexes into
            // this one snapshot.
            _userSettings = userController.GetUserSettings(userId, UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY);
        }

        public bool SyncAllocated => Common.EsCodeCommonUtils.ParseBool(
            _userSettings[UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY_ALOOCATEDIP], false);

        public bool SyncUnallocated => Common.EsCodeCommonUtils.ParseBool(
            _userSettings[UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY_UNALLOCATEDIP], false);

        public string IpBanServerAddress => _userSettings[UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_SERVER_ADDRESS];

        public string IpBanUserName => _userSettings[UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_USERNAME];

        public string IpBanPassword => _userSettings[UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_PASSWORD];

        public bool IpBanEnabled => Common.EsCodeCommonUtils.ParseBool(
            _userSettings[UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY_ENABLED], false);

        public bool SendNewDeviceIpAddressesToIpBanRealtime => Common.EsCodeCommonUtils.ParseBool(
            _userSettings[UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY_NEW_DEVICER_REALTIME], false);

        /// <summary>
        /// Used only when IpAddressExpirationEnabled is true. Otherwise callers send 0 instead.
        /// </summary>
        public int DaysToExpire => Common.EsCodeCommonUtils.ParseInt(
            _userSettings[UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY_DAYS_TO_EXPIRE] , 1);

        public bool IpAddressExpirationEnabled => Common.EsCodeCommonUtils.ParseBool(
            _userSettings[UserSettings.TALLEREX_IPADDRESSES_SYNC_POLICY_ADDRESS_EXPIRATION_ENABLED], false);

        /// <summary>
        /// True only when IpBan is enabled and at least one of the allocated or unallocated sync
        /// options is on.
        /// </summary>
        public bool SyncAny => IpBanEnabled && (SyncAllocated || SyncUnallocated);
    }
}
