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

        // Cell formats of the general Excel report (the skills matrix header): indexes into the
        // CellFormats its stylesheet holds; no line gives their numbers, so they follow the default
        // format 0 in this order.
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
