using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
    /// <summary>
    /// A length of time (a schedule's maximum execution time) typed as a number of minutes, hours or days;
    /// Interval is it in seconds. A value that is a whole number of days shows in days, else of hours in hours.
    /// </summary>
    public class ScheduleInterval : UserControl
    {
        private readonly TextBox txtValue = new TextBox { ID = "txtValue", CssClass = "form-control" };
        private readonly DropDownList ddlUnit = new DropDownList { ID = "ddlUnit", CssClass = "form-control" };

        public ScheduleInterval()
        {
            ddlUnit.Items.Add(new ListItem("Minutes", "60"));
            ddlUnit.Items.Add(new ListItem("Hours", "3600"));
            ddlUnit.Items.Add(new ListItem("Days", "86400"));
        }

        public int Interval
        {
            get
            {
                int value;
                int.TryParse(txtValue.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
                return value * int.Parse(ddlUnit.SelectedValue, CultureInfo.InvariantCulture);
            }
            set
            {
                var unit = value % 86400 == 0 ? 86400 : value % 3600 == 0 ? 3600 : 60;
                ddlUnit.SelectedValue = unit.ToString(CultureInfo.InvariantCulture);
                txtValue.Text = (value / unit).ToString(CultureInfo.InvariantCulture);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(txtValue);
            Controls.Add(ddlUnit);
        }
    }
}
