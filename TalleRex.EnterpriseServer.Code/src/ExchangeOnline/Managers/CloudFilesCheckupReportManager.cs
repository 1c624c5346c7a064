/*
 * Builds the column data for an Excel sheet of cloud file checkup results, one row per checked
 * file or folder item. CloudFilesCheckupExcelReport is the row shape: the dictionary of an empty
 * instance defines the columns, and a filled instance supplies a row. GenerateReportExcelData maps
 * the rows, then creates the columns, then fills them, in that order, through the shared row list
 * and Columns dictionary.
 */
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;

/// <summary>
/// ContainsSpecialChars is a plain bool, so an organization-only row shows false there, while the
/// nullable ExceedMaximumLength stays null.
/// </summary>
public class CloudFilesCheckupExcelReport
{
    [DisplayName("Organization Name")]
    public string? OrganizationName { get; set; }
    [DisplayName("Folder Type")]
    public string? FolderType { get; set; }
    public string? Type { get; set; }
    [DisplayName("Folder Name")]
    public string? FolderName { get; set; }
    [DisplayName("File Name")]
    public string? FileName { get; set; }
    public string? Url { get; set; }
    [DisplayName("Folder UncPath")]
    public string? UncPath { get; set; }
    [DisplayName("Contains Special Chars")]
    public bool ContainsSpecialChars { get; set; }
    [DisplayName("Special Chars")]
    public string? SpecialChars { get; set; }
    [DisplayName("Exceed Maximum Length")]
    public bool? ExceedMaximumLength { get; set; }
    [DisplayName("Error Message")]
    public string? Reason { get; set; }
}

public class CloudFilesCheckupReportManager : ReportManager
{
    private const string DEFAULT_FILE_REPORT_ROOT_NAME = "CloudFilesReport";
    private readonly List<CloudFilesReport> _fileReports;
    /// <summary>
    /// Receives a row object each time a dictionary is added, in the same order.
    /// </summary>
    private readonly List<CloudFilesCheckupExcelReport> _cloudFilesExcelReport;
    /// <summary>
    /// Holds one dictionary per sheet row, and FillData reads them in order.
    /// </summary>
    private List<Dictionary<string, PropertyValue>> FileProperiesDictionaries { get; }
    private readonly ITaskManager _taskManager;

    public CloudFilesCheckupReportManager(List<CloudFilesReport> fileReports, ITaskManager taskManager)
    {
        _taskManager = taskManager;
        _fileReports = fileReports;
        _cloudFilesExcelReport = new List<CloudFilesCheckupExcelReport>();
        FileProperiesDictionaries = new List<Dictionary<string, PropertyValue>>();
        Columns = new Dictionary<string, ExcelSheetColumn>();
    }

    public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
    {
        // Any non-empty input produces rows here, including organizations with no items, which
        // differs from the audit-rules report that checks for missing rules.
        if (!_fileReports.Any())
        {
            var column = CreateExcelSheetColumn("Cloud File checkup reports data not available", 20);
            return new List<ExcelSheetColumn> { column };
        }

        MapReportToDictionary();

        CreateReportColumns();

        FillData();

        return Columns.Select(c => c.Value).ToList();
    }

    protected override void MapReportToDictionary()
    {
        foreach (var cloudFilesReport in _fileReports)
        {
            try
            {
                // Created once per report and reused, but all ten item fields are reassigned for
                // each item before its dictionary is built, so nothing leaks from one item to the
                // next.
                var excelItem = new CloudFilesCheckupExcelReport() { OrganizationName = cloudFilesReport.OrganizationName };

                // An empty item list still yields one row with only the organization name.
                if (cloudFilesReport.Items.Count == 0)
                {
                    _cloudFilesExcelReport.Add(excelItem);
                    FileProperiesDictionaries.Add(excelItem.MapToDictionary(DEFAULT_FILE_REPORT_ROOT_NAME));
                    continue;
                }

                foreach (var cloudFileReportItem in cloudFilesReport.Items)
                {
                    excelItem.FolderType = cloudFileReportItem.FolderType;
                    excelItem.Type = cloudFileReportItem.ItemType;
                    excelItem.FileName = cloudFileReportItem.Name;
                    excelItem.FolderName = cloudFileReportItem.FolderName;
                    excelItem.Url = cloudFileReportItem.Url;
                    excelItem.UncPath = cloudFileReportItem.UncPath;
                    excelItem.ContainsSpecialChars = cloudFileReportItem.ContainsSpecialChars;
                    excelItem.SpecialChars = cloudFileReportItem.SpecialChars;
                    excelItem.ExceedMaximumLength = cloudFileReportItem.ExceedMaximumLength;
                    excelItem.Reason = cloudFileReportItem.Reason;
                    _cloudFilesExcelReport.Add(excelItem);
                    FileProperiesDictionaries.Add(excelItem.MapToDictionary(DEFAULT_FILE_REPORT_ROOT_NAME));
                }
            }
            catch (Exception ex)
            {
                // The error is logged for this report; rows added before the failure remain and
                // the loop moves on to the next report.
                _taskManager.WriteError(ex);
            }
        }
    }

    protected override void CreateReportColumns()
    {
        Columns = new Dictionary<string, ExcelSheetColumn>();
        var baseColumns = CreateBaseColumns().ToList();

        foreach (var baseColumn in baseColumns)
        {
            // Keys are normalized with ModifyIfArrayItem and the first of any colliding keys keeps
            // the column; FillData normalizes the same way.
            var modeifyKey = ModifyIfArrayItem(baseColumn.Key);
            if (!Columns.ContainsKey(modeifyKey))
            {
                Columns.Add(modeifyKey, CreateExcelSheetColumn(baseColumn.Value.DisplayAttributeValue, 20));
            }
        }
    }

    protected override Dictionary<string, PropertyValue> CreateBaseColumns()
    {
        try
        {
            var item = new CloudFilesCheckupExcelReport();
            return item.MapToDictionary(DEFAULT_FILE_REPORT_ROOT_NAME);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            return new Dictionary<string, PropertyValue>();
        }
    }

    protected override void FillData()
    {
        foreach (var rowData in FileProperiesDictionaries)
        {
            foreach (var keyPair in rowData.Keys)
            {
                var modeifyKey = ModifyIfArrayItem(keyPair);
                if (Columns.ContainsKey(modeifyKey))
                {
                    Columns[modeifyKey].Values.Add(rowData[keyPair].CurrentValue);
                }
            }

            // After each row, every column is padded with nulls up to the longest, which keeps the
            // Nth value of each column on the same row. For example, columns holding 4, 4 and 3
            // values become 4, 4 and 4.
            var maxItems = Columns.Max(v => v.Value.Values.Count);

            foreach (var column in Columns)
            {
                for (var i = column.Value.Values.Count; i < maxItems; i++)
                {
                    column.Value.Values.Add(null);
                }
            }
        }
    }
}
