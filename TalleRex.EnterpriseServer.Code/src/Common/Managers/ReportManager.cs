/*
 * Sets up a base for spreadsheet reports whose steps are virtual no-ops: unless overridden,
 * GenerateReportExcelData yields an empty column list and CreateBaseColumns an empty dictionary.
 * Static factories build ExcelSheetColumn objects ready to receive cell values, and two string
 * helpers tidy property paths and sheet names.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Reports;
using DocumentFormat.OpenXml.Spreadsheet;


namespace TalleRex.EnterpriseServer.Code.Common.Managers;

/// <summary>
/// Base for spreadsheet reports; subclasses override the empty steps and fill Columns.
/// </summary>
public abstract partial class ReportManager
{
    #region Properties

    protected Dictionary<string, ExcelSheetColumn> Columns { get; set; }

    #endregion

    public virtual IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
    {
        return new List<ExcelSheetColumn>();
    }

    protected virtual void MapReportToDictionary()
    {
    }

    protected virtual void CreateReportColumns()
    {
    }

    protected virtual Dictionary<string, PropertyValue> CreateBaseColumns()
    {
        return new Dictionary<string, PropertyValue>();
    }

    /// <summary>
    /// Values starts as an empty list, so later fill steps can append cells without creating it.
    /// </summary>
    protected static ExcelSheetColumn CreateExcelSheetColumn(string name, int width)
    {
        return new ExcelSheetColumn
        {
            Name = name,
            Width = width,
            Values = new List<string>()
        };
    }

    protected static ExcelSheetColumn CreateExcelSheetColumn(string name, int width, CellValues? cellType)
    {
        return new ExcelSheetColumn
        {
            Name = name,
            Width = width,
            Values = new List<string>(),
            CellType = cellType
        };
    }

    protected virtual void FillData()
    {
    }

    protected string ModifyIfArrayItem(string value)
    {
        var res = value;
        // Greedy match removes everything from the first "[" to the last "]": "a[1]b[2]" becomes
        // "ab".
        var pattern = @"(\[.*\])";
        var replacement = "";
        // Without a "[" followed later by "]", the input is returned unchanged, so "a]b[" stays as
        // is.
        if (Regex.IsMatch(value, pattern))
            res = Regex.Replace(value, pattern, replacement);

        return res;
    }

    /// <summary>
    /// A 40-character name keeps only its first 31 characters, and shorter names pass through
    /// untouched.
    /// </summary>
    public string CreateExcelSheetName(string name)
    {
        // Excel limits sheet names to 31 characters, so longer names are cut.
        if (name.Length > 31)
            return name.Substring(0, 31);
        else
            return name;
    }
}
