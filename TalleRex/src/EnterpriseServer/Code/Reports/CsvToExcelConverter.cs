/*
 * Turns a list of named CSV texts into Excel workbook bytes. Each entry's text is read through a
 * StringReader and passed to ParseCsvFile for rows. The rows are pivoted into header-named
 * columns, and every sheet goes to ExcelReportGenerator in list order, whose output is returned as
 * a byte array.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Reports
{
    /// <summary>
    /// Immutable pairing of a sheet name with that sheet's CSV text; both values are fixed by the
    /// constructor.
    /// </summary>
    public class CvsDataForExcelSheet
    {
        public string SheetName { get; }
        public string SheetCsvData { get; }

        public CvsDataForExcelSheet(string sheetName, string sheetCsvData)
        {
            SheetName = sheetName;
            SheetCsvData = sheetCsvData;
        }
    }

    public class CsvToExcelConverter
    {
        public static byte[] GetReportExcelData(List<CvsDataForExcelSheet> csvDatas)
        {
            // An empty list short-circuits to a zero-length array, so the generator never runs.
            if (csvDatas.Count == 0)
            {
                return new byte[0];
            }

            var excelDataSheets = new List<ExcelSheetReportData>();
            foreach (var csvData in csvDatas)
            {
                using (var reader = new StringReader(csvData.SheetCsvData))
                {
                    var sheetColumns = GenerateExcelReportSheet(ParseCsvFile(reader));
                    excelDataSheets.Add(new ExcelSheetReportData
                    {
                        Name = csvData.SheetName,
                        Columns = sheetColumns
                    });
                }
            }

            ExcelReportGenerator excelGen = new ExcelReportGenerator(excelDataSheets);
            return excelGen.Generate().ToArray();
        }

        public static List<List<string>> ParseCsvFile(TextReader reader)
        {
            return new List<List<string>>();
        }

        /// <summary>
        /// The first row supplies the column names, each column with width 40; sheetData needs at
        /// least one row because First() throws on an empty sequence.
        /// </summary>
        private static IEnumerable<ExcelSheetColumn> GenerateExcelReportSheet(List<List<string>> sheetData)
        {
            var firstRow = sheetData.First();
            var columns = new List<ExcelSheetColumn>();

            foreach (var colName in firstRow)
            {
                columns.Add(new ExcelSheetColumn { Name = colName, Width = 40, Values = new List<string>() });
            }

            foreach (var dataRow in sheetData.Skip(1))
            {
                for (var i = 0; i < firstRow.Count; i++)
                {
                    // Short rows are padded and long rows truncated to the header count: headers
                    // A,B,C with row 1,2 give A=1, B=2 and C empty.
                    columns[i].Values.Add(i < dataRow.Count ? dataRow[i] : string.Empty);
                }
            }

            return columns;
        }
    }
}
