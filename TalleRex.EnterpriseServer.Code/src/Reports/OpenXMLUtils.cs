using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.EnterpriseServer.Code
{
    /// <summary>
    /// Spreadsheet helpers shared by the Excel reports.
    /// </summary>
    public static class OpenXMLUtils
    {
        /// <summary>
        /// Freezes the top rows (rows, e.g. 1 for a header row) of the worksheet so they stay in
        /// view while scrolling. The sheet view goes first in the worksheet, ahead of the columns
        /// and sheet data, as the worksheet schema orders them.
        /// </summary>
        public static void AddFrozenHeaderRow(ref WorksheetPart worksheetPart, double rows)
        {
            Worksheet worksheet = worksheetPart.Worksheet;
            SheetViews sheetViews = worksheet.GetFirstChild<SheetViews>();
            if (sheetViews == null)
            {
                sheetViews = new SheetViews();
                worksheet.InsertAt(sheetViews, 0);
            }

            SheetView sheetView = sheetViews.GetFirstChild<SheetView>();
            if (sheetView == null)
            {
                sheetView = new SheetView { WorkbookViewId = 0U };
                sheetViews.AppendChild(sheetView);
            }

            string topLeftCell = "A" + ((int)rows + 1);
            sheetView.RemoveAllChildren<Pane>();
            sheetView.RemoveAllChildren<Selection>();
            sheetView.AppendChild(new Pane
            {
                VerticalSplit = rows,
                TopLeftCell = topLeftCell,
                ActivePane = PaneValues.BottomLeft,
                State = PaneStateValues.Frozen
            });
            sheetView.AppendChild(new Selection
            {
                Pane = PaneValues.BottomLeft,
                ActiveCell = topLeftCell,
                SequenceOfReferences = new DocumentFormat.OpenXml.ListValue<DocumentFormat.OpenXml.StringValue> { InnerText = topLeftCell }
            });
        }

        /// <summary>A one-row header frozen at the top.</summary>
        public static void AddFrozenHeaderRow(ref WorksheetPart worksheetPart) => AddFrozenHeaderRow(ref worksheetPart, 1);

        /// <summary>
        /// The reports' styles (ExchangeServerController.GenerateStylesheet hands this one on), the cell formats the
        /// constants below index: format 0 plain, 1 bold with a border on every side (headers), 2 and 3
        /// the same on a green and a red background, 4 a date and time, 5 wrapped text, 6 wrapped text on the red background.
        /// </summary>
        public static Stylesheet GenerateStyleSheet()
        {
            var fonts = new Fonts(
                new DocumentFormat.OpenXml.Spreadsheet.Font(new FontSize { Val = 11 }, new FontName { Val = "Calibri" }),
                new DocumentFormat.OpenXml.Spreadsheet.Font(new Bold(), new FontSize { Val = 11 }, new FontName { Val = "Calibri" }));

            var fills = new Fills(
                new Fill(new PatternFill { PatternType = PatternValues.None }),
                new Fill(new PatternFill { PatternType = PatternValues.Gray125 }),
                new Fill(new PatternFill(new ForegroundColor { Rgb = "FFC6EFCE" }) { PatternType = PatternValues.Solid }),
                new Fill(new PatternFill(new ForegroundColor { Rgb = "FFFFC7CE" }) { PatternType = PatternValues.Solid }),
                new Fill(new PatternFill(new ForegroundColor { Rgb = "FFFFEB9C" }) { PatternType = PatternValues.Solid }),
                new Fill(new PatternFill(new ForegroundColor { Rgb = "FFFFC000" }) { PatternType = PatternValues.Solid }),
                new Fill(new PatternFill(new ForegroundColor { Rgb = "FFFFFF00" }) { PatternType = PatternValues.Solid }));

            var borders = new Borders(
                new Border(),
                new Border(
                    new LeftBorder(new DocumentFormat.OpenXml.Spreadsheet.Color { Auto = true }) { Style = BorderStyleValues.Thin },
                    new RightBorder(new DocumentFormat.OpenXml.Spreadsheet.Color { Auto = true }) { Style = BorderStyleValues.Thin },
                    new TopBorder(new DocumentFormat.OpenXml.Spreadsheet.Color { Auto = true }) { Style = BorderStyleValues.Thin },
                    new BottomBorder(new DocumentFormat.OpenXml.Spreadsheet.Color { Auto = true }) { Style = BorderStyleValues.Thin },
                    new DiagonalBorder()));

            var cellFormats = new CellFormats(
                new CellFormat { FontId = 0, FillId = 0, BorderId = 0 },
                new CellFormat { FontId = 1, FillId = 0, BorderId = 1, ApplyFont = true, ApplyBorder = true },
                new CellFormat { FontId = 1, FillId = 2, BorderId = 1, ApplyFont = true, ApplyFill = true, ApplyBorder = true },
                new CellFormat { FontId = 1, FillId = 3, BorderId = 1, ApplyFont = true, ApplyFill = true, ApplyBorder = true },
                new CellFormat { FontId = 0, FillId = 0, BorderId = 0, NumberFormatId = 22, ApplyNumberFormat = true },
                new CellFormat(new Alignment { WrapText = true, Vertical = VerticalAlignmentValues.Top }) { FontId = 0, FillId = 0, BorderId = 0, ApplyAlignment = true },
                new CellFormat(new Alignment { WrapText = true, Vertical = VerticalAlignmentValues.Top }) { FontId = 0, FillId = 3, BorderId = 0, ApplyFill = true, ApplyAlignment = true },
                // The EMS compliance report's status cells (OpenXMLUtils 7-11): good, neutral, bad, orange, yellow.
                new CellFormat { FontId = 0, FillId = 2, BorderId = 0, ApplyFill = true },
                new CellFormat { FontId = 0, FillId = 4, BorderId = 0, ApplyFill = true },
                new CellFormat { FontId = 0, FillId = 3, BorderId = 0, ApplyFill = true },
                new CellFormat { FontId = 0, FillId = 5, BorderId = 0, ApplyFill = true },
                new CellFormat { FontId = 0, FillId = 6, BorderId = 0, ApplyFill = true });

            return new Stylesheet(fonts, fills, borders, cellFormats);
        }

        // Cell formats of the general Excel report (the skills matrix header): indexes into the
        // CellFormats its stylesheet holds, after the default format 0 in this order.
        public const uint CELL_STYLE_BOLD_BORDER_ALL = 1;
        public const uint CELL_STYLE_BOLD_BORDER_ALL_WITH_GREEN_BACKGROUND = 2;
        public const uint CELL_STYLE_BOLD_BORDER_ALL_WITH_RED_BACKGROUND = 3;

        // Cell formats of ExchangeServerController.GenerateStylesheet's default-font rows (the domain reports).
        public const uint CELL_STYLE_DEFAULT_WITH_WRAP_TEXT = 5;
        public const uint CELL_STYLE_DEFAULT_WITH_RED_BACKGROUND = 6;

        // The EMS compliance report's status and severity cells (same stylesheet).
        public const uint CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND = 7;
        public const uint CELL_STYLE_DEFAULT_WITH_NEUTRAL_STATUS_BACKGROUND = 8;
        public const uint CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND = 9;
        public const uint CELL_STYLE_DEFAULT_WITH_ORANGE_BACKGROUND = 10;
        public const uint CELL_STYLE_DEFAULT_WITH_YELLOW_BACKGROUND = 11;
    }
}
