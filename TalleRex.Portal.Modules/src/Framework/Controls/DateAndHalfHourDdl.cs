using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// A date (yyyy-MM-dd) and a time of day in half-hour steps (the transport rules' activation and expiry
    /// dates). SetupDateTime shows a moment, its time rounded down to the half hour; GetDateTime reads it back,
    /// null where the date is empty or not a date.
    /// </summary>
    public class DateAndHalfHourDdl : UserControl
    {
        private const string DateFormat = "yyyy-MM-dd";
        private readonly TextBox _date = new TextBox { ID = "txtDate", CssClass = "form-control" };
        private readonly DropDownList _time = new DropDownList { ID = "ddlTime", CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            _date.Attributes["type"] = "date";
            for (var minutes = 0; minutes < 24 * 60; minutes += 30)
                _time.Items.Add(new ListItem(TimeSpan.FromMinutes(minutes).ToString(@"hh\:mm"), minutes.ToString(CultureInfo.InvariantCulture)));
            Controls.Add(_date);
            Controls.Add(_time);
        }

        public void SetupDateTime(DateTime value)
        {
            EnsureChildControls();
            _date.Text = value.ToString(DateFormat, CultureInfo.InvariantCulture);
            var minutes = (int)value.TimeOfDay.TotalMinutes / 30 * 30;
            _time.SelectedValue = minutes.ToString(CultureInfo.InvariantCulture);
        }

        public DateTime? GetDateTime()
        {
            EnsureChildControls();
            DateTime date;
            if (!DateTime.TryParseExact(_date.Text.Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return null;
            return date.AddMinutes(int.Parse(_time.SelectedValue, CultureInfo.InvariantCulture));
        }
    }
}
