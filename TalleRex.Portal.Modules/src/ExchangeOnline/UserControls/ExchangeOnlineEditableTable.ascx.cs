/*
 * Holds an editable list of free-text values, shown in a repeater: the user types a value and adds
 * it, or removes an existing row. Entries are MailValue records kept in ViewState under
 * "CurrentData". SetValues has to run before adding, removing or reading, because those methods
 * cast that entry and use it directly. An optional view filter, also kept in ViewState, is applied
 * to incoming values and reversed in GetValues using the unfiltered OriginalItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineEditableTable : System.Web.UI.UserControl
    {
        private const string ViewFilterStateKey = "ViewFilterStateKey";
        private const string OriginalItemsStateKey = "OriginalItemsStateKey";

        private IViewFilter<string> _viewFilter
        {
            get { return ViewState[ViewFilterStateKey] as IViewFilter<string>; }
            set { ViewState[ViewFilterStateKey] = value; }
        }

        public void SetViewFilter(IViewFilter<string> filter)
        {
            _viewFilter = filter;
        }

        public IEnumerable<string> OriginalItems
        {
            get { return ViewState[OriginalItemsStateKey] as IEnumerable<string>; }
            set { ViewState[OriginalItemsStateKey] = value; }
        }

        public string HeadTextValue
        {
            get { return HeadText.Text; }
            set { HeadText.Text = value; }
        }

        public string AddButtonName
        {
            get { return AddEmailButton.Text; }
            set { AddEmailButton.Text = value; }
        }

        public string RemoveButtonName
        {
            get { return (string) ViewState["RemoveButtonName"]; }
            set { ViewState["RemoveButtonName"] = value; }
        }

        public void AddValueById(object sender, EventArgs e)
        {
            // Blank or whitespace-only input is ignored, and any other text is added exactly as
            // typed.
            if (string.IsNullOrWhiteSpace(AddEmailTextBox.Text))
                return;

            var currentList = (List<MailValue>)ViewState["CurrentData"];
            // The new id is one above the highest existing id, or 1 for an empty list, so ids 2
            // and 5 give 6.
            var newId = currentList.Any()
                            ? currentList.Max(value => value.Id) + 1
                            : 1;
            var newItem = new MailValue()
            {
                Id = newId,
                Text = AddEmailTextBox.Text,
                Value = newId.ToString(),
                RemoveButtonName = RemoveButtonName
            };
            currentList.Add(newItem);

            Rep.DataSource = currentList;
            Rep.DataBind();
        }

        public void RemoveValueById(object sender, EventArgs e)
        {
            var currentList = (List<MailValue>)ViewState["CurrentData"];

            // CommandArgument holds the row's Id, and Single requires exactly one entry to match
            // it.
            var valueId = int.Parse(((Button)sender).CommandArgument);
            var castToDelete = currentList.Single(values => values.Id == valueId);
            currentList.Remove(castToDelete);

            Rep.DataSource = currentList;
            Rep.DataBind();
        }

        public void SetValues(IEnumerable<string> list)
        {
            OriginalItems = list;
            if (_viewFilter != null)
            {
                list = _viewFilter.Apply(list);
            }
            
            // Entries are numbered from 1 in filtered order, with Value holding the id as text, so
            // ids start again at 1 each time the list is replaced.
            var currentList = list
                .Select((t, i) => new MailValue() {Text = t, Value = (i + 1).ToString(), Id = i + 1, RemoveButtonName = RemoveButtonName})
                .ToList();
            ViewState["CurrentData"] = currentList;
            Rep.DataSource = currentList;
            Rep.DataBind();
        }

        public List<string> GetValues()
        {
            var list = ((List<MailValue>) ViewState["CurrentData"]).Select(value => value.Text);
            if (_viewFilter != null)
            {
                // Unapply receives the list as it was before filtering, which SetValues saved in
                // OriginalItems.
                list = _viewFilter.Unapply(list, OriginalItems);
            }
            
            return list.ToList();
        }
    }
}
