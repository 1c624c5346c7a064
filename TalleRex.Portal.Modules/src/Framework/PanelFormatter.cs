using System;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.Portal
{
    /// <summary>
    /// Display names of the numbered states the enterprise server returns in its tables (StatusID, RoleID):
    /// the shared resource "PackageStatus.NAME", "UserRole.NAME" or "AccountStatus.NAME", else the name itself;
    /// a number without a name shows as the number. TalleRex.WebPortal reaches it by reflection.
    /// </summary>
    public static class PanelFormatter
    {
        public static string GetPackageStatusName(int statusId) => GetName<PackageStatus>("PackageStatus", statusId);

        public static string GetUserRoleName(int roleId) => GetName<UserRole>("UserRole", roleId);

        public static string GetAccountStatusName(int statusId) => GetName<UserStatus>("AccountStatus", statusId);

        private static string GetName<T>(string resourcePrefix, int value) where T : struct
        {
            if (!Enum.IsDefined(typeof(T), value))
                return value.ToString();
            var name = Enum.GetName(typeof(T), value);
            return PortalUtils.GetSharedLocalizedString("TalleRex", resourcePrefix + "." + name) ?? name;
        }
    }
}
