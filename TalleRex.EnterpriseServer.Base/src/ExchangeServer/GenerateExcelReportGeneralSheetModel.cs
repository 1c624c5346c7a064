/*
 * Describes one OpenXML spreadsheet sheet for a report: its name, a header row, the data rows and
 * a list of column values.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.EnterpriseServer.Base.ExchangeServer
{
    public class GenerateExcelReportGeneralSheetModel
    {
        public string SheetName { get; set; }

        public Row HeaderRow { get; set; }

        public Row[] DataRows { get; set; }

        public List<double> ColumnInfo { get; set; } 
    }
}
