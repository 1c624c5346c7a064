/*
 * Builds the column data for an Excel sheet that lists the audit rules missing from cloud file
 * shares. GenerateReportExcelData runs three steps in a fixed order. MapReportToDictionary turns
 * each missing rule into a row dictionary, CreateReportColumns makes one empty column per property
 * of the row type, and FillData appends each row's values into those columns. The row list and the
 * Columns dictionary are instance state shared by the steps, so FillData has nothing to fill
 * unless the other two ran first. The static helpers turn security enum values into the labels
 * shown in the sheet.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Security.AccessControl;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;

public class CloudFilesAuditRulesReportManager : ReportManager
{
    private const string DEFAULT_FILE_REPORT_ROOT_NAME = "CloudFilesAuditRulesReport";
    /// <summary>
    /// Input reports, one per organization; each may carry a list of missing audit rules.
    /// </summary>
    private readonly List<CloudFilesReport> _fileReports;
    /// <summary>
    /// Holds one dictionary per sheet row, in the order rows are produced, and FillData reads them
    /// in that order.
    /// </summary>
    private List<Dictionary<string, PropertyValue>> FilePropertiesDictionaries { get; }
    private readonly ITaskManager _taskManager;

    public CloudFilesAuditRulesReportManager(List<CloudFilesReport> fileReports, ITaskManager taskManager)
    {
        _taskManager = taskManager;
        _fileReports = fileReports;
        FilePropertiesDictionaries = new List<Dictionary<string, PropertyValue>>();
        Columns = new Dictionary<string, ExcelSheetColumn>();
    }

    public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
    {
        // The placeholder column is returned only when no report has at least one missing rule,
        // even if reports exist.
        if (!_fileReports.Exists(x => x.MissingAuditRules != null && x.MissingAuditRules.Any()))
        {
            var column = CreateExcelSheetColumn("Cloud File audit rules reports data not available", 20);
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
                // One item is reused for all of a report's rules, but every field is overwritten
                // for each rule before its dictionary is built, so no value carries over from the
                // previous rule.
                var item = new CloudFilesAuditRulesReport { OrganizationName = cloudFilesReport.OrganizationName };

                if (cloudFilesReport.MissingAuditRules == null || cloudFilesReport.MissingAuditRules.Count == 0)
                {
                    // Once some report has rules, a report without any still yields a row holding
                    // only the organization name.
                    FilePropertiesDictionaries.Add(item.MapToDictionary(DEFAULT_FILE_REPORT_ROOT_NAME));

                  continue;
                }
                foreach (var missingAuditRule in cloudFilesReport.MissingAuditRules)
                {
                    item.UncPath = missingAuditRule.Path;
                    item.Sid = missingAuditRule.Sid;
                    item.AuditFlag = GetAuditFlag(missingAuditRule.AuditFlag);
                    item.FileSystemRight = GetFileSystemRight(missingAuditRule.FileSystemRight);
                    item.ApplyTo = GetApplyTo(missingAuditRule.InheritanceFlag, missingAuditRule.PropagationFlags);
                    FilePropertiesDictionaries.Add(item.MapToDictionary(DEFAULT_FILE_REPORT_ROOT_NAME));
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and only the rest of this report is skipped; rows already
                // added for it stay, and later reports are still processed.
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
            // Keys are normalized with ModifyIfArrayItem, and when two keys normalize alike only
            // the first gets a column; FillData applies the same normalization so its lookups
            // match.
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
            var item = new CloudFilesAuditRulesReport();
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
        foreach (var rowData in FilePropertiesDictionaries)
        {
            foreach (var keyPair in rowData.Keys)
            {
                var modeifyKey = ModifyIfArrayItem(keyPair);
                if (Columns.ContainsKey(modeifyKey))
                {
                    Columns[modeifyKey].Values.Add(rowData[keyPair].CurrentValue);
                }
            }

            // After each row, every column shorter than the longest is padded with null, so a
            // property missing from a row still leaves a cell and the Nth value lines up across
            // columns. For example, if one column holds 3 values and another holds 2, the shorter
            // one gets one null.
            var maxItems = Columns.Max(v => v.Value.Values.Count);

            foreach (var items in Columns.Select(x => x.Value.Values))
            {
                for (var i = items.Count; i < maxItems; i++)
                {
                    items.Add(null);
                }
            }
        }

    }

    /// <summary>
    /// Turns an inheritance and propagation pair into the applies-to label shown in the sheet, and
    /// the pair must match exactly. For example, ContainerInherit|ObjectInherit with InheritOnly
    /// gives "Subfolders and files", while any pair that includes NoPropagateInherit falls to the
    /// empty string.
    /// </summary>
    private static string GetApplyTo(InheritanceFlags inheritanceFlag, PropagationFlags propagationFlags)
    {
        switch (inheritanceFlag)
        {
            case InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit when propagationFlags == PropagationFlags.None:
                return "This folder, subfolders and files";
            case InheritanceFlags.ContainerInherit when propagationFlags == PropagationFlags.None:
                return "This folder and subfolders";
            case InheritanceFlags.ContainerInherit when propagationFlags == PropagationFlags.InheritOnly:
                return "Subfolders only";
            case InheritanceFlags.ObjectInherit when propagationFlags == PropagationFlags.None:
                return "This folder and files";
            case InheritanceFlags.ObjectInherit when propagationFlags == PropagationFlags.InheritOnly:
                return "Files only";
            case InheritanceFlags.None when propagationFlags == PropagationFlags.None:
                return "This folder only";
            case InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit when propagationFlags == PropagationFlags.InheritOnly:
                return "Subfolders and files";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Only one exact flag maps to a label; Success|Failure together, or None, give an empty
    /// string.
    /// </summary>
    private static string GetAuditFlag(AuditFlags auditFlags)
    {
        return auditFlags switch
        {
            AuditFlags.Success => "Success",
            AuditFlags.Failure => "Failure",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Matches one exact right, so a combined mask such as Modify gives an empty string. In
    /// FileSystemRights, ListDirectory shares its value with ReadData, CreateFiles with WriteData
    /// and AppendData with CreateDirectories, which is why the labels are paired.
    /// </summary>
    private static string GetFileSystemRight(FileSystemRights fileSystemRight)
    {
        return fileSystemRight switch
        {
            FileSystemRights.ListDirectory => "List Folder / Read Data",
            FileSystemRights.CreateFiles => "Create Files / Write Data",
            FileSystemRights.AppendData => "Create Folders / Append Data",
            FileSystemRights.WriteExtendedAttributes => "Write Extended Attributes",
            FileSystemRights.DeleteSubdirectoriesAndFiles => "Delete Subfolders and Files",
            FileSystemRights.WriteAttributes => "Write Attributes",
            FileSystemRights.ChangePermissions => "Change Permissions",
            FileSystemRights.TakeOwnership => "Take Ownership",
            FileSystemRights.Delete => "Delete",
            _ => string.Empty
        };
    }
}
