/*
 * Builds the column data for an Excel sheet of cloud folders grouped by customer and organization.
 * CloudFoldersExcelReport is the row shape. MapReportToDictionary flattens customers, their
 * organizations and each organization's folders into row dictionaries, CreateReportColumns makes
 * one column per property of an empty row, and FillData copies row values into the matching
 * columns. GenerateReportExcelData calls these three in that order over shared instance state. A
 * customer without organizations, or an organization without folders, still gets a row carrying
 * the names known at that level.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using NodaTime.Text;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;

/// <summary>
/// UsagePercentage is an int, so rows without a folder show 0 there, while the string fields are
/// left null.
/// </summary>
public class CloudFoldersExcelReport
{
    [DisplayName("Customer Name")]
    public string? CustomerName { get; set; }
    [DisplayName("Customer Email")]
    public string? CustomerEmail { get; set; }
    [DisplayName("Organization Name")]
    public string? OrganizationName { get; set; }
    [DisplayName("Folder Type")]
    public string? Type{ get; set; }
    [DisplayName("Folder Name")]
    public string? Name{ get; set; }
    [DisplayName("Folder Url")]
    public string? Url{ get; set; }
    [DisplayName("Folder DriveLetter")]
    public string? DriveLetter{ get; set; }
    [DisplayName("Folder Quota (Gb)")]
    public string? Quota{ get; set; }
    [DisplayName("Folder Size")]
    public string? Size{ get; set; }
    [DisplayName("Folder UsagePercentage")]
    public int UsagePercentage{ get; set; }
    [DisplayName("Folder Over Quota")]
    public string? OverQuota{ get; set; }
    [DisplayName("Quota Type")]
    public string? QuotaType{ get; set; }
    [DisplayName("Administrator Email")]
    public string? AdministratorEmail{ get; set; }
    [DisplayName("Generate notifications when usage reaches (%)")]
    public string? GenerateNotification { get; set; }
    [DisplayName("Permission Read")]
    public string? PermissionRead { get; set; }
    [DisplayName("Permission Read/Write")]
    public string? PermissionReadWrite { get; set; }
    [DisplayName("Files Count")]
    public string? FilesCount { get; set; }
    [DisplayName("Message")]
    public string Message { get; set; }
}

public class CloudFoldersReportManager : ReportManager
{
    private const string DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME = "CloudFoldersReport";
    private readonly List<CloudFoldersReport> _cloudFoldersReport;
    /// <summary>
    /// Holds one dictionary per sheet row, in customer, organization, folder order.
    /// </summary>
    private List<Dictionary<string, PropertyValue>> CloudFoldersReportDictionaries { get; }
    private readonly ITaskManager _taskManager;
    private readonly List<CloudFoldersExcelReport> _cloudFoldersExcelReport;

    public CloudFoldersReportManager(List<CloudFoldersReport> cloudFoldersReport, ITaskManager taskManager)
    {
        _cloudFoldersReport = cloudFoldersReport;
        _taskManager = taskManager;
        _cloudFoldersExcelReport = new List<CloudFoldersExcelReport>();
        CloudFoldersReportDictionaries = new List<Dictionary<string, PropertyValue>>();
        Columns = new Dictionary<string, ExcelSheetColumn>();
    }

    public override IEnumerable<ExcelSheetColumn> GenerateReportExcelData()
    {
        // A null or empty input gives a single placeholder column instead of a sheet.
        if (_cloudFoldersReport == null || _cloudFoldersReport.Count == 0)
        {
            var column = CreateExcelSheetColumn("Cloud folders reports data not available", 20);
            return new List<ExcelSheetColumn> { column };
        }

        MapReportToDictionary();

        CreateReportColumns();

        FillData();

        return Columns.Select(c => c.Value).ToList();
    }

    protected override void MapReportToDictionary()
    {
        foreach (var customerFoldersReport in _cloudFoldersReport)
        {
            try
            {
                // One item is made per customer and again per organization. Folder fields are
                // assigned onto it for each row, and a dictionary is taken after every assignment.
                var item = new CloudFoldersExcelReport { CustomerName = customerFoldersReport.CustomerName, CustomerEmail = customerFoldersReport.CustomerEmail } ;

                if (customerFoldersReport.Organizations.Count == 0)
                {
                    _cloudFoldersExcelReport.Add(item);
                    CloudFoldersReportDictionaries.Add(item.MapToDictionary(DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME));
                    continue;
                }

                foreach (var organization in customerFoldersReport.Organizations)
                {
                    // A fresh item for each organization keeps one organization's folder fields
                    // off the next organization's empty row.
                    item = new CloudFoldersExcelReport { CustomerName = customerFoldersReport.CustomerName, CustomerEmail = customerFoldersReport.CustomerEmail, OrganizationName = organization.OrganizationName };

                  if(organization.CloudFolders.Count == 0 )
                  {
                      _cloudFoldersExcelReport.Add(item);
                      CloudFoldersReportDictionaries.Add(item.MapToDictionary(DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME));
                      continue;
                  }

                    foreach (var cloudFolder in organization.CloudFolders)
                    {
                        item.Type = cloudFolder.Type;
                        item.Name = cloudFolder.Name;
                        item.Url = cloudFolder.Url;
                        item.AdministratorEmail = cloudFolder.AdministratorEmail;
                        item.DriveLetter = cloudFolder.DriveLetter;
                        // InvariantCulture keeps the decimal separator fixed whatever the server
                        // culture is, so a fractional quota of 2.5 is written "2.5" and never
                        // "2,5".
                        item.Quota = cloudFolder.Quota.ToString(CultureInfo.InvariantCulture);
                        // Size and its units text are joined by one space, so a size of 512 with
                        // units MB becomes "512 MB".
                        item.Size = cloudFolder.Size.ToString(CultureInfo.InvariantCulture) + " " + cloudFolder.SizeUnits;
                        item.UsagePercentage = cloudFolder.UsagePercentage;
                        item.OverQuota = cloudFolder.OverQuota;
                        item.QuotaType = cloudFolder.QuotaType;
                        item.PermissionRead = cloudFolder.PermissionRead;
                        item.PermissionReadWrite = cloudFolder.PermissionReadWrite;
                        item.GenerateNotification = cloudFolder.GenerateNotification;
                        // A negative count such as -1 is written as an empty cell, while 0 and
                        // above are shown as numbers.
                        item.FilesCount = (cloudFolder.FilesCount >= 0) ? cloudFolder.FilesCount.ToString() : string.Empty;
                        item.Message = cloudFolder.Message;
                        _cloudFoldersExcelReport.Add(item);
                        CloudFoldersReportDictionaries.Add(item.MapToDictionary(DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME));
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the rest of this customer is skipped; rows already added
                // stay, and the next customer is processed.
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
            // Keys are used as they are here, without ModifyIfArrayItem, and FillData looks them
            // up the same way.
            if (!Columns.ContainsKey(baseColumn.Key))
            {
                Columns.Add(baseColumn.Key, CreateExcelSheetColumn(baseColumn.Value.DisplayAttributeValue, 20));
            }
        }
    }

    protected override Dictionary<string, PropertyValue> CreateBaseColumns()
    {
        try
        {
            var item = new CloudFoldersExcelReport();
            return item.MapToDictionary(DEFAULT_CLOUD_FOLDERS_REPORT_ROOT_NAME);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            return new Dictionary<string, PropertyValue>();
        }
    }

    protected override void FillData()
    {
        // No null padding happens here, so the columns stay the same length only while every row
        // dictionary has the same keys as the base columns.
        foreach (var rowData in CloudFoldersReportDictionaries)
        {
            foreach (var keysPairs in rowData.Keys)
            {
                if (Columns.ContainsKey(keysPairs))
                {
                    Columns[keysPairs].Values.Add(rowData[keysPairs].CurrentValue);
                }
            }
        }
    }
}
