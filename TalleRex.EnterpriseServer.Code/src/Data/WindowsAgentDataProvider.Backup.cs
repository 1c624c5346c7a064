using System;

namespace TalleRex.EnterpriseServer.Code.Data
{
	public partial class WindowsAgentDataProvider
	{
		/// <summary>
		/// A backup object's days since it was last seen (or last backed up) as the report shows them, as the old
		/// layer's report words them: "Not seen", "Today", "Yesterday" or "N days ago", with the policy's limit after it
		/// when the object has one.
		/// </summary>
		private static string FormatNumberOfDaysCount(int? daysCount, object limit)
		{
			var text = daysCount == null ? "Not seen"
				: daysCount == 0 ? "Today"
				: daysCount == 1 ? "Yesterday"
				: daysCount + " days ago";
			return limit == null || limit == DBNull.Value ? text : text + " (limit " + limit + " days)";
		}
	}
}
