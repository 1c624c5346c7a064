/*
 * Holds sheet and column data for building Excel worksheets with the OpenXML spreadsheet types. A
 * column keeps cell values and style indexes in two parallel lists, which AddCell extends
 * together, so entry i of each belongs to the same cell. A report sheet groups such columns under
 * a sheet name, together with a list of merge fields.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.EnterpriseServer.Code.Reports
{
    public class ExcelSheetColumn
    {
	    public ExcelSheetColumn()
	    {
		    StyleIndex = new List<UInt32Value>();
		    Values = new List<string>();
	    }

	    public string Name { get; set; }
	    public UInt32Value NameStyleIndex { get; set; }
	    public int Width { get; set; }
	    public List<string> Values { get; set; }
	    /// <summary>
	    /// Has no setter, so the list made in the constructor stays paired with Values as long as
	    /// cells are added through AddCell; assigning Values directly leaves this list as it was.
	    /// </summary>
	    public List<UInt32Value> StyleIndex { get; }
	    public CellValues? CellType { get; set; }

	    public void SetLastValue(string value)
	    {
		    // Replaces only the value of the last cell and keeps its style; on a column with no
		    // cells the index is -1 and the list throws.
		    Values[Values.Count - 1] = value;
	    }

	    public void AddCell(string value)
	    {
		    Values.Add(value);
		    // The plain overload records style index 0 for the new cell.
		    StyleIndex.Add(0);
	    }

	    public void AddCell(string value, UInt32Value styleIndex)
	    {
		    Values.Add(value);
		    StyleIndex.Add(styleIndex);
	    }
    }


    public class ExcelSheetData
    {
        public string Name { get; set; }
        public SheetData Data { get; set; }
    }

    public class ExcelSheetReportData
    {
        public ExcelSheetReportData()
        {
	        MergeFields =  new List<string>();
        }

        public string Name { get; set; }
        public IEnumerable<ExcelSheetColumn> Columns { get; set; }
        public List<string> MergeFields { get; set; }
    }
}
