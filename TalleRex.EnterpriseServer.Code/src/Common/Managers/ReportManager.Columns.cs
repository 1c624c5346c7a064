using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.Common.Managers;

public abstract partial class ReportManager
{
    /// <summary>
    /// The column width that callers naming no width get (the width most of the reports' columns use).
    /// </summary>
    protected const int DefaultColumnWidth = 20;

    /// <summary>
    /// A column of the default width, for the device reports whose columns come from the data.
    /// </summary>
    protected static ExcelSheetColumn CreateExcelSheetColumn(string name, CellValues? cellType = null)
    {
        return CreateExcelSheetColumn(name, DefaultColumnWidth, cellType);
    }
}
