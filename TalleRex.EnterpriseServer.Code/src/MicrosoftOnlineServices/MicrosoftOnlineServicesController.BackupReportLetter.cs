/*
 * Builds an Excel workbook in memory that reports backup records, with one worksheet for each
 * protected-item type. Records from every user are flattened into user/record pairs and grouped by
 * TypeId, and the groups are ordered by that key, which sets the sheet order. Each sheet starts
 * with a bold header row. The header holds six common columns plus extra columns chosen by the
 * type. Below it, one row per record is written, sorted by user name and then record name.
 * Per-column widths from each SingleRow call are merged and written as custom column widths. The
 * package bytes are returned and their length is logged.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;

// ReSharper disable once CheckNamespace
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    /// <summary>
    /// Returns the serialized xlsx package for the report model. If no user has any record, the
    /// loop never runs and the workbook holds an empty Sheets element.
    /// </summary>
    private byte[] GenerateBackupReportNotificationsLetterBytes(AzureBackupReportNotificationsLetter model)
    {
        using var stream = new MemoryStream();
        // Both usings end at method exit, so the document is disposed before the stream it writes
        // into.
        using var document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook);

        var workBook = document.AddWorkbookPart();
        workBook.Workbook = new Workbook();

        var workbookStylesPart = workBook.AddNewPart<WorkbookStylesPart>();
        // The stylesheet goes in before any cell refers to it, because CELL_STYLE_BOLD_BORDER_ALL
        // below is an index into it.
        workbookStylesPart.Stylesheet = OpenXMLUtils.GenerateStyleSheet();
        workbookStylesPart.Stylesheet.Save();

        var sheets = new Sheets();

        var workBookRef = workBook.Workbook;
        workBookRef.AppendChild(sheets);

        // Sheet ids start at 1 and rise by one for each group, in the same order as the worksheet
        // parts are added.
        uint sheetId = 1;

        // The same graphics and font objects are passed to every SingleRow call, which returns
        // per-column widths through its out parameter.
        var simpleGraphics = _exchangeServerController.Value.GetSimpleGraphics();
        var simpleFont = _exchangeServerController.Value.GetSimpleFont();

        // Users with no records add nothing. For example, user A with two Vm records and user B
        // with one AzureVm record give two groups, so two sheets.
        foreach (var group in model.Users.SelectMany(user => user.Records.Select(item => new { User = user, Record = item })).GroupBy(item => item.Record.TypeId).OrderBy(group => group.Key))
        {
            var sheetPart = workBook.AddNewPart<WorksheetPart>();
            var columns = new Columns();
            var sheetData = new SheetData();

            sheetPart.Worksheet = new Worksheet();
            // This runs before Columns and SheetData are appended, so whatever it adds to the
            // worksheet comes before them in element order.
            OpenXMLUtils.AddFrozenHeaderRow(ref sheetPart);
            sheetPart.Worksheet.AppendChild(columns);
            sheetPart.Worksheet.AppendChild(sheetData);

            // The relationship id is what links the Sheet entry appended below to this worksheet
            // part.
            var xmlid = workBook.GetIdOfPart(sheetPart);

            // Rows are 1-based; the header takes row 1 and data starts at row 2.
            uint row = 1;
            // Each type-specific header block below must list its columns in the same order as the
            // matching values block in the record loop, or cells land under the wrong heading. For
            // an AzureVm sheet this gives 6 + 3 = 9 columns.
            var header = new List<string> { "Customer", "Name", "Type", "Result", "Result Reason", "Status" };

            if (group.Key == AzureProtectedItemType.Vm)
                header.AddRange(new[] { "On-Premise Recovery Points Latest", "On-Premise Recovery Points Oldest",
                    "On-Premise Recovery Points Total", "Disk Storage Used, GB", "Total Disk Storage Size, GB",
                    "Cloud Recovery Points Latest", "Cloud Recovery Points Oldest", "Cloud Recovery Points Total" });
            if (group.Key == AzureProtectedItemType.AzureVm)
                header.AddRange(new[] { "Restore Points Count", "Last Backup Status", "Last Backup Time" });
            if (group.Key == AzureProtectedItemType.MabFileFolder)
                header.AddRange(new[] { "Last Backup Status", "Last Backup Time", "Recovery Points Latest",
                    "Recovery Points Oldest", "Recovery Points Total" });
            if (group.Key == AzureProtectedItemType.ReplcatedVm)
                header.AddRange(new[] { "Last Heartbeat", "Replication Health", "RPO In Seconds", "Last RPO Calculated Time",
                    "Error Message", "Possible Causes", "Recommended Action" });
            if (group.Key == AzureProtectedItemType.SqlInAzureVmDatabase)
                header.AddRange(new[] { "Azure Status", "Last Long Term Backup Time", "Earliest Short Term Restore Date",
                    "Short Term Retention Days" });
            if (group.Key == AzureProtectedItemType.StorageAccount)
                header.AddRange(new[] { "Provisioning Status", "Protection Status", "Restorable Days Count", "Restorable From", "Restorable To" });
            if (group.Key == AzureProtectedItemType.ClassicStorageAccountFileShare)
                header.AddRange(new[] { "Last Backup Status", "Last Backup Time", "Archive Enabled", "Recovery Points Oldest", "Recovery Points Total" });
            if (group.Key == AzureProtectedItemType.M365)
                header.AddRange(new[] { "Unit Type", "Protection Status", "Last Restore Point", "Oldest Restore Point", "Email / Site URL", "Created", "Last Modified", "Error" });

            // The post-increment writes the header at row 1 and leaves row at 2. The header's
            // widths become the starting widths for the whole sheet.
            var headerRow = _exchangeServerController.Value.SingleRow(simpleGraphics, simpleFont, out var widths, row++, header.ToArray());

            // Overrides whatever style SingleRow gave each header cell.
            foreach (var cell in headerRow.Elements<Cell>())
                cell.StyleIndex = OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL;

            sheetData.AppendChild(headerRow);

            // ReSharper disable once PossibleMultipleEnumeration
            var name = group.Key == AzureProtectedItemType.M365
                ? "Microsoft 365 Backup"
                // ReSharper disable once PossibleMultipleEnumeration
                : group.FirstOrDefault()?.Record?.TypeName;

            // The sheet name is fixed for M365 and otherwise comes from the first record's
            // TypeName, which may be null.
            sheets.Append(new Sheet { Id = xmlid, SheetId = sheetId++, Name = name });

            // Sorting is by user name first, then by record name within each user.
            foreach (var item in group.OrderBy(g => g.User.Name).ThenBy(i => i.Record.Name))
            {
                var record = item.Record;
                var user = item.User;

                // The first six values line up with the six common header columns.
                var values = new List<string> { user.Name, record.Name, record.TypeName, record.Result, record.Reason, record.Status };

                // Two count fields map to the "Total" headers here: DiskRestorePointsCount to the
                // on-premise total and RestorePointsCount to the cloud total.
                if (group.Key == AzureProtectedItemType.Vm)
                    values.AddRange(new[] { record.DpmDiskRecoveryPointLatest, record.DpmDiskRecoveryPointOldest, record.DiskRestorePointsCount,
                        record.DpmDiskStorageUsed, record.DpmTotalDiskStorageSize, record.DpmCloudRecoveryPointLatest,
                        record.DpmCloudRecoveryPointOldest, record.RestorePointsCount });
                if (group.Key == AzureProtectedItemType.AzureVm)
                    values.AddRange(new[] { record.RestorePointsCount, record.VmLastBackupStatus, record.VmLastBackupTime });
                if (group.Key == AzureProtectedItemType.MabFileFolder)
                    values.AddRange(new[] { record.BackupAgentLastBackupStatus, record.BackupAgentLastBackupTime,
                        record.BackupAgentRecoveryPointLatest, record.BackupAgentRecoveryPointOldest, record.RestorePointsCount });
                if (group.Key == AzureProtectedItemType.ReplcatedVm)
                    values.AddRange(new[] { record.ReplicationItemLastHeartbeat, record.ReplicationItemReplicationHealth, record.ReplicationItemRpoInSeconds,
                        record.ReplicationItemLastRpoCalculatedTime, record.ReplicationItemErrorMessage, record.ReplicationItemPossibleCauses,
                        record.ReplicationItemRecommendedAction });
                if (group.Key == AzureProtectedItemType.SqlInAzureVmDatabase)
                    values.AddRange(new[] { record.SqlStatus, record.SqlLastBackupTime, record.SqlEarliestRestoreDate, record.SqRetentionDays });
                if (group.Key == AzureProtectedItemType.StorageAccount)
                    values.AddRange(new[] { record.StorageProvisioningStatus, record.StorageProtectionStatus, record.StorageRestorableDaysCount, record.StorageRestorableFrom, record.StorageRestorableTo });
                if (group.Key == AzureProtectedItemType.ClassicStorageAccountFileShare)
                    values.AddRange(new[] { record.AzureFileShareLastBackupStatus, record.AzureFileShareLastBackupTime, record.AzureFileShareIsArchiveEnabled,
                        record.AzureFileShareRecoveryPointOldest, record.AzureFileShareRecoveryPointTotal });
                if (group.Key == AzureProtectedItemType.M365)
                    values.AddRange(new[] { record.M365UnitType, record.M365ProtectionStatus, record.M365LastRestorePoint, record.M365OldestRestorePoint, record.M365Email,
                        record.M365CreatedDateTime, record.M365LastModifiedDateTime, record.M365Error });

                sheetData.AppendChild(_exchangeServerController.Value.SingleRow(simpleGraphics, simpleFont, out var newWidths, row++, values.ToArray()));

                // widths is the list later turned into Column elements, so each data row's widths
                // are folded into it here.
                _exchangeServerController.Value.MergeColumnInfo(widths, newWidths);
            }

            // Column indexes are 1-based, and each Column has Min equal to Max, so it covers
            // exactly one column.
            uint columnIndex = 1;

            foreach (var width in widths)
            {
                var column = new Column
                {
                    Min = columnIndex,
                    Max = columnIndex,
                    BestFit = new BooleanValue(true)
                };

                columnIndex++;

                // CustomWidth marks the merged width as the one to apply, alongside the BestFit
                // flag set above.
                column.Width = new DoubleValue(width);
                column.CustomWidth = new BooleanValue(true);

                columns.AppendChild(column);
            }
        }
        
        // Save runs before the stream is copied so the parts it writes are in the returned bytes.
        document.Save();

        var array = stream.ToArray();

        // Only the byte length is logged, not the contents.
        _taskManager.Write($"Attachment length = {array.Length}");

        return array;
    }
}
