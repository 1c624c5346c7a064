/*
 * Builds an Excel workbook, returned as bytes, that lists devices on one sheet named Unmanaged
 * Devices. GetReportData registers a date cell style. GetReportSheets then fills the eleven
 * columns that GetReportColumns creates, adding one value per device to every column so that each
 * device forms one row. Text values pass through RemoveInvalidXmlChars before they reach the
 * generator, and the activity time is stored as a number that uses the date style.
 */
using System.Globalization;
using System.Xml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;

public class AgentlessDevicesReportManager : ReportManager
{
    #region Methods

    #region Public

    /// <summary>
    /// Returns the finished workbook. With an empty array the sheet has its columns but no values.
    /// The await on an already completed task means the method does all its work synchronously, and
    /// the returned task is complete when it returns.
    /// </summary>
    public async Task<byte[]> GetReportData(ManagedDeviceInfo[] data)
    {
        await Task.CompletedTask;
        ExcelReportGenerator generator = new();

        // Registers a cell format using SpreadsheetML built-in number format 22, a date-and-time
        // format, and keeps the returned index so the Last Activity cells can reference it.
        UInt32Value dateStyleIndex = generator.AddCellFormat(new CellFormat()
        {
            NumberFormatId = 22,
            ApplyNumberFormat = true
        });
        generator.SetReportData(GetReportSheets(data, dateStyleIndex));

        // Generate produces the workbook, which is copied into a new byte array for the caller.
        return generator.Generate().ToArray();
    }

    #endregion

    #region Private

    /// <summary>
    /// Fills the columns by position, so sheet[0] through sheet[10] must stay in the same order as
    /// the yields in GetReportColumns. Every element of data has to be an AadDevice, because the
    /// cast used for the name throws InvalidCastException otherwise.
    /// </summary>
    private ExcelSheetReportData[] GetReportSheets(ManagedDeviceInfo[] data, uint dateStyleIndex)
    {
        ExcelSheetColumn[] sheet = GetReportColumns().ToArray();

        foreach (ManagedDeviceInfo device in data)
        {
            sheet[0].Values.Add(RemoveInvalidXmlChars(((AadDevice)device).DisplayName ?? string.Empty));
            sheet[1].Values.Add(RemoveInvalidXmlChars(device.DeviceId ?? string.Empty));
            sheet[2].Values.Add(RemoveInvalidXmlChars(device.ObjectId ?? string.Empty));
            // Formatted with the invariant culture so the text does not vary with the server's
            // regional settings.
            sheet[3].Values.Add(device.Enabled.ToString(CultureInfo.InvariantCulture));
            sheet[4].Values.Add(RemoveInvalidXmlChars(device.OperatingSystem ?? string.Empty));
            sheet[5].Values.Add(RemoveInvalidXmlChars(device.Version ?? string.Empty));
            sheet[6].Values.Add(RemoveInvalidXmlChars(device.JoinType ?? string.Empty));
            sheet[7].Values.Add(RemoveInvalidXmlChars(device.Owner ?? string.Empty));
            sheet[8].Values.Add(RemoveInvalidXmlChars(device.Ownership ?? string.Empty));
            sheet[9].Values.Add(RemoveInvalidXmlChars(device.UserPrincipalName ?? string.Empty));
            // Both branches add exactly one value, which keeps this column the same length as the
            // others. A missing activity becomes an empty cell.
            if (device.Activity.HasValue)
            {
                // Converts to UTC and then to an OLE Automation date: whole days since the OLE
                // epoch plus the time of day as a fraction, so noon adds 0.5 to the day number.
                sheet[10].AddCell(device.Activity.Value.UtcDateTime.ToOADate().ToString(CultureInfo.InvariantCulture), dateStyleIndex);
            }
            else
            {
                sheet[10].Values.Add(string.Empty);
            }
        }

        return
        [
            new ExcelSheetReportData
            {
                Columns = sheet,
                Name = "Unmanaged Devices"
            }
        ];
    }

    /// <summary>
    /// Yields the eleven columns, all 25 wide. Only Last Activity passes CellValues.Number,
    /// matching the numeric OADate strings put into it.
    /// </summary>
    private IEnumerable<ExcelSheetColumn> GetReportColumns()
    {
        yield return CreateExcelSheetColumn("Name", 25);
        yield return CreateExcelSheetColumn("Device ID", 25);
        yield return CreateExcelSheetColumn("Object ID", 25);
        yield return CreateExcelSheetColumn("Enabled", 25);
        yield return CreateExcelSheetColumn("OS", 25);
        yield return CreateExcelSheetColumn("Version", 25);
        yield return CreateExcelSheetColumn("Join Type", 25);
        yield return CreateExcelSheetColumn("Owner", 25);
        yield return CreateExcelSheetColumn("Ownership", 25);
        yield return CreateExcelSheetColumn("User Principal Name", 25);
        yield return CreateExcelSheetColumn("Last Activity", 25, CellValues.Number);
    }

    /// <summary>
    /// Keeps only characters that XmlConvert.IsXmlChar accepts, so control characters are removed
    /// before the text is written into the workbook's XML. Each UTF-16 char is tested on its own,
    /// so surrogate pairs such as emoji are dropped as well.
    /// </summary>
    private string RemoveInvalidXmlChars(string text)
    {
        return new string(text.Where(XmlConvert.IsXmlChar).ToArray());
    }

    #endregion

    #endregion
}
