using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.Providers.Base.HostedSolution;
using Font = System.Drawing.Font;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// The spreadsheet helpers every report builds on: rows of text cells whose measured widths size
/// the columns, the shared stylesheet and the workbook itself.
/// </summary>
public partial class ExchangeServerController
{
    // Cell formats of GenerateStylesheet after the default format 0: the three header formats
    // OpenXMLUtils names (1-3), then a date-time and a wrapped-text format.
    private const uint CellStyleDateTime = 4;
    private const uint CellStyleWrapText = 5;

    // Excel's column width unit is the width of one digit of the default font (7 pixels for
    // Calibri 11); a column gets two more for its margins.
    private const double PixelsPerCharacter = 7d;
    private const double ColumnPadding = 2d;

    /// <summary>
    /// A graphics surface to measure text on. Where GDI+ is not available (System.Drawing works on
    /// Windows only) there is none, and the row builders measure by character count instead.
    /// </summary>
    public Graphics GetSimpleGraphics(GraphicsUnit unit = GraphicsUnit.Pixel)
    {
        if (!OperatingSystem.IsWindows())
        {
            return null;
        }

        Graphics graphics = Graphics.FromImage(new Bitmap(1, 1));
        graphics.PageUnit = unit;
        return graphics;
    }

    /// <summary>
    /// The reports' font (Calibri 11, Excel's default); none where GDI+ is not available.
    /// </summary>
    public Font GetSimpleFont()
    {
        return OperatingSystem.IsWindows() ? new Font("Calibri", 11) : null;
    }

    /// <summary>
    /// The width of the text in Excel column units.
    /// </summary>
    private static double MeasureColumnWidth(Graphics g, Font f, string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return ColumnPadding;
        }

        if (g == null || f == null)
        {
            return text.Length + ColumnPadding;
        }

