/*
 * Pairs a sheet name with its Open XML SheetData row content.
 */
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.EnterpriseServer.Code.Reports
{
    public class ExcelSheetData
    {
        public string Name { get; set; }
        public SheetData Data { get; set; }
    }
}
