/*
 * Pairs a current text value and its display-attribute text with an optional spreadsheet cell
 * type.
 */
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.EnterpriseServer.Base.Common;

    public class PropertyValue
    {
        public string CurrentValue { get; set; }
        public string DisplayAttributeValue { get; set; }
        public CellValues? CellType { get; set; }
    }