        return Math.Ceiling(g.MeasureString(text, f).Width / PixelsPerCharacter) + ColumnPadding;
    }

    public Row SingleRow(Graphics g, Font f, out List<double> rcInfo, uint id, params string[] rowData)
    {
        rcInfo = new List<double>();
        var row = new Row { RowIndex = id };
        for (int i = 0; i < rowData.Length; i++)
        {
            string value = rowData[i] ?? string.Empty;
            row.AppendChild(CreateTextCell(i + 1, id, value));
            rcInfo.Add(MeasureColumnWidth(g, f, value));
        }

        return row;
    }

    /// <summary>
    /// Like SingleRow, but a value may hold several lines: its cell wraps, the column is as wide as
    /// the widest line and the row as high as the most lines.
    /// </summary>
    public Row SingleRowMultiLineCellValues(Graphics g, Font f, out List<double> rcInfo, uint id, params string[] rowData)
    {
        rcInfo = new List<double>();
        var row = new Row { RowIndex = id };
        int maxLines = 1;
        for (int i = 0; i < rowData.Length; i++)
        {
            string value = rowData[i] ?? string.Empty;
            string[] lines = value.Replace("\r\n", "\n").Split('\n');
            maxLines = Math.Max(maxLines, lines.Length);

            Cell cell = CreateTextCell(i + 1, id, value);
            if (lines.Length > 1)
            {
                cell.StyleIndex = CellStyleWrapText;
            }

            row.AppendChild(cell);
            rcInfo.Add(lines.Max(line => MeasureColumnWidth(g, f, line)));
        }

        if (maxLines > 1)
        {
            // 15 points is the height of one line of the default font.
            row.Height = maxLines * 15d;
            row.CustomHeight = true;
        }

        return row;
    }

    private Cell CreateTextCell(int columnNumber, uint rowIndex, string value)
    {
        return new Cell
        {
            CellReference = GetExcelColumnName(columnNumber) + rowIndex,
            DataType = CellValues.String,
            CellValue = new CellValue(value)
        };
    }

    /// <summary>
    /// Each column of dst becomes the wider of dst's and src's; columns only src has are added.
    /// </summary>
    public void MergeColumnInfo(List<double> dst, List<double> src)
    {
        for (int i = 0; i < src.Count; i++)
        {
            if (i < dst.Count)
            {
                dst[i] = Math.Max(dst[i], src[i]);
            }
            else
            {
                dst.Add(src[i]);
            }
        }
    }

    /// <summary>
    /// The letters of a 1-based column number: 1 is A, 26 is Z, 27 is AA.
    /// </summary>
    public string GetExcelColumnName(int colNum)
    {
        string name = string.Empty;
        while (colNum > 0)
        {
            int modulo = (colNum - 1) % 26;
            name = (char)('A' + modulo) + name;
            colNum = (colNum - modulo - 1) / 26;
        }

        return name;
    }

    /// <summary>
    /// The reports' styles: format 0 plain, 1 bold with a border on every side (headers), 2 and 3
    /// the same on a green and a red background, 4 a date and time, 5 wrapped text, 6 wrapped text on the red background.
    /// </summary>
    public Stylesheet GenerateStylesheet() => OpenXMLUtils.GenerateStyleSheet();

    public byte[] GenerateExcelReportGeneral(string sheetName, Row headerRow, Row[] dataRows, List<double> columnInfo,
        Row headerRow2 = null, bool? skipDefaultHeaderFormatting = null)
    {
        return GenerateExcelReportGeneral(new List<GenerateExcelReportGeneralSheetModel>
        {
            new GenerateExcelReportGeneralSheetModel
            {
                SheetName = sheetName,
                HeaderRow = headerRow,
                DataRows = dataRows,
                ColumnInfo = columnInfo
            }
        }, headerRow2, skipDefaultHeaderFormatting == true);
    }

    public byte[] GenerateExcelReportGeneral(List<GenerateExcelReportGeneralSheetModel> sheetsData)
    {
        return GenerateExcelReportGeneral(sheetsData, null, false);
    }

    /// <summary>
    /// One worksheet a model: its header row (and the second header row, when given) bold and
    /// frozen unless skipDefaultHeaderFormatting, then the data rows, the columns as wide as
    /// columnInfo says.
    /// </summary>
    private byte[] GenerateExcelReportGeneral(List<GenerateExcelReportGeneralSheetModel> sheetsData, Row headerRow2, bool skipDefaultHeaderFormatting)
    {
        using var stream = new MemoryStream();
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
            stylesPart.Stylesheet = GenerateStylesheet();
            Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());

            uint sheetId = 1;
            foreach (GenerateExcelReportGeneralSheetModel sheetData in sheetsData)
            {
                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                worksheetPart.Worksheet = new Worksheet();
                OpenXMLUtils.AddFrozenHeaderRow(ref worksheetPart, headerRow2 == null ? 1d : 2d);

                Columns columns = new Columns();
                List<double> columnInfo = sheetData.ColumnInfo ?? new List<double>();
                for (int i = 0; i < columnInfo.Count; i++)
                {
                    columns.AppendChild(new Column { Min = (uint)(i + 1), Max = (uint)(i + 1), Width = columnInfo[i], CustomWidth = true });
                }

                if (columns.HasChildren)
                {
                    worksheetPart.Worksheet.AppendChild(columns);
                }

                SheetData data = worksheetPart.Worksheet.AppendChild(new SheetData());
                foreach (Row header in new[] { sheetData.HeaderRow, headerRow2 }.Where(r => r != null))
                {
                    if (!skipDefaultHeaderFormatting)
                    {
                        foreach (Cell cell in header.Elements<Cell>().Where(c => c.StyleIndex == null))
                        {
                            cell.StyleIndex = OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL;
                        }
                    }

                    data.AppendChild(header.CloneNode(true));
                }

                foreach (Row row in sheetData.DataRows ?? new Row[0])
                {
                    data.AppendChild(row.Parent == null ? row : row.CloneNode(true));
                }

                sheets.AppendChild(new Sheet
                {
                    Id = workbookPart.GetIdOfPart(worksheetPart),
                    SheetId = sheetId++,
                    Name = string.IsNullOrEmpty(sheetData.SheetName) ? "Sheet" + sheetId : sheetData.SheetName
                });
            }

            workbookPart.Workbook.Save();
        }

        return stream.ToArray();
    }

    /// <summary>
    /// The rows of the first worksheet, each as its cells' texts (shared strings resolved); a cell
    /// the row skips is an empty text, so each value keeps its column.
    /// </summary>
    public List<List<string>> ImportExcelReport(byte[] report)
    {
        var result = new List<List<string>>();
        using var stream = new MemoryStream(report);
        using SpreadsheetDocument document = SpreadsheetDocument.Open(stream, false);

        WorkbookPart workbookPart = document.WorkbookPart;
        Sheet sheet = workbookPart.Workbook.Sheets.Elements<Sheet>().FirstOrDefault();
        if (sheet == null)
        {
            return result;
        }

        var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
        SharedStringTable sharedStrings = workbookPart.SharedStringTablePart?.SharedStringTable;

        foreach (Row row in worksheetPart.Worksheet.Descendants<Row>())
        {
            var values = new List<string>();
            foreach (Cell cell in row.Elements<Cell>())
            {
                int column = GetColumnNumber(cell.CellReference?.Value);
                while (column > 0 && values.Count < column - 1)
                {
                    values.Add(string.Empty);
                }

                values.Add(GetCellText(cell, sharedStrings));
            }

            result.Add(values);
        }

        return result;
    }

    private static string GetCellText(Cell cell, SharedStringTable sharedStrings)
    {
        if (cell.DataType?.Value == CellValues.SharedString && sharedStrings != null
            && int.TryParse(cell.CellValue?.Text, out int index))
        {
            return sharedStrings.ElementAt(index).InnerText;
        }

        if (cell.DataType?.Value == CellValues.InlineString)
        {
            return cell.InlineString?.InnerText ?? string.Empty;
        }

        return cell.CellValue?.Text ?? string.Empty;
    }

    /// <summary>
    /// The 1-based column number of a cell reference such as "AB12"; 0 without one.
    /// </summary>
    private static int GetColumnNumber(string cellReference)
    {
        int column = 0;
        foreach (char c in cellReference ?? string.Empty)
        {
            if (!char.IsLetter(c))
            {
                break;
            }

            column = column * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
        }

        return column;
    }

    /// <summary>
    /// The label of a location's subtotal row.
    /// </summary>
    public string SubTotalString(string locationName, int locationUsersCount)
    {
        return $"{locationName}: {locationUsersCount} users";
    }

    /// <summary>
    /// Appends a bold one-cell total row at rowId and returns the next row id.
    /// </summary>
    public uint AddTotalRow(Graphics g, Font f, uint rowId, string subTotalString, SheetData data)
    {
        data.AppendChild(GenerateUsersListTotalRow(ref rowId, g, f, subTotalString));
        return rowId;
    }

    /// <summary>
    /// A bold one-cell row with the text at rowId; rowId moves on to the next row.
    /// </summary>
    public Row GenerateUsersListTotalRow(ref uint rowId, Graphics g, Font f, string subTotalString)
    {
        Row row = SingleRow(g, f, out _, rowId++, subTotalString);
        foreach (Cell cell in row.Elements<Cell>())
        {
            cell.StyleIndex = OpenXMLUtils.CELL_STYLE_BOLD_BORDER_ALL;
        }

        return row;
    }

    /// <summary>
    /// The header of the web site pointers report, one column a value its rows give.
    /// </summary>
    public Row GenerateCheckWebSitePointersHeaderRow(ref uint rowId, Graphics g, Font f, out List<double> columnInfo)
    {
        return SingleRow(g, f, out columnInfo, rowId++,
            "Customer Name", "Site Name", "Public Server Address", "Current Address", "Status");
    }

    /// <summary>
    /// An account's row: its display name, primary address, account type and, when given, its
    /// group.
    /// </summary>
    public Row CreateExchangeAccountDataRow(Graphics g, Font f, out List<double> rcInfo, uint id,
        ExchangeAccount account, string groupName = null)
    {
        var values = new List<string> { account.DisplayName, account.PrimaryEmailAddress, account.AccountType.ToString() };
        if (groupName != null)
        {
            values.Insert(0, groupName);
        }

        return SingleRow(g, f, out rcInfo, id, values.ToArray());
    }
}
