/*
 * Describes one spreadsheet column: header name, width, optional cell type, and row values kept
 * index-aligned with a parallel list of style indexes, which each AddCell appends together.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Reports
{
    public class ExcelSheetColumn
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public List<string> Values { get; set; }
        public List<UInt32Value> StyleIndex { get; }
        public CellValues? CellType { get; set; }

        public ExcelSheetColumn()
        {
            StyleIndex = new List<UInt32Value>();
            Values = new List<string>();
        }

        /// <summary>
        /// Replaces only the last row's text, keeping its style; needs at least one row already
        /// added.
        /// </summary>
        public void SetLastValue(string value)
        {
            Values[Values.Count - 1] = value;
        }

        public void AddCell(string value)
        {
            Values.Add(value);
            StyleIndex.Add(0);
        }

        public void AddCell(string value, UInt32Value styleIndex)
        {
            Values.Add(value);
            StyleIndex.Add(styleIndex);
        }
    }
}
