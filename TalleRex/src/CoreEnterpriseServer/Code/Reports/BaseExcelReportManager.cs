/*
 * Base class for Excel report managers. It owns one ExcelReportGenerator and, in its constructor,
 * registers a fixed set of cell formats with that generator. It keeps the returned style indexes
 * so subclasses can apply them to cells. The font, fill and border ids are positions in the
 * generator's stylesheet lists.
 */
using TalleRex.EnterpriseServer.Code.Reports;

using Spreadsheet = DocumentFormat.OpenXml.Spreadsheet;
using OpenXml = DocumentFormat.OpenXml;

namespace TalleRex.CoreEnterpriseServer.Code.Reports
{
    public class BaseExcelReportManager
    {
        /// <summary>
        /// Created per manager; each style index below was returned by this generator and is only
        /// meaningful within its stylesheet.
        /// </summary>
        protected readonly ExcelReportGenerator ExcelReportGenerator;

        protected readonly OpenXml.UInt32Value StyleIndexBigTitle;
        protected readonly OpenXml.UInt32Value StyleIndexMiddleTitle;
        protected readonly OpenXml.UInt32Value StyleIndexSmallTitle;
        protected readonly OpenXml.UInt32Value StyleIndexBorderedCell;
        protected readonly OpenXml.UInt32Value StyleCentered;
        protected readonly OpenXml.UInt32Value StyleFontBold;
        protected readonly OpenXml.UInt32Value StyleCenteredWithOrangeBackground;

        public BaseExcelReportManager()
        {
            ExcelReportGenerator = new ExcelReportGenerator();

            // The three title styles share fill 2 and border 1 and differ by font id. Each Apply
            // flag makes the matching id or alignment take effect for the cell.
            StyleIndexBigTitle = ExcelReportGenerator.AddCellFormat(new Spreadsheet.CellFormat
            {
                FontId = 5,
                FillId = 2,
                BorderId = 1,
                Alignment = new Spreadsheet.Alignment { Horizontal = Spreadsheet.HorizontalAlignmentValues.Center },
                ApplyAlignment = true,
                ApplyBorder = true,
                ApplyFont = true,
                ApplyFill = true
            });

            StyleIndexMiddleTitle = ExcelReportGenerator.AddCellFormat(new Spreadsheet.CellFormat
            {
                FontId = 6,
                FillId = 2,
                BorderId = 1,
                Alignment = new Spreadsheet.Alignment { Horizontal = Spreadsheet.HorizontalAlignmentValues.Center },
                ApplyAlignment = true,
                ApplyBorder = true,
                ApplyFont = true,
                ApplyFill = true
            });

            // Unlike the other titles, this one aligns left and top and wraps text, so long text
            // grows the row instead of being cut off.
            StyleIndexSmallTitle = ExcelReportGenerator.AddCellFormat(new Spreadsheet.CellFormat
            {
                FontId = 7,
                FillId = 2,
                BorderId = 1,
                Alignment = new Spreadsheet.Alignment { Horizontal = Spreadsheet.HorizontalAlignmentValues.Left, Vertical = Spreadsheet.VerticalAlignmentValues.Top, WrapText = true },
                ApplyAlignment = true,
                ApplyBorder = true,
                ApplyFont = true,
                ApplyFill = true
            });

            // Bordered and centered both ways, using font 1.
            StyleIndexBorderedCell = ExcelReportGenerator.AddCellFormat(new Spreadsheet.CellFormat
            {
                FontId = 1,
                FillId = 0,
                BorderId = 1,
                ApplyBorder = true,
                ApplyFont = true,
                ApplyFill = true,
                Alignment = new Spreadsheet.Alignment { Horizontal = Spreadsheet.HorizontalAlignmentValues.Center, Vertical = Spreadsheet.VerticalAlignmentValues.Center }
            });

            // Sets font 0, fill 0 and centering, but no Apply flags.
            StyleCentered = ExcelReportGenerator.AddCellFormat(new Spreadsheet.CellFormat
            {
                FontId = 0,
                FillId = 0,
                Alignment = new Spreadsheet.Alignment { Horizontal = Spreadsheet.HorizontalAlignmentValues.Center, Vertical = Spreadsheet.VerticalAlignmentValues.Center }
            });

            // Uses the same font id as StyleIndexBorderedCell, with no border or alignment.
            StyleFontBold = ExcelReportGenerator.AddCellFormat(new Spreadsheet.CellFormat { FontId = 1, FillId = 0, ApplyFont = true });

            // Centered like StyleCentered, on the generator's orange fill (fill 3): the Global Admin rows of the MFA report.
            StyleCenteredWithOrangeBackground = ExcelReportGenerator.AddCellFormat(new Spreadsheet.CellFormat
            {
                FontId = 0,
                FillId = 3,
                ApplyFill = true,
                Alignment = new Spreadsheet.Alignment { Horizontal = Spreadsheet.HorizontalAlignmentValues.Center, Vertical = Spreadsheet.VerticalAlignmentValues.Center }
            });
        }
    }
}
