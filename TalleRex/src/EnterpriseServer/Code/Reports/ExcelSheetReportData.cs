/*
 * Groups a named sheet's columns with the names of columns whose cells merge vertically; the
 * constructor starts MergeFields empty.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Reports
{
    public class ExcelSheetReportData
    {
        public string Name { get; set; }
        public IEnumerable<ExcelSheetColumn> Columns { get; set; }
        // name fields in ExcelSheetColumn that will merge vertically
        public List<string> MergeFields { get; set; }

        public ExcelSheetReportData()
        {
            MergeFields = new List<string>();
        }
    }
}
