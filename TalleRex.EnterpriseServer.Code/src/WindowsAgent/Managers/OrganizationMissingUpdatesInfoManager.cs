/*
 * Turns a list of OrganizationMissingUpdatesInfo reports into Excel sheet columns.
 * GenerateReportExcelData sets the order: each report is flattened into a property dictionary, the
 * column set is built by flattening an empty instance, and then each report's values are appended
 * to the matching columns. Shorter columns are padded with null after each report so rows stay
 * aligned. A mapping error is written to the task manager, and the failing item or column set is
 * skipped rather than stopping the report.
 */
using System.Data;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;

public class OrganizationMissingUpdatesInfoManager : ReportManager
{
    private const string DEFAULT_DEVICE_REPORT_ROOT_NAME = "OrganizationMissingUpdatesInfo";
    private readonly List<OrganizationMissingUpdatesInfo> _deviceReports;
    private readonly ITaskManager _taskManager;

    public OrganizationMissingUpdatesInfoManager(List<OrganizationMissingUpdatesInfo> deviceReports, ITaskManager taskManager)
    {
        _taskManager = taskManager;
        _deviceReports = deviceReports;
        OrganizationMissingUpdatesInfoReportDictionaries = [];
        Columns = [];
    }

    private List<Dictionary<string, PropertyValue>> OrganizationMissingUpdatesInfoReportDictionaries { get; }

    public override IEnumerable<Code.Reports.ExcelSheetColumn> GenerateReportExcelData()
    {
        // With no reports, a single column carrying a not-available message is returned instead of
        // an empty sheet.
        if (!_deviceReports.Any())
        {
            var result = CreateExcelSheetColumn("Organization Missing Updates Info reports data not available",
                20);
            return [result];
        }

        // These steps must run in this order, because FillData reads both the dictionaries and the
        // Columns built by the two calls before it.
        MapReportToDictionary();
        CreateReportColumns();
        FillData();
        return Columns.Select(c => c.Value).ToList();
    }

    protected override void MapReportToDictionary()
    {
        foreach (var devicereport in _deviceReports)
        {
            try
            {
                OrganizationMissingUpdatesInfoReportDictionaries.Add(ObjectToDictionaryMapper.MapToDictionary(devicereport,
                    DEFAULT_DEVICE_REPORT_ROOT_NAME));
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    protected override void CreateReportColumns()
    {
        // Columns is reset so that a repeated call starts fresh. Keys pass through
        // ModifyIfArrayItem here, as they do in FillData, so both sides name columns the same way;
        // when two keys map to one identifier, the first display name is kept.
        Columns = [];
        var baseColumns = CreateBaseColumns();
        foreach (var element in baseColumns)
        {
            var columnIdentifier = ModifyIfArrayItem(element.Key);
            if (!Columns.ContainsKey(columnIdentifier))
            {
                Columns.Add(columnIdentifier, CreateExcelSheetColumn(element.Value.DisplayAttributeValue, 20));

            }
        }
    }

    protected override Dictionary<string, PropertyValue> CreateBaseColumns()
    {
        var baseColumns = new Dictionary<string, PropertyValue>();
        try
        {
            // The column layout comes from a default-constructed instance, so properties that a
            // given report leaves unset still get a column. If mapping fails, an empty dictionary
            // is returned and no columns are created.
            baseColumns = ObjectToDictionaryMapper.MapToDictionary(new OrganizationMissingUpdatesInfo(),
                DEFAULT_DEVICE_REPORT_ROOT_NAME);

        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        return baseColumns;
    }

    protected override void FillData()
    {
        foreach (var DeviceReportDictionary in OrganizationMissingUpdatesInfoReportDictionaries)
        {
            foreach (var key in DeviceReportDictionary.Keys)
            {
                var columnIdenifier = ModifyIfArrayItem(key);
                // Report keys with no matching column are dropped.
                if (Columns.ContainsKey(columnIdenifier))
                {
                    Columns[columnIdenifier].Values.Add(DeviceReportDictionary[key].CurrentValue);
                }
            }

            // Padding runs after each report so that the next report starts on the same row
            // everywhere. For example, if one column now holds 3 values and the others hold 1,
            // each of the others gets two nulls.
            var max = Columns.Max(v => v.Value.Values.Count);
            foreach (var column in Columns)
            {
                for (var i = column.Value.Values.Count; i < max; i++)
                {
                    column.Value.Values.Add(null);
                }
            }
        }
    }
}
