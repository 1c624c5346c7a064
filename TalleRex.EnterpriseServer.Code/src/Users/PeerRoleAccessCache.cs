using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.Users
{
    /// <summary>
    /// Memory-cached access levels per role and system role ids. The loaded tables are cached
    /// until the short TTL or an explicit invalidation.
    /// </summary>
    public static class PeerRoleAccessCache
    {
        private const string SystemRolesKey = "PeerRoleAccessCache_SystemRoles";

        private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(5);

        private static readonly MemoryCache Cache = new MemoryCache(new MemoryCacheOptions());

        /// <summary>
        /// Page and control match case-insensitively, so a loader that builds its dictionary with
        /// this comparer finds "Home" for a lookup of "home".
        /// </summary>
        public static IEqualityComparer<(string Page, string Control)> KeyComparer { get; } =
            new PageControlComparer();

        private sealed class PageControlComparer : IEqualityComparer<(string Page, string Control)>
        {
            public bool Equals((string Page, string Control) x, (string Page, string Control) y) =>
                string.Equals(x.Page, y.Page, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(x.Control, y.Control, StringComparison.OrdinalIgnoreCase);

            /// <summary>
            /// Null parts hash like empty strings, matching the empty-string keys that GetAccess
            /// looks up for null arguments.
            /// </summary>
            public int GetHashCode((string Page, string Control) obj) =>
                HashCode.Combine(
                    StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Page ?? string.Empty),
                    StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Control ?? string.Empty));
        }

        /// <summary>
        /// Returns the access level for the page/control, ensuring the role's access table is
        /// cached; -1 means no access entry exists (a level of 0 is a valid cached answer).
        /// </summary>
        public static int GetAccess(
            int peerRoleId,
            string page,
            string control,
            Func<int, IReadOnlyDictionary<(string Page, string Control), int>> loadModules)
        {
            // A null result from the loader is cached for the full lifetime too, so the role reads
            // as "no access" until expiry or Clear.
            IReadOnlyDictionary<(string Page, string Control), int> modules = Cache.GetOrCreate(
                RoleKey(peerRoleId),
                entry =>
                {
                    // Fixed five-minute expiry from creation; reads do not extend it, so access
                    // changes appear within five minutes at most.
                    entry.AbsoluteExpirationRelativeToNow = Lifetime;

                    return loadModules(peerRoleId);
                });

            // Null page or control become empty strings, so a caller passing null hits an entry
            // stored under "".
            return modules != null && modules.TryGetValue(
                (page ?? string.Empty, control ?? string.Empty),
                out int level)
                ? level
                : -1;
        }

        /// <summary>
        /// Returns the role id cached for the system role; 0 means no such role is known.
        /// </summary>
        public static int GetSystemRoleId(int systemRole, Func<IReadOnlyDictionary<int, int>> loadSystemRoles)
        {
            // All system roles share one cache entry, so a single loader call fills every lookup.
            IReadOnlyDictionary<int, int> systemRoles = Cache.GetOrCreate(
                SystemRolesKey,
                entry =>
                {
                    entry.AbsoluteExpirationRelativeToNow = Lifetime;

                    return loadSystemRoles();
                });

            // Falls back to 0 when the map is null or lacks the role, so 0 must never be a real
            // role id.
            return systemRoles != null && systemRoles.TryGetValue(systemRole, out int roleId)
                ? roleId
                : 0;
        }

        /// <summary>
        /// Only one role's table goes; the system-role map stays until expiry or ClearAll.
        /// </summary>
        public static void Clear(int peerRoleId) => Cache.Remove(RoleKey(peerRoleId));

        // Drops every cached entry.
        public static void ClearAll() => Cache.Compact(1.0);

        private static string RoleKey(int peerRoleId) => "PeerRoleAccessCache_Role_" + peerRoleId;
    }
}
