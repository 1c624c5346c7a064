/*
 * Holds the names of memory-cache entries: fixed keys for shared lookups, and builders that add
 * user ids and setting names so that each user's entries stay apart.
 */
namespace TalleRex.EnterpriseServer.Code.Common;

public static class CacheKeys
{
    public const string LUNCH_TYPE_KEY = "LUNCH_SCHEDULE_TYPE_ID";

    public const string CW_POLICY_CACHE_KEY = "CONNECT_WISE_POLICY_SETTINGS";

    public const string WIN_AGENT_SETTINGS_KEYS_LOOKUP = "WinAgentSettingsKeysLookup";

    public static string GetUserInfoKey(string username) => "UserInfoCache_" + username;

    public static string GetUserSettingsKey(int userId, string settingsName) => $"UserSettingsCache_{userId}_{settingsName}";
    /// <summary>
    /// Both ids go into the key, so the same user's settings read under different security contexts
    /// never share an entry; for example, (1, 7, "X") gives UserAzureSettingsCache_1_7_X.
    /// </summary>
    public static string GetUserAzureSettingsKey(int securityContextUserId, int userId, string settingsName) =>
    $"UserAzureSettingsCache_{securityContextUserId}_{userId}_{settingsName}";

    public static string GetUserPimEligibleRolesKey(int userId) => $"UserPimEligibleRolesCache_{userId}";
    public static string GetUserPimEligibleGroupsKey(int userId) => $"UserPimEligibleGroupsCache_{userId}";
}
