/*
 * Builds an Excel workbook in memory from sheet descriptions, one worksheet per entry, each with a
 * bold header row and one data row per value index. Callers pass the data through the constructor
 * or SetReportData, may register extra cell formats with AddCellFormat, and then call Generate.
 * Generate creates the package, and InitializeWorkbook writes the shared stylesheet and empty
 * sheets. AddHeaderRow and AddRows then fill each sheet, matching it back to its data by name.
 * Cell values can carry inline markers such as "_bold:" that are stripped and turned into a style
 * index from the fixed format list in GenerateStyleSheet.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.Reports;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.Reports
{
    /// <summary>
    /// Class ExcelReportGenerator.
    /// Implements the <see cref="TalleRex.EnterpriseServer.Base.Reports.IReportGenerator" />
    /// </summary>
    /// <seealso cref="TalleRex.EnterpriseServer.Base.Reports.IReportGenerator" />
    public class ExcelReportGenerator : IReportGenerator
    {
        #region Variables del generador de reportes / Replace fields in excel for special format

        /// <summary>
        /// The bold
        /// </summary>
        public static readonly string Bold = "_bold:";
        /// <summary>
        /// The light
        /// </summary>
        public static readonly string Light = "_light:";
        /// <summary>
        /// The column number
        /// </summary>
        public static readonly string ColumnNumber = "_columnNumber:";
        /// <summary>
        /// The number4
        /// </summary>
        public static readonly string Number4 = "_number4:";
        /// <summary>
        /// The number2
        /// </summary>
        public static readonly string Number2 = "_number2:";
        /// <summary>
        /// The right align
        /// </summary>
        public static readonly string RightAlign = "_rightalign:";
        /// <summary>
        /// The center align
        /// </summary>
        public static readonly string CenterAlign = "_centeralign:";
        /// <summary>
        /// The red
        /// </summary>
        public static readonly string Red = "_redcolor:";
        /// <summary>
        /// The green
        /// </summary>
        public static readonly string Green = "_greencolor:";

        #endregion

        #region Variables del motor de Excel

        /// <summary>
        /// The invalid XML chars
        /// </summary>
        private static readonly Regex _invalidXMLChars = new (@"(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|[\x00-\x08\x0B\x0C\x0E-\x1F\x7F-\x9F\uFEFF\uFFFE\uFFFF]", RegexOptions.Compiled);
        /// <summary>
        /// The report data
        /// </summary>
        private IEnumerable<ExcelSheetReportData> _reportData;
        /// <summary>
        /// The workbook
        /// </summary>
        private SpreadsheetDocument _workbook;
        /// <summary>
        /// The pattern
        /// </summary>
        private readonly string _pattern = @"_\w+:";

        #endregion

        #region Constructuirs y encapsulados

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelReportGenerator"/> class.
        /// </summary>
        public ExcelReportGenerator() { StyleSheet = GenerateStyleSheet(); }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelReportGenerator"/> class.
        /// </summary>
        /// <param name="reportData">The report data.</param>
        public ExcelReportGenerator(IEnumerable<ExcelSheetReportData> reportData)
        {
            _reportData = reportData;
            // The stylesheet is built here rather than in Generate, so formats added through
            // AddCellFormat before Generate are part of what gets written.
            StyleSheet = GenerateStyleSheet();
        }

        /// <summary>
        /// Gets or sets the style sheet.
        /// </summary>
        /// <value>The style sheet.</value>
        public Stylesheet StyleSheet { get; set; }

        /// <summary>
        /// Generates this instance.
        /// </summary>
        /// <returns>MemoryStream.</returns>
        public MemoryStream Generate()
        {
            // The stream is not disposed here; ownership passes to the caller together with the
            // finished workbook bytes.
            var stream = new MemoryStream();

            using (var workbook = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                // Helper methods reach the package through this field, so it is only usable while
                // this using block is open.
                _workbook = workbook;

                // Sheets and styles must exist before rows are added, because the rows are
                // appended to the SheetData elements that this call creates and returns.
                var sheets = InitializeWorkbook();

                foreach (var sheet in sheets)
                {
                    // The header is appended first so it becomes row 1, the row that the frozen
                    // pane set up in InitializeWorkbook keeps visible.
                    AddHeaderRow(sheet);
                    AddRows(sheet);
                }

                // Saving and then disposing the package flushes every part into the memory stream;
                // reading the stream before this point would give an incomplete file.
                _workbook.Save();
            }

            // Rewinding lets the caller read or copy the file from the beginning without seeking
            // first.
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// Asigna los datos
        /// </summary>
        /// <param name="reportData">Datos a inyectar con el formato definido</param>
        public void SetReportData(IEnumerable<ExcelSheetReportData> reportData)
            => _reportData = reportData;

        /// <summary>
        /// Adds the header row.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        private void AddHeaderRow(ExcelSheetData sheet)
        {
            // Sheets are paired with their data by the full, untruncated name, so two entries
            // sharing a name would both take the first one's columns.
            var report = _reportData.FirstOrDefault(d => d.Name == sheet.Name);

            if (_reportData == null)
                return;

            SheetData data = sheet.Data;

            var row = new Row();

            // One string cell per column, in column order; a column without its own header style
            // gets index 1, the bold black font.
            var cells = report.Columns.Select(column =>
            {
                var cell = new Cell
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue(column.Name),
                    StyleIndex = column.NameStyleIndex ?? 1U,
                };

                return cell;
            });

            foreach (var cell in cells)
            {
                row.AppendChild(cell);
            }

            // Nothing is appended to data before this point, so on an empty sheet this row becomes
            // row 1.
            data.AppendChild(row);
        }

        /// <summary>
        /// Adds the rows.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        private void AddRows(ExcelSheetData sheet)
        {
            // Looks up the same report entry that AddHeaderRow used, so the data rows line up
            // under the header columns.
            var report = _reportData.FirstOrDefault(d => d.Name == sheet.Name);

            if (_reportData == null)
                return;

            // The row count is the longest column's value count; with columns holding 3, 5 and 2
            // values, five data rows are written.
            var maxRows = report.Columns.Select(x => x.Values.Count()).Max();

            for (var count = 0; count < maxRows; count++)
            {
                var dataRow = new Row();

                // Select is lazy and is enumerated by the foreach below within the same pass of
                // the loop, so the lambda reads the current count.
                var cells = report.Columns.Select(column =>
                {
                    // Columns shorter than maxRows yield an empty string here, which ends up as an
                    // empty cell that keeps later columns in position.
                    var val = column.Values.ElementAtOrDefault(count) ?? string.Empty;
                    val = RemoveInvalidXMLChars(val);

                    // Any substring shaped like underscore, word characters, colon is taken as a
                    // marker, whether or not it is one of the known constants;
                    // "_bold:_number4:12.5" yields the markers "_bold:" and "_number4:".
                    var matches = Regex.Matches(val, _pattern);

                    // All markers are removed from the shown value, so "_bold:_number4:12.5" is
                    // stored as "12.5".
                    val = Regex.Replace(val, _pattern, "");

                    var replaceFields = new List<string>();

                    foreach (Match mat in matches)
                    {
                        replaceFields.Add(mat.Value);
                    }

                    // A value that was empty, or held only markers, becomes a blank Cell with no
                    // type or style, which still takes up its column slot.
                    if (string.IsNullOrEmpty(val))
                        return new Cell();

                    var valType = CellValues.String;

                    // An explicit column type wins; otherwise a value that parses as an
                    // invariant-culture float, such as "12.5" but not "12,5", is stored as a
                    // number.
                    if (column.CellType.HasValue)
                    {
                        valType = column.CellType.Value;
                    }
                    else if (double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                    {
                        valType = CellValues.Number;
                    }

                    // The marker checks below run in order and each match overwrites index, so the
                    // last matching marker decides. With "_bold:_redcolor:" the cell gets 7 (red),
                    // not 1 (bold).
                    UInt32Value index = 0;

                    if (replaceFields.Any(f => f == Bold))
                        index = 1;

                    if (replaceFields.Any(f => f == Light))
                        index = 2;

                    if (replaceFields.Any(f => f == ColumnNumber))
                        index = 3;

                    // Number4 alone maps to format 4 (black, 0.0000); combined with Light, the
                    // next check maps it to format 5 (light gray, 0.0000).
                    if (replaceFields.All(f => f != Light) && replaceFields.Any(f => f == Number4))
                        index = 4;

                    if (replaceFields.Any(f => f == Light) && replaceFields.Any(f => f == Number4))
                        index = 5;

                    // Format 11 is the 0.00 number format; because it is checked after the Number4
                    // rules, Number2 overrides them when both are present.
                    if (replaceFields.Any(f => f == Number2))
                        index = 11;

                    if (replaceFields.Any(f => f == RightAlign))
                        index = 6;

                    if (replaceFields.Any(f => f == CenterAlign))
                        index = 8;

                    // Format 7 uses the red font and format 12 the green font; any of the later
                    // markers overrides the number formats chosen above.
                    if (replaceFields.Any(f => f == Red))
                        index = 7;

                    if (replaceFields.Any(f => f == Green))
                        index = 12;

                    // A column's StyleIndex list covers rows by position and overrides the markers
                    // for those rows. With two entries, rows 0 and 1 use the list and row 2 onward
                    // uses the marker-derived index.
                    var cellvalue = new Cell
                    {
                        DataType = valType,
                        CellValue = new CellValue(val),
                        StyleIndex = column.StyleIndex.Count <= count ? index : column.StyleIndex[count]
                    };

                    return cellvalue;
                });

                foreach (var cell in cells)
                {
                    dataRow.AppendChild(cell);
                }

                sheet.Data.AppendChild(dataRow);
            }
        }

        /// <summary>
        /// Initializes the workbook.
        /// </summary>
        /// <returns>IEnumerable&lt;ExcelSheetData&gt;.</returns>
        private IEnumerable<ExcelSheetData> InitializeWorkbook()
        {
            var listReportData = new List<ExcelSheetData>();

            // A fresh workbook part is required because the package was just created empty.
            _workbook.AddWorkbookPart();
            _workbook.WorkbookPart.Workbook = new Workbook();

            var stylesPart = _workbook.WorkbookPart.AddNewPart<WorkbookStylesPart>();
            stylesPart.Stylesheet = StyleSheet;
            // The styles part is written from StyleSheet at this moment, so formats added through
            // AddCellFormat after Generate starts are not included.
            stylesPart.Stylesheet.Save();

            var sheets = _workbook.WorkbookPart.Workbook.AppendChild(new Sheets());

            // Sheet ids count up from 1 in the order of the report data, so the first entry
            // becomes the first tab.
            UInt32Value sheetId = 1;

            foreach (var reportData in _reportData)
            {
                var worksheetPart = _workbook.WorkbookPart.AddNewPart<WorksheetPart>();
                var sheetData = new SheetData();

                var columns = new Columns();
                // Column widths are assigned one column at a time: each Column element covers a
                // single column, from 1 up to the number of report columns.
                UInt32Value columnId = 1;

                foreach (var column in reportData.Columns)
                {
                    columns.Append(new Column()
                    {
                        Min = columnId,
                        Max = columnId,
                        Width = column.Width,
                        CustomWidth = true
                    });

                    columnId++;
                }

                worksheetPart.Worksheet = new Worksheet();

                // Runs on the still-empty worksheet, before the column and data elements are
                // appended, so whatever it adds comes first in element order.
                OpenXMLUtils.AddFrozenHeaderRow(ref worksheetPart, 1d);

                // The spreadsheet schema orders child elements, and column definitions must come
                // before SheetData, which is why cols is appended first.
                worksheetPart.Worksheet.AppendChild(columns);

                worksheetPart.Worksheet.AppendChild(sheetData);

                // Each merge field is taken as a cell range reference such as "A1:C1"; the string
                // is not checked here.
                if (reportData.MergeFields.Any())
                {
                    var mergeCells = new MergeCells();

                    foreach (var merge in reportData.MergeFields)
                    {
                        mergeCells.Append(new MergeCell()
                        {
                            Reference = new StringValue(merge)
                        });
                    }

                    // MergeCells must come right after SheetData in the worksheet's schema order,
                    // hence the InsertAfter call instead of an append.
                    worksheetPart.Worksheet.InsertAfter(mergeCells, worksheetPart.Worksheet.Elements<SheetData>().First());
                }

                // The relationship id links the tab to its worksheet part. The display name is cut
                // to at most 30 characters, so a 40-character name keeps its first 30.
                var sheet = new Sheet
                {
                    Id = _workbook.WorkbookPart.GetIdOfPart(worksheetPart),
                    SheetId = sheetId,
                    Name = reportData.Name[..Math.Min(reportData.Name.Length, 30)]
                };

                sheets.Append(sheet);
                sheetId++;

                // The full name is kept, not the truncated tab name, because AddHeaderRow and
                // AddRows match on the report data's untruncated name.
                listReportData.Add(new ExcelSheetData { Name = reportData.Name, Data = sheetData });
            }

            // Each entry's SheetData is the same object already attached to its worksheet, so rows
            // appended later land in the package.
            return listReportData;
        }

        /// <summary>
        /// Generates the style sheet.
        /// </summary>
        /// <returns>Stylesheet.</returns>
        private Stylesheet GenerateStyleSheet()
        {
            // Fonts, fills, borders and cell formats are referenced by position. The row marker
            // indexes in AddRows and any StyleIndex values depend on this order, so inserting an
            // entry earlier shifts every later index. The first two fills are the none and gray125
            // entries that spreadsheet applications reserve.
            var stylesheet = new Stylesheet(
              new Fonts(
                  new Font(
                      new FontSize() { Val = 11 },
                      new Color() { Rgb = "000000" },
                      new FontName() { Val = "Calibri" }
                  ),
                  new Font(
                      new Bold(),
                      new FontSize() { Val = 11 },
                      new Color() { Rgb = "000000" },
                      new FontName() { Val = "Calibri" }
                  ),
                new Font(
                     new FontSize() { Val = 11 },
                     new Color() { Rgb = "C0C0C0" },
                     new FontName() { Val = "Calibri" }
                ),

                new Font(
                     new FontSize() { Val = 9 },
                     new Color() { Rgb = "C0C0C0" },
                     new FontName() { Val = "Calibri" }
                ),

                new Font(new FontSize() { Val = 11 },
                      new Color() { Rgb = "FF0000" },
                      new FontName() { Val = "Calibri" }
                ),

                new Font(
                     new FontSize() { Val = 20 },
                     new Color() { Rgb = "FFFFFF" },
                     new FontName() { Val = "Calibri" }
                ),

                new Font(
                     new FontSize() { Val = 16 },
                     new Color() { Rgb = "FFFFFF" },
                     new FontName() { Val = "Calibri" }
                 ),

                new Font(
                     new FontSize() { Val = 11 },
                     new Color() { Rgb = "FFFFFF" },
                     new FontName() { Val = "Calibri" }
                ),

                new Font(
                     new FontSize() { Val = 11 },
                     new Color() { Rgb = "00FF00" },
                     new FontName() { Val = "Calibri" }
                 )
             ),
             new Fills(
                 new Fill(new PatternFill() { PatternType = PatternValues.None }),
                 new Fill(new PatternFill() { PatternType = PatternValues.Gray125 }),
                 new Fill(new PatternFill()
                 {
                     PatternType = PatternValues.Solid,
                     BackgroundColor = new BackgroundColor() { Rgb = "1E90FF" },
                     ForegroundColor = new ForegroundColor() { Rgb = "1E90FF" }
                 }),
                 new Fill(new PatternFill()
                 {
                     PatternType = PatternValues.Solid,
                     BackgroundColor = new BackgroundColor() { Rgb = "FFA500" },
                     ForegroundColor = new ForegroundColor() { Rgb = "FFA500" }
                 }),
                 new Fill(new PatternFill()
                 {
                     PatternType = PatternValues.Solid,
                     BackgroundColor = new BackgroundColor() { Rgb = "D3D3D3" },
                     ForegroundColor = new ForegroundColor() { Rgb = "D3D3D3" }
                 }
             )
             ),
             new Borders(
                 new Border(
                     new LeftBorder(),
                     new RightBorder(),
                     new TopBorder(),
                     new BottomBorder(),
                     new DiagonalBorder()
                 ),
                 new Border(
                     new LeftBorder(new Color { Rgb = "696969" }) { Style = BorderStyleValues.Thin },
                     new RightBorder(new Color { Rgb = "696969" }) { Style = BorderStyleValues.Thin },
                     new TopBorder(new Color { Rgb = "696969" }) { Style = BorderStyleValues.Thin },
                     new BottomBorder(new Color { Rgb = "696969" }) { Style = BorderStyleValues.Thin }
                 )
             ),
             new CellFormats(
                 new CellFormat { FontId = 0, FillId = 0, BorderId = 0 }, // default
                 new CellFormat { FontId = 1, FillId = 0, BorderId = 0, ApplyFont = true },
                 new CellFormat { FontId = 2, FillId = 0, BorderId = 0, ApplyFont = true },
                 new CellFormat { FontId = 3, FillId = 0, BorderId = 0, ApplyFont = true, Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Center } }
             ));

            // Custom number format ids must not clash with the built-in ones, which sit below 164;
            // 1000 and 1001 stay clear of them.
            stylesheet.NumberingFormats = new NumberingFormats();

            var nf1 = new NumberingFormat()
            {
                NumberFormatId = UInt32Value.FromUInt32(1000),
                FormatCode = StringValue.FromString("0.0000")
            };

            var nf2 = new NumberingFormat()
            {
                NumberFormatId = UInt32Value.FromUInt32(1001),
                FormatCode = StringValue.FromString("0.00")
            };

            stylesheet.NumberingFormats.Append(nf1);
            stylesheet.NumberingFormats.Append(nf2);

            // Appended after the four formats in the constructor call, this becomes cell format 4:
            // default font with 0.0000.
            var cellFormat = new CellFormat()
            {
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                NumberFormatId = nf1.NumberFormatId,
                ApplyNumberFormat = BooleanValue.FromBoolean(true),
                ApplyFont = true
            };

            stylesheet.CellFormats.AppendChild(cellFormat);

            // Cell format 5: light gray font (font 2) with 0.0000, used when Light and Number4
            // appear together.
            cellFormat = new CellFormat()
            {
                FontId = 2,
                FillId = 0,
                BorderId = 0,
                NumberFormatId = nf1.NumberFormatId,
                ApplyNumberFormat = BooleanValue.FromBoolean(true),
                ApplyFont = true
            };

            stylesheet.CellFormats.AppendChild(cellFormat);

            // Cell format 6, right-aligned default font, chosen by the RightAlign marker.
            cellFormat = new CellFormat()
            {
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Right }
            };

            stylesheet.CellFormats.AppendChild(cellFormat);

            // Cell format 7, red font (font 4), chosen by the Red marker.
            cellFormat = new CellFormat()
            {
                FontId = 4,
                FillId = 0,
                BorderId = 0,
            };

            stylesheet.CellFormats.AppendChild(cellFormat);

            // Cell format 8, centered default font, chosen by the CenterAlign marker.
            cellFormat = new CellFormat()
            {
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                Alignment = new Alignment() { Horizontal = HorizontalAlignmentValues.Center }
            };

            stylesheet.CellFormats.AppendChild(cellFormat);

            // Cell format 9: bold, top-aligned, wrapped text. No marker maps to it, so it is
            // reached only through an explicit style index.
            cellFormat = new CellFormat()
            {
                FontId = 1,
                FillId = 0,
                BorderId = 0,
                Alignment = new Alignment
                {
                    Horizontal = HorizontalAlignmentValues.General,
                    Vertical = VerticalAlignmentValues.Top,
                    WrapText = BooleanValue.FromBoolean(true)
                }

            };

            stylesheet.CellFormats.AppendChild(cellFormat);

            // Cell format 10: same as 9 plus the light gray fill (fill 4), again reachable only
            // through an explicit style index.
            cellFormat = new CellFormat()
            {
                FontId = 1,
                FillId = 4,
                BorderId = 0,
                Alignment = new Alignment
                {
                    Horizontal = HorizontalAlignmentValues.General,
                    Vertical = VerticalAlignmentValues.Top,
                    WrapText = BooleanValue.FromBoolean(true)
                }

            };

            stylesheet.CellFormats.AppendChild(cellFormat);

            // Cell format 11: default font with the 0.00 format, chosen by the Number2 marker.
            cellFormat = new CellFormat()
            {
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                NumberFormatId = nf2.NumberFormatId,
                ApplyNumberFormat = BooleanValue.FromBoolean(true),
                ApplyFont = true
            };

            stylesheet.CellFormats.AppendChild(cellFormat);

            // Cell format 12, green font (font 8), chosen by the Green marker.
            cellFormat = new CellFormat()
            {
                FontId = 8,
                FillId = 0,
                BorderId = 0,

            };

            stylesheet.CellFormats.AppendChild(cellFormat);

            return stylesheet;
        }
        /// <summary>
        /// Adds the cell format.
        /// </summary>
        /// <param name="cellFormat">The cell format.</param>
        /// <returns>UInt32Value.</returns>
        public UInt32Value AddCellFormat(CellFormat cellFormat)
        {
            StyleSheet.CellFormats.AppendChild(cellFormat);

            // The new format's index is the last position in the list. With the 13 built-in
            // formats, the first added format gets index 13, which can then be set as a column's
            // StyleIndex or NameStyleIndex.
            return UInt32Value.FromUInt32((uint)(StyleSheet.CellFormats.ChildElements.Count - 1));
        }
        /// <summary>
        /// Removes the invalid XML chars.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>System.String.</returns>
        private static string RemoveInvalidXMLChars(string text)
        {
            // Null and empty input both come back as an empty string, so callers never receive
            // null.
            if (string.IsNullOrEmpty(text))
                return "";

            // Strips lone surrogate halves, control characters other than tab, line feed and
            // carriage return, the DEL and C1 range, and U+FEFF, U+FFFE and U+FFFF, none of which
            // the XML writer can put into a cell value.
            return _invalidXMLChars.Replace(text, "");
        }
        #endregion
    }
}
