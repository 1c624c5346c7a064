/*
 * Edits a list of strings as repeated text boxes. SetValues binds the strings to the Rep repeater,
 * and GetValues reads the edited Text back from each bound repeater item, in item order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineTextBoxList : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public void SetValues(List<string> list)
        {
            var values = new List<Values>();
            // Value is the 1-based position, so ["a","b"] binds as ("a","1") and ("b","2"). An
            // empty list binds no items.
            for (int i = 0; i < list.Count; i++)
            {
                var item = new Values {Text = list[i], Value = (i + 1).ToString()};
                values.Add(item);
            }

            Rep.DataSource = values;
            Rep.DataBind();
        }

        public List<string> GetValues()
        {
            // Only text boxes that are direct children of each RepeaterItem are found.
            return Rep.Controls.OfType<RepeaterItem>()
                  .Select(item => item.Controls.OfType<TextBox>())
                  .Select(box => box.Select(textBox => textBox.Text))
                  .SelectMany(values => values)
                  .ToList();
        }
        internal class Values
        {
            public string Value { get; set; }
            public string Text { get; set; }
        }
    }
}
