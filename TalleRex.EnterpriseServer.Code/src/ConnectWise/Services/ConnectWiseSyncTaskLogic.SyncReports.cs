/*
 * Builds Excel reports from ConnectWise sync task results. Counting helpers tally ticket and
 * contact report items by action, by type or by a predicate. The two generators flatten
 * per-customer report data into rows, sort them, and render them through the Exchange server
 * controller's spreadsheet helpers. Contacts data is split across three sheets by item type.
 * Tickets data goes to one sheet whose third column shows either the organization or the space,
 * depending on whether the run is package based. Both generators return null instead of a workbook
 * when empty notifications are disabled and there are no rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Providers.Base;
using Exception = System.Exception;
using TalleRex.EnterpriseServer.Base.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
{
    /// <summary>
    /// Sums the items whose Action matches across every ticket report entry; a null sequence gives
    /// 0, and an entry with null Items adds 0. For example, entries with 3 and 1 matching items
    /// yield 4.
    /// </summary>
    private static int CalculateTicketsInfoItems(IEnumerable<ConnectWiseSyncTicketsInfoReportData> ticketsInfoReportData, ConnectWiseSyncTicketsInfoReportDataItemAction action)
    {
        if (ticketsInfoReportData == null)
            return 0;
        return ticketsInfoReportData.Sum(t => t.Items?.Count(x => x.Action == action) ?? 0);
    }

    /// <summary>
    /// Same tally as the overload above, but an item counts only when both its Action and its Type
    /// match.
    /// </summary>
    private static int CalculateTicketsInfoItems(IEnumerable<ConnectWiseSyncTicketsInfoReportData> ticketsInfoReportData, ConnectWiseSyncTicketsInfoReportDataItemAction action, ConnectWiseSyncTicketsInfoReportDataItemType type)
    {
        if (ticketsInfoReportData == null)
            return 0;
        return ticketsInfoReportData.Sum(t => t.Items?.Count(x => x.Action == action && x.Type == type) ?? 0);
    }

    /// <summary>
    /// Counts contact items across all task report data that satisfy the predicate; null
    /// ContactsReportData or null Items add 0 rather than throwing.
    /// </summary>
    internal static int CountContactsReportItems(IEnumerable<ConnectWiseSyncTaskReportData> reportData, Func<ConnectWiseSyncContactsReportDataItem, bool> predicate)
    {
        if (reportData == null)
            return 0;
        return reportData.Sum(r => r.ContactsReportData?.Items?.Count(predicate) ?? 0);
    }

    private byte[] GenerateContactsSyncReport(List<ConnectWiseSyncTaskReportData> reportData, bool disableEmptyNotifications)
    {
        // The sort fixes row order once: by customer, then organization, item type and identifier.
        // Each sheet below filters this list, so every sheet inherits that order.
        var excelData = PrepareReportExcelDataForContactsSyncReport(reportData).OrderBy(c => c.CustomerUsername).ThenBy(c => c.OrganizationName).ThenBy(c => c.ItemType).ThenBy(c => c.Identifier).ToList();

        // Projection for the main and not-matched sheets; its nine values line up position by
        // position with syncHeader.
        string[] SyncColumns(ConnectWiseSyncContactsReportExcelData i) =>
        [
            i.CustomerUsername, i.CustomerName, i.OrganizationName, i.ItemType, i.Identifier, i.Action, i.SourceApplication, i.DestinationApplication, i.ErrorMessage
        ];

        // Projection for the duplicate sheet; its seven values line up with duplicateHeader, so
        // Identifier appears under "User Email".
        string[] DuplicateColumns(ConnectWiseSyncContactsReportExcelData j) =>
        [
            j.CustomerUsername, j.CustomerName, j.OrganizationName, j.Identifier, j.Issue, j.ContactsFound, j.ContactUsed
        ];

        // With disableEmptyNotifications false, an empty list still produces a workbook with three
        // header-only sheets.
        if (disableEmptyNotifications && !excelData.Any())
            return null;

        var graphics = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
        var simpleFont = _exchangeServerController.Value.GetSimpleFont();

        // ItemType is stored in the rows as the enum name text, so the filters compare against
        // these strings.
        var notMatchedType = ConnectWiseSyncContactsReportDataItemType.NotMatchedContact.ToString();
        var duplicateType = ConnectWiseSyncContactsReportDataItemType.DuplicateContact.ToString();

        string[] syncHeader = ["Customer", "Customer Name", "Organization Name", "Item Type", "Identifier", "Action", "Source Application", "Destination Application", "Error Message"];
        string[] duplicateHeader = ["Customer", "Customer Name", "Organization Name", "User Email", "Issue", "Contacts Found", "Contact Used"];

        // The first sheet takes every item that is neither NotMatchedContact nor DuplicateContact,
        // so each row lands in exactly one of the three sheets.
        var sheets = new List<GenerateExcelReportGeneralSheetModel>
        {
            BuildContactsSyncReportSheet(graphics,
                simpleFont,
                "Contacts Sync Report",
                syncHeader,
                excelData.Where(x => x.ItemType != notMatchedType && x.ItemType != duplicateType), SyncColumns),
            BuildContactsSyncReportSheet(graphics,
                simpleFont,
                "Not Matched Contacts",
                syncHeader,
                excelData.Where(x => x.ItemType == notMatchedType), SyncColumns),
            BuildContactsSyncReportSheet(graphics,
                simpleFont,
                "Duplicate Contacts",
                duplicateHeader,
                excelData.Where(x => x.ItemType == duplicateType), DuplicateColumns)
        };

        return _exchangeServerController.Value.GenerateExcelReportGeneral(sheets);
    }

    private GenerateExcelReportGeneralSheetModel BuildContactsSyncReportSheet(
        Graphics g, Font f, string sheetName, string[] header, IEnumerable<ConnectWiseSyncContactsReportExcelData> rows, Func<ConnectWiseSyncContactsReportExcelData, string[]> columns)
    {
        // The header is written at row 1; the post-increment makes data rows continue from row 2
        // in order.
        uint rowIndex = 1;
        var headerRow = _exchangeServerController.Value
            .SingleRow(g, f, out var columnInfo, rowIndex++, header);

        var dataRows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();
        foreach (var item in rows)
        {
            var row = _exchangeServerController.Value
                .SingleRowMultiLineCellValues(g, f, out var columnInfo2, rowIndex++, columns(item));
            // Folds each data row's column info into the header's columnInfo, so the sheet's final
            // column info reflects the header and every row.
            _exchangeServerController.Value.MergeColumnInfo(columnInfo, columnInfo2);
            dataRows.Add(row);
        }

        return new GenerateExcelReportGeneralSheetModel
        {
            SheetName = sheetName,
            HeaderRow = headerRow,
            DataRows = dataRows.ToArray(),
            ColumnInfo = columnInfo
        };
    }

    private List<ConnectWiseSyncContactsReportExcelData> PrepareReportExcelDataForContactsSyncReport(List<ConnectWiseSyncTaskReportData> reportData)
    {
        var excelData = new List<ConnectWiseSyncContactsReportExcelData>();
        // Null or empty input yields an empty list, never null, so callers can sort and filter it
        // directly.
        if (reportData == null || reportData.Count == 0)
            return excelData;

        // Any exception, such as a null Customer or Organization, is logged, and the rows
        // collected up to that point are returned. The report can therefore be partial without
        // failing.
        try
        {
            foreach (var item in reportData)
            {
                if (item.ContactsReportData == null || item.ContactsReportData.Items == null || !item.ContactsReportData.Items.Any())
                    continue;

                foreach (var reportDataItem in item.ContactsReportData.Items)
                {
                    var customerUsername = item.Customer.UserName;
                    // Missing name parts become empty strings, so a first name "Ann" with no last
                    // name gives "Ann " with a trailing space.
                    var customerName = (item.Customer.FirstName ?? string.Empty) + " " + (item.Customer.LastName ?? string.Empty);
                    var organizationName = item.Organization.Name;
                    excelData.Add(new ConnectWiseSyncContactsReportExcelData
                    {
                        CustomerUsername = customerUsername,
                        CustomerName = customerName,
                        OrganizationName = organizationName,
                        ItemType = reportDataItem.Type.ToString(),
                        Identifier = reportDataItem.Identifier,
                        Action = reportDataItem.Action.GetDescription(),
                        SourceApplication = reportDataItem.SourceApplication.GetDescription(),
                        DestinationApplication = reportDataItem.DestinationApplication.GetDescription(),
                        ErrorMessage = reportDataItem.ErrorMessage,
                        Issue = reportDataItem.Issue,
                        ContactsFound = reportDataItem.ContactsFound,
                        ContactUsed = reportDataItem.ContactUsed
                    });
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on PrepareReportExcelDataForContactsSyncReport.");
        }

        return excelData;
    }

    private byte[] GenerateTicketsSyncReport(IEnumerable<ConnectWiseSyncTaskReportData> reportData, bool disableEmptyNotifications, bool isSyncRunBasedOnPackages)
    {
        // The second sort key follows the same switch as the third column, so rows are grouped by
        // whichever of organization or space name is shown.
        var excelData = PrepareReportExcelDataForTicketsSyncReport(reportData).OrderBy(c => c.CustomerUsername).ThenBy(c => !isSyncRunBasedOnPackages ? c.OrganizationName : c.SpaceName).ThenBy(c => c.ItemType).ThenBy(c => c.Action).ThenBy(c => c.TicketId).ThenBy(c => c.Summary).ToList();

        if (disableEmptyNotifications && !excelData.Any())
            return null;

        var graphics = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
        var simpleFont = _exchangeServerController.Value.GetSimpleFont();

        // Fifteen columns; the third header changes with isSyncRunBasedOnPackages and must stay
        // aligned with the dataCells list below.
        string[] header = ["Customer", "Customer Name", !isSyncRunBasedOnPackages ? "Organization Name" : "Space Name", "Item Type", "Action", "Ticket Id", "Summary", "Initial Description", "Company Identifier", "Board Name", "Type Name", "Sub Type Name", "Priority Name", "Budget Hours", "Contact Email Address"];

        uint rowIndex = 1;
        var rowHeader = _exchangeServerController.Value.SingleRow(graphics, simpleFont, out var columnInfo, rowIndex++, header);
        var rows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();
        foreach (var item in excelData)
        {
            var dataCells = new List<string>
            {
                item.CustomerUsername,
                item.CustomerName,
                !isSyncRunBasedOnPackages ? item.OrganizationName : item.SpaceName,
                item.ItemType,
                item.Action,
                item.TicketId,
                item.Summary,
                item.InitialDescription,
                item.CompanyIdentifier,
                item.BoardName,
                item.TypeName,
                item.SubTypeName,
                item.PriorityName,
                item.BudgetHours,
                item.ContactEmailAddress
            };
            // Data rows start at row 2, after the header written at row 1.
            var row = _exchangeServerController.Value.SingleRowMultiLineCellValues(graphics, simpleFont, out var columnInfo2, rowIndex++, dataCells.ToArray());
            // Index 7 is Initial Description: each row's entry is replaced with the header's
            // before merging, so description text does not change that column's info.
            columnInfo2[7] = columnInfo[7];
            _exchangeServerController.Value.MergeColumnInfo(columnInfo, columnInfo2);
            rows.Add(row);
        }

        // Uses the single-sheet overload, unlike the contacts report, which passes a list of sheet
        // models.
        return _exchangeServerController.Value.GenerateExcelReportGeneral("Tickets Sync Report", rowHeader, rows.ToArray(), columnInfo);
    }
}
