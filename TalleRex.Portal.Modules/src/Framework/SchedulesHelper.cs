using System;
using System.Data;

namespace TalleRex.Portal
{
    /// <summary>
    /// The scheduled-tasks grid's data: the schedules of the selected hosting space (and its sub-spaces when
    /// recursive), paged by the enterprise server; the rows stand in the second table, the total in the first.
    /// </summary>
    public class SchedulesHelper
    {
        public DataTable GetSchedulesPaged(int maximumRows, int startRowIndex, string sortColumn, bool recursive,
            string filterColumn, string filterValue)
        {
            return ES.Services.Scheduler.GetSchedulesPaged(PanelSecurity.PackageId, recursive, filterColumn, filterValue,
                sortColumn, startRowIndex, maximumRows, -1).Tables[1];
        }

        public int GetSchedulesPagedCount(bool recursive, string filterColumn, string filterValue)
        {
            return Convert.ToInt32(ES.Services.Scheduler.GetSchedulesPaged(PanelSecurity.PackageId, recursive, filterColumn,
                filterValue, null, 0, 0, -1).Tables[0].Rows[0][0]);
        }
    }
}
