/*
 * A log entry made of source and message strings plus a WriteLogCommandLogType.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
	public class WriteLogCommand
	{
		public string Source { get; set; }
		public string Message { get; set; }
		public WriteLogCommandLogType Type { get; set; }
	}
}
