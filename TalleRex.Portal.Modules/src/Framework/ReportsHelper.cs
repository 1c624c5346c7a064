using System;
using System.Data;

namespace TalleRex.Portal
{
    /// <summary>
    /// The bandwidth and disk space reports' data: the selected user's hosting spaces (all of them for space -1),
    /// paged by the enterprise server; the rows stand in the second table, the total in the first. A space of 0
    /// means the same as -1 (no space selected).
    /// </summary>
    public class ReportsHelper
    {
        public DataTable GetPackagesBandwidthPaged(int packageId, int maximumRows, int startRowIndex, string sortColumn,
            string startDate, string endDate)
        {
            return ES.Services.Packages.GetPackagesBandwidthPaged(PanelSecurity.SelectedUserId, packageId,
                DateTime.Parse(startDate), DateTime.Parse(endDate), sortColumn, startRowIndex, maximumRows).Tables[1];
        }

        public int GetPackagesBandwidthPagedCount(int packageId, string startDate, string endDate)
        {
            return Convert.ToInt32(ES.Services.Packages.GetPackagesBandwidthPaged(PanelSecurity.SelectedUserId, Space(packageId),
                DateTime.Parse(startDate), DateTime.Parse(endDate), null, 0, 0).Tables[0].Rows[0][0]);
        }

        public DataTable GetPackagesDiskspacePaged(int packageId, int maximumRows, int startRowIndex, string sortColumn)
        {
            return ES.Services.Packages.GetPackagesDiskspacePaged(PanelSecurity.SelectedUserId, packageId, sortColumn,
                startRowIndex, maximumRows).Tables[1];
        }

        public int GetPackagesDiskspacePagedCount(int packageId)
        {
            return Convert.ToInt32(ES.Services.Packages.GetPackagesDiskspacePaged(PanelSecurity.SelectedUserId, Space(packageId),
                null, 0, 0).Tables[0].Rows[0][0]);
        }

        private static int Space(int packageId)
        {
            return packageId != 0 ? packageId : -1;
        }
    }
}
