/*
 * Wraps a labelled drop-down that lists UserNameItem entries, showing each DisplayName and using
 * its Name as the option value, so GetCurrentName returns a Name.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineModelComboBox : UserControl
    {
        private List<UserNameItem> _items = new List<UserNameItem>();

        public string LabelText
        {
            get { return ModelLabelText.Text; }
            set { ModelLabelText.Text = value; }
        }

        /// <summary>
        /// Assigning a list replaces the old one and rebuilds every drop-down option. Changing the
        /// returned list in place does not update the drop-down.
        /// </summary>
        public List<UserNameItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                RefreshList();
            }
        }
        
        private void RefreshList()
        {
            ModelList.Items.Clear();
            foreach (var item in _items)
            {
                ModelList.Items.Add(new ListItem(item.DisplayName, item.Name));
            }

        }

        public string GetCurrentName()
        {
            return ModelList.SelectedValue;
        }

        /// <summary>
        /// Selects the option whose value equals the given Name.
        /// </summary>
        public void SetCurrentItemByName(string name)
        {
            ModelList.SelectedValue = name;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
