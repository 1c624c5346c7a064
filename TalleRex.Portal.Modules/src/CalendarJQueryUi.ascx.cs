/*
 * Turns a text box into a date field whose text is read and written in the browser's preferred
 * culture. The same culture is also put on the request thread at load, so parsing, formatting and
 * page rendering all agree on day and month order.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
	public class CalendarJQueryUi : TalleRexControlBase
	{
		protected TextBox txtDate;

		/// <summary>
		/// Takes only the first, most preferred entry of the Accept-Language list. If there is no
		/// list, or that tag is not a known culture, it falls back to the invariant culture instead
		/// of throwing.
		/// </summary>
		private CultureInfo GetClientDateFormat()
		{

			var clientCulture = Request.UserLanguages;

			if (clientCulture == null|| clientCulture.Length == 0)
			{
				return CultureInfo.InvariantCulture;
			}
			try
			{
				return new CultureInfo(clientCulture[0]);
            }
			catch (CultureNotFoundException)
			{

			}
			return CultureInfo.InvariantCulture;
		}

		public DateTime? SelectedDate
		{
			get
			{
				try
				{
					// Any text that fails to parse gives null, and so does an empty box.
					return DateTime.Parse(txtDate.Text, GetClientDateFormat());
				}
				catch
				{
					return null;
				}
			}
			set
			{
				// The "d" short-date pattern in the same culture that the getter parses with keeps
				// a set-then-get round trip stable.
				txtDate.Text = value.HasValue ? value.Value.ToString("d", GetClientDateFormat()) : string.Empty;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			//fix culture for jquery ui date-picker
			Thread.CurrentThread.CurrentCulture = GetClientDateFormat();
			Thread.CurrentThread.CurrentUICulture = GetClientDateFormat();
		}

		/// <summary>
		/// Used to emulate DatePickerControl for quota editing. Do not replace.
		/// </summary>
		public bool Enabled
		{
			get { return txtDate.Enabled; }
			set { txtDate.Enabled = value; }
		}
	}
}
