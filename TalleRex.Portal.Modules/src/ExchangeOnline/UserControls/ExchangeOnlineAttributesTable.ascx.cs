/*
 * Shows a numbered list of string values in a grid, backed by an in-memory DataTable with a number
 * column and a value column. SetInitialRow must run once before any rows are added, because it
 * creates both columns and binds the grid to the table. On a first, non-postback load with no
 * earlier setup, the grid shows three empty rows. Assigning AttributesList adds rows and rebinds
 * the grid, and reading it returns the value column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineAttributesTable : System.Web.UI.UserControl
    {
        /// <summary>
        /// Set by SetInitialRow so the two columns are never added twice, since a DataTable rejects
        /// a second column with the same name.
        /// </summary>
        private bool _isInitiated;
        private readonly System.Data.DataTable _dataTable = new System.Data.DataTable();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack && !_isInitiated)
            {
                SetInitialRow();
                SetAttributesList(new List<string> { "", "", "" });
            }
        }

        public List<string> AttributesList
        {
            get
            {
                return (from System.Data.DataRow row in _dataTable.Rows
                        select row[ValueRowId].ToString()).ToList();
            }
            set
            {
                SetAttributesList(value);
            }
        }

        /// <summary>
        /// Appends one row per value after any rows already in the table, numbered from 1 in input
        /// order, so {"a","b"} gives rows (1,"a") and (2,"b").
        /// </summary>
        protected  void SetAttributesList(List<String> value)
        {
            if (!_isInitiated)
                SetInitialRow();

            var counter = 0;

            foreach (var item in value)
            {
                counter++;

                var dr = _dataTable.NewRow();
                dr[NumberRowId] = counter;
                dr[ValueRowId] = item;
                _dataTable.Rows.Add(dr);
            }

            MainGrid.DataBind();
        }

        protected string NumberRowId { get; set; }
        protected string ValueRowId { get; set; }
        
        private void SetInitialRow()
        {
            NumberRowId = string.IsNullOrEmpty(NumberRowId) ? "RowNumber" : NumberRowId;
            ValueRowId = string.IsNullOrEmpty(ValueRowId) ? "RowValue" : ValueRowId;

            _dataTable.Columns.Add(new System.Data.DataColumn(NumberRowId, typeof(string)));
            _dataTable.Columns.Add(new System.Data.DataColumn(ValueRowId, typeof(string)));
            MainGrid.DataSource = _dataTable;
            MainGrid.DataBind();

            _isInitiated = true;
        }
    }
}
