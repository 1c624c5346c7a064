using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
	/// <summary>
	/// Start and End are plain DateTime values, with no range check between them.
	/// </summary>
	public class BackupReportEvent
	{
		public string Id { get; set; }

		public string NameFormatResourceKey { get; set; }

		public string Name { get; set; }

		public DateTime Start { get; set; }

		public DateTime End { get; set; }

		public BackupReportEventResultType Result { get; set; }

		public bool AllDay { get; set; }

		/// <summary>
		/// EventOrder and PolicyValue are optional and may be null.
		/// </summary>
		public int? EventOrder { get; set; }

		/// <summary>
		/// Policy value at the time this event was recorded
		/// </summary>
		public int? PolicyValue { get; set; }
	}
}
