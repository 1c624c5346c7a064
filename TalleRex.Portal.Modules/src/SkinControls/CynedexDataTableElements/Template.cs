/*
 * Gathers the fields declared in a data table element and sorts them by type. Actions and Column
 * items accumulate in lists, while Title, FilterColumn, FilterColumnRight and CustomFilters each
 * keep only the last one added. The class derives from StateManagedCollection, but Add writes to
 * its own lists and properties. The indexer reads the base collection's items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.SkinControls.CynedexDataTableElements
{
    public class Template : StateManagedCollection
    {
        protected List<Actions> _actions = new List<Actions>();
        protected List<Column> _columns = new List<Column>();

        public IEnumerable<Actions> Actions
        {
            get { return _actions; }
        }

        public IEnumerable<Column> Columns
        {
            get { return _columns; }
        }

        public Title Title { get; private set; }

        public FilterColumn FilterColumn { get; private set; }

        public FilterColumnRight FilterColumnRight { get; private set; }

        public CustomFilters CustomFilters { get; private set; }
        

        [Browsable(false)]
        public CynedexDataControlField this[int index]
        {
            get
            {
                return ((IList)this)[index] as CynedexDataControlField;
            }
        }

        /// <summary>
        /// Items are not marked dirty for view state tracking.
        /// </summary>
        protected override void SetDirtyObject(object o)
        {
        }

        protected override Type[] GetKnownTypes()
        {
            return KnownTypes;
        }

        /// <summary>
        /// Only index 0 can be recreated, and it produces a Column; every other index throws.
        /// </summary>
        protected override object CreateKnownType(int index)
        {
            if (index == 0)
                return new Column();

            throw new ArgumentOutOfRangeException();
        }

        private static readonly Type[] KnownTypes =
        {
            typeof(Actions),
            typeof(Column),
            typeof(CustomFilters),
            typeof(FilterColumn),
            typeof(FilterColumnRight),
            typeof(Title)
        };


        /// <summary>
        /// Dispatches on runtime type, so a second Title replaces the first while every Column is
        /// kept in order. Any other type, or null, reaches the final throw with ArgumentException.
        /// </summary>
        public void Add(CynedexDataControlField field)
        {
            if (field is Actions)
            {
                this._actions.Add((Actions)field);
                return;
            }
            if (field is Column)
            {
                this._columns.Add((Column)field);
                return;
            }
            if (field is Title)
            {
                this.Title = (Title)field;
                return;
            }

            if (field is FilterColumnRight)
            {
                this.FilterColumnRight = (FilterColumnRight)field;
                return;
            }

            if (field is FilterColumn)
            {
                this.FilterColumn = (FilterColumn)field;
                return;
            }

            if (field is CustomFilters)
            {
                this.CustomFilters = (CustomFilters)field;
                return;
            }

            throw new ArgumentException("Unknown Type");
        }
    }
}
