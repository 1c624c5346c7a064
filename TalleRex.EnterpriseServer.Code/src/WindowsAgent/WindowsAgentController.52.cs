/*
 * Reads Windows agent device data without change tracking. Two lookups return a compact API-key
 * projection of a non-deleted device, and GetDeviceInfo assembles a full record on one context:
 * the device row, the organization's Exchange accounts keyed by user principal name, the Intune
 * apps, the device's applications for its organization and settings, and its local users linked to
 * account IDs. Each public method creates and disposes its own context, and the synchronous
 * overloads block on the async ones.
 */
namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    using Data.Entity;
    using Data.Entity.Entities;
    using Microsoft.EntityFrameworkCore;
    using TalleRex.EnterpriseServer.Base.WindowsAgent;

    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Blocks on the async lookup and returns null when no device matches.
        /// </summary>
        public DeviceInfoLiteApiKey? GetDeviceInfoLiteWithApiKey(Guid guid, int orgItemId)
            => GetDeviceInfoLiteWithApiKeyAsync(guid, orgItemId).GetAwaiter().GetResult();

        public async Task<DeviceInfoLiteApiKey?> GetDeviceInfoLiteWithApiKeyAsync(Guid guid, int orgItemId)
        {
            using var dbContext = new EnterpriseServerContext(identity: null);
            // The device must match both the guid and the organization item and must not be
            // soft-deleted. FirstOrDefaultAsync gives null for no match and the first row when
            // several match.
            return await dbContext.Device
                .Where(x => x.Guid == guid && x.ItemID == orgItemId && !x.Deleted)
                .AsNoTracking()
                .Select(MapDeviceInfoLiteApiKey())
                .FirstOrDefaultAsync();
        }

        public DeviceInfoLiteApiKey? GetDeviceInfoLiteWithApiKey(int id)
            => GetDeviceInfoLiteWithApiKeyAsync(id).GetAwaiter().GetResult();

        public async Task<DeviceInfoLiteApiKey?> GetDeviceInfoLiteWithApiKeyAsync(int id)
        {
            using var dbContext = new EnterpriseServerContext(identity: null);
            // Same projection, keyed only by the device ID.
            return await dbContext.Device
                .Where(x => x.ID == id && !x.Deleted)
                .AsNoTracking()
                .Select(MapDeviceInfoLiteApiKey())
                .FirstOrDefaultAsync();
        }

        public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo?> GetDeviceInfo(Guid deviceGuid)
        {
            using var dbContext = new EnterpriseServerContext(identity: null);
            // Unlike the two lookups above, this query has no Deleted filter.
            var dbResult = await dbContext.Device.Where(x => x.Guid == deviceGuid)
                                           .ExecuteOneOrDefaultAsync();

            if (dbResult == null)
                return null;

            var result = dbResult.ToDeviceInfo();
            // Only the accounts of the device's organization item are loaded. The dictionary built
            // from them throws on two user principal names that differ only in case, because its
            // comparer treats them as one key.
            var orgExchangeAccounts = await dbContext.ExchangeAccountsDecrypted
                .AsNoTracking()
                .Where(a => a.ItemID == result.ItemID)
                .Select(a => new
                {
                    AccountName = a.AccountName,
                    UserPrincipalName = a.UserPrincipalName,
                    AccountID = a.AccountID
                })
                .ToArrayAsync();

            // Build lookup dictionary for faster O(1) email matching (case-insensitive)
            var orgAccountLookup = orgExchangeAccounts
                .Where(a => !string.IsNullOrEmpty(a.UserPrincipalName))
                .ToDictionary(
                    a => a.UserPrincipalName!,
                    a => a.AccountID,
                    StringComparer.OrdinalIgnoreCase);

            // Loaded once, then shared by every application mapping below.
            var intuneApps = await LoadIntuneAppsAsync(dbContext);

            // The rows are materialized first, so the name matching in MapApplicationInfo runs in
            // memory rather than in SQL.
            result.Applications = (await dbContext.Applications
                .AsNoTracking()
                .Include(a => a.WinAgentSettingsKey)
                .Where(a => a.DeviceOrgItemId == result.OrgItemId && a.DeviceSettingsId == result.SettingId)
                .ToArrayAsync())
                .Select(a => MapApplicationInfo(a, intuneApps))
                .ToArray();

            result.LocalUsers = await LoadLocalUsersForDeviceAsync(dbContext, deviceGuid, orgAccountLookup);

            return result;
        }

        /// <summary>
        /// Links an application to the first Intune app with the same name, ignoring case. This is
        /// a linear scan per application. IntuneAppId stays null without a match, and
        /// WinAgentSettingsKey is null when the row has no key.
        /// </summary>
        private static ApplicationInfo MapApplicationInfo(
            ApplicationsEntity a,
            List<IntuneAppsEntity> intuneApps)
        {
            var intuneApp = intuneApps
                .FirstOrDefault(ia => ia.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase));

            return new ApplicationInfo
            {
                Id = a.Id,
                Version = a.Version,
                Name = a.Name,
                Vendor = a.Vendor,
                IntuneAppId = intuneApp?.Id,
                WinAgentSettingsKey = a.WinAgentSettingsKey?.Name
            };
        }

        private async Task<DeviceLoadedUserInfo[]> LoadLocalUsersForDeviceAsync(
            EnterpriseServerContext dbContext,
            Guid deviceGuid,
            Dictionary<string, int>? orgAccountLookup)
        {
            // Loads every local user recorded for this device guid.
            var deviceUsers = await dbContext.DeviceLocalUser
                .AsNoTracking()
                .Where(u => u.DeviceGuid == deviceGuid)
                .ToArrayAsync();

            var result = deviceUsers
                .Select(user => {
                    var userInfo = ToLoadedUserInfo(user);

                    if (orgAccountLookup != null)
                    {
                        var domainUser = user.Name ?? string.Empty;
                        // Keeps the text after the last backslash: "CONTOSO\jdoe" gives "jdoe",
                        // "a\b\c" gives "c", and a name without a backslash is kept whole. A null
                        // name becomes empty, which skips the first check.
                        var domainUserName = domainUser.Contains('\\')
                            ? domainUser.Substring(domainUser.LastIndexOf('\\') + 1)
                            : domainUser;

                        // Match against both SamAccountName and DisplayName formats
                        // Check SAM name first (e.g., "jdoe" from "CONTOSO\jdoe")
                        if (!string.IsNullOrEmpty(domainUserName)
                            && orgAccountLookup.TryGetValue(domainUserName, out var accountId))
                        {
                            userInfo.AccountId = accountId;
                        }
                        // Also check FullName/DisplayName (e.g., "John Doe" from "CONTOSO\jdoe")
                        else if (!string.IsNullOrEmpty(user.FullName)
                                 && orgAccountLookup.TryGetValue(user.FullName, out accountId))
                        {
                            // FullName is tried only when the short name found nothing, so the
                            // short-name match takes precedence.
                            userInfo.AccountId = accountId;
                        }
                    }

                    return userInfo;
                })
                .ToArray();

            return result;
        }
    }
}
