using System;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.Portal
{
    /// <summary>
    /// The paged lists of the remote desktop screens (servers, an organization's servers and collections, a
    /// collection's users and local administrators, user sessions), read through ES.Services.RDS for the
    /// RDS data tables. A filter value is matched as a contains-pattern ("web" is sent as "%web%"); a value the
    /// caller already wrapped is sent as it is, so a page and its count match the same rows.
    /// </summary>
    public class RDSHelper
    {
        private int sessionsCount;

        private static string Pattern(string filterValue)
        {
            if (string.IsNullOrEmpty(filterValue) || filterValue.Contains("%"))
                return filterValue;
            return "%" + filterValue + "%";
        }

        public RdsServer[] GetRDSServersPaged(int maximumRows, int startRowIndex, string sortColumn, string filterValue)
        {
            return ES.Services.RDS.GetRdsServersPaged("", Pattern(filterValue), sortColumn, startRowIndex, maximumRows).Servers;
        }

        public int GetRDSServersPagedCount(string filterValue)
        {
            return ES.Services.RDS.GetRdsServersPaged("", Pattern(filterValue), null, 0, 0).RecordsCount;
        }

        public RdsServer[] GetOrganizationRdsServersPaged(int itemId, int maximumRows, int startRowIndex, string sortColumn, string filterValue)
        {
            return ES.Services.RDS.GetOrganizationRdsServersPaged(itemId, null, "", Pattern(filterValue), sortColumn, startRowIndex, maximumRows).Servers;
        }

        public int GetOrganizationRdsServersPagedCount(int itemId, string filterValue)
        {
            return ES.Services.RDS.GetOrganizationRdsServersPaged(itemId, null, "", Pattern(filterValue), null, 0, 0).RecordsCount;
        }

        public RdsCollection[] GetRDSCollectonsPaged(int itemId, int maximumRows, int startRowIndex, string sortColumn, string filterValue)
        {
            return ES.Services.RDS.GetRdsCollectionsPaged(itemId, "Name", Pattern(filterValue), sortColumn, startRowIndex, maximumRows).Collections;
        }

        public int GetRDSCollectonsPagedCount(int itemId, string filterValue)
        {
            return ES.Services.RDS.GetRdsCollectionsPaged(itemId, "Name", Pattern(filterValue), null, 0, 0).RecordsCount;
        }

        public OrganizationUser[] GetRDSCollectonUsersPaged(int collectionId, int maximumRows, int startRowIndex, string sortColumn, string filterValue)
        {
            return ES.Services.RDS.GetRdsCollectionUsersPaged(collectionId, "DisplayName", Pattern(filterValue), sortColumn, startRowIndex, maximumRows).PageUsers;
        }

        public int GetRDSCollectonUsersPagedCount(int collectionId, string filterValue)
        {
            return ES.Services.RDS.GetRdsCollectionUsersPaged(collectionId, "DisplayName", Pattern(filterValue), null, 0, 0).RecordsCount;
        }

        public OrganizationUser[] GetRDSLocalAdminsPaged(int collectionId, int maximumRows, int startRowIndex, string sortColumn, string filterValue)
        {
            return ES.Services.RDS.GetRdsLocalAdminsPaged(collectionId, "DisplayName", Pattern(filterValue), sortColumn, startRowIndex, maximumRows).PageUsers;
        }

        public int GetRDSLocalAdminsPagedCount(int collectionId, string filterValue)
        {
            return ES.Services.RDS.GetRdsLocalAdminsPaged(collectionId, "DisplayName", Pattern(filterValue), null, 0, 0).RecordsCount;
        }

        /// <summary>
        /// The service hands out all sessions of the organization (itemId; 0 for every organization) or, when
        /// source names a collection id other than 0, of that collection; they are filtered, sorted and paged here.
        /// GetRDSUserSessionsPagedCount then gives the number of filtered sessions of the last call.
        /// </summary>
        public RdsUserSession[] GetRDSUserSessionsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int maximumRows, int startRowIndex, string source)
        {
            int collectionId;
            int? collection = int.TryParse(source, out collectionId) && collectionId != 0 ? collectionId : (int?)null;
            var sessions = (ES.Services.RDS.GetRdsUserSessions(collection, itemId) ?? new RdsUserSession[0]).AsEnumerable();

            if (!string.IsNullOrEmpty(filterValue))
                sessions = sessions.Where(s => Matches(s, filterColumn, filterValue.Trim('%')));

            if (!string.IsNullOrEmpty(sortColumn))
            {
                var parts = sortColumn.Split(' ');
                Func<RdsUserSession, string> key = s => Value(s, parts[0]);
                sessions = parts.Length > 1 ? sessions.OrderByDescending(key) : sessions.OrderBy(key);
            }

            var list = sessions.ToList();
            sessionsCount = list.Count;
            return list.Skip(startRowIndex).Take(maximumRows == 0 ? int.MaxValue : maximumRows).ToArray();
        }

        public int GetRDSUserSessionsPagedCount()
        {
            return sessionsCount;
        }

        public static string GetThemedImage(string imageUrl)
        {
            return PortalUtils.GetThemedImage(imageUrl);
        }

        private static bool Matches(RdsUserSession session, string filterColumn, string filterValue)
        {
            var columns = string.IsNullOrEmpty(filterColumn) ? new[] { "UserName", "HostServer", "SessionState" } : new[] { filterColumn };
            return columns.Any(c => (Value(session, c) ?? "").IndexOf(filterValue, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static string Value(RdsUserSession session, string column)
        {
            var property = typeof(RdsUserSession).GetProperty(column);
            return property == null ? null : Convert.ToString(property.GetValue(session));
        }
    }
}
