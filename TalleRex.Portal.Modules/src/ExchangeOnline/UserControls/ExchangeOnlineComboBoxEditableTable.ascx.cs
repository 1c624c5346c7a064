/*
 * Lets the user build a list of names by picking them from a drop-down and removing them again,
 * and shows the chosen entries in a repeater. The chosen entries and the full pick list are both
 * kept in ViewState. After every add, remove or SetValues call, the repeater is rebound and
 * ItemSinhronization runs, so names already chosen drop out of the drop-down. An optional view
 * filter changes values on the way in through SetValues. GetValues reverses it on the way out,
 * using the unfiltered list saved in OriginalItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineComboBoxEditableTable : UserControl
    {
		private const string ViewFilterStateKey = "ViewFilterStateKey";
		private const string OriginalItemsStateKey = "OriginalItemsStateKey";

		/// <summary>
		/// Kept in ViewState, so the filter object must be serializable to survive postbacks.
		/// </summary>
		private IViewFilter<string> _viewFilter
		{
			get { return ViewState[ViewFilterStateKey] as IViewFilter<string>; }
			set { ViewState[ViewFilterStateKey] = value; }
		}

		public void SetViewFilter(IViewFilter<string> filter)
		{
			_viewFilter = filter;
		}

		public string HeadTextValue
        {
            get { return ComboBox.LabelText; }
            set { ComboBox.LabelText = value; }
        }

        public string AddButtonName
        {
            get { return AddEmailButton.Text; }
            set { AddEmailButton.Text = value; }
        }

        /// <summary>
        /// Reading returns the drop-down's current items, which leave out names already chosen.
        /// Writing stores the full list, with null becoming an empty list, and then filters it into
        /// the drop-down.
        /// </summary>
        public List<UserNameItem> Items
        {
            get
            {
                return ComboBox.Items;
            }
            set
            {
                if (value == null)
                    ViewState["ComboBoxItems"] = new List<UserNameItem>();
                else
                    ViewState["ComboBoxItems"] = value;
                ItemSinhronization();
            }
        }

		public IEnumerable<string> OriginalItems
		{
			get { return ViewState[OriginalItemsStateKey] as IEnumerable<string>; }
			set { ViewState[OriginalItemsStateKey] = value; }
		}

		public string RemoveButtonName
        {
            get { return (string)ViewState["RemoveButtonName"]; }
            set { ViewState["RemoveButtonName"] = value; }
        }

        /// <summary>
        /// Compares each item's Name with the current values as GetValues returns them, after the
        /// filter has been reversed.
        /// </summary>
        protected virtual void ItemSinhronization()
        {
            var existedValues = GetValues();
            var items = (ViewState["ComboBoxItems"] == null
                            ? new List<UserNameItem>()
                            : (List<UserNameItem>)ViewState["ComboBoxItems"]);
            var currentItemList = items
                                    .Where(item => existedValues.Contains(item.Name) == false)
                                    .ToList();

            ComboBox.Items = currentItemList;
        }

        public void AddValueById(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ComboBox.GetCurrentName()))
                return;
            var currentList = (List<MailValue>)ViewState["CurrentData"];
            if (currentList == null)
            {
                currentList = new List<MailValue>();
                ViewState["CurrentData"] = currentList;
            }
            // The new id is one above the highest id, so ids {1, 3} give 4, and a freed id below
            // the maximum is not reused.
            var newId = currentList.Any()
                                 ? currentList.Max(value => value.Id) + 1
                                 : 1;
            var newItem = new MailValue
            {
                Id = newId,
                Text = ComboBox.GetCurrentName(),
                Value = newId.ToString(),
                RemoveButtonName = RemoveButtonName
            };
            currentList.Add(newItem);

            Rep.DataSource = currentList;
            Rep.DataBind();

            ItemSinhronization();
        }

        public void RemoveValueById(object sender, EventArgs e)
        {
            var currentList = (List<MailValue>)ViewState["CurrentData"];

            // The button's CommandArgument carries the entry's Id, and Single throws if no entry
            // has it or more than one does.
            var valueId = int.Parse(((Button)sender).CommandArgument);
            var castToDelete = currentList.Single(values => values.Id == valueId);
            currentList.Remove(castToDelete);

            Rep.DataSource = currentList;
            Rep.DataBind();

            ItemSinhronization();
        }

		public void SetValues(IEnumerable<string> list)
		{
			// The unfiltered input is saved first so GetValues can later pass it to Unapply. Ids
			// and values are then numbered 1 to n over the filtered list.
			OriginalItems = list;
			if (_viewFilter != null)
			{
				list = _viewFilter.Apply(list);
			}

			var currentList = list
				.Select((t, i) => new MailValue() { Text = t, Value = (i + 1).ToString(), Id = i + 1, RemoveButtonName = RemoveButtonName })
				.ToList();
			ViewState["CurrentData"] = currentList;
			Rep.DataSource = currentList;
			Rep.DataBind();

			ItemSinhronization();
		}

		public List<string> GetValues()
		{
			var list = ((List<MailValue>)ViewState["CurrentData"])?.Select(value => value.Text);
			// When ViewState holds no list yet, the result is an empty list instead of an
			// exception.
			if (list == null)
			{
				return new List<string>();
			}
			if (_viewFilter != null)
			{
				list = _viewFilter.Unapply(list, OriginalItems);
			}

			return list.ToList();
		}
    }
}
