/*
 * Builds an Excel workbook in memory from per-sheet column data, one worksheet per
 * ExcelSheetReportData entry, and returns it as a rewound MemoryStream. Generate opens the
 * package, InitializeWorkbook creates the stylesheet part, column widths, merge ranges and an
 * empty SheetData for each sheet, and then AddHeaderRow and AddRows fill each SheetData, matching
 * it to its report entry by sheet name. Cell text may carry inline tokens of the form "_name:",
 * which are stripped from the value and mapped to a cell format index in the shared Stylesheet.
 * The rows must be appended before the package is disposed, because disposal is what writes the
 * content to the stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using TalleRex.CoreEnterpriseServer.Base.Reports;

namespace TalleRex.EnterpriseServer.Code.Reports
{
    /// <summary>
    /// Holds the report data and the shared Stylesheet between calls; the workbook field is only
    /// valid while Generate is running.
    /// </summary>
    public class ExcelReportGenerator : IReportGenerator
    {
        /// <summary>
        /// Style tokens that callers prepend or embed in a cell value string; each one matches
        /// _pattern, so it is removed from the written text and only selects the cell's StyleIndex
        /// in AddRows.
        /// </summary>
        public static readonly string Bold = "_bold:";
        public static readonly string Light = "_light:";
        public static readonly string ColumnNumber = "_columnNumber:";
        public static readonly string Number4 = "_number4:";
        public static readonly string RightAlign = "_rightalign:";
        public static readonly string CenterAlign = "_centeralign:";
        public static readonly string Red = "_redcolor:";

        /// <summary>
        /// Set by Generate's using statement and used by InitializeWorkbook; it is disposed when
        /// Generate returns.
        /// </summary>
        private SpreadsheetDocument _workbook;

        /// <summary>
        /// Must be set, through the constructor or SetReportData, before Generate, since
        /// InitializeWorkbook enumerates it to create the sheets.
        /// </summary>
        private IEnumerable<ExcelSheetReportData> _reportData;

        /// <summary>
        /// Built once per instance; AddCellFormat appends to it, and InitializeWorkbook assigns
        /// this same object to the workbook's styles part.
        /// </summary>
        public Stylesheet StyleSheet { get; set; }
        /// <summary>
        /// Matches an underscore, one or more word characters and a colon, e.g. "_bold:" or
        /// "_number4:"; since \w excludes the colon, "_bold:_light:5" yields two separate matches.
        /// </summary>
        private string _pattern = @"_\w+:";

        /// <summary>
        /// Leaves the report data unset; SetReportData has to be called before Generate.
        /// </summary>
        public ExcelReportGenerator()
        {
            this.StyleSheet = GenerateStyleSheet();
        }

        public ExcelReportGenerator(IEnumerable<ExcelSheetReportData> reportData)
        {
            this._reportData = reportData;
            this.StyleSheet = GenerateStyleSheet();
        }

        /// <summary>
        /// Replaces the sheets used by the next Generate call; the stylesheet and any formats added
        /// through AddCellFormat are kept.
        /// </summary>
        public void SetReportData(IEnumerable<ExcelSheetReportData> reportData)
        {
            this._reportData = reportData;
        }

        /// <summary>
        /// The returned stream is not disposed here, so the caller owns it.
        /// </summary>
        public MemoryStream Generate()
        {
            var memory = new MemoryStream();

            // Disposing the SpreadsheetDocument at the end of this block saves all parts into
            // memory, so every row must be appended inside it.
            using (this._workbook = SpreadsheetDocument.Create(memory, SpreadsheetDocumentType.Workbook))
            {
                // Returns the SheetData elements already attached to their worksheets, so rows
                // appended below end up in the saved parts.
                IEnumerable<ExcelSheetData> sheets = this.InitializeWorkbook();

                foreach (var sheet in sheets)
                {
                    this.AddHeaderRow(sheet);
                    this.AddRows(sheet);
                }
            }

            // Rewinds the stream after the package has written to it, so the caller reads from the
            // first byte.
            memory.Position = 0;

            return memory;
        }

        /// <summary>
        /// Writes one row of column names as the first row of the sheet, using cell format 1, which
        /// is the bold font.
        /// </summary>
        private void AddHeaderRow(ExcelSheetData sheet)
        {
            // Looks up the report entry by sheet name; the names in the ExcelSheetData list come
            // from the same report entries, so the lookup finds a match.
            var data = this._reportData.FirstOrDefault(d => d.Name == sheet.Name);

            if (this._reportData == null)
            {
                return;
            }

            var row = new Row();

            // Header cells are stored as plain strings with no column reference, so Excel places
            // them left to right in column order.
            foreach (var cell in data.Columns.Select(column =>
                                              new Cell()
                                              {
                                                  DataType = CellValues.String,
                                                  CellValue = new CellValue(column.Name),
                                                  StyleIndex = 1
                                              }))
            {
                row.AppendChild(cell);
            }

            sheet.Data.AppendChild(row);
        }

        /// <summary>
        /// Writes the data rows, one per value index, taking the i-th value of every column to
        /// build row i.
        /// </summary>
        private void AddRows(ExcelSheetData sheet)
        {
            var data = this._reportData.FirstOrDefault(d => d.Name == sheet.Name);

            if (this._reportData == null)
            {
                return;
            }

            // The row count is the longest column's value count; e.g. columns with 3 and 5 values
            // give 5 rows, and the shorter column gets empty cells for rows 3 and 4.
            var lenght = data.Columns.Select(x => x.Values.Count()).Max();

            for (int i = 0; i < lenght; i++)
            {
                var row = new Row();

                foreach (var cell in data.Columns.Select(column =>
                                                  {
                                                      // A missing or null value becomes the empty string,
                                                      // which produces an empty Cell below.
                                                      var value = column.Values.ElementAtOrDefault(i) ?? string.Empty;

                                                      var pattern = _pattern;

                                                      // Collects the style tokens before they are removed
                                                      // from the text; for "_bold:12.5" the token list is
                                                      // ["_bold:"] and the value becomes "12.5".
                                                      MatchCollection matches = Regex.Matches(value, pattern);

                                                      value = Regex.Replace(value, pattern, "");

                                                      List<string> matchesValues = new List<string>();

                                                      foreach (Match match in matches)
                                                      {
                                                          matchesValues.Add(match.Value);
                                                      }

                                                      // A value that is empty once its tokens are removed
                                                      // gives a Cell with no value and no style, so a
                                                      // token-only value such as "_bold:" leaves the cell
                                                      // blank.
                                                      if (string.IsNullOrEmpty(value))
                                                      {
                                                          return new Cell();
                                                      }

                                                      // An explicit column type takes priority. Otherwise
                                                      // any text that parses as a double under the invariant
                                                      // culture is stored as a number.
                                                      CellValues type = CellValues.String;

                                                      if (column.CellType.HasValue)
                                                      {
                                                          type = column.CellType.Value;
                                                      }
                                                      else
                                                      {
                                                          double number;

                                                          // NumberStyles.Float allows a sign, a decimal point,
                                                          // an exponent and surrounding white space but not
                                                          // thousands separators, so "1.5e3" is stored as a
                                                          // number while "1,234" stays a string.
                                                          if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                                                          {
                                                              type = CellValues.Number;
                                                          }
                                                      }

                                                      // The token checks run in a fixed order and later
                                                      // matches overwrite earlier ones, so red (7) beats
                                                      // center (8), which beats right align (6); the
                                                      // indexes refer to the cell formats built in
                                                      // GenerateStyleSheet.
                                                      UInt32Value styleIndex = 0;

                                                      if (matchesValues.Any(f => f == ExcelReportGenerator.Bold))
                                                      {
                                                          styleIndex = 1;
                                                      }

                                                      if (matchesValues.Any(f => f == ExcelReportGenerator.Light))
                                                      {
                                                          styleIndex = 2;
                                                      }

                                                      if (matchesValues.Any(f => f == ExcelReportGenerator.ColumnNumber))
                                                      {
                                                          styleIndex = 3;
                                                      }

                                                      // Number4 alone selects format 4, which shows four
                                                      // decimals in the default font; together with Light
                                                      // the next check selects format 5, the light gray
                                                      // variant.
                                                      if (matchesValues.All(f => f != ExcelReportGenerator.Light))
                                                      {
                                                          if (matchesValues.Any(f => f == ExcelReportGenerator.Number4))
                                                          {
                                                              styleIndex = 4;
                                                          }
                                                      }

                                                      if (matchesValues.Any(f => f == ExcelReportGenerator.Light))
                                                      {
                                                          if (matchesValues.Any(f => f == ExcelReportGenerator.Number4))
                                                          {
                                                              styleIndex = 5;
                                                          }
                                                      }

                                                      if (matchesValues.Any(f => f == ExcelReportGenerator.RightAlign))
                                                      {
                                                          styleIndex = 6;
                                                      }

                                                      // CenterAlign is checked after RightAlign, so a
                                                      // value carrying both tokens is centered.
                                                      if (matchesValues.Any(f => f == ExcelReportGenerator.CenterAlign))
                                                      {
                                                          styleIndex = 8;
                                                      }

                                                      if (matchesValues.Any(f => f == ExcelReportGenerator.Red))
                                                      {
                                                          styleIndex = 7;
                                                      }

                                                      // A per-row entry in the column's StyleIndex list
                                                      // overrides the token-derived style; e.g. with two
                                                      // entries, rows 0 and 1 use the list and row 2
                                                      // onward uses the tokens.
                                                      return new Cell()
                                                      {
                                                          DataType = type,
                                                          CellValue = new CellValue(value),
                                                          StyleIndex = column.StyleIndex.Count <= i ? styleIndex : column.StyleIndex[i]
                                                      };
                                                  }))
                {
                    row.AppendChild(cell);
                }

                sheet.Data.AppendChild(row);
            }

        }


        /// <summary>
        /// Creates the workbook part, the styles part and one worksheet part per report entry, and
        /// returns each sheet's name paired with its empty SheetData for the row writers.
        /// </summary>
        private IEnumerable<ExcelSheetData> InitializeWorkbook()
        {
            var sheets = new List<ExcelSheetData>();

            this._workbook.AddWorkbookPart();
            this._workbook.WorkbookPart.Workbook = new Workbook();

            // The styles part is saved here, so formats added through AddCellFormat after Generate
            // has started are not included in it.
            var stylesheet = this._workbook.WorkbookPart.AddNewPart<WorkbookStylesPart>();

            stylesheet.Stylesheet = this.StyleSheet;
            stylesheet.Stylesheet.Save();

            var sheetsEl = this._workbook.WorkbookPart.Workbook.AppendChild(new Sheets());

            UInt32Value sheetInitialId = 1;

            foreach (var reportSheet in this._reportData)
            {
                var part = this._workbook.WorkbookPart.AddNewPart<WorksheetPart>();

                var data = new SheetData();
                var columns = new Columns();

                // Column definitions are one-based; each column gets Min and Max equal to its
                // position, so the third column covers only column 3.
                UInt32Value index = 1;

                foreach (var column in reportSheet.Columns)
                {
                    columns.Append(
                        new Column
                        {
                            Min = index,
                            Max = index,
                            Width = column.Width,
                            CustomWidth = true

                        });

                    index++;
                }

                part.Worksheet = new Worksheet();

                // Called before Columns and SheetData are appended, so any element it adds to the
                // worksheet comes before them.
                OpenXMLUtils.AddFrozenHeaderRow(ref part, 1); 

                // The order in which children are appended matters: the worksheet schema requires
                // cols to come before sheetData.
                part.Worksheet.AppendChild(columns);

                part.Worksheet.AppendChild(data);

                // Each merge entry is used as a cell range reference, e.g. "A1:C1"; the MergeCells
                // element is left out entirely when there are no merges.
                if (reportSheet.MergeFields.Any())
                {
                    MergeCells mergeCells = new MergeCells();

                    foreach (var merge in reportSheet.MergeFields)
                    {
                        mergeCells.Append(new MergeCell() { Reference = new StringValue(merge) });
                    }

                    // The schema places mergeCells directly after sheetData, which is why it is
                    // inserted there rather than appended.
                    part.Worksheet.InsertAfter(mergeCells, part.Worksheet.Elements<SheetData>().First());
                }

                // Links the worksheet part to the workbook by its relationship id; SheetId counts
                // up from 1 in report order.
                var sheet = new Sheet()
                {
                    Id = this._workbook.WorkbookPart.GetIdOfPart(part),
                    SheetId = sheetInitialId,
                    Name = reportSheet.Name
                };


                sheetsEl.Append(sheet);

                sheetInitialId++;

                // The same SheetData instance that is attached to the worksheet is handed back, so
                // rows added later land in this sheet.
                sheets.Add(
                    new ExcelSheetData
                    {
                        Name = reportSheet.Name,
                        Data = data
                    });
            }

            return sheets;
        }

        /// <summary>
        /// Creates the fonts, fills, borders and cell formats 0 to 8 that AddRows refers to by
        /// index; the order of appends below fixes those indexes.
        /// </summary>
        private Stylesheet GenerateStyleSheet()
        {
            // Fills 0 (none) and 1 (gray125) are the two fills the spreadsheet format reserves, so
            // any custom fill has to start at index 2.
            Stylesheet workbookStylesheet = new Stylesheet(
               new Fonts(
                   new Font( // Index 0 - default
                       new FontSize() { Val = 11 },
                       new Color() { Rgb = "000000" },
                       new FontName() { Val = "Calibri" }),
                   new Font( // Index 1 - header
                       new Bold(),
                       new FontSize() { Val = 11 },
                       new Color() { Rgb = "000000" },
                       new FontName() { Val = "Calibri" }),
                    new Font( // Index 2 - LightGray
                       new FontSize() { Val = 11 },
                       new Color() { Rgb = "C0C0C0" },
                       new FontName() { Val = "Calibri" }),
                     new Font( // Index 3 - LightGray
                       new FontSize() { Val = 9 },
                       new Color() { Rgb = "C0C0C0" },
                       new FontName() { Val = "Calibri" }),
                    new Font( // Index 4 - RedFont
                       new FontSize() { Val = 11 },
                       new Color() { Rgb = "FF0000" },
                       new FontName() { Val = "Calibri" }),
                   new Font( // Index 5 - header
                       new FontSize() { Val = 20 },
                       new Color() { Rgb = "FFFFFF" },
                       new FontName() { Val = "Calibri" }),
                   new Font( // Index 6 - header
                       new FontSize() { Val = 16 },
                       new Color() { Rgb = "FFFFFF" },
                       new FontName() { Val = "Calibri" }),
                     new Font( // Index 7 - White
                       new FontSize() { Val = 11 },
                       new Color() { Rgb = "FFFFFF" },
                       new FontName() { Val = "Calibri" })
               ),
               new Fills(
                   new Fill(new PatternFill() {PatternType = PatternValues.None }), //Index 0 - defulat
                   new Fill(new PatternFill() {PatternType = PatternValues.Gray125 }), //Index 1 Background
                   new Fill( new PatternFill() { PatternType = PatternValues.Solid, BackgroundColor = new BackgroundColor { Rgb = "1E90FF" }, ForegroundColor = new ForegroundColor { Rgb = "1E90FF" } }) //Index 2 Background
               ),
               new Borders(
                   new Border(   // Index 0 defualt
                      new LeftBorder(),
                      new RightBorder(),
                      new TopBorder(),
                      new BottomBorder(),
                      new DiagonalBorder()),
                     new Border(   // Index 1 border
                       new LeftBorder(
                            new Color() { Rgb = "696969" }
                           ) { Style = BorderStyleValues.Thin },
                       new RightBorder(
                            new Color() { Rgb = "696969" }
                           ) { Style = BorderStyleValues.Thin },
                       new TopBorder(
                            new Color() { Rgb = "696969" }
                           ) { Style = BorderStyleValues.Thin },
                       new BottomBorder(
                            new Color() { Rgb = "696969" }
                           ) { Style = BorderStyleValues.Thin },
                       new DiagonalBorder(
                            new Color() { Rgb = "696969" }
                           ) { Style = BorderStyleValues.Thin })
               ),
               new CellFormats(
                   new CellFormat { FontId = 0, FillId = 0, BorderId = 0 }, // Index 0 - default
                   new CellFormat { FontId = 1, FillId = 0, BorderId = 0, ApplyFont = true },  // Index 1 - bold
                   new CellFormat { FontId = 2, FillId = 0, BorderId = 0, ApplyFont = true },  // Index 2 - LightGray
                   new CellFormat { FontId = 3, FillId = 0, BorderId = 0, ApplyFont = true, Alignment= new Alignment{ Horizontal = HorizontalAlignmentValues.Center } }  // Index 3 - LightGray 9
               ));


            // Custom number formats need an id outside the built-in range; 1000 is used, and
            // "0.0000" displays 3.14159 as 3.1416.
            workbookStylesheet.NumberingFormats = new NumberingFormats();
            NumberingFormat numberingFormat = new NumberingFormat();
            numberingFormat.NumberFormatId = UInt32Value.FromUInt32(1000);
            numberingFormat.FormatCode = StringValue.FromString("0.0000");

            var numberingFormats = workbookStylesheet.NumberingFormats;
            numberingFormats.Append(numberingFormat);

            // Cell format 4: the default font with four decimal places.
            CellFormat cellFormat = new CellFormat()
            {
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                NumberFormatId = numberingFormat.NumberFormatId,
                ApplyNumberFormat = BooleanValue.FromBoolean(true),
                ApplyFont = true
            };

            workbookStylesheet.CellFormats.AppendChild(cellFormat);


            // Cell format 5: the light gray font (font 2) with four decimal places.
            cellFormat = new CellFormat()
            {
                FontId = 2,
                FillId = 0,
                BorderId = 0,
                NumberFormatId = numberingFormat.NumberFormatId,
                ApplyNumberFormat = BooleanValue.FromBoolean(true),
                ApplyFont = true
            };

            workbookStylesheet.CellFormats.AppendChild(cellFormat);


            // Cell format 6: the default font, aligned right.
            cellFormat = new CellFormat()
            {
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                Alignment = new Alignment()
                {
                    Horizontal = HorizontalAlignmentValues.Right,
                }
            };

            workbookStylesheet.CellFormats.AppendChild(cellFormat);


            // Cell format 7: the red font (font 4).
            cellFormat = new CellFormat()
            {
                FontId = 4,
                FillId = 0,
                BorderId = 0
            };

            workbookStylesheet.CellFormats.AppendChild(cellFormat);


            // Cell format 8: the default font, centered.
            cellFormat = new CellFormat()
            {
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                Alignment = new Alignment()
                {
                    Horizontal = HorizontalAlignmentValues.Center,
                }
            };

            workbookStylesheet.CellFormats.AppendChild(cellFormat);

            return workbookStylesheet;
        }

        /// <summary>
        /// Appends a caller-defined format and returns its index for use in a column's StyleIndex
        /// list; with the nine built-in formats, the first call returns 9.
        /// </summary>
        public UInt32Value AddCellFormat(CellFormat cellFormat)
        {
            this.StyleSheet.CellFormats.AppendChild(cellFormat);

            // The index is the position of the new last child, so formats added this way must not
            // be reordered or removed afterward.
            return UInt32Value.FromUInt32((uint)this.StyleSheet.CellFormats.ChildElements.Count - 1);
        }
    }
}
