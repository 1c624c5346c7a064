/*
 * Attribute that stores a spreadsheet cell value type, built from the text given to its
 * constructor.
 */
using System;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.EnterpriseServer.Base.Common;

    public class ExcelColumnDataTypeAttribute: Attribute
    {
        public ExcelColumnDataTypeAttribute(string cellType)
        {
            CellType = new CellValues(cellType);
        }

        public CellValues CellType { get; set; }
    }
